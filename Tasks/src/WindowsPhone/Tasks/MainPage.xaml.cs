/*
 * Acts as the app's home page: when loaded, it either handles a photo passed in through the query
 * string ("token" or "FileId") by opening the task editor, or it adds a HomePanorama as the second
 * child of LayoutRoot. Each navigation here runs any pending database update, refreshes the
 * panorama and clears the back stack. The first load also shows the trial and rating prompts and
 * starts a one-time sync. Flags and a cached application bar stop this work from repeating on the
 * same page instance, and finished syncs refresh the panorama lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Telerik.WindowsPhone.Tasks.Models3;
using Telerik.WindowsPhone.Tasks.Utils;
using Telerik.Windows.Controls;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class MainPage : Controls.RadPhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
            Loaded += MainPage_Loaded;

            // The handler is attached to a static event, so any sync, whether started here or
            // elsewhere, refreshes this page's panorama once it exists.
            SynchronizationManager.SyncCompleted += this.SynchronizationManager_SyncCompleted;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Paired with SetRootFrameBackground in OnNavigatingFrom, so the frame background is
            // removed only while this page is shown.
            ApplicationHelpers.RemoveRootFrameBackground();

            if (DataBaseUpdateHelper.IsDataBaseUpdateNeeded())
            {
                // BeginInvoke queues the update to run after this method returns, so the blocking
                // warning at the end of this block is shown and dismissed before the update
                // starts.
                this.Dispatcher.BeginInvoke(() =>
                {
                    DataBaseUpdateHelper.PerformDataBaseUpdate();

                    var result = MessageBox.Show("Do you want to see what is new in this version?", "Successfull database update.", MessageBoxButton.OKCancel);

                    if (result == MessageBoxResult.OK)
                    {
                        // Queued again so that navigation runs only after the confirmation box has
                        // closed; a navigation error is swallowed and the user stays on the home
                        // page.
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            try
                            {
                                this.NavigationService.SafeNavigate(new Uri("/Views/WhatIsNew.xaml", UriKind.Relative));
                            }
                            catch { }
                        });
                    }
                });

                MessageBox.Show("Depending on the number of tasks you have it may take some time.\nPlease wait, and do not close the application.", "Database update is needed", MessageBoxButton.OK);
            }

            // More than one child means ShowPanorama has already added the panorama at index 1. On
            // a first visit, before Loaded has run, it may not exist yet.
            if (LayoutRoot.Children.Count > 1)
            {
                var homePanorama = LayoutRoot.Children[1] as HomePanorama;
                homePanorama.UpdateListBoxesData();
                homePanorama.SetPanoramaItemsVisibility();
            }

            // Emptying the back stack makes this page the root, so pressing Back here leaves the
            // app instead of returning to an editor or settings page.
            while (NavigationService.CanGoBack)
            {
                 NavigationService.RemoveBackEntry();
            }
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            ApplicationHelpers.SetRootFrameBackground();
        }

        /// <summary>
        /// Set once the photo query string has been handled, so a later load of this page instance
        /// does not open the editor again with the same token.
        /// </summary>
        private bool isPhotoTokenHandled;
        private bool isTrialMessageDisplayed;
        private bool isInitialSyncDone;
        private IApplicationBar defaultApplicationBar;

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps the launch work (prompts, startup count, sync) to one run per
            // page instance, even if Loaded fires again when the page is shown anew.
            Loaded -= MainPage_Loaded;

            if (!IsCalledByExtras())
            {
                ShowPanorama();
            }
            else
            {
                PerformExtras();
            }

            LittleWatson.CheckForPreviousException();

            LicenseInformation licenseInfo = new LicenseInformation();

            ApplicationInfo appInfo = ApplicationInfo.GetApplicationInfo();

            // The prompt needs all four conditions: a trial license, an expired trial, the user
            // not having opted out, and no earlier display on this instance. If any fails, the
            // sync starts directly.
            if (licenseInfo.IsTrial() && appInfo.IsTrialExpired && appInfo.AskForTrialAfterExpiration && !this.isTrialMessageDisplayed)
            {
                this.isTrialMessageDisplayed = true;

                RadMessageBox.Show(Strings.TrialMessageTitle, MessageBoxButtons.YesNo, Strings.TrialMessage, Strings.TrialMessageBoxContent, false, true, HorizontalAlignment.Stretch, VerticalAlignment.Top,
                    (result) =>
                    {
                        if (result.Result == DialogResult.Yes)
                        {
                            MarketplaceDetailTask task = new MarketplaceDetailTask();
                            task.Show();

                            this.PerformInitialSync();
                        }
                        else
                        {
                            // Choosing No with the checkbox ticked turns off future prompts; this
                            // branch does not start the initial sync.
                            appInfo.AskForTrialAfterExpiration = !result.IsCheckBoxChecked;
                            appInfo.Save();
                        }
                    });
            }
            else
            {
                this.PerformInitialSync();
            }

            // Counted and saved on every first load of a page instance.
            appInfo.ApplicationStartUpCount++;
            appInfo.Save();

            if (!appInfo.IsApplicationRatingBoxAlreadyDisplayed && ApplicationHelpers.IsRatingTime)
            {
                MessageBoxResult result = MessageBox.Show(Strings.PleaseRateApplicationMessage, Strings.PleaseRateApplicationMessageTitle, MessageBoxButton.OKCancel);

                // The flag is saved before the answer is checked, so the rating request appears at
                // most once, whichever button is pressed.
                appInfo.IsApplicationRatingBoxAlreadyDisplayed = true;
                appInfo.Save();
                if (result == MessageBoxResult.OK)
                {
                    MarketplaceReviewTask reviewTask = new MarketplaceReviewTask();
                    reviewTask.Show();
                }
            }
        }

        private void PerformInitialSync()
        {
            // Guarded so that the trial "Yes" path and the direct path cannot each start a sync on
            // the same instance.
            if (!this.isInitialSyncDone)
            {
                SynchronizationManager.Sync();
                isInitialSyncDone = true;
            }
        }

        private void PerformExtras()
        {
            isPhotoTokenHandled = true;

            IDictionary<String, String> queryString = NavigationContext.QueryString;
            // "token" wins when both keys are present. This runs only after IsCalledByExtras has
            // found one of the keys, so the fallback lookup of "FileId" has a key to read.
            String photoToken = queryString.ContainsKey("token") ? queryString["token"] : queryString["FileId"];
            if (!string.IsNullOrEmpty(photoToken))
            {
                MediaLibrary mediaLibrary = new MediaLibrary(); 
                Picture photo = mediaLibrary.GetPictureFromToken(photoToken);
                if (photo != null)
                {
                    // The image stream is handed over through a shared static, and the
                    // "openFromPhoto" query string tells the editor to read it from there.
                    ApplicationHelpers.ExtrasImageStream = photo.GetImage();
                    this.NavigationService.SafeNavigate(new Uri("/Views/EditTask.xaml?openFromPhoto", UriKind.Relative));                    
                }
                else
                {
                    // When no picture matches the token, the normal home view is shown instead.
                    ShowPanorama();
                }
            }
        }

        private bool IsCalledByExtras()
        {
            IDictionary<String, String> queryString = NavigationContext.QueryString;
            if (queryString.ContainsKey("token") || queryString.ContainsKey("FileId"))
            {
                // True only until PerformExtras sets the flag, so the same launch arguments are
                // acted on once.
                if (!isPhotoTokenHandled)
                {
                    return true;
                }
            }

            return false;
        }

        private void ShowPanorama()
        {
            // Adding only when LayoutRoot has exactly one child keeps a single panorama at index
            // 1, the position the refresh code reads from.
            if (LayoutRoot.Children.Count == 1)
            {
                LayoutRoot.Children.Add(new HomePanorama());
            }

            this.RadBusyIndicator1.IsRunning = false;
            this.SetApplicationBar();
        }

        private void SetApplicationBar()
        {
            // An application bar that is already set is kept rather than replaced.
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = this.GetDefaultApplicationBar();
            }
        }

        /// <summary>
        /// Builds the home page bar on the first call and returns the same bar afterwards.
        /// </summary>
        private IApplicationBar GetDefaultApplicationBar()
        {
            // Caching lets ShowPanorama run more than once without adding duplicate buttons or
            // click handlers.
            if (this.defaultApplicationBar == null)
            {
                this.defaultApplicationBar = new ApplicationBar();

                var syncButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/sync.png", UriKind.Relative)) { Text = Strings.SynchronizeAppButtonText };
                syncButton.Click += this.SynchronizeButton_Click;
                this.defaultApplicationBar.Buttons.Add(syncButton);

                this.defaultApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
                this.defaultApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
            }

            return this.defaultApplicationBar;
        }

        private void PopulateButton_Click(object sender, EventArgs e)
        {
        }

        private void SynchronizeButton_Click(object sender, EventArgs e)
        {
            // Users flagged as free-riding get a purchase prompt instead of a sync. Choosing Yes
            // opens the app's store page.
            if (ApplicationHelpers.IsFreeRiding())
            {
                RadMessageBox.Show(Strings.TrialMessageTitle, MessageBoxButtons.YesNo, Strings.TrialMessageSynchronization, null, false, true, HorizontalAlignment.Stretch, VerticalAlignment.Top,
                    (result) =>
                    {
                        if (result.Result == DialogResult.Yes)
                        {
                            MarketplaceDetailTask task = new MarketplaceDetailTask();
                            task.Show();
                        }
                    });
            }
            else
            {
                // With no active provider, the user is sent to the provider list to set one up
                // rather than starting an empty sync.
                if (OutlookCloudTaskProvider.GetActiveProviders().Count() > 0)
                {
                    SynchronizationManager.Sync();
                }
                else
                {
                    NavigationService.SafeNavigate(new Uri("/Views/SyncProvidersList.xaml", UriKind.Relative));
                }
            }
        }

        private void SynchronizationManager_SyncCompleted(object sender, EventArgs e)
        {
            // The same child-count check as in OnNavigatedTo: if the panorama has not been added
            // yet, the completed sync is ignored.
            if (LayoutRoot.Children.Count > 1)
            {
                var homePanorama = (LayoutRoot.Children[1] as HomePanorama);
                homePanorama.UpdateListBoxesData();
            }
        }

        private void SearchButton_Click(object sender, EventArgs e)
        {
        }
    }
}
