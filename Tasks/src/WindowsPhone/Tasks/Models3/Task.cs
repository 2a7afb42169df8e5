using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using SynchronizationModels;
using Telerik.WindowsPhone.Tasks.Views;
using Wintellect.Sterling.Indexes;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    /// <summary>
    /// A task stored in Sterling that also publishes a reminder and can have a pinned start-screen
    /// tile. A repeating task (RecurrenceType not 0) is the "master" of its occurrences: only the
    /// master is stored, and completing it saves the next occurrence as a new open task.
    /// </summary>
    public class Task : ReminderPublisher, ILiveTilePublisher
    {
        private LiveTileHelper liveTileHelper;

        public Task()
        {
            this.ProjectId = ApplicationHelpers.NONEPROJECT_ID;
            this.liveTileHelper = new LiveTileHelper() { Publisher = this };
        }

        public string Notes { get; set; }

        public TaskPriority Priority { get; set; }

        public int CategoryId { get; set; }

        public int ProjectId { get; set; }

        /// <summary>
        /// A position in the member order of TaskOcurrence; 0 means the task does not repeat.
        /// </summary>
        public int RecurrenceType { get; set; }

        /// <summary>
        /// The id that ViewTask opens. An occurrence made by GetOcurrenceTasksForDateRange carries
        /// the id of its master, so it opens the master.
        /// </summary>
        public int NavigationId
        {
            get { return this.Id; }
        }

        public override string ReminderIdentificator
        {
            get
            {
                // Also the tile identificator and the name of both tile images.
                return "TelerikTasks_Task_" + this.Id;
            }
        }

        public override string ReminderContent
        {
            get
            {
                // A reminder with empty content is shown empty, so a task without a due date
                // shows its name.
                return this.DueDate.HasValue ? "You have a task due at " + this.DueDate.Value.ToShortDateString() + ", " + this.DueDate.Value.ToShortTimeString() : this.Name;
            }
        }

        public override Uri NavigationUri
        {
            get
            {
                return new Uri("/Views/ViewTask.xaml?TaskId=" + this.Id, UriKind.Relative);
            }
        }

        public Uri TileUri
        {
            get
            {
                // The background agent reads DueDate= in this culture-free form to show the
                // overdue image, e.g. "/Views/ViewTask.xaml?TaskId=5&DueDate=2012-03-05&ident=TelerikTasks_Task_5".
                string dueDate = this.DueDate.HasValue ? "&DueDate=" + this.DueDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
                return new Uri("/Views/ViewTask.xaml?TaskId=" + this.Id + dueDate + "&ident=" + this.TileIdentificator, UriKind.Relative);
            }
        }

        public string TileIdentificator
        {
            get { return this.ReminderIdentificator; }
        }

        private string ActiveTileImageFileName
        {
            get { return this.TileIdentificator + ".jpg"; }
        }

        private string OverdueTileImageFileName
        {
            get { return this.TileIdentificator + "_overdue.jpg"; }
        }

        public static Task GetById(int taskId)
        {
            return SterlingService.Current.CurrentDatabase.Load<Task>(taskId);
        }

        /// <summary>
        /// Leaves out the repeating tasks, whose occurrences GetOcurrenceTasksForDateRange gives.
        /// </summary>
        public static IEnumerable<TableIndex<Task, TIndex, int>> FilterMasterOcurrenceTasks<TIndex>(IEnumerable<TableIndex<Task, TIndex, int>> query)
        {
            List<int> masterIds = (from k in SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_RecurrenceType_IsCompleted")
                                   where k.Index.Item1 != (int)TaskOcurrence.No
                                   select k.Key).ToList();
            return query.Where(k => !masterIds.Contains(k.Key));
        }

        /// <summary>
        /// Makes the occurrences of the repeating tasks that fall from fromDate up to toDate, at most
        /// maxOccurrences of each task. They are not stored. includeMasterOccurrence counts the
        /// master's own due date as its first occurrence; includeCompleted also reads completed
        /// masters.
        /// </summary>
        public static IEnumerable<Task> GetOcurrenceTasksForDateRange(DateTime fromDate, DateTime toDate, int maxOccurrences, bool includeMasterOccurrence, bool includeCompleted)
        {
            List<Task> occurrences = new List<Task>();
            IEnumerable<Task> masters = from k in SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_RecurrenceType_IsCompleted")
                                        where k.Index.Item1 != (int)TaskOcurrence.No && (includeCompleted || !k.Index.Item2)
                                        select k.LazyValue.Value;
            foreach (Task master in masters)
            {
                if (!master.DueDate.HasValue)
                {
                    continue;
                }

                DateTime dueDate = includeMasterOccurrence ? master.DueDate.Value : master.GetNextOccurrence(master.DueDate.Value);
                int count = 0;
                while (dueDate < toDate && count < maxOccurrences)
                {
                    if (dueDate >= fromDate)
                    {
                        Task occurrence = master.CreateOccurrence(dueDate);
                        occurrence.Id = master.Id;
                        occurrences.Add(occurrence);
                        count++;
                    }

                    dueDate = master.GetNextOccurrence(dueDate);
                }
            }

            return occurrences;
        }

        /// <summary>
        /// The open tasks due before the given date, that is, overdue on that day.
        /// </summary>
        public static IEnumerable<TableIndex<Task, Tuple<DateTime, bool>, int>> GetOverDueTasks(DateTime date)
        {
            return SterlingService.Current.CurrentDatabase.Query<Task, DateTime, bool, int>("Task_DueDate_IsCompleted").Where(k => k.Index.Item1 < date && !k.Index.Item2);
        }

        /// <summary>
        /// Saves every task without flushing, flushes once for the whole batch, and only then
        /// refreshes tiles, reminders and the main tile's counts.
        /// </summary>
        public static void SaveAsync(List<Task> taskList)
        {
            foreach (Task t in taskList)
            {
                t.Save(true);
            }

            SterlingService.Current.CurrentDatabase.Flush();
            foreach (Task t in taskList)
            {
                t.UpdateDependentResources(false);
            }

            ApplicationHelpers.UpdateMasterTile();
        }

        /// <summary>
        /// Flushes once for a batch of deleted tasks, then removes their tiles and reminders.
        /// </summary>
        public static void DeleteAsync(List<Task> taskList)
        {
            SterlingService.Current.CurrentDatabase.Flush();
            foreach (Task t in taskList)
            {
                t.UpdateDependentResources(true);
            }

            ApplicationHelpers.UpdateMasterTile();
        }

        public override void Save()
        {
            this.Save(false);
        }

        /// <summary>
        /// isAsync true skips the flush and the tile and reminder update, so the caller must do
        /// both, as SaveAsync does. A saved change shows at once in the main tile's counts.
        /// </summary>
        public void Save(bool isAsync)
        {
            base.Save();
            SterlingService.Current.CurrentDatabase.Save(this);
            if (!isAsync)
            {
                SterlingService.Current.CurrentDatabase.Flush();
                this.UpdateDependentResources(false);
                ApplicationHelpers.UpdateMasterTile();
            }
        }

        /// <summary>
        /// Removes the task and records the deletion for the next sync. saveImmediately false
        /// leaves the removal of its tile and reminder to DeleteAsync.
        /// </summary>
        public void Delete(bool saveImmediately)
        {
            SterlingService.Current.CurrentDatabase.Delete(this);

            // Saving the record flushes the store, the task's removal with it. Both come before
            // base.Delete, which may start the sync that reads them.
            new DeletedTask() { LocalId = this.Id }.Save();
            base.Delete();
            if (saveImmediately)
            {
                this.UpdateDependentResources(true);
                ApplicationHelpers.UpdateMasterTile();
            }
        }

        public override void MarkAsDeleted()
        {
            base.MarkAsDeleted();
            this.DeleteTileImages();
            // The picture that a task made from a shared photo keeps.
            this.DeleteAsset(ApplicationHelpers.ASSETS_FOLDER + "/" + this.TileIdentificator + ".jpg");
        }

        /// <summary>
        /// Completing a repeating task saves its next occurrence as a new open task: a daily task
        /// due today gets one due tomorrow, its reminder moved by the same time. isAsync true
        /// leaves the save of this task to the caller, as SaveAsync does for a batch.
        /// </summary>
        public void SetCompleted(bool isCompleted, bool isAsync)
        {
            // Only a task that was open gets a next occurrence, so completing it twice makes one.
            bool isCompleting = isCompleted && !this.IsCompleted;
            this.IsCompleted = isCompleted;
            if (!isCompleted)
            {
                this.CompletionDate = null;
            }

            if (isCompleting)
            {
                this.CompletionDate = DateTime.Now;
                bool isPinned = this.GetTile() != null;
                ApplicationSettings settings = ApplicationSettings.GetSettings();
                if (settings.UnpinTileOnCompletion)
                {
                    this.DeleteTile();
                }

                if (this.RecurrenceType != (int)TaskOcurrence.No && this.DueDate.HasValue)
                {
                    Task nextTask = this.CreateOccurrence(this.GetNextOccurrence(this.DueDate.Value));
                    nextTask.Save();
                    if (isPinned && settings.RePinNextTaskOccurrenceOnCompletion)
                    {
                        nextTask.CreateTile();
                    }
                }
            }

            if (!isAsync)
            {
                this.Save();
            }
        }

        public string ComposeExportToEmail()
        {
            string body = this.Name + "\n";
            body += this.DueDate.HasValue ? this.DueDate.Value.ToShortDateString() + ";" : "No Due Date;";
            if (!string.IsNullOrEmpty(this.Notes))
            {
                body += "\nNotes:[" + this.Notes + "];";
            }

            body += "\nCompleted:[" + (this.IsCompleted ? "Yes" : "No") + "];";
            return body;
        }

        /// <summary>
        /// A new, unsaved task like this one, due at dueDate; the reminder keeps its distance from
        /// the due date. Only for a task with a due date.
        /// </summary>
        private Task CreateOccurrence(DateTime dueDate)
        {
            return new Task()
            {
                Name = this.Name,
                Notes = this.Notes,
                Priority = this.Priority,
                CategoryId = this.CategoryId,
                ProjectId = this.ProjectId,
                RecurrenceType = this.RecurrenceType,
                DueDate = dueDate,
                ReminderDate = this.ReminderDate + (dueDate - this.DueDate.Value)
            };
        }

        private DateTime GetNextOccurrence(DateTime date)
        {
            switch ((TaskOcurrence)this.RecurrenceType)
            {
                case TaskOcurrence.EveryDay:
                    return date.AddDays(1);
                case TaskOcurrence.EveryWeekDay:
                    // Friday is followed by Monday.
                    date = date.AddDays(1);
                    while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                    {
                        date = date.AddDays(1);
                    }

                    return date;
                case TaskOcurrence.EveryWeek:
                    return date.AddDays(7);
                case TaskOcurrence.EveryMonth:
                    return date.AddMonths(1);
                default:
                    return date.AddYears(1);
            }
        }

        public StandardTileData CreateTileData()
        {
            this.SaveTileImage(false, this.ActiveTileImageFileName);
            this.SaveTileImage(true, this.OverdueTileImageFileName);

            // Compared with midnight today, as the background agent does, so a task due earlier
            // today still shows the active image. No due date also counts as active.
            string imageFileName = this.DueDate.HasValue && this.DueDate.Value < DateTime.Now.Date ? this.OverdueTileImageFileName : this.ActiveTileImageFileName;
            return new StandardTileData()
            {
                BackgroundImage = new Uri("isostore:/" + ApplicationHelpers.TILES_FOLDER + "/" + imageFileName, UriKind.Absolute)
            };
        }

        /// <summary>
        /// Measure and Arrange at the 173x173 tile size lay out the control before WriteableBitmap
        /// renders it outside the visual tree.
        /// </summary>
        private void SaveTileImage(bool isOverdue, string fileName)
        {
            SecondaryTaskTile tile = new SecondaryTaskTile() { Task = this, GenerateOverdue = isOverdue };
            tile.Create();
            tile.Measure(new Size(173, 173));
            tile.Arrange(new Rect(0, 0, 173, 173));

            WriteableBitmap bitmap = new WriteableBitmap(tile, null);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (Stream stream = store.OpenFile(ApplicationHelpers.TILES_FOLDER + "/" + fileName, FileMode.Create))
                {
                    bitmap.SaveJpeg(stream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
                }
            }
        }

        public bool UpdateTile()
        {
            return this.liveTileHelper.UpdateTile();
        }

        public ShellTile GetTile()
        {
            return this.liveTileHelper.GetTile();
        }

        public void CreateTile()
        {
            this.liveTileHelper.CreateTile();
        }

        public void DeleteTile()
        {
            this.liveTileHelper.DeleteTile();
        }

        public void DeleteTileData()
        {
            // The images stay while a tile is still pinned, because its background points at them.
            if (this.GetTile() != null)
            {
                return;
            }

            this.DeleteTileImages();
        }

        private void DeleteTileImages()
        {
            this.DeleteAsset(ApplicationHelpers.TILES_FOLDER + "/" + this.ActiveTileImageFileName);
            this.DeleteAsset(ApplicationHelpers.TILES_FOLDER + "/" + this.OverdueTileImageFileName);
        }

        /// <summary>
        /// The tiles of the task's category and project show its counts, so they are refreshed
        /// too, when pinned.
        /// </summary>
        private void UpdateDependentResources(bool isDeleting)
        {
            if (!isDeleting)
            {
                if (this.GetTile() != null)
                {
                    this.UpdateTile();
                }

                this.UpdateReminder();
            }
            else
            {
                this.DeleteTile();
                this.DeleteReminder();
            }

            TaskCategory category = TaskCategory.GetById(this.CategoryId);
            if (category != null)
            {
                category.OnTaskUpdate(isDeleting);
            }

            Project project = Project.GetById(this.ProjectId);
            if (project != null)
            {
                project.OnTaskUpdate(isDeleting);
            }
        }
    }
}
