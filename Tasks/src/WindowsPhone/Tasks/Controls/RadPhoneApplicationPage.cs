/*
 * Base page that locks orientation from the stored settings, tracks the frame's navigation mode,
 * and runs a virtual delayed-actions hook either at once or after the page transition finishes.
 * While the page is current, it mirrors the global synchronization state in a system tray progress
 * indicator. The frame's Navigating handler lives from construction until the page leaves the
 * journal. The sync event handlers live only between OnNavigatedTo and OnNavigatedFrom, so only
 * the page on screen reacts to sync events.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks.Controls
{
    public class RadPhoneApplicationPage : PhoneApplicationPage
    {
        /// <summary>
        /// Last NavigationMode reported by the frame's Navigating event; it holds the enum's
        /// default value until one has been seen.
        /// </summary>
        private NavigationMode navigationMode;

        public RadPhoneApplicationPage()
        {
            // RootFrame is null when the root visual is not a RadPhoneApplicationFrame; then no
            // mode is ever recorded.
            if (RootFrame != null)
            {
                RootFrame.Navigating += RootFrame_Navigating;
            }

            // GetSettings creates and saves default settings when none exist, so building the
            // first page can write to the database.
            var settings = ApplicationSettings.GetSettings();
            if (settings != null && settings.IsLockOrientationEnabled)
            {
                this.SupportedOrientations = SupportedPageOrientation.Portrait;
            }
            else
            {
                this.SupportedOrientations = SupportedPageOrientation.Portrait | SupportedPageOrientation.Landscape;
            }
        }


        /// <summary>
        /// The as cast yields null instead of throwing when the root visual is some other frame
        /// type.
        /// </summary>
        private Telerik.Windows.Controls.RadPhoneApplicationFrame RootFrame
        {
            get
            {
                return Application.Current.RootVisual as Telerik.Windows.Controls.RadPhoneApplicationFrame;
            }
        }

        /// <summary>
        /// Override point for work that should wait until the page is shown; it receives the
        /// recorded navigation mode, and the base version does nothing.
        /// </summary>
        public virtual void OnExecuteDelayedActions(NavigationMode navigationMode)
        {

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // With no previous URI there is no page transition to wait for, so the hook runs at
            // once.
            if (RootFrame.PreviousUri == null)
            {
                OnExecuteDelayedActions(this.navigationMode);
            }
            else
            {
                // The handler removes itself on its first call, so the hook runs once per
                // navigation.
                RootFrame.PageTransitionCompleted += new EventHandler<EventArgs>(RadPhoneApplicationPage_PageTransitionCompleted);
            }

            // A fresh hidden indicator is installed on each arrival; if a sync is already running,
            // its SyncStarted has already fired, so progress is shown directly.
            SystemTray.ProgressIndicator = new ProgressIndicator();
            SystemTray.ProgressIndicator.IsIndeterminate = true;
            SystemTray.ProgressIndicator.IsVisible = false;
            if (SynchronizationManager.IsSyncInProgress)
            {
                this.ShowSyncProgress();
            }
            // The manager's events are static and would keep this page alive; OnNavigatedFrom
            // removes these handlers.
            SynchronizationManager.SyncStarted += this.SynchronizationManager_SyncStarted;
            SynchronizationManager.SyncCompleted += this.OnSynchronizationManagerSyncCompleted;
            SynchronizationManager.SyncFailed += this.OnSynchronizationManagerSyncFailed;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            SynchronizationManager.SyncStarted -= this.SynchronizationManager_SyncStarted;
            SynchronizationManager.SyncCompleted -= this.OnSynchronizationManagerSyncCompleted;
            SynchronizationManager.SyncFailed -= this.OnSynchronizationManagerSyncFailed;
        }

        /// <summary>
        /// The page leaves the journal for good (Back from it, or RemoveBackEntry), so it stops
        /// following the frame's navigations and the frame no longer keeps it alive.
        /// </summary>
        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            if (RootFrame != null)
            {
                RootFrame.Navigating -= RootFrame_Navigating;
            }
        }

        private void RootFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Recorded on every frame navigation while the page is in the journal, including
            // navigations away from this page; the value used is the last one seen before the
            // delayed actions run.
            this.navigationMode = e.NavigationMode;
        }

        private void RadPhoneApplicationPage_PageTransitionCompleted(object sender, EventArgs e)
        {
            RootFrame.PageTransitionCompleted -= new EventHandler<EventArgs>(RadPhoneApplicationPage_PageTransitionCompleted);
            // BeginInvoke queues the hook for a later dispatcher pass instead of running it inside
            // the frame's event.
            Dispatcher.BeginInvoke(() =>
                {
                    OnExecuteDelayedActions(this.navigationMode);
                });
        }


        private void OnSynchronizationManagerSyncFailed(object sender, SynchronizationFailedEventArgs e)
        {
            // On failure both tray and indicator are hidden at once, and a message box appears
            // only when an error text was supplied.
            SystemTray.IsVisible = false;
            if (SystemTray.ProgressIndicator != null)
            {
                SystemTray.ProgressIndicator.IsVisible = false;
            }

            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                MessageBox.Show(e.ErrorMessage, Strings.ProviderSynchronizationFailedMessageTitle, MessageBoxButton.OK);
            }
        }

        private void OnSynchronizationManagerSyncCompleted(object sender, EventArgs e)
        {
            if (SystemTray.ProgressIndicator != null)
            {
                // The success text stays visible for one second, then OnTimerTick hides the
                // indicator and tray; with no indicator the tray is hidden right away.
                SystemTray.ProgressIndicator.IsIndeterminate = false;
                SystemTray.ProgressIndicator.Value = 0;
                SystemTray.ProgressIndicator.Text = Strings.SynchronizationOKProgressStatusMessage;
                this.timer = new DispatcherTimer();
                this.timer.Interval = TimeSpan.FromMilliseconds(1000);
                this.timer.Tick += this.OnTimerTick;
                this.timer.Start();
            }
            else
            {
                SystemTray.IsVisible = false;
            }
        }

        private DispatcherTimer timer;
        
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopping and detaching makes the tick fire only once per completed sync.
            this.timer.Stop();
            this.timer.Tick -= OnTimerTick;
            SystemTray.ProgressIndicator.IsVisible = false;
            SystemTray.IsVisible = false;
        }

        void SynchronizationManager_SyncStarted(object sender, EventArgs e)
        {
            this.ShowSyncProgress();
        }

        /// <summary>
        /// Shared by the SyncStarted handler and OnNavigatedTo, so a sync already running shows the
        /// same indeterminate progress as one that starts later.
        /// </summary>
        private void ShowSyncProgress()
        {
            SystemTray.IsVisible = true;
            if (SystemTray.ProgressIndicator != null)
            {
                SystemTray.ProgressIndicator.IsIndeterminate = true;
                SystemTray.ProgressIndicator.IsVisible = true;
                SystemTray.ProgressIndicator.Text = Strings.SynchronizationInProgressStatusMessage;
            }
        }
    }
}
