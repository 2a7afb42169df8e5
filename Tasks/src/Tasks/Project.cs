/*
 * Holds a project record stored in the Sterling database, plus helpers that read projects and
 * their tasks through named indexes instead of loading whole tables. Property setters raise change
 * notifications only when a value actually changes. Save and Delete first call the base model,
 * then write to or remove from DatabaseV1 and flush it. Delete(bool) and MarkAsCompleted first
 * handle the project's tasks (deleting, reassigning or completing them) and only then persist the
 * project itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.WindowsPhone.Tasks;
using Wintellect.Sterling.Indexes;
using Telerik.Windows.Controls;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;


namespace Telerik.Tasks
{
    public class Project : BaseModel
    {
        private DateTime? dueDate;
        public DateTime? DueDate
        {
            get { return dueDate; }
            set
            {
                // The equality check stops notifications for no-op assignments: setting the same
                // date twice raises PropertyChanged only once. The other setters follow the same
                // pattern.
                if (value != dueDate)
                {
                    dueDate = value;
                    this.OnPropertyChanged("DueDate");
                }
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    this.OnPropertyChanged("Name");
                }
            }

        }

        /// <summary>
        /// MarkAsCompleted sets this to ApplicationHelpers.PROJECT_STATUS_COMPLETED_ID, and
        /// GetProjectsByStatus filters on it through the "Project_Status" index.
        /// </summary>
        private int statusId;
        public int StatusId
        {
            get { return statusId; }
            set
            {
                if (value != statusId)
                {
                    statusId = value;
                    this.OnPropertyChanged("StatusId");
                }
            }
        }

        string notes;
        public string Notes
        {
            get { return notes; }
            set
            {
                if (value != notes)
                {
                    notes = value;
                    this.OnPropertyChanged("Notes");
                }
            }

        }

        public static void PopulateProjectsPicker(RadListPicker picker, int selectedProjectId)
        {
            // don't know why, but binding directly from xaml to sterling db 
            // leaves the picker totally empty, add a collection 
            // and bind THAT rather than the instance directly...

            var items = new List<DummyProjectViewModel>();

            //add a "none" project found on the device by default...
            var noneProject = new DummyProjectViewModel()
            {
                Name = Strings.NoneProjectName,
                Id = ApplicationHelpers.NONEPROJECT_ID
            };
            // The "none" entry is the default selection and stays selected when no stored project
            // has selectedProjectId.
            items.Add(noneProject);

            DummyProjectViewModel selectedProject = noneProject; // the selected project

            // Each "Project_Name" index entry carries the project id as Key and the name as Index,
            // so no full Project objects are loaded.
            foreach (TableIndex<Project, string, int> projectIndex in SterlingService.Current.DatabaseV1.Query<Project, string, int>("Project_Name"))
            {
                DummyProjectViewModel dummyProject = new DummyProjectViewModel()
                {
                    Name = projectIndex.Index,
                    Id = projectIndex.Key
                };

                items.Add(dummyProject);
                if (projectIndex.Key == selectedProjectId)
                {
                    selectedProject = dummyProject;
                }
            }

            // sort by name...
            picker.ItemsSource = items.OrderBy(projectModel => projectModel.Name);
            // Sorting keeps the same instances, and DummyProjectViewModel does not override
            // Equals, so the selection must be the very object placed in items.
            picker.SelectedItem = selectedProject;
        }

        public static IEnumerable<Lazy<Project>> GetProjectsByStatus(int statusId)
        {
            // Filtering runs over every index entry, ordered by highest key first, and LazyValue
            // loads each Project only when it is accessed.
            return from k in SterlingService.Current.DatabaseV1.Query<Project, int, int>("Project_Status")
                   where (k.Index == statusId)
                   orderby k.Key descending
                   select k.LazyValue;
        }

        public static Project GetById(int projectId)
        {
            return SterlingService.Current.DatabaseV1.Load<Project>(projectId);
        }

        // override the DELETE functionality, also remove the project from the database
        public override void Delete()
        {
            // Flushing after the delete writes the removal through to storage.
            base.Delete();
            SterlingService.Current.DatabaseV1.Delete<Project>(this);

            SterlingService.Current.DatabaseV1.Flush();
        }

        public void Delete(bool deleteTasks)
        {
            // grab all the tasks with that project id
            var matches = from k in SterlingService.Current.DatabaseV1.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted")
                          where k.Index.Item1 == this.Id
                          select k.LazyValue.Value;

            // This list is passed to Task.DeleteAsync below. It stays empty when deleteTasks is
            // false.
            List<Task> tasksToDelete = new List<Task>();

            foreach (Task task in matches)
            {
                if (deleteTasks)
                {
                    tasksToDelete.Add(task);
                    // Each matching task is deleted here and also queued for Task.DeleteAsync.
                    task.Delete(true);
                }
                else
                {
                    // Tasks that are kept move to the none project, so none of them points at the
                    // project id being deleted.
                    task.ProjectId = ApplicationHelpers.NONEPROJECT_ID;
                    task.Save();
                }
            }

            Task.DeleteAsync(tasksToDelete);

            // The project is removed only after all of its tasks have been handled.
            this.Delete();
        }

        public void MarkAsCompleted(bool completeTasks)
        {
            // mark project as completed
            this.StatusId = ApplicationHelpers.PROJECT_STATUS_COMPLETED_ID;

            // option to auto complete tasks included
            if (completeTasks)
            {
                // grab all of the tasks for that project
                var matches = from k in SterlingService.Current.DatabaseV1.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted")
                              where k.Index.Item1 == this.Id
                              where !k.Index.Item2
                              orderby k.Key descending
                              select k.LazyValue.Value;

                // Only tasks whose IsCompleted index flag (Item2) is false are collected, so tasks
                // that are already completed are left untouched.
                List<Task> tasksToComplete = new List<Task>();

                foreach (Task task in matches)
                {
                    tasksToComplete.Add(task);
                    task.SetCompleted(true, true);
                }

                // adding async saving.            
                Task.SaveAsync(tasksToComplete);
            }

            // This persists the StatusId change made above. It runs whether or not tasks were
            // completed.
            this.Save();
        }

        /// <summary>
        /// Create an email body with all the data of the project
        /// </summary>
        /// <returns>Email body as string</returns>
        public String ComposeExportToEmail()
        {
            // The email body looks like this for project "Home" with two active tasks: "Tasks for
            // project: Home\n", then for each task a row of asterisks followed by that task's own
            // export text and a newline.
            String email = "Tasks for project: " + this.Name + "\n";

            var activeTasks = this.GetActiveTasks();

            foreach (var task in activeTasks)
            {
                email += "******************\n";
                email += task.LazyValue.Value.ComposeExportToEmail() + "\n";
            }

            return email;
        }

        public override void Save()
        {
            // As with Delete, the database flush makes the save durable once base.Save has run.
            base.Save();
            SterlingService.Current.DatabaseV1.Save<Project>(this);

            SterlingService.Current.DatabaseV1.Flush();
        }

        public IEnumerable<TableIndex<Task, Tuple<int, bool>, int>> GetAllTasks()
        {
            // Each returned entry's Index is a (project id, completed flag) tuple. Entries are
            // ordered by ascending key and include completed tasks.
            return from k in SterlingService.Current.DatabaseV1.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted")
                   where k.Index.Item1 == this.Id
                   orderby k.Key
                   select k;
        }

        public IEnumerable<TableIndex<Task, Tuple<int, bool>, int>> GetActiveTasks()
        {
            // Same query as GetAllTasks, but keeps only tasks whose completed flag is false.
            // ComposeExportToEmail relies on this.
            return from k in SterlingService.Current.DatabaseV1.Query<Task, int, bool, int>("Task_ProjectId_IsCompleted")
                   where k.Index.Item1 == this.Id
                   where !k.Index.Item2
                   orderby k.Key
                   select k;
        }

        public Project()
        {
        }
    }



    /// <summary>
    /// A plain name and id pair used as picker items, so the picker never binds to database objects
    /// directly.
    /// </summary>
    public class DummyProjectViewModel
    {
        public string Name { get; set; }
        public int Id { get; set; }

    }

}
