/*
 * Shows a shared photo in a PhotoSharingWindow and downloads it into the PhotoSharingFileTemp.Juv
 * folder under TEMP. FileTransferBegin checks that the first entry's name stays inside that
 * folder, opens or reuses the window, and starts the download. OnProgress forwards progress for
 * that same path and remembers it once it reaches 100. ReceiveSingleSuccess then hands that file
 * to the window if it exists on disk. Closing the window invokes OnClose, which the owner uses to
 * drop this handler.
 */
using SharedClass;
using System;
using System.IO;
using ObreRen;
using VelroRen.Module;
using VelroRen.Module.FilesTransfer;
using static System.Net.Mime.MediaTypeNames;

namespace SL.FilesTransfer
{
    public class PhotoSharingHandler : IFileTransfer
    {
        public Action OnClose { get; set; }

        //缓存文件路径
        string FilePath = $"{Environment.GetEnvironmentVariable("TEMP")}\\PhotoSharingFileTemp.Juv\\";

        //图片窗口显示
        public PhotoSharingWindow sharingWindow;

        // 当前缓存文件名
        string currentFileKey;

        // 传输成功文件名
        string tranSuccessFileName;

        //文件路径_文件名
        string shareImageTempFileName;

        public void FileTransferBegin(FileTransferRequestInfo fileInfo)
        {
            // Only contents[0] is used. A name such as ..\x.png resolves outside the cache folder
            // and fails the check, so the request is ignored with no window and no download.
            if (!IsInsideFolder(FilePath, FilePath + fileInfo.contents[0].name))
            {
                return;
            }
            shareImageTempFileName = FilePath + fileInfo.contents[0].name;
            // OnProgress ignores any callback whose file name differs from this full path.
            currentFileKey = shareImageTempFileName;
            TransferMessageBox.UserCenter.msgBox?.Close();
            TransferMessageBox.CopySuccessMB.msgBox?.Close();
            // There is one window per handler: it is created on the first request, and later
            // requests only activate and update it.
            if (sharingWindow == null)
            {
                sharingWindow = new PhotoSharingWindow();
                sharingWindow.Closed += (s, e) =>
                 {
                     OnClose?.Invoke();
                 };
                sharingWindow.Show();
            }
            else
            {
                sharingWindow.Activate();
            }
            sharingWindow.UpdateImage(fileInfo);
            TccpLibHelper.Instance.DownloadFile(fileInfo.contents[0].uri, fileInfo.contents[0].name, fileInfo.contents[0].format, fileInfo.type,
                fileInfo.packageName, shareImageTempFileName, fileInfo.contents[0].id);
        }

        /// <summary>
        /// 文件接收进度
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="progress"></param>
        public void OnProgress(string fileName, int progress)
        {
            if (currentFileKey != fileName)
            {
                return;
            }
            if (sharingWindow == null)
            {
                return;
            }
            sharingWindow.OnProgress(fileName, progress);
            if (progress == 100)
            {
                // Only the last file to reach 100 is remembered, and ReceiveSingleSuccess uses
                // this value, not its own path argument.
                tranSuccessFileName = fileName;
            }
        }

        /// <summary>
        /// 文件传输完成
        /// </summary>
        public void OnTransferFinish()
        {
            return;
        }

        /// <summary>
        /// 判断路径是否位于指定文件夹内
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            try
            {
                var basePath = Path.GetFullPath(baseFolder);
                // The trailing separator stops a sibling folder such as PhotoSharingFileTemp.JuvX
                // from passing the prefix test. The comparison ignores case, and any path error
                // yields false.
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += Path.DirectorySeparatorChar;
                }
                var fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 删除文件缓存
        /// </summary>
        void ClearImages()
        {
            try
            {
                if (File.Exists(shareImageTempFileName))
                {
                    File.Delete(shareImageTempFileName);
                }
            }
            catch { }

        }

        /// <summary>
        /// 文件接收成功
        /// </summary>
        /// <param name="path"></param>
        public void ReceiveSingleSuccess(string path)
        {
            if (File.Exists(tranSuccessFileName))
            {
                sharingWindow?.FileTranSuccess(tranSuccessFileName);
            }
        }
    }

}
