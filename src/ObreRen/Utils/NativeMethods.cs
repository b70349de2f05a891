using System;
using System.IO;

namespace ObreRen.Utils
{
    public static class NativeMethods
    {
        /// <summary>
        /// Empties the folder of its files and subfolders and keeps the folder itself. A missing
        /// folder, or an entry that is locked, is passed over.
        /// </summary>
        public static void DeleteFilePath(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            foreach (string entry in Directory.GetFileSystemEntries(folder))
            {
                try
                {
                    if (Directory.Exists(entry))
                    {
                        Directory.Delete(entry, true);
                    }
                    else
                    {
                        File.Delete(entry);
                    }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Log.E("DeleteFilePath {0}: {1}", entry, e.Message);
                }
            }
        }
    }
}
