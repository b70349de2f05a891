/*
 * Receives files sent from the phone into a PC Connection folder on the desktop. FileTransferBegin
 * queues each requested file with a FileTransferHandler and skips names that would leave that
 * folder. It then asks TccpLibHelper to download the file under the id the queue returns. Progress
 * and finish callbacks go straight to the same handler, and the handler's close notice is passed
 * on through OnClose.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SL.FilesTransfer;
using SL.Views;
using ObreRen.Utils;
using VelroRen.Module.TCCP.FileTransfer;

namespace VelroRen.Module.FilesTransfer
{
    internal class SeptumFileTransfer : IFileTransfer
    {
        #region 文件传输
        /// <summary>
        /// Built with false, while the TEMP-folder copy receiver builds its handler with true.
        /// </summary>
        FileTransferHandler fileTransferHandler = new FileTransferHandler(false);
        string BasePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        string fileName = "PC Connection";
        public Action OnClose { get; set; }
        #endregion

        /// <summary>
        /// The work is scheduled on the calling thread's synchronization context, so this must be
        /// called from a thread that has one, such as the UI thread;
        /// TaskScheduler.FromCurrentSynchronizationContext throws otherwise.
        /// </summary>
        public void FileTransferBegin(FileTransferRequestInfo fileInfo)
        {
            Task.Factory.StartNew(() =>
            {
                fileTransferHandler.OnClose = () =>
                {
                    OnClose?.Invoke();
                };
                fileTransferHandler.clearList();
                Log.D($"当前文件数量 {fileInfo.contents.Count}");

                // Ends with a separator, e.g. Desktop\PC Connection\, and IsInsideFolder depends
                // on that.
                string savePath = BasePath + "\\"+ fileName+"\\";
                foreach (FileRequestInfo file in fileInfo.contents)
                {
                    try
                    {
                        lock (FileTransferLock)
                        {
                            Log.D("{0}{1}{2}", file.uri, file.name, file.format);
                            //生成文件全路径
                            string namePath = savePath + file.name;
                            // Example: report.pdf resolves inside the folder and is queued;
                            // ..\x.txt resolves to the desktop and is skipped, and an empty name
                            // resolves to the folder itself and is skipped too. A name with
                            // invalid path characters throws, and the catch logs it and moves on
                            // to the next file.
                            if (!IsInsideFolder(savePath, namePath))
                            {
                                Log.E("DownloadFile文件名无效:" + file.name);
                                continue;
                            }
                            //放进队列中
                            string playID = fileTransferHandler.AddFileQueue(new FileTransferModel { FilePath = savePath, FileSize = file.fileSize, DisplayName = file.name, FileKey = namePath });
                            //开始下载
                            TccpLibHelper.Instance.DownloadFile(file.uri, file.name, file.format, fileInfo.type, fileInfo.packageName, playID, file.id);
                        }

                    }
                    catch (Exception e) { Log.E("DownloadFile出错:" + e.Message); Log.E("DownloadFile出错:" + e.StackTrace); }
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Static, so it is shared by every instance of this class but not by the copy receiver,
        /// which has its own lock.
        /// </summary>
        private static Object FileTransferLock = new Object();

        /// <summary>
        /// Compares full paths by prefix, ignoring case. The folder path ends in a separator, so a
        /// sibling such as PC Connection2 cannot match; requiring a strictly longer path rules out
        /// the folder itself.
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

        public void OnTransferFinish()
        {
            if (fileTransferHandler == null) return;
            fileTransferHandler.OnTransferFinish();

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
