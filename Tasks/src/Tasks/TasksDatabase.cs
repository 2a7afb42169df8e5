/*
 * Declares a Sterling database named "Tasks Database" with four tables, each keyed by an int Id:
 * projects, tasks, task categories and application settings. Projects are indexed by status and by
 * name, and tasks by their project or category paired with their completion flag.
 */
using System;
using System.Collections.Generic;
using Wintellect.Sterling.Database;
using Telerik.Tasks.Models;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Telerik.Tasks
{
    /// <summary>
    /// The database of the first version, with the tables and indexes that its models query.
    /// </summary>
    public class TasksDatabase : BaseDatabaseInstance
    {
        public override string Name
        {
            get
            {
                return "Tasks Database";
            }
        }

        protected override List<ITableDefinition> RegisterTables()
        {
            List<ITableDefinition> tables = new List<ITableDefinition>();

            tables.Add(CreateTableDefinition<Project, int>((project) => project.Id)
                .WithIndex("Project_Status", (project) => project.StatusId)
                .WithIndex("Project_Name", (project) => project.Name));

            // The Task here is the Models3 type from the alias above. Each tuple index lets one
            // lookup match a project or category together with completion.
            tables.Add(CreateTableDefinition<Task, int>((task) => task.Id)
                .WithIndex("Task_ProjectId_IsCompleted", (task) => Tuple.Create(task.ProjectId, task.IsCompleted))
                .WithIndex("Task_CategoryId_IsCompleted", (task) => Tuple.Create(task.CategoryId, task.IsCompleted)));

            tables.Add(CreateTableDefinition<TaskCategory, int>((category) => category.Id));

            tables.Add(CreateTableDefinition<ApplicationSettings, int>((settings) => settings.Id));

            return tables;
        }
    }
}
