/*
 * Copies categories, projects, settings and tasks from the V1 and V2 Sterling databases into the
 * current one, and deletes each record from its old database as it goes. PerformDataBaseUpdate
 * treats V1 and then V2 the same way. Categories and projects go first, and their old-id-to-new-id
 * pairs are recorded in two dictionaries. Settings follow, with their default category and project
 * translated through those maps, and tasks go last, with their category and project ids translated
 * the same way. The maps are cleared between the two databases, so a V2 id is never translated
 * with a V1 mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.WindowsPhone.Tasks.Models3;
using Wintellect.Sterling.Database;

namespace Telerik.WindowsPhone.Tasks
{
    /// <summary>
    /// Moves the data of the older databases (V1 and V2) into the current one. Each moved record is
    /// deleted from its older database, so the update runs only once.
    /// </summary>
    public static class DataBaseUpdateHelper
    {
        /// <summary>
        /// Counts the categories, projects and tasks in both old databases, so settings records
        /// alone never start an update. Because the update deletes what it moves, the result turns
        /// false after a complete run.
        /// </summary>
        public static bool IsDataBaseUpdateNeeded()
        {
            ISterlingDatabaseInstance v1 = SterlingService.Current.DatabaseV1;
            ISterlingDatabaseInstance v2 = SterlingService.Current.DatabaseV2;

            return v1.Query<Telerik.Tasks.TaskCategory, int>().Count + v1.Query<Telerik.Tasks.Project, int>().Count + v1.Query<Task, int>().Count
                + v2.Query<TaskCategory, int>().Count + v2.Query<Models2.Project, int>().Count + v2.Query<Task, int>().Count > 0;
        }

        public static void PerformDataBaseUpdate()
        {
            ISterlingDatabaseInstance v1 = SterlingService.Current.DatabaseV1;
            Dictionary<int, int> categoryIds = new Dictionary<int, int>();
            Dictionary<int, int> projectIds = new Dictionary<int, int>();

            // Categories are moved before settings and tasks so that categoryIds holds every
            // mapping they need. For example, old V1 category 3 saved as current category 12 gives
            // categoryIds[3] = 12.
            foreach (Telerik.Tasks.TaskCategory category in v1.Query<Telerik.Tasks.TaskCategory, int>().Select(k => k.LazyValue.Value))
            {
                categoryIds[category.Id] = MoveCategory(category.Name, category.IconId, category.ColorInfoId);
                v1.Delete(category);
            }

            foreach (Telerik.Tasks.Project project in v1.Query<Telerik.Tasks.Project, int>().Select(k => k.LazyValue.Value))
            {
                projectIds[project.Id] = MoveProject(new Project { Name = project.Name, DueDate = project.DueDate, StatusId = project.StatusId, Notes = project.Notes });
                v1.Delete(project);
            }

            foreach (Telerik.Tasks.Models.ApplicationSettings old in v1.Query<Telerik.Tasks.Models.ApplicationSettings, int>().Select(k => k.LazyValue.Value))
            {
                // The V1 settings are of a different type, so their values are copied onto the
                // current settings record instead of saving the old object.
                ApplicationSettings settings = ApplicationSettings.GetSettings();
                settings.AreCompletedTasksListedInCategory = old.AreCompletedTasksListedInCategory;
                settings.AreCompletedTasksListedInProject = old.AreCompletedTasksListedInProject;
                settings.TimeToKeepCompletedTasks = old.TimeToKeepCompletedTasks;
                settings.IsRunUnderLockScreenIsEnabled = old.IsRunUnderLockScreenIsEnabled;
                settings.DefaultProjectStatusId = old.DefaultProjectStatusId;
                MoveDefaults(settings, old.DefaultCategoryId, old.DefaultProjectId, categoryIds, projectIds);
                v1.Delete(old);
            }

            // Tasks go last because they need both maps, and the default category read inside
            // MoveTasks is the one MoveDefaults has just saved.
            MoveTasks(v1, categoryIds, projectIds);

            ISterlingDatabaseInstance v2 = SterlingService.Current.DatabaseV2;
            categoryIds.Clear();
            projectIds.Clear();

            foreach (TaskCategory category in v2.Query<TaskCategory, int>().Select(k => k.LazyValue.Value))
            {
                categoryIds[category.Id] = MoveCategory(category.Name, category.IconId, category.ColorInfoId);
                v2.Delete(category);
            }

            foreach (Models2.Project project in v2.Query<Models2.Project, int>().Select(k => k.LazyValue.Value))
            {
                projectIds[project.Id] = MoveProject(new Project { Name = project.Name, DueDate = project.DueDate, IsCompleted = project.IsCompleted, CompletionDate = project.CompletionDate, StatusId = project.StatusId, Notes = project.Notes });
                v2.Delete(project);
            }

            foreach (ApplicationSettings old in v2.Query<ApplicationSettings, int>().Select(k => k.LazyValue.Value))
            {
                v2.Delete(old);
                // The V2 settings are of the current type: they replace the current record.
                old.Id = ApplicationSettings.GetSettings().Id;
                // MoveDefaults saves the old object, which now carries the current record's id, so
                // it overwrites the current settings.
                MoveDefaults(old, old.DefaultCategoryId, old.DefaultProjectId, categoryIds, projectIds);
            }

            MoveTasks(v2, categoryIds, projectIds);
        }

        /// <summary>
        /// A category of the same name, such as a default one, takes the moved category's tasks.
        /// </summary>
        private static int MoveCategory(string name, int iconId, int colorInfoId)
        {
            // Returns the id of an existing category with this name, or else the id of a newly
            // saved one. Two old categories with the same name therefore map to one id.
            TaskCategory category = TaskCategory.GetByName(name);
            if (category == null)
            {
                category = new TaskCategory { Name = name, IconId = iconId, ColorInfoId = colorInfoId };
                category.Save();
            }

            return category.Id;
        }

        private static int MoveProject(Project project)
        {
            // Id is read only after Save, and the caller records it as the new id of the old
            // project.
            project.Save();
            return project.Id;
        }

        private static void MoveDefaults(ApplicationSettings settings, int defaultCategoryId, int? defaultProjectId, Dictionary<int, int> categoryIds, Dictionary<int, int> projectIds)
        {
            int id;
            // A default category missing from the map keeps the value already on settings. For V1
            // that is the current default; for V2 it is the old id itself.
            if (categoryIds.TryGetValue(defaultCategoryId, out id))
            {
                settings.DefaultCategoryId = id;
            }

            // A missing or unmapped default project falls back to the none project. For example,
            // old default 7 with no moved project 7 becomes NONEPROJECT_ID.
            settings.DefaultProjectId = defaultProjectId.HasValue && projectIds.TryGetValue(defaultProjectId.Value, out id) ? id : ApplicationHelpers.NONEPROJECT_ID;
            settings.Save();
        }

        private static void MoveTasks(ISterlingDatabaseInstance database, Dictionary<int, int> categoryIds, Dictionary<int, int> projectIds)
        {
            // The tasks are listed into memory before any delete, so the deletes do not run while
            // the query is being read.
            List<Task> tasks = database.Query<Task, int>().Select(k => k.LazyValue.Value).ToList();
            int defaultCategoryId = ApplicationSettings.GetSettings().DefaultCategoryId;
            foreach (Task task in tasks)
            {
                // The task is deleted while it still carries its old id, because the id is
                // rewritten below.
                database.Delete(task);

                int id;
                // An unmapped category falls back to the current default category, and an unmapped
                // project falls back to the none project.
                task.CategoryId = categoryIds.TryGetValue(task.CategoryId, out id) ? id : defaultCategoryId;
                task.ProjectId = projectIds.TryGetValue(task.ProjectId, out id) ? id : ApplicationHelpers.NONEPROJECT_ID;
                // A negative id makes the current database give the task a new one.
                task.Id = -1000;
            }

            // Flushes the deletions from the old database first. SaveAsync then saves the batch
            // into the current database, flushes once and updates tiles and reminders.
            database.Flush();
            Task.SaveAsync(tasks);
        }
    }
}
