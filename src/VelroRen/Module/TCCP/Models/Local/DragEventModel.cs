/*
 * Describes a drag from the remote side: its type and package name, plus one DragEvent per dragged
 * item.
 */
using System;
using System.Collections.Generic;

namespace VelroRen.Module.TCCP.Models.Local
{
    public class DragEventModel
    {
        public List<DragEvent> contents { get; set; }
        public int type { get; set; }
        public String packageName { get; set; }

        /// <summary>
        /// FileTransferOutHelper reads uri, name, format, type and id; fileSize and thumbnail are
        /// set by the constructor but not copied into a DownloadTask.
        /// </summary>
        public class DragEvent
        {
            public DragEvent(long fileSize, String format, String name, String thumbnail, int type, String uri, String id)
            {
                this.fileSize = fileSize;
                this.format = format;
                this.name = name;
                this.thumbnail = thumbnail;
                this.type = type;
                this.uri = uri;
                this.id = id;
            }
            public long fileSize { get; set; }
            public String format { get; set; }
            public String name { get; set; }
            public String thumbnail { get; set; }
            public int type { get; set; }
            public String uri { get; set; }
            /// <summary>
            /// Not set by the constructor, so it stays null unless assigned through the property.
            /// </summary>
            public String textContent { get; set; }
            public String id { get; set; }
        }
    }
}
