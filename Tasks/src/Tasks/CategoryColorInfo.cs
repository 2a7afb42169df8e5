/*
 * Holds a fixed table of ten task category colors, built once by the static constructor. Each
 * entry has an Id from 1 to 10, a localized name and a solid brush. Callers read the whole table
 * through ColorInfoCollection or fetch one entry with GetById, which depends on each Id being its
 * list position plus one.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Telerik.WindowsPhone.Tasks;

namespace Telerik.Tasks
{
    public class CategoryColorInfo
    {
        /// <summary>
        /// Filled once in the static constructor. Every caller gets this same list and these same
        /// instances, so a change to the list or to an entry is seen everywhere.
        /// </summary>
        static List<CategoryColorInfo> categoryColors;
        static CategoryColorInfo()
        {
            categoryColors = new List<CategoryColorInfo>();
            // Entries are added in Id order 1 through 10, so list index equals Id minus one;
            // GetById relies on this order and breaks if entries are reordered or an Id is
            // skipped.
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
            get
            {
                return categoryColors;
            }
        }

        public string Name { get; set; }

        public Brush Brush { get; set; }

        public int Id { get; set; }

        public static CategoryColorInfo GetById(int id)
        {
            // The index is the Id minus one, so Id 3 reads index 2, the teal entry; an id outside
            // 1 to 10 makes the List indexer throw ArgumentOutOfRangeException.
            return categoryColors[id - 1];
        }
    }
}
