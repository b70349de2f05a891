/*
 * Queues incoming downloads from drag events and runs them one at a time through the native
 * library, reporting progress over the local socket. TransferStart adds one DownloadTask per
 * dragged item and, if nothing is queued or running, starts the first. After that, each
 * progress-100 or failure callback starts the next one through ExecuteNextTask, under a lock on
 * downLoadQueue. Before each download the name is made valid for the file system and a free path
 * is picked in the save directory. A cancel callback from the library, or a call to
 * CancelFileTransfer, empties the queue and reports the end of the batch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelroRen.Module.IPC;
using VelroRen.Module.TCCP.FileTransfer.Model;
using VelroRen.Module.TCCP.Models.Local;
using ObreRen.Utils;
using SL.Views;
using SL.FilesTransfer;

namespace VelroRen.Module.TCCP.FileTransfer
{
    class FileTransferOutHelper
    {
        /// <summary>
        /// While false, the progress timer is never armed or stopped.
        /// </summary>
        private static bool TIMEOUT_SKIP = false;
        private static FileTransferOutHelper _instance = null;
        private static readonly object obj = new object();

        private const int WAIT_PROGRESS_TIME = 5;

        /// <summary>
        /// The lock is taken only while _instance is still null, and the inner check keeps
        /// concurrent first callers from creating two instances.
        /// </summary>
        public static FileTransferOutHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new FileTransferOutHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// True from the start of a download until the queue runs dry or is cleared; false with an
        /// empty queue means idle.
        /// </summary>
        private bool hasDownloadTask = false;
        private Queue<DownloadTask> downLoadQueue = new Queue<DownloadTask>();

        private int CountDownCount = WAIT_PROGRESS_TIME;
        private System.Threading.Timer ThreadTimer;


        public FileTransferOutHelper()
        {
            // Created disabled; StartTimer arms it with a one-second period.
            ThreadTimer = new Timer(new TimerCallback(ThreadMethod), null, -1, -1);

            // 注册单个接收成功回调
            TccpLibCallbackHelper.Instance.OnReceiveSingleSuccessCallback += Instance_OnFileSuccessCallback;
            // 注册接收失败回调
            TccpLibCallbackHelper.Instance.OnReceiveFailCallback += Instance_OnFileFailedCallback;
            // 执行接收进度回调
            FileTransferDispatcher.Instance.OnReceiverProgressCallback += Instance_OnReceiverProgressCallback;
            // Progress comes from FileTransferDispatcher, while success, failure and cancel come
            // from TccpLibCallbackHelper; only progress 100 and failure advance the queue.
            TccpLibCallbackHelper.Instance.OnSetOnFileTransferCancelCallback += SetOnFileTransferCancel;
        }

        private void Instance_OnFileSuccessCallback(string path, int type)
        {
        }

        /// <summary>
        /// reason is not checked, so every failure is shown as complete and the next task starts
        /// after one second.
        /// </summary>
        private void Instance_OnFileFailedCallback(string path, int reason)
        {
            //执行失败(reason 1: user cancel)-下一任务
            Log.D("Instance_OnFileFailedCallback--SendFileTransferOutProgress-100");
            LocalSocketClientHelper.Instance.SendFileTransferOutProgress(100);
            Task.Delay(1000).ContinueWith(_ =>
            {
                ExecuteNextTask();
            });
        }

        private void Instance_OnReceiverProgressCallback(string filename, int progress)
        {
            // Each value is forwarded; a 100 comes either from the dispatcher or as the synthetic
            // value from ThreadMethod.
            LocalSocketClientHelper.Instance.SendFileTransferOutProgress(progress);

            if (TIMEOUT_SKIP)
            {
                StopTimer();
            }

            if (progress == 100) //执行完成-下一任务
            {
                LocalSocketClientHelper.Instance.SendFileTransferOutProgress(100);
                // Advancing is deferred by 10 ms to a thread-pool task, so this callback returns
                // before the next native download is started.
                Task.Delay(10).ContinueWith(_ =>
                {
                    ExecuteNextTask();
                });
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <param name="type"></param>
        private void SetOnFileTransferCancel(int type)
        {
            // type is ignored: any cancel notification drops the whole queue and reports Finish.
            ClearAllTasks();
        }

        public void TransferStart(List<DragEventModel.DragEvent> fileList, String packageName, String saveDir)
        {
            lock (downLoadQueue)
            {
                // Checked before the new items are added, so a second drop while a download runs
                // only raises the batch count through AddNewTask.
                bool startRightNow = (downLoadQueue.Count == 0 && !hasDownloadTask);
                foreach (DragEventModel.DragEvent dragEvent in fileList)
                {
                    Log.D("----------- 入下载队列 ------------");
                    Log.D("uri:{0}, name:{1}, format:{2}, type:{3}, packagename:{4}, savePath:{5} ,id: {6}", dragEvent.uri, dragEvent.name, dragEvent.format, dragEvent.type, packageName, saveDir, dragEvent.id);
                    // Only uri, name, format, type and id come from the drag event; packageName
                    // and saveDir are shared by every item of this call.
                    DownloadTask task = new DownloadTask(dragEvent.uri, dragEvent.name, dragEvent.format, dragEvent.type, packageName, saveDir, dragEvent.id);
                    downLoadQueue.Enqueue(task);
                }
                if (startRightNow)
                {
                    Log.D("无下载任务，立即开始");
                    LocalSocketClientHelper.Instance.SendFileTransferOutStart(fileList.Count);
                    // Starts the first item at once; the rest wait for completion callbacks.
                    ExecuteDownloadTask();
                }
                else
                {
                    Log.D("已有下载任务，等待按序执行");
                    LocalSocketClientHelper.Instance.SendFileTransferOutAddNewTask(fileList.Count);
                }
            }
        }

        /// <summary>
        /// The caller must hold the lock on downLoadQueue. On an empty queue it returns false;
        /// otherwise it dequeues one task, works out its target path and hands it to the native
        /// download.
        /// </summary>
        private bool ExecuteDownloadTask()
        {
            Log.D("执行下载任务");
            if (downLoadQueue.Count == 0)
            {
                Log.D("执行下载任务 - 任务数为0, skip");
                return false;
            }
            else
            {
                hasDownloadTask = true;
                DownloadTask task = downLoadQueue.Dequeue();
                String fileName = ToLocalFileName(task.name);
                // saveDir is joined as it is, so it must end with a directory separator for the
                // file to land inside it.
                String fullPath = task.saveDir + fileName;
                Log.D("完整路径 {0}", fullPath);
                try
                {
                    // If this throws, fullPath keeps the unchecked saveDir plus file name and the
                    // download still goes ahead.
                    fullPath = RenameFile(task.saveDir, fileName);
                    Log.D("重命名完整路径 {0}", fullPath);
                }
                catch (Exception e)
                {
                    Log.E("renameFile fail {0}", e.StackTrace);
                }
                // The original, unsanitized name is passed next to the resolved path, and the type
                // argument is always 1 rather than task.type.
                TccpLibHelper.Instance.DownloadFile(task.uri, task.name, task.format, 1, task.packageName, fullPath, task.id);
                if (TIMEOUT_SKIP)
                {
                    StartTimer();
                }
                return true;
            }
        }

        /// <summary>
        /// Null or empty names come back unchanged. Each character that is invalid in a file name
        /// becomes '_', so "a:b.txt" gives "a_b.txt". A name made only of dots and spaces also has
        /// its dots replaced, so ".." gives "__".
        /// </summary>
        private static String ToLocalFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            if (name.Trim().Trim('.').Length == 0)
            {
                name = name.Replace('.', '_');
            }
            return name;
        }

        /// <summary>
        /// Recursive: while the path exists, "(1)" is put before the extension, so if report.pdf
        /// and report(1).pdf both exist the result is saveDir + report(1)(1).pdf. It returns the
        /// first path that does not exist.
        /// </summary>
        private String RenameFile(string saveDir, string originFileName)
        {
            String originFullPath = saveDir + originFileName;
            Log.D("RenameFile: {0}", originFullPath);
            if (System.IO.File.Exists(originFullPath))
            {
                String strExt = System.IO.Path.GetExtension(originFileName);
                // GetExtension returns the last dot and what follows it, or an empty string, so
                // "notes" becomes "notes(1)".
                string fileName = originFileName.Substring(0, originFileName.Length - strExt.Length) + "(1)";
                Log.D("fileName: {0} strExt:{1}", fileName, strExt);
                return RenameFile(saveDir, fileName + strExt);
            }
            else
            {
                return originFullPath;
            }
        }

        /// <summary>
        /// 执行下一个任务
        /// </summary>
        private void ExecuteNextTask()
        {
            // Holding the lock here covers ExecuteDownloadTask and keeps the flag and the queue
            // consistent with a concurrent TransferStart.
            lock (downLoadQueue)
            {
                if (ExecuteDownloadTask())
                {
                    Log.D("执行下一个下载任务");
                    LocalSocketClientHelper.Instance.SendFileTransferOutNewRound();
                }
                else
                {
                    Log.D("已经没有下载任务");
                    LocalSocketClientHelper.Instance.SendFileTransferOutFinish();
                    // Cleared after Finish is reported, so the next TransferStart begins a new
                    // batch.
                    hasDownloadTask = false;
                }
            }
        }

        public void ClearAllTasks()
        {
            lock (downLoadQueue)
            {
                Log.D("清除所有下载任务");
                hasDownloadTask = false;
                downLoadQueue.Clear();
                LocalSocketClientHelper.Instance.SendFileTransferOutFinish();
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It counts down from WAIT_PROGRESS_TIME once a
        /// second, and on the tick that finds 0, about six seconds after StartTimer, it reports a
        /// synthetic 100% so the queue moves on.
        /// </summary>
        private void ThreadMethod(object state)
        {
            if (CountDownCount == 0)
            {
                Log.D("等待下载进度超时,跳过开始下一个任务");
                Instance_OnReceiverProgressCallback("", 100);
            }
            CountDownCount--;
        }

        private void StartTimer()
        {
            Log.D("下载进度倒计时开始");
            ThreadTimer.Change(1000, 1000);
        }

        private void StopTimer()
        {
            // A due time of -1 disables the timer, and the count is restored for the next
            // download.
            ThreadTimer.Change(-1, 1000);
            CountDownCount = WAIT_PROGRESS_TIME;
        }

        /// <summary>
        /// 取消文件传输
        /// </summary>
        public void CancelFileTransfer()
        {
            Log.D("FileTransferOutHelper CancelFileTransfer");
            // The queue is cleared first, so a completion or failure callback that follows finds
            // nothing left to start and only reports Finish.
            ClearAllTasks();
            TccpLibHelper.Instance.CancelFileTransfer();
            // Invoke runs the lambda on the UI thread and blocks until it finishes, because
            // Application.Current.Windows is read there; only the first progress window found is
            // closed.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (Window item in Application.Current.Windows)
                {
                    if (item is FileTransferProgressWindow)
                    {
                        item.Close();
                        break;
                    }
                }
            }));
        }
    }
}
