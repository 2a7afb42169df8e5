using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.Windows;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using Telerik.WindowsPhone.Tasks.Controls;
using Telerik.WindowsPhone.Tasks.Models3;
using TaskIndex = Wintellect.Sterling.Indexes.TableIndex<Telerik.WindowsPhone.Tasks.Models3.Task, System.Tuple<int, bool>, int>;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class ViewProject : RadPhoneApplicationPage
    {
        /// <summary>
        /// Read again on every arrival, so the page shows what EditProject and EditTask saved;
        /// null when the project no longer exists.
        /// </summary>
        private Project project;
        private ApplicationBarIconButton completeButton;
        private ApplicationBarMenuItem pinMenuItem;

        public ViewProject()
        {
            InitializeComponent();

            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.ProjectName);
        }

        public override void OnExecuteDelayedActions(NavigationMode navigationMode)
        {
            base.OnExecuteDelayedActions(navigationMode);

            if (this.project != null)
            {
                this.InitApplicationBar();
                this.SetAppBarButtonsState();

                // Launched straight from a pinned tile or a reminder there is no back stack, so a
                // link to the home page is shown instead.
                if (!NavigationService.CanGoBack)
                {
                    this.LinkTohomePageImage.Visibility = Visibility.Visible;
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.project = Project.GetById(int.Parse(this.NavigationContext.QueryString["ProjectId"]));

            // A deleted project goes back when it can, and with no back stack stays on an empty
            // page.
            if (this.project == null)
            {
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }

                return;
            }

            this.ShowProject();

            base.OnNavigatedTo(e);
        }

        private void ShowProject()
        {
            // The status ids are the positions in the list, as on the settings page.
            this.ProjectStatus.Text = ApplicationHelpers.ProjectStatuses[this.project.StatusId].Name;

            if (ApplicationSettings.GetSettings().AreCompletedTasksListedInProject)
            {
                this.ProjectTasks.ItemsSource = this.project.GetAllTasks();
            }
            else
            {
                this.ProjectTasks.ItemsSource = this.project.GetActiveTasks();
            }

            // Clearing and then reassigning the same instance makes the bindings re-evaluate it.
            this.DataContext = null;
            this.DataContext = this.project;
        }

        /// <summary>
        /// Builds the bar on the first call; later calls keep it.
        /// </summary>
        private void InitApplicationBar()
        {
            if (this.ApplicationBar != null)
            {
                return;
            }

            this.ApplicationBar = new ApplicationBar();

            this.completeButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/check.png", UriKind.Relative)) { Text = Strings.CompleteAppButtonText };
            this.completeButton.Click += this.CompleteButton_Click;
            this.ApplicationBar.Buttons.Add(this.completeButton);

            var editButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/edit.png", UriKind.Relative)) { Text = Strings.EditAppButtonText };
            editButton.Click += this.EditButton_Click;
            this.ApplicationBar.Buttons.Add(editButton);

            var deleteButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/delete.png", UriKind.Relative)) { Text = Strings.DeleteAppButtonText };
            deleteButton.Click += this.DeleteButton_Click;
            this.ApplicationBar.Buttons.Add(deleteButton);

            var shareButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/share.png", UriKind.Relative)) { Text = Strings.ShareViaEmailAppButtonText };
            shareButton.Click += this.ShareButton_Click;
            this.ApplicationBar.Buttons.Add(shareButton);

            this.pinMenuItem = new ApplicationBarMenuItem(Strings.PinAppButtonText);
            this.pinMenuItem.Click += this.PinMenuItem_Click;
            this.ApplicationBar.MenuItems.Add(this.pinMenuItem);
            this.ApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
            this.ApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
        }

        private void SetAppBarButtonsState()
        {
            this.completeButton.IsEnabled = this.project.StatusId != ApplicationHelpers.PROJECT_STATUS_COMPLETED_ID;
            // Pinning is offered only while no tile exists for this project.
            this.pinMenuItem.IsEnabled = this.project.GetTile() == null;
        }

        /// <summary>
        /// Either answer completes the project; yes completes its open tasks too.
        /// </summary>
        private void CompleteButton_Click(object sender, EventArgs e)
        {
            Action<MessageBoxClosedEventArgs> action = delegate(MessageBoxClosedEventArgs result)
            {
                this.project.MarkAsCompleted(result.Result == DialogResult.OK);

                this.ShowProject();
                this.SetAppBarButtonsState();
            };

            RadMessageBox.Show(Strings.CompleteProjectTasksMessageTitle, MessageBoxButtons.YesNo, Strings.CompleteProjectTasksMessage, action: action);
        }

        /// <summary>
        /// Either answer deletes the project; yes deletes its tasks too, no moves them to the
        /// "none" project.
        /// </summary>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            Action<MessageBoxClosedEventArgs> action = delegate(MessageBoxClosedEventArgs result)
            {
                this.project.Delete(result.Result == DialogResult.OK);

                // The page shows a deleted project, so it leaves at once.
                this.NavigateToNextPage();
            };

            RadMessageBox.Show(Strings.DeleteProjectTasksMessageTitle, MessageBoxButtons.YesNo, Strings.DeleteProjectTasksMessage, action: action);
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.SafeNavigate(new Uri("/Views/EditProject.xaml?ProjectId=" + this.project.Id, UriKind.Relative));
        }

        /// <summary>
        /// Exports the project and its open tasks by e-mail; a failed launch does nothing.
        /// </summary>
        private void ShareButton_Click(object sender, EventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Body = this.project.ComposeExportToEmail();
            emailComposeTask.Subject = "Tasks Application: project [" + this.project.Name + "] export";
            try
            {
                emailComposeTask.Show();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void PinMenuItem_Click(object sender, EventArgs e)
        {
            this.project.CreateTile();

            this.SetAppBarButtonsState();
        }

        private void AddTaskButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.SafeNavigate(new Uri("/Views/EditTask.xaml?ProjectId=" + this.project.Id, UriKind.Relative));
        }

        private void Tasks_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            Task task = ((sender as RadDataBoundListBox).SelectedItem as TaskIndex).LazyValue.Value;
            if (task != null)
            {
                this.NavigationService.SafeNavigate(new Uri("/Views/ViewTask.xaml?TaskId=" + task.NavigationId, UriKind.Relative));
            }
        }

        /// <summary>
        /// Goes back when possible; otherwise, as after a tile launch, it opens the main page.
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

        void VisitHomePageButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.SafeNavigate(new Uri(@"/Views/MainPage.xaml", UriKind.Relative));
        }
    }
}
