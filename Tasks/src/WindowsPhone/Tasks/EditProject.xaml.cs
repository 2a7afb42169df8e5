/*
 * Page that edits the project named by a ProjectId in the query string, or else creates a new one
 * with the default status from the settings. InitProject fills the name, notes, date and status
 * controls on the first navigation only, and the application bar is built once from the
 * delayed-actions hook. Save copies the controls back onto the project, saves it and goes back,
 * but a blank name keeps the user on the page. Cancel goes back without saving.
 */
using Microsoft.Phone.Shell;
using System;
using System.Windows.Navigation;
using Telerik.WindowsPhone.Tasks.Controls;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class EditProject : RadPhoneApplicationPage
    {
        /// <summary>
        /// The project being edited: the one named by ProjectId, else a new one.
        /// </summary>
        Project project;

        public EditProject()
        {
            InitializeComponent();

            this.SetValue(Telerik.Windows.Controls.RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.AppTitleLabel);
        }

        public override void OnExecuteDelayedActions(NavigationMode navigationMode)
        {
            base.OnExecuteDelayedActions(navigationMode);

            InitApplicationBar();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Filled on the first arrival only, so coming back from the settings keeps the edits.
            if (this.project == null)
            {
                InitProject();
            }

            base.OnNavigatedTo(e);
        }

        void InitApplicationBar()
        {
            // The buttons remain when the user returns to the page, so without this check a second
            // call would add them twice.
            if (this.ApplicationBar.Buttons.Count > 0)
            {
                return;
            }

            var saveAppBarBtn = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/save.png", UriKind.Relative)) { Text = Strings.SaveAppButtonText };
            saveAppBarBtn.Click += SaveButton_Click;
            this.ApplicationBar.Buttons.Add(saveAppBarBtn);

            var cancelAppBarBtn = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/cancel.png", UriKind.Relative)) { Text = Strings.CancelAppButtonText };
            cancelAppBarBtn.Click += CancelButton_Click;
            this.ApplicationBar.Buttons.Add(cancelAppBarBtn);

            this.ApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
            this.ApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
        }

        void InitProject()
        {
            if (this.NavigationContext.QueryString.ContainsKey("ProjectId"))
            {
                // int.Parse throws when the ProjectId value is not a number.
                this.project = Project.GetById(int.Parse(this.NavigationContext.QueryString["ProjectId"]));
                this.AppTitleLabel.Text = Strings.EditProjectPageTitle;
            }
            else
            {
                this.project = new Project() { StatusId = ApplicationSettings.GetSettings().DefaultProjectStatusId };
                this.AppTitleLabel.Text = Strings.NewProjectPageTitle;
            }

            this.ProjectName.Text = this.project.Name ?? string.Empty;
            this.ProjectNotes.Text = this.project.Notes ?? string.Empty;
            this.DueDatePicker.Value = this.project.DueDate;
            this.ReminderDatePicker.Value = this.project.ReminderDate;
            // A new reminder starts at the time of day chosen in the settings, as a task's does.
            this.ReminderTimePicker.Value = this.project.ReminderDate ?? DateTime.Now.Date + ApplicationSettings.GetSettings().DefaultReminderTime;
            // The status ids are the positions in the list, as on the settings page.
            this.StatusPicker.ItemsSource = ApplicationHelpers.ProjectStatuses;
            // A new project starts at the default status id from the settings, which selects that
            // position in the list.
            this.StatusPicker.SelectedIndex = this.project.StatusId;
        }

        void SaveButton_Click(object sender, EventArgs e)
        {
            // An empty name stops the save before any field is copied, so the project object keeps
            // none of this click's values.
            if (string.IsNullOrEmpty(this.ProjectName.Text))
            {
                this.ProjectName.Focus();

                return;
            }

            this.project.Name = this.ProjectName.Text;
            this.project.Notes = this.ProjectNotes.Text;
            this.project.DueDate = this.DueDatePicker.Value;
            // The reminder's text tells the due date, so a project without one has no reminder.
            this.project.ReminderDate = this.project.DueDate.HasValue ? EditTask.CombineDateAndTime(this.ReminderDatePicker.Value, this.ReminderTimePicker.Value) : null;
            // Reads the status id back from the selected ProjectStatus, which matches the index
            // set in InitProject.
            this.project.StatusId = (this.StatusPicker.SelectedItem as ProjectStatus).Id;
            this.project.Save();

            // The page leaves only after Save has returned.
            this.NavigationService.GoBack();
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }
    }
}
