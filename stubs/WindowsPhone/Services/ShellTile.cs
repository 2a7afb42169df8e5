// Part of the stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone.Shell tiles); not the real thing.
// The Start screen is a list in memory: the app's main tile is always on it, secondary tiles come and go.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    /// <summary>
    /// Data shown on a tile; a null value leaves that part of the tile as it is.
    /// </summary>
    public class ShellTileData
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// The front and back of a standard tile.
    /// </summary>
    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }

        public int? Count { get; set; }

        public string BackTitle { get; set; }

        public string BackContent { get; set; }

        public Uri BackBackgroundImage { get; set; }
    }

    /// <summary>
    /// A tile of the app on the Start screen.
    /// </summary>
    public class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile>();

        static ShellTile()
        {
            Reset();
        }

        private ShellTile(Uri navigationUri)
        {
            this.NavigationUri = navigationUri;
            this.Data = new StandardTileData();
        }

        /// <summary>
        /// Gets the app's tiles, the main tile (NavigationUri "/") first.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return tiles.ToArray(); }
        }

        public Uri NavigationUri { get; private set; }

        /// <summary>
        /// Gets what the tile shows now (stand-in only: for the device and tests).
        /// </summary>
        public StandardTileData Data { get; private set; }

        /// <summary>
        /// Pins a secondary tile; the phone refuses a second tile with the same URI.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            foreach (ShellTile tile in tiles)
            {
                if (tile.NavigationUri.ToString() == navigationUri.ToString())
                {
                    throw new InvalidOperationException("Tiles can only be created once per navigation URI.");
                }
            }

            ShellTile newTile = new ShellTile(navigationUri);
            newTile.Update(initialData);
            tiles.Add(newTile);
        }

        /// <summary>
        /// Puts the given non-null values on the tile.
        /// </summary>
        public void Update(ShellTileData data)
        {
            if (data.Title != null)
            {
                this.Data.Title = data.Title;
            }

            StandardTileData standard = data as StandardTileData;
            if (standard == null)
            {
                return;
            }

            if (standard.BackgroundImage != null)
            {
                this.Data.BackgroundImage = standard.BackgroundImage;
            }

            if (standard.Count != null)
            {
                this.Data.Count = standard.Count;
            }

            if (standard.BackTitle != null)
            {
                this.Data.BackTitle = standard.BackTitle;
            }

            if (standard.BackContent != null)
            {
                this.Data.BackContent = standard.BackContent;
            }

            if (standard.BackBackgroundImage != null)
            {
                this.Data.BackBackgroundImage = standard.BackBackgroundImage;
            }
        }

        /// <summary>
        /// Unpins a secondary tile; the main tile cannot be removed by the app.
        /// </summary>
        public void Delete()
        {
            if (tiles.IndexOf(this) == 0)
            {
                throw new InvalidOperationException("The application's main tile cannot be deleted.");
            }

            tiles.Remove(this);
        }

        /// <summary>
        /// Leaves only a fresh main tile (stand-in only: for tests).
        /// </summary>
        public static void Reset()
        {
            tiles.Clear();
            tiles.Add(new ShellTile(new Uri("/", UriKind.Relative)));
        }
    }
}
