/*
 * Shows a borderless strip pinned to the screen's top-left corner, 100 units tall, as wide as
 * ScreenHelper reports, and hidden from the taskbar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ObreRen.Utils;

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
    }
}
