/*
 * Hosts audio playback for a stream from the remote device. On load it puts a zero-size WinForms
 * PictureBox into FormHost and passes its native handle to TccpLibHelper.SetupPreview, with a ws
 * address built from App.P2P_REMOTE_IP and App.PORT_AUDIO. It also subscribes to the
 * close_audio_window message. Unloading unsubscribes, and closing tells the library that the audio
 * port's stream is closed.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Forms;
using ObreRen;
using ObreRen.Utils;
using VelroRen.Module;
using VelroRen.Module.TCCP.Models.Local;
using VelroRen.Utils;

namespace VelroRen.Views
{
    /// <summary>
    /// AudioPhoneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AudioPhoneWindow : Window
    {
        public static void ShowWindow()
        {
            Log.E($"AudioPhoneWindow ShowWindow");
            // Each call creates and shows a separate window instance.
            AudioPhoneWindow audioPhoneWindow = new AudioPhoneWindow();
            audioPhoneWindow.Show();
        }


        public AudioPhoneWindow()
        {
            InitializeComponent();

            Loaded += AudioPhoneWindow_Loaded;
            Unloaded += AudioPhoneWindow_Unloaded;
            Closed += AudioPhoneWindow_Closed;
        }

        private void AudioPhoneWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Log.E($"AudioPhoneWindow AudioPhoneWindow_Loaded");
            // The handle must exist before SetupPreview is called, so the PictureBox is created
            // first.
            var handle = InitPreviewHandle();
            SetupPreview(handle);
            RegisterMessage();

        }

        private void AudioPhoneWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            UnRegisterMessage();
        }

        private void AudioPhoneWindow_Closed(object sender, System.EventArgs e)
        {
            Log.ETccp($"----- 关闭 audio port:{App.PORT_AUDIO}");
            // Runs on every close, whether the close came from the message or from the user.
            TccpLibHelper.Instance.NotifyStreamClosed((uint)App.PORT_AUDIO);
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        private void RegisterMessage()
        {
            Messenger.Default.Register<bool>(this, "close_audio_window", HandleCloseAudioWindow);
        }

        /// <summary>
        /// 注销消息
        /// </summary>
        private void UnRegisterMessage()
        {
            Messenger.Default.Unregister<bool>(this, "close_audio_window", HandleCloseAudioWindow);
        }

        /// <summary>
        /// 关闭audio窗口
        /// </summary>
        private void HandleCloseAudioWindow(bool state)
        {
            // A false payload is ignored, and only true closes the window.
            if (state)
            {
                OnCloseWindow();
            }
        }

        /// <summary>
        /// 关闭音频窗口
        /// </summary>
        private void OnCloseWindow()
        {
            // Dispatcher.Invoke runs the close on the UI thread, because the message may be sent
            // from any thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                Log.D("关闭Audio窗口");
                SystemCommands.CloseWindow(this);
            }));
        }

        /// <summary>
        /// 初始化hanle，给TCCP播放用
        /// </summary>
        private System.IntPtr InitPreviewHandle()
        {
            // Forms里用的时候要记住清理
            Log.E($"AudioPhoneWindow InitPreviewHandle");

            var pictureBox = new PictureBox()
            {
                Width = 0,
                Height = 0,
                BackColor = System.Drawing.Color.Yellow,
            };
            FormHost.Child = pictureBox;
            // Reading Handle forces the control's native window to be created, so the library gets
            // a window with no visible area.
            return pictureBox.Handle;
        }

        /// <summary>
        /// 设置音频播放参数
        /// </summary>
        private void SetupPreview(System.IntPtr handle)
        {
            var url = $"ws://{App.P2P_REMOTE_IP}:{App.PORT_AUDIO}";
            // Width and height are 0, and the audio format is 44100 Hz, two channels, 16 bits per
            // sample.
            TccpLibHelper.Instance.SetupPreview(url: url,
                _width: 0,
                _height: 0,
                sample_rate: 44100,
                channels: 2,
                bits_per_sample: 16,
                _windowHandle: handle);
        }
    }
}
