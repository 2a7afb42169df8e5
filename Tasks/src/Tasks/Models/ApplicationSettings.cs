/*
 * Holds the app-wide preferences as a record stored in DatabaseV1. GetSettings returns the first
 * stored record, or creates one with the constructor's defaults, saves it and returns it, so later
 * calls find a stored record. Save runs the base Save, then writes this record and flushes.
 */
using System;
using System.Linq;
using Telerik.WindowsPhone.Tasks;

namespace Telerik.Tasks.Models
{
    public class ApplicationSettings : BaseModel
    {
        public bool AreCompletedTasksListedInCategory { get; set; }

        public bool AreCompletedTasksListedInProject { get; set; }

        public int? DefaultProjectId { get; set; }

        public int DefaultCategoryId { get; set; }

        /// <summary>
        /// New settings keep completed tasks for 30 days.
        /// </summary>
        public TimeSpan TimeToKeepCompletedTasks { get; set; }

        public bool IsRunUnderLockScreenIsEnabled { get; set; }

        public int DefaultProjectStatusId { get; set; }

        public ApplicationSettings()
        {
            this.AreCompletedTasksListedInCategory = true;
            this.AreCompletedTasksListedInProject = true;
            this.TimeToKeepCompletedTasks = TimeSpan.FromDays(30);
            this.DefaultProjectStatusId = ApplicationHelpers.PROJECT_STATUS_ACTIVE_ID;
            this.DefaultProjectId = ApplicationHelpers.NONEPROJECT_ID;
            this.DefaultCategoryId = 1;
            // A new settings record starts with Id 0.
            this.Id = 0;
            this.IsRunUnderLockScreenIsEnabled = false;
            
        }

        public static ApplicationSettings GetSettings()
        {
            var keys = SterlingService.Current.DatabaseV1.Query<ApplicationSettings, int>();
            // When any record exists, its value is loaded lazily from the first key; the defaults
            // are not applied to it.
            if (keys.Count > 0)
            {
                return keys.First().LazyValue.Value;
            }
            else
            {
                var settings = new ApplicationSettings();
                // Saving here stores the defaults, so the next call to GetSettings takes the
                // branch above.
                settings.Save();
                return settings;
            }
        }

        public override void Save()
        {
            base.Save();
            SterlingService.Current.DatabaseV1.Save(this);
            SterlingService.Current.DatabaseV1.Flush();
        }
    }
}
