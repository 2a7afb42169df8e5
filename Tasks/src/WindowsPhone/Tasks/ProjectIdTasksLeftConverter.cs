/*
 * One-way binding converter that counts a project's unfinished tasks by querying the Sterling
 * index keyed on project id and completion flag; a null input gives 0, and ConvertBack throws.
 */
using System;

using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks {
    public class ProjectIdTasksLeftConverter : IValueConverter {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value == null)
                return 0;

            var projectId = (value as Project).Id;

            // The index tuple is (ProjectId, IsCompleted), so a project with 5 tasks, 2 of them
            // completed, counts 3.
            var tasksLeft = SterlingService.Current.CurrentDatabase.Query<Task, Int32, Boolean, int>("Task_ProjectId_IsCompleted")
                .Where(k => k.Index.Item1 == projectId)
                .Where(k => !k.Index.Item2);

            return tasksLeft.Count();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
