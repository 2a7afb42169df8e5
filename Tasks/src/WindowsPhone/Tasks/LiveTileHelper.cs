using System;
using Microsoft.Phone.Shell;
using Telerik.WindowsPhone.Tasks.Models3;

namespace Telerik.WindowsPhone.Tasks
{
    public class LiveTileHelper
    {
        public LiveTileHelper() { }
        public ILiveTilePublisher Publisher { get; set; }

        public ShellTile GetTile()
        {
            foreach (ShellTile tile in ShellTile.ActiveTiles)
            {
                // A tile belongs to the publisher when its navigation URI ends with its ident=
                // TileIdentificator, so that task 1 does not take the tile of task 12.
                if (tile.NavigationUri.ToString().EndsWith("ident=" + Publisher.TileIdentificator))
                {
                    return tile;
                }
            }

            return null;
        }

        public void CreateTile()
        {
            // An existing tile is removed first, since a second tile with the same URI cannot be
            // created.
            if (Publisher.GetTile() != null)
            {
                DeleteTile();
            }

            ShellTile.Create(Publisher.TileUri, Publisher.CreateTileData());
        }

        public void DeleteTile()
        {
            ShellTile tile = Publisher.GetTile();

            if (tile != null)
            {
                // The tile goes first: each publisher keeps its images while its tile is pinned.
                tile.Delete();
                Publisher.DeleteTileData();
            }
        }

        /// <summary>
        /// Returns false, changing nothing, when no matching tile is pinned.
        /// </summary>
        public bool UpdateTile()
        {
            ShellTile tile = GetTile();

            if (tile != null)
            {
                tile.Update(Publisher.CreateTileData());

                return true;
            }

            return false;
        }
    }
}
