// Part of the stand-in for XNA on Windows Phone 7.1 (Microsoft.Xna.Framework, Microsoft.Xna.Framework.Media); not the real thing.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        /// <summary>
        /// Pumps XNA's events. The stand-in has no XNA audio or media players that raise any,
        /// so there is nothing to deliver.
        /// </summary>
        public static void Update()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// A picture of the phone's media library.
    /// </summary>
    public sealed class Picture
    {
        private readonly string filePath;

        internal Picture(string filePath)
        {
            this.filePath = filePath;
        }

        public Stream GetImage()
        {
            return File.OpenRead(this.filePath);
        }
    }

    /// <summary>
    /// The phone's media library; the pictures it holds are files that the device put there.
    /// </summary>
    public sealed class MediaLibrary
    {
        private static readonly Dictionary<string, string> pictureFiles = new Dictionary<string, string>();

        /// <summary>
        /// Gets the picture that another app shared under the token, or null when there is none.
        /// </summary>
        public Picture GetPictureFromToken(string token)
        {
            string filePath;
            return pictureFiles.TryGetValue(token, out filePath) ? new Picture(filePath) : null;
        }

        /// <summary>
        /// Puts a picture file in the library under a token (stand-in only: for the device and tests).
        /// </summary>
        public static void AddPicture(string token, string filePath)
        {
            pictureFiles[token] = filePath;
        }
    }
}
