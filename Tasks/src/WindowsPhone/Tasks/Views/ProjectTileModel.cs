using System;
using System.Windows.Media;

namespace Telerik.WindowsPhone.Tasks.Views
{
    /// <summary>
    /// Ready-to-display values for a pinned project tile. Month and day are kept as text.
    /// </summary>
    public class ProjectTileModel
    {
        public Brush BackgroundBrush { get; set; }

        public String Title { get; set; }

        public String MonthName { get; set; }

        public String DayNumber { get; set; }

        public Boolean IsOverdue { get; set; }

        public int TasksCount { get; set; }
    }
}
