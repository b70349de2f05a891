/*
 * Shows a borderless strip pinned to the screen's top-left corner, 100 units tall, as wide as
 * ScreenHelper reports, and hidden from the taskbar. Its buttons send the window-top and key
 * messages that the casting window answers; the strip closes itself after mini, restore or close.
 * Its hotspot toggle opens or closes the phone's hotspot.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ObreRen.Constant.UI;
using ObreRen.Utils;
using VelroRen.Module;

namespace VelroRen.Views
{
    public partial class FullScreenOpsWindow : Window
    {
        /// <summary>
        /// 显示窗口
        /// </summary>
        public static void ShowWindow()
        {
            // Each call builds a new window, so repeated calls open several strips.
            var opsWindow = new FullScreenOpsWindow
            {
                ShowInTaskbar = false,
                Top = 0,
                Left = 0,
                Width = ScreenHelper.GetScreenWidth(),
                Height = 100
            };
            opsWindow.Show();
        }

        public FullScreenOpsWindow()
        {
            InitializeComponent();
        }

        private void WindowButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender == WindowTop)
            {
                Messenger.Default.Send(string.Empty, "window_top");
                return;
            }
            PhoneWindowConstant.KEY_CODE keyCode = sender == WindowMini ? PhoneWindowConstant.KEY_CODE.MINI
                : sender == WindowRestore ? PhoneWindowConstant.KEY_CODE.RESTORE : PhoneWindowConstant.KEY_CODE.CLOSE;
            Messenger.Default.Send(keyCode, "key_event");
            Close();
        }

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
    }
}
