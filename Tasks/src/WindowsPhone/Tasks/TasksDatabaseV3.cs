/*
 * Describes the Sterling database that stores projects, tasks, categories, settings, application
 * info, cloud task providers, task-to-remote mappings and deleted-task records. Each table is
 * keyed by an int Id. Named indexes on the other fields let rows be found or ordered without
 * loading every object.
 */
namespace Telerik.WindowsPhone.Tasks
{
    using System;
    using System.Collections.Generic;

    using Telerik.WindowsPhone.Tasks.Models3;

    using Wintellect.Sterling.Database;

    using SynchronizationModels;

    /// <summary>
    /// Application database that holds all the tasks and categories information.
    /// </summary>
    public class TasksDatabaseV3 : BaseDatabaseInstance
    {
        /// <summary>
        /// Fixed name of this database instance, returned the same way on every call.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Tasks Database V3";
            }
        }

        /// <summary>
        /// Establishes the table structure.
        /// </summary>
        /// <returns>The table structures.</returns>
        protected override List<ITableDefinition> RegisterTables()
        {
            // Index keys pair a field with IsCompleted in a Tuple so a single index serves both
            // criteria. A task without a due date or completion date is indexed under
            // DateTime.MaxValue, so in date order it comes after every task that has a date.
            // TaskMapper is indexed by provider plus local id and by provider plus remote id,
            // which allows lookup in either direction for one provider. DeletedTask is indexed by
            // DeletionDate.
            return new List<ITableDefinition>
            {
                this.CreateTableDefinition<Project, int>(project => project.Id)
                    .WithIndex<Project, int, int>("Project_Status", project => project.StatusId)
                    .WithIndex<Project, DateTime, int>("Project_LastModifiedDate", project => project.LastModifiedDate)
                    .WithIndex<Project, string, int>("Project_Name", project => project.Name),

                this.CreateTableDefinition<Task, int>(task => task.Id)
                    .WithIndex<Task, DateTime, bool, int>("Task_DueDate_IsCompleted", task => Tuple.Create(task.DueDate.HasValue ? task.DueDate.Value : DateTime.MaxValue, task.IsCompleted))
                    .WithIndex<Task, DateTime, bool, int>("Task_CompletionDate_IsCompleted", task => Tuple.Create(task.CompletionDate.HasValue ? task.CompletionDate.Value : DateTime.MaxValue, task.IsCompleted))
                    .WithIndex<Task, int, bool, int>("Task_ProjectId_IsCompleted", task => Tuple.Create(task.ProjectId, task.IsCompleted))
                    .WithIndex<Task, int, bool, int>("Task_RecurrenceType_IsCompleted", task => Tuple.Create(task.RecurrenceType, task.IsCompleted))
                    .WithIndex<Task, int, bool, int>("Task_CategoryId_IsCompleted", task => Tuple.Create(task.CategoryId, task.IsCompleted))
                    .WithIndex<Task, string, bool, int>("Task_Name_IsCompleted", task => Tuple.Create(task.Name, task.IsCompleted))
                    .WithIndex<Task, DateTime, int>("Task_LastModifiedDate", task => task.LastModifiedDate),

                this.CreateTableDefinition<TaskCategory, int>(category => category.Id)
                    .WithIndex<TaskCategory, DateTime, int>("TaskCategory_LastModifiedDate", category => category.LastModifiedDate)
                    .WithIndex<TaskCategory, string, int>("TaskCategory_Name", category => category.Name),

                this.CreateTableDefinition<ApplicationSettings, int>(settings => settings.Id),

                this.CreateTableDefinition<ApplicationInfo, int>(info => info.Id),

                this.CreateTableDefinition<OutlookCloudTaskProvider, int>(provider => provider.Id),

                this.CreateTableDefinition<TaskMapper, int>(mapper => mapper.Id)
                    .WithIndex<TaskMapper, int, int, int>("TaskMapper_ProviderId_LocalId", mapper => Tuple.Create(mapper.ProviderId, mapper.LocalId))
                    .WithIndex<TaskMapper, int, string, int>("TaskMapper_ProviderId_RemoteId", mapper => Tuple.Create(mapper.ProviderId, mapper.RemoteId)),

                this.CreateTableDefinition<DeletedTask, int>(task => task.Id)
                    .WithIndex<DeletedTask, DateTime, int>("DeletedTask_DeletionDate", task => task.DeletionDate),
            };
        }
    }
}
