/*
 * Wraps a single TccpLib instance and forwards preview, input, connection, access-point and
 * file-transfer requests to its Proxy methods. Most methods pass their arguments through
 * unchanged. The exceptions convert a value (the port to ushort, the file id to a string), log the
 * call, or check a condition first, as OpenAP and SendShortcutType do. The instance is created on
 * first access to Instance and handed out by TccpLibInstance, so every caller in the process uses
 * the same wrapper.
 */
using System;
using Windows.Devices.Bluetooth;
using ObreRen.Utils;

namespace VelroRen.Module
{
    internal class TccpLibHelper
    {
        private static TccpLibHelper _instance = null;
        private static readonly object obj = new object();
        /// <summary>
        /// Created once in the constructor and never replaced.
        /// </summary>
        private TccpLib _tccpLib;

        /// <summary>
        /// The double null check means the constructor, and so the TccpLib construction, runs once
        /// even when several threads ask first.
        /// </summary>
        public static TccpLibHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new TccpLibHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private TccpLibHelper()
        {
            _tccpLib = new TccpLib();
        }

        /// <summary>
        /// Returns the same wrapped object that TccpLibDelegateHelper keeps.
        /// </summary>
        public TccpLib TccpLibInstance()
        {
            return _tccpLib;
        }

        public IntPtr SetupPreview(String url, int _width, int _height, int sample_rate, int channels, int bits_per_sample, IntPtr _windowHandle)
        {
            // The returned IntPtr comes straight from the native side; no null or error check is
            // made here.
            return _tccpLib.SetupPreviewProxy(url, _width, _height, sample_rate, channels, bits_per_sample, _windowHandle);
        }

        public void SendPreviewMessage(IntPtr lpHandle, uint dwMsg, IntPtr lpParam)
        {
            _tccpLib.SendPreviewMessageProxy(lpHandle, dwMsg, lpParam);
        }

        /// <summary>
        /// 切换投送画面
        /// </summary>
        /// <param name="lpHandle"></param>
        /// <param name="mode">调整的模式（方向）0：不变；1：水平翻转（左右翻转）；2：垂直翻转（上下翻转）</param>
        /// <param name="toPort">需要调整到的port</param>
        public void ReparentPreviewContent(IntPtr lpHandle, uint mode, uint toPort)
        {
            _tccpLib.ReparentPreviewContentProxy(lpHandle, mode, toPort);
        }

		/// <summary>
		/// 设置投送帧率
		/// </summary>
		/// <param name="lpHandle"></param>
		/// <param name="fps"> 0：1Fpx；1：10Fpx；2：30Fpx </param>
		public void SetPreviewFps(IntPtr lpHandle, uint fps)
		{
			_tccpLib.SetPreviewFpsProxy(lpHandle, fps);

		}

        public void SendPreviewUIBCMessage(IntPtr lpHandle, uint dwMsg, IntPtr lpParam)
        {
            _tccpLib.SendPreviewUIBCMessageProxy(lpHandle, dwMsg, lpParam);
        }

        // 发送HomeKey事件
        public void SendHomeKeyEvent(IntPtr lpHandle)
        {
            _tccpLib.SendHomeKeyEventProxy(lpHandle);
        }

        // 发送BackKey事件
        public void SendBackKeyEvent(IntPtr lpHandle)
        {
            _tccpLib.SendBackKeyEventProxy(lpHandle);
        }

        // 发送AppSwitchKey事件
        public void SendAppSwitchKeyEvent(IntPtr lpHandle)
        {
            _tccpLib.SendAppSwitchKeyEventProxy(lpHandle);
        }

        public void RotateScreenRotation0Proxy(IntPtr lpHandle)
        {
            _tccpLib.RotateScreenRotation0Proxy(lpHandle);
        }

        public void RotateScreenRotation90Proxy(IntPtr lpHandle)
        {
            _tccpLib.RotateScreenRotation90Proxy(lpHandle);
        }

        public void RotateScreenRotation180Proxy(IntPtr lpHandle)
        {
            _tccpLib.RotateScreenRotation180Proxy(lpHandle);
        }

        public void RotateScreenRotation270Proxy(IntPtr lpHandle)
        {
            _tccpLib.RotateScreenRotation270Proxy(lpHandle);
        }

        public void UpdateSziePreview(IntPtr lpHandle)
        {
            _tccpLib.UpdateSziePreviewProxy(lpHandle);
        }

        public void RefreshPreview(IntPtr lpHandle)
        {
            _tccpLib.RefreshPreviewProxy(lpHandle);
        }

        public void ClosePreview(IntPtr lpHandle)
        {
            _tccpLib.ClosePreviewProxy(lpHandle);
        }

        public void SetMouseMode(IntPtr lpHandle, UInt32 mouseMode)
        {
            _tccpLib.SetMouseModeProxy(lpHandle, mouseMode);
        }

        public void Connect(String ip, int port)
        {
            // The cast keeps the low 16 bits in the default unchecked context, so 8080 passes
            // unchanged and 70000 becomes 4464.
            _tccpLib.ConnectProxy(ip, (ushort)port);
        }

        public void DisConnect()
        {
            _tccpLib.DisConnectProxy();
        }

        public void TearDown()
        {
            _tccpLib.TearDownProxy();
        }

        public void OpenMsgNotify(uint dwId, uint dwMode)
        {
            _tccpLib.OpenMsgNotifyProxy(dwId, dwMode);
        }

        public void RotateScreen(UInt16 wId, int nDir)
        {
            _tccpLib.RotateScreenProxy(wId, nDir);
        }

        public void NotifyStreamClosed(uint dwPort)
        {
            _tccpLib.NotifyStreamClosedProxy(dwPort);
        }
        public void SetFps(uint port, uint fps)
        {
            _tccpLib.SetFpsProxy(port, fps);
        }

        public void SetLogPath(string lpLogPath)
        {
            _tccpLib.SetLogPathProxy(lpLogPath);
        }

        public void ReparentContent(uint mode, uint fromPort, uint toPort)
        {
            _tccpLib.ReparentContentProxy(mode, fromPort, toPort);
        }

        public void RequestStorageSize()
        {
            _tccpLib.RequestStorageSizeProxy();
        }

        //下载文件
        public void DownloadFile(String uri, String name, String format, int type, String packageName, String savePath, String id)
        {
            // Logged before the call; format, type and packageName are not logged.
            Log.DTccp("DownloadFile uri:{0}, name:{1}, savePath:{2} id:{3}", uri, name, savePath, id);
            _tccpLib.DownloadFileProxy(uri, name, format, type, packageName, savePath, id);
        }

        //取消传输
        public void CancelFileTransfer()
        {
            Log.D("取消当前文件传输");
            // Cancels on the native side only; the queues in the file transfer helpers are cleared
            // by their own CancelFileTransfer.
            _tccpLib.CancelFileTransferProxy();
        }

        public void SetFileTransferConfig(string keepFilePath, int isCheck, int algorithmType, int delay)
        {
            _tccpLib.SetFileTransferConfigProxy(keepFilePath, isCheck, algorithmType, delay);
        }

        //发送文件
        public void SendFile(String path, uint videoPort, uint type, ulong id)
        {
            Log.DTccp("SendFile path:{0}", path);
            // The ulong id is sent as its decimal string, so 0 becomes "0".
            _tccpLib.SendFileProxy(path, videoPort, type, id.ToString());
        }

        public void ReceiveFile(int isReceive, int transportMode, String path, String keepPath, String packageName, String id)
        {
            _tccpLib.ReceiveFileProxy(isReceive, transportMode, path, keepPath, packageName, id);
        }

        public void SetClipboardContent(String content)
        {
            _tccpLib.SetClipboardContentProxy(content);
        }

        /// <summary>
        /// async void: callers get control back at the first await and cannot see completion or
        /// exceptions, and the native call runs in the continuation.
        /// </summary>
        public async void OpenAP()
        {
            //获取蓝牙唯一标识，发送到手机校验
            BluetoothAdapter adapter = await BluetoothAdapter.GetDefaultAsync();
            // With no default Bluetooth adapter, the access point is not opened and only an error
            // is logged.
            if (adapter == null)
            {
                Log.E("打开热点失败，没有蓝牙适配器");
                return;
            }
            // BitConverter.ToString writes the bytes as hyphen-separated uppercase hex pairs, so
            // bytes 0x0A and 0x1B give "0A-1B".
            string blueTooth =
                BitConverter.ToString(BluetoothUtil.GetBluetoothAddressInByte(adapter.BluetoothAddress));
            Log.D("打开热点，唯一标识: {0}", blueTooth);
            _tccpLib.OpenAPProxy(blueTooth);
        }

        public void CloseAP()
        {
            _tccpLib.CloseAPProxy();
        }

        public void OpenMainScreen()
        {
            _tccpLib.OpenMainScreenProxy();
        }

        public void QueryApInfo()
        {
            _tccpLib.QueryApInfoProxy();
        }

        public void Test()
        {
            _tccpLib.Test();
        }

        public void ConfirmFileTask(string fileInfoJson, int responseCode)
        {
            _tccpLib.ConfirmFileTaskProxy(fileInfoJson, responseCode);
        }

        //投送-快捷发送剪切板方式
        public void SendShortcutType(uint type, uint videoPort)
        {
            // When the ability is not reported, the request is dropped with no log and no error.
            if (IPC.LocalSocketClientHelper.Instance.GetAbility(App.ShortcutKeyability))
            {
                Log.D("SendShortcutType  typeId:{0} castingPort:{1}", type, videoPort);
                _tccpLib.SendShortcutTypeProxy(type, videoPort);
            }
        }
    }
}
