/*
 * Plain data holder for a task's secondary tile: background brush, title, category image, month
 * name, day number and an overdue flag.
 */
using System;
using System.Windows.Media;

namespace Telerik.WindowsPhone.Tasks.Views
{
    public class SecondaryTileTaskModel
    {
        public Brush BackgroundBrush { get; set; }

        public String Title { get; set; }

        public Uri CategoryImageSource { get; set; }

        public String MonthName { get; set; }

        public String DayNumber { get; set; }

        public Boolean IsOverdue { get; set; }

    }
}
