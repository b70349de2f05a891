using System;
using SL.FilesTransfer;

namespace VelroRen.Module.FilesTransfer
{
    /// <summary>
    /// A receiver of the files the phone sends, one per transfer type.
    /// </summary>
    public interface IFileTransfer
    {
        Action OnClose { get; set; }

        void FileTransferBegin(FileTransferRequestInfo fileInfo);

        void OnProgress(string fileName, int progress);

        void OnTransferFinish();

        void ReceiveSingleSuccess(string path);
    }
}
