/*
 * Holds the application's user preferences as a single record stored in the Sterling database. The
 * constructor supplies the defaults. GetSettings returns the first stored record, or creates,
 * saves and returns a default one when the table is empty. Save writes the record and flushes the
 * database so the change reaches storage.
 */
using System;
using System.Linq;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    public class ApplicationSettings : BaseModel
    {
        public ApplicationSettings()
        {
            this.AreCompletedTasksListedInCategory = true;
            this.AreCompletedTasksListedInProject = true;
            // Defaults: completed tasks are kept 30 days, reminders are 15 minutes before, and
            // orientation lock and the overdue panel stay false.
            this.TimeToKeepCompletedTasks = TimeSpan.FromDays(30);
            this.DefaultProjectStatusId = ApplicationHelpers.PROJECT_STATUS_ACTIVE_ID;
            this.DefaultProjectId = ApplicationHelpers.NONEPROJECT_ID;
            this.DefaultCategoryId = 1;
            this.Id = 0;
            this.IsRunUnderLockScreenIsEnabled = false;
            this.UnpinTileOnCompletion = true;
            this.RePinNextTaskOccurrenceOnCompletion = true;
            this.DefaultReminderTime = TimeSpan.FromMinutes(15);
            
            this.AreProjectsDisplayedOnHomeScreen = true;
            this.AreCategoriesDisplayedOnHomeScreen = true;
            // New installs sort tasks by their DueDate property, shown under the localized
            // due-date label.
            this.TasksDefaultSorting = new SortingItem{SortProperty = "DueDate", DisplayName= Strings.SortItemDueDate};
        }

        public bool AreCompletedTasksListedInCategory { get; set; }

        public bool AreCompletedTasksListedInProject { get; set; }

        public bool AreCategoriesDisplayedOnHomeScreen { get; set; }

        public SortingItem TasksDefaultSorting { get; set; }

        public bool AreProjectsDisplayedOnHomeScreen { get; set; }

        public int? DefaultProjectId { get; set; }

        public int DefaultCategoryId { get; set; }

        public TimeSpan TimeToKeepCompletedTasks { get; set; }

        public bool IsRunUnderLockScreenIsEnabled { get; set; }

        public bool ShowOverDueTasksOnHomePanorama { get; set; }

        public bool IsLockOrientationEnabled { get; set; }

        public int DefaultProjectStatusId { get; set; }

        public bool UnpinTileOnCompletion { get; set; }

        public bool RePinNextTaskOccurrenceOnCompletion { get; set; }

        public TimeSpan DefaultReminderTime { get; set; }

        public static ApplicationSettings GetSettings()
        {
            // Each query entry holds a key and a lazily loaded value; LazyValue.Value loads the
            // first stored settings object.
            var query = SterlingService.Current.CurrentDatabase.Query<ApplicationSettings, int>();
            if (query.Count > 0)
            {
                return query.First().LazyValue.Value;
            }
            else
            {
                // Saving the defaults at once means later calls find this record instead of
                // building a new default object each time.
                ApplicationSettings element = new ApplicationSettings();
                element.Save();
                return element;
            }
        }

        public override void Save()
        {
            base.Save();
            // Flush follows Save so the record is written out rather than left in the database's
            // pending state.
            SterlingService.Current.CurrentDatabase.Save(this);
            SterlingService.Current.CurrentDatabase.Flush();
        }
    }
}
