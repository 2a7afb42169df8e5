/*
 * Abstract base for the app's stored models that tracks an Id, a creation date and a last-modified
 * date, and raises PropertyChanged only when a value really changes. Save stamps those dates and
 * the shared ApplicationHelpers.LastDataUpdateTime. Delete runs the MarkAsDeleted hook, stamps the
 * same shared time and then tells SynchronizationManager that local data changed.
 */
using System;
using System.ComponentModel;
using System.IO.IsolatedStorage;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    public abstract class BaseModel : IBaseModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Save treats any negative Id as a model that has never been saved, so this starting value
        /// makes the first Save set CreationDate.
        /// </summary>
        private int id = -1000;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                // Setting the same Id again returns early, so no redundant PropertyChanged is
                // raised.
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        private DateTime lastModifiedDate;
        public DateTime LastModifiedDate
        {
            get
            {
                return this.lastModifiedDate;
            }
            set
            {
                if (value != this.lastModifiedDate)
                {
                    this.lastModifiedDate = value;
                    this.OnPropertyChanged("LastModifiedDate");
                }
            }
        }

        private DateTime creationDate;
        public DateTime CreationDate
        {
            get
            {
                return this.creationDate;
            }
            set
            {
                if (value != this.creationDate)
                {
                    this.creationDate = value;
                    this.OnPropertyChanged("CreationDate");
                }
            }
        }

        /// <summary>
        /// Saves this instance. Update LastModifiedPropoerty via this method.
        /// </summary>
        public virtual void Save()
        {
            // Once Id is zero or more, later saves move only LastModifiedDate, and CreationDate
            // keeps its first value.
            if (this.Id < 0)
            {
                this.CreationDate = DateTime.Now;
            }

            this.LastModifiedDate = DateTime.Now;
            ApplicationHelpers.LastDataUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Deletes this entity via MarkAsDeleted method and saves all changes. May trigger a synchronization contionuation
        /// </summary>
        public virtual void Delete()
        {
            // Subclass cleanup runs first, so the timestamp and the sync notification come after
            // the environment is cleaned up.
            this.MarkAsDeleted();
            ApplicationHelpers.LastDataUpdateTime = DateTime.Now;

            SynchronizationManager.OnLocalDataChanged();
        }

        /// <summary>
        /// Performs an actual delete in the environment - example: delete stream, image from disk and so that
        /// </summary>
        public virtual void MarkAsDeleted()
        {
        }

        /// <summary>
        /// Deletes the file if it exists
        /// </summary>
        /// <param name="assetFilePath"></param>
        public void DeleteAsset(string assetFilePath)
        {
            // A missing file is skipped, and an IsolatedStorageException is swallowed, so this
            // never throws for storage errors.
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(assetFilePath))
                    {
                        store.DeleteFile(assetFilePath);
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
        }

        protected void OnPropertyChanged(string propName)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var propHandler = this.PropertyChanged;
            if (propHandler != null)
            {
                propHandler(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
