/*
 * Joins a cast to the windows: on the controller's CAST it connects the TCCP library to the phone,
 * opens PhoneWindow when the phone announces its video stream and AudioPhoneWindow when it
 * announces its audio, closes them on teardown or a failed connect, and hands the phone's storage
 * figures, notifications and opened hotspot on to the controller.
 */
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ObreRen.Constant;
using ObreRen.Constant.UI;
using ObreRen.ViewModel;
using ObreRen.Views;
using SL.FilesTransfer;
using VelroRen;
using VelroRen.Module;
using VelroRen.Module.IPC;
using VelroRen.Views;

namespace ObreRen.Utils
{
    public class PhoneWindowUtils
    {
        public static PhoneWindowUtils Instance { get; } = new PhoneWindowUtils();

        /// <summary>
        /// Runs once, for the single Instance; every library callback handler is subscribed here
        /// and never removed.
        /// </summary>
        private PhoneWindowUtils()
        {
            FileTransferDispatcher.Instance.Init();
            SimpleIoc.Default.Register<PhoneWindowViewModel>();
            TccpLibCallbackHelper callbacks = TccpLibCallbackHelper.Instance;
            // Asks for storage on each successful connect; the figures come back through
            // OnGetStorageSizeCallback and go straight to the controller.
            callbacks.OnTccpConnectSuccessCallback += () => TccpLibHelper.Instance.RequestStorageSize();
            callbacks.OnGetStorageSizeCallback += (used, total) => LocalSocketClientHelper.Instance.SendStorage(used, total);
            // The notification id and time are dropped; only the title and the message are
            // forwarded.
            callbacks.OnMsgNotifyCallback += (id, title, message, time) => LocalSocketClientHelper.Instance.SendNotificationMessage(title, message, true);
            callbacks.OnOpenApResultCallback += (ssid, password, bssid, state) =>
            {
                // FAILED and TIMEOUT are ignored and the bssid is dropped, so the controller only
                // hears of a hotspot that opened.
                if (state == TccpLibConstant.OPEN_AP_STATE.SUCCESS)
                {
                    LocalSocketClientHelper.Instance.SendApSSID(ssid, password);
                }
            };
            callbacks.OnVideoPreviewCallback += OnVideoPreview;
            callbacks.OnAudioPlayCallback += OnAudioPlay;
            // Teardown and a failed connect share OnCastClosed, so either one closes the windows
            // and reports that nothing is casting.
            callbacks.OnTearDownCallback += OnCastClosed;
            callbacks.OnTccpConnectFailCallback += OnCastClosed;
            callbacks.OnStopPlayCallback += port =>
            {
                // Only a stop on the video port that OnVideoPreview recorded reports the end of
                // casting; a stop on the audio port changes nothing here.
                if (port == App.PORT_VIDEO)
                {
                    LocalSocketClientHelper.Instance.SendIsCasting(false);
                }
            };
        }

        public void TccpLibConnect(int port)
        {
            TccpLibHelper.Instance.Connect(App.P2P_REMOTE_IP, port);
        }

        public void OpenMainScreen()
        {
            TccpLibHelper.Instance.OpenMainScreen();
        }

        private void OnVideoPreview(short port, short eventPort, short width, short height, short type, short rotation, string extra, TccpLibConstant.NAVIGATION_STATUS currentNavMode)
        {
            App.PORT_VIDEO = port;
            App.TP_WIDTH = width;
            App.TP_HEIGHT = height;
            // Maps 1 to landscape, 2 to SEASCAPE and 3 to reverse landscape; 0 and any other
            // value, such as 4 or -1, give portrait.
            switch (rotation)
            {
                case 1:
                    App.SCREEN_ORIENTATION = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_LANDSCAPE;
                    break;
                case 2:
                    App.SCREEN_ORIENTATION = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_SEASCAPE;
                    break;
                case 3:
                    App.SCREEN_ORIENTATION = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_REVERSELANDSCAPE;
                    break;
                default:
                    App.SCREEN_ORIENTATION = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_PORTRAIT;
                    break;
            }
            // Invoke blocks the calling thread until the UI thread has opened the window, since
            // WPF windows belong to the dispatcher's thread.
            Application.Current.Dispatcher.Invoke(() => PhoneWindow.ShowWindow(App.SHOW_NAV_BOTTOM, App.SCREEN_ORIENTATION));
        }

        private void OnAudioPlay(short port)
        {
            App.PORT_AUDIO = port;
            // The audio port is stored either way; the separate audio window opens only when
            // AUDIO_ISOLATE is set.
            if (App.AUDIO_ISOLATE)
            {
                Application.Current.Dispatcher.Invoke(AudioPhoneWindow.ShowWindow);
            }
        }

        private void OnCastClosed()
        {
            // Both messages go out by token through the MVVM Light messenger, so only recipients
            // registered with the same type and token react.
            Messenger.Default.Send(PhoneWindowConstant.P2P_STATE.P2P_STATE_CLOSE, "p2p_state_change");
            Messenger.Default.Send(true, "close_audio_window");
            LocalSocketClientHelper.Instance.SendIsCasting(false);
        }
    }
}
