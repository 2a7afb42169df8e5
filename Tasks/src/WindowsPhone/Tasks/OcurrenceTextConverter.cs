/*
 * Builds the recurrence text shown for a task that is not completed and whose recurrence type is
 * not TaskOcurrence.No; every other task gets an empty string. The text is the display string of
 * that enum member from EnumViewModel, filled with the due date's weekday name, day of month and
 * month name.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Telerik.WindowsPhone.Tasks.Models3;
using System.Globalization;

namespace Telerik.WindowsPhone.Tasks
{
    public class OcurrenceTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;
            Task task = (Task)value;

            if (!task.IsCompleted && task.RecurrenceType != (int)TaskOcurrence.No)
            {
                // Without a due date it falls back to DayNames[1] (Monday), day 1 and
                // MonthNames[0] (January).
                string dueDayName = task.DueDate.HasValue ? task.DueDate.Value.ToString("dddd") : DateTimeFormatInfo.CurrentInfo.DayNames[1];
                int dueDayOfMonth = task.DueDate.HasValue ? task.DueDate.Value.Day : 1;
                string dueMonthName = task.DueDate.HasValue ? DateTimeFormatInfo.CurrentInfo.MonthNames[task.DueDate.Value.Month - 1] : DateTimeFormatInfo.CurrentInfo.MonthNames[0];

                var viewModel = new EnumViewModel();
                viewModel.EnumType = typeof(TaskOcurrence);

                // ElementAt uses RecurrenceType as a position in field order, so enum values must
                // match declaration order from 0; placeholders {0}, {1}, {2} receive day name, day
                // number and month name.
                result = String.Format(CultureInfo.CurrentCulture, viewModel.Values.ElementAt(task.RecurrenceType).ToString(),
                    dueDayName, dueDayOfMonth, dueMonthName);
            }
            
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Not Needed
            throw new NotImplementedException();
        }
    }
}
