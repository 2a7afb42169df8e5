/*
 * Drives the task and project pages through the phone's command runner as a user would. Each test
 * then checks the printed screens and the stored results: tasks read straight from the current
 * database, scheduled reminders, pinned tiles and files in isolated storage. Tasks returns every
 * stored task. Day formats a date counted from today in the form the date pickers take, so the
 * tests hold whatever day they run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using Telerik.WindowsPhone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using Xunit;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Tasks.Tests
{
    /// <summary>
    /// The task and project pages (EditTask, ViewTask, EditProject, ViewProject),
    /// driven on the phone as a user drives them.
    /// </summary>
    public class TaskAndProjectPageTests
    {
        private static List<Task> Tasks()
        {
            return SterlingService.Current.CurrentDatabase.Query<Task, int>().Select(k => k.LazyValue.Value).ToList();
        }

        private static string Day(int days)
        {
            // Uses the invariant culture, so the text does not change with the phone's locale.
            return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TaskAddedToACategoryShowsInItsListAndCountsOnTheHomePage()
        {
            Phone.Start();

            // A task without a name is not saved.
            string screen = Phone.Run("pick HomePivot 1\nitem Categories 0\ntap Create a new task\ntap Save");
            Assert.Contains("== /Views/EditTask.xaml?CategoryId=", screen);

            screen = Phone.Run("type TaskName Buy milk\ntap Save");
            // Saving returns to the category the task was created from, and the task has no due
            // date.
            Assert.Contains("== /Views/ViewCategory.xaml?CategoryId=", screen);
            Assert.Contains("0: Buy milk | No due date.", screen);
            // Back on the home page, To Do counts the one task.
            Assert.Contains("0: To Do | 1", Phone.Run("back"));
        }

        [Fact]
        public void DailyTaskCompletedFromViewTaskLeavesItsNextOccurrenceWithItsReminderMoved()
        {
            Phone.Start();

            // Due at midnight, reminded a quarter of an hour later, the settings' default time.
            string screen = Phone.Run("tap Create a New Task\ntype TaskName Walk the dog\ntype DueDatePicker " + Day(0) + "\ntype ReminderDatePicker " + Day(0) + "\npick OcurrencePicker 1\npick CategoryPicker 0\ntap Save\nitem TodayTasks 0\ntap Complete");

            // After Complete, the page offers to reverse it.
            Assert.Contains("(Reverse completed)", screen);
            Task done = Tasks().Single(t => t.IsCompleted);
            Task next = Tasks().Single(t => !t.IsCompleted);
            Assert.Equal(DateTime.Today, done.DueDate);
            Assert.Equal("Walk the dog", next.Name);
            // The next occurrence is due one day later, and its reminder keeps the same
            // fifteen-minute offset after midnight.
            Assert.Equal(DateTime.Today.AddDays(1), next.DueDate);
            Assert.Equal(DateTime.Today.AddDays(1).AddMinutes(15), next.ReminderDate);
            Assert.NotNull(ScheduledActionService.Find(next.ReminderIdentificator));
            // The new occurrence keeps the daily recurrence, so completing it would repeat the
            // cycle.
            Assert.Equal((int)TaskOcurrence.EveryDay, next.RecurrenceType);

            // Completing the done task again opens no second occurrence.
            done.SetCompleted(true, false);
            // There are still two tasks: the done one and its single next occurrence.
            Assert.Equal(2, Tasks().Count);
        }

        [Fact]
        public void TaskMadeFromASharedPhotoKeepsThePicture()
        {
            // Any short byte array will do, because the test only checks that it is stored
            // unchanged.
            byte[] picture = new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, picture);
            // Added to the media library under the name that the navigation below passes as its
            // token.
            MediaLibrary.AddPicture("shared", file);
            Phone.Start();

            // The Photos "extras" menu opens the main page with the picture's token.
            ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/Views/MainPage.xaml?token=shared", UriKind.Relative));
            string screen = Phone.Run("type TaskName Expense the receipt\ntype DueDatePicker " + Day(0) + "\npick CategoryPicker 0\ntap Save");

            // Saved, it ends on the home page, where it is listed and counted on the main tile.
            Assert.Contains("== /Views/MainPage.xaml ==\n-- tasks --\nTODAY\n[list TodayTasks]\n  0: Expense the receipt | Due Today", screen.Replace("\r", string.Empty));
            // The back of the first active tile shows the count of today's tasks.
            Assert.StartsWith("1 Today Tasks", ShellTile.ActiveTiles.First().Data.BackContent);
            Task task = Tasks().Single();
            Assert.Equal("Expense the receipt", task.Name);
            // The picture is stored in isolated storage under a file name built from the task id.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream stream = store.OpenFile("TelerikTasksAssets/TelerikTasks_Task_" + task.Id + ".jpg", FileMode.Open))
            {
                MemoryStream saved = new MemoryStream();
                stream.CopyTo(saved);
                Assert.Equal(picture, saved.ToArray());
            }
        }

        [Fact]
        public void ProjectMadeViewedCompletedWithItsTasksAndDeletedKeepingThem()
        {
            Phone.Start();

            string screen = Phone.Run("pick HomePivot 2\ntap Create New Project\ntype ProjectName Move house\ntype DueDatePicker " + Day(3) + "\ntype ReminderDatePicker " + Day(2) + "\ntype ReminderTimePicker 09:30\ntap Save\nitem ActiveProjects 0\n"
                + "tap Add a new task to this project\ntype TaskName Pack books\npick CategoryPicker 0\ntap Save\nreminders");
            // The reminder is at 09:30 two days from today, and 9.5 hours gives that time.
            DateTime reminder = DateTime.Today.AddDays(2).AddHours(9.5);
            Assert.Contains(" ==\nMove house\n" + DateTime.Today.AddDays(3).ToShortDateString() + "\nStatus:\nACTIVE\n1\nTASKS LEFT\nReminder:\n" + reminder.ToShortDateString() + ", " + reminder.ToShortTimeString(), screen.Replace("\r", string.Empty));
            // The reminder's name uses project id 1, because this is the first project in a fresh
            // database.
            Assert.Contains("[Reminder] TelerikTasks_Project_1 at " + reminder + ": Move house", Phone.Output.ToString());
            Assert.Contains("0: Pack books", screen);

            screen = Phone.Run("tap Complete\nanswer yes");
            Assert.Contains("COMPLETED\n0\nTASKS LEFT", screen.Replace("\r", string.Empty));
            // Completing the project, after answering yes, completes its task too.
            Assert.True(Tasks().Single().IsCompleted);

            // Answering no keeps the tasks. The project is removed and its task falls back to the
            // none project.
            screen = Phone.Run("tap Delete\nanswer no");
            Assert.Contains("== /Views/MainPage.xaml ==", screen);
            Assert.Empty(SterlingService.Current.CurrentDatabase.Query<Project, int>());
            Assert.Equal(ApplicationHelpers.NONEPROJECT_ID, Tasks().Single().ProjectId);
        }

        [Fact]
        public void ProjectAndTaskTilesArePinnedAndTheTaskReminderIsScheduled()
        {
            Phone.Start();

            Phone.Run("pick HomePivot 2\ntap Create New Project\ntype ProjectName Move house\ntap Save\nitem ActiveProjects 0\ntap Pin\n"
                + "tap Add a new task to this project\ntype TaskName Pack books\ntype ReminderDatePicker " + Day(1) + "\npick CategoryPicker 0\ntap Save\nitem ProjectTasks 0\ntap Pin\ntiles\nreminders");

            string output = Phone.Output.ToString();
            // The key of a project's stored record is its id.
            int projectId = SterlingService.Current.CurrentDatabase.Query<Project, int>().Single().Key;
            int taskId = Tasks().Single().Id;
            Assert.Contains("[tile] /Views/ViewProject.xaml?ProjectId=" + projectId + "&ident=TelerikTasks_Project_" + projectId + " ", output);
            Assert.Contains("[tile] /Views/ViewTask.xaml?TaskId=" + taskId + "&ident=TelerikTasks_Task_" + taskId + " ", output);
            // Only a reminder date was typed, so the time is the default of fifteen minutes past
            // midnight.
            Assert.Contains("[Reminder] TelerikTasks_Task_" + taskId + " at " + DateTime.Today.AddDays(1).AddMinutes(15) + ": Pack books", output);

            // Completing the task unpins it, and the tile's images go with it.
            string images = "Shared/ShellContent/TelerikTasks_Task_" + taskId + "*";
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The pinned task's tile uses two image files that share its name prefix.
                Assert.Equal(2, store.GetFileNames(images).Length);
                Phone.Run("tap Complete");
                Assert.Empty(store.GetFileNames(images));
            }
        }
    }
}
