/*
 * Base model for items that raise a phone reminder through the ScheduledActionService. Subclasses
 * supply the reminder's name, its text and the time it fires. The change-notifying properties
 * raise an event only when the value actually differs. UpdateReminder first removes any reminder
 * found under the identificator, then adds a new one only for an open item with a due date, a
 * non-zero reminder type and a begin time still in the future. Calling it after every change
 * therefore leaves one current reminder or none.
 */
using System;
using Microsoft.Phone.Scheduler;

namespace Telerik.WindowsPhone.Tasks.Models2
{
    public abstract class ReminderPublisher : BaseModel
    {
        #region Private

        private string name;
        private DateTime? dueDate;
        /// <summary>
        /// 0 means no reminder, and both IsReminderValid and UpdateReminder test for it.
        /// </summary>
        private int reminderType;
        private bool isCompleted;
        private DateTime? completionDate;

        #endregion
        
        #region Constructors

        public ReminderPublisher ()
        {
        }

        #endregion

        #region Properties
        public abstract string ReminderIdentificator { get; }
        public abstract string ReminderContent { get; }
        
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (value != this.name)
                {
                    this.name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public bool IsCompleted
        {
            get
            {
                return this.isCompleted;
            }

            set
            {
                if (value != this.isCompleted)
                {
                    this.isCompleted = value;
                    this.OnPropertyChanged("IsCompleted");
                }
            }
        }

        public DateTime? CompletionDate
        {
            get
            {
                return this.completionDate;
            }

            set
            {
                if (value != this.completionDate)
                {
                    this.completionDate = value;
                    this.OnPropertyChanged("CompletionDate");
                }
            }
        }

        public int ReminderType
        {
            get
            {
                return this.reminderType;
            }

            set
            {
                if (value != this.reminderType)
                {
                    this.reminderType = value;
                    this.OnPropertyChanged("ReminderType");
                }
            }
        }

        public DateTime? DueDate
        {
            get
            {
                return this.dueDate;
            }

            set
            {
                if (value != this.dueDate)
                {
                    this.dueDate = value;
                    this.OnPropertyChanged("DueDate");
                }
            }
        }
        
        /// <summary>
        /// Must return the moment the reminder fires. A moment at or before now makes
        /// UpdateReminder add nothing and IsReminderValid return false.
        /// </summary>
        public abstract DateTime CalculateReminderBeginTime();
        #endregion

        public void DeleteReminder()
        {
            ScheduledAction reminder = this.GetReminder();

            if (reminder != null)
            {
                // Removes the action by the name it was found under, which is
                // ReminderIdentificator.
                ScheduledActionService.Remove(reminder.Name);
            }
        }

        public bool IsReminderValid()
        {
            // Having no reminder is always valid. Otherwise the item needs a due date and a begin
            // time after now: for example, a task due tomorrow whose begin time was an hour ago is
            // invalid.
            if (this.ReminderType == 0)
            {
                return true;
            }
            else if (!this.DueDate.HasValue)
            {
                return false;
            }
            else if (this.CalculateReminderBeginTime() <= DateTime.Now)
            {
                return false;
            }

            return true;
        }

        public virtual Uri NavigationUri
        {
            get
            {
                // The application's root page, used for subclasses that do not override this
                // property.
                return new Uri("/", UriKind.Relative);
            }
        }

        public void UpdateReminder()
        {
            Reminder reminder = this.GetReminder() as Reminder;

            // Any reminder found is removed first in every case. A completed or undated item
            // therefore ends with no reminder, and a changed item is not added twice under the
            // same name.
            if (reminder != null)
            {
                ScheduledActionService.Remove(reminder.Name);
            }

            if (!this.DueDate.HasValue || this.ReminderType == 0 || this.IsCompleted)
            {
                return;
            }

            DateTime reminderBeginTime = this.CalculateReminderBeginTime();
            if (reminderBeginTime <= DateTime.Now)
            {
                return;
            }

            Reminder newReminder = new Reminder(this.ReminderIdentificator);
            try
            {
                // If setting Title throws, a fixed title is used so the reminder is still added.
                newReminder.Title = this.Name;
            }
            catch (Exception)
            {
                newReminder.Title = "Reminder";
            }

            newReminder.Content = this.ReminderContent;
            
            newReminder.BeginTime = reminderBeginTime;
            // The reminder expires at the due date, which was checked above to have a value.
            newReminder.ExpirationTime = this.DueDate.Value;
            newReminder.NavigationUri = this.NavigationUri;

            ScheduledActionService.Add(newReminder);
        }

        public ScheduledAction GetReminder()
        {
            // Returns null when no action is registered under the identificator.
            return ScheduledActionService.Find(this.ReminderIdentificator);
        }
    }
}
