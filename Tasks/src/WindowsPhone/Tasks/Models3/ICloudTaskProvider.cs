/*
 * Contract for a task source kept in step with a remote store. SyncChanges starts synchronization,
 * and events signal remote or local data changes, completion or failure. Properties hold identity,
 * last sync time, interval and connection state.
 */
using System;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    public interface ICloudTaskProvider
    {
        event EventHandler<EventArgs> RemoteDataUpdated;
        event EventHandler<EventArgs> LocalDataUpdated;
        event EventHandler<EventArgs> SyncCompleted;
        event EventHandler<SynchronizationFailedEventArgs> SyncFailed;

        int Id { get; set; }
        string Name { get; set; }

        DateTime? LastSynchronizeDate { get; set; }

        ProviderUpdateInterval UpdateInterval { get; set; }

        bool WasLastConnectionSuccessfull { get; set; }

        bool IsSynchronizing { get; set; }

        void SyncChanges();
    }
}
