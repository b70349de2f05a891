/*
 * Data shapes for a deserialized file-transfer request: a numeric type and a package name, plus a
 * list of entries that each describe one file or a text message.
 */
using System.Collections.Generic;

namespace SL.FilesTransfer
{
    public class FileTransferRequestInfo
    {
        public int type { get; set; }

        public string packageName { get; set; }

        /// <summary>
        /// The dispatcher drops a request whose list is null or empty, and the photo handler reads
        /// only the first entry.
        /// </summary>
        public List<FileRequestInfo> contents { get; set; }
    }

    public class FileRequestInfo
    {
        public string id;

        public int type { get; set; }

        public string thumbnail { get; set; }

        public string uri { get; set; }

        public string format { get; set; }

        public string name { get; set; }

        public long fileSize { get; set; }

        /// <summary>
        /// 文本消息传输
        /// </summary>
        public string textContent { get; set; }
    }
}
