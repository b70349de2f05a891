/*
 * Receives phone files into a fixed folder under the TEMP directory so they can be copied. It
 * works like the desktop receiver: each requested file is checked to stay inside the folder,
 * queued with a FileTransferHandler built with true, and downloaded by TccpLibHelper under the id
 * the queue returns. Unlike that receiver, it calls NativeMethods.DeleteFilePath on the folder
 * before each batch, and its finish callback does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SL.FilesTransfer;
using SL.Views;
using ObreRen.Utils;

namespace VelroRen.Module.FilesTransfer
{
    class SeptumFileCopy : IFileTransfer
    {
        #region 文件传输
        FileTransferHandler fileTransferHandler = new FileTransferHandler(true);
        string BasePath = Environment.GetEnvironmentVariable("TEMP");
        string fileName = "CopyFileTemp.Juv";
        List<string> FileNames = new List<string>();
        /// <summary>
        /// Counts queued files across all batches of this instance, only for the log; it is never
        /// reset.
        /// </summary>
        private int i = 0;
        public Action OnClose { get; set; }

        /// <summary>
        /// Must be called from a thread with a synchronization context, because the work is
        /// scheduled on it.
        /// </summary>
        public void FileTransferBegin(FileTransferRequestInfo fileInfo)
        {
            Task.Factory.StartNew(() =>
            {
                fileTransferHandler.OnClose = () =>
                {
                    OnClose?.Invoke();
                };
                string savePath = BasePath + "\\" + fileName + "\\";
                fileTransferHandler.clearList();
                // Runs on the save folder before any file of the new batch is queued.
                NativeMethods.DeleteFilePath(savePath);
                foreach (FileRequestInfo file in fileInfo.contents)
                {
                    try
                    {
                        lock (FileCopyLock)
                        {
                            Log.D("{0}{1}{2}", file.uri, file.name, file.format);
                            //生成文件全路径
                            string namePath = savePath + file.name;
                            // Same rule as the desktop receiver: e.g. ..\x.txt resolves into TEMP
                            // itself and is skipped, and an empty name resolves to the folder
                            // itself and is skipped.
                            if (!IsInsideFolder(savePath, namePath))
                            {
                                Log.E("DownloadFile文件名无效:" + file.name);
                                continue;
                            }
                            //放进队列中
                            string playID = fileTransferHandler.AddFileQueue(new FileTransferModel { FilePath = savePath, FileSize = file.fileSize, DisplayName = file.name, FileKey = namePath });
                            i = i + 1;
                            Log.D($"{i}----{playID}----");
                            TccpLibHelper.Instance.DownloadFile(file.uri, file.name, file.format, fileInfo.type, fileInfo.packageName, playID, file.id);
                        }

                    }
                    catch (Exception e){ Log.E("DownloadFile出错:" + e.StackTrace); }                    
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

        }
        /// <summary>
        /// Static and separate from the desktop receiver's lock.
        /// </summary>
        private static Object FileCopyLock = new Object();

        /// <summary>
        /// The save path ends in a separator, so only entries strictly under CopyFileTemp.Juv pass
        /// the prefix check.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(folder);
            string full = Path.GetFullPath(path);
            return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// The name and progress are passed to the handler unchanged.
        /// </summary>
        public void OnProgress(string fileName, int progress)
        {
            Log.D("{0} {1}", fileName, progress);
            if (fileTransferHandler == null) return;
            fileTransferHandler.OnProgress(fileName, progress);
        }
        #endregion
        /// <summary>
        /// Does nothing in this receiver; the finish callback is not passed on to the handler.
        /// </summary>
        public void OnTransferFinish()
        {

        }
        /// <summary>
        /// Not supported by this receiver; it always throws.
        /// </summary>
        public void ReceiveSingleSuccess(string path)
        {
            throw new NotSupportedException();
        }

    }
}
