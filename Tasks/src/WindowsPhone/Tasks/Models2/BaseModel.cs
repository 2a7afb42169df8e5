/*
 * Base class for stored models. It holds an Id that starts at -1000 and a last-modified timestamp,
 * and it raises PropertyChanged only when one of them really changes. Save stamps both the model
 * and the app-wide ApplicationHelpers.LastDataUpdateTime, while Delete stamps only the latter.
 * Overrides that skip the base call leave those timestamps unchanged. DeleteAsset removes a file
 * from the application's isolated storage.
 */
using System;
using System.ComponentModel;
using System.IO.IsolatedStorage;

namespace Telerik.WindowsPhone.Tasks.Models2
{
    public abstract class BaseModel : IBaseModel, INotifyPropertyChanged
    {
        #region Members
        #region Private

        private int id = -1000;

        #endregion
        #endregion

        DateTime lastModifiedDate;

        #region Constructors

        public BaseModel()
        {
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id
        {
            get
            {
                return this.id;
            }

            set
            {
                // Assigning the same id returns early, so bindings are not refreshed for nothing.
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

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
        
        public virtual void Save()
        {
            // DateTime.Now is read twice, so the two timestamps can differ slightly.
            this.LastModifiedDate = DateTime.Now;
            ApplicationHelpers.LastDataUpdateTime = DateTime.Now;
        }

        public virtual void Delete()
        {
            ApplicationHelpers.LastDataUpdateTime = DateTime.Now;
        }

        public void DeleteAsset(string assetFilePath)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A missing file is a no-op. Any IsolatedStorageException from opening the
                    // store or deleting the file is swallowed, so the caller is never told that
                    // the delete failed.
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
            // Copying the delegate to a local keeps the call from failing if the last subscriber
            // is removed between the null check and the invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
