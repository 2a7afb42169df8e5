// Stand-in for Wintellect Sterling, the app's object database, written from the app's own calls.
// This file holds the database: its records are kept in memory, and Flush writes each table as a
// JSON file in the database's folder of the application's isolated storage.
namespace Wintellect.Sterling.Database
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Text.Json;
    using Wintellect.Sterling.Indexes;
    using Wintellect.Sterling.Keys;
    using Wintellect.Sterling.Serialization;

    /// <summary>
    /// The calls that the application makes on an open database.
    /// </summary>
    public interface ISterlingDatabaseInstance
    {
        /// <summary>
        /// Stores a copy of the instance under its key, after the table's triggers allow it.
        /// </summary>
        void Save<T>(T instance);

        /// <summary>
        /// Returns a fresh copy of the record with this key, or null when there is none.
        /// </summary>
        T Load<T>(object key);

        /// <summary>
        /// Removes the record with the instance's key, after the table's triggers allow it.
        /// </summary>
        void Delete<T>(T instance);

        /// <summary>
        /// Writes every table to storage.
        /// </summary>
        void Flush();

        /// <summary>
        /// Lists the keys of the records of type T.
        /// </summary>
        List<TableKey<T, TKey>> Query<T, TKey>();

        /// <summary>
        /// Lists the named index of the records of type T.
        /// </summary>
        List<TableIndex<T, TIndex, TKey>> Query<T, TIndex, TKey>(string indexName);

        /// <summary>
        /// Lists the named two-value index of the records of type T.
        /// </summary>
        List<TableIndex<T, Tuple<TIndex1, TIndex2>, TKey>> Query<T, TIndex1, TIndex2, TKey>(string indexName);

        /// <summary>
        /// Adds a trigger to the table of type T.
        /// </summary>
        void RegisterTrigger<T, TKey>(BaseSterlingTrigger<T, TKey> trigger);
    }

    /// <summary>
    /// A database that the application defines by its name and its tables.
    /// </summary>
    public abstract class BaseDatabaseInstance : ISterlingDatabaseInstance
    {
        private readonly Dictionary<Type, ITableDefinition> tables = new Dictionary<Type, ITableDefinition>();
        private readonly HashSet<ITableDefinition> readTables = new HashSet<ITableDefinition>();
        private IsolatedStorageFile store;

        /// <summary>
        /// Gets the name of the database, which is the name of its folder in storage.
        /// </summary>
        public abstract string Name { get; }

        public void Save<T>(T instance)
        {
            ITableDefinition table = this.GetTable(instance.GetType());
            foreach (ISterlingTrigger trigger in table.Triggers)
            {
                if (!trigger.BeforeSave(instance))
                {
                    return;
                }
            }

            table.Records[table.FetchKey(instance)] = SterlingSerializer.Copy(instance, table.TableType);
            foreach (ISterlingTrigger trigger in table.Triggers)
            {
                trigger.AfterSave(instance);
            }
        }

        public T Load<T>(object key)
        {
            ITableDefinition table = this.GetTable(typeof(T));
            object record;
            if (!table.Records.TryGetValue(key, out record))
            {
                return default(T);
            }

            return (T)SterlingSerializer.Copy(record, table.TableType);
        }

        public void Delete<T>(T instance)
        {
            ITableDefinition table = this.GetTable(instance.GetType());
            object key = table.FetchKey(instance);
            foreach (ISterlingTrigger trigger in table.Triggers)
            {
                if (!trigger.BeforeDelete(key))
                {
                    return;
                }
            }

            table.Records.Remove(key);
        }

        public void Flush()
        {
            this.store.CreateDirectory(this.Name);
            foreach (ITableDefinition table in this.tables.Values)
            {
                if (!this.readTables.Contains(table))
                {
                    // A table never used since the database was opened is as it was stored.
                    continue;
                }

                object[] records = (object[])Array.CreateInstance(table.TableType, table.Records.Count);
                table.Records.Values.CopyTo(records, 0);
                using (Stream stream = this.store.OpenFile(this.GetPath(table), FileMode.Create))
                {
                    JsonSerializer.Serialize(stream, records, records.GetType(), SterlingSerializer.Options);
                }
            }
        }

        public List<TableKey<T, TKey>> Query<T, TKey>()
        {
            List<TableKey<T, TKey>> keys = new List<TableKey<T, TKey>>();
            foreach (object key in this.GetTable(typeof(T)).Records.Keys)
            {
                keys.Add(new TableKey<T, TKey>((TKey)key, this.LoadLater<T>(key)));
            }

            return keys;
        }

        public List<TableIndex<T, TIndex, TKey>> Query<T, TIndex, TKey>(string indexName)
        {
            // Indexes are computed from the stored records on every query, so they always agree
            // with what was saved.
            ITableDefinition table = this.GetTable(typeof(T));
            List<TableIndex<T, TIndex, TKey>> indexes = new List<TableIndex<T, TIndex, TKey>>();
            foreach (KeyValuePair<object, object> record in table.Records)
            {
                indexes.Add(new TableIndex<T, TIndex, TKey>((TIndex)table.FetchIndex(indexName, record.Value), (TKey)record.Key, this.LoadLater<T>(record.Key)));
            }

            return indexes;
        }

        public List<TableIndex<T, Tuple<TIndex1, TIndex2>, TKey>> Query<T, TIndex1, TIndex2, TKey>(string indexName)
        {
            return this.Query<T, Tuple<TIndex1, TIndex2>, TKey>(indexName);
        }

        public void RegisterTrigger<T, TKey>(BaseSterlingTrigger<T, TKey> trigger)
        {
            this.GetTable(typeof(T)).Triggers.Add(trigger);
        }

        /// <summary>
        /// Lists the tables of the database.
        /// </summary>
        protected abstract List<ITableDefinition> RegisterTables();

        /// <summary>
        /// Defines the table of the records of type T, keyed by what keyFunction returns.
        /// </summary>
        protected TableDefinition<T, TKey> CreateTableDefinition<T, TKey>(Func<T, TKey> keyFunction)
        {
            return new TableDefinition<T, TKey>(keyFunction);
        }

        /// <summary>
        /// Registers the tables. Their flushed records are read on first use, as Sterling reads a
        /// record only when it is loaded: a model's constructor may itself use the database.
        /// </summary>
        internal void Open(IsolatedStorageFile store)
        {
            this.store = store;
            foreach (ITableDefinition table in this.RegisterTables())
            {
                this.tables[table.TableType] = table;
            }
        }

        private ITableDefinition GetTable(Type type)
        {
            ITableDefinition table;
            if (!this.tables.TryGetValue(type, out table))
            {
                throw new InvalidOperationException("The database " + this.Name + " has no table of " + type.FullName + ".");
            }

            if (this.readTables.Add(table) && this.store.FileExists(this.GetPath(table)))
            {
                using (Stream stream = this.store.OpenFile(this.GetPath(table), FileMode.Open))
                {
                    foreach (object record in (object[])JsonSerializer.Deserialize(stream, table.TableType.MakeArrayType(), SterlingSerializer.Options))
                    {
                        table.Records[table.FetchKey(record)] = record;
                    }
                }
            }

            return table;
        }

        private string GetPath(ITableDefinition table)
        {
            return Path.Combine(this.Name, table.TableType.FullName + ".json");
        }

        private Lazy<T> LoadLater<T>(object key)
        {
            return new Lazy<T>(() => this.Load<T>(key));
        }
    }
}
