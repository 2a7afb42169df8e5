// Part of the stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone.Shell tiles); not the real thing.
// The Start screen is a list: the app's main tile is always on it, secondary tiles come and go. As
// the phone keeps its Start screen when the app closes, the list is kept in a file in the user's
// profile, beside the ProtectedData key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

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
            if (!File.Exists(StoreFile))
            {
                Reset();
                return;
            }

            foreach (KeyValuePair<Uri, StandardTileData> stored in JsonSerializer.Deserialize<List<KeyValuePair<Uri, StandardTileData>>>(File.ReadAllText(StoreFile)))
            {
                ShellTile tile = new ShellTile(stored.Key);
                tile.Data = stored.Value;
                tiles.Add(tile);
            }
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
            Save();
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
                Save();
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

            Save();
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
            Save();
        }

        /// <summary>
        /// Leaves only a fresh main tile, and forgets the kept Start screen (stand-in only: for tests).
        /// </summary>
        public static void Reset()
        {
            tiles.Clear();
            tiles.Add(new ShellTile(new Uri("/", UriKind.Relative)));
            if (File.Exists(StoreFile))
            {
                File.Delete(StoreFile);
            }
        }

        private static string StoreFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WindowsPhoneStandIn", "tiles.json"); }
        }

        /// <summary>
        /// Writes the tiles, the main tile first, with what each shows.
        /// </summary>
        private static void Save()
        {
            List<KeyValuePair<Uri, StandardTileData>> stored = new List<KeyValuePair<Uri, StandardTileData>>();
            foreach (ShellTile tile in tiles)
            {
                stored.Add(new KeyValuePair<Uri, StandardTileData>(tile.NavigationUri, tile.Data));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
            File.WriteAllText(StoreFile, JsonSerializer.Serialize(stored));
        }
    }
}
