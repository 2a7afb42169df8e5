/*
 * Value converter for one-way bindings that turns a task category, or its integer id, into that
 * category's icon URI; ConvertBack always throws NotSupportedException.
 */
using System;

using System.Globalization;

using System.Windows.Data;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks {

    public class CategoryToIconSourceConverter : IValueConverter {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A boxed int is looked up by id, and a null lookup result yields null rather than an
            // icon.
            var category = value is TaskCategory ? (TaskCategory)value : TaskCategory.GetById((int)value);

            return category == null ? null : category.IconUri;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
