/*
 * Works directly on the models stored in the database that SterlingService opens, after
 * Phone.Start has launched the app. The tests check the queries the pages and App rely on:
 * category, project and overdue lists, LocalTaskProvider change sets, the purge of completed
 * tasks, and the tile cache file. The helpers save tasks in the first category and change the
 * retention time. Phone.Restart follows each change, because the purge and the cache file are
 * checked only after the app starts again. AllTasks reads the store itself, so the tests see what
 * is stored rather than what a page lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;
using LiveTilesUpdateAgent;
using Microsoft.Phone.Scheduler;
using Telerik.WindowsPhone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using Xunit;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Tasks.Tests
{
    /// <summary>
    /// At the level of the models: tasks stored in the database that
    /// SterlingService opens, as the pages and App use them.
    /// </summary>
    public class ModelTests
    {
        private static List<Task> AllTasks()
        {
            // Queries the int-keyed Task table and forces each lazy value, so every stored task is
            // returned whether completed or not.
            return SterlingService.Current.CurrentDatabase.Query<Task, int>().Select(k => k.LazyValue.Value).ToList();
        }

        private static Task SaveTask(string name, DateTime? dueDate, int recurrenceType = (int)TaskOcurrence.No)
        {
            // Uses the first category from GetAll, and stores the recurrence as its int value.
            Task task = new Task { Name = name, CategoryId = TaskCategory.GetAll().First().Id, DueDate = dueDate, RecurrenceType = recurrenceType };
            task.Save();
            return task;
        }

        /// <summary>
        /// The purge is checked after the restart here, so a new retention time takes effect only
        /// through this restart.
        /// </summary>
        private static void SetRetention(TimeSpan timeToKeepCompletedTasks)
        {
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            settings.TimeToKeepCompletedTasks = timeToKeepCompletedTasks;
            settings.Save();
            Phone.Restart();
        }

        /// <summary>
        /// The task is saved once as new, then again with the flag and date set directly. This
        /// allows any completion date, even one decades back or on a task that is not completed.
        /// </summary>
        private static void SaveCompleted(string name, DateTime completionDate, bool isCompleted)
        {
            Task task = SaveTask(name, null);
            task.IsCompleted = isCompleted;
            task.CompletionDate = completionDate;
            task.Save();
        }

        [Fact]
        public void SavedTaskIsFoundThroughEachIndexTheAppQueries()
        {
            Phone.Start();
            // Starting a second early makes the first save of the task count as a change after
            // start.
            DateTime start = DateTime.Now.AddSeconds(-1);
            DateTime tomorrow = DateTime.Now.Date.AddDays(1);
            TaskCategory category = TaskCategory.GetAll().Last();
            Project project = new Project { Name = "Garden", StatusId = ApplicationHelpers.PROJECT_STATUS_ACTIVE_ID };
            project.Save();
            // The task is due today at 09:00 and belongs to the last category and to an active
            // project.
            Task task = new Task { Name = "Dig the beds", CategoryId = category.Id, ProjectId = project.Id, DueDate = DateTime.Now.Date.AddHours(9) };
            task.Save();
            Phone.Restart();

            // The home page lists it for today and counts it in its category.
            Assert.Contains("Dig the beds", Phone.Run(string.Empty));
            Assert.Contains(category.Name + " | 1", Phone.Run("pick HomePivot 1"));
            Assert.Equal(task.Id, project.GetActiveTasks().Single().Key);
            // The task is overdue against tomorrow's midnight but not against today's, even if
            // 09:00 has already passed.
            Assert.Equal(task.Id, Task.GetOverDueTasks(tomorrow).Single().Key);
            Assert.Empty(Task.GetOverDueTasks(tomorrow.AddDays(-1)));
            Assert.Equal(task.Id, new LocalTaskProvider().GetLocalChanges(start).NewTasks.Single().Id);

            // Completed, as ViewCategory completes the checked tasks, it leaves the open lists.
            DateTime saved = DateTime.Now;
            task = Task.GetById(task.Id);
            task.SetCompleted(true, true);
            Task.SaveAsync(new List<Task> { task });
            Assert.Empty(category.GetActiveTasks());
            // GetAllTasks still returns the completed task, unlike GetActiveTasks.
            Assert.Equal(task.Id, category.GetAllTasks().Single().Key);
            Assert.Empty(project.GetActiveTasks());
            Assert.Empty(Task.GetOverDueTasks(tomorrow));
            Assert.Equal(task.Id, new LocalTaskProvider().GetLocalChanges(saved).ModifiedTasks.Single().Id);
        }

        [Fact]
        public void DeletedTaskIsRecordedAndLeavesItsCategorysCount()
        {
            Phone.Start();
            DateTime start = DateTime.Now.AddSeconds(-1);
            Task task = SaveTask("Return the books", null);
            // A reminder date in the future schedules an action under ReminderIdentificator, which
            // the deletion must remove.
            task.ReminderDate = DateTime.Now.AddDays(1);
            task.Save();
            Assert.NotNull(ScheduledActionService.Find(task.ReminderIdentificator));

            // As ViewCategory deletes the checked tasks.
            task.Delete(true);
            Task.DeleteAsync(new List<Task> { task });
            Phone.Restart();

            Assert.Null(Task.GetById(task.Id));
            Assert.Null(ScheduledActionService.Find(task.ReminderIdentificator));
            // The deletion is recorded with the task's local id, for the provider's next change
            // set.
            Assert.Equal(task.Id, new LocalTaskProvider().GetLocalChanges(start).DeletedTasks.Single().LocalId);
            Assert.Empty(TaskCategory.GetById(task.CategoryId).GetActiveTasks());
        }

        [Fact]
        public void HealingRemovesOnlyCompletedTasksPastTheRetentionTime()
        {
            Phone.Start();

            // 30 days is the default retention time. A sync that reopens a task leaves it the date
            // it was completed on.
            SaveCompleted("Done 31 days ago", DateTime.Now.AddDays(-31), true);
            SaveCompleted("Done a minute short of 30 days ago", DateTime.Now.AddDays(-30).AddMinutes(1), true);
            SaveCompleted("Reopened", DateTime.Now.AddDays(-40), false);
            Phone.Restart();
            // The names are sorted, so the comparison does not depend on query order.
            Assert.Equal(new string[] { "Done a minute short of 30 days ago", "Reopened" }, AllTasks().Select(t => t.Name).OrderBy(n => n));

            // "Delete immediately" purges what was completed before today; manual deletion keeps all.
            SaveCompleted("Done today", DateTime.Now, true);
            // With zero retention, the task done almost 30 days ago is purged, while the task done
            // today and Reopened stay.
            SetRetention(TimeSpan.Zero);
            Assert.Equal(new string[] { "Done today", "Reopened" }, AllTasks().Select(t => t.Name).OrderBy(n => n));
            SaveCompleted("Done a year ago", DateTime.Now.AddDays(-365), true);
            // TimeSpan.MaxValue keeps even the year-old task, leaving three: Done today, Reopened,
            // and Done a year ago.
            SetRetention(TimeSpan.MaxValue);
            Assert.Equal(3, AllTasks().Count);
        }

        [Fact]
        public void TileCacheCountsEachDayAsOfThatDate()
        {
            Phone.Start();
            DateTime today = DateTime.Now.Date;
            // The cache is written during the restart and read back as List<TileInfo>, one entry
            // per day from today.
            SaveTask("Daily", today.AddHours(10), (int)TaskOcurrence.EveryDay);
            SaveTask("In three days", today.AddDays(3).AddHours(9));
            SaveTask("Late", today.AddDays(-1));
            SaveTask("Done", today.AddDays(5)).SetCompleted(true, false);
            Phone.Restart();

            List<TileInfo> cache;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream stream = store.OpenFile(BackgroundAgentsInfo.TileCacheInfoFileName, FileMode.Open))
            {
                cache = (List<TileInfo>)new XmlSerializer(typeof(List<TileInfo>)).Deserialize(stream);
            }

            Assert.Equal(ApplicationHelpers.TILE_AGENT_MAX_DAYS, cache.Count);
            for (int i = 0; i < cache.Count; i++)
            {
                // The daily task counts once a day, and from tomorrow its first occurrence is late.
                Assert.Equal(today.AddDays(i), cache[i].Date);
                // Day 3 counts Daily plus In three days, giving 2; every other day counts only
                // Daily. Done is completed, so it never counts.
                Assert.Equal(i == 3 ? 2 : 1, cache[i].TodayTasksCount);
                // Day 0 counts only Late. Days 1 to 3 add Daily's first occurrence, giving 2. From
                // day 4, In three days is late too, giving 3.
                Assert.Equal(i == 0 ? 1 : i <= 3 ? 2 : 3, cache[i].OverdueTasksCount);
            }
        }
    }
}
