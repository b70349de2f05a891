/*
 * Shows file-transfer progress in a borderless, topmost window that is its own binding source.
 * Callers push values through UpdateProgress, whose change notifications move the progress bar.
 * Cancel stops the transfer through shared helper instances, notifies subscribers and closes the
 * window; FileTransferCompleted only closes it.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VelroRen;
using VelroRen.Module.TCCP.FileTransfer;

namespace SL.Views
{
    public partial class FileTransferProgressWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private string fileProgress;
        private double totalProgress;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public FileTransferProgressWindow()
        {
            InitializeComponent();
            // Makes the XAML binding on TotalProgress resolve against this window.
            this.DataContext = this;
            this.Loaded += FileTransferProgressWindow_Loaded;
            WindowStartupLocation = WindowStartupLocation.Manual;
            // With the XAML size of 360 by 120, Left is the screen width minus 365 and Top is the
            // screen height minus 110.
            Left = SystemParameters.FullPrimaryScreenWidth - this.Width - 5;
            Top = SystemParameters.FullPrimaryScreenHeight - this.Height + 10;
            Topmost = true;
            // FileProgress is still null here, and the title is set only here, so later
            // FileProgress changes don't refresh it.
            ProcessTitle.Text = string.Format(App.CurrentApp.LanguageManager.GetLangString("FileProgressText2"), FileProgress);
        }

        private void FileTransferProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The continuation runs off the UI thread, so Activate is marshalled back through the
            // Dispatcher.
            Task.Delay(500).ContinueWith(t =>
            {
                Dispatcher.Invoke(Activate);
            });
        }

        public delegate void UserCancelEvent();
        public event UserCancelEvent OnUserCancelEventCallback;

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        public string FileProgress
        {
            get => fileProgress;
            set
            {
                fileProgress = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(FileProgress)));
            }
        }

        public double TotalProgress
        {
            get => totalProgress;
            set
            {
                totalProgress = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(TotalProgress)));
            }
        }

        public void UpdateProgress(string fileProgress, double totalProgress)
        {
            // Raises the FileProgress notification only when the text changes, while TotalProgress
            // is always set and notified.
            if (FileProgress != fileProgress)
            {
                FileProgress = fileProgress;
            }
            TotalProgress = totalProgress;
        }

        public void FileTransferCompleted()
        {
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Stops the running transfer, clears queued tasks, tells subscribers, then closes the
            // window.
            VelroRen.Module.TccpLibHelper.Instance.CancelFileTransfer();
            VelroRen.Module.TCCP.FileTransfer.FileTransferOutHelper.Instance.ClearAllTasks();
            OnUserCancelEventCallback?.Invoke();
            Close();
        }
    }
}
