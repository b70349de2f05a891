/*
 * Checks file transfer in both directions against a fresh folder per test. Files given to
 * FileTransferInHelper must show up in the phone folder with the same contents. Drag events given
 * to FileTransferOutHelper must be downloaded into a target folder. The outbound test listens to
 * TccpLibCallbackHelper's single-success event to learn which files landed and in what order. It
 * expects a clash with an existing name to get a numbered suffix, a slash in the drag name to
 * become an underscore, and a failed item not to stop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SL.FilesTransfer;
using VelroRen.Module;
using VelroRen.Module.TCCP.FileTransfer;
using VelroRen.Module.TCCP.Models.Local;
using Xunit;

namespace VelroRen.Tests
{
    /// <summary>
    /// Files moved between this PC and the phone through the TCCP stand-in.
    /// </summary>
    public class FileTransferTests : IDisposable
    {
        /// <summary>
        /// Created per test instance, so TEMP, the desktop and the phone folder point somewhere new
        /// for each test; Dispose deletes it again.
        /// </summary>
        private readonly TestFolder folder = new TestFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void FilesDroppedOnThePhoneWindowArriveOnThePhone()
        {
            string first = folder.Write("pc/report.txt", "report");
            string second = folder.Write("pc/notes.txt", "notes");

            FileTransferInHelper.Instance.TransferStart(new[] { first, second }, 0);

            // Waits only for the last file and then reads both. WaitFor gives up after ten seconds
            // without failing, so a missing file shows up as a failed read rather than a hang.
            TestFolder.WaitFor(() => File.Exists(Path.Combine(folder.Phone, "notes.txt")));
            Assert.Equal("report", File.ReadAllText(Path.Combine(folder.Phone, "report.txt")));
            Assert.Equal("notes", File.ReadAllText(Path.Combine(folder.Phone, "notes.txt")));
        }

        [Fact]
        public void FilesDraggedOutOfThePhoneDownloadOneAfterAnotherUnderFreeNames()
        {
            string photo = folder.Write("phone/photo{v2}.jpg", "photo");
            string memo = folder.Write("phone/memo.txt", "memo");
            string target = folder.Dir("explorer") + "/";
            // Takes the photo's own name in advance, so the download must choose a free one; this
            // older file must come through untouched.
            File.WriteAllText(target + "photo{v2}.jpg", "older photo");
            List<string> arrived = new List<string>();
            TccpLibCallbackHelper.OnReceiveSingleSuccessCallbackEvent record = (path, type) => arrived.Add(path);
            TccpLibCallbackHelper.Instance.OnReceiveSingleSuccessCallback += record;
            try
            {
                FileTransferDispatcher.Instance.Init();
                FileTransferOutHelper.Instance.TransferStart(new List<DragEventModel.DragEvent>
                {
                    new DragEventModel.DragEvent(5, "jpg", "photo{v2}.jpg", null, 0, photo, "1"),
                    // Gone from the phone: its download fails and the queue goes on.
                    new DragEventModel.DragEvent(4, "txt", "gone.txt", null, 0, Path.Combine(folder.Phone, "gone.txt"), "3"),
                    new DragEventModel.DragEvent(4, "txt", "to do/memo.txt", null, 0, memo, "2"),
                }, "com.example.files", target);

                // Only two of the three queued items can succeed, so the wait ends at two arrivals
                // or after ten seconds.
                TestFolder.WaitFor(() => arrived.Count == 2);
            }
            finally
            {
                // The callback helper is one shared instance, so the handler must come off before
                // later tests raise the same event.
                TccpLibCallbackHelper.Instance.OnReceiveSingleSuccessCallback -= record;
            }
            // The photo was queued first and must be reported first, which checks that downloads
            // complete one after another.
            Assert.Equal(new[] { target + "photo{v2}(1).jpg", target + "to do_memo.txt" }, arrived);
            Assert.Equal("photo", File.ReadAllText(target + "photo{v2}(1).jpg"));
            Assert.Equal("older photo", File.ReadAllText(target + "photo{v2}.jpg"));
            Assert.Equal("memo", File.ReadAllText(target + "to do_memo.txt"));
        }
    }
}
