/*
 * Turns a Task or a nullable DateTime into due-date text for data binding. A completed Task yields
 * the completed text with its short completion date. Otherwise the due date becomes the
 * no-due-date text, a today or tomorrow label, or a short date, and then a short time is appended.
 * The parameter is matched by substring, so a single string can carry both "UpperCase" and
 * "DateOnly".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    /// <summary>
    /// Shows a Task or a nullable DateTime as due-date text. A completed task shows the completed
    /// text with its completion date whatever its due date is.
    /// </summary>
    public class DueDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? dueTime;

            // Any value that is not a Task must be a DateTime or null, because it is cast
            // directly.
            Task task = value as Task;
            if (task != null)
            {
                if (task.IsCompleted)
                {
                    // The completed text ignores "DateOnly" and never includes a time. It honours
                    // only "UpperCase".
                    string completedText = string.Format(Strings.CompletedTextTaskDetails, string.Format("{0:d}", task.CompletionDate));
                    if (parameter != null && parameter.ToString().Contains("UpperCase"))
                    {
                        completedText = completedText.ToUpperInvariant();
                    }

                    return completedText;
                }

                dueTime = task.DueDate;
            }
            else
            {
                dueTime = (DateTime?)value;
            }

            if (!dueTime.HasValue)
            {
                return Strings.NoDueDateTaskDetailsText;
            }

            string result;
            // Only the date parts are compared. For example, if now is 5 March and the due time is
            // 6 March 09:00, the first test fails and the second matches, giving the tomorrow
            // text.
            if (dueTime.Value.Date == DateTime.Now.Date)
            {
                result = string.Format(Strings.TodayTextTaskDueDateDetails, Strings.TodayJumpListHeader);
            }
            else if (dueTime.Value.Date == DateTime.Now.Date.AddDays(1))
            {
                result = string.Format(Strings.TomorrowTextTaskDueDateDetails, Strings.TomorrowJumpListHeader);
            }
            else
            {
                result = dueTime.Value.Date.ToShortDateString();
            }

            if (parameter != null && parameter.ToString().Contains("UpperCase"))
            {
                result = result.ToUpperInvariant();
            }

            // Upper-casing happens before the time is appended, so the time suffix keeps its
            // culture casing.
            if (parameter != null && parameter.ToString().Contains("DateOnly"))
            {
                return result;
            }

            return result + ", " + dueTime.Value.ToShortTimeString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
