/*
 * Settings page that shows the ApplicationSettings object and writes each change back at once.
 * InitSettings runs in OnNavigatedTo, and the init methods called from OnExecuteDelayedActions
 * read the settings field it sets, so they rely on it having run first. Each selection or check
 * handler copies one control value into settings and calls Save. Picker handlers are removed and
 * re-added around initialisation so repeated visits keep one subscription, and the retention
 * picker's programmatic selection triggers no save.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Linq;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls;
using Telerik.WindowsPhone.Tasks.Models3;
using System.Windows.Controls;
using System.Collections.Generic;
namespace Telerik.WindowsPhone.Tasks {
    public partial class Settings : Controls.RadPhoneApplicationPage {
        
        /// <summary>
        /// Set by InitSettings and also used as the page's DataContext; every handler mutates and
        /// saves this same instance.
        /// </summary>
        private ApplicationSettings settings;

        

        public Settings() {
            InitializeComponent();
            SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, AppTitleLabel);

        }

        #region BaseClass

        public override void OnExecuteDelayedActions(NavigationMode navigationMode) {
            base.OnExecuteDelayedActions(navigationMode);
            InitProjectStatus();
            InitCategories();
            PopulateProjects();
            InitDefaultReminder();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e) {
            // Settings are loaded before base.OnNavigatedTo, ahead of the init methods in
            // OnExecuteDelayedActions that read them.
            InitSettings();
            InitCompletedTaskRetentionPolicy();
            base.OnNavigatedTo(e);
        }

        #endregion

        #region Init

        private void InitCategories() {
            // Items are sorted by name, but the default is stored and restored by category Id, so
            // the ordering does not affect the saved value.
            CategoryPicker.ItemsSource = TaskCategory.GetAll().OrderBy(category => category.Name);
            CategoryPicker.SelectedItem = TaskCategory.GetById(settings.DefaultCategoryId);
            // Removing before adding keeps exactly one subscription across repeated navigations;
            // the selection above is set before this line, so on the first visit it does not reach
            // the handler.
            CategoryPicker.SelectionChanged -= CategoryPicker_SelectionChanged;
            CategoryPicker.SelectionChanged += CategoryPicker_SelectionChanged;
        }

        private void InitSettings() {
            settings = ApplicationSettings.GetSettings();
            this.DataContext = settings;
        }

        private void InitProjectStatus() {
            StatusPicker.ItemsSource = ApplicationHelpers.ProjectStatuses;
            // The status is stored as a position in ApplicationHelpers.ProjectStatuses, so
            // reordering that list changes which status a saved id means.
            StatusPicker.SelectedIndex = settings.DefaultProjectStatusId;
            StatusPicker.SelectionChanged -= StatusPicker_SelectionChanged;
            StatusPicker.SelectionChanged += StatusPicker_SelectionChanged;
        }

        private void InitCompletedTaskRetentionPolicy() {
            var source = new List<CompletedTaskRetentionPolicyModel>();

            // TimeSpan.Zero means delete at once and TimeSpan.MaxValue means never delete
            // automatically; the selection handler compares against Zero to offer the bulk delete.
            source.Add(new CompletedTaskRetentionPolicyModel { Name = Strings.TaskRetentionDeleteImmediatelyText, TimeSpan = TimeSpan.Zero });
            source.Add(new CompletedTaskRetentionPolicyModel { Name = Strings.TaskRetentionDeleteAfter1MonthText, TimeSpan = TimeSpan.FromDays(30) });
            source.Add(new CompletedTaskRetentionPolicyModel { Name = Strings.TaskRetentionDeleteAfter6MonthsText, TimeSpan = TimeSpan.FromDays(180) });
            source.Add(new CompletedTaskRetentionPolicyModel { Name = Strings.TaskRetentionDeleteAfterYearText, TimeSpan = TimeSpan.FromDays(365) });
            source.Add(new CompletedTaskRetentionPolicyModel { Name = Strings.TaskRetentionManualDeleteText, TimeSpan = TimeSpan.MaxValue });

            // Detached while the list and the stored value are put in, so that neither saves
            // nor raises the delete prompt; only the user's choice does.
            CompletedTasksRetentionPolicyPicker.SelectionChanged -= CompletedTasksRetentionPolicyPicker_SelectionChanged;
            CompletedTasksRetentionPolicyPicker.ItemsSource = source;

            // Pick the current value
            foreach (var item in source)
                if (item.TimeSpan.Equals(settings.TimeToKeepCompletedTasks)) {
                    // Matching is by exact TimeSpan, so a stored value equal to none of the five
                    // options leaves nothing selected.
                    CompletedTasksRetentionPolicyPicker.SelectedItem = item;
                    break;
                }

            CompletedTasksRetentionPolicyPicker.SelectionChanged += CompletedTasksRetentionPolicyPicker_SelectionChanged;
        }

        private void PopulateProjects() {
            // The picker is filled only after three nested dispatcher turns, so it runs behind UI
            // work already queued at each of those points.
            this.Dispatcher.BeginInvoke(() =>
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.Dispatcher.BeginInvoke(() =>
                       {
                           // DefaultProjectId is nullable and .Value requires it to be set; the
                           // handler is attached after filling, so on the first visit filling the
                           // picker does not save.
                           Project.PopulateProjectsPicker(ProjectPicker, settings.DefaultProjectId.Value);

                           ProjectPicker.SelectionChanged -= ProjectPicker_SelectionChanged;
                           ProjectPicker.SelectionChanged += ProjectPicker_SelectionChanged;
                       });
                });
            });

        }
        #endregion

        #region SelectionChanged
        private void CategoryPicker_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            settings.DefaultCategoryId = (CategoryPicker.SelectedItem as TaskCategory).Id;
            settings.Save();
        }

        private void StatusPicker_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            settings.DefaultProjectStatusId = StatusPicker.SelectedIndex;
            settings.Save();
        }

        private void ProjectPicker_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Project picker items are DummyProjectViewModel instances, and their Id becomes the
            // default project.
            settings.DefaultProjectId = (ProjectPicker.SelectedItem as DummyProjectViewModel).Id;
            settings.Save();
        }
        #endregion

        #region Value settings changed
        private void AreCompletedTasksListedInCategory_CheckStateChanged(object sender, RoutedEventArgs e) {
            // IsChecked is a nullable bool; .Value here relies on the check box never being
            // indeterminate.
            settings.AreCompletedTasksListedInCategory = AreCompletedTasksListedInCategory.IsChecked.Value;
            settings.Save();
        }

        private void UnpinTileOnCompletion_CheckStateChanged(object sender, RoutedEventArgs e) {
            settings.UnpinTileOnCompletion = UnpinTileOnCompletion.IsChecked.Value;
            settings.Save();
        }

        private void RePinNextTaskOccurrenceOnCompletion_CheckStateChanged(object sender, RoutedEventArgs e) {
            settings.RePinNextTaskOccurrenceOnCompletion = RePinNextTaskOccurrenceOnCompletion.IsChecked.Value;
            settings.Save();
        }

        private void AreCompletedTasksListedInProject_CheckStateChanged(object sender, RoutedEventArgs e) {
            settings.AreCompletedTasksListedInProject = AreCompletedTasksListedInProject.IsChecked.Value;
            settings.Save();
        }

        private void ShowOverDueTasksOnHomePanorama_CheckStateChanged(object sender, RoutedEventArgs e) {
            settings.ShowOverDueTasksOnHomePanorama = ShowOverDueTasksOnHomePanorama.IsChecked.Value;
            settings.Save();
        }

        private void IsLockOrientationEnabled_CheckStateChanged(object sender, RoutedEventArgs e) {
            settings.IsLockOrientationEnabled = IsLockOrientationEnabled.IsChecked.Value;
            settings.Save();

            // Applies the lock to this page immediately, besides saving it.
            if (settings.IsLockOrientationEnabled)
                SupportedOrientations = SupportedPageOrientation.Portrait;
            else
                SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
        }

        private void CompletedTasksRetentionPolicyPicker_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            settings.TimeToKeepCompletedTasks = (CompletedTasksRetentionPolicyPicker.SelectedItem as CompletedTaskRetentionPolicyModel).TimeSpan;
            settings.Save();

            // Choosing delete-immediately offers to remove tasks already completed; other choices
            // change only the stored setting.
            if (settings.TimeToKeepCompletedTasks.Equals(TimeSpan.Zero)) {
                // Index Item2 is the completion flag; the query is lazy, so it is evaluated again
                // for the count in the message and once more when the user confirms.
                var completedTasksQueryResult = SterlingService.Current.CurrentDatabase.Query<Task, DateTime, bool, int>("Task_DueDate_IsCompleted").Where(k => k.Index.Item2);
                if (completedTasksQueryResult.Count() == 0)
                    return;

                Action<MessageBoxClosedEventArgs> onResult = (result) => {
                    if (result.Result == DialogResult.OK) {
                        var tasksToDelete = new List<Task>();
                        foreach (var item in completedTasksQueryResult) {
                            // Each task is loaded through LazyValue, deleted individually with
                            // Delete(true), and collected so the same list can be passed to
                            // Task.DeleteAsync afterwards.
                            var task = item.LazyValue.Value;
                            tasksToDelete.Add(task);
                            task.Delete(true);
                        }
                        Task.DeleteAsync(tasksToDelete);
                    }
                };

                // The callback runs when the box closes and only OK deletes; Cancel keeps the
                // tasks while the new policy stays saved.
                RadMessageBox.Show(Strings.RetentionTaskAutoDeleteMessageTitle, MessageBoxButtons.OKCancel, 
                    String.Format(Strings.RetentionTaskAutoDeleteMessage, completedTasksQueryResult.Count()), 
                    null, false, true, HorizontalAlignment.Stretch, VerticalAlignment.Top, onResult);
            }
        }

        private void IsRunUnderLockScreenIsEnabled_CheckStateChanged(object sender, RoutedEventArgs e) {
            settings.IsRunUnderLockScreenIsEnabled = IsRunUnderLockScreenIsEnabled.IsChecked.Value;
            settings.Save();
        }

        private void DefaultReminder_ValueChanged(object sender, ValueChangedEventArgs<object> args) {
            // Stores the reminder as an offset from today's midnight, so picking 09:30 saves
            // 9h30m.
            settings.DefaultReminderTime = ((DateTime)args.NewValue) - DateTime.Now.Date;
            settings.Save();
        }

        void InitDefaultReminder() {
            // Rebuilds today's time from the stored offset: 9h30m is 570 minutes, so midnight plus
            // 570 minutes shows 09:30.
            DefaultReminder.Value = (DateTime.Now.Date).AddMinutes(settings.DefaultReminderTime.TotalMinutes);
        }

        private void AreCategoriesDisplayedOnHomeScreen_CheckStateChanged(object sender, RoutedEventArgs e) {
            settings.AreCategoriesDisplayedOnHomeScreen = AreCategoriesDisplayedOnHomeScreen.IsChecked.Value;
            settings.Save();
        }

        private void AreProjectsDisplayedOnHomeScreen_CheckStateChanged(object sender, RoutedEventArgs e) {
            settings.AreProjectsDisplayedOnHomeScreen = AreProjectsDisplayedOnHomeScreen.IsChecked.Value;
            settings.Save();
        }
        #endregion
    }

    /// <summary>
    /// One retention option: Name is the displayed text and TimeSpan the age after which completed
    /// tasks are removed, with Zero and MaxValue as the immediate and manual cases.
    /// </summary>
    public class CompletedTaskRetentionPolicyModel {
        public string Name { get; set; }
        public TimeSpan TimeSpan { get; set; }
    }
}
