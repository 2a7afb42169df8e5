/*
 * Shows projects on a pivot with three lists: active, not started and completed. Each list is
 * filled lazily, getting its items only when its pivot item is selected and its ItemsSource is
 * still null. Each time the page's delayed actions run, it may select the not-started tab from the
 * URI, drop all cached lists if shared data changed since the last fill, fill the current tab and
 * build the application bar once. Tapping a project, or pressing an add button, navigates to the
 * matching view or edit page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class AllProjects : Controls.RadPhoneApplicationPage
    {
        /// <summary>
        /// Time of the last fill, compared against ApplicationHelpers.LastDataUpdateTime to tell
        /// whether the loaded lists are out of date.
        /// </summary>
        DateTime lastDataUpdateTime = DateTime.Now;
        public AllProjects()
        {
            InitializeComponent();
            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, PageTitle);
        }

        public override void OnExecuteDelayedActions(NavigationMode navigationMode)
        {
            base.OnExecuteDelayedActions(navigationMode);

            // A navigation URI containing "not_started" opens the page on the not-started tab
            // instead of the default one.
            if (this.NavigationService.CurrentSource.ToString().Contains("not_started"))
            {
                MainPivot.SelectedItem = NotStartedPivotItem;
            }

            // If data was changed after the last fill, all three sources are nulled so that each
            // tab reloads from the database when it is next populated, rather than keeping its old
            // list.
            if (ApplicationHelpers.LastDataUpdateTime > lastDataUpdateTime)
            {
                ClearListBoxDataSource();
            }

            PopulateProjects();
            this.PopulateApplicationBar();
        }

        private void PopulateApplicationBar()
        {
            // This runs on every delayed-actions call, including returns to the page, so buttons
            // and menu items are added only the first time to avoid duplicates.
            if (this.ApplicationBar.Buttons.Count > 0)
            {
                return;
            }

            var newProjectButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/Add.png", UriKind.RelativeOrAbsolute)) { Text = Strings.NewProjectAppButtonText };
            newProjectButton.Click += new EventHandler(NewProject_Click);
            this.ApplicationBar.Buttons.Add(newProjectButton);


            this.ApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
            this.ApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
        }

        private void ClearListBoxDataSource()
        {
            this.CompletedProjects.ItemsSource = null;
            this.NotStartedProjects.ItemsSource = null;
            this.ActiveProjects.ItemsSource = null;
        }

        private void ShowProjectDetails(Project project)
        {
            this.NavigationService.SafeNavigate(new Uri("/Views/ViewProject.xaml?ProjectId=" + project.Id, UriKind.Relative));
        }

        private void OnItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            // List items are Lazy<Project> wrappers, and Value loads the project on first access;
            // the null check skips navigation when no project comes back.
            var project = ((sender as RadDataBoundListBox).SelectedItem as Lazy<Project>).Value;
            if (project != null)
            {
                this.ShowProjectDetails(project);
            }
        }

        private void NewProject_Click(object sender, EventArgs e)
        {
            NavigationService.SafeNavigate(new Uri("/Views/EditProject.xaml", UriKind.Relative));
        }

        private void AddTaskButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.SafeNavigate(new Uri("/Views/EditTask.xaml", UriKind.Relative));
        }

        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.PopulateProjects();
        }

        private void PopulateProjects()
        {
            // Stamped before filling, so any data update made after this moment marks the lists
            // stale on the next visit.
            lastDataUpdateTime = DateTime.Now;
            // Index 0, 1 and 2 map to active, not started and completed; any other index fills
            // nothing. The second and third tabs are queued with Dispatcher.BeginInvoke, so their
            // query runs after the current dispatcher work, while the first tab fills at once.
            switch (MainPivot.SelectedIndex)
            {
                case 0:
                    this.PopulateActiveProjects();
                    break;
                case 1:
                    this.Dispatcher.BeginInvoke(() => this.PopulateNotStartedProjects());
                    break;
                case 2:
                    this.Dispatcher.BeginInvoke(() => this.PopulateCompletedProjects());
                    break;
            }
        }

        private void PopulateCompletedProjects()
        {
            // Only an empty source is filled, so returning to a tab reuses its loaded list until
            // ClearListBoxDataSource resets it.
            if (this.CompletedProjects.ItemsSource == null)
            {
                this.CompletedProjects.ItemsSource = Project.GetProjectsByStatus(ApplicationHelpers.PROJECT_STATUS_COMPLETED_ID);
            }
        }

        private void PopulateNotStartedProjects()
        {
            if (this.NotStartedProjects.ItemsSource == null)
            {
                this.NotStartedProjects.ItemsSource = Project.GetProjectsByStatus(ApplicationHelpers.PROJECT_STATUS_NOT_STARTED_ID);
            }
        }

        private void PopulateActiveProjects()
        {
            if (this.ActiveProjects.ItemsSource == null)
            {
                this.ActiveProjects.ItemsSource = Project.GetProjectsByStatus(ApplicationHelpers.PROJECT_STATUS_ACTIVE_ID);
            }
        }
    }
}
