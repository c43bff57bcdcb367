using System.IO;
using UnityEngine;

namespace NormeNo
{
    /// <summary>
    /// Banner pictures kept on disk by file name, so a banner can be shown without downloading its
    /// picture again.
    /// </summary>
    static class PictureCache
    {
        static string CacheDirectory
        {
            get { return Path.Combine(Application.temporaryCachePath, "normeno_pictures"); }
        }

        public static void Init()
        {
            Directory.CreateDirectory(CacheDirectory);
        }

        /// <summary>
        /// The full path of a cached picture, or null when it is not cached.
        /// </summary>
        public static string GetPathByFilename(string filename)
        {
            var path = Path.Combine(CacheDirectory, filename);
            return File.Exists(path) ? path : null;
        }

        public static void PutTextureWithFilename(string filename, Texture2D texture)
        {
            File.WriteAllBytes(Path.Combine(CacheDirectory, filename), texture.EncodeToPNG());
        }
    }
}
