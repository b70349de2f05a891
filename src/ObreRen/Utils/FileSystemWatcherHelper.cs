/*
 * One shared instance keeps a list of watchers: StartWatcher first disposes those from an earlier
 * call and then adds one per ready fixed drive, and StopWatcher turns them all off and empties the
 * list.
 */
using System.Collections.Generic;
using System.IO;

namespace ObreRen.Utils
{
    /// <summary>
    /// Watches the fixed drives for files that match a pattern and logs each one created.
    /// </summary>
    public class FileSystemWatcherHelper
    {
        public static FileSystemWatcherHelper Instance { get; } = new FileSystemWatcherHelper();

        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        public void StartWatcher(string pattern)
        {
            StopWatcher();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Removable, network and not-ready drives get no watcher, so a drive with no disk
                // in it is skipped.
                if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                {
                    continue;
                }
                // IncludeSubdirectories extends the watch to the whole drive, and only file-name
                // changes are reported, which covers creation.
                FileSystemWatcher watcher = new FileSystemWatcher(drive.RootDirectory.FullName, pattern)
                {
                    IncludeSubdirectories = true,
                    NotifyFilter = NotifyFilters.FileName
                };
                watcher.Created += (s, e) => Log.D("FileSystemWatcher created {0}", e.FullPath);
                watcher.EnableRaisingEvents = true;
                watchers.Add(watcher);
            }
        }

        public void StopWatcher()
        {
            foreach (FileSystemWatcher watcher in watchers)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
            watchers.Clear();
        }
    }
}
