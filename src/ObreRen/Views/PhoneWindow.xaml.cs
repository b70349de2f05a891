using ObreRen.Constant;
using ObreRen.Constant.UI;
using ObreRen.Utils;
using ObreRen.ViewModel;
using VelroRen.Module;
using VelroRen.Module.TCCP.FileTransfer;
using VelroRen.Module.TCCP.Models.Local;
using VelroRen.Utils;
using VelroRen.Views;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using SharedClass;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Color = System.Drawing.Color;
using Control = System.Windows.Controls.Control;
using Cursors = System.Windows.Input.Cursors;

namespace ObreRen.Views
{
    /// <summary>
    /// Interaction logic for PhoneWindow.xaml
    /// </summary>
    public partial class PhoneWindow : Window
    {
        /// <summary>
        /// Base sizes at scale 1. Each layout method multiplies these by scaleFactor, which is the
        /// current scale times the width scale, so 418 units become 627 at a factor of 1.5.
        /// </summary>
        private const double BASICWIDTH = 418;
        private const double BASICHEIGHT = 1020;

        /// <summary>
        /// The toolbar and nav-bar heights are also used as height/width ratios: in portrait,
        /// 42/418 of the toolbar width gives the toolbar height.
        /// </summary>
        private const double BASICWIDTH_TOOLBAR = 418;
        private const double BASICHEIGHT_TOOLBAR = 42;

        private const double BASICWIDTH_NAV_BOTTOM = 418;
        private const double BASICHEIGHT_NAV_BOTTOM = 48;

        private const double BASICWIDTH_VIDEO_FORM = 418;
        private  const double BASICHEIGHT_VIDEO_FORM = 930;

        /// <summary>
        /// Resolved from SimpleIoc in the constructor. It receives the video port, the preview
        /// pointer and the topmost flag.
        /// </summary>
        private PhoneWindowViewModel _viewModel;

        /// <summary>
        /// When true, a bottom navigation bar is laid out, and the portrait and landscape paths
        /// size the video area differently (see InnerInitCurrentSizePortrait).
        /// </summary>
        private bool _showNavBottom;
        /// <summary>
        /// Selects the layout path in InitCurrentSize and the rotation command in
        /// SendOrientationCmd. OnRotateScreenCallback replaces it.
        /// </summary>
        private TccpLibConstant.SCREEN_ORIENTATION _orientation;

        /// <summary>
        /// Null between resizes. The first size-changing message of a resize sets it from the
        /// cursor position, and that value stays fixed until EXITSIZEMOVE clears it.
        /// </summary>
        private bool? _adjustingHeight;

        private Brush transparentColor = new SolidColorBrush(Colors.Transparent);
        private Brush blackColor = new SolidColorBrush(Colors.Black);

        /// <summary>
        /// True while ScreenShotImage shows a snapshot in place of the hidden FormHost. It makes
        /// ShowCapture and DismissCapture act only once per transition.
        /// </summary>
        private bool isCapturing = false;

        private int lastx = -1;
        private int lasty = -1;

        #region 广播窗口相关
        /// <summary>
        /// Preview pointer returned by the video SetupPreview call in Loaded. It stays IntPtr.Zero
        /// until then, and UpdatePreviewSize skips its call while it is zero.
        /// </summary>
        private IntPtr videoPtr = IntPtr.Zero;
        #endregion
        /// <summary>
        /// Creates a window that is not topmost and shows it without blocking.
        /// </summary>
        public static void ShowWindow(bool showNavBottom, TccpLibConstant.SCREEN_ORIENTATION orientation)
        {
            var window = new PhoneWindow(showNavBottom, orientation);
            window.Topmost = false;
            window.Show();
        }

        /// <summary>
        /// The order matters here. SizeChanged is hooked before InitializeComponent so that early
        /// size changes are seen. EnsureHandle creates the HWND before the window is shown, so the
        /// DWM corner attribute is applied from the first frame.
        /// </summary>
        public PhoneWindow(bool showNavBottom, TccpLibConstant.SCREEN_ORIENTATION orientation)
        {
            _showNavBottom = showNavBottom;
            _orientation = orientation;
            SizeChanged += PhoneWindow_SizeChanged;

            InitializeComponent();
            IntPtr handle = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
            PhoneWindowWinApi.DWMWINDOWATTRIBUTE attribute = PhoneWindowWinApi.DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
            PhoneWindowWinApi.DWM_WINDOW_CORNER_PREFERENCE preference = PhoneWindowWinApi.DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_DONOTROUND;
            // DWMWCP_DONOTROUND asks the desktop window manager not to round this window's
            // corners. The attribute value is passed by reference with a 4-byte size.
            PhoneWindowWinApi.DwmSetWindowAttribute(handle, attribute, ref preference, sizeof(uint));
            InitViewModel();
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            // This height is replaced at once by InitCurrentSize, which sets Height again for the
            // current orientation.
            var wScale = ScreenHelper.GetWidthScale();
            double scale = ScreenHelper.GetCurrentScale() * wScale;
            Height = PhoneWindow.BASICHEIGHT * scale;
            SourceInitialized += PhoneWindow_SourceInitialized;
            InitCurrentSize(ScreenHelper.GetCurrentScale(),false,false);
            Loaded += PhoneWindow_Loaded;
            ContentRendered += PhoneWindow_ContentRendered;
            Unloaded += PhoneWindow_Unloaded;
        }

        /// <summary>
        /// The hook is attached once the window has rendered and has an HwndSource. The aspect
        /// ratio is then taken from the real laid-out Width and Height instead of the 418/1020
        /// default.
        /// </summary>
        private void PhoneWindow_ContentRendered(object sender, EventArgs e)
        {
            var wd = PresentationSource.FromVisual((Window)sender) as HwndSource;
            wd.AddHook(DragHook);
            _aspectRatio = this.Width / this.Height;
        }

        private void PhoneWindow_SourceInitialized(object sender, EventArgs ea)
        {
        }

        /// <summary>
        /// Width divided by height, which keeps the window's proportions during a resize. It starts
        /// at 418/1020 ≈ 0.41 and is recomputed after each layout pass and after first render.
        /// </summary>
        double _aspectRatio = BASICWIDTH / BASICHEIGHT;
        /// <summary>
        /// Win32 hook that locks the aspect ratio. On WINDOWPOSCHANGING it rewrites the proposed
        /// size in place. On EXITSIZEMOVE it finishes the resize: relayout, preview resize,
        /// snapshot removal. It always returns IntPtr.Zero.
        /// </summary>
        private IntPtr DragHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            PhoneWindowWinApi.WM message = (PhoneWindowWinApi.WM)msg;

            switch (message)
            {
                case PhoneWindowWinApi.WM.WINDOWPOSCHANGING:
                    // lParam points to the proposed WINDOWPOS, which is copied out here and
                    // written back after it is changed.
                    PhoneWindowWinApi.WINDOWPOS pos = (PhoneWindowWinApi.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(PhoneWindowWinApi.WINDOWPOS));

                    // SWP_NOSIZE marks a pure move or z-order change, and those are left
                    // untouched.
                    if ((pos.flags & 0x0002) != 0) // SWP_NOSIZE
                        return IntPtr.Zero;

                    var source = HwndSource.FromHwnd(hwnd);
                    if (source.RootVisual == null)
                        return IntPtr.Zero;

                    // The axis is chosen once per resize. dx is the cursor's distance to the
                    // nearer left or right edge, and dy is its distance to the nearer top or
                    // bottom edge.
                    if (!_adjustingHeight.HasValue)
                    {
                        Point cursorPos = PhoneWindowWinApi.GetMousePosition();
                        double dx1 = Math.Abs(cursorPos.X - pos.x);
                        double dx2 = Math.Abs(cursorPos.X - (pos.x + pos.cx));
                        double dx = Math.Min(dx1, dx2);

                        double dy1 = Math.Abs(cursorPos.Y - pos.y);
                        double dy2 = Math.Abs(cursorPos.Y - (pos.y + pos.cy));
                        double dy = Math.Min(dy1, dy2);

                        // For example, a cursor 3 px from the right edge and 400 px from the top
                        // gives dx=3 and dy=400, so _adjustingHeight becomes true.
                        _adjustingHeight = dy > dx;
                    }

                    // When true, width follows height. With a ratio of 0.41 and cy=1000, cx
                    // becomes 410. Otherwise height follows width: cx=410 gives cy=1000. The int
                    // cast truncates.
                    if (_adjustingHeight.Value)
                        pos.cx = (int)(pos.cy * _aspectRatio);
                    else
                        pos.cy = (int)(pos.cx / _aspectRatio);
                    // Writing the structure back into lParam is what makes the changed size take
                    // effect.
                    Marshal.StructureToPtr(pos, lParam, true);

                    // The message is marked handled, so WPF does no further processing of it.
                    handled = true;
                    break;
                // The user has released the window after moving or sizing it. Clearing
                // _adjustingHeight lets the next resize pick its axis again. The capture layout
                // derives the children's sizes from the new Width, and the preview is then resized
                // and shown again.
                case PhoneWindowWinApi.WM.EXITSIZEMOVE:
                    Log.D("EXITSIZEMOVE 结束缩放");
                    _adjustingHeight = null;
                    InitCurrentSize(ScreenHelper.GetCurrentScale(),true,false);
                    UpdatePreviewSize();
                    DismissCapture();
                    lastx = -1;
                    lasty = -1;
                    break;
            }

            return IntPtr.Zero;
        }


        /// <summary>
        /// currentWindowState is kept by PhoneWindow_SizeChanged. Each mouse move over the toolbar
        /// of a maximized window calls FullScreenOpsWindow.ShowWindow.
        /// </summary>
        private void ToolBar_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (currentWindowState == WindowState.Maximized)
            {
                FullScreenOpsWindow.ShowWindow();
            }
        }

        /// <summary>
        /// The WindowState recorded at the last SizeChanged, which ToolBar_PreviewMouseMove reads.
        /// </summary>
        WindowState currentWindowState;
        /// <summary>
        /// SizeChanged events occur many times during a drag. Each one resizes the preview, and the
        /// left-button state decides whether a snapshot is shown in place of the live preview.
        /// </summary>
        private void PhoneWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Log.D("PhoneWindow_SizeChanged");
            currentWindowState = WindowState;
            bool mouseLeftPressed = PhoneWindowWinApi.CheckKey(PhoneWindowWinApi.VirtualKeyCodes.LeftButton);
            Log.DTccp($"mouseLeftPressed leftPress:{mouseLeftPressed}");
            // The snapshot is taken only if the button is held and the whole-unit size changed.
            // ShowCapture does nothing if a snapshot is already showing.
            if (mouseLeftPressed && IsSizedRealChanged(e))
            {
                Log.D("ShowCapture 111");
                ShowCapture();
            }
            else if (mouseLeftPressed)
            {
                Log.D("ShowCapture 222");
            }
            else
            {
                Log.D("ShowCapture 333");
                // With the button up, a snapshot still showing is removed, and only then is the
                // normal non-capture layout reapplied.
                if (DismissCapture())
                {
                    InitCurrentSize(ScreenHelper.GetCurrentScale(),false);
                }
            }

            UpdatePreviewSize();
        }


        /// <summary>
        /// Tells the preview library to adapt to the host's new size. This is called after window,
        /// host and resize-end changes.
        /// </summary>
        private void UpdatePreviewSize()
        {
            Log.D($"UpdatePreviewSize!!!");
            if (videoPtr != IntPtr.Zero)
            {
                TccpLibHelper.Instance.UpdateSziePreview(videoPtr);
            }
        }

        /// <summary>
        /// Compares floored sizes, so sub-unit changes count as unchanged. For example, 417.6 to
        /// 417.9 both floor to 417 and return false, while 417.9 to 418.1 returns true.
        /// </summary>
        private bool IsSizedRealChanged(SizeChangedEventArgs e)
        {
            var isNotChanged = (Math.Floor(e.PreviousSize.Width) == Math.Floor(e.NewSize.Width)) && (Math.Floor(e.PreviousSize.Height) == Math.Floor(e.NewSize.Height));
            Log.DTccp($"IsSizedRealChanged prevW:{e.PreviousSize.Width}, prevH:{e.PreviousSize.Height}, newW:{e.NewSize.Width}, newH:{e.NewSize.Height}");
            Log.DTccp($"IsSizedRealChanged {!isNotChanged}");
            return !isNotChanged;
        }



        #region 视图数据

        /// <summary>
        /// Takes the container's PhoneWindowViewModel. Whether it is shared with other windows
        /// depends on how it was registered.
        /// </summary>
        private void InitViewModel()
        {
            Log.D($"InitViewModel {_showNavBottom}");
            _viewModel = SimpleIoc.Default.GetInstance<PhoneWindowViewModel>();
        }
        #endregion

        #region 初始化界面大小

        /// <summary>
        /// Dispatches to a portrait or landscape layout. showCapture selects the variants that keep
        /// the current Width and size only the child elements. With onlyToolbar true, neither
        /// branch changes the layout. The aspect ratio is recomputed from Width and Height in every
        /// case.
        /// </summary>
        private void InitCurrentSize(double scale,bool showCapture = false, bool onlyToolbar = false)
        {
            Log.DTccp("InitCurrentSize");
            var wScale = ScreenHelper.GetWidthScale();
            double scaleFactor = scale * wScale;

            // PORTRAIT and SEASCAPE share the portrait layout, and LANDSCAPE and REVERSELANDSCAPE
            // share the landscape layout. Any other value changes nothing except the aspect ratio.
            switch (_orientation)
            {
                case TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_PORTRAIT:
                case TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_SEASCAPE:
                    if (!onlyToolbar)
                    {
                        if (showCapture)
                        {
                            InnerInitCurrentSizePortraitCapture(scaleFactor);
                        }
                        else
                        {
                            InnerInitCurrentSizePortrait(scaleFactor);
                        }
                    }
                    break;
                case TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_LANDSCAPE:
                case TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_REVERSELANDSCAPE:
                    if (!onlyToolbar)
                    {
                        if (showCapture)
                        {
                            InnerInitCurrentSizeLandscapeCapture(scaleFactor);
                        }
                        else
                        {
                            InnerInitCurrentSizeLandscape(scaleFactor);
                        }
                    }
                    break;
            }

            // Updated after every layout, so the drag hook keeps the proportions of the current
            // orientation.
            _aspectRatio = this.Width / this.Height;
        }

        /// <summary>
        /// Portrait layout from scale alone. It sets the window, toolbar, buttons, video host,
        /// snapshot image and, if enabled, the nav bar.
        /// </summary>
        private void InnerInitCurrentSizePortrait(double scaleFactor)
        {
            Log.DTccp($"InnerInitCurrentSizePortrait scalFactor:{scaleFactor}");
            // Without a nav bar, the video takes the nav bar's height too. At scaleFactor 1, this
            // gives 930 with the nav bar and 930+48=978 without it.
            double formHeight = _showNavBottom ? PhoneWindow.BASICHEIGHT_VIDEO_FORM * scaleFactor : PhoneWindow.BASICHEIGHT_VIDEO_FORM * scaleFactor + PhoneWindow.BASICHEIGHT_NAV_BOTTOM * scaleFactor;
            // Width follows the stream's proportions. With a TP_WIDTH/TP_HEIGHT ratio of 0.5 and
            // formHeight 930, formWidth is 465.
            double formWidth = (double)VelroRen.App.TP_WIDTH / VelroRen.App.TP_HEIGHT * formHeight;

            // The window height equals formHeight here. The toolbar and nav bar are placed by
            // margins from the top within RootView.
            Height = formHeight;
            Width = formWidth;
            Log.DTccp($"InnerInitCurrentSize Portrait width:{Width} height:{Height}");
            RootView.Height = Height;
            RootView.Width = formWidth;

            ToolBar.Width = formWidth;
            // The toolbar keeps its 42:418 proportion of the width, so a width of 465 gives about
            // 46.7.
            ToolBar.Height = BASICHEIGHT_TOOLBAR / BASICWIDTH_TOOLBAR * ToolBar.Width;

            ImageAp.Width = 30 * scaleFactor;
            ImageAp.Height = 30 * scaleFactor;
            ImageAp.Margin = new Thickness(6 * scaleFactor, 0, 0, 0);

            WindowTop.Width = 30 * scaleFactor;
            WindowTop.Height = 30 * scaleFactor;
            // The 30-unit buttons sit at right margins of 6, 38, 70 and 102. That is 32-unit
            // steps, leaving 2 units between buttons at any scale.
            WindowTop.Margin = new Thickness(0, 0, 102 * scaleFactor, 0);

            WindowMini.Width = 30 * scaleFactor;
            WindowMini.Height = 30 * scaleFactor;
            WindowMini.Margin = new Thickness(0, 0, 70 * scaleFactor, 0);

            WindowMaxRestore.Width = 30 * scaleFactor;
            WindowMaxRestore.Height = 30 * scaleFactor;
            WindowMaxRestore.Margin = new Thickness(0, 0, 38 * scaleFactor, 0);

            WindowClose.Width = 30 * scaleFactor;
            WindowClose.Height = 30 * scaleFactor;
            WindowClose.Margin = new Thickness(0, 0, 6 * scaleFactor, 0);


            FormHost.Width = formWidth;
            FormHost.Height = formHeight;
            // The video host and snapshot image both start just below the toolbar, so the snapshot
            // covers exactly the area of the hidden host.
            FormHost.Margin = new Thickness(0, ToolBar.Height, 0, 0);

            ScreenShotImage.Width = formWidth;
            ScreenShotImage.Height = formHeight;
            ScreenShotImage.Margin = new Thickness(0, ToolBar.Height, 0, 0);

            // The nav bar is laid out only when enabled. Otherwise its elements keep their
            // previous values.
            if (_showNavBottom)
            {
                NavBottom.Width = formWidth;
                NavBottom.Height = BASICHEIGHT_NAV_BOTTOM / BASICWIDTH_NAV_BOTTOM * NavBottom.Width;
                // The nav bar is placed directly below the video host, so FormHost.Height must be
                // set before this line.
                NavBottom.Margin = new Thickness(0, ToolBar.Height + FormHost.Height, 0, 0);

                PhoneRecent.Width = 28 * scaleFactor;
                PhoneRecent.Height = 28 * scaleFactor;
                // Recent and Back are inset 78 units from the left and right edges. Home is given
                // only a size.
                PhoneRecent.Margin = new Thickness(78 * scaleFactor, 0, 0, 0);

                PhoneHome.Width = 28 * scaleFactor;
                PhoneHome.Height = 28 * scaleFactor;

                PhoneBack.Width = 28 * scaleFactor;
                PhoneBack.Height = 28 * scaleFactor;
                PhoneBack.Margin = new Thickness(0, 0, 78 * scaleFactor, 0);
            }
        }

        /// <summary>
        /// Relayouts only the toolbar and nav bar at the current Width. It reuses FormHost.Height
        /// as already set, and the window and video sizes stay as they are.
        /// </summary>
        private void InnerInitCurrentSizePortraitOnlyToolbar(double scaleFactor)
        {
            Log.DTccp($"InnerInitCurrentSizePortraitOnlyToolbar scalFactor:{scaleFactor}");
            var curWidth = Width;

            ToolBar.Width = curWidth;
            ToolBar.Height = BASICHEIGHT_TOOLBAR / BASICWIDTH_TOOLBAR * ToolBar.Width;

            ImageAp.Width = 30 * scaleFactor;
            ImageAp.Height = 30 * scaleFactor;
            ImageAp.Margin = new Thickness(6 * scaleFactor, 0, 0, 0);

            WindowTop.Width = 30 * scaleFactor;
            WindowTop.Height = 30 * scaleFactor;
            WindowTop.Margin = new Thickness(0, 0, 102 * scaleFactor, 0);

            WindowMini.Width = 30 * scaleFactor;
            WindowMini.Height = 30 * scaleFactor;
            WindowMini.Margin = new Thickness(0, 0, 70 * scaleFactor, 0);

            WindowMaxRestore.Width = 30 * scaleFactor;
            WindowMaxRestore.Height = 30 * scaleFactor;
            WindowMaxRestore.Margin = new Thickness(0, 0, 38 * scaleFactor, 0);

            WindowClose.Width = 30 * scaleFactor;
            WindowClose.Height = 30 * scaleFactor;
            WindowClose.Margin = new Thickness(0, 0, 6 * scaleFactor, 0);


            if (_showNavBottom)
            {
                NavBottom.Width = curWidth;
                NavBottom.Height = BASICHEIGHT_NAV_BOTTOM / BASICWIDTH_NAV_BOTTOM * NavBottom.Width;
                NavBottom.Margin = new Thickness(0, ToolBar.Height + FormHost.Height, 0, 0);

                PhoneRecent.Width = 28 * scaleFactor;
                PhoneRecent.Height = 28 * scaleFactor;
                PhoneRecent.Margin = new Thickness(78 * scaleFactor, 0, 0, 0);

                PhoneHome.Width = 28 * scaleFactor;
                PhoneHome.Height = 28 * scaleFactor;

                PhoneBack.Width = 28 * scaleFactor;
                PhoneBack.Height = 28 * scaleFactor;
                PhoneBack.Margin = new Thickness(0, 0, 78 * scaleFactor, 0);
            }
        }

        /// <summary>
        /// Used at the end of a resize. It keeps the Width the user dragged to and fits the
        /// children to it, without setting the window's Width or Height.
        /// </summary>
        private void InnerInitCurrentSizePortraitCapture(double scaleFactor)
        {
            Log.DTccp($"InnerInitCurrentSizePortraitCapture scalFactor:{scaleFactor}");
            var curWidth = Width;
            // Height follows width by the inverse stream ratio. For example, with
            // TP_HEIGHT/TP_WIDTH = 2 and a width of 450, formHeight is 900.
            var formHeight = (double)VelroRen.App.TP_HEIGHT / VelroRen.App.TP_WIDTH * curWidth;
            RootView.Height = Height;
            RootView.Width = curWidth;

            ToolBar.Width = curWidth;
            ToolBar.Height = BASICHEIGHT_TOOLBAR / BASICWIDTH_TOOLBAR * ToolBar.Width;

            ImageAp.Width = 30 * scaleFactor;
            ImageAp.Height = 30 * scaleFactor;
            ImageAp.Margin = new Thickness(6 * scaleFactor, 0, 0, 0);

            WindowTop.Width = 30 * scaleFactor;
            WindowTop.Height = 30 * scaleFactor;
            WindowTop.Margin = new Thickness(0, 0, 102 * scaleFactor, 0);

            WindowMini.Width = 30 * scaleFactor;
            WindowMini.Height = 30 * scaleFactor;
            WindowMini.Margin = new Thickness(0, 0, 70 * scaleFactor, 0);

            WindowMaxRestore.Width = 30 * scaleFactor;
            WindowMaxRestore.Height = 30 * scaleFactor;
            WindowMaxRestore.Margin = new Thickness(0, 0, 38 * scaleFactor, 0);

            WindowClose.Width = 30 * scaleFactor;
            WindowClose.Height = 30 * scaleFactor;
            WindowClose.Margin = new Thickness(0, 0, 6 * scaleFactor, 0);


            FormHost.Width = curWidth;
            FormHost.Height = formHeight;
            FormHost.Margin = new Thickness(0, ToolBar.Height, 0, 0);

            ScreenShotImage.Width = curWidth;
            ScreenShotImage.Height = formHeight;
            ScreenShotImage.Margin = new Thickness(0, ToolBar.Height, 0, 0);

            if (_showNavBottom)
            {
                NavBottom.Width = curWidth;
                NavBottom.Height = BASICHEIGHT_NAV_BOTTOM / BASICWIDTH_NAV_BOTTOM * NavBottom.Width;
                NavBottom.Margin = new Thickness(0, ToolBar.Height + FormHost.Height, 0, 0);

                PhoneRecent.Width = 28 * scaleFactor;
                PhoneRecent.Height = 28 * scaleFactor;
                PhoneRecent.Margin = new Thickness(78 * scaleFactor, 0, 0, 0);

                PhoneHome.Width = 28 * scaleFactor;
                PhoneHome.Height = 28 * scaleFactor;

                PhoneBack.Width = 28 * scaleFactor;
                PhoneBack.Height = 28 * scaleFactor;
                PhoneBack.Margin = new Thickness(0, 0, 78 * scaleFactor, 0);
            }
        }

        /// <summary>
        /// Landscape layout from scale alone. formHeight and formWidth are first computed as in
        /// portrait and then used with axes swapped, so the window is formHeight wide.
        /// </summary>
        private void InnerInitCurrentSizeLandscape(double scaleFactor)
        {
            Log.DTccp($"InnerInitCurrentSize Landscape");

            // Same base value as the portrait video height. At scaleFactor 1 with a nav bar, this
            // is 930.
            double formHeight = _showNavBottom ? PhoneWindow.BASICHEIGHT_VIDEO_FORM * scaleFactor : PhoneWindow.BASICHEIGHT_VIDEO_FORM * scaleFactor + PhoneWindow.BASICHEIGHT_NAV_BOTTOM * scaleFactor;
            double formWidth = (double)VelroRen.App.TP_WIDTH / VelroRen.App.TP_HEIGHT * formHeight;
            // The window height is toolbar + video + optional nav bar. With ratio 0.5 at scale 1
            // with a nav bar, that is 42 + 465 + 48 = 555, and the width is 930.
            Height = PhoneWindow.BASICHEIGHT_TOOLBAR * scaleFactor + formWidth + (_showNavBottom ? PhoneWindow.BASICHEIGHT_NAV_BOTTOM * scaleFactor : 0);
            Width = formHeight;
            RootView.Height = Height;
            RootView.Width = formHeight;

            ToolBar.Width = formHeight;
            // In landscape the toolbar and nav-bar heights scale directly with scaleFactor instead
            // of with the width.
            ToolBar.Height = BASICHEIGHT_TOOLBAR * scaleFactor;

            ImageAp.Width = 30 * scaleFactor;
            ImageAp.Height = 30 * scaleFactor;
            ImageAp.Margin = new Thickness(6 * scaleFactor, 0, 0, 0);

            WindowTop.Width = 30 * scaleFactor;
            WindowTop.Height = 30 * scaleFactor;
            WindowTop.Margin = new Thickness(0, 0, 102 * scaleFactor, 0);

            WindowMini.Width = 30 * scaleFactor;
            WindowMini.Height = 30 * scaleFactor;
            WindowMini.Margin = new Thickness(0, 0, 70 * scaleFactor, 0);

            WindowMaxRestore.Width = 30 * scaleFactor;
            WindowMaxRestore.Height = 30 * scaleFactor;
            WindowMaxRestore.Margin = new Thickness(0, 0, 38 * scaleFactor, 0);

            WindowClose.Width = 30 * scaleFactor;
            WindowClose.Height = 30 * scaleFactor;
            WindowClose.Margin = new Thickness(0, 0, 6 * scaleFactor, 0);


            FormHost.Width = formHeight;
            // The video host's height is the computed formWidth, giving the swapped landscape
            // proportions.
            FormHost.Height = formWidth;
            FormHost.Margin = new Thickness(0, ToolBar.Height, 0, 0);

            ScreenShotImage.Width = formHeight;
            ScreenShotImage.Height = formWidth;
            ScreenShotImage.Margin = new Thickness(0, ToolBar.Height, 0, 0);

            if (_showNavBottom)
            {
                NavBottom.Width = formHeight;
                NavBottom.Height = BASICHEIGHT_NAV_BOTTOM * scaleFactor;
                NavBottom.Margin = new Thickness(0, ToolBar.Height + FormHost.Height, 0, 0);

                PhoneRecent.Width = 28 * scaleFactor;
                PhoneRecent.Height = 28 * scaleFactor;
                PhoneRecent.Margin = new Thickness(78 * scaleFactor, 0, 0, 0);

                PhoneHome.Width = 28 * scaleFactor;
                PhoneHome.Height = 28 * scaleFactor;

                PhoneBack.Width = 28 * scaleFactor;
                PhoneBack.Height = 28 * scaleFactor;
                PhoneBack.Margin = new Thickness(0, 0, 78 * scaleFactor, 0);
            }
        }

        /// <summary>
        /// Landscape counterpart of the toolbar-only relayout. It uses the current Width and the
        /// existing FormHost.Height.
        /// </summary>
        private void InnerInitCurrentSizeLandscapeOnlyToolbar(double scaleFactor)
        {
            Log.DTccp($"InnerInitCurrentSizeLandscapeOnlyToolbar");
            ToolBar.Width = Width;
            ToolBar.Height = BASICHEIGHT_TOOLBAR * scaleFactor;

            ImageAp.Width = 30 * scaleFactor;
            ImageAp.Height = 30 * scaleFactor;
            ImageAp.Margin = new Thickness(6 * scaleFactor, 0, 0, 0);

            WindowTop.Width = 30 * scaleFactor;
            WindowTop.Height = 30 * scaleFactor;
            WindowTop.Margin = new Thickness(0, 0, 102 * scaleFactor, 0);

            WindowMini.Width = 30 * scaleFactor;
            WindowMini.Height = 30 * scaleFactor;
            WindowMini.Margin = new Thickness(0, 0, 70 * scaleFactor, 0);

            WindowMaxRestore.Width = 30 * scaleFactor;
            WindowMaxRestore.Height = 30 * scaleFactor;
            WindowMaxRestore.Margin = new Thickness(0, 0, 38 * scaleFactor, 0);

            WindowClose.Width = 30 * scaleFactor;
            WindowClose.Height = 30 * scaleFactor;
            WindowClose.Margin = new Thickness(0, 0, 6 * scaleFactor, 0);

            if (_showNavBottom)
            {
                NavBottom.Width = Width;
                NavBottom.Height = BASICHEIGHT_NAV_BOTTOM * scaleFactor;
                // FormHost.Height is read as already laid out, so the nav bar follows the current
                // video height.
                NavBottom.Margin = new Thickness(0, ToolBar.Height + FormHost.Height, 0, 0);

                PhoneRecent.Width = 28 * scaleFactor;
                PhoneRecent.Height = 28 * scaleFactor;
                PhoneRecent.Margin = new Thickness(78 * scaleFactor, 0, 0, 0);

                PhoneHome.Width = 28 * scaleFactor;
                PhoneHome.Height = 28 * scaleFactor;

                PhoneBack.Width = 28 * scaleFactor;
                PhoneBack.Height = 28 * scaleFactor;
                PhoneBack.Margin = new Thickness(0, 0, 78 * scaleFactor, 0);
            }
        }

        /// <summary>
        /// Resize-end landscape layout. It keeps the dragged Width and derives the video height
        /// from it.
        /// </summary>
        private void InnerInitCurrentSizeLandscapeCapture(double scaleFactor)
        {
            Log.DTccp($"InnerInitCurrentSizeLandscapeCapture");

            var curWidth = Width;
            // With TP_WIDTH/TP_HEIGHT = 0.5 and a width of 930, the video host's height becomes
            // 465.
            var formWidth = (double)VelroRen.App.TP_WIDTH / VelroRen.App.TP_HEIGHT * curWidth;
            RootView.Height = Height;
            RootView.Width = curWidth;

            ToolBar.Width = curWidth;
            ToolBar.Height = BASICHEIGHT_TOOLBAR * scaleFactor;

            ImageAp.Width = 30 * scaleFactor;
            ImageAp.Height = 30 * scaleFactor;
            ImageAp.Margin = new Thickness(6 * scaleFactor, 0, 0, 0);

            WindowTop.Width = 30 * scaleFactor;
            WindowTop.Height = 30 * scaleFactor;
            WindowTop.Margin = new Thickness(0, 0, 102 * scaleFactor, 0);

            WindowMini.Width = 30 * scaleFactor;
            WindowMini.Height = 30 * scaleFactor;
            WindowMini.Margin = new Thickness(0, 0, 70 * scaleFactor, 0);

            WindowMaxRestore.Width = 30 * scaleFactor;
            WindowMaxRestore.Height = 30 * scaleFactor;
            WindowMaxRestore.Margin = new Thickness(0, 0, 38 * scaleFactor, 0);

            WindowClose.Width = 30 * scaleFactor;
            WindowClose.Height = 30 * scaleFactor;
            WindowClose.Margin = new Thickness(0, 0, 6 * scaleFactor, 0);


            FormHost.Width = curWidth;
            // The video host spans the full current width, and its height is the ratio-derived
            // value.
            FormHost.Height = formWidth;
            FormHost.Margin = new Thickness(0, ToolBar.Height, 0, 0);

            ScreenShotImage.Width = curWidth;
            ScreenShotImage.Height = formWidth;
            ScreenShotImage.Margin = new Thickness(0, ToolBar.Height, 0, 0);

            if (_showNavBottom)
            {
                NavBottom.Width = curWidth;
                NavBottom.Height = BASICHEIGHT_NAV_BOTTOM * scaleFactor;
                NavBottom.Margin = new Thickness(0, ToolBar.Height + FormHost.Height, 0, 0);

                PhoneRecent.Width = 28 * scaleFactor;
                PhoneRecent.Height = 28 * scaleFactor;
                PhoneRecent.Margin = new Thickness(78 * scaleFactor, 0, 0, 0);

                PhoneHome.Width = 28 * scaleFactor;
                PhoneHome.Height = 28 * scaleFactor;

                PhoneBack.Width = 28 * scaleFactor;
                PhoneBack.Height = 28 * scaleFactor;
                PhoneBack.Margin = new Thickness(0, 0, 78 * scaleFactor, 0);
            }
        }

        /// <summary>
        /// A display change recomputes the layout with the width-based DPI scale, keeping the
        /// current orientation and without capture. This is subscribed in the constructor and
        /// removed in Unloaded.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            InitCurrentSize(ScreenHelper.GetCurrentDpiScaleByWidth(),false,false);
        }

        #endregion

        #region 使用承载窗口的层级事件

        /// <summary>
        /// Wires up everything that needs the loaded visual tree: library callbacks, drop handlers
        /// and host resize tracking. It then creates the preview, starts the file watcher and
        /// registers Messenger tokens. PhoneWindow_Unloaded undoes each of these.
        /// </summary>
        private void PhoneWindow_Loaded(object sender, RoutedEventArgs e)
        {
            TccpLibCallbackHelper.Instance.OnRotateScreenCallback += OnRotateScreenCallback;
            TccpLibCallbackHelper.Instance.OnDragEventCallback += OnDragEventCallback;
            RootView.Drop += new DragEventHandler(this.DropFile);
            RootView.PreviewDrop += new DragEventHandler(this.PreviewDropFile);

            // From here on, every resize of the video host also resizes the preview.
            FormHost.SizeChanged += FormHost_SizeChanged;

            // The preview handle must exist before SetupPreview, which binds the streams to it.
            IntPtr previewHandle = InitPreviewHandle();
            SetupPreview(previewHandle);

            // Watches files matching the "*.obreren" pattern until Unloaded stops it.
            FileSystemWatcherHelper.Instance.StartWatcher("*.obreren");
            RegisterMessage();
            ToolBar.PreviewMouseMove += ToolBar_PreviewMouseMove;
        }
        /// <summary>
        /// Reverses the subscriptions made in Loaded and the constructor's display-settings
        /// subscription. Static and singleton event sources would otherwise keep calling into this
        /// window.
        /// </summary>
        private void PhoneWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            TccpLibCallbackHelper.Instance.OnRotateScreenCallback -= OnRotateScreenCallback;
            TccpLibCallbackHelper.Instance.OnDragEventCallback -= OnDragEventCallback;
            // A new delegate with the same target and method compares equal, so this removes the
            // handler added in Loaded.
            RootView.Drop -= new DragEventHandler(this.DropFile);
            RootView.PreviewDrop -= new DragEventHandler(this.PreviewDropFile);
            FormHost.SizeChanged -= FormHost_SizeChanged;
            FileSystemWatcherHelper.Instance.StopWatcher();
            UnRegisterMessage();
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
        }

        /// <summary>
        /// The tokens route messages to this window. Any other recipient registered under the same
        /// token also receives what NavButton_Click and WindowTop_Click send.
        /// </summary>
        private void RegisterMessage()
        {
            Messenger.Default.Register<PhoneWindowConstant.KEY_CODE>(this, "key_event", HandleKeyEvent);
            Messenger.Default.Register<string>(this, "window_top", ToggleWindowTop);
            Messenger.Default.Register<PhoneWindowConstant.P2P_STATE>(this, "p2p_state_change", HandleP2pConnectStateChanged);
            // Lets other components turn file dropping on this window on or off with a bool.
            Messenger.Default.Register<bool>(this, "AllowPhoneWindowDragDrop", allow => RootView.AllowDrop = allow);
        }
        /// <summary>
        /// Removes the registrations made in RegisterMessage. The bool registration is removed
        /// without a handler, which clears every bool registration this window has for that token.
        /// </summary>
        private void UnRegisterMessage()
        {
            Messenger.Default.Unregister<PhoneWindowConstant.KEY_CODE>(this, "key_event", HandleKeyEvent);
            Messenger.Default.Unregister<string>(this, "window_top", ToggleWindowTop);
            Messenger.Default.Unregister<PhoneWindowConstant.P2P_STATE>(this, "p2p_state_change", HandleP2pConnectStateChanged);
            Messenger.Default.Unregister<bool>(this, "AllowPhoneWindowDragDrop");
        }

        /// <summary>
        /// Puts a Windows Forms PictureBox into the host and returns its HWND for the preview
        /// library to use.
        /// </summary>
        private IntPtr InitPreviewHandle()
        {
            System.Windows.Forms.PictureBox pic1 = new System.Windows.Forms.PictureBox();
            // The box starts at 0×0. Its size then comes from the host that contains it.
            pic1.Width = 0;
            pic1.Height = 0;
            pic1.BackColor = Color.Yellow;

            Log.E($"PhoneWindow_Loaded 2");
            FormHost.Child = pic1;

            // Reading Handle creates the native control window if it does not exist yet.
            return pic1.Handle;
        }

        /// <summary>
        /// Opens two streams on the same handle: video at the TP_WIDTH×TP_HEIGHT size with zeroed
        /// audio parameters, and audio at 44100 Hz, 2 channels, 16-bit with zeroed video size. Only
        /// the video call's result is kept.
        /// </summary>
        private void SetupPreview(IntPtr handle)
        {
            videoPtr = TccpLibHelper.Instance.SetupPreview(
                    "ws://" + VelroRen.App.P2P_REMOTE_IP + ":" + VelroRen.App.PORT_VIDEO,
                    VelroRen.App.TP_WIDTH, VelroRen.App.TP_HEIGHT,
                    0, 0, 0, handle);
            _viewModel.port = VelroRen.App.PORT_VIDEO;
            _viewModel.videoPtr = videoPtr;
            TccpLibHelper.Instance.SetupPreview(
                    "ws://" + VelroRen.App.P2P_REMOTE_IP + ":" + VelroRen.App.PORT_AUDIO,
                    0, 0,
                    44100, 2, 16, handle);
            // videoPtr is assigned above before this call, because the rotation and size calls
            // both take it.
            SendOrientationCmd(_orientation);
            TccpLibHelper.Instance.UpdateSziePreview(videoPtr);
        }



        /// <summary>
        /// Starts a window move only when the press lands within the toolbar's bounds.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point pos = Mouse.GetPosition(ToolBar);
                if (pos.X >= 0 && pos.X <= ToolBar.ActualWidth && pos.Y >= 0 && pos.Y <= ToolBar.ActualHeight)
                {
                    // Resizing is switched off for the move and restored afterwards. DragMove
                    // returns only after the button is released, so the old mode comes back once
                    // the move ends.
                    var oldResize = ResizeMode;
                    if (ResizeMode != ResizeMode.NoResize)
                    {
                        ResizeMode = ResizeMode.NoResize;
                    }
                    UpdateLayout();
                    DragMove();
                    if (ResizeMode != oldResize)
                    {
                        ResizeMode = oldResize;
                    }
                    UpdateLayout();
                }
            }
        }
        private void WindowMini_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        /// <summary>
        /// Toggles between maximized and normal, which SizeChanged records in currentWindowState.
        /// </summary>
        private void WindowMaxRestore_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
                SystemCommands.RestoreWindow(this);
            else
                SystemCommands.MaximizeWindow(this);
        }

        private void CloseWindow_Exec(object sender, ExecutedRoutedEventArgs e)
        {
            OnCloseWindow();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void  OnCloseWindow()
        {
            // Tells the library that both stream ports are closed and closes the video preview
            // before closing the window.
            Log.ETccp("----- 关闭 audio port:{0}, video port:{1}", (uint)VelroRen.App.PORT_AUDIO, (uint)VelroRen.App.PORT_VIDEO);
            TccpLibHelper.Instance.NotifyStreamClosed((uint)VelroRen.App.PORT_AUDIO);
            TccpLibHelper.Instance.NotifyStreamClosed((uint)VelroRen.App.PORT_VIDEO);
            TccpLibHelper.Instance.ClosePreview(videoPtr);
            // Invoke runs the close on the application dispatcher, so callers reached through
            // Messenger or callbacks still close the window on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Log.D("关闭窗口");
                SystemCommands.CloseWindow(this);
            });
        }
        #endregion


        /// <summary>
        /// HOME, BACK and APP_SWITCH go to the remote device through videoPtr. MINI, RESTORE and
        /// CLOSE act on this window. Any other code is ignored.
        /// </summary>
        private void HandleKeyEvent(PhoneWindowConstant.KEY_CODE keyCode)
        {
            switch (keyCode)
            {
                case PhoneWindowConstant.KEY_CODE.HOME:
                    TccpLibHelper.Instance.SendHomeKeyEvent(videoPtr);
                    break;
                case PhoneWindowConstant.KEY_CODE.BACK:
                    TccpLibHelper.Instance.SendBackKeyEvent(videoPtr);
                    break;
                case PhoneWindowConstant.KEY_CODE.APP_SWITCH:
                    TccpLibHelper.Instance.SendAppSwitchKeyEvent(videoPtr);
                    break;
                case PhoneWindowConstant.KEY_CODE.MINI:
                    SystemCommands.MinimizeWindow(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.RESTORE:
                    SystemCommands.RestoreWindow(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.CLOSE:
                    OnCloseWindow();
                    break;
            }
        }

        /// <summary>
        /// Home and Back are matched by reference, and any other sender maps to APP_SWITCH. The key
        /// goes through Messenger instead of calling HandleKeyEvent directly.
        /// </summary>
        private void NavButton_Click(object sender, RoutedEventArgs e)
        {
            PhoneWindowConstant.KEY_CODE keyCode = sender == PhoneHome ? PhoneWindowConstant.KEY_CODE.HOME
                : sender == PhoneBack ? PhoneWindowConstant.KEY_CODE.BACK : PhoneWindowConstant.KEY_CODE.APP_SWITCH;
            Messenger.Default.Send(keyCode, "key_event");
        }

        /// <summary>
        /// The empty-string payload is not used. The token alone triggers ToggleWindowTop.
        /// </summary>
        private void WindowTop_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(string.Empty, "window_top");
        }

        /// <summary>
        /// IsChecked is a nullable bool, so both null and false close the AP.
        /// </summary>
        private void OpenAp_Click(object sender, RoutedEventArgs e)
        {
            if (OpenAp.IsChecked == true)
            {
                TccpLibHelper.Instance.OpenAP();
            }
            else
            {
                TccpLibHelper.Instance.CloseAP();
            }
        }

        /// <summary>
        /// Flips Topmost, stores the new state in the view model, relayouts, and swaps the button's
        /// template from the application resources to match the state.
        /// </summary>
        private void ToggleWindowTop(string msg)
        {
            Topmost = !Topmost;
            _viewModel.isTopMost = Topmost;
            if (Topmost == false)
            {
                InitCurrentSize(ScreenHelper.GetCurrentScale());
                WindowTop.SetValue(Control.TemplateProperty, Application.Current.Resources["WindowTopNormalControlTemplate"]);
            }
            else
            {
                InitCurrentSize(ScreenHelper.GetCurrentScale());
                WindowTop.SetValue(Control.TemplateProperty, Application.Current.Resources["WindowTopSelectedControlTemplate"]);
            }
        }

        /// <summary>
        /// Only P2P_STATE_CLOSE acts, and it closes the window and its streams. Other states are
        /// ignored.
        /// </summary>
        private void HandleP2pConnectStateChanged(PhoneWindowConstant.P2P_STATE p2pState)
        {
            switch (p2pState)
            {
                case PhoneWindowConstant.P2P_STATE.P2P_STATE_CLOSE:
                    OnCloseWindow();
                    break;
            }
        }

        #region 广播

        /// <summary>
        /// The orientation is stored first, because InitCurrentSize chooses its layout from
        /// _orientation. It then sends the rotation command and relayouts at the current scale.
        /// </summary>
        private void OnRotateScreenCallback(int id, TccpLibConstant.SCREEN_ORIENTATION screenOrientation, bool rotationWindow)
        {
            Log.DTccp($"OnRotateScreenCallback orientation:{screenOrientation} rotationWindow:{rotationWindow}");
            _orientation = screenOrientation;
            SendOrientationCmd(screenOrientation);
            InitCurrentSize(ScreenHelper.GetCurrentScale(),false,false);
        }

        /// <summary>
        /// Maps each orientation to a rotation command on the preview: PORTRAIT 0, LANDSCAPE 90,
        /// SEASCAPE 180, REVERSELANDSCAPE 270. Any other value sends nothing.
        /// </summary>
        private void SendOrientationCmd(TccpLibConstant.SCREEN_ORIENTATION screenOrientation)
        {
            switch (screenOrientation)
            {
                case TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_PORTRAIT:
                    TccpLibHelper.Instance.RotateScreenRotation0Proxy(videoPtr);
                    break;
                case TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_LANDSCAPE:
                    TccpLibHelper.Instance.RotateScreenRotation90Proxy(videoPtr);
                    break;
                case TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_SEASCAPE:
                    TccpLibHelper.Instance.RotateScreenRotation180Proxy(videoPtr);
                    break;
                case TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_REVERSELANDSCAPE:
                    TccpLibHelper.Instance.RotateScreenRotation270Proxy(videoPtr);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Host resizes from layout changes reach the preview here as well as through the window's
        /// SizeChanged.
        /// </summary>
        private void FormHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Log.DTccp($"FormHost_SizeChanged");
            UpdatePreviewSize();
        }


        /// <summary>
        /// Only marks the drop handled. The transfer itself is started by PreviewDropFile.
        /// </summary>
        private void DropFile(object sender, DragEventArgs e)
        {
            e.Handled = true;
            return;
        }

        /// <summary>
        /// The tunneling preview event sees the drop before Drop. Dropped file paths are sent with
        /// the video port, and drops without file data are ignored.
        /// </summary>
        private void PreviewDropFile(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileName = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (fileName != null)
                {
                    FileTransferInHelper.Instance.TransferStart(fileName, (uint)VelroRen.App.PORT_VIDEO);
                }
            }
        }

        /// <summary>
        /// Handles a drag that starts on the phone side. Only a parsed model with type 1 continues.
        /// The handler then turns off drops on this window and releases the host's mouse capture.
        /// An overlay opens at this window's bounds, and OnDragDrop is its completion callback.
        /// </summary>
        private void OnDragEventCallback(string fileInfoJson, string packageName)
        {
            try
            {
                var model = SharedClass.Json.ToObject<DragEventModel>(fileInfoJson);
                if (model.type != 1)
                {
                    return;
                }
                Log.DTccp("OnDragEventCallback");
                RootView.AllowDrop = false;
                FormHost.ReleaseMouseCapture();
                // The overlay receives this window's current position and size plus the original
                // JSON, which it hands back to OnDragDrop.
                DragDropTopWindow.ShowWindow(this.Width, this.Height, this.Left, this.Top, model, packageName, this.OnDragDrop, fileInfoJson);
            }
            catch (Exception e)
            {
                // Any exception during parsing or opening the overlay is logged and not rethrown.
                Log.ETccp($"DragEventCb fail: {e}");
            }
        }


        /// <summary>
        /// Completion callback from the drag overlay. It turns drops back on. A missing target path
        /// confirms the task with code 2. Otherwise it confirms with code 1 and starts the outbound
        /// transfer of model.contents to savePath.
        /// </summary>
        public void OnDragDrop(DragEventModel model, string packageName, string fileInfoJson, string savePath)
        {
            Log.D("OnDragDrop");
            this.RootView.AllowDrop = true;
            if (savePath == null || savePath.Length <= 0)
            {
                Log.E("not find target path");
                Log.D("ConfirmFileTask---2");
                TccpLibHelper.Instance.ConfirmFileTask(fileInfoJson, 2);
            }
            else
            {
                Log.D("ConfirmFileTask---1");
                TccpLibHelper.Instance.ConfirmFileTask(fileInfoJson, 1);
                FileTransferOutHelper.Instance.TransferStart(model.contents, packageName, savePath);
            }
        }


        /// <summary>
        /// Returns true only on the transition into snapshot mode. It copies the preview into
        /// ScreenShotImage before hiding FormHost, so the image is in place when the host
        /// disappears.
        /// </summary>
        private bool ShowCapture()
        {
            if (isCapturing)
            {
                return false;
            }
            Log.D("开始截图");
            this.isCapturing = true;
            SetImageSource();
            FormHost.Visibility = Visibility.Hidden;
            return true;
        }

        /// <summary>
        /// Returns true only when a snapshot was showing. PhoneWindow_SizeChanged uses this to
        /// reapply the layout once.
        /// </summary>
        private bool DismissCapture()
        {
            if (!isCapturing)
            {
                return false;
            }
            Log.D($"取消截图");
            this.isCapturing = false;
            FormHost.Visibility = Visibility.Visible;
            return true;
        }

        /// <summary>
        /// Copies the hosted control's current pixels with GDI BitBlt (SRCCOPY) into a bitmap of
        /// the control's size, then converts that bitmap for ScreenShotImage.
        /// </summary>
        private void SetImageSource()
        {
            using (var g1 = System.Drawing.Graphics.FromHwnd(FormHost.Child.Handle))
            using (System.Drawing.Bitmap fullImg = new System.Drawing.Bitmap(FormHost.Child.Width, FormHost.Child.Height, g1))
            using (System.Drawing.Graphics g2 = System.Drawing.Graphics.FromImage(fullImg))
            {
                // Raw device contexts are taken from both Graphics objects for the BitBlt call.
                IntPtr d1 = g1.GetHdc();
                IntPtr d2 = g2.GetHdc();
                PhoneWindowWinApi.BitBlt(d2, 0, 0, FormHost.Child.Width, FormHost.Child.Height, d1, 0, 0, 0x00CC0020 /* SRCCOPY */);
                // Both contexts are released before the bitmap is used further. A Graphics object
                // cannot be used while its HDC is held.
                g1.ReleaseHdc(d1);
                g2.ReleaseHdc(d2);

                // Conversion happens inside the using block, before fullImg is disposed.
                ScreenShotImage.Source = BitmapUtils.BitmapToImageSource(fullImg);
            }
        }
    }


}
