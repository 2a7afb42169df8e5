/*
 * Collects the tasks changed in the local store since a given date and sorts them into new,
 * modified and deleted, packing the result into a LocalChangeset. It reads the tasks through the
 * Task_LastModifiedDate index and the deleted ones through DeletedTask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynchronizationModels;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    public class LocalTaskProvider
    {
        /// <summary>
        /// Gets(or sets) the last time we had local modifications.
        /// </summary>
        public DateTime LastModificationDate { get; set; }

        /// <summary>
        /// A null startDate becomes DateTime.MinValue, so every task in the index counts as
        /// changed. Only tasks whose index value is strictly later than the filter date are read.
        /// </summary>
        public LocalChangeset GetLocalChanges(DateTime? startDate)
        {
            LocalChangeset localChangeset = new LocalChangeset();

            DateTime filterDate = DateTime.MinValue;

            if (startDate.HasValue)
            {
                filterDate = startDate.Value;
            }

            //New and Modified tasks 
            var modifiedTasks = SterlingService.Current.CurrentDatabase.Query<Task, DateTime, int>("Task_LastModifiedDate").Where(k => k.Index > filterDate).Select(k => k.LazyValue.Value);
            
            List<Task> newTasks = new List<Task>();
            List<Task> updatedTasks = new List<Task>();

            foreach (var task in modifiedTasks)
            {
                // A changed task that was created at or after the filter date is new, and
                // otherwise modified. With a filter of 10:00, a task created at 10:05 is new; one
                // created at 9:00 and edited at 10:10 is modified.
                if (task.CreationDate >= filterDate)
                {
                    newTasks.Add(task);
                }
                else
                {
                    updatedTasks.Add(task);
                }
            }

            localChangeset.NewTasks = newTasks;
            localChangeset.ModifiedTasks = updatedTasks;

            // Deleted Tasks
            var deletedTasks = DeletedTask.GetDeletedTasksByDate(filterDate);
            localChangeset.DeletedTasks = deletedTasks;

            return localChangeset;
        }

        public void UpdateLocalData()
        {
        }
    }
}
