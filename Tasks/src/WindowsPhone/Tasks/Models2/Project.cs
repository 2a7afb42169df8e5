/*
 * Stores a project in the Sterling database and keeps its reminder and pinned live tile in step
 * with the stored data. Save writes the project, flushes the database, then refreshes the tile and
 * reminder. The batch SaveAsync defers the flush and the refresh for each project, flushes once,
 * and then refreshes them all. Delete removes the record, flushes, and then removes the tile and
 * reminder. Static helpers and task queries read the "Project_Name", "Project_Status" and
 * "Task_ProjectId_IsCompleted" indexes that TasksDatabaseV2 registers, and all tile work goes
 * through a LiveTileHelper that holds this project as its Publisher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;
using ApplicationSettings = Telerik.WindowsPhone.Tasks.Models3.ApplicationSettings;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Telerik.WindowsPhone.Tasks.Models2
{
    /// <summary>
    /// Gets its reminder scheduling from ReminderPublisher and implements ILiveTilePublisher, so it
    /// can be set as the Publisher of its own LiveTileHelper.
    /// </summary>
    public class Project : ReminderPublisher, Models3.ILiveTilePublisher
    {
        private int statusId;
        private string notes;
        /// <summary>
        /// Created once in the constructor with this project as Publisher; UpdateTile, GetTile,
        /// DeleteTile and CreateTile all delegate to it.
        /// </summary>
        private LiveTileHelper liveTileHelper;

        public Project()
            : base()
        {
            this.liveTileHelper = new LiveTileHelper
            {
                Publisher = this
            };
        }

        public override string ReminderIdentificator
        {
            get
            {
                // Fixed prefix plus Id, e.g. Id 7 gives "TelerikTasks_Project_7". The same string
                // is the tile identifier and the stem of the tile image file names, so changing it
                // means existing images are no longer found under the new names.
                return "TelerikTasks_Project_" + this.Id;
            }
        }

        public override string ReminderContent
        {
            get
            {
                // Requires DueDate to have a value, because Nullable.Value throws when it is
                // empty.
                return "You have a project due at " + this.DueDate.Value.ToShortDateString() + ", " + this.DueDate.Value.ToShortTimeString();
            }
        }

        public int StatusId
        {
            get { return this.statusId; }
            set
            {
                // Raises the change notification only when the value really changes, so assigning
                // the current value does nothing.
                if (value != this.statusId)
                {
                    this.statusId = value;
                    OnPropertyChanged(nameof(StatusId));
                }
            }
        }

        public string Notes
        {
            get { return this.notes; }
            set
            {
                if (value != this.notes)
                {
                    this.notes = value;
                    OnPropertyChanged(nameof(Notes));
                }
            }
        }

        public Uri TileUri
        {
            get
            {
                // The tile deep link carries both the Id and the tile identifier, e.g.
                // "/Views/ViewProject.xaml?ProjectId=7&ident=TelerikTasks_Project_7".
                // NavigationUri below leaves out the ident part.
                return new Uri("/Views/ViewProject.xaml?ProjectId=" + this.Id + "&ident=" + this.TileIdentificator, UriKind.Relative);
            }
        }

        public string TileIdentificator
        {
            get
            {
                return this.ReminderIdentificator;
            }
        }

        public override Uri NavigationUri
        {
            get
            {
                return new Uri("/Views/ViewProject.xaml?ProjectId=" + this.Id, UriKind.Relative);
            }
        }

        private string ActiveTileImageFileName
        {
            // E.g. "TelerikTasks_Project_7_active.jpg". The file lives under TILES_FOLDER, where
            // SaveSecondaryTileImage writes it.
            get { return this.TileIdentificator + "_active.jpg"; }
        }

        private string OverdueTileImageFileName
        {
            get { return this.TileIdentificator + "_overdue.jpg"; }
        }

        /// <summary>
        /// Builds the picker items from a "none" entry plus one entry per Project_Name index row,
        /// with the row key used as Id and the indexed name as Name. No project is loaded in full.
        /// </summary>
        public static void PopulateProjectsPicker(RadListPicker picker, int selectedProjectId)
        {
            List<DummyProjectViewModel> projects = new List<DummyProjectViewModel>();
            var defaultProject = new DummyProjectViewModel()
            {
                Name = Strings.NoneProjectName,
                Id = ApplicationHelpers.NONEPROJECT_ID
            };
            projects.Add(defaultProject);
            // Stays the "none" entry unless some project key equals selectedProjectId, for example
            // when that id no longer exists.
            DummyProjectViewModel selectedProject = defaultProject;

            foreach (var projectIndex in SterlingService.Current.CurrentDatabase.Query<Project, string, int>("Project_Name"))
            {
                DummyProjectViewModel projectModel = new DummyProjectViewModel()
                {
                    Name = projectIndex.Index,
                    Id = projectIndex.Key
                };
                projects.Add(projectModel);
                if (projectIndex.Key == selectedProjectId)
                {
                    selectedProject = projectModel;
                }
            }

            // Sorting covers the "none" entry too, so it appears wherever its name falls
            // alphabetically rather than always first.
            picker.ItemsSource = projects.OrderBy((projectModel) => projectModel.Name);
            picker.SelectedItem = selectedProject;
        }

        /// <summary>
        /// Filters the Project_Status index by status and orders by key (the Id) descending. It
        /// returns Lazy wrappers, so each project is loaded only when its Value is read.
        /// </summary>
        public static IEnumerable<Lazy<Project>> GetProjectsByStatus(int statusId)
        {
            var projectIndexes = SterlingService.Current.CurrentDatabase.Query<Project, int, int>("Project_Status").Where((k) => k.Index == statusId);
            projectIndexes = projectIndexes.OrderByDescending(k => k.Key);
            return projectIndexes.Select((k) => k.LazyValue);
        }

        public static Project GetById(int projectId)
        {
            return SterlingService.Current.CurrentDatabase.Load<Project>(projectId);
        }

        public override DateTime CalculateReminderBeginTime()
        {
            // The reminder begins now, whatever the due date is.
            return DateTime.Now;
        }

        /// <summary>
        /// Deletes the record and flushes first, then removes the tile and reminder through
        /// UpdateDependentResources(true).
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            SterlingService.Current.CurrentDatabase.Delete<Project>(this);
            SterlingService.Current.CurrentDatabase.Flush();
            UpdateDependentResources(true);
        }

        /// <summary>
        /// Goes through every task of this project, whether completed or not. With deleteTasks set,
        /// each task is deleted and collected. Otherwise each task is moved to the NONE project and
        /// saved on its own. The project itself is deleted last.
        /// </summary>
        public void Delete(bool deleteTasks)
        {
            var tasksInProject = SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted").Where((k) => k.Index.Item1 == this.Id).Select((k) => k.LazyValue.Value);
            var tasksToDeleteFromStorage = new List<Task>();
            foreach (var task in tasksInProject)
            {
                if (deleteTasks)
                {
                    tasksToDeleteFromStorage.Add(task);
                    task.Delete(true);
                }
                else
                {
                    //mark all tasks in project as NONE project
                    task.ProjectId = ApplicationHelpers.NONEPROJECT_ID;
                    task.Save();
                }
            }
            // Receives an empty list when deleteTasks is false.
            Task.DeleteAsync(tasksToDeleteFromStorage);
            Delete();
        }

        public void MarkAsCompleted(bool completeTasks)
        {
            // Only sets the property here; the Save at the end of this method persists it.
            this.StatusId = ApplicationHelpers.PROJECT_STATUS_COMPLETED_ID;
            if (completeTasks)
            {
                // Only this project's tasks that are not yet completed, with the highest Id first.
                var tasksInProject = SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted").Where((k) => k.Index.Item1 == this.Id).Where((k) => !k.Index.Item2).OrderByDescending((k) => k.Key).Select((k) => k.LazyValue.Value);
                var tasksForUpdate = new List<Task>();
                foreach (var task in tasksInProject)
                {
                    tasksForUpdate.Add(task);
                    task.SetCompleted(true, true);
                }
                // Completed tasks are gathered and saved together in one batch call rather than
                // one by one.
                Task.SaveAsync(tasksForUpdate);
            }

            var settings = ApplicationSettings.GetSettings();
            // Settings may be missing. The tile is unpinned only when settings exist and
            // UnpinTileOnCompletion is on.
            if (settings != null && settings.UnpinTileOnCompletion)
            {
                this.DeleteTile();
            }
            // Persists the new status and then refreshes the tile and reminder through
            // Save(false).
            this.Save();
        }

        /// <summary>
        /// E.g. a project "Home" with no due date, no notes and not completed starts with "Tasks
        /// for project: Home\nNo Due Date;\nCompleted:[No];". After that comes one block per active
        /// task, each opened by a line of asterisks.
        /// </summary>
        public string ComposeExportToEmail()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Tasks for project: " + this.Name + "\n");
            if (this.DueDate != null)
            {
                builder.Append(this.DueDate.Value.ToShortDateString() + ";");
            }
            else
            {
                builder.Append("No Due Date;");
            }
            if (!string.IsNullOrEmpty(this.Notes))
            {
                builder.Append("\nNotes:[" + this.Notes + "];");
            }
            builder.Append("\nCompleted:[" + (this.IsCompleted ? "Yes" : "No") + "];");


            var tasks = this.GetActiveTasks();
            foreach (var task in tasks)
            {
                builder.Append("\n******************\n");
                builder.Append(task.LazyValue.Value.ComposeExportToEmail() + "\n");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Each Save(true) only writes. A single Flush follows, and the tiles and reminders are
        /// refreshed only after the data is flushed.
        /// </summary>
        public static void SaveAsync(List<Project> projectList)
        {
            foreach (var project in projectList)
            {
                project.Save(true);
            }
            SterlingService.Current.CurrentDatabase.Flush();
            foreach (var project in projectList)
            {
                project.UpdateDependentResources(false);
            }
        }

        public override void Save()
        {
            this.Save(false);
        }

        /// <summary>
        /// isAsync true only skips the flush and the tile/reminder refresh and leaves them to the
        /// caller, as SaveAsync does. The work itself still runs synchronously.
        /// </summary>
        public void Save(bool isAsync)
        {
            base.Save();
            SterlingService.Current.CurrentDatabase.Save<Project>(this);
            if (!isAsync)
            {
                SterlingService.Current.CurrentDatabase.Flush();
                this.UpdateDependentResources(false);
            }
        }

        public IEnumerable<Wintellect.Sterling.Indexes.TableIndex<Task, Tuple<int, bool>, int>> GetAllTasks()
        {
            // Returns index rows for every task of this project in ascending Id order. Task values
            // load only through LazyValue.
            return SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted").Where((k) => k.Index.Item1 == this.Id).OrderBy((k) => k.Key);
        }

        public IEnumerable<Wintellect.Sterling.Indexes.TableIndex<Task, Tuple<int, bool>, int>> GetActiveTasks()
        {
            // Same as GetAllTasks, but keeps only rows whose IsCompleted part is false.
            return SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted").Where((k) => k.Index.Item1 == this.Id).Where((k) => !k.Index.Item2).OrderBy((k) => k.Key);
        }

        public StandardTileData CreateTileData()
        {
            this.UpdateTileImages();
            // With no due date the active image is used. Otherwise the due date is compared with
            // today's midnight. E.g. at 15:00, a due date of today 09:00 still counts as active,
            // while yesterday 23:00 gives the overdue image.
            string imageFileName = this.DueDate != null
                ? (this.DueDate.Value >= DateTime.Now.Date ? this.ActiveTileImageFileName : this.OverdueTileImageFileName)
                : this.ActiveTileImageFileName;
            // Absolute isostore URI to the JPEG that the SaveSecondary methods write under
            // TILES_FOLDER.
            var backgroundImage = new Uri("isostore:/" + ApplicationHelpers.TILES_FOLDER + "/" + imageFileName, UriKind.Absolute);
            return new StandardTileData()
            {
                BackgroundImage = backgroundImage,
            };
        }

        private void UpdateTileImages()
        {
        }

        internal void SaveSecondaryTileImage(WriteableBitmap bitmap)
        {
            var filename = ApplicationHelpers.TILES_FOLDER + "/" + ActiveTileImageFileName;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var fileStream = store.OpenFile(filename, FileMode.Create))
                {
                    // Full-size JPEG at quality 100. FileMode.Create overwrites any earlier image
                    // with the same name.
                    bitmap.SaveJpeg(fileStream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
                }
            }
        }

        internal void SaveSecondaryOverdueTileImage(WriteableBitmap bitmap)
        {
            var filename = ApplicationHelpers.TILES_FOLDER + "/" + OverdueTileImageFileName;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var fileStream = store.OpenFile(filename, FileMode.Create))
                {
                    // Same as SaveSecondaryTileImage, but writes the overdue image file.
                    bitmap.SaveJpeg(fileStream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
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


        public void DeleteTile()
        {
            this.liveTileHelper.DeleteTile();
        }

        public void DeleteTileData()
        {
            // While a tile is still pinned its images are kept. They are removed only once no tile
            // exists.
            if (this.GetTile() != null)
            {
                return;
            }
            string imageFile = Path.Combine(ApplicationHelpers.TILES_FOLDER, this.ActiveTileImageFileName);
            string overdueImageFile = Path.Combine(ApplicationHelpers.TILES_FOLDER, this.OverdueTileImageFileName);
            this.DeleteAsset(imageFile);
            this.DeleteAsset(overdueImageFile);
        }

        public void CreateTile()
        {
            this.liveTileHelper.CreateTile();
        }

        private void UpdateDependentResources(bool isDeleting)
        {
            // On save, the tile is refreshed only if one is pinned, and the reminder is always
            // updated. On delete, both are removed.
            if (!isDeleting)
            {
                //check if tile is pinned
                if (this.GetTile() != null)
                {
                    this.UpdateTile();
                }
                //check if reminder is set
                this.UpdateReminder();
            }
            else
            {
                this.DeleteTile();
                this.DeleteReminder();
            }
        }

        /// <summary>
        /// Refreshes the tile only when one is pinned. The isDeleting argument does not change what
        /// happens.
        /// </summary>
        internal void OnTaskUpdate(bool isDeleting)
        {
            var tile = this.GetTile();
            if (tile != null)
            {
                this.UpdateTile();
            }
        }
    }
}
