using System;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Shell;
using Telerik.WindowsPhone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using Wintellect.Sterling.Database;
using Xunit;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Tasks.Tests
{
    /// <summary>
    /// Jobs 1, 2 and 11: what a start of the app does, the tile agent it schedules, and the crash
    /// report it offers.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Stores a task of the category, due at noon on the given day from today; completed that
        /// many days ago where a number is given.
        /// </summary>
        internal static Task SaveTask(string name, int categoryId, int dueDay, int? completedDaysAgo = null)
        {
            Task task = new Task { Name = name, CategoryId = categoryId, DueDate = DateTime.Now.Date.AddDays(dueDay).AddHours(12) };
            if (completedDaysAgo.HasValue)
            {
                task.IsCompleted = true;
                task.CompletionDate = DateTime.Now.AddDays(-completedDaysAgo.Value);
            }

            task.Save();
            return task;
        }

        [Fact]
        public void StartFillsTheHomePanoramaPurgesOldCompletedTasksAndFeedsTheTileAgent()
        {
            Phone.Start();
            Assert.Equal(8, TaskCategory.GetAll().Count());
            SaveTask("Buy milk", 1, 0);
            SaveTask("Call Bob", 1, -2);
            Task old = SaveTask("Old one", 1, -40, 40);
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            settings.ShowOverDueTasksOnHomePanorama = true;
            settings.IsRunUnderLockScreenIsEnabled = true;
            settings.Save();

            Phone.Restart();

            string screen = Phone.Run(string.Empty);
            Assert.Contains("[list TodayTasks]\n  0: Buy milk | Due Today", screen);
            Assert.Contains("OVERDUE\n[list OverdueTasks]\n  0: Call Bob", screen);
            Assert.Null(Task.GetById(old.Id));
            Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.ApplicationIdleDetectionMode);
            Assert.Contains("0: To Do | 2", Phone.Run("tap categories"));

            Phone.Run("agent");
            ShellTile main = ShellTile.ActiveTiles.Single();
            Assert.Equal("1 Today Tasks\n1 Overdue Tasks", main.Data.BackContent);
            Assert.Equal("/Images/Tiles/2.png", main.Data.BackgroundImage.ToString());
        }

        [Fact]
        public void DeleteImmediatelyPurgesCompletedTasksAtTheStartAndManualKeepsThem()
        {
            Phone.Start();
            Task done = SaveTask("Old bill", 1, -1, 1);
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            settings.TimeToKeepCompletedTasks = TimeSpan.Zero;
            settings.Save();
            Phone.Restart();
            Assert.Null(Task.GetById(done.Id));

            done = SaveTask("Older bill", 1, -400, 400);
            settings = ApplicationSettings.GetSettings();
            settings.TimeToKeepCompletedTasks = TimeSpan.MaxValue;
            settings.Save();
            Phone.Restart();
            Assert.NotNull(Task.GetById(done.Id));
        }

        [Fact]
        public void RatingIsAskedOnceAfterFourteenDaysAndMoreThanTenStarts()
        {
            Phone.Start();

            // The days are counted from the day the app was installed.
            Assert.Equal(DateTime.Today, ApplicationInfo.GetApplicationInfo().ApplicationInstallationDate);
            SetInstallation(13, 20);
            Phone.Restart();
            Assert.DoesNotContain("rate this application", Phone.Output.ToString());

            SetInstallation(15, 9);
            Phone.Restart();
            Assert.DoesNotContain("rate this application", Phone.Output.ToString());

            Phone.Restart("answer ok");
            Assert.Contains("rate this application", Phone.Output.ToString());
            Assert.Contains("[launched] Marketplace review of this app", Phone.Output.ToString());

            Phone.Restart();
            Assert.DoesNotContain("rate this application", Phone.Output.ToString());
        }

        [Fact]
        public void TrialIsOfferedAfterThirtyOneDaysAndSyncIsRefusedWhileFreeRiding()
        {
            Phone.Start();
            SetInstallation(30, 0);
            Phone.Restart();
            Assert.DoesNotContain("TRIAL_SERVER", Phone.Output.ToString());

            SetInstallation(32, 0);
            Phone.Restart();
            Assert.Contains("[message box] Test message from the TRIAL_SERVER: When Tasks is in trial mode", Phone.Output.ToString());
            string screen = Phone.Run("answer no checked\ntap Sync");
            Assert.Contains("== /Views/MainPage.xaml ==", screen);
            Assert.Contains("[message box] Test message from the TRIAL_SERVER: Looks like you did not need the other services.", screen);

            // No with the box ticked stops the prompt.
            Phone.Restart();
            Assert.DoesNotContain("When Tasks is in trial mode", Phone.Output.ToString());
        }

        [Fact]
        public void OlderDataIsMovedOnceAfterThePromptAndShownOnTheHomePage()
        {
            Phone.Start();
            ISterlingDatabaseInstance v2 = SterlingService.Current.DatabaseV2;
            v2.Save(new TaskCategory { Id = 7, Name = "Garden" });
            v2.Save(new Task { Id = 3, Name = "Water plants", CategoryId = 7, DueDate = DateTime.Now });
            v2.Flush();

            // Declining what's new stays on the home page, which shows the moved data.
            Phone.Restart("answer ok\nanswer cancel");

            Assert.Contains("[message box] Database update is needed", Phone.Output.ToString());
            Assert.Contains("[message box] Successfull database update.", Phone.Output.ToString());
            Assert.Contains("0: Water plants | Due Today", Phone.Run(string.Empty));
            Assert.Contains("0: Garden | 1", Phone.Run("tap categories"));
            Phone.Restart();
            Assert.DoesNotContain("Database update", Phone.Output.ToString());
        }

        [Fact]
        public void ExceptionEscapingAHandlerIsOfferedByEmailAtTheNextStartOnce()
        {
            Phone.Start();
            Deployment.Current.Dispatcher.BeginInvoke(delegate { throw new InvalidOperationException("The list is lost."); });
            Phone.Run("wait 0");
            Assert.Contains("The app has stopped", Phone.Output.ToString());

            Phone.Restart("answer ok");
            Assert.Contains("[message box] Problem Report", Phone.Output.ToString());
            Assert.Contains("[launched] E-mail to feedback@mail.example: Tasks WP7 application auto-generated problem report / Version: 1.32", Phone.Output.ToString());
            Assert.Contains("The list is lost.", Phone.Output.ToString());

            Phone.Restart();
            Assert.DoesNotContain("Problem Report", Phone.Output.ToString());
        }

        private static void SetInstallation(int daysAgo, int starts)
        {
            ApplicationInfo info = ApplicationInfo.GetApplicationInfo();
            info.ApplicationInstallationDate = DateTime.Now.AddDays(-daysAgo);
            info.ApplicationStartUpCount = starts;
            info.Save();
        }
    }
}
