using System;
using Microsoft.Phone.Scheduler;

namespace Telerik.WindowsPhone.Tasks.Models3 
{
    /// <summary>
    /// Base for entities that own a system Reminder, keyed by ReminderIdentificator.
    /// </summary>
    public abstract class ReminderPublisher : BaseModel
    {
        private string name;
        /// <summary>
        /// Gets or sets the name of the reminder (Microsoft limits the title to 32 characters
        /// and the content to 200 characters. A reminder will be empty if the title or content is empty.)
        /// </summary>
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

        private DateTime? dueDate;
        private bool isCompleted;
        /// <summary>
        /// Gets or sets the date due.
        /// </summary>
        public DateTime? DueDate
        {
            get { return this.dueDate; }
            set
            {
                if (this.dueDate != value)
                {
                    this.dueDate = value;
                    this.OnPropertyChanged("DueDate");
                }
            }
        }

        private DateTime? reminderDate;

        /// <summary>
        /// Gets or sets the reminder date. 
        /// </summary>
        public DateTime? ReminderDate
        {
            get { return this.reminderDate; }
            set
            {
                if (this.reminderDate != value)
                {
                    this.reminderDate = value;
                    this.OnPropertyChanged("ReminderDate");
                }
            }
        }

        /// <summary>
        /// Removes the associated reminder.
        /// </summary>
        public void DeleteReminder()
        {
            var reminder = GetReminder();
            if (reminder != null)
            {
                // Removal goes by the found action's name, so nothing is called when no reminder
                // exists.
                ScheduledActionService.Remove(reminder.Name);
            }
        }

        /// <summary>
        /// Gets the abstract identifier of the reminder.
        /// </summary>
        public abstract string ReminderIdentificator
        {
            get;
        }

        /// <summary>
        /// Gets the abstract text of the reminder. Normally, it is the ToString of this object. (Microsoft limits the title to 32 characters
        /// and the content to 200 characters. A reminder will be empty if the title or content is empty.)
        /// </summary>
        public abstract string ReminderContent
        {
            get;
        }

        /// <summary>
        /// Gets a value indicating whether the reminder is valid as per this model.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the reminder is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsReminderValid()
        {
            // A missing reminder date counts as valid; only a date at or before now fails.
            if (this.ReminderDate != null)
            {
                if (this.ReminderDate.Value <= DateTime.Now)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is completed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is completed; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Gets the uri that will be navigated to when the reminder is clicked. Defaults to the root URI.
        /// </summary>
        public virtual Uri NavigationUri
        {
            get { return new Uri("/", UriKind.Relative); }
        }

        private DateTime? completionDate;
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

        /// <summary>
        /// Updates the reminder in the ScheduledActions. 
        /// </summary>
        public void UpdateReminder()
        {
            // The old reminder is always removed first, so clearing the date, completing the item
            // or a past date leaves no stale reminder.
            var currentReminder = GetReminder() as Reminder;

            if (currentReminder != null)
            {
                ScheduledActionService.Remove(currentReminder.Name);
            }

            if (this.ReminderDate == null || this.IsCompleted)
            {
                return;
            }

            DateTime reminderTime = this.ReminderDate.Value;

            // Adding a reminder with a begin time in the past would be rejected by the scheduler,
            // so it is skipped.
            if (reminderTime <= DateTime.Now)
            {
                return;
            }

            Reminder reminder = new Reminder(ReminderIdentificator);

            try
            {
                // Setting the title can throw, for example on an invalid value; a fixed fallback
                // title keeps the reminder.
                reminder.Title = this.Name;
            }
            catch (Exception)
            {
                reminder.Title = "Reminder";
            }

            reminder.Content = ReminderContent;
            reminder.BeginTime = reminderTime;

            reminder.NavigationUri = this.NavigationUri;
            // Add requires a name not already registered; the Remove above ensures that for this
            // identifier.
            ScheduledActionService.Add(reminder);
        }

        /// <summary>
        /// Gets the reminder.
        /// </summary>
        /// <returns>Reminder of null if not found</returns>
        public ScheduledAction GetReminder()
        {
            return ScheduledActionService.Find(ReminderIdentificator);
        }
    }
}
