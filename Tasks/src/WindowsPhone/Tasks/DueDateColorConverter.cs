/*
 * Turns a Task or Project binding value into a brush for its due date, with the completed color
 * for finished items and the normal color otherwise. A task counts as completed by IsCompleted,
 * and a project when its StatusId equals the completed-status id. Any other value, null included,
 * gets the normal brush, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.WindowsPhone.Tasks.Models3;
using System.Globalization;

namespace Telerik.WindowsPhone.Tasks
{
    public class DueDateColorConverter : IValueConverter
    {
        /// <summary>
        /// Left unset, each color keeps the default Color value, which is fully transparent.
        /// </summary>
        public Color DueDateNormalColor { get; set; }

        public Color DueDateCompletedColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isCompleted = false;

            if (value is Task)
            {
                Task task = (Task)value;
                isCompleted = task.IsCompleted;
            }
            else if (value is Project)
            {
                Project project = (Project)value;
                isCompleted = project.StatusId == ApplicationHelpers.PROJECT_STATUS_COMPLETED_ID;
            }

            if (isCompleted)
            {
                // A new brush is built on every call from the color set at that moment.
                return new SolidColorBrush(this.DueDateCompletedColor);
            }
            else
            {
                return new SolidColorBrush(this.DueDateNormalColor);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Not Needed
            throw new NotImplementedException();
        }
    }
}
