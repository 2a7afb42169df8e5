using System.Windows;
using SynchronizationModels;
using Telerik.WindowsPhone.Tasks.Models3;
using Wintellect.Sterling;
using Wintellect.Sterling.Database;

namespace Telerik.WindowsPhone.Tasks
{
    /// <summary>
    /// Opens the app's databases for the application's lifetime. It is listed in App.xaml before
    /// PhoneApplicationService, so the databases are open when Launching runs.
    /// </summary>
    public class SterlingService : IApplicationService
    {
        private SterlingEngine engine;

        public static SterlingService Current { get; private set; }

        /// <summary>
        /// The database that the app reads and writes (TasksDatabaseV3).
        /// </summary>
        public ISterlingDatabaseInstance CurrentDatabase { get; private set; }

        /// <summary>
        /// The databases of the older versions, read only to move their data into CurrentDatabase.
        /// </summary>
        public ISterlingDatabaseInstance DatabaseV1 { get; private set; }

        public ISterlingDatabaseInstance DatabaseV2 { get; private set; }

        public void StartService(ApplicationServiceContext context)
        {
            Current = this;
            this.engine = new SterlingEngine();
            this.engine.Activate();
            this.DatabaseV1 = this.engine.SterlingDatabase.RegisterDatabase<Telerik.Tasks.TasksDatabase>();
            this.DatabaseV2 = this.engine.SterlingDatabase.RegisterDatabase<TasksDatabaseV2>();
            this.CurrentDatabase = this.engine.SterlingDatabase.RegisterDatabase<TasksDatabaseV3>();

            // New records of these tables get the next free id; the single settings and info records
            // keep the id they are made with.
            this.CurrentDatabase.RegisterTrigger(new IdentityTrigger<Task>(this.CurrentDatabase));
            this.CurrentDatabase.RegisterTrigger(new IdentityTrigger<TaskCategory>(this.CurrentDatabase));
            this.CurrentDatabase.RegisterTrigger(new IdentityTrigger<Project>(this.CurrentDatabase));
            this.CurrentDatabase.RegisterTrigger(new IdentityTrigger<OutlookCloudTaskProvider>(this.CurrentDatabase));
            this.CurrentDatabase.RegisterTrigger(new IdentityTrigger<TaskMapper>(this.CurrentDatabase));
            this.CurrentDatabase.RegisterTrigger(new IdentityTrigger<DeletedTask>(this.CurrentDatabase));

            if (this.CurrentDatabase.Query<TaskCategory, int>().Count == 0)
            {
                TaskCategory.CreateDefaultCategories();
            }
        }

        public void StopService()
        {
            this.CurrentDatabase.Flush();
            this.engine.Dispose();
        }
    }
}
