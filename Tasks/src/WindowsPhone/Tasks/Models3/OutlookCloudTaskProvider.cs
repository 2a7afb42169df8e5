/*
 * Keeps a local task store in step with an Outlook account through a web service, and stores the
 * provider itself in the Sterling database. SyncChanges starts a chain of asynchronous calls.
 * First it pulls the server changes for the saved SyncState and applies them locally. Then it
 * collects the local changes since LastSynchronizeDate and pushes them to the server. Finally it
 * stores the returned id mappings in TaskMapper. Any step can end the chain by raising SyncFailed;
 * a chain that reaches the end raises RemoteDataUpdated and SyncCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SynchronizationModels;
using Telerik.WindowsPhone.Tasks.SynchronizationService;
using Wintellect.Sterling.Serialization;
using SynchronizationModels.Outlook;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    public class OutlookCloudTaskProvider : ICloudTaskProvider, IBaseModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Set when SyncChanges starts, and copied to LastSynchronizeDate only after a successful
        /// push.
        /// </summary>
        DateTime syncStartDate;
        bool isSynchronizing;

        #region events

        public event EventHandler<EventArgs> RemoteDataUpdated;

        public event EventHandler<EventArgs> LocalDataUpdated;

        public event EventHandler<EventArgs> SyncCompleted;

        public event EventHandler<SynchronizationFailedEventArgs> SyncFailed;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public OutlookCloudTaskProvider()
        {
            Name = "Outlook";
            this.ConnectionInfo = new OutlookConnectionInfo();
        }

        /// <summary>
        /// Gets or sets the Outlook Connection Info - includes the domain, user name and password
        /// </summary>
        public OutlookConnectionInfo ConnectionInfo { get; set; }

        public string SyncState { get; set; }

        public bool IsDeleted { get; set; }

        #region Model3 Implementation

        /// <summary>
        /// Sterling leaves this flag out of the stored provider. The setter raises PropertyChanged
        /// only when the value actually changes.
        /// </summary>
        [SterlingIgnore]
        public bool IsSynchronizing
        {
            get
            {
                return isSynchronizing;
            }
            set
            {
                if (value != isSynchronizing)
                {
                    isSynchronizing = value;
                    OnPropertyChanged("IsSynchronizing");
                }
            }
        }

        public int Id { get; set; }

        public DateTime? LastSynchronizeDate { get; set; }

        public ProviderUpdateInterval UpdateInterval { get; set; }

        public bool WasLastConnectionSuccessfull { get; set; }

        public string Name { get; set; }       

        public static OutlookCloudTaskProvider GetById(int id)
        {
            return SterlingService.Current.CurrentDatabase.Load<OutlookCloudTaskProvider>(id);
        }

        public static IEnumerable GetActiveProviders()
        {
            // Leaves out providers soft-deleted by Delete; GetAll below keeps them.
            return SterlingService.Current.CurrentDatabase.Query<OutlookCloudTaskProvider, int>().Select(k => k.LazyValue.Value).Where(provider => !provider.IsDeleted);
        }

        public static IEnumerable GetAll()
        {
            return SterlingService.Current.CurrentDatabase.Query<OutlookCloudTaskProvider, int>().Select(k => k.LazyValue.Value);
        }

        public static OutlookConnectionInfo DecryptConnectionInfo( OutlookConnectionInfo outlookConnectionInfo)
        {
            // Writes the plain password into the same object it was given and returns that object,
            // so the caller's ConnectionInfo is changed in place.
            outlookConnectionInfo.SetPlainPassword(DecryptPassword(outlookConnectionInfo.EncryptedPassword));
            return outlookConnectionInfo;
        }

        public static string DecryptPassword(byte[] encryptedPassword)
        {
            // A missing or zero-length cipher gives an empty password instead of a call to
            // Unprotect.
            if (encryptedPassword == null || encryptedPassword.Length == 0)
            {
                return string.Empty;
            }

            // Unprotects with no extra entropy, and the result is read back as UTF-8 text.
            var passwordBytes = ProtectedData.Unprotect(encryptedPassword, null);

            return Encoding.UTF8.GetString(passwordBytes, 0, passwordBytes.Length);
        }

        /// <summary>
        /// Returns the first other provider, judged by a different Id, whose Domain and Username
        /// both match exactly, or null if there is none. Soft-deleted providers are compared as
        /// well, because the list comes from GetAll.
        /// </summary>
        public static OutlookCloudTaskProvider IsProviderAlreadyDefined(OutlookCloudTaskProvider providerToTest)
        {
            var allProviders = OutlookCloudTaskProvider.GetAll();
            foreach (OutlookCloudTaskProvider provider in allProviders)
            {
                if (provider.Id != providerToTest.Id)
                {
                    if (provider.ConnectionInfo.Domain.Equals(providerToTest.ConnectionInfo.Domain))
                        if (provider.ConnectionInfo.Username.Equals(providerToTest.ConnectionInfo.Username))
                        {
                            return provider;
                        }
                }
            }

            return null;
        }

        public static string GetUserErrorMessage(AuthorizationStatus authorizationStatus, string errorMessage)
        {
            // This general message, built from the error text, is the result for any status not
            // listed below. Three of the cases keep the error text and the Exchange footer; the
            // others give a fixed message.
            var message = string.Format(Strings.ProviderAuthorizationFailed + Strings.OutlookProviderExchangeSyncMessageFooter,errorMessage);
            switch (authorizationStatus)
            {
                case AuthorizationStatus.UserCredentialsInvalid:
                    message = Strings.OutlookProviderAuthorizationFailedMessage;
                    break;
                case AuthorizationStatus.AutodiscoveryServiceNotFound:
                    message = Strings.OutlookProviderAutodiscoveryFailedMessage;
                    break;
                case AuthorizationStatus.ServerUrlNotFound:
                    message = Strings.OutlookProviderServerUrlNotFoundMessage;
                    break;
                case AuthorizationStatus.TrustFailure:
                    message = string.Format(Strings.OutlookProviderServerTrustFailureMessage + Strings.OutlookProviderExchangeSyncMessageFooter, errorMessage);
                    break;
                case AuthorizationStatus.ServerAccessForbidden:
                    message = string.Format(Strings.OutlookProviderServerAccessForbiddenMessage + Strings.OutlookProviderExchangeSyncMessageFooter, errorMessage);
                    break;
                case AuthorizationStatus.HostNotFound:
                    message = Strings.OutlookProviderServerHostNotFoundMessage;
                    break;
                case AuthorizationStatus.ServerMethodNotAllowed:
                    message = string.Format(Strings.OutlookProviderServerMethodNotAllowedMessage + Strings.OutlookProviderExchangeSyncMessageFooter, errorMessage);
                    break;
            }

            return message;
        }

        /// <summary>
        /// Every save is flushed straight away, so the provider is stored on disk before the method
        /// returns.
        /// </summary>
        public void Save()
        {
            SterlingService.Current.CurrentDatabase.Save<OutlookCloudTaskProvider>(this);
            SterlingService.Current.CurrentDatabase.Flush();
        }

        /// <summary>
        /// A soft delete: the record stays in the database with IsDeleted set.
        /// </summary>
        public void Delete()
        {
            IsDeleted = true;
            Save();
        }
        #endregion

        public void SyncChanges()
        {
            // The time is taken before any server call, so edits made while the sync runs come
            // after the next LastSynchronizeDate and are picked up next time.
            syncStartDate = DateTime.Now;
            UpdateLocalDataWithRemoteChanges();
        }

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        private void UpdateLocalDataWithRemoteChanges()
        {
            try
            {             
                // The handler is attached before the async call starts. Errors thrown while the
                // call is set up become SyncFailed; errors from the call itself arrive in e.Error.
                TaskSyncronizationServiceClient tasksSyncServiceClient = new TaskSyncronizationServiceClient();
                tasksSyncServiceClient.Outlook_GetServerChangesCompleted += OnServerChangesReceived;
                tasksSyncServiceClient.Outlook_GetServerChangesAsync(OutlookCloudTaskProvider.DecryptConnectionInfo(ConnectionInfo), this.SyncState);
            }
            catch (Exception ex)
            {
                if (SyncFailed != null)
                {
                    SyncFailed(this, new SynchronizationFailedEventArgs() {ErrorMessage = string.Format(Strings.FailConnectingToWebServiceMessage, ex.Message) });
                }
            }
        }

        private void OnServerChangesReceived(object sender, Outlook_GetServerChangesCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (SyncFailed != null)
                {
                    SyncFailed(this, new SynchronizationFailedEventArgs() { ErrorMessage = string.Format(Strings.FailConnectingToWebServiceMessage, e.Error.Message) });
                }

                return;
            }

            // A reply can arrive but still fail. Only a successful OperationResult leads to
            // changes being applied and then pushed.
            var serverGetDataResult = e.Result;
            if (serverGetDataResult.OperationResult.IsOperationSuccess)
            {
                var changeSet = serverGetDataResult.ChangeSet;
                // The new server sync state is kept on the provider and stored by the Save after
                // the changes are applied.
                SyncState = changeSet.SyncState;

                #region sync deleted tasks
                // Deletions run first. A remote id with no local mapping (id 0 or less) is
                // ignored, and so is a mapped task that no longer exists.
                foreach (var deletedTask in changeSet.DeletedTasks)
                {
                    int localId = TaskMapper.GetLocalIdForRemoteId(this.Id, deletedTask.Id);
                    if (localId > 0)
                    {
                        var task = Task.GetById(localId);
                        if (task != null)
                            task.Delete(true);
                    }
                }
                #endregion

                #region sync new tasks
                foreach (var newTask in changeSet.NewTasks)
                {
                    int localId = TaskMapper.GetLocalIdForRemoteId(this.Id, newTask.Id);
                    if (localId > 0)
                    {
                        // A remote "new" task that is already mapped locally is added to the
                        // modified list only if it has been edited since it was created. The
                        // modified loop below runs later, so it picks up these added entries too.
                        if (newTask.LastModifiedDate != newTask.CreationDate)
                        {
                            var list = changeSet.ModifiedTasks.ToList();
                            list.Add(newTask);
                            changeSet.ModifiedTasks = list;
                        }
                    }
                    else
                    {
                        // The local task is saved before the mapper is built, so it already has
                        // the LocalId the mapper stores.
                        var newLocalTask = new Task();
                        this.UpdateLocalTaskFromRemoteTask(newLocalTask, newTask);
                        newLocalTask.Save();

                        var taskMapper = new TaskMapper()
                        {
                            RemoteId = newTask.Id,
                            LocalId = newLocalTask.Id,
                            ProviderId = this.Id,
                            LastSynchronizationDate = DateTime.Now,
                        };
                        taskMapper.Save();
                    }
                }
                #endregion

                #region sync modified tasks
                foreach (var modifiedTask in changeSet.ModifiedTasks)
                {
                    var taskMapper = TaskMapper.GetMapperByRemoteId(this.Id, modifiedTask.Id);
                    if (taskMapper != null)
                    {
                        var localTask = Task.GetById(taskMapper.LocalId);
                        if (localTask != null)
                        {
                            // The remote version wins when the local task has not been changed
                            // after it. For example, a local edit at 10:05 and a remote edit at
                            // 10:00 leave the local task alone, and it is pushed in the next step.
                            if (localTask.LastModifiedDate <= modifiedTask.LastModifiedDate)
                            {
                                UpdateLocalTaskFromRemoteTask(localTask, modifiedTask);
                                localTask.Save();
                                taskMapper.LastSynchronizationDate = DateTime.Now;
                                taskMapper.Save();
                            }
                        }
                    }
                }
                #endregion
            }
            else
            {
                if (SyncFailed != null)
                {
                    // When authorization failed, the general message is replaced by one that
                    // matches the authorization status. The provider is then marked as not
                    // connected and saved, and the push step never runs.
                    var errorMessage =  Strings.ProviderSynchronizationFailedGeneralMessage;
                    if (!serverGetDataResult.AuthorizationResult.IsOperationSuccess)
                    {
                        errorMessage = OutlookCloudTaskProvider.GetUserErrorMessage(serverGetDataResult.AuthorizationResult.AuthorizationStatus,
                            serverGetDataResult.AuthorizationResult.ErrorMessage);
                    }
                    SyncFailed(this, new SynchronizationFailedEventArgs() { ErrorMessage = errorMessage});
                }
                this.WasLastConnectionSuccessfull = false;
                this.Save();
                return;
            }

            // Flushes the task and mapper writes before saving the provider and its new SyncState.
            // Pushing local changes starts only after the local side is up to date.
            SterlingService.Current.CurrentDatabase.Flush();
            this.Save();

            if (LocalDataUpdated != null)
            {
                LocalDataUpdated(this, EventArgs.Empty);
            }

            // Sync local changes
            UpdateRemoteDataWithLocalChanges();
        }

        private void UpdateRemoteDataWithLocalChanges()
        {
            // Get local changes
            DateTime lastModificationDate = LastSynchronizeDate.HasValue ? LastSynchronizeDate.Value : DateTime.MinValue;
            var localTaskProvider = new LocalTaskProvider() { LastModificationDate = lastModificationDate };
            // GetLocalChanges is given the nullable date itself, so before the first successful
            // sync it compares against DateTime.MinValue and sends every task.
            var localChangeset = localTaskProvider.GetLocalChanges(LastSynchronizeDate);
            var changeSet = this.ConvertLocalChangesetToOutlookChangeset(localChangeset);

            // If there are no changes to the remote server, there is no need to call the service. Just raise update completed event.
            if (changeSet.DeletedTasks.Count() + changeSet.ModifiedTasks.Count() + changeSet.NewTasks.Count() == 0)
            {
                if (RemoteDataUpdated != null)
                {
                    RemoteDataUpdated(this, EventArgs.Empty);
                }

                if (SyncCompleted != null)
                {
                    SyncCompleted(this, EventArgs.Empty);
                }

                return;
            }

            // Call the web service to update remote data
            try
            {
                TaskSyncronizationServiceClient tasksSyncServiceClient = new TaskSyncronizationServiceClient();
                tasksSyncServiceClient.Outlook_UpdateServerDataCompleted += OnServerDataUpdated;
                // The connection info is decrypted again here, because the push is a separate
                // service call from the pull.
                tasksSyncServiceClient.Outlook_UpdateServerDataAsync(changeSet, OutlookCloudTaskProvider.DecryptConnectionInfo(ConnectionInfo));
            }
            catch (Exception ex)
            {
                if (SyncFailed != null)
                {
                    SyncFailed(this, new SynchronizationFailedEventArgs() { ErrorMessage = string.Format(Strings.FailConnectingToWebServiceMessage, ex.Message) });
                }
            }
        }

        private void OnServerDataUpdated(object sender, Outlook_UpdateServerDataCompletedEventArgs e)
        {
            // A transport error ends the sync with SyncFailed and does not change
            // WasLastConnectionSuccessfull or save the provider.
            if (e.Error != null)
            {
                if (SyncFailed != null)
                {
                    SyncFailed(this, new SynchronizationFailedEventArgs() {ErrorMessage = string.Format(Strings.FailConnectingToWebServiceMessage, e.Error.Message)});
                }

                return;
            }

            var updateDataResult = e.Result;
            if (updateDataResult.OperationResult.IsOperationSuccess)
            {
                // Mappings for inserted and updated tasks are stamped with the current time.
                // Because of that stamp, the converter leaves those tasks out of the next push
                // unless they are edited again.
                this.SyncTasksIdentificators(updateDataResult.InsertedTasksMapper);
                this.SyncTasksIdentificators(updateDataResult.ModifiedTasksMapper);

                LastSynchronizeDate = syncStartDate; // if everything goes well, it's better if we set LastSynchronizeDate to be a bit in the past, to sure we'll have all the changes in next synchronization.

                WasLastConnectionSuccessfull = true;
                Save();
            }
            else
            {
                if (SyncFailed != null)
                {
                    var errorMessage = Strings.ProviderSynchronizationFailedGeneralMessage;
                    if (!updateDataResult.AuthorizationResult.IsOperationSuccess)
                    {
                        errorMessage = OutlookCloudTaskProvider.GetUserErrorMessage(updateDataResult.AuthorizationResult.AuthorizationStatus,
                            updateDataResult.AuthorizationResult.ErrorMessage);
                    }
                    SyncFailed(this, new SynchronizationFailedEventArgs() { ErrorMessage = errorMessage });
                }
                
                WasLastConnectionSuccessfull = false;
                Save();
                return;
            }

            if (RemoteDataUpdated != null)
            {
                RemoteDataUpdated(this, EventArgs.Empty);
            }

            if (SyncCompleted != null)
            {
                SyncCompleted(this, EventArgs.Empty);
            }
        }

        private SynchronizationChangeset ConvertLocalChangesetToOutlookChangeset(LocalChangeset localChangeset)
        {
            // Applies the TaskMapper for each local task to decide what is sent as new, as
            // modified or as deleted.
            var resultChangeset = new SynchronizationChangeset();

            var newTasks = new List<OutlookTask>();
            foreach (var newLocalTask in localChangeset.NewTasks)
            {
                // A local task counted as new that already has a mapper was pushed before. It is
                // moved to the modified list only if it was edited after its last sync. Since the
                // loop below walks localChangeset.ModifiedTasks, this loop must run before it.
                TaskMapper taskMapper = TaskMapper.GetMapperByLocalId(this.Id, newLocalTask.Id);
                if (taskMapper != null)
                {   
                    // create new tasks can be returned as modified, so we can update the id
                    if (taskMapper.LastSynchronizationDate < newLocalTask.LastModifiedDate) 
                    {
                        localChangeset.ModifiedTasks.Add(newLocalTask);
                    }
                    continue;
                }

                //create new task remote
                var newTask = CreateRemoteTaskFromLocalTask(newLocalTask);
                newTasks.Add(newTask);
            }


            var modifiedTasks = new List<OutlookTask>();            
            foreach (var modifiedLocalTask in localChangeset.ModifiedTasks)
            {
                TaskMapper taskMapper = TaskMapper.GetMapperByLocalId(this.Id, modifiedLocalTask.Id);
                if (taskMapper != null)
                {
                    // A mapper stamped at or after the task's last edit means the task was already
                    // synced, so it is skipped.
                    if (taskMapper.LastSynchronizationDate >= modifiedLocalTask.LastModifiedDate)
                    {
                        continue;
                    }
                }                

                var remoteTask = CreateRemoteTaskFromLocalTask(modifiedLocalTask);
                // When a modified task has no remote id, meaning the server has never seen it, it
                // is sent in the new list.
                if (remoteTask.Id != string.Empty)
                {
                    modifiedTasks.Add(remoteTask);
                }
                else
                {
                    newTasks.Add(remoteTask);
                }
            }

            var deletedTasks = new List<ServerDeletedAsset>();
            foreach (var deletedLocalTask in localChangeset.DeletedTasks)
            {
                // Null entries are skipped, and so is a task that was never synced:
                // CreateRemoteDeletedAssetFromLocalDeleteAsset returns null for unmapped ids.
                if (deletedLocalTask == null)
                    continue;

                var remoteDeletedTask = CreateRemoteDeletedAssetFromLocalDeleteAsset(deletedLocalTask);
                if (remoteDeletedTask != null)
                    deletedTasks.Add(remoteDeletedTask);
            }

            resultChangeset.DeletedTasks = deletedTasks;
            resultChangeset.NewTasks = newTasks;
            resultChangeset.ModifiedTasks = modifiedTasks;           

            return resultChangeset;
        }

        private ServerDeletedAsset CreateRemoteDeletedAssetFromLocalDeleteAsset(LocalDeletedAsset localDeleteTask)
        {
            // Returns null when the deleted task was never mapped to this provider, so the caller
            // leaves it out.
            var remoteId = TaskMapper.GetRemoteIdForLocalId(Id, localDeleteTask.LocalId);
            if (string.IsNullOrEmpty(remoteId))
                return null;

            var remoteDeleteTask = new ServerDeletedAsset();
            remoteDeleteTask.DeletionDate = localDeleteTask.DeletionDate;
            remoteDeleteTask.Id = remoteId;
            return remoteDeleteTask;
        }

        private OutlookTask CreateRemoteTaskFromLocalTask(Task localTask)
        {
            // Id is the mapped remote id for this provider, and LocalId travels with the task so
            // the server can return it in its id mappings.
            var remoteTask = new OutlookTask
            {
                Id = TaskMapper.GetRemoteIdForLocalId(Id, localTask.Id),
                Name = localTask.Name,
                DueDate = localTask.DueDate,
                Description = localTask.Notes,
                IsCompleted = localTask.IsCompleted,
                CompletionDate = localTask.CompletionDate,
                LocalId = localTask.Id,
                LastModifiedDate = localTask.LastModifiedDate
            };

            remoteTask.ReminderDate = localTask.ReminderDate;
            var localCategory = TaskCategory.GetById(localTask.CategoryId);
            // The category is looked up by id and only its name is sent; the receiving side
            // matches categories by name.
            remoteTask.CategoryName = localCategory.Name;

            // For example, a priority value of 0, 1 or 2 is sent unchanged and 3 is sent as 2. The
            // reverse mapping casts the number straight back, so a local 3 comes back as 2.
            var priority = (int)localTask.Priority;
            if (priority > 2) // based on the SmartTask priority - a local task can have priority High, Normal and Low (3 different priorities), 
            {
                priority = 2; // Outlook only have High and Normal(2 diffrent priorities). So we will send High if the local task is High and Normal for Normal and Low.
            }
            remoteTask.Priority = priority;
            return remoteTask;
        }

        private Task UpdateLocalTaskFromRemoteTask(Task clientTask, OutlookTask outlookTask)
        {
            clientTask.Name = outlookTask.Name;
            clientTask.DueDate = outlookTask.DueDate;
            clientTask.Notes = outlookTask.Description;
            clientTask.IsCompleted = outlookTask.IsCompleted;
            clientTask.CompletionDate = outlookTask.CompletionDate;
            clientTask.ReminderDate = outlookTask.ReminderDate;
            var remoteCategoryName = outlookTask.CategoryName;
            // The category is found by name, and a missing one is created and saved so the task
            // can point to it. A task with no category name gets the first category returned by
            // GetAll.
            if (!string.IsNullOrEmpty(remoteCategoryName))
            {

                var localCategory = TaskCategory.GetByName(remoteCategoryName);
                if (localCategory == null)
                {
                    localCategory = new TaskCategory();
                    localCategory.Name = remoteCategoryName;
                    localCategory.Save();
                }

                clientTask.CategoryId = localCategory.Id;
            }
            else
            {
                clientTask.CategoryId = TaskCategory.GetAll().First().Id;
            }

            // Outlook's integer priority is cast directly to TaskPriority, without the clamping
            // used in the other direction.
            clientTask.Priority = (TaskPriority)outlookTask.Priority;
            return clientTask;
        }

        /// <summary>
        /// Finds the mapper by local id, or creates one from the server's local and remote ids.
        /// Each mapper is stamped with the current time and saved, and all the writes are flushed
        /// once at the end.
        /// </summary>
        private void SyncTasksIdentificators(IEnumerable<AssetMapper> taskMappings)
        {
            TaskMapper taskMapper;

            foreach (var mapping in taskMappings)
            {
                taskMapper = TaskMapper.GetMapperByLocalId(this.Id, mapping.LocalId);

                if (taskMapper == null)
                {
                    taskMapper = new TaskMapper()
                    {
                        ProviderId = this.Id,
                        LocalId = mapping.LocalId,
                        RemoteId = mapping.RemoteId
                    };
                }

                taskMapper.LastSynchronizationDate = DateTime.Now;
                taskMapper.Save();
            }

            SterlingService.Current.CurrentDatabase.Flush();
        }
    }

}
