/*
 * Builds file paths inside the app's personal folder for the shared IFileHelper interface.
 */
using Android.App;
using Android.Content;
using System.IO;

namespace TransportMap.Droid
{
    class FileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename)
        {
            string docsLocation = LocalPath;
            return Path.Combine(docsLocation, filename);
        }

        /// <summary>
        /// Static so other platform code can read the same folder without an instance.
        /// </summary>
        public static string LocalPath => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
    }
}
