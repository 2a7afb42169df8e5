/*
 * Shows the active Outlook task accounts in a list and lets the user open, add, delete or
 * synchronize them. On each arrival the page reads an optional SyncProviderId from the query
 * string and reloads the accounts from OutlookCloudTaskProvider.GetActiveProviders. If that id
 * matches an account on a new navigation, the page marks the account as synchronizing and starts a
 * sync, and the account's SyncCompleted event clears the mark. Deleting an account, from the bar
 * or a context menu, rebuilds the whole list from storage. The application bar is built once and
 * reused.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Telerik.WindowsPhone.Tasks.Models3;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;
using System.Collections;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class SyncProvidersList : Controls.RadPhoneApplicationPage
    {
        /// <summary>
        /// Built lazily by GetDefaultApplicationBar, so later arrivals reuse the same buttons and
        /// click handlers.
        /// </summary>
        private IApplicationBar defaultApplicationBar;
        /// <summary>
        /// Stays 0 until a query string sets it. A value of 0 or less makes PopulateProviders skip
        /// the lookup.
        /// </summary>
        private int syncProviderId;
        /// <summary>
        /// Set by PopulateProviders to the account whose Id equals syncProviderId. If no account
        /// matches, it keeps any earlier value.
        /// </summary>
        private ICloudTaskProvider providerToSync;
        /// <summary>
        /// Holds the latest GetActiveProviders result and is also the list's ItemsSource.
        /// </summary>
        private IEnumerable providers;

        public SyncProvidersList() 
        {
      
            InitializeComponent();        
        }

        public override void OnExecuteDelayedActions(NavigationMode navigationMode)
        {
            base.OnExecuteDelayedActions(navigationMode);
            // The trial answer arrives in the callback. OK opens the store details page, and any
            // other answer navigates back.
            if (ApplicationHelpers.IsFreeRiding())
            {
                RadMessageBox.Show(Strings.TrialMessageTitle, MessageBoxButtons.YesCancel, Strings.TrialMessageSynchronization, null, false, true, HorizontalAlignment.Stretch, VerticalAlignment.Top, result =>
                {
                    if (result.Result == DialogResult.OK)
                    {
                        Microsoft.Phone.Tasks.MarketplaceDetailTask task = new Microsoft.Phone.Tasks.MarketplaceDetailTask();
                        task.Show();
                    }
                    else
                    {
                        this.NavigationService.GoBack();
                    }
                });
            }
            // TryParse writes 0 when the text is not a number. For example, "?SyncProviderId=3"
            // stores 3.
            if (NavigationContext.QueryString.ContainsKey("SyncProviderId"))
                int.TryParse(NavigationContext.QueryString["SyncProviderId"], out this.syncProviderId);

            // Must run before the check below, because it is what sets providerToSync.
            this.PopulateProviders();

            // Only on arrival from the account page: coming back here from a page opened since
            // must neither sync again nor drop the pages below.
            if (this.providerToSync != null && navigationMode == NavigationMode.New)
            {
                this.SynchronizeProviderInitially(this.providerToSync);

                // Drops the two pages below this one from the back stack (the account page and
                // the list it was opened from), so that Back from here skips them.
                for (int n = 0; n < 2; n++)
                    this.NavigationService.RemoveBackEntry();
            }

            SetApplicationBar();
        }

        /// <summary>
        /// The only caller passes providerToSync, so the flag and the event belong to the same
        /// account. The flag is set before Sync so the list shows the account as synchronizing at
        /// once.
        /// </summary>
        private void SynchronizeProviderInitially(ICloudTaskProvider provider)
        {
            this.providerToSync.IsSynchronizing = true;
            provider.SyncCompleted += this.provider_SyncCompleted;
            SynchronizationManager.Sync();
        }

        /// <summary>
        /// Clears the flag on providerToSync rather than on sender.
        /// </summary>
        private void provider_SyncCompleted(object sender, EventArgs e)
        {
            this.providerToSync.IsSynchronizing = false;
        }

        private void SetApplicationBar()
        {
            // Only fills an empty bar, so a bar already on the page is kept.
            if (ApplicationBar == null)
                ApplicationBar = this.GetDefaultApplicationBar();
        }

        /// <summary>
        /// Builds the accounts bar on the first call and returns the same bar afterwards.
        /// </summary>
        private IApplicationBar GetDefaultApplicationBar()
        {
            if (this.defaultApplicationBar == null)
            {
                this.defaultApplicationBar = new ApplicationBar();

                var syncButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/sync.png", UriKind.Relative)) { Text = Strings.SynchronizeAppButtonText };
                syncButton.Click += this.Synchronize_Click;
                this.defaultApplicationBar.Buttons.Add(syncButton);

                var deleteButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/delete.png", UriKind.Relative)) { Text = Strings.DeleteAppButtonText };
                deleteButton.Click += this.Delete_Click;
                this.defaultApplicationBar.Buttons.Add(deleteButton);

                this.defaultApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
                this.defaultApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
            }

            return this.defaultApplicationBar;
        }

        /// <summary>
        /// Scans for the first account with a matching Id. For example, with id 3 and accounts 1
        /// and 3, providerToSync becomes account 3.
        /// </summary>
        void PopulateProviders()
        {
            this.providers = OutlookCloudTaskProvider.GetActiveProviders();

            if (syncProviderId > 0)
            {
                foreach (ICloudTaskProvider provider in this.providers)
                {
                    if (provider.Id == syncProviderId)
                    {
                        this.providerToSync = provider;
                        break;
                    }
                }
            }

            // Assigning a fresh enumerable replaces the shown items rather than editing them.
            this.ProvidersList.ItemsSource = this.providers;
        }

        private void ShowProviderDetails(ICloudTaskProvider cloudProvider)
        {
            // Passes the account Id as ProviderId. The add handlers open the same page without it.
            this.NavigationService.SafeNavigate(
                new Uri(string.Format("/Views/EditOutlookProvider.xaml?ProviderId={0}", cloudProvider.Id),
                        UriKind.Relative));
        }

        private void Providers_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            // Items that are not OutlookCloudTaskProvider are ignored.
            object selectedItem = (sender as RadDataBoundListBox).SelectedItem;
            if (selectedItem != null)
            {
                var provider = selectedItem as OutlookCloudTaskProvider;
                if (provider != null)
                    ShowProviderDetails(provider);
            }
        }

        private void Synchronize_Click(object sender, EventArgs e)
        {
            // Unlike the initial sync, this sets no IsSynchronizing flag on any account.
            SynchronizationManager.Sync();
        }

        private void SyncOutlook_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.SafeNavigate(new Uri("/Views/EditOutlookProvider.xaml", UriKind.RelativeOrAbsolute));
        }

        private void Delete_Click(object sender, EventArgs e)
        {
            var provider = this.ProvidersList.SelectedItem as OutlookCloudTaskProvider;
            // With no account selected there is none to name or delete.
            if (provider == null)
            {
                return;
            }

            // The message inserts the account name into DeleteProviderMessage. Only an OK answer
            // deletes.
            RadMessageBox.Show(Strings.DeleteProviderMessageTitle, MessageBoxButtons.YesCancel, string.Format(Strings.DeleteProviderMessage, provider.Name), null, false,
                true, HorizontalAlignment.Stretch, VerticalAlignment.Top, result =>
                {
                    if (result.Result == DialogResult.OK)
                    {
                        DeleteProvider(provider);
                    }
                });
        }

        private void RadContextMenuItem_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The opened context menu takes the data of the item it was opened on.
            DeleteProvider((sender as FrameworkElement).DataContext as OutlookCloudTaskProvider);
        }

        /// <summary>
        /// Only the given account is deleted. The list is then rebuilt from storage.
        /// </summary>
        private void DeleteProvider(OutlookCloudTaskProvider provider)
        {
            // PopulateProviders runs again afterwards, which also repeats the syncProviderId
            // lookup.
            provider.Delete();
            this.PopulateProviders();
        }

        private void AddProvider_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.SafeNavigate(new Uri("/Views/EditOutlookProvider.xaml", UriKind.RelativeOrAbsolute));
        }
    }
}
