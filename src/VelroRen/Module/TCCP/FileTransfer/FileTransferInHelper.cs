/*
 * Queues outgoing file sends and reports their progress over the local socket. TransferStart hands
 * every path to the native library at once and adds one SendTask per file, so the queue only
 * counts completions still to come, while hasSendTask marks a batch in progress. Progress and
 * failure callbacks from TccpLibCallbackHelper advance the queue by one entry per finished file
 * through ExecuteNextTask. ExecuteNextTask reports either a new round or, once the queue is empty,
 * the end of the batch. All queue access is done under a lock on sendQueue, and an optional timer
 * can fake a completion when progress stops arriving.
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

namespace VelroRen.Module.TCCP.FileTransfer
{
    class FileTransferInHelper
    {
        /// <summary>
        /// Gates the progress timeout: while it is false, StartTimer and StopTimer are never called
        /// and the timer stays disabled.
        /// </summary>
        private static bool TIMEOUT_SKIP = false;
        private static FileTransferInHelper _instance = null;
        private static readonly object obj = new object();

        private const int WAIT_PROGRESS_TIME = 5;
        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test stops two concurrent first callers from both constructing one.
        /// </summary>
        public static FileTransferInHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new FileTransferInHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set by the first dequeue of a batch and cleared only when ExecuteNextTask finds the
        /// queue empty or ClearAllTasks runs; false together with an empty queue means idle.
        /// </summary>
        private bool hasSendTask = false;
        private Queue<SendTask> sendQueue = new Queue<SendTask>();

        /// <summary>
        /// Seconds left before ThreadMethod fakes a completion; StopTimer resets it to
        /// WAIT_PROGRESS_TIME.
        /// </summary>
        private int CountDownCount = WAIT_PROGRESS_TIME;
        private System.Threading.Timer ThreadTimer;

        public FileTransferInHelper()
        {
            // Created disabled (due time and period -1); StartTimer arms it.
            ThreadTimer = new Timer(new TimerCallback(ThreadMethod), null, -1, -1);
            // Handlers are attached once, when Instance is first read; callbacks raised before
            // that point are not seen here.
            TccpLibCallbackHelper.Instance.OnSendFileProgressCallback += Instance_OnSendFileProgressCallback;
            TccpLibCallbackHelper.Instance.OnSendFailCallback += SendFileFail;
        }

		/// <summary>
		/// 发送文件
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="progress"></param>
		/// <param name="type">//0:発送された 1受信された</param>
		private void Instance_OnSendFileProgressCallback(String filename, int progress, int type)
        {
            // Every progress value is forwarded, including the synthetic 100 that comes from
            // ThreadMethod.
            LocalSocketClientHelper.Instance.SendFileTransferInProgress(progress);
            if (TIMEOUT_SKIP)
            {
                StopTimer();
            }
            if (progress == 100)
            {
                // Advancing runs on the thread pool after 10 ms, off the callback's thread;
                // ExecuteNextTask takes the queue lock itself.
                Task.Delay(10).ContinueWith(_ =>
                {
                    ExecuteNextTask();
                });
            }
        }

        private void SendFileFail(string path, int reason)
        {
            // A failed file is reported as 100% so that its progress completes on the other side,
            // and the queue advances after one second.
            LocalSocketClientHelper.Instance.SendFileTransferInProgress(100);
            Task.Delay(1000).ContinueWith(_ =>
            {
                ExecuteNextTask();
            });
        }

        public void TransferStart(String[] fileList, uint videoPort)
        {
            lock (sendQueue)
            {
                // Evaluated before anything is enqueued, so only a call that finds no queued and
                // no running work starts a batch; later calls just add to its count.
                bool startRightNow = (sendQueue.Count == 0 && !hasSendTask);
                foreach (String fullPath in fileList)
                {
                    Log.D("----------- 入发送队列 ------------");
                    Log.D("path:{0}, port:{1}", fullPath, videoPort);
                    SendTask task = new SendTask(fullPath, videoPort);
                    TccpLibHelper.Instance.SendFile(task.path, task.videoPort, 0, 0); //sendFile无返回值，判断是否成功由native预留的回调处理
                    sendQueue.Enqueue(task);
                }
                // Example: for an idle helper and three paths, the queue holds 3, Start(3) is
                // reported and ExecuteSendTask leaves 2. The first two 100% callbacks dequeue to 1
                // and then 0, with a NewRound each, and the third finds the queue empty and
                // reports Finish.
                if (startRightNow)
                {
                    Log.D("无发送任务，立即开始");
                    LocalSocketClientHelper.Instance.SendFileTransferInStart(fileList.Length);
                    ExecuteSendTask();
                }
                else
                {
                    Log.D("已有发送任务，等待按序执行");
                    LocalSocketClientHelper.Instance.SendFileTransferInAddNewTask(fileList.Length);
                }
            }
        }

        /// <summary>
        /// The caller must hold the lock on sendQueue, as TransferStart and ExecuteNextTask both
        /// do. On an empty queue it returns false without touching hasSendTask; otherwise it
        /// removes one entry, which stands for the file now awaited.
        /// </summary>
        private bool ExecuteSendTask()
        {
            Log.D("执行发送任务");
            if (sendQueue.Count == 0)
            {
                Log.D("执行发送任务 - 任务数为0, skip");
                return false;
            }
            else
            {
                hasSendTask = true;
                sendQueue.Dequeue();
                if (TIMEOUT_SKIP)
                {
                    StartTimer();
                }
                return true;
            }
        }

        /// <summary>
        /// 执行下一个任务
        /// </summary>
        private void ExecuteNextTask()
        {
            // The lock serializes this with TransferStart, so a batch added at the same time
            // either extends the current round or, if hasSendTask was just cleared, starts a new
            // one.
            lock (sendQueue)
            {
                if (ExecuteSendTask())
                {
                    Log.D("执行下一个发送任务");
                    LocalSocketClientHelper.Instance.SendFileTransferInNewRound();

                }
                else
                {
                    Log.D("已经没有发送任务");
                    LocalSocketClientHelper.Instance.SendFileTransferInFinish();
                    hasSendTask = false;
                }
            }
        }

        public void ClearAllTasks()
        {
            lock (sendQueue)
            {
                Log.D("清除所有发送任务");
                // Drops queued entries only; sends already handed to the native library are
                // stopped by CancelFileTransfer, not here.
                hasSendTask = false;
                sendQueue.Clear();
                LocalSocketClientHelper.Instance.SendFileTransferInFinish();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread once a second while armed. Starting from 5, it decrements
        /// on ticks 1 to 5, and on the sixth tick, about six seconds after StartTimer, it feeds a
        /// synthetic 100% to the progress handler.
        /// </summary>
        private void ThreadMethod(object state)
        {
            if (CountDownCount == 0)
            {
                Log.D("等待发送进度超时,跳过开始下一个任务");
                Instance_OnSendFileProgressCallback("", 100, 1);
            }
            CountDownCount--;
        }

        private void StartTimer()
        {
            Log.D("发送倒计时开始");
            ThreadTimer.Change(1000, 1000);
        }

        private void StopTimer()
        {
            // A due time of -1 disables the timer whatever the period, and the count is reset for
            // the next start.
            ThreadTimer.Change(-1, 1000);
            CountDownCount = WAIT_PROGRESS_TIME;
        }
        public void CancelFileTransfer()
        {
            Log.D("FileTransferInHelper CancelFileTransfer");
            // The local queue is cleared and Finish reported before the native cancel is
            // requested.
            ClearAllTasks();
            TccpLibHelper.Instance.CancelFileTransfer();
        }
    }
}
