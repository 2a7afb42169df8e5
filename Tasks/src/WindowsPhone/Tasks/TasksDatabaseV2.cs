/*
 * Declares the Sterling database schema: Project, Task, TaskCategory and ApplicationSettings
 * tables, each keyed by its int Id. Secondary indexes give the models named lookups without
 * loading full records. Each task index pairs a field with IsCompleted, so one index read can
 * filter on both.
 */
using System;
using System.Collections.Generic;
using Wintellect.Sterling.Database;
using Telerik.WindowsPhone.Tasks.Models2;
using ApplicationSettings = Telerik.WindowsPhone.Tasks.Models3.ApplicationSettings;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;
using TaskCategory = Telerik.WindowsPhone.Tasks.Models3.TaskCategory;

namespace Telerik.WindowsPhone.Tasks
{
    public class TasksDatabaseV2 : BaseDatabaseInstance
    {
        public override string Name
        {
            get
            {
                //use only for breaking changes to data structure (and no custom converterer)
                return "Tasks Database V2";
            }
        }

        // table definitions
        protected override List<ITableDefinition> RegisterTables()
        {
            List<ITableDefinition> tables = new List<ITableDefinition>();

            // GetProjectsByStatus reads Project_Status, and PopulateProjectsPicker reads
            // Project_Name.
            tables.Add(CreateTableDefinition<Project, int>((project) => project.Id)
                .WithIndex("Project_Status", (project) => project.StatusId)
                .WithIndex("Project_Name", (project) => project.Name));

            tables.Add(CreateTableDefinition<Task, int>((task) => task.Id)
                .WithIndex("Task_DueDate_IsCompleted", (task) =>
                {
                    // A missing due date is indexed as DateTime.MaxValue, so undated tasks sort
                    // after every dated task. The completion date index below does the same.
                    return Tuple.Create(task.DueDate != null ? task.DueDate.Value : DateTime.MaxValue, task.IsCompleted);
                })
                .WithIndex("Task_CompletionDate_IsCompleted", (task) =>
                {
                    return Tuple.Create(task.CompletionDate != null ? task.CompletionDate.Value : DateTime.MaxValue, task.IsCompleted);
                })
                .WithIndex("Task_ProjectId_IsCompleted", (task) =>
                {
                    // Project reads this index to list, complete, delete or reassign a project's
                    // tasks, filtering on Item1 for the project and Item2 for completion.
                    return Tuple.Create(task.ProjectId, task.IsCompleted);
                })
                .WithIndex("Task_RecurrenceType_IsCompleted", (task) =>
                {
                    return Tuple.Create(task.RecurrenceType, task.IsCompleted);
                })
                .WithIndex("Task_CategoryId_IsCompleted", (task) =>
                {
                    return Tuple.Create(task.CategoryId, task.IsCompleted);
                }));

            // Categories and settings are looked up only by key, so no secondary indexes are
            // registered for them.
            tables.Add(CreateTableDefinition<TaskCategory, int>((category) => category.Id));

            tables.Add(CreateTableDefinition<ApplicationSettings, int>((settings) => settings.Id));

            return tables;
        }

    }
}
