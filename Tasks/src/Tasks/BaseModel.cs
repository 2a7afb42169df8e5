/*
 * Gives models an Id, starting at -1000, that raises PropertyChanged only when its value actually
 * changes. Save and Delete only stamp the shared last-update time, so overrides should call the
 * base versions to keep that timestamp current.
 */
using System.ComponentModel;

namespace Telerik.Tasks
{
    public abstract class BaseModel : WindowsPhone.Tasks.IBaseModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int id = -1000;
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        public virtual void Save()
        {
            WindowsPhone.Tasks.ApplicationHelpers.LastDataUpdateTime = System.DateTime.Now;
        }

        public virtual void Delete()
        {
            WindowsPhone.Tasks.ApplicationHelpers.LastDataUpdateTime = System.DateTime.Now;
        }

        protected void OnPropertyChanged(string propName)
        {
            // Copying the handler to a local keeps it from turning null between the check and the
            // call.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
