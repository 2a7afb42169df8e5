/*
 * Turns a task category, given either as the object or as an integer id, into a relative image URI
 * for that category's colour placeholder, for use in data bindings.
 */
using System;
using System.Windows.Data;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public class CategoryToColorPlaceholderSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TaskCategory category;

            // Any value that is not a TaskCategory is unboxed as an int, so a null or non-integer
            // value throws here.
            if (value is TaskCategory)
                category = (TaskCategory) value;
            else
                category = TaskCategory.GetById((int) value);

            // No category gives -1, so the path ends colorPlaceholder-1.png; colour 3 gives
            // colorPlaceholder3.png.
            var colorId = category != null ? category.ColorInfoId : -1;

            return new Uri("/Images/Categories/colorPlaceholder" + colorId + ".png",UriKind.Relative);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion works; binding that writes back through this converter
            // throws.
            throw new NotImplementedException();
        }
    }
}
