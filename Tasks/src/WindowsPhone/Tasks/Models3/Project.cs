/*
 * Represents a project that is stored in the Sterling database and that can publish a reminder and
 * a pinned live tile. Saving writes the object. Unless the save is part of a batch, it then
 * flushes the database and refreshes the tile and the reminder. Deleting runs in the same order
 * but removes the tile and the reminder instead. Static helpers read the Sterling indexes
 * "Project_Name" and "Project_Status" and the task index keyed by project id and completion flag.
 * Tile images are drawn from two ProjectTile controls into JPEG files in isolated storage, and the
 * project's own LiveTileHelper handles creating, finding, updating and removing the tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Wintellect.Sterling.Indexes;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using Telerik.WindowsPhone.Tasks.Views;
using Telerik.Windows.Controls;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    public class Project : ReminderPublisher, ILiveTilePublisher
    {
        private int statusId;
        private string notes;
        LiveTileHelper liveTileHelper;

        public Project()
        {
            // The helper is given this instance as Publisher when the project is built, so the
            // tile methods further down can delegate to it with no further setup.
            this.liveTileHelper = new LiveTileHelper() { Publisher = this };
        }

        public override string ReminderIdentificator
        {
            get
            {
                // For an Id of 7 this gives "TelerikTasks_Project_7". The same string also serves
                // as the tile identificator and as the prefix of the tile image file names.
                return "TelerikTasks_Project_" + this.Id;
            }
        }

        /// <summary>
        /// Reading this requires DueDate to have a value, because Nullable.Value throws when it is
        /// empty.
        /// </summary>
        public override string ReminderContent { get { return "You have a project due at " + this.DueDate.Value.ToShortDateString() + ", " + this.DueDate.Value.ToShortTimeString(); } }

        public int StatusId
        {
            get
            {
                return this.statusId;
            }
            set
            {
                // A change notification is raised only when the value actually differs, so
                // assigning the same value again is silent.
                if (value != this.statusId)
                {
                    this.statusId = value;
                    this.OnPropertyChanged("StatusId");
                }
            }
        }

        public string Notes
        {
            get
            {
                return this.notes;
            }
            set
            {
                if (value != this.notes)
                {
                    this.notes = value;
                    this.OnPropertyChanged("Notes");
                }
            }
        }

        public Uri TileUri
        {
            get
            {
                // This differs from NavigationUri only by the extra ident parameter. For Id 7 it
                // gives /Views/ViewProject.xaml?ProjectId=7&ident=TelerikTasks_Project_7.
                return new Uri("/Views/ViewProject.xaml?ProjectId=" + this.Id + "&ident=" + this.TileIdentificator, UriKind.Relative);
            }
        }

        public string TileIdentificator
        {
            get { return this.ReminderIdentificator; }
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
            get
            {
                // For Id 7 the file name is TelerikTasks_Project_7_active.jpg, which sits next to
                // the overdue variant below.
                return this.TileIdentificator + "_active.jpg";
            }
        }

        private string OverdueTileImageFileName
        {
            get
            {
                return this.TileIdentificator + "_overdue.jpg";
            }
        }

        /// <summary>
        /// The "none" entry is the default selection and stays selected when selectedProjectId
        /// matches no stored project.
        /// </summary>
        public static void PopulateProjectsPicker(RadListPicker picker, int selectedProjectId)
        {
            List<DummyProjectViewModel> projectsList = new List<DummyProjectViewModel>();

            DummyProjectViewModel noneProjectViewModel = new DummyProjectViewModel() { Name = Strings.NoneProjectName, Id = ApplicationHelpers.NONEPROJECT_ID };
            projectsList.Add(noneProjectViewModel);
            DummyProjectViewModel selectedItem = noneProjectViewModel;

            // This reads only the name index, where Index is the project name and Key is its id,
            // so no full Project objects are loaded.
            foreach (var projectIndex in SterlingService.Current.CurrentDatabase.Query<Project, string, int>("Project_Name"))
            {
                DummyProjectViewModel projectItem = new DummyProjectViewModel()
                {
                    Name = projectIndex.Index,
                    Id = projectIndex.Key
                };

                projectsList.Add(projectItem);
                if (projectIndex.Key == selectedProjectId)
                {
                    selectedItem = projectItem;
                }
            }

            // Because the list is sorted by name, the "none" entry is placed alphabetically among
            // the projects rather than being guaranteed to come first.
            picker.ItemsSource = projectsList.OrderBy(projectModel => projectModel.Name);
            picker.SelectedItem = selectedItem;
        }

        public static IEnumerable<Lazy<Project>> GetProjectsByStatus(int statusId)
        {
            // Projects are returned with the highest key first, and each value is lazy, so a
            // project loads only when its Value is read.
            return from k in SterlingService.Current.CurrentDatabase.Query<Project, int, int>("Project_Status")
                   where k.Index == statusId
                   orderby k.Key descending
                   select k.LazyValue;
        }

        public static Project GetById(int projectId)
        {
            return SterlingService.Current.CurrentDatabase.Load<Project>(projectId);
        }

        public override void MarkAsDeleted()
        {   
            base.MarkAsDeleted();
        }

        public override void Delete()
        {
            // The steps run in a fixed order: base cleanup, database removal, flush, and then
            // removal of the tile and the reminder.
            base.Delete();
            SterlingService.Current.CurrentDatabase.Delete(this);
            SterlingService.Current.CurrentDatabase.Flush();
            this.UpdateDependentResources(true);
        }

        public void Delete(bool deleteTasks)
        {
            // The query is deferred and runs when the foreach enumerates it. It matches every task
            // of this project, whether completed or not.
            IEnumerable<Task> tasks = from k in SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted")
                                      where k.Index.Item1 == this.Id
                                      select k.LazyValue.Value;

            List<Task> tasksToDelete = new List<Task>();
            foreach (Task task in tasks)
            {
                if (deleteTasks)
                {
                    tasksToDelete.Add(task);
                    task.Delete(true);
                }
                else
                {
                    // When tasks are kept, each one is moved to the "none" project and saved on
                    // its own.
                    task.ProjectId = ApplicationHelpers.NONEPROJECT_ID;
                    task.Save();
                }
            }

            // When deleteTasks is false, this call receives an empty list.
            Task.DeleteAsync(tasksToDelete);

            // The project itself is deleted only after all of its tasks have been deleted or
            // reassigned.
            this.Delete();
        }

        public void MarkAsCompleted(bool completeTasks)
        {
            // The status change is persisted by the Save call at the end of this method, together
            // with any tile change.
            this.StatusId = ApplicationHelpers.PROJECT_STATUS_COMPLETED_ID;

            if (completeTasks)
            {
                // Item2 is the completion flag, so only tasks that are still open are marked
                // completed.
                IEnumerable<Task> tasks = from k in SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted")
                                          where k.Index.Item1 == this.Id && !k.Index.Item2
                                          orderby k.Key descending
                                          select k.LazyValue.Value;
                List<Task> tasksToComplete = new List<Task>();
                foreach (Task task in tasks)
                {
                    tasksToComplete.Add(task);
                    task.SetCompleted(true, true);
                }

                Task.SaveAsync(tasksToComplete);
            }

            ApplicationSettings settings = ApplicationSettings.GetSettings();
            // If no settings are available, the tile is left pinned.
            if (settings != null)
            {
                if (settings.UnpinTileOnCompletion)
                {
                    this.DeleteTile();
                }
            }

            this.Save();
        }

        public string ComposeExportToEmail()
        {
            // Example: a project "Home" due on a set date with no notes gives "Tasks for project:
            // Home", a line with that date and ";", then "Completed:[No];". Each open task is then
            // appended after a line of asterisks.
            String body = "Tasks for project: " + this.Name + "\n";

            if (DueDate != null)
            {
                body += DueDate.Value.ToShortDateString() + ";";
            }
            else
            {
                body += "No Due Date;";
            }
            if (!String.IsNullOrEmpty(Notes))
            {
                body += "\nNotes:[" + Notes + "];";
            }
            body += "\nCompleted:[" + (IsCompleted ? "Yes" : "No") + "];";

            // Only tasks that are not completed are exported, in ascending key order.
            var tasks = this.GetActiveTasks();
            foreach (var task in tasks)
            {
                body += "\n******************\n";
                body += task.LazyValue.Value.ComposeExportToEmail() + "\n";
            }
            return body;
        }

        /// <summary>
        /// Every project is written without a flush, then a single flush runs, and only after that
        /// are the tiles and reminders refreshed. An empty list still causes a flush.
        /// </summary>
        public static void SaveAsync(List<Project> projectList)
        {
            foreach (Project p in projectList)
            {
                p.Save(true);
            }
            SterlingService.Current.CurrentDatabase.Flush();
            foreach (Project p in projectList)
            {
                p.UpdateDependentResources(false);
            }
        }

        public override void Save()
        {
            this.Save(false);
        }

        /// <summary>
        /// When isAsync is true, both the flush and the tile and reminder refresh are skipped, so
        /// the caller must do them, as SaveAsync does.
        /// </summary>
        public void Save(bool isAsync)
        {      
            base.Save();
            SterlingService.Current.CurrentDatabase.Save(this);
            if (!isAsync)
            {
                SterlingService.Current.CurrentDatabase.Flush();
                this.UpdateDependentResources(false);
            }
        }

        /// <summary>
        /// All tasks of this project are returned in ascending key order. GetActiveTasks below adds
        /// a filter that keeps only tasks that are not completed.
        /// </summary>
        public IEnumerable<TableIndex<Task, Tuple<int, bool>, int>> GetAllTasks()
        {
            return from k in SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted")
                   where k.Index.Item1 == this.Id
                   orderby k.Key
                   select k;
        }

        public IEnumerable<TableIndex<Task, Tuple<int, bool>, int>> GetActiveTasks()
        {
            return from k in SterlingService.Current.CurrentDatabase.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted")
                   where k.Index.Item1 == this.Id
                   where !k.Index.Item2
                   orderby k.Key
                   select k;
        }

        public StandardTileData CreateTileData()
        {
            // Both images are redrawn on every call, so the file chosen below always reflects the
            // current project data.
            this.UpdateTileImages();
            // A project due today still counts as active, because the due date is compared with
            // midnight of today. A project due yesterday gets the overdue image, and a project
            // with no due date gets the active image.
            string imageFileName = this.DueDate != null ?
                            (this.DueDate.Value >= DateTime.Now.Date ? ActiveTileImageFileName : OverdueTileImageFileName) :
                            ActiveTileImageFileName;

            return new StandardTileData()
            {
                BackgroundImage = new Uri("isostore:/" + ApplicationHelpers.TILES_FOLDER + "/" + imageFileName, UriKind.Absolute)
            };
        }

        private void UpdateTileImages()
        {
            ProjectTile activeTile = new ProjectTile() { Project = this };
            activeTile.VerticalAlignment = VerticalAlignment.Bottom;
            activeTile.Create();
            // The control is measured and arranged at 173 by 173 before it is drawn, so that the
            // WriteableBitmap built from it has a layout to render.
            activeTile.Measure(new Size(173, 173));
            activeTile.Arrange(new Rect(0, 0, 173, 173));

            ProjectTile overdueTile = new ProjectTile() { Project = this };
            overdueTile.GenerateOverdue = true;
            overdueTile.Create();
            overdueTile.Measure(new Size(173, 173));
            overdueTile.Arrange(new Rect(0, 0, 173, 173));

            WriteableBitmap activeBitmap = new WriteableBitmap(activeTile, null);
            this.SaveSecondaryTileImage(activeBitmap);

            WriteableBitmap overdueBitmap = new WriteableBitmap(overdueTile, null);
            this.SaveSecondaryOverdueTileImage(overdueBitmap);
        }

        internal void SaveSecondaryTileImage(WriteableBitmap bitmap)
        {
            string imageFilePath = ApplicationHelpers.TILES_FOLDER + "/" + this.ActiveTileImageFileName;
            using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var stream = store.OpenFile(imageFilePath, System.IO.FileMode.Create))
                {
                    // FileMode.Create overwrites any earlier image. The JPEG is written at full
                    // size with orientation 0 and quality 100.
                    bitmap.SaveJpeg(stream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
                }
            }
        }

        internal void SaveSecondaryOverdueTileImage(WriteableBitmap bitmap)
        {
            string imageFilePath = ApplicationHelpers.TILES_FOLDER + "/" + this.OverdueTileImageFileName;
            using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var stream = store.OpenFile(imageFilePath, System.IO.FileMode.Create))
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

        public void DeleteTile()
        {
            this.liveTileHelper.DeleteTile();
        }

        public void DeleteTileData()
        {
            // The image files are kept while the tile is still pinned, since the tile still shows
            // them.
            if (this.GetTile() != null)
            {
                return;
            }

            string activeImagePath = System.IO.Path.Combine(ApplicationHelpers.TILES_FOLDER, this.ActiveTileImageFileName);
            string overdueImagePath = System.IO.Path.Combine(ApplicationHelpers.TILES_FOLDER, this.OverdueTileImageFileName);

            DeleteAsset(activeImagePath);
            DeleteAsset(overdueImagePath);
        }

        public void CreateTile()
        {
            this.liveTileHelper.CreateTile();
        }

        private void UpdateDependentResources(bool isDeleting)
        {
            // After a save, the tile is updated only if it is pinned, while the reminder is always
            // refreshed. During a delete, both the tile and the reminder are removed.
            if (!isDeleting)
            {
                ShellTile liveTile = this.GetTile();
                if (liveTile != null)
                {
                    this.UpdateTile();
                }

                UpdateReminder();
            }
            else
            {
                this.DeleteTile();
                DeleteReminder();
            }
        }

        internal void OnTaskUpdate(bool isDeleting)
        {
            // Only the pinned tile is refreshed here, and the reminder is left as it is.
            ShellTile myTile = this.GetTile();
            if (myTile != null)
            {
                this.UpdateTile();
            }
        }
    }
}
