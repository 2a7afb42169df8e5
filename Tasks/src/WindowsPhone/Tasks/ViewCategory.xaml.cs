/*
 * Shows the tasks of one category, chosen by the CategoryId query value, and lets the user act on
 * the category itself or on checked tasks. OnNavigatedTo loads and binds the category;
 * OnExecuteDelayedActions then loads the task list, attaches the default bar and sets which
 * buttons are enabled. Turning the list's check mode on or off swaps between two bars that are
 * each built on first use, and every change to the checked items updates which buttons are
 * enabled. The complete, delete and share actions read the checked index entries, resolve each one
 * to its Task through LazyValue, then refresh the list and leave check mode. The list is reloaded
 * only when the shared ApplicationHelpers.LastDataUpdateTime is newer than this page's last load
 * or when no list is bound yet.
 */
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using Telerik.WindowsPhone.Tasks.Controls;
using Telerik.WindowsPhone.Tasks.Models3;
using System.Linq;
using TaskIndex = Wintellect.Sterling.Indexes.TableIndex<Telerik.WindowsPhone.Tasks.Models3.Task, System.Tuple<int, bool>, int>;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class ViewCategory : RadPhoneApplicationPage
    {
        /// <summary>
        /// Null when the id matches no category; the delayed actions are then skipped.
        /// </summary>
        private TaskCategory category;
        /// <summary>
        /// Set to 0 when the query value does not parse, which GetById then looks up like any other
        /// id.
        /// </summary>
        private int categoryId = -1;
        private IApplicationBar selectingApplicationBar;
        private ApplicationBarIconButton completeButton;
        private ApplicationBarIconButton deleteButton;
        private ApplicationBarIconButton shareButton;
        /// <summary>
        /// Time of this page's last list load, compared in RefreshData with
        /// ApplicationHelpers.LastDataUpdateTime.
        /// </summary>
        private DateTime lastDataUpdateTime;
        private IApplicationBar defaultApplicationBar;
        private ApplicationBarIconButton selectButton;
        /// <summary>
        /// Kept so its enabled state can follow whether the category already has a tile.
        /// </summary>
        private ApplicationBarMenuItem pinMenuItem;

        public ViewCategory()
        {
            InitializeComponent();

            // Marks the icon and name as the header elements used by the slide continuum page
            // animation.
            this.SetValue(RadSlideContinuumAnimation.HeaderElementProperty, this.CategoryIcon);
            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.CategoryName);
        }

        public override void OnExecuteDelayedActions(NavigationMode navigationMode)
        {
            base.OnExecuteDelayedActions(navigationMode);

            // RefreshData and SetAppBarButtonsState both use category, so they run only when it
            // was found. The bar is set before the button states because the buttons are created
            // when the bar is built.
            if (this.category != null)
            {
                this.RefreshData();

                this.SetApplicationBar();

                this.SetAppBarButtonsState();
                // With nothing to go back to, a link to the home page is shown instead.
                if (!NavigationService.CanGoBack)
                {
                    this.LinkTohomePageImage.Visibility = Visibility.Visible;
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            int.TryParse(this.NavigationContext.QueryString["CategoryId"], out this.categoryId);
            this.category = TaskCategory.GetById(this.categoryId);

            // For an unknown category the page goes back when it can. Either way it returns before
            // DataContext is set and before base.OnNavigatedTo runs.
            if (this.category == null)
            {
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }

                return;
            }

            this.DataContext = this.category;

            base.OnNavigatedTo(e);
        }

        private void SetApplicationBar()
        {
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = this.GetDefaultApplicationBar();
            }
        }

        /// <summary>
        /// Builds the bar shown outside check mode on the first call and returns the same bar
        /// afterwards.
        /// </summary>
        private IApplicationBar GetDefaultApplicationBar()
        {
            if (this.defaultApplicationBar == null)
            {
                this.defaultApplicationBar = new ApplicationBar();

                this.selectButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/select.png", UriKind.Relative)) { Text = Strings.SelectAppBarButtonText };
                this.selectButton.Click += this.SelectButton_Click;
                this.defaultApplicationBar.Buttons.Add(this.selectButton);

                var editButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/edit.png", UriKind.Relative)) { Text = Strings.EditAppButtonText };
                editButton.Click += this.EditButton_Click;
                this.defaultApplicationBar.Buttons.Add(editButton);

                var deleteCategoryButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/delete.png", UriKind.Relative)) { Text = Strings.DeleteAppButtonText };
                deleteCategoryButton.Click += this.DeleteCategoryButton_Click;
                this.defaultApplicationBar.Buttons.Add(deleteCategoryButton);

                var shareCategoryButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/share.png", UriKind.Relative)) { Text = Strings.ShareViaEmailAppButtonText };
                shareCategoryButton.Click += this.ShareButton_Click;
                this.defaultApplicationBar.Buttons.Add(shareCategoryButton);

                this.pinMenuItem = new ApplicationBarMenuItem(Strings.PinAppButtonText);
                this.pinMenuItem.Click += this.PinMenuItem_Click;
                this.defaultApplicationBar.MenuItems.Add(this.pinMenuItem);
                this.defaultApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
                this.defaultApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
            }

            return this.defaultApplicationBar;
        }

        /// <summary>
        /// Builds the bar shown in check mode, whose buttons act on the checked tasks, on the first
        /// call and returns the same bar afterwards.
        /// </summary>
        private IApplicationBar GetSelectingApplicationBar()
        {
            if (this.selectingApplicationBar == null)
            {
                this.selectingApplicationBar = new ApplicationBar();

                this.completeButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/check.png", UriKind.Relative)) { Text = Strings.CompleteAppButtonText };
                this.completeButton.Click += this.CompleteTaskButton_Click;
                this.selectingApplicationBar.Buttons.Add(this.completeButton);

                this.deleteButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/delete.png", UriKind.Relative)) { Text = Strings.DeleteAppButtonText };
                this.deleteButton.Click += this.DeleteTaskButton_Click;
                this.selectingApplicationBar.Buttons.Add(this.deleteButton);

                this.shareButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/share.png", UriKind.Relative)) { Text = Strings.ShareViaEmailAppButtonText };
                this.shareButton.Click += this.ShareTaskButton_Click;
                this.selectingApplicationBar.Buttons.Add(this.shareButton);

                this.selectingApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
                this.selectingApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
            }

            return this.selectingApplicationBar;
        }

        /// <summary>
        /// Assumes the bar for the current mode has been built, because its buttons are created in
        /// the Get...ApplicationBar methods. In check mode, 0 checked tasks disable all three task
        /// buttons and 2 enable them. Outside check mode, Select needs at least one listed task and
        /// Pin needs the category to have no tile.
        /// </summary>
        private void SetAppBarButtonsState()
        {
            if (this.CategoryTasks.IsCheckModeActive)
            {
                int checkedCount = this.CategoryTasks.CheckedItems.Count;
                this.deleteButton.IsEnabled = checkedCount > 0;
                this.completeButton.IsEnabled = checkedCount > 0;
                this.shareButton.IsEnabled = checkedCount > 0;
            }
            else
            {
                // Count() enumerates the bound index entries each time the button states are
                // updated.
                int itemsCount = (this.CategoryTasks.ItemsSource as IEnumerable<TaskIndex>).Count();

                this.selectButton.IsEnabled = itemsCount > 0;
                this.pinMenuItem.IsEnabled = this.category.GetTile() == null;
            }
        }

        private void Tasks_IsCheckModeActiveChanged(object sender, IsCheckModeActiveChangedEventArgs e)
        {
            RadDataBoundListBox listBox = sender as RadDataBoundListBox;
            if (listBox.IsCheckModeActive)
            {
                // The bar is swapped before SetAppBarButtonsState so that the buttons it sets
                // belong to the bar now shown.
                this.ApplicationBar = this.GetSelectingApplicationBar();

            }
            else
            {
                this.ApplicationBar = this.GetDefaultApplicationBar();
            }

            this.SetAppBarButtonsState();
        }

        private void PinMenuItem_Click(object sender, EventArgs e)
        {
            // The pin item's enabled state is updated the next time SetAppBarButtonsState runs,
            // not here.
            this.category.CreateTile();
        }

        private void ShowTaskDetails(Task task)
        {
            this.NavigationService.SafeNavigate(new Uri("/Views/ViewTask.xaml?TaskId=" + task.NavigationId, UriKind.Relative));
        }

        private void Tasks_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            // The selected item is an index entry; LazyValue loads its Task, and a null task means
            // no navigation.
            Task task = ((sender as RadDataBoundListBox).SelectedItem as TaskIndex).LazyValue.Value;
            if (task != null)
            {
                this.ShowTaskDetails(task);
            }
        }

        private void AddTaskButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes this category's id so the new task starts in this category.
            this.NavigationService.SafeNavigate(new Uri("/Views/EditTask.xaml?CategoryId=" + this.categoryId, UriKind.Relative));
        }

        private void SelectButton_Click(object sender, EventArgs e)
        {
            this.CategoryTasks.IsCheckModeActive = true;
        }

        private void CompleteTaskButton_Click(object sender, EventArgs e)
        {
            List<Task> taskList = new List<Task>();

            // Each checked task is marked complete, and all of them are saved together in one
            // SaveAsync call.
            foreach (TaskIndex taskIndex in this.CategoryTasks.CheckedItems)
            {
                Task task = taskIndex.LazyValue.Value;
                task.SetCompleted(true, true);
                taskList.Add(task);
            }

            Task.SaveAsync(taskList);

            // RefreshData reloads only when LastDataUpdateTime has moved past this page's last
            // load or nothing is bound yet.
            this.RefreshData();
            this.CategoryTasks.IsCheckModeActive = false;
        }

        private void RefreshData()
        {
            // For example, if the list was loaded at time T and the data changed at T plus 5
            // seconds, it is reloaded; if nothing changed since T, the bound list is kept.
            if (ApplicationHelpers.LastDataUpdateTime > this.lastDataUpdateTime || this.CategoryTasks.ItemsSource == null)
            {
                ApplicationSettings settings = ApplicationSettings.GetSettings();

                this.lastDataUpdateTime = DateTime.Now;
                // Missing settings fall back to active tasks only.
                if (settings != null && settings.AreCompletedTasksListedInCategory)
                {
                    this.CategoryTasks.ItemsSource = this.category.GetAllTasks();
                }
                else
                {
                    this.CategoryTasks.ItemsSource = this.category.GetActiveTasks();
                }
            }
        }

        private void DeleteTaskButton_Click(object sender, EventArgs e)
        {

            // Runs only when the dialog closes with OK. Each checked task is deleted with
            // saveImmediately, the same list is then passed to DeleteAsync, and the page refreshes
            // and leaves check mode.
            Action<MessageBoxClosedEventArgs> action = delegate(MessageBoxClosedEventArgs result)
             {
                 if (result.Result != DialogResult.OK)
                 {
                     return;
                 }

                 List<Task> taskList = new List<Task>();
                 foreach (TaskIndex taskIndex in this.CategoryTasks.CheckedItems)
                 {
                     Task task = taskIndex.LazyValue.Value;
                     taskList.Add(task);
                     task.Delete(saveImmediately: true);
                 }

                 Task.DeleteAsync(taskList);

                 this.RefreshData();
                 this.CategoryTasks.IsCheckModeActive = false;
             };

            RadMessageBox.Show(Strings.DeleteTasksMessageTitle, MessageBoxButtons.YesNo, Strings.DeleteTasksMessage, action: action);

        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.SafeNavigate(new Uri(@"/Views/EditCategory.xaml?CategoryId=" + this.category.Id, UriKind.Relative));
        }

        private void DeleteCategoryButton_Click(object sender, EventArgs e)
        {
            // The default category can never be deleted, whatever the number of categories.
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            if (this.category.Id == settings.DefaultCategoryId)
            {
                RadMessageBox.Show(Strings.UnableToDeleteDefaultCategoryMessageTitle, MessageBoxButtons.OK, Strings.UnableToDeleteDefaultCategoryMessage);
                return;
            }

            // A category other than the default one still counts toward this total.
            int categoriesCount = TaskCategory.GetAll().Count();

            if (categoriesCount == 1) // if there are no more categories but the default one
            {
                RadMessageBox.Show(Strings.UnableToDeleteLastCategoryMessageTitle, MessageBoxButtons.OK, Strings.UnableToDeleteLastCategoryMessage);
                return;
            }

            // After OK, the category is deleted together with its tasks and the page is left,
            // because it no longer has a category to show.
            Action<MessageBoxClosedEventArgs> action = delegate(MessageBoxClosedEventArgs result)
            {
                if (result.Result != DialogResult.OK)
                {
                    return;
                }

                this.category.Delete(deleteTasks: true);

                this.NavigateToNextPage();
            };

            RadMessageBox.Show(Strings.DeleteLastCategoryMessageTitle, MessageBoxButtons.YesNo, Strings.DeleteLastCategoryMessage, action: action);
        }

        /// <summary>
        /// Goes back when possible; otherwise it opens the main page, since this page may have been
        /// opened with an empty back stack.
        /// </summary>
        private void NavigateToNextPage()
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                this.NavigationService.SafeNavigate(new Uri(@"/Views/MainPage.xaml", UriKind.Relative));
            }
        }

        private void ShareButton_Click(object sender, EventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Body = this.category.ComposeExportToEmail();
            emailComposeTask.Subject = "Tasks Application: category [" + this.category.Name + "] export";
            // If Show throws InvalidOperationException, no email is composed and the page carries
            // on.
            try
            {
                emailComposeTask.Show();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void ShareTaskButton_Click(object sender, EventArgs e)
        {
            // With nothing checked, nothing is shared and check mode stays on.
            if (this.CategoryTasks.CheckedItems.Count == 0)
            {
                return;
            }

            string body = String.Empty;
            // Each task is preceded by a line of asterisks and followed by a newline, so two tasks
            // A and B give "******************\nA\n******************\nB\n".
            foreach (TaskIndex taskIndex in this.CategoryTasks.CheckedItems)
            {
                body += "******************\n";
                body += taskIndex.LazyValue.Value.ComposeExportToEmail() + "\n";
            }
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Body = body;
            emailComposeTask.Subject = "Tasks Application: category [" + this.category.Name + "] export";
            try
            {
                emailComposeTask.Show();
            }
            catch (InvalidOperationException)
            {
            }

            // Check mode is turned off even when the compose task could not be shown.
            this.CategoryTasks.IsCheckModeActive = false;
        }

        private void CategoryTasks_ItemCheckedStateChanged(object sender, ItemCheckedStateChangedEventArgs e)
        {
            this.SetAppBarButtonsState();
        }

        void VisitHomePageButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the main page directly instead of going back, because this link is shown only
            // when there is no back stack.
            this.NavigationService.SafeNavigate(new Uri(@"/Views/MainPage.xaml", UriKind.Relative));
        }
    }
}
