using System;
using System.IO;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace NORMEMEX.Helpers
{
    /// <summary>
    /// Reads files packed into the program as Avalonia resources (avares://NORMEMEX/Assets/...).
    /// </summary>
    public static class AssetsHelper
    {
        public static Bitmap LoadImageFromResource(Uri uri)
        {
            using var stream = AssetLoader.Open(uri);
            return new Bitmap(stream);
        }

        public static string LoadFileFromResource(Uri uri)
        {
            using var reader = new StreamReader(AssetLoader.Open(uri));
            return reader.ReadToEnd();
        }
    }
}
