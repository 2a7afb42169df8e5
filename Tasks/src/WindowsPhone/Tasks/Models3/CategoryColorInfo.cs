/*
 * Builds a fixed palette of twenty category colors once and serves it to the rest of the
 * application. The static constructor fills a shared list in which each entry's Id equals its
 * position plus one. GetById depends on that order to turn an id into a list index without
 * searching, and ColorInfoCollection hands out the same list instance.
 */
namespace Telerik.WindowsPhone.Tasks.Models3
{
    using System.Collections.Generic;
    using System.Windows.Media;

    /// <summary>
    /// Represent a color for category
    /// </summary>
    public class CategoryColorInfo
    {
        /// <summary>
        /// Holds all the colors for the application.
        /// </summary>
        private static List<CategoryColorInfo> categoryColors;

        /// <summary>
        /// Runs once, before the class is first used, so the list is full before
        /// ColorInfoCollection or GetById can read it.
        /// </summary>
        static CategoryColorInfo()
        {
            categoryColors = new List<CategoryColorInfo>();

            // Ids are assigned 1, 2, 3 and so on in insertion order with no gaps; GetById relies
            // on this, so a new color must be appended with the next Id (21), not inserted in the
            // middle.
            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 1,
                    Name = Strings.ColorMagenta,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 255, 0, 151) },
                });

            // Every entry uses alpha 255, so each brush is fully opaque; display names are read
            // from the Strings class rather than written inline.
            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 2,
                    Name = Strings.ColorPurple,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 162, 0, 255) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 3,
                    Name = Strings.ColorTeal,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 0, 171, 169) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 4,
                    Name = Strings.ColorLime,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 140, 191, 38) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 5,
                    Name = Strings.ColorBrown,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 153, 102, 0) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 6,
                    Name = Strings.ColorPink,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 230, 113, 184) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 7,
                    Name = Strings.ColorOrange,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 240, 150, 9) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 8,
                    Name = Strings.ColorBlue,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 27, 161, 226) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 9,
                    Name = Strings.ColorRed,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 229, 20, 0) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 10,
                    Name = Strings.ColorGreen,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 51, 153, 51) },
                });

            // Entries past Id 10 reuse a hue name with a numeric suffix, but they are separate
            // colors with their own Ids and brushes.
            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 11,
                    Name = Strings.ColorMagenta2,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 231, 76, 109) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 12,
                    Name = Strings.ColorBlue2,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 69, 24, 242) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 13,
                    Name = Strings.ColorBlue3,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 1, 103, 192) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 14,
                    Name = Strings.ColorYellow,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 247, 209, 12) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 15,
                    Name = Strings.ColorGreen2,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 30, 204, 35) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 16,
                    Name = Strings.ColorGreen3,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 32, 120, 97) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 17,
                    Name = Strings.ColorPink2,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 153, 60, 117) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 18,
                    Name = Strings.ColorLightGray,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 128, 116, 114) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 19,
                    Name = Strings.ColorBrown2,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 125, 22, 13) },
                });

            categoryColors.Add(new CategoryColorInfo
                {
                    Id = 20,
                    Name = Strings.ColorBlue4,
                    Brush = new SolidColorBrush { Color = Color.FromArgb(255, 128, 97, 244) },
                });
        }

        /// <summary>
        /// Gets all the available colors.
        /// </summary>
        public static List<CategoryColorInfo> ColorInfoCollection
        {
            // Returns the stored list itself, not a copy, so any caller that adds, removes or
            // reorders items also changes what GetById returns for every other caller.
            get
            {
                return categoryColors;
            }
        }

        /// <summary>
        /// Gets or sets the name of the category color.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the brush for the category.
        /// </summary>
        public Brush Brush { get; set; }

        /// <summary>
        /// Gets or sets the id of the color.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Looks up a color by its Id in constant time, using the rule that Id n sits at index n -
        /// 1.
        /// </summary>
        public static CategoryColorInfo GetById(int id)
        {
            // For example, GetById(1) reads index 0, the magenta entry, and GetById(20) reads
            // index 19; an id of 0 or 21 falls outside the list, and the List indexer throws
            // ArgumentOutOfRangeException.
            return categoryColors[id - 1];
        }
    }
}
