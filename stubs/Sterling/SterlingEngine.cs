// Stand-in for Wintellect Sterling, the app's object database, written from the app's own calls.
// This file holds the least that opens a database. SterlingService opens one like this:
//
//     SterlingEngine engine = new SterlingEngine();
//     engine.Activate();
//     ISterlingDatabaseInstance database = engine.SterlingDatabase.RegisterDatabase<TasksDatabaseV3>();
//     database.RegisterTrigger(new IdentityTrigger<Task>(database));
//     ...
//     database.Flush();
//     engine.Dispose();
//
// Records live in the application's isolated storage, one folder per database Name. Registering a
// database registers its tables; each table's flushed records are read when it is first used, and
// Flush writes the tables back.
namespace Wintellect.Sterling
{
    using System;
    using System.IO.IsolatedStorage;
    using Wintellect.Sterling.Database;

    /// <summary>
    /// Owns the isolated storage that the databases keep their records in.
    /// </summary>
    public class SterlingEngine : IDisposable
    {
        private IsolatedStorageFile store;

        /// <summary>
        /// Gets the entry point that opens databases; set by Activate.
        /// </summary>
        public SterlingDatabase SterlingDatabase { get; private set; }

        /// <summary>
        /// Opens the application's isolated storage.
        /// </summary>
        public void Activate()
        {
            this.store = IsolatedStorageFile.GetUserStoreForApplication();
            this.SterlingDatabase = new SterlingDatabase(this.store);
        }

        /// <summary>
        /// Closes the storage. Changes that were not flushed are lost.
        /// </summary>
        public void Dispose()
        {
            if (this.store != null)
            {
                this.store.Dispose();
                this.store = null;
            }
        }
    }

    /// <summary>
    /// Opens the databases that the application defines.
    /// </summary>
    public class SterlingDatabase
    {
        private readonly IsolatedStorageFile store;

        internal SterlingDatabase(IsolatedStorageFile store)
        {
            this.store = store;
        }

        /// <summary>
        /// Creates the database and registers its tables; each table's flushed records are read when
        /// it is first used.
        /// </summary>
        public ISterlingDatabaseInstance RegisterDatabase<T>() where T : BaseDatabaseInstance, new()
        {
            T database = new T();
            database.Open(this.store);
            return database;
        }
    }
}
