/*
 * Turns a TaskCategory into the brush for its color: the category's ColorInfoId is looked up with
 * CategoryColorInfo.GetById and that entry's Brush is returned. Only the forward direction works,
 * and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public class CategoryToColorBrushConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var category = (TaskCategory)value;

            return CategoryColorInfo.GetById(category.ColorInfoId).Brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
