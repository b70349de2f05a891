/*
 * Marks one queued file send with the path and the video port it was sent with.
 */
using System;

namespace VelroRen.Module.TCCP.FileTransfer.Model
{
    class SendTask
    {
        public string path { get; set; }
        public uint videoPort { get; set; }
        public SendTask(String path, uint videoPort)
        {
            this.path = path;
            this.videoPort = videoPort;
        }
    }
}
