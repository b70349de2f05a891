/*
 * Test window whose minimize, maximize, restore and close come from its own buttons and from
 * MvvmLight messages. The constructor makes it topmost, subscribes to the key_event and window_top
 * tokens, and hooks SizeChanged. That handler opens full-screen toolbar and bottom bar windows
 * owned by this one while maximized and closes them when the window returns to normal.
 */
using System.Windows;
using System.Windows.Controls;
using ObreRen.Utils;
using ObreRen.Constant.UI;
using CommonLib;
using GalaSoft.MvvmLight.Messaging;
using Size = System.Windows.Size;
using ObreRen.Constant;
using System.Windows.Shell;
using System.Drawing;
using System.Windows.Interop;

namespace VelroRen.PlayGround.xp
{
    /// <summary>
    /// TccpLibTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TccpLibTestWindow : Window
    {
        private VelroRen.Views.FullScreenToolbar fullScreenToolbar;
        private VelroRen.Views.FullScreenBottombar fullScreenBottombar;
        public TccpLibTestWindow()
        {
            InitializeComponent();
            Topmost = true;
            // Registered with this as recipient; only messages sent with the matching token and
            // payload type reach these handlers.
            Messenger.Default.Register<PhoneWindowConstant.KEY_CODE>(this, "key_event", HandleKeyEvent);
            Messenger.Default.Register<string>(this, "window_top", ToggleWindowTop);
            SizeChanged += TccpLibTestWindow_SizeChanged;
        }

        private void TccpLibTestWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs on every size change, so each change while maximized builds and shows a new
            // pair with fresh PhoneWindowViewModel instances and replaces the references held in
            // the fields.
            if (this.WindowState == WindowState.Maximized)
            {
                fullScreenToolbar = new VelroRen.Views.FullScreenToolbar(true, new ObreRen.ViewModel.PhoneWindowViewModel());
                // Owner ties each bar to this window, so it stays above it and is minimized and
                // closed along with it.
                fullScreenToolbar.Owner = this;
                fullScreenToolbar.Show();


                fullScreenBottombar = new VelroRen.Views.FullScreenBottombar(true, new ObreRen.ViewModel.PhoneWindowViewModel());
                fullScreenBottombar.Owner = this;
                fullScreenBottombar.Show();
            }
            else if (this.WindowState == WindowState.Normal)
            {
                // A minimized state matches neither branch and leaves the bars open. The
                // null-conditional calls cover a window that was never maximized.
                fullScreenToolbar?.Close();
                fullScreenBottombar?.Close();
            }
        }

        private void HandleKeyEvent(PhoneWindowConstant.KEY_CODE keyCode)
        {
            switch (keyCode)
            {
                case PhoneWindowConstant.KEY_CODE.MAX:
                    // MAX is accepted but does nothing here; maximizing is done by Max_Click.
                    break;
                case PhoneWindowConstant.KEY_CODE.MINI:
                    SystemCommands.MinimizeWindow(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.RESTORE:
                    SystemCommands.RestoreWindow(this);
                    break;
                case PhoneWindowConstant.KEY_CODE.CLOSE:
                    SystemCommands.CloseWindow(this);
                    break;
            }
        }

        private void ToggleWindowTop(string msg)
        {
            // The message text is ignored; each message flips the current Topmost setting.
            Topmost = !Topmost;
        }

        private void mini_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void Max_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
