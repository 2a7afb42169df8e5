/*
 * Stores task categories in the Sterling database DatabaseV1, identified by their Id. Categories
 * are read with GetAll and GetById, and CreateDefaultCategories seeds a fixed set of eight. Save
 * and Delete write through to the database and then Flush it. A category's tasks are found through
 * the "Task_CategoryId_IsCompleted" index, whose key is a tuple of category id and completed flag.
 * Email export and cascading deletion both build on those index queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;
using Telerik.WindowsPhone.Tasks;

namespace Telerik.Tasks
{
    public class TaskCategory : BaseModel
    {
        public TaskCategory()
        {
            ColorInfoId = 1;//Default color
            IconId = 1; //Default icon
        }
        public string Name { get; set; }
        public int IconId { get; set; }
        public int ColorInfoId { get; set; }

        #region Queries
        public static IEnumerable<TaskCategory> GetAll()
        {
            // The query orders categories by key, and each category is loaded through LazyValue
            // only as the sequence is enumerated.
            return SterlingService.Current.DatabaseV1.Query<TaskCategory, int>().OrderBy(k => k.Key).Select(k => k.LazyValue.Value);
        }

        public static TaskCategory GetById(int categoryId)
        {
            return SterlingService.Current.DatabaseV1.Load<TaskCategory>(categoryId);
        }

        public static void CreateDefaultCategories()
        {
            // The eight saves are written by a single Flush at the end.
            SterlingService.Current.DatabaseV1.Save(new TaskCategory() { Name = Strings.ToDoCategoryName, ColorInfoId = 1, IconId = 28 });
            SterlingService.Current.DatabaseV1.Save(new TaskCategory() { Name = Strings.PersonalCategoryName, ColorInfoId = 3, IconId = 12 });
            SterlingService.Current.DatabaseV1.Save(new TaskCategory() { Name = Strings.BussinessCategoryName, ColorInfoId = 9, IconId = 19 });
            SterlingService.Current.DatabaseV1.Save(new TaskCategory() { Name = Strings.CallCategoryName, ColorInfoId = 4, IconId = 22 });
            SterlingService.Current.DatabaseV1.Save(new TaskCategory() { Name = Strings.ShoppingCategoryName, ColorInfoId = 6, IconId = 27 });
            SterlingService.Current.DatabaseV1.Save(new TaskCategory() { Name = Strings.IdeaCategoryName, ColorInfoId = 7, IconId = 23 });
            SterlingService.Current.DatabaseV1.Save(new TaskCategory() { Name = Strings.SportCategoryName, ColorInfoId = 10, IconId = 17 });
            SterlingService.Current.DatabaseV1.Save(new TaskCategory() { Name = Strings.StudyCategoryName, ColorInfoId = 8, IconId = 8 });
            SterlingService.Current.DatabaseV1.Flush();
        }

        /// <summary>
        /// Categories are equal when their Id values match, even if Name or other properties
        /// differ; any other object falls back to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is TaskCategory)
                return (obj as TaskCategory).Id == this.Id;

            return base.Equals(obj);
        }

        /// <summary>
        /// The hash uses only Id, so it stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        /// <summary>
        /// Only tasks that are not completed are included, with each one preceded by a separator
        /// line. For a category "Home" with one open task, the text is the header line, then the
        /// asterisks, then that task's own export text. A category with no open tasks yields just
        /// the header.
        /// </summary>
        public string ComposeExportToEmail()
        {
            string outputString = "Tasks for category: " + Name + "\n";

            var tasks = GetActiveTasks();
            foreach (var task in tasks)
            {
                outputString = outputString + "******************\n";
                outputString = outputString + task.LazyValue.Value.ComposeExportToEmail() + "\n";
            }
            return outputString;
        }
        #endregion

        #region Persist
        public override void Save()
        {
            // The base model is saved first, then the category is stored and flushed at once.
            base.Save();
            SterlingService.Current.DatabaseV1.Save(this);
            SterlingService.Current.DatabaseV1.Flush();
        }
        #endregion

        #region Delete

        /// <summary>
        /// Index Item1 is the category id and Item2 is the completed flag. The index entries are
        /// filtered here, so both completed and open tasks are returned.
        /// </summary>
        public IEnumerable<Wintellect.Sterling.Indexes.TableIndex<Task, Tuple<int, bool>, int>> GetAllTasks()
        {
            // dont use LINQ query generator because it fails when the overload accepts two parameters
            return SterlingService.Current.DatabaseV1.Query<Task, int, bool, int>("Task_CategoryId_IsCompleted").Where(k => k.Index.Item1 == this.Id);
        }
        /// <summary>
        /// Adds a second filter that keeps only entries whose completed flag is false.
        /// </summary>
        public IEnumerable<Wintellect.Sterling.Indexes.TableIndex<Task, Tuple<int, bool>, int>> GetActiveTasks()
        {
            // dont use LINQ query generator because it fails when the overload accepts two parameters
            return SterlingService.Current.DatabaseV1.Query<Task, int, bool, int>("Task_CategoryId_IsCompleted").Where(k => k.Index.Item1 == this.Id).Where(k => !k.Index.Item2);
        }

        public override void Delete()
        {
            base.Delete();
            SterlingService.Current.DatabaseV1.Delete(this);
            SterlingService.Current.DatabaseV1.Flush();
        }

        /// <summary>
        /// With deleteTasks true, every task in the category is loaded and deleted with
        /// Delete(true), and the collected tasks are then passed to Task.DeleteAsync. The category
        /// itself is deleted last in either case.
        /// </summary>
        public void Delete(bool deleteTasks)
        {
            if (deleteTasks)
            {
                var tasksToDelete = new List<Task>();
                foreach (var item in GetAllTasks())
                {
                    Task task = item.LazyValue.Value;
                    tasksToDelete.Add(task);
                    task.Delete(true);
                }
                Task.DeleteAsync(tasksToDelete);
            }
            Delete();
        }

        #endregion
    }
}
