// Stand-in for Wintellect Sterling, the app's object database, written from the app's own calls.
// This file holds the rows that the queries return.
namespace Wintellect.Sterling.Keys
{
    using System;

    /// <summary>
    /// The key of one record, with the record loaded only when it is asked for.
    /// </summary>
    public class TableKey<T, TKey>
    {
        internal TableKey(TKey key, Lazy<T> lazyValue)
        {
            this.Key = key;
            this.LazyValue = lazyValue;
        }

        /// <summary>
        /// Gets the key of the record.
        /// </summary>
        public TKey Key { get; private set; }

        /// <summary>
        /// Gets a fresh copy of the record, loaded on first use.
        /// </summary>
        public Lazy<T> LazyValue { get; private set; }
    }
}

namespace Wintellect.Sterling.Indexes
{
    using System;
    using Wintellect.Sterling.Keys;

    /// <summary>
    /// The index value and key of one record, with the record loaded only when it is asked for.
    /// </summary>
    public class TableIndex<T, TIndex, TKey> : TableKey<T, TKey>
    {
        internal TableIndex(TIndex index, TKey key, Lazy<T> lazyValue)
            : base(key, lazyValue)
        {
            this.Index = index;
        }

        /// <summary>
        /// Gets the index value computed from the stored record.
        /// </summary>
        public TIndex Index { get; private set; }
    }
}
