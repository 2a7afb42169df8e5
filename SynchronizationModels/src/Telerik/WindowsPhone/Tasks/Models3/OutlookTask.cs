/*
 * Data contracts for a task exchanged with an Outlook server and for a batch of server changes. A
 * task carries a string server Id alongside an integer LocalId, with nullable due, reminder,
 * completion and recurrence dates. The changeset groups new, modified and deleted tasks with a
 * SyncState string, all as public fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SynchronizationModels;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    [DataContract]
    [KnownType(typeof(OutlookTask))]
    public class OutlookTask
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateTime? DueDate { get; set; }

        [DataMember]
        public DateTime? ReminderDate { get; set; }

        [DataMember]
        public string CategoryName { get; set; }

        [DataMember]
        public string ProjectId { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int Priority { get; set; }

        [DataMember]
        public bool IsCompleted { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public int LocalId { get; set; }

        [DataMember]
        public DateTime? CompletionDate { get; set; }

        [DataMember]
        public DateTime LastModifiedDate { get; set; }

        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public int RecurrenceType { get; set; }

        /// <summary>
        /// No DataMember here, so data contract serialization drops it.
        /// </summary>
        public DateTime? RecurrenceDate { get; set; }
    }

    [KnownType(typeof(OutlookTask))]
    public class SynchronizationChangeset
    {
        public IEnumerable<OutlookTask> NewTasks;
        public IEnumerable<OutlookTask> ModifiedTasks;
        /// <summary>
        /// Deleted tasks carry only a string Id and a deletion date.
        /// </summary>
        public IEnumerable<ServerDeletedAsset> DeletedTasks;
        public string SyncState;
    }
}
