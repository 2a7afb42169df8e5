/*
 * Formats a reminder date for display and accepts either a Task or a nullable DateTime. A missing
 * date gives the no-reminder text, today and tomorrow get their own wording, and other days use
 * the culture's short date. The converter parameter may contain UpperCase, DateOnly or both, and
 * unless it has DateOnly the short time is appended.
 */
using System;
using System.Windows.Data;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public class ReminderDateConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime? reminderDate;

            if(value is Task)
            {
                var task = (Task)value;

                reminderDate = task.ReminderDate;
            }
            else
            {
                // A null value unboxes to an empty DateTime? and so takes the no-reminder path.
                reminderDate = (DateTime?)value;
            }

            if (!reminderDate.HasValue)
            {
                return Strings.NoReminderDateTaskDetailsText;
            }

            string result;

            if (reminderDate.Value.Date == DateTime.Now.Date)
            {
                result = string.Format(Strings.TodayTextTaskDueDateDetails, Strings.TodayJumpListHeader);
            }
            else if (reminderDate.Value.Date == DateTime.Now.Date.AddDays(1))
            {
                result = string.Format(Strings.TomorrowTextTaskDueDateDetails, Strings.TomorrowJumpListHeader);
            }
            else
            {
                result = reminderDate.Value.ToShortDateString();
            }

            // Only the date part is upper-cased, because the time is appended afterwards.
            if(parameter != null && parameter.ToString().Contains("UpperCase"))
            {
                result = result.ToUpperInvariant();
            }

            if(parameter != null && parameter.ToString().Contains("DateOnly"))
            {
                return result;
            }

            // A reminder for tomorrow at 9:30 with no parameter gives the tomorrow text, then a
            // comma and the short time.
            return result + ", " + reminderDate.Value.ToShortTimeString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion        
    }
}
