/*
 * Receives file-transfer callbacks from TccpLibCallbackHelper and routes them by the request's
 * numeric type to one of three lazily created IFileTransfer handlers: types 2 and 6 go to photo
 * sharing, 3 and 4 to SeptumFileTransfer, and 5 to SeptumFileCopy. Init must run first, because it
 * makes the subscriptions; until then nothing is routed. A request JSON picks a handler and starts
 * it, and later progress callbacks are dispatched by the same type codes. The finish callback goes
 * to every handler that exists at that moment. Each handler's OnClose sets its field back to null,
 * so the next request builds a new handler.
 */
using SharedClass;
using System;
using System.Collections.Generic;
using System.IO;
using SL.FilesTransfer;
using ObreRen;
using ObreRen.Utils;
using VelroRen.Module;
using VelroRen.Module.FilesTransfer;
using VelroRen.Module.TCCP.Models.Local;

namespace SL.FilesTransfer
{
    internal class FileTransferDispatcher
    {
        /// <summary>
        /// The single shared instance is created eagerly, and the private constructor keeps other
        /// code from making more.
        /// </summary>
        public static FileTransferDispatcher Instance { get; private set; } = new FileTransferDispatcher();

        /// <summary>
        /// Holds the names of files still in progress. A name is added on its first progress below
        /// 100 and removed when that file reports 100. The list is null until the first progress
        /// callback creates it.
        /// </summary>
        public List<string> FileClearQueue;

        //文件传输处理类
        private IFileTransfer imageShareHandler;

        private IFileTransfer SeptumFileTransferHandler;

        private IFileTransfer SeptumFileCopyHandler;

        //CC文件路径
        string TranFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\PC Connection\\";

        //复制文件存储路径
        string CopyFilePath = Environment.GetEnvironmentVariable("TEMP") + "\\CopyFileTemp.Juv\\";

        //图片分享缓存路径
        string PhotoSharingFilePath = Environment.GetEnvironmentVariable("TEMP") + "\\PhotoSharingFileTemp.Juv\\";

        /// <summary>
        /// Holds the type of the most recent request passed to GetReceiveHandler, even when no
        /// handler is returned. It is static and is read by OnReceiveFileFinish.
        /// </summary>
        public static int TypeId = 0;

        public string OutDeleteFile = "";

        public delegate void OnDragEventCallbackEvent(DragEventModel model, string packageName, string fileInfoJson);
        public delegate void OnReceiverProgressCallbackEvent(string name, int progress);
        public delegate void OnSetOnReceiveFileFinishCallbackEvent();

        public event OnDragEventCallbackEvent OnDragEventCallback;
        public event OnReceiverProgressCallbackEvent OnReceiverProgressCallback;
        public event OnSetOnReceiveFileFinishCallbackEvent OnSetOnReceiveFileFinishCallback;

        private FileTransferDispatcher()
        {
        }

        /// <summary>
        /// 确保被调用
        /// </summary>
        public void Init()
        {
            // Calling Init again would add each subscription a second time, so every callback
            // would then run twice.
            TccpLibCallbackHelper.Instance.OnDragEventCallback += OnFileInfoSyncRequestEvent;
            TccpLibCallbackHelper.Instance.OnReceiverProgressCallback += OnReceiveProgress;
            TccpLibCallbackHelper.Instance.OnSetOnReceiveFileFinishCallback += OnReceiveFileFinish;
            TccpLibCallbackHelper.Instance.OnReceiveSingleSuccessCallback += ReceiveSingleSuccess;
            // The two temp folders go to NativeMethods.DeleteFilePath before InitFilePath runs, so
            // they are created again afterwards if missing. The desktop folder is only ever
            // created here.
            NativeMethods.DeleteFilePath(PhotoSharingFilePath);
            NativeMethods.DeleteFilePath(CopyFilePath);
            InitFilePath();
        }

        /// <summary>
        /// 文件接收成功
        /// </summary>
        /// <param name="path"></param>
        /// <param name="type"></param>
        private void ReceiveSingleSuccess(string path, int type)
        {
            // Only photo-sharing types 2 and 6 are forwarded, and success notices for other types
            // stop here.
            if (type == 2 || type == 6)
            {
                imageShareHandler?.ReceiveSingleSuccess(path);
            }
        }

        /// <summary>
        ///  建立CC图片下载文件夹、文件中转下载文件夹、文件复制存储文件夹
        /// </summary>
        void InitFilePath()
        {
            // Each folder is checked before it is created, so repeated calls only create what is
            // missing. Only IOException is caught: if one creation fails, the later folders are
            // skipped, and other exception types reach the caller.
            try
            {
                if (!Directory.Exists(TranFilePath))
                {
                    Directory.CreateDirectory(TranFilePath);
                }

                if (!Directory.Exists(CopyFilePath))
                {
                    Directory.CreateDirectory(CopyFilePath);
                }

                if (!Directory.Exists(PhotoSharingFilePath))
                {
                    Directory.CreateDirectory(PhotoSharingFilePath);
                }
            }
            catch (System.IO.IOException)
            {

            }
        }

        /// <summary>
        /// 设置回调：文件接收完成事件
        /// </summary>
        private void OnReceiveFileFinish()
        {
            // Every handler that currently exists gets the finish notice, whatever transfer type
            // actually finished.
            imageShareHandler?.OnTransferFinish();
            SeptumFileTransferHandler?.OnTransferFinish();
            SeptumFileCopyHandler?.OnTransferFinish();
            //文件传输完成回调
            if (TypeId == 1)
            {
                // The outward finish event fires only when TypeId is 1, the type that
                // GetReceiveHandler maps to no handler.
                OnSetOnReceiveFileFinishCallback?.Invoke();
            }
            Log.D("文件接收完成!");
        }

        /// <summary>
        /// 设置回调：文件接收进度回调
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="progress"></param>
        /// <param name="type"></param>
        private void OnReceiveProgress(string fileName, int progress, int type)
        {
            if (FileClearQueue == null)
            {
                FileClearQueue = new List<string>();
            }

            // For example, progress 40 for a.png adds it and a later 100 for a.png removes it. A
            // 100 with no earlier progress only logs, and Contains keeps a name from being added
            // twice.
            if (progress == 100)
            {
                if (FileClearQueue.Contains(fileName))
                {
                    FileClearQueue.Remove(fileName);
                }
                Log.D("——————{0}", fileName);
            }
            else
            {
                if (!FileClearQueue.Contains(fileName))
                {
                    FileClearQueue.Add(fileName);
                }
            }

            Log.D($"接收进度:{fileName} {progress}", ConsoleColor.Magenta);

            //文件中转回调
            if (type == 1)
            {
                // Type 1 progress goes to the OnReceiverProgressCallback subscribers rather than
                // to a handler.
                OnReceiverProgressCallback?.Invoke(fileName, progress);
            }

            //图片分享进度
            if (type == 2 || type == 6)
            {
                // The null-conditional calls drop progress that arrives before a handler exists or
                // after its OnClose has cleared it.
                imageShareHandler?.OnProgress(fileName, progress);
            }

            //共享文件、批量复制
            if (type == 3 || type == 4)
            {
                SeptumFileTransferHandler?.OnProgress(fileName, progress);
            }
            //批量复制
            if (type == 5)
            {
                SeptumFileCopyHandler?.OnProgress(fileName, progress);
            }
        }

        /// <summary>
        /// 接收文件信息
        /// </summary>
        private void OnFileInfoSyncRequestEvent(string fileInfoJson, string packageName)
        {
            // A type 1 request returns before the folders are prepared or anything is logged.
            var model = SharedClass.Json.ToObject<FileTransferRequestInfo>(fileInfoJson);

            if (model?.type == 1)
            {
                return;
            }

            // Folders are checked and created for every request that gets past the type-1 test,
            // before the payload is validated.
            InitFilePath();
            if (model == null)
            {
                Log.E($"[FileInfoSyncRequest] is null:{fileInfoJson}");
                return;
            }
            // A null contents list counts as zero entries, so null and empty lists are both logged
            // and dropped.
            if ((model.contents?.Count ?? 0) < 1)
            {
                Log.E($"[FileInfoSyncRequest] contents无数据!:{fileInfoJson}");
                return;
            }

            var handler = GetReceiveHandler(model.type);
            if (handler != null)
            {
                handler.FileTransferBegin(model);
            }
            else
            {
                Log.E($"[FileInfoSyncRequest] type参数错误或已被处理:{fileInfoJson}");
            }
        }

        /// <summary>
        /// 获取不同类型的文件传输类型的处理器
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        IFileTransfer GetReceiveHandler(int _type)
        {
            Log.D($"隔空传输类型  {_type}");
            // TypeId is set before any check, so an unknown type such as 7 still overwrites it and
            // then yields null.
            TypeId = _type;
            if (_type == 1)
            {
                return null;
            }
            if (_type == 2 || _type == 6)
            {
                // Each handler is created once and reused for later requests of its type until its
                // OnClose clears the field. Types 2 and 6 share one instance, and so do types 3
                // and 4.
                if (imageShareHandler == null)
                {
                    imageShareHandler = new PhotoSharingHandler()
                    {
                        OnClose = () =>
                        {
                            // Clearing the field makes the next photo request build a new handler
                            // and a new window.
                            imageShareHandler = null;
                            Log.D($"BBB", ConsoleColor.DarkBlue);
                        }
                    };
                }
                return imageShareHandler;
            }
            else if (_type == 3 || _type == 4)
            {
                if (SeptumFileTransferHandler == null)
                {
                    SeptumFileTransferHandler = new SeptumFileTransfer()
                    {
                        OnClose = () =>
                        {
                            SeptumFileTransferHandler = null;
                            Log.D($"CCC");
                        }
                    };
                }
                return SeptumFileTransferHandler;
            }
            else if (_type == 5)
            {
                if (SeptumFileCopyHandler == null)
                {
                    SeptumFileCopyHandler = new SeptumFileCopy()
                    {
                        OnClose = () =>
                        {
                            SeptumFileCopyHandler = null;
                            Log.D($"DDD", ConsoleColor.DarkBlue);
                        }
                    };
                }
                return SeptumFileCopyHandler;
            }
            return null;
        }
    }
}
