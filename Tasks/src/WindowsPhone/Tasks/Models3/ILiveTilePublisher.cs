using System;
using Microsoft.Phone.Shell;

namespace Telerik.WindowsPhone.Tasks.Models3
{
    /// <summary>
    /// Describes an object that owns one Start tile: it gives the tile's URI and identifier, builds
    /// its data, and creates, updates or deletes it.
    /// </summary>
    public interface ILiveTilePublisher
    {
        Uri TileUri { get; }

        string TileIdentificator { get; }

        StandardTileData CreateTileData();

        ShellTile GetTile();

        void CreateTile();

        void DeleteTile();

        bool UpdateTile();

        void DeleteTileData();
    }
}
