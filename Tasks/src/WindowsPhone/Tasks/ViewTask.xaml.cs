using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using Telerik.WindowsPhone.Tasks.Controls;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class ViewTask : RadPhoneApplicationPage
    {
        /// <summary>
        /// Read again on every arrival, so the page shows what EditTask saved; null when the task
        /// no longer exists.
        /// </summary>
        private Task task;
        private ApplicationBarIconButton completeButton;
        private ApplicationBarMenuItem pinMenuItem;

        public ViewTask()
        {
            InitializeComponent();

            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.TaskName);
        }

        public override void OnExecuteDelayedActions(NavigationMode navigationMode)
        {
            base.OnExecuteDelayedActions(navigationMode);

            if (this.task != null)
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
            this.task = Task.GetById(int.Parse(this.NavigationContext.QueryString["TaskId"]));

            // A deleted task goes back when it can, and with no back stack stays on an empty page.
            if (this.task == null)
            {
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }

                return;
            }

            this.ShowTask();

            base.OnNavigatedTo(e);
        }

        private void ShowTask()
        {
            // The category panel gets its own context first, so it never converts the task.
            this.CategoryPanel.DataContext = TaskCategory.GetById(this.task.CategoryId);
            this.TaskPriority.Text = new EnumViewModel() { EnumType = typeof(TaskPriority) }.Values.ElementAt((int)this.task.Priority).ToString();

            // Clearing and then reassigning the same instance makes the bindings re-evaluate it.
            this.DataContext = null;
            this.DataContext = this.task;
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
            this.completeButton.Text = this.task.IsCompleted ? Strings.UncompleteButtonText : Strings.CompleteAppButtonText;
            // Pinning is offered only while no tile exists for this task.
            this.pinMenuItem.IsEnabled = this.task.GetTile() == null;
        }

        /// <summary>
        /// Completes an open task or reopens a completed one; completing a repeating task saves
        /// its next occurrence as a new open task.
        /// </summary>
        private void CompleteButton_Click(object sender, EventArgs e)
        {
            this.task.SetCompleted(!this.task.IsCompleted, false);

            this.ShowTask();
            this.SetAppBarButtonsState();
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.SafeNavigate(new Uri("/Views/EditTask.xaml?TaskId=" + this.task.Id, UriKind.Relative));
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Deletion runs only after the user confirms.
            Action<MessageBoxClosedEventArgs> action = delegate(MessageBoxClosedEventArgs result)
            {
                if (result.Result != DialogResult.OK)
                {
                    return;
                }

                this.task.Delete(true);

                // The page shows a deleted task, so it leaves at once.
                this.NavigateToNextPage();
            };

            RadMessageBox.Show(Strings.DeleteTaskMessageTitle, MessageBoxButtons.YesNo, string.Format(Strings.DeleteTaskMessage, this.task.Name), action: action);
        }

        /// <summary>
        /// Exports the task by e-mail; a failed launch does nothing.
        /// </summary>
        private void ShareButton_Click(object sender, EventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.Body = this.task.ComposeExportToEmail();
            emailComposeTask.Subject = "Tasks Application: task [" + this.task.Name + "] export";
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
            this.task.CreateTile();

            this.SetAppBarButtonsState();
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
