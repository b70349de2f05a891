/*
 * P/Invoke wrapper of the native TCCP library (TccpLib.dll on Windows, libTccpLib.so elsewhere):
 * one *Proxy method per library call and one SetOn*Callback per library callback. Strings cross as
 * the platform's TCHAR (CharSet.Auto). Every delegate handed to native code is kept in a list so
 * that the garbage collector never frees one the library still calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VelroRen.Module
{
    /// <summary>
    /// Winapi means stdcall on Windows and the platform default elsewhere; all eight numbers are
    /// 16-bit shorts, so a port that native code sends as unsigned 40000 arrives here as -25536.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnVideoPreviewCallback(short port, short eventPort, short width, short height, short type, short rotation, string extra, short currentNavMode);
    /// <summary>
    /// Here the port, width and height are 32-bit ints, unlike the shorts of the preview callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnVideoConfigChangeCallback(int wPort, int width, int height);
    /// <summary>
    /// The audio port arrives as a 16-bit short, the same width as the preview's port.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnAudioPlayCallback(short port);
    /// <summary>
    /// Nothing is decoded on the way in: orientation and rotationWindow reach the delegate exactly
    /// as native code sends them.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnRotateScreenCallback(int id, int orientation, int rotationWindow);
    /// <summary>
    /// reason arrives as a raw int, not as TccpLibConstant.DISPLAY_STATE_CHANGE_REASON, so
    /// comparing it with that enum needs a cast.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnToggleDisplayStatusCallback(int reason, int displayId, int isPause);
    /// <summary>
    /// Takes no parameters, so the call itself is the only information it carries.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnTearDownCallback();
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnTccpConnectSuccessCallback();
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnTccpConnectFailCallback();
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnInitFileTransferCallback();
    /// <summary>
    /// port is a 32-bit int here while the preview and audio ports are shorts, so the same port
    /// sent as 40000 would read 40000 here but -25536 there.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnStopPlayCallback(int port);
    /// <summary>
    /// name is copied into a managed string for the call; progress and type are plain ints with no
    /// range check on this side.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnSendFileProgressCallback(string name, int progress, int type);
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnSendSingleSuccessCallback(string path, int type);
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnReceiveSingleSuccessCallback(string path, int type);
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnSendFileFinishCallback();
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnReceiveFileFinishCallback();
    /// <summary>
    /// fileSize is a 64-bit long, so sizes above Int32.MaxValue fit; the four strings are copied
    /// into new managed strings.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnReceiveFileCallback(int transportMode, string path, long fileSize, string packageName, string id);
    /// <summary>
    /// path comes with a raw int reason; nothing here maps reason to named codes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnSendFailCallback(string path, int reason);
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnReceiveFailCallback(string path, int reason);
    /// <summary>
    /// The content is copied into a new managed string, and the native buffer stays with the
    /// library.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnAdClipboardContentEventCallback(string content);
    /// <summary>
    /// navMode is an int here, while the preview callback sends currentNavMode as a short.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnNavModeChangeCallback(int navMode);
    /// <summary>
    /// Both sizes are 64-bit, so a value such as 5,000,000,000, which a 32-bit int could not hold,
    /// fits.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnGetStorageSizeCallback(long usedSize, long totalSize);
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnGetCastWindowCountCallback(int count);
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnFileTransferCancelCallback(int type);
    /// <summary>
    /// status is a raw int; OPEN_AP_STATE declares SUCCESS, FAILED and TIMEOUT in that order, as 0,
    /// 1 and 2.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnOpenApResultCallback(string ssid, string password, string bssid, int status);
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnCloseApRequestCallback();
    /// <summary>
    /// Takes the same four parameters, with the same types, as the open-AP result callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    public delegate void OnQueryApInfoResponseCallback(string ssid, string password, string bssid, int status);

    /// <summary>
    /// Internal, so only this assembly can call the library; the wrappers are instance members, so
    /// callers need a TccpLib object.
    /// </summary>
    internal class TccpLib
    {
        /// <summary>
        /// No extension is given: the runtime adds the platform's own when it loads the library at
        /// the first call, and a missing file or export shows up there as DllNotFoundException or
        /// EntryPointNotFoundException.
        /// </summary>
        private const string DLL = "TccpLib";

        /// <summary>
        /// An instance field, so the delegates stay referenced only while this TccpLib object is
        /// reachable; entries are never removed, so setting a callback twice keeps both delegates.
        /// </summary>
        private readonly List<Delegate> keepAlive = new List<Delegate>();

        /// <summary>
        /// Returns its argument unchanged, so a setter can keep the delegate and pass it on in one
        /// expression; a null callback is added to the list as null.
        /// </summary>
        private T Keep<T>(T callback) where T : Delegate
        {
            // The lock lets setters run on several threads at once without corrupting the list.
            lock (keepAlive)
            {
                keepAlive.Add(callback);
            }
            return callback;
        }

        #region 调用
        /// <summary>
        /// Returns the library's result as an IntPtr that this wrapper passes back untouched;
        /// pParent goes to native code as a raw pointer.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern IntPtr SetupPreview(string streamNetAddr, int nWidth, int nHeight, int nFrequency, int nChannels, int nBitsPerSample, IntPtr pParent);
        /// <summary>
        /// Each Proxy forwards its arguments unchanged and checks nothing: a null string reaches
        /// native code as a null pointer, and IntPtr.Zero as a zero handle.
        /// </summary>
        public IntPtr SetupPreviewProxy(string streamNetAddr, int nWidth, int nHeight, int nFrequency, int nChannels, int nBitsPerSample, IntPtr pParent) => SetupPreview(streamNetAddr, nWidth, nHeight, nFrequency, nChannels, nBitsPerSample, pParent);

        /// <summary>
        /// IntPtr keeps lpHandle and lpParam at pointer width in both 32- and 64-bit processes;
        /// dwMsg is an unsigned 32-bit value.
        /// </summary>
        [DllImport(DLL)]
        private static extern void SendPreviewMessage(IntPtr lpHandle, uint dwMsg, IntPtr lpParam);
        public void SendPreviewMessageProxy(IntPtr lpHandle, uint dwMsg, IntPtr lpParam) => SendPreviewMessage(lpHandle, dwMsg, lpParam);

        /// <summary>
        /// mode and toPort are unsigned, so a caller holding int ports must cast them.
        /// </summary>
        [DllImport(DLL)]
        private static extern void ReparentPreviewContent(IntPtr lpHandle, uint mode, uint toPort);
        public void ReparentPreviewContentProxy(IntPtr lpHandle, uint mode, uint toPort) => ReparentPreviewContent(lpHandle, mode, toPort);

        /// <summary>
        /// fps is unsigned; an int -1 cast to uint in an unchecked context becomes 4294967295.
        /// </summary>
        [DllImport(DLL)]
        private static extern void SetPreviewFps(IntPtr lpHandle, uint fps);
        public void SetPreviewFpsProxy(IntPtr lpHandle, uint fps) => SetPreviewFps(lpHandle, fps);

        /// <summary>
        /// Has the same shape as SendPreviewMessage but is a separate export.
        /// </summary>
        [DllImport(DLL)]
        private static extern void SendPreviewUIBCMessage(IntPtr lpHandle, uint dwMsg, IntPtr lpParam);
        public void SendPreviewUIBCMessageProxy(IntPtr lpHandle, uint dwMsg, IntPtr lpParam) => SendPreviewUIBCMessage(lpHandle, dwMsg, lpParam);

        /// <summary>
        /// Home, back and app-switch take only the handle; no key code or press state travels with
        /// them.
        /// </summary>
        [DllImport(DLL)]
        private static extern void SendHomeKeyEvent(IntPtr lpHandle);
        public void SendHomeKeyEventProxy(IntPtr lpHandle) => SendHomeKeyEvent(lpHandle);

        [DllImport(DLL)]
        private static extern void SendBackKeyEvent(IntPtr lpHandle);
        public void SendBackKeyEventProxy(IntPtr lpHandle) => SendBackKeyEvent(lpHandle);

        [DllImport(DLL)]
        private static extern void SendAppSwitchKeyEvent(IntPtr lpHandle);
        public void SendAppSwitchKeyEventProxy(IntPtr lpHandle) => SendAppSwitchKeyEvent(lpHandle);

        /// <summary>
        /// One export per fixed angle, each taking just the handle; RotateScreenProxy below takes
        /// an id and a direction instead.
        /// </summary>
        [DllImport(DLL)]
        private static extern void RotateScreenRotation0(IntPtr lpHandle);
        public void RotateScreenRotation0Proxy(IntPtr lpHandle) => RotateScreenRotation0(lpHandle);

        [DllImport(DLL)]
        private static extern void RotateScreenRotation90(IntPtr lpHandle);
        public void RotateScreenRotation90Proxy(IntPtr lpHandle) => RotateScreenRotation90(lpHandle);

        [DllImport(DLL)]
        private static extern void RotateScreenRotation180(IntPtr lpHandle);
        public void RotateScreenRotation180Proxy(IntPtr lpHandle) => RotateScreenRotation180(lpHandle);

        [DllImport(DLL)]
        private static extern void RotateScreenRotation270(IntPtr lpHandle);
        public void RotateScreenRotation270Proxy(IntPtr lpHandle) => RotateScreenRotation270(lpHandle);

        /// <summary>
        /// Without an EntryPoint the managed name must equal the export exactly, so the spelling
        /// UpdateSziePreview stays as the library has it.
        /// </summary>
        [DllImport(DLL)]
        private static extern void UpdateSziePreview(IntPtr lpHandle);
        public void UpdateSziePreviewProxy(IntPtr lpHandle) => UpdateSziePreview(lpHandle);

        [DllImport(DLL)]
        private static extern void RefreshPreview(IntPtr lpHandle);
        public void RefreshPreviewProxy(IntPtr lpHandle) => RefreshPreview(lpHandle);

        /// <summary>
        /// Takes only the handle; nothing in this class records that the handle was closed.
        /// </summary>
        [DllImport(DLL)]
        private static extern void ClosePreview(IntPtr lpHandle);
        public void ClosePreviewProxy(IntPtr lpHandle) => ClosePreview(lpHandle);

        [DllImport(DLL)]
        private static extern void SetMouseMode(IntPtr lpHandle, uint mouseMode);
        public void SetMouseModeProxy(IntPtr lpHandle, uint mouseMode) => SetMouseMode(lpHandle, mouseMode);

        /// <summary>
        /// port is a ushort from 0 to 65535; an int of 70000 cast unchecked wraps to 4464, so an
        /// out-of-range port does not fail here.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void Connect(string ip, ushort port);
        public void ConnectProxy(string ip, ushort port) => Connect(ip, port);

        /// <summary>
        /// DisConnect and TearDown are both exports without arguments; this class sets no order
        /// between them.
        /// </summary>
        [DllImport(DLL)]
        private static extern void DisConnect();
        public void DisConnectProxy() => DisConnect();

        [DllImport(DLL)]
        private static extern void TearDown();
        public void TearDownProxy() => TearDown();

        /// <summary>
        /// Both arguments are unsigned 32-bit values passed through as they are.
        /// </summary>
        [DllImport(DLL)]
        private static extern void OpenMsgNotify(uint dwId, uint dwMode);
        public void OpenMsgNotifyProxy(uint dwId, uint dwMode) => OpenMsgNotify(dwId, dwMode);

        /// <summary>
        /// wId is an unsigned 16-bit value while nDir is a signed int, so a negative direction
        /// passes unchanged.
        /// </summary>
        [DllImport(DLL)]
        private static extern void RotateScreen(ushort wId, int nDir);
        public void RotateScreenProxy(ushort wId, int nDir) => RotateScreen(wId, nDir);

        /// <summary>
        /// dwPort is a uint while the callbacks report ports as shorts; a short of -25536 cast
        /// straight to uint gives 4294941760, but cast through ushort first it gives 40000.
        /// </summary>
        [DllImport(DLL)]
        private static extern void NotifyStreamClosed(uint dwPort);
        public void NotifyStreamClosedProxy(uint dwPort) => NotifyStreamClosed(dwPort);

        /// <summary>
        /// Unlike SetPreviewFps, this one picks the stream by port instead of by preview handle.
        /// </summary>
        [DllImport(DLL)]
        private static extern void SetFps(uint port, uint fps);
        public void SetFpsProxy(uint port, uint fps) => SetFps(port, fps);

        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void SetLogPath(string lpLogPath);
        public void SetLogPathProxy(string lpLogPath) => SetLogPath(lpLogPath);

        /// <summary>
        /// Three unsigned values: the mode, the port moved from and the port moved to.
        /// </summary>
        [DllImport(DLL)]
        private static extern void ReparentContent(uint mode, uint fromPort, uint toPort);
        public void ReparentContentProxy(uint mode, uint fromPort, uint toPort) => ReparentContent(mode, fromPort, toPort);

        /// <summary>
        /// Returns nothing, so any answer must arrive through a callback.
        /// </summary>
        [DllImport(DLL)]
        private static extern void RequestStorageSize();
        public void RequestStorageSizeProxy() => RequestStorageSize();

        /// <summary>
        /// Seven arguments in a fixed order, six of them strings; swapping two strings still
        /// compiles, so argument order is the only check.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void DownloadFile(string uri, string name, string format, int type, string packageName, string savePath, string id);
        public void DownloadFileProxy(string uri, string name, string format, int type, string packageName, string savePath, string id) => DownloadFile(uri, name, format, type, packageName, savePath, id);

        /// <summary>
        /// Takes no transfer id, so it names no single transfer to the library.
        /// </summary>
        [DllImport(DLL)]
        private static extern void CancelFileTransfer();
        public void CancelFileTransferProxy() => CancelFileTransfer();

        /// <summary>
        /// isCheck is a 32-bit int, not a marshalled bool; algorithmType and delay pass through
        /// unchanged.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void SetFileTransferConfig(string keepFilePath, int isCheck, int algorithmType, int delay);
        public void SetFileTransferConfigProxy(string keepFilePath, int isCheck, int algorithmType, int delay) => SetFileTransferConfig(keepFilePath, isCheck, algorithmType, delay);

        /// <summary>
        /// videoPort and type are unsigned; path and id are marshalled as strings.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void SendFile(string path, uint videoPort, uint type, string id);
        public void SendFileProxy(string path, uint videoPort, uint type, string id) => SendFile(path, videoPort, type, id);

        /// <summary>
        /// isReceive is a plain int, so the library sees whatever number the caller passes, not
        /// only 0 or 1.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void ReceiveFile(int isReceive, int transportMode, string path, string keepPath, string packageName, string id);
        public void ReceiveFileProxy(int isReceive, int transportMode, string path, string keepPath, string packageName, string id) => ReceiveFile(isReceive, transportMode, path, keepPath, packageName, id);

        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void SetClipboardContent(string content);
        public void SetClipboardContentProxy(string content) => SetClipboardContent(content);

        /// <summary>
        /// Takes one string, passed as given; a null reaches the library as a null pointer.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void OpenAP(string blueTooth);
        public void OpenAPProxy(string blueTooth) => OpenAP(blueTooth);

        [DllImport(DLL)]
        private static extern void CloseAP();
        public void CloseAPProxy() => CloseAP();

        [DllImport(DLL)]
        private static extern void OpenMainScreen();
        public void OpenMainScreenProxy() => OpenMainScreen();

        [DllImport(DLL)]
        private static extern void QueryApInfo();
        public void QueryApInfoProxy() => QueryApInfo();

        /// <summary>
        /// EntryPoint binds the export Test to TestNative, which leaves the name Test free for the
        /// public wrapper below, which has no Proxy suffix.
        /// </summary>
        [DllImport(DLL, EntryPoint = "Test")]
        private static extern void TestNative();
        public void Test() => TestNative();

        /// <summary>
        /// The file information crosses as one JSON string plus an int response code.
        /// </summary>
        [DllImport(DLL, CharSet = CharSet.Auto)]
        private static extern void ConfirmFileTask(string fileInfoJson, int responseCode);
        public void ConfirmFileTaskProxy(string fileInfoJson, int responseCode) => ConfirmFileTask(fileInfoJson, responseCode);

        /// <summary>
        /// type is unsigned, so an enum value such as ShortcutKeyType.KillMeetChat, which is 8,
        /// needs an explicit cast to pass here.
        /// </summary>
        [DllImport(DLL)]
        private static extern void SendShortcutType(uint type, uint videoPort);
        public void SendShortcutTypeProxy(uint type, uint videoPort) => SendShortcutType(type, videoPort);
        #endregion

        #region 回调
        /// <summary>
        /// Each import carries a Native suffix and EntryPoint gives the real export, so the public
        /// wrapper can take the export's own name.
        /// </summary>
        [DllImport(DLL, EntryPoint = "SetOnVideoPreviewCallback")]
        private static extern void SetOnVideoPreviewCallbackNative(OnVideoPreviewCallback callback);
        /// <summary>
        /// Keep runs before the native call, so the delegate is already held when the library
        /// stores its pointer.
        /// </summary>
        public void SetOnVideoPreviewCallback(OnVideoPreviewCallback callback) => SetOnVideoPreviewCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnVideoConfigChangeCallback")]
        private static extern void SetOnVideoConfigChangeCallbackNative(OnVideoConfigChangeCallback callback);
        public void SetOnVideoConfigChangeCallback(OnVideoConfigChangeCallback callback) => SetOnVideoConfigChangeCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnAudioPlayCallback")]
        private static extern void SetOnAudioPlayCallbackNative(OnAudioPlayCallback callback);
        public void SetOnAudioPlayCallback(OnAudioPlayCallback callback) => SetOnAudioPlayCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnRotateScreenCallback")]
        private static extern void SetOnRotateScreenCallbackNative(OnRotateScreenCallback callback);
        public void SetOnRotateScreenCallback(OnRotateScreenCallback callback) => SetOnRotateScreenCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnToggleDisplayStatusCallback")]
        private static extern void SetOnToggleDisplayStatusCallbackNative(OnToggleDisplayStatusCallback callback);
        public void SetOnToggleDisplayStatusCallback(OnToggleDisplayStatusCallback callback) => SetOnToggleDisplayStatusCallbackNative(Keep(callback));

        /// <summary>
        /// The delegate type comes from TccpLibCallbackHelper, not from the types above, so its
        /// marshalling attributes are set on that declaration.
        /// </summary>
        [DllImport(DLL, EntryPoint = "SetOnMsgNotifyCallback")]
        private static extern void SetOnMsgNotifyCallbackNative(TccpLibCallbackHelper.OnMsgNotifyDirect callback);
        public void SetOnMsgNotifyCallback(TccpLibCallbackHelper.OnMsgNotifyDirect callback) => SetOnMsgNotifyCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnTearDownCallback")]
        private static extern void SetOnTearDownCallbackNative(OnTearDownCallback callback);
        public void SetOnTearDownCallback(OnTearDownCallback callback) => SetOnTearDownCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnTccpConnectSuccessCallback")]
        private static extern void SetOnTccpConnectSuccessCallbackNative(OnTccpConnectSuccessCallback callback);
        public void SetOnTccpConnectSuccessCallback(OnTccpConnectSuccessCallback callback) => SetOnTccpConnectSuccessCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnTccpConnectFailCallback")]
        private static extern void SetOnTccpConnectFailCallbackNative(OnTccpConnectFailCallback callback);
        public void SetOnTccpConnectFailCallback(OnTccpConnectFailCallback callback) => SetOnTccpConnectFailCallbackNative(Keep(callback));

        /// <summary>
        /// Another delegate type declared in the helper; Keep accepts it because its constraint
        /// takes any Delegate.
        /// </summary>
        [DllImport(DLL, EntryPoint = "SetOnDragEventCallback")]
        private static extern void SetOnDragEventCallbackNative(TccpLibCallbackHelper.OnDragEventCallbackDirect callback);
        public void SetOnDragEventCallback(TccpLibCallbackHelper.OnDragEventCallbackDirect callback) => SetOnDragEventCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnInitFileTransferCallback")]
        private static extern void SetOnInitFileTransferCallbackNative(OnInitFileTransferCallback callback);
        public void SetOnInitFileTransferCallback(OnInitFileTransferCallback callback) => SetOnInitFileTransferCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnStopPlayCallback")]
        private static extern void SetOnStopPlayCallbackNative(OnStopPlayCallback callback);
        public void SetOnStopPlayCallback(OnStopPlayCallback callback) => SetOnStopPlayCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnRunningContentChangedCallback")]
        private static extern void SetOnRunningContentChangedCallbackNative(TccpLibCallbackHelper.OnRunningContentChangedDirect callback);
        public void SetOnRunningContentChangedCallback(TccpLibCallbackHelper.OnRunningContentChangedDirect callback) => SetOnRunningContentChangedCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnSendFileProgressCallback")]
        private static extern void SetOnSendFileProgressCallbackNative(OnSendFileProgressCallback callback);
        public void SetOnSendFileProgressCallback(OnSendFileProgressCallback callback) => SetOnSendFileProgressCallbackNative(Keep(callback));

        /// <summary>
        /// The export is SetOnReceiveProgressCallback, without File in its name, and its delegate
        /// type is declared in the helper.
        /// </summary>
        [DllImport(DLL, EntryPoint = "SetOnReceiveProgressCallback")]
        private static extern void SetOnReceiveProgressCallbackNative(TccpLibCallbackHelper.OnReceiveProgressDirect callback);
        public void SetOnReceiveProgressCallback(TccpLibCallbackHelper.OnReceiveProgressDirect callback) => SetOnReceiveProgressCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnReceiveSingleSuccessCallback")]
        private static extern void SetOnReceiveSingleSuccessCallbackNative(OnReceiveSingleSuccessCallback callback);
        public void SetOnReceiveSingleSuccessCallback(OnReceiveSingleSuccessCallback callback) => SetOnReceiveSingleSuccessCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnSendSingleSuccessCallback")]
        private static extern void SetOnSendSingleSuccessCallbackNative(OnSendSingleSuccessCallback callback);
        public void SetOnSendSingleSuccessCallback(OnSendSingleSuccessCallback callback) => SetOnSendSingleSuccessCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnSendFileFinishCallback")]
        private static extern void SetOnSendFileFinishCallbackNative(OnSendFileFinishCallback callback);
        public void SetOnSendFileFinishCallback(OnSendFileFinishCallback callback) => SetOnSendFileFinishCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnReceiveFileFinishCallback")]
        private static extern void SetOnReceiveFileFinishCallbackNative(OnReceiveFileFinishCallback callback);
        public void SetOnReceiveFileFinishCallback(OnReceiveFileFinishCallback callback) => SetOnReceiveFileFinishCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnReceiveFileCallback")]
        private static extern void SetOnReceiveFileCallbackNative(OnReceiveFileCallback callback);
        public void SetOnReceiveFileCallback(OnReceiveFileCallback callback) => SetOnReceiveFileCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnSendFailCallback")]
        private static extern void SetOnSendFailCallbackNative(OnSendFailCallback callback);
        public void SetOnSendFailCallback(OnSendFailCallback callback) => SetOnSendFailCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnReceiveFailCallback")]
        private static extern void SetOnReceiveFailCallbackNative(OnReceiveFailCallback callback);
        public void SetOnReceiveFailCallback(OnReceiveFailCallback callback) => SetOnReceiveFailCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnAdClipboardContentEventCallback")]
        private static extern void SetOnAdClipboardContentEventCallbackNative(OnAdClipboardContentEventCallback callback);
        public void SetOnAdClipboardContentEventCallback(OnAdClipboardContentEventCallback callback) => SetOnAdClipboardContentEventCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnNavModeChangeCallback")]
        private static extern void SetOnNavModeChangeCallbackNative(OnNavModeChangeCallback callback);
        public void SetOnNavModeChangeCallback(OnNavModeChangeCallback callback) => SetOnNavModeChangeCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnGetStorageSizeCallback")]
        private static extern void SetOnGetStorageSizeCallbackNative(OnGetStorageSizeCallback callback);
        public void SetOnGetStorageSizeCallback(OnGetStorageSizeCallback callback) => SetOnGetStorageSizeCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnGetCastWindowCountCallback")]
        private static extern void SetOnGetCastWindowCountCallbackNative(OnGetCastWindowCountCallback callback);
        /// <summary>
        /// Keeps the count delegate like every other; nothing in this class stores the count
        /// itself.
        /// </summary>
        public void SetOnGetCastWindowCountCallback(OnGetCastWindowCountCallback callback) => SetOnGetCastWindowCountCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnFileTransferCancelCallback")]
        private static extern void SetOnFileTransferCancelCallbackNative(OnFileTransferCancelCallback callback);
        public void SetOnFileTransferCancelCallback(OnFileTransferCancelCallback callback) => SetOnFileTransferCancelCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnOpenApResultCallback")]
        private static extern void SetOnOpenApResultCallbackNative(OnOpenApResultCallback callback);
        public void SetOnOpenApResultCallback(OnOpenApResultCallback callback) => SetOnOpenApResultCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnCloseApRequestCallback")]
        private static extern void SetOnCloseApRequestCallbackNative(OnCloseApRequestCallback callback);
        /// <summary>
        /// The callback takes no arguments, so the request carries no AP details.
        /// </summary>
        public void SetOnCloseApRequestCallback(OnCloseApRequestCallback callback) => SetOnCloseApRequestCallbackNative(Keep(callback));

        [DllImport(DLL, EntryPoint = "SetOnQueryApInfoResponseCallback")]
        private static extern void SetOnQueryApInfoResponseCallbackNative(OnQueryApInfoResponseCallback callback);
        /// <summary>
        /// Registering this callback and the open-AP result callback separately keeps two delegates
        /// in keepAlive.
        /// </summary>
        public void SetOnQueryApInfoResponseCallback(OnQueryApInfoResponseCallback callback) => SetOnQueryApInfoResponseCallbackNative(Keep(callback));
        #endregion
    }
}
