/*
 * Fills a tile view with one task's display data: Create looks up the task's category and due date
 * and sets a SecondaryTileTaskModel as its DataContext. Task must be set before Create.
 */
using System.Windows.Media;
using Telerik.WindowsPhone.Tasks.Models3;
using System.Globalization;

namespace Telerik.WindowsPhone.Tasks.Views
{
    public partial class SecondaryTaskTile
    {
        public SecondaryTaskTile()
        {
            InitializeComponent();
        }

        public Task Task { get; set; }
        public bool GenerateOverdue { get; set; }

        public void Create()
        {
            TaskCategory category = TaskCategory.GetById(this.Task.CategoryId);

            // GenerateOverdue replaces the category brush with a fixed opaque colour. With no
            // category, brush and icon are null; with no due date, month and day are empty. A due
            // date of 5 March gives March's abbreviated genitive name and "5".
            this.DataContext = new SecondaryTileTaskModel
            {
                BackgroundBrush = this.GenerateOverdue ? 
                    new SolidColorBrush(Color.FromArgb(255, 224, 68, 13)) : 
                    category == null ? null : CategoryColorInfo.GetById(category.ColorInfoId).Brush,
                Title = this.Task.Name,
                CategoryImageSource = category == null ? null : category.IconUri,
                MonthName = this.Task.DueDate.HasValue ? DateTimeFormatInfo.CurrentInfo.AbbreviatedMonthGenitiveNames[this.Task.DueDate.Value.Month - 1] : "",
                DayNumber = this.Task.DueDate.HasValue ? this.Task.DueDate.Value.Day.ToString() : "",
                IsOverdue = this.GenerateOverdue,
            };
        }
    }
}
