/*
 * Shows a full-width toolbar pinned to the top of the screen for a full-screen phone window, sized
 * from screen width, DPI scale and a base height of 42. It listens on the shared "key_event"
 * Messenger token. Hotspot status messages update the hotspot icon and toggle whatever port they
 * carry, while MINI, RESTORE and CLOSE act only when the message value equals the view model's
 * port. The hotspot toggle calls TccpLibHelper to open or close it, and the socket's result
 * callback syncs the toggle from App.isOpenAp on the UI thread. Subscriptions are added on Loaded,
 * except the display-settings one added in the constructor, and all are removed on Unloaded.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ObreRen.Constant.UI;
using ObreRen.Module.TCCP.Models;
using ObreRen.Utils;
using ObreRen.ViewModel;
using VelroRen.Module;
using VelroRen.Module.IPC;

namespace VelroRen.Views
{
    /// <summary>
    /// FullScreenToolbar.xaml 的交互逻辑
    /// </summary>
    public partial class FullScreenToolbar : Window
    {

        private PhoneWindowViewModel _viewModel;
        private const int BASICHEIGHT = 42;
        public FullScreenToolbar(bool isMainCastingWindow = true, PhoneWindowViewModel viewModel = null)
        {
            InitializeComponent();
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            // Sizing runs before the view model is attached; it only reads screen metrics.
            InitCurrentSize(ScreenHelper.GetCurrentScale());
            InitViewModel(viewModel: viewModel);
            // A null view model counts as not topmost and shows the normal template.
            SetTopmostResource(_viewModel?.GetTopMost() == true);
            this.Loaded += FullScreenToolbar_Loaded;
            this.Unloaded += FullScreenToolbar_Unloaded;
            this.Activated +=FullScreenToolbar_Activated;
        }
        private void FullScreenToolbar_Activated(object sender, EventArgs e)
        {
          Log.D("------------------_viewModel.isTopMost {0}  -------", _viewModel?.GetTopMost());
        }

        private void InitViewModel(PhoneWindowViewModel viewModel)
        {
            if (viewModel == null)
            {
                Log.D("FullScreenToolbar ViewModel is Null");
                return;
            }
            _viewModel = viewModel;
            this.DataContext = _viewModel;
        }

        private void FullScreenToolbar_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
            SocketOperations.Instance.onOpenApResultCallbackEvent -= OnOpenApResult;
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
        }

        /// <summary>
        /// The window handle used by HideAltTab exists by Loaded, so the style change and
        /// subscriptions are made here.
        /// </summary>
        private void FullScreenToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            HideAltTab();
            Messenger.Default.Register<KeyValuePair<PhoneWindowConstant.KEY_CODE, int>>(this, "key_event", HandleKeyEvent);
            SocketOperations.Instance.onOpenApResultCallbackEvent += OnOpenApResult;
            // The topmost button is always disabled here, so topmost state is shown but cannot be
            // changed from this bar.
            WindowTop.IsEnabled = false;//根据多窗口需求，先改为只能唯一一个置顶
            // Hotspot controls become visible only when the connected device reports the
            // network-sharing ability.
            if (LocalSocketClientHelper.Instance.GetAbility(TccpExAbilityModel.NETWORK_SHARING))
            {
                ImageAp.Visibility = Visibility.Visible;
                OpenAp.Visibility = Visibility.Visible;
                // With connectType 16 the hotspot controls stay visible but are dimmed and the
                // toggle is disabled.
                if (App.connectType == 16)
                {
                    ImageAp.Opacity = 0.3;
                    OpenAp.IsEnabled = false;
                }
            }
        }

        private void ToggleWindowTop(int port)
        {
            if (port != _viewModel?.port) return;
            SetTopmostResource(_viewModel.GetTopMost());
        }
        /// <summary>
        /// Swaps the button's control template from application resources to show the selected or
        /// normal topmost look.
        /// </summary>
        void SetTopmostResource(bool IsTopmost)
        {
            if (IsTopmost)
            {
                WindowTop.SetValue(Button.TemplateProperty, App.Current.Resources["WindowTopSelectedControlTemplate"]);
            }
            else
            {
                WindowTop.SetValue(Button.TemplateProperty, App.Current.Resources["WindowTopNormalControlTemplate"]);
            }
        }

        void HandleKeyEvent(KeyValuePair<PhoneWindowConstant.KEY_CODE, int> message)
        {
            PhoneWindowConstant.KEY_CODE key = message.Key;
            // For the two hotspot keys the message value is a status, not a port. 1 selects the
            // open icon, 0 the not-enabled icon and any other value the normal icon, and APENABLED
            // enables the toggle while APNOENABLED disables it.
            if (key == PhoneWindowConstant.KEY_CODE.APENABLED)
            {
              
                if (message.Value == 1) {
                    ImageAp.Source = new Uri("/Assets/hotspot_open.svg", UriKind.Relative);
                    OpenAp.IsEnabled = true;
                } else if (message.Value == 0) {
                    ImageAp.Source = new Uri("/Assets/hotspot_noEnabled.svg", UriKind.Relative);
                    OpenAp.IsEnabled = true;
                } else  {
                    ImageAp.Source = new Uri("/Assets/hotspot_normal.svg", UriKind.Relative);
                    OpenAp.IsEnabled = true;
                }
            }
            else if (key == PhoneWindowConstant.KEY_CODE.APNOENABLED)
            {
                if (message.Value == 1) {
                    ImageAp.Source = new Uri("/Assets/hotspot_open.svg", UriKind.Relative);
                    OpenAp.IsEnabled = false;
                } else if (message.Value == 0) {
                    ImageAp.Source = new Uri("/Assets/hotspot_noEnabled.svg", UriKind.Relative);
                    OpenAp.IsEnabled = false;
                } else  {
                    ImageAp.Source = new Uri("/Assets/hotspot_normal.svg", UriKind.Relative);
                    OpenAp.IsEnabled = false;
                }
            }

            // The hotspot branches above run for every message, but the window actions below need
            // the value to equal this window's port.
            if (message.Value != _viewModel?.port)
                return;
            switch (key)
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
                default:
                    break;
            }
        }

        private void InitCurrentSize(double scale)
        {
            double widthScale = ScreenHelper.GetWidthScale();
            this.Width = ScreenHelper.GetScreenWidth() * ScreenHelper.GetCurrentScale();
            // For example scale 2 and width scale 1 give a height of 42 * 2 * 1 = 84.
            this.Height = BASICHEIGHT * scale * widthScale;
            Left = 0;
            Top = 0;
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            InitCurrentSize(ScreenHelper.GetCurrentDpiScaleByWidth());
        }

        private void HideAltTab()
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            PhoneWindowWinApi.SetWindowLong(windowInteropHelper.Handle, PhoneWindowWinApi.GWL_EXSTYLE, (IntPtr)PhoneWindowWinApi.WS_EX_TOOLWINDOW);
        }

        /// <summary>
        /// Maps the clicked caption button to MINI or RESTORE, with any other sender counting as
        /// CLOSE, and broadcasts the key code alone, without a port, on the "key_event" token.
        /// </summary>
        private void WindowButton_Click(object sender, RoutedEventArgs e)
        {
            PhoneWindowConstant.KEY_CODE keyCode = sender == WindowMini ? PhoneWindowConstant.KEY_CODE.MINI
                : sender == WindowRestore ? PhoneWindowConstant.KEY_CODE.RESTORE : PhoneWindowConstant.KEY_CODE.CLOSE;
            Messenger.Default.Send(keyCode, "key_event");
        }

        /// <summary>
        /// The toggle's new checked state decides the request; the displayed state is later set
        /// from App.isOpenAp by StateUpdate when the result callback arrives.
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

        private void OnOpenApResult(bool state)
        {
            // Invoke runs StateUpdate on the window's dispatcher thread and blocks the caller
            // until it finishes, so the control is touched on its own thread.
            Dispatcher.Invoke(StateUpdate);
        }

        public void StateUpdate()
        {
          
            OpenAp.IsChecked = App.isOpenAp;
        }
    }
}
