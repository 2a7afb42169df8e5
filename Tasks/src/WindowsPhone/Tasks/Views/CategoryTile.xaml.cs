/*
 * Renders a category as a tile. The caller sets Category and then calls Create, which copies the
 * category's name, color, icon and active-task count into a CategoryTileModel and uses it as the
 * DataContext for binding.
 */
namespace Telerik.WindowsPhone.Tasks.Views
{
    using System;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Models3;

    public partial class CategoryTile : UserControl
    {
        public CategoryTile()
        {
            InitializeComponent();
        }

        public TaskCategory Category { get; set; }

        /// <summary>
        /// Category must be set first. Its ColorInfoId must lie between 1 and 20, or GetById
        /// throws.
        /// </summary>
        public void Create()
        {
            DataContext = new CategoryTileModel()
            {
                Title = Category.Name, 
                BackgroundBrush = CategoryColorInfo.GetById(Category.ColorInfoId).Brush, 
                TasksCount = Category.GetActiveTasks().Count(), 
                CategoryIconUri = Category.IconUri, 
                TileCircleUri = new Uri("/Images/Tiles/tileCircle.png", UriKind.RelativeOrAbsolute)
            };
        }
    }

    public class CategoryTileModel
    {
        public Brush BackgroundBrush { get; set; }

        public string Title { get; set; }

        public Uri CategoryIconUri { get; set; }

        public Uri TileCircleUri { get; set; }

        public int TasksCount { get; set; }
    }
}
