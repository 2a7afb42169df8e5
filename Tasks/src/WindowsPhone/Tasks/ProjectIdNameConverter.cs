/*
 * Binding converter that shows a project's name for a project Id, one way only. Both
 * NONEPROJECT_ID and an Id missing from the Sterling "Project_Name" index display the localized
 * none-project name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public class ProjectIdNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires a boxed int; a null value throws NullReferenceException and any
            // other type throws InvalidCastException.
            int projectId = (int)value;

            if (projectId == ApplicationHelpers.NONEPROJECT_ID)
            {
                return Strings.NoneProjectName;
            }

            // Searches the Project_Name index for the entry whose key is this Id and takes its
            // indexed value, the project name.
            var nameQuery = from k in SterlingService.Current.CurrentDatabase.Query<Project, string, int>("Project_Name") where k.Key == projectId select k.Index;
            if (nameQuery.Count() > 0)
            {
                return nameQuery.First();
            }
            else
            {
                return Strings.NoneProjectName;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; converting a name back to an Id throws.
            throw new NotSupportedException();
        }
    }
}
