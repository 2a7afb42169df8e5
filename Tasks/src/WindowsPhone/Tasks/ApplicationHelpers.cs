using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Telerik.WindowsPhone.Tasks.Models3;
using LiveTilesUpdateAgent;
using System.Xml;
using System.Windows.Media;
using System.Windows.Navigation;
using Telerik.Windows.Controls;

namespace Telerik.WindowsPhone.Tasks
{
    public static class ApplicationHelpers 
    {
        /// <summary>
        /// The id value for not started projects.
        /// </summary>
        public static int PROJECT_STATUS_NOT_STARTED_ID = 0;

        /// <summary>
        /// The id value for active projects. An active projects is a project which has at least one active incomplete message and is not completed.
        /// </summary>
        public static int PROJECT_STATUS_ACTIVE_ID = 1;

        /// <summary>
        /// The id value of completed projects.
        /// </summary>
        public static int PROJECT_STATUS_COMPLETED_ID = 2;
        /// <summary>
        /// The Isolated Storage folder where all Pictures and Assets are stored localy 
        /// and are accessed programmatically from the app.
        /// </summary>
        public static string ASSETS_FOLDER = "TelerikTasksAssets";

        /// <summary>
        /// The static folder where the application tile background image is stored.
        /// </summary>
        public static string TILES_FOLDER = "Shared/ShellContent";

        /// <summary>
        ///The application version 
        /// </summary>
        public static string VERSION = "1.32";

        /// <summary>
        /// The max days count before deleting historical DueDate info(cannot "see into the future" more days than this value)
        /// </summary>
        public static int TILE_AGENT_MAX_DAYS = 14;

        /// <summary>
        /// Represents the id used when no project is assigned.
        /// </summary>
        public static int NONEPROJECT_ID = -1;
        /// <summary>
        /// Extension method to navigate safely without throwing any exceptions
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool SafeNavigate(this NavigationService navigationService, Uri url)
        {
            // Any exception from Navigate is swallowed, so callers only see false; a failed
            // navigation is indistinguishable from one the service declined.
            try
            {
                return navigationService.Navigate(url);
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Gets the project statuses localized
        /// </summary>
        public static List<ProjectStatus> ProjectStatuses
        {
            get
            {
                // A new list is built on every get, so names follow the current Strings culture
                // and callers may modify the result without affecting others.
                return new List<ProjectStatus>() 
                    {
                        new ProjectStatus{Name = Strings.ProjectNotStartedStateName, Id = PROJECT_STATUS_NOT_STARTED_ID},
                        new ProjectStatus{Name = Strings.ProjectActiveStateName, Id = PROJECT_STATUS_ACTIVE_ID},
                        new ProjectStatus{Name = Strings.ProjectCompletedStateName, Id = PROJECT_STATUS_COMPLETED_ID}
                     };
            }
        }

        private static EventHandler onRightToLeftChanged;

        private static EventHandler onLanguageChanged;

        /// <summary>
        /// The settings instance of the current application session. When application is closed, this value is saved in IsolatedStorage
        /// </summary>
        public static ApplicationSettings Settings { get; set; }

        public static bool TaskSaved { get; set; }

        public static Stream ExtrasImageStream { get; set; }
        public static DateTime LastDataUpdateTime { get; set; }
        /// <summary>
        /// Sets the frame background to the application image
        /// </summary>
        public static void SetRootFrameBackground()
        {
            // Before the root visual exists there is no frame to style, so the call does nothing.
            if (Application.Current.RootVisual != null)
            {
                // Picks the dark or light asset from the app theme; the image is top-aligned and
                // unstretched, so it keeps its pixel size.
                string backgroundUriString = (Application.Current as App).IsDarkTheme ? "Images/Dark/innerPagesBackground.png" : "Images/Light/innerPagesBackground.png";
                RadPhoneApplicationFrame frame = Application.Current.RootVisual as RadPhoneApplicationFrame;
                frame.Background = new ImageBrush() { AlignmentY = AlignmentY.Top, Stretch = Stretch.None, ImageSource = new BitmapImage(new Uri(backgroundUriString, UriKind.RelativeOrAbsolute)) };
                
            }
        }

        /// <summary>
        /// Removes the background of the root phone frame. Needed because the search taskers are also in root frame
        /// </summary>
        public static void RemoveRootFrameBackground()
        {
            if (Application.Current.RootVisual != null)
            {
                RadPhoneApplicationFrame frame = Application.Current.RootVisual as RadPhoneApplicationFrame;
                // Transparent instead of null keeps the frame hit-testable while letting content
                // behind it show.
                frame.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// Creates the standard settigns application bar menu item
        /// </summary>
        /// <returns></returns>
        public static ApplicationBarMenuItem CreateSettingsMenuItem()
        {
            ApplicationBarMenuItem item = new ApplicationBarMenuItem(Strings.SettingsAppBarText);
            // Navigates through the root frame, not the page's NavigationService, so the item
            // works from any page that adds it.
            item.Click += (sender, e) =>
                {
                    (Application.Current.RootVisual as RadPhoneApplicationFrame).Navigate(new Uri("/Views/Settings.xaml", UriKind.Relative));
                };
            return item;
        }

        /// <summary>
        /// Gets the list of localized sorting items. Used as model for all listselector/other elements that are used 
        /// for sorting and need to use a SortItem as model
        /// </summary>
        /// <returns></returns>
        public static List<SortingItem> GetTaskSortingItems()
        {
            // The default entry has a null SortProperty, which consumers treat as no explicit
            // sort; the other values must match Task property names.
            return new List<SortingItem>()
            {
                new SortingItem{DisplayName = Strings.SortItemDefault, SortProperty = null},
                new SortingItem{DisplayName = Strings.SortItemDueDate, SortProperty = "DueDate"},
                new SortingItem{DisplayName = Strings.SortItemName, SortProperty = "Name"},
                new SortingItem{DisplayName = Strings.SortItemCategory, SortProperty = "CategoryId"}

            };
        }

        /// <summary>
        /// Creates the standard Feedback application bar menu item
        /// </summary>
        /// <returns></returns>
        public static ApplicationBarMenuItem CreateFeedbackMenuItem()
        {
            ApplicationBarMenuItem item = new ApplicationBarMenuItem(Strings.FeedbackAppBarText);
            item.Click += (sender, e) =>
            {
                (Application.Current.RootVisual as RadPhoneApplicationFrame).Navigate(new Uri("/Views/Feedback.xaml", UriKind.Relative));
            };
             
            return item;
        }

        /// <summary>
        /// Gets a value indicating whether the current application session is in free-riding mode
        /// </summary>
        /// <returns></returns>
        public static bool IsFreeRiding()
        {
            LicenseInformation license = new LicenseInformation();
            var appInfo = ApplicationInfo.GetApplicationInfo();

            // Free-riding needs both a trial license and an expired trial; a full license is never
            // free-riding.
            return license.IsTrial() && appInfo.IsTrialExpired;
        }

        /// <summary>
        /// Client side clean up on completed tasks!
        /// </summary>
        public static void PerformSystemHealing()
        {
            var settings = ApplicationSettings.GetSettings();

            if (settings != null)
            {
                TimeSpan timeToKeepTasks = settings.TimeToKeepCompletedTasks;

                // MaxValue is manual deletion, so completed tasks are never purged; Zero ("delete
                // immediately") purges every task completed before today.
                if (timeToKeepTasks != TimeSpan.MaxValue)
                {
                    // With a 7-day keep time on 20 March, tasks completed before 13 March are
                    // removed; the comparison uses the completion date without time.
                    DateTime dateAfterTasksWillBeDeleted = DateTime.Now.Subtract(timeToKeepTasks);

                    // Item2 of the index is IsCompleted, so only completed tasks older than the
                    // cutoff are selected.
                    var completedTasks = SterlingService.Current.CurrentDatabase.Query<Task, DateTime, bool, int>("Task_CompletionDate_IsCompleted").Where(k => k.Index.Item1.Date < dateAfterTasksWillBeDeleted.Date).Where(k => k.Index.Item2);

                    List<Task> tasksToDelete = new List<Task>();

                    foreach (var completedTaskTableIndex in completedTasks)
                    {
                        Task completedTask = completedTaskTableIndex.LazyValue.Value;

                        tasksToDelete.Add(completedTask);
                        

                        // Each task is deleted individually here and then passed again as a batch
                        // to DeleteAsync below.
                        completedTask.Delete(true);
                    }

                    Task.DeleteAsync(tasksToDelete);
                }
            }
        }

        /// <summary>
        /// Sets the RunUnderLockScreenEnabled
        /// </summary>
        public static void SetRunUnderLock()
        {
            var settings = ApplicationSettings.GetSettings();

            if (settings != null)
            {
                // When the user enables running under the lock screen, idle detection is disabled
                // so the app keeps running when the phone locks.
                PhoneApplicationService.Current.ApplicationIdleDetectionMode = settings.IsRunUnderLockScreenIsEnabled ? IdleDetectionMode.Disabled : IdleDetectionMode.Enabled;
            }
        }

        /// <summary>
        /// Updates the main tile
        /// </summary>
        public static void UpdateMasterTile()
        {
            PeriodicAgent.UpdateMasterTile(CreateMasterTileDataCache());
        }

        /// <summary>
        /// Schedules the master tile update agent. Call at application start!
        /// </summary>
        /// <returns>true if the agent is scheduled, false if it is disabled by the user</returns>
        public static bool ScheduleMasterTileUpdateAgent()
        {
            // The cache file is rewritten before scheduling so the agent reads fresh counts on its
            // first run.
            CreateMasterTileDataCache();

            PeriodicTask periodicTask = ScheduledActionService.Find(BackgroundAgentsInfo.PeriodicTaskName) as PeriodicTask;

            // A task the user disabled in system settings is left alone; re-adding it would fail,
            // so false is returned.
            if (periodicTask != null && !periodicTask.IsEnabled)
                return false;

            periodicTask = new PeriodicTask(BackgroundAgentsInfo.PeriodicTaskName);
            periodicTask.Description = Strings.UpdateTilesAgentInfoText;
            // The agent expires after TILE_AGENT_MAX_DAYS, matching the number of days cached, so
            // it never runs past the last cached date.
            periodicTask.ExpirationTime = DateTime.Now.AddDays(TILE_AGENT_MAX_DAYS);

            // The existing agent must be removed before Add, since a scheduled action name can be
            // registered only once.
            RemoveCurrentMasterTileUpdateAgent();

            ScheduledActionService.Add(periodicTask);

            return true;
        }

        /// <summary>
        /// Saves the cache in isolated storage
        /// </summary>
        private static List<TileInfo> CreateMasterTileDataCache()
        {
            // One entry per day from today, TILE_AGENT_MAX_DAYS entries in all: with 14, today
            // through today+13.
            List<TileInfo> tileInfos = new List<TileInfo>();

            try
            {
                for (int i = 0; i < TILE_AGENT_MAX_DAYS; i++)
                {
                    DateTime currentDate = DateTime.Now.Date.AddDays(i);
                    // Counts stored incomplete tasks due on that day; master recurrence tasks are
                    // filtered out and their generated occurrences are counted separately below,
                    // so nothing is counted twice.
                    var tasksQuery = SterlingService.Current.CurrentDatabase.Query<Task, DateTime, bool, int>("Task_DueDate_IsCompleted").Where(k => k.Index.Item1.Date == currentDate).Where(k => !k.Index.Item2);
                    tasksQuery = Task.FilterMasterOcurrenceTasks(tasksQuery);
                    int count = tasksQuery.Count();

                    count += Task.GetOcurrenceTasksForDateRange(currentDate, currentDate.AddDays(1), 1, true, false).Count();

                    // Overdue count is computed as of each future date, so the tile can show the
                    // right figure on that day without the app running.
                    int overdueCount = Task.GetOverDueTasks(currentDate).Count();

                    tileInfos.Add(new TileInfo { Date = currentDate, TodayTasksCount = count, OverdueTasksCount = overdueCount });
                }


                XmlWriterSettings serializationSettings = new XmlWriterSettings();
                serializationSettings.Indent = true;

                // FileMode.Create truncates any previous cache, so the file always holds exactly
                // this run's list.
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {                   
                    using (IsolatedStorageFileStream fileStream = store.OpenFile(BackgroundAgentsInfo.TileCacheInfoFileName, FileMode.Create))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(List<TileInfo>));

                        using (XmlWriter xmlWriter = XmlWriter.Create(fileStream, serializationSettings))
                        {
                            serializer.Serialize(xmlWriter, tileInfos);
                        }
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }

            return tileInfos;
        }

        /// <summary>
        /// Removes the current main tile Update agent
        /// </summary>
        public static void RemoveCurrentMasterTileUpdateAgent()
        {
            PeriodicAgent.RemoveCurrentAgent();
        }

        /// <summary>
        /// Gets a value indicating whether the current session is the one where application should be rated
        /// </summary>
        public static bool IsRatingTime
        {
            get
            {
                // Rating prompt needs both more than 14 days since install and more than 10
                // start-ups; either alone is not enough.
                TimeSpan rateAppAfterTimeSpan = TimeSpan.FromDays(14);
                int rateAppAfterRunCount = 10;

                ApplicationInfo info = ApplicationInfo.GetApplicationInfo();
                if (DateTime.Now - info.ApplicationInstallationDate > rateAppAfterTimeSpan && info.ApplicationStartUpCount > rateAppAfterRunCount)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
