using System;
using System.Net.NetworkInformation;
using System.Windows;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    /// <summary>
    /// Starts a sync with the first active provider and forwards its outcome to subscribers;
    /// IsSyncInProgress prevents overlapping runs.
    /// </summary>
    public static class SynchronizationManager
    {
        /// <summary>
        /// Notifies that a synchronization process successfully completed.
        /// </summary>
        public static event EventHandler<EventArgs> SyncCompleted;

        /// <summary>
        /// Notifies that a synchronization process was started.
        /// </summary>
        public static event EventHandler<EventArgs> SyncStarted;

        /// <summary>
        /// Notifies that a synchronization process failed.
        /// </summary>
        public static event EventHandler<SynchronizationFailedEventArgs> SyncFailed;

        /// <summary>
        /// Set by IgnoreNotifications and cleared only when the provider reports completion or
        /// failure.
        /// </summary>
        public static bool IsSyncInProgress { get; set; }

        /// <summary>
        /// Gets whether one or more providers are defined.
        /// </summary>
        public static bool AreProvidersDefined
        {
            get
            {
                return OutlookCloudTaskProvider.GetActiveProviders().Count() > 0;
            }
        }

        
        /// <summary>
        /// Notifies the SynchonizationManager that some of the local data was changed.
        /// </summary>
        public static void OnLocalDataChanged()
        {
            if (!IsSyncInProgress)
            {
                AutoSyncLocalChanges();
            }
        }

        /// <summary>
        /// Calls asynchronous syncronization with the first active provider.
        /// </summary>
        public static void Sync()
        {
            if (ApplicationHelpers.IsFreeRiding())
            {
                return;
            }

            if (IsSyncInProgress)
            {
                return;
            }

            var activeProviders = OutlookCloudTaskProvider.GetActiveProviders();
            // Only the first active provider is synced; the loop ends with break after starting
            // it, and with no providers nothing happens.
            foreach (OutlookCloudTaskProvider provider in activeProviders)
            {
                // Checked before any state changes, so with no network the flag stays clear and no
                // event is raised.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    MessageBox.Show(
                        Strings.NoInternetConnectionAvailableMessage,
                        Strings.NoInternetConnectionAvailableMessageTitle,
                        MessageBoxButton.OK);
                    return;
                }

                // Set before SyncStarted so that local changes made by subscribers do not start a
                // second sync through OnLocalDataChanged.
                IgnoreNotifications();
                if (SyncStarted != null)
                {
                    SyncStarted(null, EventArgs.Empty);
                }

                // Handlers are attached before SyncChanges, which reports a call that fails to
                // start at once. Each Sync loads a new provider instance, so they never add up.
                provider.SyncCompleted += OnProviderSyncCompleted;
                provider.SyncFailed += OnProviderSyncFailed;
                provider.SyncChanges();
                break;
            }
        }

        internal static void IgnoreNotifications()
        {
            SynchronizationManager.IsSyncInProgress = true;
        }

        internal static void ResumeNotifications()
        {
            SynchronizationManager.IsSyncInProgress = false;
        }
        
        /// <summary>
        /// Calls synchronization with the first active provider.
        /// </summary>
        private static void AutoSyncLocalChanges()
        {
            Sync();
        }

        private static void OnProviderSyncFailed(object sender, SynchronizationFailedEventArgs e)
        {
            ResumeNotifications();
            if (SyncFailed != null)
            {
                SyncFailed(sender, e);
            }
        }

        private static void OnProviderSyncCompleted(object sender, EventArgs e)
        {
            ResumeNotifications();
            if (SyncCompleted != null)
            {
                SyncCompleted(sender, EventArgs.Empty);
            }
        }
    }

    public class SynchronizationFailedEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
    }
}
