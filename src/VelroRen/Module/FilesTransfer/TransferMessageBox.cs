using System.Windows;
using System.Windows.Controls;

namespace VelroRen.Module.FilesTransfer
{
    /// <summary>
    /// The small message windows of the file transfers, each kept in its msgBox while it is open.
    /// </summary>
    public static class TransferMessageBox
    {
        public static class UserCenter
        {
            public static Window msgBox;
        }

        public static class CopySuccessMB
        {
            public static Window msgBox;

            /// <summary>
            /// Tells that the copied files are on the clipboard.
            /// </summary>
            public static void Show()
            {
                msgBox?.Close();
                Window box = new Window
                {
                    Content = new TextBlock { Text = App.CurrentApp.LanguageManager.GetLangString("CopySuccessText"), Margin = new Thickness(16) },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.ToolWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ShowInTaskbar = false,
                    Topmost = true
                };
                box.Closed += (s, e) =>
                {
                    if (msgBox == box)
                    {
                        msgBox = null;
                    }
                };
                msgBox = box;
                box.Show();
            }
        }
    }
}
