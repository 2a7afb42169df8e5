/*
 * Stores and reads deleted-task records in the current Sterling database. GetAll loads every
 * record through the int-keyed query, GetDeletedTasksByDate goes through the
 * "DeletedTask_DeletionDate" index, and Save writes this record and then flushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telerik.WindowsPhone.Tasks;

namespace SynchronizationModels
{
    public class DeletedTask : LocalDeletedAsset
    {
        public static IEnumerable<DeletedTask> GetAll()
        {
            return SterlingService.Current.CurrentDatabase.Query<DeletedTask, int>()
                .Select(k => k.LazyValue.Value);
        }

        public static IEnumerable<DeletedTask> GetDeletedTasksByDate(DateTime dateFilter)
        {
            // Only entries whose indexed date is strictly later than dateFilter are returned, so
            // one equal to it is left out; each value loads only as its row is enumerated.
            return SterlingService.Current.CurrentDatabase.Query<DeletedTask, DateTime, int>("DeletedTask_DeletionDate")
                .Where(k => k.Index > dateFilter)
                .Select(k => k.LazyValue.Value);
        }

        public void Save()
        {
            SterlingService.Current.CurrentDatabase.Save<DeletedTask>(this);
            // Each Save is followed by a Flush, so callers need no separate flush step.
            SterlingService.Current.CurrentDatabase.Flush();
        }
    }
}
