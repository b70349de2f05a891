/*
 * Tracks the files of one receive batch and shows their progress in one FileTransferProgressWindow,
 * opened on the UI thread at the first progress. A handler built for copying also puts the
 * finished files onto the clipboard and says so once every queued file has reached 100, since its
 * receiver never passes the finish callback on. Both close the window once per batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using SL.Views;
using VelroRen.Module.FilesTransfer;

namespace SL.FilesTransfer
{
    public class FileTransferModel
    {
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public string DisplayName { get; set; }
        public string FileKey { get; set; }
    }

    public class FileTransferHandler
    {
        private readonly bool copy;
        // FileKey -> progress of that file
        private readonly Dictionary<string, int> progresses = new Dictionary<string, int>();
        private FileTransferProgressWindow progressWindow;

        public Action OnClose { get; set; }

        public FileTransferHandler(bool copy)
        {
            this.copy = copy;
        }

        public void clearList()
        {
            lock (progresses)
            {
                progresses.Clear();
            }
        }

        /// <summary>
        /// Queues the file and returns its FileKey, the path it is saved to.
        /// </summary>
        public string AddFileQueue(FileTransferModel model)
        {
            lock (progresses)
            {
                progresses[model.FileKey] = 0;
            }
            return model.FileKey;
        }

        public void OnProgress(string savePath, int progress)
        {
            int done;
            int total;
            double overall;
            lock (progresses)
            {
                if (!progresses.ContainsKey(savePath))
                {
                    return;
                }
                progresses[savePath] = progress;
                total = progresses.Count;
                done = progresses.Values.Count(p => p >= 100);
                overall = progresses.Values.Average();
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (progressWindow == null)
                {
                    progressWindow = new FileTransferProgressWindow();
                    progressWindow.Closed += (s, e) =>
                    {
                        progressWindow = null;
                        OnClose?.Invoke();
                    };
                    progressWindow.Show();
                }
                progressWindow.UpdateProgress($"{done}/{total}", overall);
            });
            if (copy && done == total)
            {
                OnTransferFinish();
            }
        }

        /// <summary>
        /// Runs after the work already queued on the UI thread, so a receiver that queues its batch
        /// there has queued every file first; the first run closes the window, later ones find none.
        /// </summary>
        public void OnTransferFinish()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (progressWindow == null)
                {
                    return;
                }
                if (copy)
                {
                    StringCollection files = new StringCollection();
                    lock (progresses)
                    {
                        if (progresses.Values.Any(p => p < 100))
                        {
                            return;
                        }
                        files.AddRange(progresses.Keys.ToArray());
                    }
                    Clipboard.SetFileDropList(files);
                    TransferMessageBox.CopySuccessMB.Show();
                }
                progressWindow.FileTransferCompleted();
            }));
        }
    }
}
