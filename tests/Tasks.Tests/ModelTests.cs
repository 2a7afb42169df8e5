using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using LiveTilesUpdateAgent;
using Microsoft.Phone.Scheduler;
using Telerik.WindowsPhone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using Wintellect.Sterling.Database;
using Xunit;
using Strings = Telerik.WindowsPhone.Tasks.Strings;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Tasks.Tests
{
    /// <summary>
    /// Jobs 1, 5 and 10 at the level of the models: tasks stored in the database that
    /// SterlingService opens, as the pages and App use them.
    /// </summary>
    public class ModelTests
    {
        private static List<Task> AllTasks()
        {
            return SterlingService.Current.CurrentDatabase.Query<Task, int>().Select(k => k.LazyValue.Value).ToList();
        }

        private static Task SaveTask(string name, DateTime? dueDate, int recurrenceType = 0)
        {
            Task task = new Task { Name = name, CategoryId = TaskCategory.GetAll().First().Id, DueDate = dueDate, RecurrenceType = recurrenceType };
            task.Save();
            return task;
        }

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
            DateTime start = DateTime.Now.AddSeconds(-1);
            DateTime tomorrow = DateTime.Now.Date.AddDays(1);
            TaskCategory category = TaskCategory.GetAll().Last();
            Project project = new Project { Name = "Garden", StatusId = ApplicationHelpers.PROJECT_STATUS_ACTIVE_ID };
            project.Save();
            Task task = new Task { Name = "Dig the beds", CategoryId = category.Id, ProjectId = project.Id, DueDate = DateTime.Now.Date.AddHours(9) };
            task.Save();
            Phone.Restart();

            // The home page lists it for today and counts it in its category.
            Assert.Contains("Dig the beds", Phone.Run(string.Empty));
            Assert.Contains(category.Name + " | 1", Phone.Run("pick HomePivot 1"));
            Assert.Equal(task.Id, project.GetActiveTasks().Single().Key);
            Assert.Equal(task.Id, Task.GetOverDueTasks(tomorrow).Single().Key);
            Assert.Empty(Task.GetOverDueTasks(tomorrow.AddDays(-1)));
            Assert.Equal(task.Id, new LocalTaskProvider().GetLocalChanges(start).NewTasks.Single().Id);

            // Completed, as ViewCategory completes the checked tasks, it leaves the open lists.
            DateTime saved = DateTime.Now;
            task = Task.GetById(task.Id);
            task.SetCompleted(true, true);
            Task.SaveAsync(new List<Task> { task });
            Assert.Empty(category.GetActiveTasks());
            Assert.Equal(task.Id, category.GetAllTasks().Single().Key);
            Assert.Empty(project.GetActiveTasks());
            Assert.Empty(Task.GetOverDueTasks(tomorrow));
            Assert.Equal(task.Id, new LocalTaskProvider().GetLocalChanges(saved).ModifiedTasks.Single().Id);
        }

        [Fact]
        public void CompletingADailyTaskLeavesItDoneAndOpensTomorrows()
        {
            Phone.Start();
            DateTime due = DateTime.Now.Date.AddHours(18);
            Task task = SaveTask("Water the plants", due, (int)TaskOcurrence.EveryDay);
            task.ReminderDate = due.AddMinutes(-15);
            task.SetCompleted(true, true);
            Task.SaveAsync(new List<Task> { task });

            Task done = AllTasks().Single(t => t.IsCompleted);
            Task next = AllTasks().Single(t => !t.IsCompleted);
            Assert.Equal(task.Id, done.Id);
            Assert.Equal(due, done.DueDate);
            Assert.NotNull(done.CompletionDate);
            Assert.Equal("Water the plants", next.Name);
            Assert.Equal(due.AddDays(1), next.DueDate);
            Assert.Equal(due.AddDays(1).AddMinutes(-15), next.ReminderDate);
            Assert.NotNull(ScheduledActionService.Find(next.ReminderIdentificator));

            // Completing the done task again opens no second occurrence.
            done.SetCompleted(true, false);
            Assert.Equal(2, AllTasks().Count);
        }

        [Fact]
        public void DeletedTaskIsRecordedAndLeavesItsCategorysCount()
        {
            Phone.Start();
            DateTime start = DateTime.Now.AddSeconds(-1);
            Task task = SaveTask("Return the books", null);
            task.ReminderDate = DateTime.Now.AddDays(1);
            task.Save();
            Assert.NotNull(ScheduledActionService.Find(task.ReminderIdentificator));

            // As ViewCategory deletes the checked tasks.
            task.Delete(true);
            Task.DeleteAsync(new List<Task> { task });
            Phone.Restart();

            Assert.Null(Task.GetById(task.Id));
            Assert.Null(ScheduledActionService.Find(task.ReminderIdentificator));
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
            Assert.Equal(new string[] { "Done a minute short of 30 days ago", "Reopened" }, AllTasks().Select(t => t.Name).OrderBy(n => n));
        }

        [Fact]
        public void TileCacheCountsEachDayAsOfThatDate()
        {
            Phone.Start();
            DateTime today = DateTime.Now.Date;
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
                Assert.Equal(i == 3 ? 2 : 1, cache[i].TodayTasksCount);
                Assert.Equal(i == 0 ? 1 : i <= 3 ? 2 : 3, cache[i].OverdueTasksCount);
            }
        }

        [Fact]
        public void DatabaseUpdateMovesOldRecordsOnceWithNewIds()
        {
            Phone.Start();
            ISterlingDatabaseInstance v1 = SterlingService.Current.DatabaseV1;
            v1.Save(new Telerik.Tasks.TaskCategory { Id = 1, Name = Strings.CallCategoryName });
            v1.Save(new Telerik.Tasks.TaskCategory { Id = 2, Name = "Garden" });
            v1.Save(new Telerik.Tasks.Project { Id = 1, Name = "Shed" });
            v1.Save(new Telerik.Tasks.Models.ApplicationSettings { DefaultCategoryId = 2 });
            v1.Save(new Task { Id = 1, Name = "Call Bob", CategoryId = 1 });
            v1.Save(new Task { Id = 2, Name = "Dig", CategoryId = 2, ProjectId = 1 });
            v1.Flush();
            ISterlingDatabaseInstance v2 = SterlingService.Current.DatabaseV2;
            v2.Save(new TaskCategory { Id = 1, Name = "Books" });
            v2.Save(new Telerik.WindowsPhone.Tasks.Models2.Project { Id = 1, Name = "Reading" });
            v2.Save(new Task { Id = 1, Name = "Read Dune", CategoryId = 1, ProjectId = 1 });
            v2.Flush();

            // MainPage finds the old data and moves it; the next start finds none.
            Phone.Restart();
            Phone.Restart();
            Assert.False(DataBaseUpdateHelper.IsDataBaseUpdateNeeded());
            List<Task> tasks = AllTasks();
            Assert.Equal(3, tasks.Count);
            Assert.Equal(10, TaskCategory.GetAll().Count());
            Assert.Equal(TaskCategory.GetByName("Garden").Id, ApplicationSettings.GetSettings().DefaultCategoryId);
            string[] moved = tasks.OrderBy(t => t.Name).Select(t => t.Name + ", " + TaskCategory.GetById(t.CategoryId).Name + ", " + (t.ProjectId == ApplicationHelpers.NONEPROJECT_ID ? "-" : Project.GetById(t.ProjectId).Name)).ToArray();
            Assert.Equal(new string[] { "Call Bob, " + Strings.CallCategoryName + ", -", "Dig, Garden, Shed", "Read Dune, Books, Reading" }, moved);
        }

        [Fact]
        public void AccountPasswordIsNeverStoredInPlainText()
        {
            Phone.Start();
            OutlookCloudTaskProvider provider = new OutlookCloudTaskProvider();
            provider.ConnectionInfo.Email = "ann@example.com";
            provider.ConnectionInfo.Username = "ann.fisher";
            provider.ConnectionInfo.Domain = "example.com";

            // Protected as EditOutlookProvider stores it, and decrypted in place as a sync leaves it.
            provider.ConnectionInfo.EncryptedPassword = ProtectedData.Protect(Encoding.UTF8.GetBytes("Tulip-7731"), null);
            OutlookCloudTaskProvider.DecryptConnectionInfo(provider.ConnectionInfo);
            provider.Save();
            Phone.Restart();

            string stored;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                stored = ReadFiles(store, string.Empty);
            }

            Assert.Contains("ann.fisher", stored);
            Assert.DoesNotContain("Tulip-7731", stored);
            Assert.DoesNotContain(Convert.ToBase64String(Encoding.UTF8.GetBytes("Tulip-7731")), stored);
            Assert.Equal("Tulip-7731", OutlookCloudTaskProvider.DecryptPassword(OutlookCloudTaskProvider.GetById(provider.Id).ConnectionInfo.EncryptedPassword));
        }

        private static string ReadFiles(IsolatedStorageFile store, string folder)
        {
            StringBuilder text = new StringBuilder();
            foreach (string file in store.GetFileNames(folder + "*"))
            {
                using (StreamReader reader = new StreamReader(store.OpenFile(folder + file, FileMode.Open, FileAccess.Read)))
                {
                    text.Append(reader.ReadToEnd());
                }
            }

            foreach (string directory in store.GetDirectoryNames(folder + "*"))
            {
                text.Append(ReadFiles(store, folder + directory + "/"));
            }

            return text.ToString();
        }
    }
}
