/*
 * Shows a small always-on-top window in the bottom-right corner of the primary screen that follows
 * one shared image being transferred to this machine. UpdateImage is called first with the
 * transfer request: it shows the thumbnail and works out the temp path where the file will land.
 * OnProgress then reveals and updates a percentage. FileTranSuccess loads the finished file into
 * the image control, puts it on the clipboard as a file drop, and raises ImageDownloadComplete.
 * The open, save and click handlers all act on the temp path set by UpdateImage and return early
 * if no file exists there.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ObreRen.Utils;
using VelroRen;

namespace SL.FilesTransfer
{
    /// <summary>
    /// Interaction logic for PhotoSharingWindow.xaml
    /// </summary>
    public partial class PhotoSharingWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string shareImageTempFileName;

        private string originalName;

        /// <summary>
        /// Folder the received file is expected in; it ends in a backslash so a bare name can be
        /// appended, e.g. "a.jpg" gives TEMP\PhotoSharingFileTemp.Juv\a.jpg.
        /// </summary>
        private string FilePath = System.Environment.GetEnvironmentVariable("TEMP") + "\\PhotoSharingFileTemp.Juv\\";

        /// <summary>
        /// UpdateImage sets this false and FileTranSuccess sets it true, each raising
        /// PropertyChanged so XAML bindings against this window refresh; the grid click opens the
        /// file only while it is true.
        /// </summary>
        public bool ImageDownloadComplete { get; set; }

        /// <summary>
        /// The shell opens a file by its extension, so only these are opened.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp", ".heic" };

        public PhotoSharingWindow()
        {
            InitializeComponent();
            // Width and Height are only known after InitializeComponent, so this must follow it;
            // the window sits 20 pixels in from the right edge and flush with the bottom of the
            // primary screen's full-screen client area.
            Left = SystemParameters.FullPrimaryScreenWidth - this.Width - 20;
            Top = SystemParameters.FullPrimaryScreenHeight - this.Height;

            // Pressing the left button anywhere on the window starts a drag that moves it.
            this.MouseLeftButtonDown += (s, e) => DragMove();
            // Binding to the window itself lets the XAML read ImageDownloadComplete directly.
            DataContext = this;
            Topmost = true;

            // Transfer type 6 selects the second prompt text; every other type gets the first.
            if (FileTransferDispatcher.TypeId == 6)
                textToBlock.Text = String.Format(App.CurrentApp.LanguageManager.GetLangString("PhotoSharingText2"));
            else
                textToBlock.Text = String.Format(App.CurrentApp.LanguageManager.GetLangString("PhotoSharingText1"));
        }

        public void OnProgress(string fileName, int progress)
        {
            // The progress panel stays hidden until the first progress report arrives.
            if (!this.progressPanel.IsVisible)
                this.progressPanel.Visibility = Visibility.Visible;
            this.progressTextBlock.Text = progress.ToString() + "%";
        }

        public void FileTranSuccess(string fileName)
        {
            try
            {
                System.Threading.Thread.Sleep(20);
                // GetBitmapImage returns null on any read or decode failure; turning that into an
                // IOException sends it to the catch below, which skips the clipboard and the
                // completion flag and only hides the progress panel.
                image.Source = GetBitmapImage(fileName) ?? throw new IOException("not an image: " + fileName);
                System.Windows.Forms.Clipboard.SetFileDropList(new StringCollection()
                {
                fileName
                });
                this.ImageDownloadComplete = true;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImageDownloadComplete"));
                this.progressPanel.Visibility = Visibility.Collapsed;
            }
            catch (IOException ex)
            {
                Log.E("PhotoSharingWindow FileTranSuccess: {0}", ex.Message);
                this.progressPanel.Visibility = Visibility.Collapsed;
            }
        }

        private BitmapImage GetBitmapImage(string imageFile)
        {
            // FileShare.ReadWrite lets the file be read even while another handle still has it
            // open for writing.
            using (BinaryReader binaryReader = new BinaryReader(File.Open(imageFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(imageFile);
                    byte[] numArray = binaryReader.ReadBytes((int)fileInfo.Length);
                    binaryReader.Close();
                    BitmapImage bitmapImage = new BitmapImage();
                    // OnLoad makes EndInit decode the whole image from the in-memory bytes, so
                    // decode errors are raised here, inside the try, rather than later on first
                    // display.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = new MemoryStream(numArray);
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
                catch (Exception ex)
                {
                }
            }
            // Reached only when reading or decoding threw inside the try.
            return null;
        }

        public void UpdateImage(FileTransferRequestInfo requestInfo)
        {
            if (requestInfo == null)
                return;
            // The first content entry's thumbnail is shown until the full file arrives.
            this.image.Source = DragAdorner.ConvertImage(requestInfo.contents[0].thumbnail);

            this.ImageDownloadComplete = false;
            string name = requestInfo.contents[0].name;
            // Keeps only the part after the last slash or backslash: "DCIM/Camera/a.jpg" has its
            // last separator at index 11, giving "a.jpg"; with no separator, -1 + 1 = 0 keeps the
            // whole name.
            name = name.Substring(name.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            this.shareImageTempFileName = this.FilePath + name;
            this.originalName = name;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImageDownloadComplete"));
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            try
            {
                // Only an existing file whose extension is in ImageExtensions is handed to the
                // shell, which opens it with the program associated with that extension.
                if (!File.Exists(this.shareImageTempFileName) || !IsImageFile(this.shareImageTempFileName))
                    return;
                Process.Start(new ProcessStartInfo()
                {
                    FileName = this.shareImageTempFileName,
                    UseShellExecute = true
                });
            }
            catch
            {
            }
        }

        private static bool IsImageFile(string fileName)
        {
            // The extension is lowercased first, so ".JPG" matches; a name without an extension
            // yields an empty string, which never matches.
            return Array.IndexOf(ImageExtensions, Path.GetExtension(fileName).ToLowerInvariant()) >= 0;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(this.shareImageTempFileName))
                return;
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "Image files (*.png;*.jpeg)|*.png;*.jpeg|All files (*.*)|*.*";
                // The default extension and suggested name come from the original name, so the
                // saved copy keeps its source format even though the filter lists only png and
                // jpeg.
                saveFileDialog.DefaultExt = Path.GetExtension(this.originalName); 
                saveFileDialog.FileName = this.originalName;

                if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                string fileName = saveFileDialog.FileName;
                // Passing true overwrites any existing file at the chosen path.
                File.Copy(this.shareImageTempFileName, fileName, true);
                // Explorer opens with the saved file selected, and WaitForExit blocks the UI
                // thread until that explorer process ends, before the window closes.
                Process.Start("explorer", "/select,\"" + fileName + "\"").WaitForExit();
                this.Close();
            }
            catch
            {
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the Open button, the grid click does nothing until the download has finished,
            // so the thumbnail stage cannot launch a partial file.
            if (!this.ImageDownloadComplete)
                return;
            try
            {
                if (!File.Exists(this.shareImageTempFileName) || !IsImageFile(this.shareImageTempFileName))
                    return;
                Process.Start(new ProcessStartInfo()
                {
                    FileName = this.shareImageTempFileName,
                    UseShellExecute = true
                });
            }
            catch
            {
            }
        }

        public Action OnClose { get; set; }

        public void FileTransferBegin()
        {
            this.Activate();
        }

        public void UpdateTransferFile()
        {
            this.UpdateImage(null);
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!File.Exists(this.shareImageTempFileName) || !IsImageFile(this.shareImageTempFileName))
                    return;
                Process.Start(new ProcessStartInfo()
                {
                    FileName = this.shareImageTempFileName,
                    UseShellExecute = true
                });
            }
            catch
            {
            }
        }
    }
}
