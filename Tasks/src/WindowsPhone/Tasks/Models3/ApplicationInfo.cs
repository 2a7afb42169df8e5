/*
 * Keeps per-installation state in the Sterling database: the install date used for trial expiry, a
 * startup count, a rating-prompt flag and the task sort order for each list. The sort orders are
 * seeded from the default setting. GetApplicationInfo returns the first stored record, or creates,
 * saves and returns a new one when none exists. Save writes through the base class and then
 * flushes the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.Sterling.Keys;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    public class ApplicationInfo : BaseModel
    {
        /// <summary>
        /// Trial length: 31 days from the install date.
        /// </summary>
        TimeSpan trialTime = TimeSpan.FromDays(31);

        public ApplicationInfo()
        {
            // Only the date is kept, so the trial counts from midnight: for an install at any hour
            // on day D, IsTrialExpired turns true once the current time passes D plus 31 days.
            ApplicationInstallationDate = DateTime.Now.Date;
            AskForTrialAfterExpiration = true;
            AllTasksSorting = ApplicationSettings.GetSettings().TasksDefaultSorting;
            ProjectListTasksSorting = ApplicationSettings.GetSettings().TasksDefaultSorting;
            CategoryListTasksSorting = ApplicationSettings.GetSettings().TasksDefaultSorting;
            HomePageTasksSorting = ApplicationSettings.GetSettings().TasksDefaultSorting;
        }

        public DateTime ApplicationInstallationDate { get; set; }
        public SortingItem AllTasksSorting { get; set; }

        public bool IsApplicationRatingBoxAlreadyDisplayed { get; set; }

        public int ApplicationStartUpCount { get; set; }

        public SortingItem ProjectListTasksSorting { get; set; }

        public SortingItem CategoryListTasksSorting { get; set; }

        public SortingItem HomePageTasksSorting { get; set; }

        public bool IsTrialExpired
        {
            get { return DateTime.Now - this.ApplicationInstallationDate > this.trialTime; }
        }

        public bool AskForTrialAfterExpiration { get; set; }

        public static ApplicationInfo GetApplicationInfo()
        {
            List<TableKey<ApplicationInfo, int>> keyQuery = SterlingService.Current.CurrentDatabase.Query<ApplicationInfo, int>();
            if (keyQuery.Count > 0)
            {
                // Only the first stored key is used, and LazyValue loads that record from the
                // database.
                return keyQuery.First().LazyValue.Value;
            }
            else
            {
                var info = new ApplicationInfo();
                info.Save();
                return info;
            }
        }


        public override void Save()
        {
            base.Save();
            // Flushing right after the save writes the record to storage at once instead of
            // leaving it pending.
            SterlingService.Current.CurrentDatabase.Save(this);
            SterlingService.Current.CurrentDatabase.Flush();
        }
    }
}
