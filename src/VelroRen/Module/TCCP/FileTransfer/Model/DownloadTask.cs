/*
 * Holds one queued download: the drag-event fields copied by FileTransferOutHelper.TransferStart,
 * plus the package name and save directory shared by that call. ExecuteDownloadTask reads every
 * field except type.
 */
namespace VelroRen.Module.TCCP.FileTransfer.Model
{
    class DownloadTask
    {
        public string uri { get; set; }
        public string name { get; set; }
        public string format { get; set; }
        public int type { get; set; }
        public string packageName { get; set; }
        public string saveDir { get; set; }
        public string id { get; set; }

        public DownloadTask(string uri, string name, string format, int type, string packageName, string saveDir, string id)
        {
            this.uri = uri;
            this.name = name;
            this.format = format;
            this.type = type;
            this.packageName = packageName;
            this.saveDir = saveDir;
            this.id = id;
        }
    }
}
