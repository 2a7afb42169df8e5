/*
 * Holds the local changes to tasks, categories and projects. New and modified items are kept as
 * full objects, while deletions are held as LocalDeletedAsset records.
 */
using System.Collections.Generic;
using SynchronizationModels;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    public class LocalChangeset
    {
        public List<Task> NewTasks;
        public List<TaskCategory> NewCategories;
        public List<Project> NewProjects;
        public List<Task> ModifiedTasks;
        public List<TaskCategory> ModifiedCategories;
        public List<Project> ModifiedProjects;
        public IEnumerable<LocalDeletedAsset> DeletedTasks;
        public IEnumerable<LocalDeletedAsset> DeletedCategories;
        public IEnumerable<LocalDeletedAsset> DeletedProjects;
    }
}
