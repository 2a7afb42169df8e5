// Stand-in for one account's task folder on the Exchange server behind the Tasks synchronization
// web service. Every task keeps its last change in LastModifiedDate and every deletion leaves a
// tombstone, so the changes since any sync state can be told.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using SynchronizationModels;
using SynchronizationModels.Outlook;
using Telerik.WindowsPhone.Tasks.Models3;

namespace SyncService
{
    public class Mailbox
    {
        public Mailbox()
        {
            this.Tasks = new List<OutlookTask>();
            this.DeletedTasks = new List<ServerDeletedAsset>();
        }

        public List<OutlookTask> Tasks { get; set; }

        public List<ServerDeletedAsset> DeletedTasks { get; set; }

        /// <summary>
        /// The account's password on the server. A mailbox made on first sign-in has none and
        /// takes any password; one written into the file refuses the others.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Stamps what was changed in the file by hand since the service last read or wrote it
        /// (<paramref name="seen"/> is the mailbox as it was then): a new task gets a server id and
        /// the dates that Outlook gives a new task, an edited task the time of the edit, a removed
        /// task a tombstone. Returns whether anything was stamped.
        /// </summary>
        public bool StampHandChanges(Mailbox seen)
        {
            bool changed = false;
            DateTime now = DateTime.Now;
            foreach (OutlookTask task in this.Tasks)
            {
                if (string.IsNullOrEmpty(task.Id))
                {
                    task.Id = Guid.NewGuid().ToString("N");
                    changed = true;
                }

                OutlookTask before = seen.Tasks.Find(t => t.Id == task.Id);
                if (before != null && before.LastModifiedDate == task.LastModifiedDate && JsonSerializer.Serialize(before) != JsonSerializer.Serialize(task))
                {
                    task.LastModifiedDate = now;
                    changed = true;
                }

                if (task.CreationDate == DateTime.MinValue)
                {
                    task.CreationDate = now;
                    changed = true;
                }

                if (task.LastModifiedDate < task.CreationDate)
                {
                    task.LastModifiedDate = task.CreationDate;
                    changed = true;
                }
            }

            foreach (OutlookTask task in seen.Tasks)
            {
                // A task that had no id when last seen is there under the id it was given above.
                if (!string.IsNullOrEmpty(task.Id) && !this.Tasks.Exists(t => t.Id == task.Id) && !this.DeletedTasks.Exists(d => d.Id == task.Id))
                {
                    this.DeletedTasks.Add(new ServerDeletedAsset { Id = task.Id, DeletionDate = now });
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// The sync state is the newest change (in ticks) that the caller has been given: tasks
        /// created after it are new, tasks changed after it are modified.
        /// </summary>
        public SynchronizationChangeset GetChanges(string syncState)
        {
            long sinceTicks;
            long.TryParse(syncState, NumberStyles.Integer, CultureInfo.InvariantCulture, out sinceTicks);
            List<OutlookTask> changedTasks = this.Tasks.Where(t => t.LastModifiedDate.Ticks > sinceTicks).ToList();
            List<ServerDeletedAsset> deletedTasks = this.DeletedTasks.Where(d => d.DeletionDate.Ticks > sinceTicks).ToList();
            long newest = changedTasks.Select(t => t.LastModifiedDate.Ticks).Concat(deletedTasks.Select(d => d.DeletionDate.Ticks)).DefaultIfEmpty(sinceTicks).Max();

            return new SynchronizationChangeset
            {
                NewTasks = changedTasks.Where(t => t.CreationDate.Ticks > sinceTicks).ToList(),
                ModifiedTasks = changedTasks.Where(t => t.CreationDate.Ticks <= sinceTicks).ToList(),
                DeletedTasks = deletedTasks,
                SyncState = newest.ToString(CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Applies the phone's changes with the server's time as their change stamp: new tasks get
        /// server ids, modified tasks replace the task with their id, deleted tasks leave tombstones.
        /// </summary>
        public void ApplyChanges(SynchronizationChangeset changeset, OutlookUpdateDataResult result)
        {
            DateTime now = DateTime.Now;
            List<AssetMapper> insertedTasksMapper = new List<AssetMapper>();
            foreach (OutlookTask task in changeset.NewTasks)
            {
                task.Id = Guid.NewGuid().ToString("N");
                task.CreationDate = now;
                task.LastModifiedDate = now;
                this.Tasks.Add(task);
                insertedTasksMapper.Add(new AssetMapper { LocalId = task.LocalId, RemoteId = task.Id, LastSynchronizationDate = now });
            }

            List<AssetMapper> modifiedTasksMapper = new List<AssetMapper>();
            foreach (OutlookTask task in changeset.ModifiedTasks)
            {
                // A task deleted in Outlook meanwhile stays deleted.
                int index = this.Tasks.FindIndex(t => t.Id == task.Id);
                if (index >= 0)
                {
                    // The phone does not send the creation date.
                    task.CreationDate = this.Tasks[index].CreationDate;
                    task.LastModifiedDate = now;
                    this.Tasks[index] = task;
                    modifiedTasksMapper.Add(new AssetMapper { LocalId = task.LocalId, RemoteId = task.Id, LastSynchronizationDate = now });
                }
            }

            foreach (ServerDeletedAsset deletedTask in changeset.DeletedTasks)
            {
                if (this.Tasks.RemoveAll(t => t.Id == deletedTask.Id) > 0)
                {
                    this.DeletedTasks.Add(new ServerDeletedAsset { Id = deletedTask.Id, DeletionDate = now });
                }
            }

            result.InsertedTasksMapper = insertedTasksMapper;
            result.ModifiedTasksMapper = modifiedTasksMapper;
        }
    }
}
