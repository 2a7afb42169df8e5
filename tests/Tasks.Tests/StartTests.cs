/*
 * Drives the app on a simulated phone through first starts and restarts, and checks what each
 * start shows and offers: the home lists and the lock-screen setting, the rating and trial
 * prompts, the one-time move of older database records, and the report of an exception that
 * escaped a handler. Each test calls Phone.Start, changes stored state such as settings, install
 * info or the older databases, then calls Phone.Restart so the next start reads that state.
 * Answers to message boxes go in as commands to Restart or Run. Results are read from the
 * accumulated Phone.Output or from the screen text that Run returns.
 */
using System;
using System.Collections.Generic;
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
    /// What a start of the app does, the database update it offers, and the
    /// crash report it offers.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Stores a task of the category, due at noon on the given day from today; completed that
        /// many days ago where a number is given.
        /// </summary>
        internal static Task SaveTask(string name, int categoryId, int dueDay, int? completedDaysAgo = null)
        {
            // The due time is set to noon, so a dueDay of 0 falls today whatever time the test
            // runs. A dueDay of -2 gives a task that has been overdue for two days.
            Task task = new Task { Name = name, CategoryId = categoryId, DueDate = DateTime.Now.Date.AddDays(dueDay).AddHours(12) };
            if (completedDaysAgo.HasValue)
            {
                task.IsCompleted = true;
                // Counts back from now with the time of day kept, so 3 gives the current time
                // three days ago.
                task.CompletionDate = DateTime.Now.AddDays(-completedDaysAgo.Value);
            }

            // The task is saved before it is returned, so callers can use its Id, for example to
            // delete it again.
            task.Save();
            return task;
        }

        [Fact]
        public void StartFillsTheHomePanoramaAndAppliesRunUnderLock()
        {
            Phone.Start();
            // A fresh start creates eight categories. The category count checked after the move of
            // older data builds on these.
            Assert.Equal(8, TaskCategory.GetAll().Count());
            SaveTask("Buy milk", 1, 0);
            // Due two days ago, so it belongs in the overdue list, which is shown only because the
            // setting below is turned on.
            SaveTask("Call Bob", 1, -2);
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            settings.ShowOverDueTasksOnHomePanorama = true;
            settings.IsRunUnderLockScreenIsEnabled = true;
            settings.Save();

            // Restarted so the saved settings are read at the next start.
            Phone.Restart();

            string screen = Phone.Run(string.Empty);
            Assert.Contains("[list TodayTasks]\n  0: Buy milk | Due Today", screen);
            Assert.Contains("OVERDUE\n[list OverdueTasks]\n  0: Call Bob", screen);
            // Turning on run-under-lock disables idle detection, so the app keeps running while
            // the screen is locked.
            Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.ApplicationIdleDetectionMode);
            // Both saved tasks are in category 1, so To Do counts 2.
            Assert.Contains("0: To Do | 2", Phone.Run("tap categories"));
        }

        [Fact]
        public void RatingIsAskedOnceAfterFourteenDaysAndMoreThanTenStarts()
        {
            Phone.Start();

            // The days are counted from the day the app was installed.
            Assert.Equal(DateTime.Today, ApplicationInfo.GetApplicationInfo().ApplicationInstallationDate);
            // Thirteen days with twenty starts: there are enough starts but too few days, so no
            // prompt appears.
            SetInstallation(13, 20);
            Phone.Restart();
            Assert.DoesNotContain("rate this application", Phone.Output.ToString());

            // Fifteen days with only nine starts: there are enough days but too few starts.
            SetInstallation(15, 9);
            Phone.Restart();
            Assert.DoesNotContain("rate this application", Phone.Output.ToString());

            // The restart above added a start, so this start counts past ten with fifteen days
            // gone and the prompt appears. Answering ok launches the review.
            Phone.Restart("answer ok");
            Assert.Contains("rate this application", Phone.Output.ToString());
            Assert.Contains("[launched] Marketplace review of this app", Phone.Output.ToString());

            // The prompt is asked only once, so a further start shows nothing.
            Phone.Restart();
            Assert.DoesNotContain("rate this application", Phone.Output.ToString());
        }

        [Fact]
        public void TrialIsOfferedAfterThirtyOneDaysAndSyncIsRefusedWhileFreeRiding()
        {
            Phone.Start();
            // Thirty days is not yet past the trial threshold.
            SetInstallation(30, 0);
            Phone.Restart();
            Assert.DoesNotContain("TRIAL_SERVER", Phone.Output.ToString());

            // Thirty-two days is past it, so the trial server's message appears at the start.
            SetInstallation(32, 0);
            Phone.Restart();
            Assert.Contains("[message box] Test message from the TRIAL_SERVER: When Tasks is in trial mode", Phone.Output.ToString());
            // The test answers no with the box checked and then taps Sync. The sync is refused
            // with a second trial message, and the app stays on the main page.
            string screen = Phone.Run("answer no checked\ntap Sync");
            Assert.Contains("== /Views/MainPage.xaml ==", screen);
            Assert.Contains("[message box] Test message from the TRIAL_SERVER: Looks like you did not need the other services.", screen);

            // No with the box ticked stops the prompt.
            Phone.Restart();
            Assert.DoesNotContain("When Tasks is in trial mode", Phone.Output.ToString());
        }

        [Fact]
        public void OlderDataIsMovedOnceWithNewIdsAfterThePromptAndShownOnTheHomePage()
        {
            Phone.Start();
            // Records are written straight into both older databases. Their ids overlap, with task
            // id 1 in each, so the move must give new ids to keep all three tasks.
            ISterlingDatabaseInstance v1 = SterlingService.Current.DatabaseV1;
            v1.Save(new Telerik.Tasks.TaskCategory { Id = 1, Name = Strings.CallCategoryName });
            v1.Save(new Telerik.Tasks.TaskCategory { Id = 2, Name = "Garden" });
            v1.Save(new Telerik.Tasks.Project { Id = 1, Name = "Shed" });
            // The older settings point at category 2, Garden. After the move the default must
            // follow Garden's new id.
            v1.Save(new Telerik.Tasks.Models.ApplicationSettings { DefaultCategoryId = 2 });
            v1.Save(new Task { Id = 1, Name = "Call Bob", CategoryId = 1 });
            v1.Save(new Task { Id = 2, Name = "Dig", CategoryId = 2, ProjectId = 1 });
            // Flushed so the records are stored before the restart reads them.
            v1.Flush();
            ISterlingDatabaseInstance v2 = SterlingService.Current.DatabaseV2;
            v2.Save(new TaskCategory { Id = 1, Name = "Books" });
            v2.Save(new Telerik.WindowsPhone.Tasks.Models2.Project { Id = 1, Name = "Reading" });
            v2.Save(new Task { Id = 1, Name = "Read Dune", CategoryId = 1, ProjectId = 1, DueDate = DateTime.Now });
            // Flushed for the same reason as the first database.
            v2.Flush();

            // Declining what's new stays on the home page, which shows the moved data.
            Phone.Restart("answer ok\nanswer cancel");

            // Answering ok to the update prompt runs the move, which then reports success.
            Assert.Contains("[message box] Database update is needed", Phone.Output.ToString());
            Assert.Contains("[message box] Successfull database update.", Phone.Output.ToString());
            Assert.Contains("0: Read Dune | Due Today", Phone.Run(string.Empty));
            Assert.Contains("Books | 1", Phone.Run("tap categories"));

            // The records have new ids, and keep their categories, projects and default category.
            Phone.Restart();
            // The move runs once only, so the next start shows no update prompt.
            Assert.DoesNotContain("Database update", Phone.Output.ToString());
            // Ten categories means eight seeded ones plus only two of the three moved ones, so one
            // moved category joined an existing one.
            Assert.Equal(10, TaskCategory.GetAll().Count());
            Assert.Equal(TaskCategory.GetByName("Garden").Id, ApplicationSettings.GetSettings().DefaultCategoryId);
            IEnumerable<Task> tasks = SterlingService.Current.CurrentDatabase.Query<Task, int>().Select(k => k.LazyValue.Value);
            // Each task is printed as its name, its category name, and its project name, or "-"
            // when ProjectId is the none-project id. The list is sorted by name, so the order is
            // fixed.
            string[] moved = tasks.OrderBy(t => t.Name).Select(t => t.Name + ", " + TaskCategory.GetById(t.CategoryId).Name + ", " + (t.ProjectId == ApplicationHelpers.NONEPROJECT_ID ? "-" : Project.GetById(t.ProjectId).Name)).ToArray();
            Assert.Equal(new string[] { "Call Bob, " + Strings.CallCategoryName + ", -", "Dig, Garden, Shed", "Read Dune, Books, Reading" }, moved);
        }

        [Fact]
        public void ExceptionEscapingAHandlerIsOfferedByEmailAtTheNextStartOnce()
        {
            Phone.Start();
            // Thrown from a dispatcher callback and not inside any of the test's own calls, so it
            // escapes to the app's unhandled-exception path.
            Deployment.Current.Dispatcher.BeginInvoke(delegate { throw new InvalidOperationException("The list is lost."); });
            // wait 0 lets the dispatcher run the queued callback.
            Phone.Run("wait 0");
            Assert.Contains("The app has stopped", Phone.Output.ToString());

            // At the next start the report is offered. Answering ok launches an e-mail that
            // carries the exception message.
            Phone.Restart("answer ok");
            Assert.Contains("[message box] Problem Report", Phone.Output.ToString());
            Assert.Contains("[launched] E-mail to feedback@mail.example: Tasks WP7 application auto-generated problem report / Version: 1.32", Phone.Output.ToString());
            Assert.Contains("The list is lost.", Phone.Output.ToString());

            // The report is offered only once.
            Phone.Restart();
            Assert.DoesNotContain("Problem Report", Phone.Output.ToString());
        }

        /// <summary>
        /// Overwrites the stored install date and start count, which the rating and trial prompts
        /// read at each start. Callers restart afterwards so the change takes effect.
        /// </summary>
        private static void SetInstallation(int daysAgo, int starts)
        {
            ApplicationInfo info = ApplicationInfo.GetApplicationInfo();
            info.ApplicationInstallationDate = DateTime.Now.AddDays(-daysAgo);
            info.ApplicationStartUpCount = starts;
            info.Save();
        }
    }
}
