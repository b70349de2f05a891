/*
 * Runs a drag-and-drop out of the phone window into the desktop by opening a click-through,
 * screen-sized topmost window that starts a system file drag of an empty placeholder file and
 * finds where it was dropped. DragWatcher creates that hidden placeholder in the temp folder and
 * watches every logical drive for a new file with the same name. ShowWindow keeps a single static
 * window instance. Once that window has rendered, it draws a thumbnail-and-count adorner that
 * follows the cursor and runs the blocking drag. It then waits briefly for the watcher and passes
 * the drop folder to OnDragDrop.
 */
using SharpVectors.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using ObreRen.Constant.UI;
using ObreRen.Utils;
using System.Threading;
using VelroRen.Module;
using VelroRen.Module.TCCP.Models.Local;

namespace VelroRen.Views
{
    /// <summary>
    /// Finds where a file drag ended by watching for a copy of a known file name to appear anywhere
    /// on the local drives. Call Start before the drag and Dispose after it.
    /// </summary>
    public class DragWatcher : IDisposable
    {
        /// <summary>
        /// Set from the watcher's Created handler, which FileSystemWatcher raises on a thread-pool
        /// thread, so readers may see it change asynchronously.
        /// </summary>
        public bool IsDropping { get; private set; }
        public string DropPath { get; set; }
        public string DragSourceFullName { get; private set; }
        private List<FileSystemWatcher> fileSystemWatchers;
        public void Start(string dragSourceName)
        {
            // Only the file-name part is kept, so a caller's directory is dropped and the
            // placeholder always lives directly in the temp folder.
            dragSourceName = Path.GetFileName(dragSourceName);
            DragSourceFullName = Path.GetTempPath() + dragSourceName;
            if (!File.Exists(DragSourceFullName))
            {
                // The placeholder is an empty file; the drag only needs a real path to offer as
                // FileDrop data.
                File.Create(DragSourceFullName).Close();
            }
            FileInfo info = new FileInfo(DragSourceFullName);
            if (info.Exists)
            {
                // Assigning Hidden replaces all other attributes on the file rather than adding to
                // them.
                info.Attributes = FileAttributes.Hidden;
            }
            IsDropping = false;
            DropPath = "";
            // Watchers are built once per instance; a second Start resets the drop state and
            // placeholder but keeps the existing watchers and their filter.
            if (fileSystemWatchers != null) return;
            fileSystemWatchers = new List<FileSystemWatcher>();
            var drivers = Directory.GetLogicalDrives();
            foreach (var driver in drivers)
            {
                // Drives that report as logical but are not present, such as empty removable
                // drives, are skipped because a watcher needs an existing path.
                if (Directory.Exists(driver))
                {
                    FileSystemWatcher watcher = new FileSystemWatcher();
                    watcher.Filter = dragSourceName;
                    // Only file-name changes are watched, and the Filter matches the exact
                    // placeholder name, so Created fires when a file of that name appears in any
                    // subfolder.
                    watcher.NotifyFilter = NotifyFilters.FileName;
                    watcher.Created += FileWatcherCreated;
                    watcher.IncludeSubdirectories = true;
                    watcher.Path = driver;
                    watcher.EnableRaisingEvents = true;
                    fileSystemWatchers.Add(watcher);
                }
            }
        }

        private void FileWatcherCreated(object sender, FileSystemEventArgs e)
        {
            DropPath = e.FullPath;
            IsDropping = true;
        }

        public void Dispose()
        {
            if (fileSystemWatchers is null) return;
            foreach (var watcher in fileSystemWatchers)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Created -= FileWatcherCreated;
                watcher.Dispose();
            }
            fileSystemWatchers.Clear();
            fileSystemWatchers = null;
            // Removes the copy that landed at the drop target as well as the placeholder; DropPath
            // is empty when nothing was dropped, and TryDeleteFile then finds no file and returns.
            TryDeleteFile(DropPath);
            TryDeleteFile(DragSourceFullName);
        }

        /// <summary>
        /// Delete failures, such as a file still locked by the shell, are swallowed so cleanup
        /// never throws.
        /// </summary>
        private void TryDeleteFile(string fileName)
        {
            if (!File.Exists(fileName)) return;
            try
            {
                File.Delete(fileName);
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// DragDropTopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DragDropTopWindow : Window
    {
        /// <summary>
        /// Extended-style bit ORed into the window's existing style in the SourceInitialized
        /// handler.
        /// </summary>
        private const int WsExTransparent = 0x00000020;
        private const int GwlExstyle = (-20);
        /// <summary>
        /// Two 32-bit integers in order, matching the layout GetCursorPos fills in by reference.
        /// </summary>
        private struct PInPoint
        {
            public int X;
            public int Y;

            public PInPoint(int x, int y)
            {
                X = x;
                Y = y;
            }

            public PInPoint(double x, double y)
            {
                X = (int)x;
                Y = (int)y;
            }

            public Point GetPoint(double xOffset = 0, double yOffset = 0)
            {
                return new Point(X + xOffset, Y + yOffset);
            }

            public Point GetPoint(Point offset)
            {
                return new Point(X + offset.X, Y + offset.Y);
            }
        }
        [DllImport("user32")]
        static extern uint SetWindowLong(IntPtr hwnd, int nIndex, uint dwNewLong);

        [DllImport("user32")]
        static extern uint GetWindowLong(IntPtr hwnd, int nIndex);

        [DllImport("user32.dll")]
        static extern void GetCursorPos(ref PInPoint p);

        [DllImport("user32")]
        static extern int mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);
        const int MOUSEEVENTF_MOVE = 0x0001; //移动光标
        /// <summary>
        /// Preview drawn above the window: a 96x96 thumbnail with a rounded count badge at its
        /// top-right corner.
        /// </summary>
        class DragAdorner : Adorner
        {
            public Point CenterOffset;
            public const int PREVIEW_WIDTH = 96;
            public const int PREVIEW_HEIGHT = 96;
            public Rect iconRect = new Rect(0, 0, PREVIEW_WIDTH, PREVIEW_HEIGHT);
            public BitmapImage image;

            private FormattedText text;
            private Point textPoint;
            private SolidColorBrush badgeBrush = new SolidColorBrush(Color.FromRgb(0x3C, 0x6C, 0xFB));
            /// <summary>
            /// With 96 the badge is at x 78, y -(18 - 8) = -10, 34 wide and 24 high, so it sticks
            /// out above the thumbnail.
            /// </summary>
            public Rect badgeRect = new Rect(PREVIEW_WIDTH - 18, -(18 - PREVIEW_WIDTH / 12), 34, 24);
            public DragAdorner(UIElement adornedElement, DragEventModel model) : base(adornedElement)
            {
                // Needs at least one item: only the first item's Base64 thumbnail is decoded and
                // shown.
                var list = model.contents;
                var buffer = Convert.FromBase64String(list[0].thumbnail);
                image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = new MemoryStream(buffer);
                image.EndInit();
                string number = "";
                // The text x-offset shifts left as the label widens. For 5 items it is 96 - 7 =
                // 89, for 42 items 85, and at 100 or more the label is "99+" at 81. The y offset
                // is always -96 / 12 = -8.
                if (list.Count >= 100)
                {
                    number = "99+";
                    textPoint = new Point(PREVIEW_WIDTH - 15, -PREVIEW_WIDTH / 12);
                }
                else
                {
                    number = list.Count.ToString();
                    if (list.Count < 10)
                    {
                        textPoint = new Point(PREVIEW_WIDTH - 7, -PREVIEW_WIDTH / 12);
                    }
                    else
                    {
                        textPoint = new Point(PREVIEW_WIDTH - 11, -PREVIEW_WIDTH / 12);
                    }
                }
                text = new FormattedText(
    number,
    System.Globalization.CultureInfo.GetCultureInfo("en-us"),
    FlowDirection.LeftToRight,
    new Typeface("Verdana"),
    15,
    Brushes.White);
                // Integer arithmetic gives (-144, -144); the feedback handler adds this to the
                // cursor position to place the adorner.
                CenterOffset = new Point(-PREVIEW_WIDTH * 3 / 2, -PREVIEW_WIDTH * 3 / 2);
            }


            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.DrawImage(image, iconRect);
                drawingContext.DrawRoundedRectangle(badgeBrush, null, badgeRect, 10, 10);
                drawingContext.DrawText(text, textPoint);
            }
        }

        public delegate void DragDropEvent(DragEventModel model, string packageName, string fileInfoJson, string dropPath);
        public event DragDropEvent OnDragDrop;

        DragAdorner myAdornment;

        PInPoint pointRef;

        public double phoneWindowWidth;
        public double phoneWindowHeight;
        public double phoneWindowLeft;
        public double phoneWindowTop;

        public DragEventModel model;
        public string packageName;
        public string fileInfoJson;
        public string tempDropFilePath;

        private bool dropInPhoneWindow = true;

        /// <summary>
        /// Only one drag window exists at a time; ShowWindow closes any previous one, and the drag
        /// handler closes it when done.
        /// </summary>
        static DragDropTopWindow window;
        public static void ShowWindow(double width, double height, double left, double top,
            DragEventModel model, string packageName, DragDropEvent onDragDrop, string fileInfoJson)
        {
            if (window != null)
            {
                window.Close();
                window = null;
            }
            // Fields are filled before Show because ContentRendered, which runs the drag, reads
            // model, packageName and fileInfoJson.
            window = new DragDropTopWindow();
            window.Topmost = true;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.phoneWindowWidth = width;
            window.phoneWindowHeight = height;
            window.phoneWindowTop = top;
            window.phoneWindowLeft = left;
            window.model = model;
            window.packageName = packageName;
            window.OnDragDrop = onDragDrop;

            // The window covers the screen so the adorner can be drawn wherever the cursor goes
            // during the drag.
            window.Width = ObreRen.Utils.ScreenHelper.GetScreenWidth();
            window.Height = ObreRen.Utils.ScreenHelper.GetScreenHeight();
            window.Left = -100;
            window.Top = -100;
            window.fileInfoJson = fileInfoJson;
            window.Show();

            // Ensures an empty "<first item name>.in" file exists in the TEMP folder and keeps its
            // path on the window.
            window.tempDropFilePath = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), Path.GetFileName(model.contents[0].name) + ".in");
            if (!File.Exists(window.tempDropFilePath))
            {
                File.Create(window.tempDropFilePath).Close();
            }
        }
        public DragDropTopWindow()
        {
            InitializeComponent();
            SourceInitialized += (d, e) =>
            {
                // The handle exists only from SourceInitialized onward, which is why the style
                // change is made here and not earlier in the constructor.
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                uint extendedStyle = GetWindowLong(hwnd, GwlExstyle);
                SetWindowLong(hwnd, GwlExstyle, extendedStyle | WsExTransparent);
            };
            this.Loaded += new RoutedEventHandler(DragDropTopWindow_Loaded);
            this.ContentRendered += DragDropTopWindow_ContentRendered;
        }

        /// <summary>
        /// Runs the whole drag once the window is visible. DoDragDrop blocks until the drop or
        /// cancel, and the rest of this method then cleans up and reports the target.
        /// </summary>
        private void DragDropTopWindow_ContentRendered(object sender, EventArgs e)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.RootView);
            myAdornment = new DragAdorner(layer, model);
            layer.Add(myAdornment);

            DataObject data = new DataObject();
            DragWatcher dragWatcher = new DragWatcher();
            // The placeholder is named after the first item plus ".temp", so the file that shows
            // up at the target carries that name too.
            dragWatcher.Start(model.contents[0].name + ".temp");
            string[] paths = { dragWatcher.DragSourceFullName };
            string targetPath = "";
            data.SetData(DataFormats.FileDrop, paths);
            DragDrop.AddGiveFeedbackHandler(this, DragDropTopWindow_PreviewGiveFeedback);
            try
            {
                // Sends a one-pixel relative mouse move just before the drag starts.
                mouse_event(MOUSEEVENTF_MOVE, 1, 1, 0, 0);
                DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
                // The shell may create the dropped file after DoDragDrop returns, so the watcher
                // is given up to 500 ms to report it.
                SpinWait.SpinUntil(() => dragWatcher.IsDropping, 500);
                dragWatcher.Dispose();
                layer.Remove(myAdornment);
                window?.Close();
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(true, "AllowPhoneWindowDragDrop");

                if (dragWatcher.IsDropping)
                {
                    // Only the folder is reported, with forward slashes and a trailing slash: a
                    // drop at D:\Docs\a.jpg.temp gives "D:/Docs/".
                    targetPath = Path.GetDirectoryName(dragWatcher.DropPath);
                    targetPath = targetPath.Replace('\\', '/');
                    targetPath += "/";
                    OnDragDrop?.Invoke(model, packageName, fileInfoJson, targetPath);
                }
            }
            catch (Exception ex)
            {
                Log.ETccp("do drag drop error: {0}", ex);
            }

        }

        private void DragDropTopWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Repositions the adorner on each drag feedback tick. A cursor at screen (500, 400) places
        /// its top-left at the window point for (356, 256).
        /// </summary>
        private void DragDropTopWindow_PreviewGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            try
            {
                GetCursorPos(ref pointRef);
                Point point = this.PointFromScreen(pointRef.GetPoint(myAdornment.CenterOffset));
                myAdornment.Arrange(new Rect(point, myAdornment.DesiredSize));
            }
            catch (Exception ex)
            {
                Log.ETccp("PreviewGiveFeedback error: {0}", ex);
            }

        }
    }
}
