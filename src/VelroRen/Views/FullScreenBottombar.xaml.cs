/*
 * Shows a full-width navigation bar pinned to the bottom of the screen for a full-screen phone
 * window, sized from screen width, DPI scale and a base height of 48. Its buttons and external
 * senders post key messages on the shared "key_event" Messenger token. The bar handles only
 * messages whose value matches its view model's port: it hides on MINI or RESTORE, closes on
 * CLOSE, and forwards HOME, BACK and APP_SWITCH to the device through TccpLibHelper. Messenger
 * registration happens on Loaded and ends on Unloaded, and the display-settings subscription made
 * in the constructor is also removed on Unloaded.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using ObreRen.Constant.UI;
using ObreRen.Utils;
using ObreRen.ViewModel;
using VelroRen.Module;

namespace VelroRen.Views
{
    /// <summary>
    /// FullScreenBottombar.xaml 的交互逻辑
    /// </summary>
    public partial class FullScreenBottombar : Window
    {
        private PhoneWindowViewModel _viewModel;
        private const int BASICHEIGHT = 48;
        //应用主界面输入框是否显示快捷键控制窗口
        private bool isShowShortcutKey = false;

        public FullScreenBottombar(bool isMainCastingWindow = true, PhoneWindowViewModel viewModel = null ,bool isShowShortcutKey = false)
        {
            InitializeComponent();
            InitViewModel(viewModel: viewModel);
            // SystemEvents is static and keeps this window referenced until the Unloaded handler
            // unsubscribes.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            InitCurrentSize(ScreenHelper.GetCurrentScale());
            this.Loaded += FullScreenBottombar_Loaded;
            this.Unloaded += FullScreenBottombar_Unloaded;
            this.isShowShortcutKey = isShowShortcutKey;

            if (!this.isShowShortcutKey) {
                stackPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void FullScreenBottombar_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
        }

        private void FullScreenBottombar_Loaded(object sender, RoutedEventArgs e)
        {
            HideAltTab();
            Messenger.Default.Register<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
        }

        /// <summary>
        /// A null view model leaves _viewModel and DataContext unset, so bindings stay empty and
        /// every key message is ignored.
        /// </summary>
        private void InitViewModel(PhoneWindowViewModel viewModel)
        {
            if (viewModel == null)
            {
                Log.D("FullScreenBottombar ViewModel is Null");
                return;
            }
            _viewModel = viewModel;
            this.DataContext = _viewModel;
        }

        void HandleKeyEvent(KeyValuePair<PhoneWindowConstant.KEY_CODE, int> message)
        {
            // Comparing with a null port is never equal, so with no view model the method always
            // returns here.
            if (message.Value != _viewModel?.port)
                return;
            switch (message.Key)
            {
                case PhoneWindowConstant.KEY_CODE.MINI:
                    Visibility = Visibility.Hidden;
                    break;
                case PhoneWindowConstant.KEY_CODE.RESTORE:
                    Visibility = Visibility.Hidden;
                    break;
                case PhoneWindowConstant.KEY_CODE.CLOSE:
                    Close();
                    break;
                case PhoneWindowConstant.KEY_CODE.HOME:
                    TccpLibHelper.Instance.SendHomeKeyEvent(_viewModel.videoPtr);
                    break;
                case PhoneWindowConstant.KEY_CODE.BACK:
                    TccpLibHelper.Instance.SendBackKeyEvent(_viewModel.videoPtr);
                    break;
                case PhoneWindowConstant.KEY_CODE.APP_SWITCH:
                    TccpLibHelper.Instance.SendAppSwitchKeyEvent(_viewModel.videoPtr);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Routes the button press through the Messenger instead of calling the device directly, so
        /// this window's own HandleKeyEvent and any other window on the same port receive it.
        /// </summary>
        private void NavButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel == null)
                return;
            // Any sender other than the Home and Back buttons maps to APP_SWITCH.
            PhoneWindowConstant.KEY_CODE keyCode = sender == PopPhoneHome ? PhoneWindowConstant.KEY_CODE.HOME
                : sender == PopPhoneBack ? PhoneWindowConstant.KEY_CODE.BACK : PhoneWindowConstant.KEY_CODE.APP_SWITCH;
            Messenger.Default.Send(new KeyValuePair<PhoneWindowConstant.KEY_CODE, int>(keyCode, _viewModel.port), "key_event");
        }

        private void InitCurrentSize(double scale)
        {
            double widthScale = ScreenHelper.GetWidthScale();
            this.Width = ScreenHelper.GetScreenWidth() * ScreenHelper.GetCurrentScale();
            // For example scale 1.5 and width scale 1 give a height of 48 * 1.5 * 1 = 72.
            this.Height = BASICHEIGHT * scale * widthScale;
            Left = 0;
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            // Measures the screen that contains this window, so the bar sits on the monitor it is
            // shown on.
            double heightScreen = System.Windows.Forms.Screen.FromHandle(windowInteropHelper.Handle).Bounds.Height * ScreenHelper.GetCurrentScale();
            // Placing the top at screen height minus bar height docks the bar to the bottom edge.
            Top = heightScreen - Height;
        }
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // After a display change the scale is read with the width-based DPI helper, not the
            // one used at construction.
            InitCurrentSize(ScreenHelper.GetCurrentDpiScaleByWidth());
        }

        private void HideAltTab()
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            // Replaces the whole extended style with the tool-window style, which keeps the bar
            // out of the Alt+Tab list.
            PhoneWindowWinApi.SetWindowLong(windowInteropHelper.Handle, PhoneWindowWinApi.GWL_EXSTYLE, (IntPtr)PhoneWindowWinApi.WS_EX_TOOLWINDOW);
        }
    }
}
