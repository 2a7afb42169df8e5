using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Navigation;
using Telerik.WindowsPhone.Tasks.Controls;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class EditTask : RadPhoneApplicationPage
    {
        /// <summary>
        /// The task being edited: the one named by TaskId, else a new one in the category and
        /// project of the query string or of the settings.
        /// </summary>
        Task task;

        public EditTask()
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
            if (this.task == null)
            {
                InitTask();
            }

            base.OnNavigatedTo(e);
        }

        void InitApplicationBar()
        {
            // Returns early if the buttons already exist, so running this again does not add
            // duplicate buttons or menu items.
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

        void InitTask()
        {
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            IDictionary<string, string> query = this.NavigationContext.QueryString;

            if (query.ContainsKey("TaskId"))
            {
                this.task = Task.GetById(int.Parse(query["TaskId"]));
                this.AppTitleLabel.Text = Strings.EditTaskPageTitle;
            }
            else
            {
                this.task = new Task();
                this.task.CategoryId = query.ContainsKey("CategoryId") ? int.Parse(query["CategoryId"]) : settings.DefaultCategoryId;
                this.task.ProjectId = query.ContainsKey("ProjectId") ? int.Parse(query["ProjectId"]) : settings.DefaultProjectId.Value;
                this.AppTitleLabel.Text = Strings.NewTaskPageTitle;
            }

            this.TaskName.Text = this.task.Name ?? string.Empty;
            this.TaskNotes.Text = this.task.Notes ?? string.Empty;
            this.DueDatePicker.Value = this.task.DueDate;
            this.DueTimePicker.Value = this.task.DueDate;
            this.ReminderDatePicker.Value = this.task.ReminderDate;
            // A new reminder starts at the time of day chosen in the settings.
            this.ReminderTimePicker.Value = this.task.ReminderDate ?? DateTime.Now.Date + settings.DefaultReminderTime;

            // Both enums are stored as their position in the member order, as the pickers list them.
            this.PriorityPicker.ItemsSource = new EnumViewModel() { EnumType = typeof(TaskPriority) }.Values;
            this.PriorityPicker.SelectedIndex = (int)this.task.Priority;
            this.OcurrencePicker.ItemsSource = new EnumViewModel() { EnumType = typeof(TaskOcurrence) }.Values;
            this.OcurrencePicker.SelectedIndex = this.task.RecurrenceType;

            this.CategoryPicker.ItemsSource = TaskCategory.GetAll();
            this.CategoryPicker.SelectedItem = TaskCategory.GetById(this.task.CategoryId);
            Project.PopulateProjectsPicker(this.ProjectPicker, this.task.ProjectId);
        }

        void SaveButton_Click(object sender, EventArgs e)
        {
            // An empty name blocks saving and moves focus to the name box.
            if (string.IsNullOrEmpty(this.TaskName.Text))
            {
                this.TaskName.Focus();

                return;
            }

            this.task.Name = this.TaskName.Text;
            this.task.Notes = this.TaskNotes.Text;
            this.task.DueDate = CombineDateAndTime(this.DueDatePicker.Value, this.DueTimePicker.Value);
            this.task.ReminderDate = CombineDateAndTime(this.ReminderDatePicker.Value, this.ReminderTimePicker.Value);
            this.task.Priority = (TaskPriority)this.PriorityPicker.SelectedIndex;
            this.task.RecurrenceType = this.OcurrencePicker.SelectedIndex;
            this.task.CategoryId = (this.CategoryPicker.SelectedItem as TaskCategory).Id;
            this.task.ProjectId = (this.ProjectPicker.SelectedItem as DummyProjectViewModel).Id;
            this.task.Save();

            // A stream left by a photo whose task was cancelled belongs to no other task.
            if (ApplicationHelpers.ExtrasImageStream != null && this.NavigationContext.QueryString.ContainsKey("openFromPhoto"))
            {
                this.SavePicture();
            }

            this.Leave();
        }

        /// <summary>
        /// Keeps the shared picture in the assets folder under the task's identificator, as its
        /// tile images are kept in the tiles folder; the name needs the id that Save gave.
        /// </summary>
        void SavePicture()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory(ApplicationHelpers.ASSETS_FOLDER);
                using (Stream file = store.OpenFile(ApplicationHelpers.ASSETS_FOLDER + "/" + this.task.TileIdentificator + ".jpg", FileMode.Create))
                {
                    ApplicationHelpers.ExtrasImageStream.CopyTo(file);
                }
            }

            ApplicationHelpers.ExtrasImageStream.Dispose();
            ApplicationHelpers.ExtrasImageStream = null;
        }

        /// <summary>
        /// The date picker gives the day and the time picker the time of day: without a day there
        /// is no date, and without a time the day starts at midnight.
        /// </summary>
        internal static DateTime? CombineDateAndTime(DateTime? date, DateTime? time)
        {
            if (!date.HasValue)
            {
                return null;
            }

            return time.HasValue ? date.Value.Date + time.Value.TimeOfDay : date.Value.Date;
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            this.Leave();
        }

        /// <summary>
        /// Goes back; opened from a photo it opens the home page instead, as the main page behind
        /// it took the photo branch and never shows its panorama.
        /// </summary>
        void Leave()
        {
            if (this.NavigationContext.QueryString.ContainsKey("openFromPhoto"))
            {
                this.NavigationService.SafeNavigate(new Uri(@"/Views/MainPage.xaml", UriKind.Relative));
            }
            else
            {
                this.NavigationService.GoBack();
            }
        }
    }
}
