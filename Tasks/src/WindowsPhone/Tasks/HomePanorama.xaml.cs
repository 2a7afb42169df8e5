using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    /// <summary>
    /// The home screen that MainPage adds under its busy indicator: today's and overdue tasks,
    /// the categories with their open task counts, the active projects and links to the other
    /// pages.
    /// </summary>
    public partial class HomePanorama : UserControl
    {
        public HomePanorama()
        {
            InitializeComponent();

            // MainPage refreshes an existing panorama itself, but only when it returns to it.
            this.UpdateListBoxesData();
            this.SetPanoramaItemsVisibility();
        }

        /// <summary>
        /// Reloads every list from the database.
        /// </summary>
        public void UpdateListBoxesData()
        {
            DateTime today = DateTime.Now.Date;

            // As in the tile cache, repeating master tasks are left out and their occurrences of
            // the day are shown instead, so no task shows twice.
            var todayQuery = SterlingService.Current.CurrentDatabase.Query<Task, DateTime, bool, int>("Task_DueDate_IsCompleted").Where(k => k.Index.Item1.Date == today).Where(k => !k.Index.Item2);
            List<Task> todayTasks = Task.FilterMasterOcurrenceTasks(todayQuery).Select(k => k.LazyValue.Value).ToList();
            todayTasks.AddRange(Task.GetOcurrenceTasksForDateRange(today, today.AddDays(1), 1, true, false));
            this.TodayTasks.ItemsSource = todayTasks;
            this.OverdueTasks.ItemsSource = Task.GetOverDueTasks(today).Select(k => k.LazyValue.Value).ToList();

            List<ListBoxItem> categoryItems = new List<ListBoxItem>();
            foreach (TaskCategory category in TaskCategory.GetAll())
            {
                categoryItems.Add(new ListBoxItem
                {
                    Content = new CategoryCountModel { Category = category, TaskCount = category.GetActiveTasks().Count() },
                    ContentTemplate = this.Resources["CategoryItemTemplate"] as DataTemplate
                });
            }

            // The categories with the most open tasks come first.
            categoryItems.Sort(new CategoryTaskCountComparer());
            this.Categories.ItemsSource = categoryItems;

            this.ActiveProjects.ItemsSource = Project.GetProjectsByStatus(ApplicationHelpers.PROJECT_STATUS_ACTIVE_ID);
        }

        /// <summary>
        /// Shows the categories, the projects and the overdue tasks only where the settings ask for
        /// them.
        /// </summary>
        public void SetPanoramaItemsVisibility()
        {
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            this.CategoriesPivotItem.Visibility = settings.AreCategoriesDisplayedOnHomeScreen ? Visibility.Visible : Visibility.Collapsed;
            this.ProjectsPivotItem.Visibility = settings.AreProjectsDisplayedOnHomeScreen ? Visibility.Visible : Visibility.Collapsed;
            this.OverdueTasksPanel.Visibility = settings.ShowOverDueTasksOnHomePanorama ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Tasks_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            Task task = (sender as RadDataBoundListBox).SelectedItem as Task;
            if (task != null)
            {
                this.Navigate("/Views/ViewTask.xaml?TaskId=" + task.NavigationId);
            }
        }

        private void Projects_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            // The list holds Lazy<Project>, as on AllProjects; reading Value loads the project.
            Project project = ((sender as RadDataBoundListBox).SelectedItem as Lazy<Project>).Value;
            if (project != null)
            {
                this.Navigate("/Views/ViewProject.xaml?ProjectId=" + project.Id);
            }
        }

        private void Categories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = this.Categories.SelectedItem as ListBoxItem;
            if (item != null)
            {
                // Cleared, so that tapping the same category again opens it again.
                this.Categories.SelectedItem = null;
                this.Navigate("/Views/ViewCategory.xaml?CategoryId=" + (item.Content as CategoryCountModel).Category.Id);
            }
        }

        /// <summary>
        /// Each link button carries the page it opens in its Tag.
        /// </summary>
        private void Link_Click(object sender, RoutedEventArgs e)
        {
            this.Navigate((string)(sender as Button).Tag);
        }

        private void Navigate(string uri)
        {
            // A user control has no NavigationService, so it navigates through the root frame, as
            // the application bar menu items do.
            (Application.Current.RootVisual as RadPhoneApplicationFrame).Navigate(new Uri(uri, UriKind.Relative));
        }
    }
}
