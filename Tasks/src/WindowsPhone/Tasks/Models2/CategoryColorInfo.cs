/*
 * Provides a fixed palette of ten named category colours, built once in the static constructor and
 * shared by every caller. Ids run from 1 to 10 in the same order as the list, and GetById depends
 * on that match.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Telerik.WindowsPhone.Tasks.Models2
{
    public class CategoryColorInfo
    {
        /// <summary>
        /// Ids must stay equal to list position plus one. Inserting, removing or reordering entries
        /// would change what GetById returns.
        /// </summary>
        private static List<CategoryColorInfo> categoryColors;

        static CategoryColorInfo()
        {
            categoryColors = new List<CategoryColorInfo>();
            categoryColors.Add(new CategoryColorInfo() { Id = 1, Name = Strings.ColorMagenta, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 255, 0, 151) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 2, Name = Strings.ColorPurple, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 162, 0, 255) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 3, Name = Strings.ColorTeal, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 0, 171, 169) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 4, Name = Strings.ColorLime, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 140, 191, 38) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 5, Name = Strings.ColorBrown, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 153, 102, 0) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 6, Name = Strings.ColorPink, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 230, 113, 184) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 7, Name = Strings.ColorOrange, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 240, 150, 9) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 8, Name = Strings.ColorBlue, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 27, 161, 226) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 9, Name = Strings.ColorRed, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 229, 20, 0) } });
            categoryColors.Add(new CategoryColorInfo() { Id = 10, Name = Strings.ColorGreen, Brush = new SolidColorBrush() { Color = Color.FromArgb(255, 51, 153, 51) } });
        }

        public static List<CategoryColorInfo> ColorInfoCollection
        {
            // Returns the shared list itself, so anything a caller changes in it is seen by
            // GetById and by every other caller.
            get { return categoryColors; }
        }

        public string Name { get; set; }

        public Brush Brush { get; set; }

        public int Id { get; set; }

        public static CategoryColorInfo GetById(int id)
        {
            // Ids map to zero-based positions: id 1 gives index 0 (magenta) and id 10 gives index
            // 9 (green). An id of 0 or 11 makes the List indexer throw
            // ArgumentOutOfRangeException.
            return categoryColors[id - 1];
        }
    }
}
