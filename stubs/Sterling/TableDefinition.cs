// Stand-in for Wintellect Sterling, the app's object database, written from the app's own calls.
// This file holds the tables that a database registers, their indexes and their triggers.
namespace Wintellect.Sterling.Database
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A table of a database, as RegisterTables lists it.
    /// </summary>
    public interface ITableDefinition
    {
        internal Type TableType { get; }

        /// <summary>
        /// The stored records by key. Each is a private copy that no caller holds.
        /// </summary>
        internal Dictionary<object, object> Records { get; }

        internal List<ISterlingTrigger> Triggers { get; }

        internal object FetchKey(object record);

        internal object FetchIndex(string indexName, object record);
    }

    /// <summary>
    /// The table of the records of type T, keyed by TKey.
    /// </summary>
    public class TableDefinition<T, TKey> : ITableDefinition
    {
        private readonly Func<T, TKey> keyFunction;
        private readonly Dictionary<object, object> records = new Dictionary<object, object>();
        private readonly List<ISterlingTrigger> triggers = new List<ISterlingTrigger>();

        internal TableDefinition(Func<T, TKey> keyFunction)
        {
            this.keyFunction = keyFunction;
            this.Indexes = new Dictionary<string, Func<T, object>>();
        }

        internal Dictionary<string, Func<T, object>> Indexes { get; private set; }

        Type ITableDefinition.TableType
        {
            get { return typeof(T); }
        }

        Dictionary<object, object> ITableDefinition.Records
        {
            get { return this.records; }
        }

        List<ISterlingTrigger> ITableDefinition.Triggers
        {
            get { return this.triggers; }
        }

        object ITableDefinition.FetchKey(object record)
        {
            return this.keyFunction((T)record);
        }

        object ITableDefinition.FetchIndex(string indexName, object record)
        {
            Func<T, object> indexFunction;
            if (!this.Indexes.TryGetValue(indexName, out indexFunction))
            {
                throw new ArgumentException("The table of " + typeof(T).Name + " has no index named " + indexName + ".");
            }

            return indexFunction((T)record);
        }
    }

    /// <summary>
    /// Adds indexes to a table definition, in the two forms that the database classes use.
    /// </summary>
    public static class TableDefinitionExtensions
    {
        /// <summary>
        /// Adds an index on one value of the record.
        /// </summary>
        public static TableDefinition<T, TKey> WithIndex<T, TIndex, TKey>(this TableDefinition<T, TKey> table, string indexName, Func<T, TIndex> indexFunction)
        {
            table.Indexes[indexName] = record => indexFunction(record);
            return table;
        }

        /// <summary>
        /// Adds an index on two values of the record; Query with both index types reads it.
        /// </summary>
        public static TableDefinition<T, TKey> WithIndex<T, TIndex1, TIndex2, TKey>(this TableDefinition<T, TKey> table, string indexName, Func<T, Tuple<TIndex1, TIndex2>> indexFunction)
        {
            return table.WithIndex<T, Tuple<TIndex1, TIndex2>, TKey>(indexName, indexFunction);
        }
    }

    /// <summary>
    /// The calls that a database makes on a trigger, whatever its record type.
    /// </summary>
    internal interface ISterlingTrigger
    {
        bool BeforeSave(object record);

        void AfterSave(object record);

        bool BeforeDelete(object key);
    }

    /// <summary>
    /// Code that runs around the saves and deletes of one table.
    /// </summary>
    public abstract class BaseSterlingTrigger<T, TKey> : ISterlingTrigger
    {
        /// <summary>
        /// Runs before the record is stored, and may change it; false cancels the save.
        /// </summary>
        public abstract bool BeforeSave(T instance);

        /// <summary>
        /// Runs after the record is stored.
        /// </summary>
        public abstract void AfterSave(T instance);

        /// <summary>
        /// Runs before the record with this key is deleted; false cancels the delete.
        /// </summary>
        public abstract bool BeforeDelete(TKey key);

        bool ISterlingTrigger.BeforeSave(object record)
        {
            return this.BeforeSave((T)record);
        }

        void ISterlingTrigger.AfterSave(object record)
        {
            this.AfterSave((T)record);
        }

        bool ISterlingTrigger.BeforeDelete(object key)
        {
            return this.BeforeDelete((TKey)key);
        }
    }
}
