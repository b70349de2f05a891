/*
 * Bridges the native TccpLib callbacks to ordinary .NET events for the rest of the app. The
 * private constructor of the lazily created singleton gets the library handle from TccpLibHelper.
 * For each kind of notification it wraps a private handler in the library's delegate type and
 * registers it through the matching _tccpLib setter. When the library calls back, a handler writes
 * a Log.DTccp line, turns raw integer codes into TccpLibConstant enums or booleans where needed,
 * and raises the matching public event; with no subscribers it stops after logging. A few handlers
 * only log or update a shared constant instead of raising an event.
 */
using System;
using System.Runtime.InteropServices;
using ObreRen.Utils;
using ObreRen.Constant;
using static ObreRen.Constant.UI.PhoneWindowConstant;
using Microsoft.Win32;

using VelroRen.Module.IPC;

namespace VelroRen.Module
{
    partial class TccpLibCallbackHelper
    {
        /// <summary>
        /// Library handle assigned first in the constructor; every SetOn method dereferences it, so
        /// it must be set before any registration runs.
        /// </summary>
        private TccpLib _tccpLib;
        private OnDragEventCallbackDirect dragCbDirect;
        private OnRunningContentChangedDirect OnRunningContentChangedEventCallbackDirect;
        private OnMsgNotifyDirect OnMsgNotifyEventCallbackDirect;
        private OnReceiveProgressDirect onReceiveDirect;
        /// <summary>
        /// Sole instance, created on the first read of Instance; obj is the lock that stops two
        /// threads from both constructing it.
        /// </summary>
        private static TccpLibCallbackHelper _instance = null;
        private static readonly object obj = new object();

        public static TccpLibCallbackHelper Instance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on the lock from building a second
                // helper, whose constructor would register every native callback again.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new TccpLibCallbackHelper();
                        }
                    }
                }
                return _instance;
            }

        }

        //视频流回调
        public event OnVideoPreviewCallbackEvent OnVideoPreviewCallback;
        /// <summary>
        /// Raised by VideoPreviewCb with the seven Int16 values and the extra string passed through
        /// unchanged; only the navigation mode is converted to an enum.
        /// </summary>
        public delegate void OnVideoPreviewCallbackEvent(Int16 port, Int16 eventPort, Int16 width, Int16 height, Int16 type, Int16 rotation, string extra, TccpLibConstant.NAVIGATION_STATUS currentNavMode);

        //tearDonw
        public event OnTearDownCallbackEvent OnTearDownCallback;
        public delegate void OnTearDownCallbackEvent();

        //导航切换
        public event OnNavModeChangeCallbackEvent OnNavModeChangeCallback;
        public delegate void OnNavModeChangeCallbackEvent(TccpLibConstant.NAVIGATION_STATUS navStatus);

        //连接成功回调
        public event OnTccpConnectSuccessCallbackEvent OnTccpConnectSuccessCallback;
        public delegate void OnTccpConnectSuccessCallbackEvent();

        //连接失败回调
        public event OnTccpConnectFailCallbackEvent OnTccpConnectFailCallback;
        public delegate void OnTccpConnectFailCallbackEvent();

        //获取文件容量回调
        public event OnGetStorageSizeCallbackEvent OnGetStorageSizeCallback;
        public delegate void OnGetStorageSizeCallbackEvent(long usedSize, long totalSize);

        //Ap开启结果回调
        public event OnOpenApResultCallbackEvent OnOpenApResultCallback;
        public delegate void OnOpenApResultCallbackEvent(string ssid, string password, string bssid, TccpLibConstant.OPEN_AP_STATE openApState);

        //Ap关闭请求回调
        public event OnCloseApRequestCallbackEvent OnCloseApRequestCallback;
        public delegate void OnCloseApRequestCallbackEvent();

        //声音数据回调
        public event OnAudioPlayCallbackEvent OnAudioPlayCallback;
        public delegate void OnAudioPlayCallbackEvent(Int16 port);

        //转屏回调
        public event OnRotateScreenCallbackEvent OnRotateScreenCallback;
        public delegate void OnRotateScreenCallbackEvent(int id, TccpLibConstant.SCREEN_ORIENTATION screenOrientation, bool rotationWindow);

        //进度回调

        public event OnSendFileProgressCallbackEvent OnSendFileProgressCallback;
        public delegate void OnSendFileProgressCallbackEvent(string filename, int progress, int type);

        //拖动事件回调
        public event OnDragEventCallbackEvent OnDragEventCallback;
        public delegate void OnDragEventCallbackEvent(string model, string packageName);
        /// <summary>
        /// Native-facing drag signature whose two strings are marshalled as LPTStr, the platform's
        /// TCHAR string type.
        /// </summary>
        public delegate void OnDragEventCallbackDirect([MarshalAs(UnmanagedType.LPTStr)] string dragInfo, [MarshalAs(UnmanagedType.LPTStr)] string packageName);

        //接受进度

        public event OnReceiverProgressCallbackEvent OnReceiverProgressCallback;
        public delegate void OnReceiverProgressCallbackEvent(string name, int progress, int type);
        /// <summary>
        /// Native-facing receive-progress signature; it carries fileId and sendPath, which
        /// ReceiveProgressCb does not pass on to OnReceiverProgressCallback.
        /// </summary>
        public delegate void OnReceiveProgressDirect([MarshalAs(UnmanagedType.LPTStr)] string fileId, [MarshalAs(UnmanagedType.LPTStr)] string sendPath, [MarshalAs(UnmanagedType.LPTStr)] string name, int progress, int type);

        public event OnSendSingleSuccessCallbackEvent OnSendSingleSuccessCallback;
        public delegate void OnSendSingleSuccessCallbackEvent(string path, int type);

        public event OnReceiveSingleSuccessCallbackEvent OnReceiveSingleSuccessCallback;
        public delegate void OnReceiveSingleSuccessCallbackEvent(string path, int type);

        public event OnSendFailCallbackEvent OnSendFailCallback;
        public delegate void OnSendFailCallbackEvent(string path, int reason);

        public event OnReceiveFailCallbackEvent OnReceiveFailCallback;
        public delegate void OnReceiveFailCallbackEvent(string path, int reason);

        public event OnToggleDisplayStateChangedEvent OnToggleDisplayStateChangeCallback;
        public delegate void OnToggleDisplayStateChangedEvent(TccpLibConstant.DISPLAY_STATE_CHANGE_REASON reason, int displayId, bool pause);

        public event OnSendFileFinishCallbackEvent OnSendFileFinishCallback;
        public delegate void OnSendFileFinishCallbackEvent();

        public event OnSetOnReceiveFileFinishCallbackEvent OnSetOnReceiveFileFinishCallback;
        public delegate void OnSetOnReceiveFileFinishCallbackEvent();

        public event AdClipboardContentEventCallbackEvent AdClipboardContentEventCallback;
        public delegate void AdClipboardContentEventCallbackEvent(string content);

        public event OnSetOnInitFileTransferCallbackEvent OnSetOnInitFileTransferCallback;
        public delegate void OnSetOnInitFileTransferCallbackEvent();

        public event SetOnVideoConfigChangeCallbackEvent OnSetOnVideoConfigChangeCallback;
        public delegate void SetOnVideoConfigChangeCallbackEvent(Int32 wPort, Int32 width, Int32 height);

        public event SetOnFileTransferCancelCallbackEvent OnSetOnFileTransferCancelCallback;

        public delegate void SetOnFileTransferCancelCallbackEvent(Int32 type);

        public event OnStopPlayCallbackEvent OnStopPlayCallback;
        public delegate void OnStopPlayCallbackEvent(int port);

        public event OnRunningContentChangedEvent OnRunningContentChangedEventCallback;
        public delegate void OnRunningContentChangedEvent(int port, string appName, string packageName, string iconBase64, bool canReparent, int appType);
        public event OnMsgNotifyCallbackEvent OnMsgNotifyCallback;
        public delegate void OnMsgNotifyCallbackEvent(long id, string title, string message, long time);
        /// <summary>
        /// Native-facing notification signature with title and content marshalled as LPTStr and the
        /// two long values passed as is.
        /// </summary>
        public delegate void OnMsgNotifyDirect(long id, [MarshalAs(UnmanagedType.LPTStr)] string msgTitle, [MarshalAs(UnmanagedType.LPTStr)] string msgContent, long time);

        /// <summary>
        /// Native-facing running-content signature; the three strings are marshalled as LPTStr, and
        /// canReparent and appType match the managed OnRunningContentChangedEvent.
        /// </summary>
        public delegate void OnRunningContentChangedDirect(int port, [MarshalAs(UnmanagedType.LPTStr)] string appName, [MarshalAs(UnmanagedType.LPTStr)] string packageName, [MarshalAs(UnmanagedType.LPTStr)] string iconBase64, bool canReparent, int appType);

        /// <summary>
        /// The handle is fetched before anything else because every setter below uses it. After
        /// that comes one registration per native notification, done once in total, because the
        /// constructor only runs from Instance.
        /// </summary>
        private TccpLibCallbackHelper()
        {
            _tccpLib = TccpLibHelper.Instance.TccpLibInstance();
            SetOnVideoPreviewCallback();
            SetOnAudioPlayCallback();
            SetOnRotateScreenCallback();
            SetOnToggleDisplayStatus();
            SetOnMsgNotifyCallback();
            SetOnTearDownCallback();
            SetOnTccpConnectSuccessCallback();
            SetOnTccpConnectFailCallback();
            SetOnDragEventCallback();
            SetOnInitFileTransferCallback();
            SetOnStopPlayCallback();
            SetOnRunningContentChangedCallback();

            SetOnSendFileProgressCallback();
            SetOnReceiveProgressCallback();
            SetOnReceiveSingleSuccessCallback();
            SetOnSendSingleSuccessCallback();
            SetOnSendFileFinishCallback();
            SetOnReceiveFileFinishCallback();
            SetOnReceiveFileCallback();
            SetOnSendFailCallback();
            SetOnReceiveFailCallback();
            SetOnAdClipboardContentEventCallback();
            SetOnNavModeChangeCallback();
            SetOnGetStorageSizeCallback();
            SetOnGetCastWindowCountCallback();
            SetOnOpenApResultCallback();
            SetOnCloseApRequestCallback();
            SetOnQueryApInfoResponseCallback();
            SetOnVideoConfigChangeCallback();
            SetOnFileTransferCancelCallback();
        }

        /// <summary>
        /// Every SetOn method in this class follows this pattern: build the library's delegate
        /// around a private handler and pass it to the matching TccpLib setter.
        /// </summary>
        private void SetOnVideoConfigChangeCallback()
        {
            OnVideoConfigChangeCallback set = new OnVideoConfigChangeCallback(VideoConfigChangeCb);
            _tccpLib.SetOnVideoConfigChangeCallback(set);
        }

        /// <summary>
        /// Forwards the port and the new width and height unchanged; the log marks this as the
        /// foldable-screen open/close case.
        /// </summary>
        private void VideoConfigChangeCb(int wPort, int width, int height)
        {
            Log.DTccp($"VideoConfigChangeCb 折叠屏开合 wPort:{wPort} width:{width} height:{height}");
            OnSetOnVideoConfigChangeCallback?.Invoke(wPort, width, height);
        }

        private void SetOnVideoPreviewCallback()
        {
            OnVideoPreviewCallback set = new OnVideoPreviewCallback(VideoPreviewCb);
            _tccpLib.SetOnVideoPreviewCallback(set);
        }

        private void VideoPreviewCb(Int16 port, Int16 eventPort, Int16 width, Int16 height, Int16 type, Int16 rotation, string extra, Int16 currentNavMode)
        {
            Log.DTccp($"VideoPreviewCb port:{port}, eventport:{eventPort}, width:{width}, height:{height}, type:{type}, rotation:{rotation}, extra:{extra}, currentNavMode:{currentNavMode}");
            // Only mode 2 maps to WINDOWED. Any other code, for example 0, 1 or 3, is reported as
            // EMBBED.
            OnVideoPreviewCallback?.Invoke(port, eventPort, width, height, type, rotation, extra, currentNavMode == 2 ? TccpLibConstant.NAVIGATION_STATUS.WINDOWED : TccpLibConstant.NAVIGATION_STATUS.EMBBED);
        }

        private void SetOnAudioPlayCallback()
        {
            OnAudioPlayCallback set = new OnAudioPlayCallback(AudioCb);
            _tccpLib.SetOnAudioPlayCallback(set);
        }

        private void AudioCb(Int16 port)
        {
            Log.DTccp($"AudioCb port:{port}");
            // Forwards the port on which audio playback is reported; no conversion is applied.
            OnAudioPlayCallback?.Invoke(port);
        }

        private void SetOnRotateScreenCallback()
        {
            OnRotateScreenCallback set = new OnRotateScreenCallback(RotationScreenCb);
            _tccpLib.SetOnRotateScreenCallback(set);
        }

        private void RotationScreenCb(int id, int orientation, int rotationWindow)
        {
            Log.DTccp($"RotationScreenCb id:{id}, orientation:{orientation}, rotationWindow:{rotationWindow}");
            // Starts at UNSPECIFIED, so a code outside 0 to 3, such as 4 or -1, still raises the
            // event with that value.
            TccpLibConstant.SCREEN_ORIENTATION sc = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_UNSPECIFIED;
            switch (orientation)
            {
                case 0:
                    sc = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_UNSPECIFIED;
                    break;
                case 1:
                    sc = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_PORTRAIT;
                    break;
                case 2:
                    sc = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_LANDSCAPE;
                    break;
                case 3:
                    sc = TccpLibConstant.SCREEN_ORIENTATION.SCREEN_ORIENTATION_REVERSE_PORTRAIT;
                    break;
            }
            // Only rotationWindow == 1 becomes true; 0, 2 or any other value becomes false.
            OnRotateScreenCallback?.Invoke(id, sc, rotationWindow == 1);
        }

        private void SetOnToggleDisplayStatus()
        {
            OnToggleDisplayStatusCallback set = new OnToggleDisplayStatusCallback(ToggleDisplayStatusCb);
            _tccpLib.SetOnToggleDisplayStatusCallback(set);
        }

        private void ToggleDisplayStatusCb(int reason, int displayId, int isPause)
        {
            Log.DTccp($"ToggleDisplayStatusCb reaseon:{reason}, displayId:{displayId}. isPause:{isPause}");
            // OTHER is the fallback. It is kept for any code other than 0 and 1, and also for code
            // 1 when the ability check below succeeds.
            TccpLibConstant.DISPLAY_STATE_CHANGE_REASON changeReason = TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.OTHER;
            switch (reason)
            {
                case 0: //user trigger
                    changeReason = TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.USER_TRIGGER;
                    break;
                case 1://other reason
                    // Code 1 becomes OTHER_REASION only when LocalSocketClientHelper reports the
                    // screen-control ability as absent. For example, reason 1 with the ability
                    // present is raised as OTHER.
                    if (!LocalSocketClientHelper.Instance.GetAbility("com.meldaria.screen_control"))
                    {
                        changeReason = TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.OTHER_REASION;
                    }
                    break;
            }
            // isPause == 1 gives pause = true; 0 or any other value gives false.
            OnToggleDisplayStateChangeCallback?.Invoke(changeReason, displayId, isPause == 1);
        }

        private void MsgNotifyCb(long id, string title, string message, long time)
        {
            Log.DTccp($"MsgNotifyCb icon:{id}, title:{title}, message:{message}, time:{time}");
            // Title, message, id and time are passed through unchanged.
            OnMsgNotifyCallback?.Invoke(id, title, message, time);
        }

        private void SetOnTearDownCallback()
        {
            OnTearDownCallback set = new OnTearDownCallback(TearDownCb);
            _tccpLib.SetOnTearDownCallback(set);
        }

        private void TearDownCb()
        {
            Log.DTccp($"TearDownCb");
            // Carries no data; subscribers learn only that the session was torn down.
            OnTearDownCallback?.Invoke();
        }

        private void SetOnTccpConnectSuccessCallback()
        {
            OnTccpConnectSuccessCallback set = new OnTccpConnectSuccessCallback(TccpConnectSuccessCb);
            _tccpLib.SetOnTccpConnectSuccessCallback(set);
        }

        private void TccpConnectSuccessCb()
        {
            Log.DTccp($"TccpConnectSuccessCb");
            // The connect success and fail handlers carry no arguments, so subscribers get only
            // the outcome, not a reason.
            OnTccpConnectSuccessCallback?.Invoke();
        }

        private void SetOnTccpConnectFailCallback()
        {
            OnTccpConnectFailCallback set = new OnTccpConnectFailCallback(TccpConnectFailCb);
            _tccpLib.SetOnTccpConnectFailCallback(set);
        }

        private void TccpConnectFailCb()
        {
            Log.DTccp($"TccpConnectFailCb");
            OnTccpConnectFailCallback?.Invoke();
        }

        private void DragEventCb(string dragInfo, string packageName)
        {
            Log.DTccp($"DragEventCb dragInfo:{dragInfo}, packageName:{packageName}");
            // dragInfo is delivered to subscribers as the event's model argument.
            OnDragEventCallback?.Invoke(dragInfo, packageName);
        }

        private void SetOnInitFileTransferCallback()
        {
            OnInitFileTransferCallback set = new OnInitFileTransferCallback(InitFileTransferCb);
            _tccpLib.SetOnInitFileTransferCallback(set);
        }

        private void InitFileTransferCb()
        {
            Log.DTccp($"InitFileTransferCb");
            // Raises OnSetOnInitFileTransferCallback; the event's name differs from the handler's.
            OnSetOnInitFileTransferCallback?.Invoke();
        }

        private void SetOnStopPlayCallback()
        {
            OnStopPlayCallback set = new OnStopPlayCallback(StopPlayCb);
            _tccpLib.SetOnStopPlayCallback(set);
        }

        private void StopPlayCb(int port)
        {
            Log.DTccp($"StopPlayCb port:{port}");
            // Forwards the port whose playback stopped, unchanged.
            OnStopPlayCallback?.Invoke(port);
        }

        private void RunningContentChangedCb(int port, string appName, string packageName, string iconBase64, bool canReparent, int appType)
        {
            // The template embeds the literal text iconBase64 rather than the parameter, so the
            // icon data never reaches the log; subscribers still receive the real value.
            Log.DTccp($"RunningContentChangedCb port:{port}, appName:{appName}, packageName:{packageName}, iconBase64:{"iconBase64"}, canReparent:{canReparent}, appType:{appType}");
            OnRunningContentChangedEventCallback?.Invoke(port, appName, packageName, iconBase64, canReparent, appType);
        }

        private void ReceiveProgressCb(string fileId, string sendPath, string name, int progress, int type)
        {
            Log.DTccp($"ReceiveProgressCb name:{name}, progress:{progress} ,type:{type}");
            // fileId and sendPath are received but dropped; only name, progress and type reach
            // subscribers.
            OnReceiverProgressCallback?.Invoke(name, progress, type);
        }
        private void SetOnSendSingleSuccessCallback()
        {
            OnSendSingleSuccessCallback set = new OnSendSingleSuccessCallback(OnSendSingleSuccessCb);
            _tccpLib.SetOnSendSingleSuccessCallback(set);
        }

        /// <summary>
        /// Per-file success, raised once per reported file with its path and type code. The finish
        /// handlers below, by contrast, carry no data.
        /// </summary>
        private void OnSendSingleSuccessCb(string path, int type)
        {
            Log.DTccp($"SendFileSuccessCb path:{path} type:{type}");
            OnSendSingleSuccessCallback?.Invoke(path, type);
        }

        private void SetOnReceiveSingleSuccessCallback()
        {
            OnReceiveSingleSuccessCallback set = new OnReceiveSingleSuccessCallback(OnReceiveSingleSuccessCb);
            _tccpLib.SetOnReceiveSingleSuccessCallback(set);
        }

        private void OnReceiveSingleSuccessCb(string path, int type)
        {
            Log.DTccp($"ReceiveFileSuccessCb path:{path} type:{type}");
            OnReceiveSingleSuccessCallback?.Invoke(path, type);
        }

        private void SetOnSendFileFinishCallback()
        {
            OnSendFileFinishCallback set = new OnSendFileFinishCallback(SendFileFinishCb);
            _tccpLib.SetOnSendFileFinishCallback(set);
        }

        /// <summary>
        /// Completion with no arguments; per-file outcomes come through the success and fail
        /// handlers.
        /// </summary>
        private void SendFileFinishCb()
        {
            Log.DTccp($"FileSuccessCb");
            OnSendFileFinishCallback?.Invoke();
        }

        private void SetOnReceiveFileFinishCallback()
        {
            OnReceiveFileFinishCallback set = new OnReceiveFileFinishCallback(ReceiveFileFinishCb);
            _tccpLib.SetOnReceiveFileFinishCallback(set);
        }

        private void ReceiveFileFinishCb()
        {
            Log.DTccp($"ReceiveFileFinishCb");
            // Raises OnSetOnReceiveFileFinishCallback, whose name differs from the handler's.
            OnSetOnReceiveFileFinishCallback?.Invoke();
        }

        private void SetOnReceiveFileCallback()
        {
            OnReceiveFileCallback set = new OnReceiveFileCallback(ReceiveFileCb);
            _tccpLib.SetOnReceiveFileCallback(set);
        }

        /// <summary>
        /// Only logs the incoming file's mode, path, size, package and id; no event is raised.
        /// </summary>
        private void ReceiveFileCb(int transportMode, string path, long fileSize, string packageName, string id)
        {
            Log.DTccp($"ReceiveFileCb transportMode:{transportMode}, path:{path}, fileSize:{fileSize}, packageName:{packageName},id :{id}");
        }

        private void SetOnSendFailCallback()
        {
            OnSendFailCallback set = new OnSendFailCallback(OnSendFailCb);
            _tccpLib.SetOnSendFailCallback(set);
        }

        private void OnSendFailCb(string path, int reason)
        {
            Log.DTccp($"FileFailedCb path:{path}, reason:{reason}");
            // Send and receive failures write the same FileFailedCb log prefix; which event is
            // raised tells them apart.
            OnSendFailCallback?.Invoke(path, reason);
        }

        private void SetOnReceiveFailCallback()
        {
            OnReceiveFailCallback set = new OnReceiveFailCallback(OnReceiveFailCb);
            _tccpLib.SetOnReceiveFailCallback(set);
        }

        private void OnReceiveFailCb(string path, int reason)
        {
            Log.DTccp($"FileFailedCb path:{path}, reason:{reason}");
            OnReceiveFailCallback?.Invoke(path, reason);
        }

        private void SetOnSendFileProgressCallback()
        {
            OnSendFileProgressCallback set = new OnSendFileProgressCallback(SendFileProgressCb);
            _tccpLib.SetOnSendFileProgressCallback(set);
        }

        private void SendFileProgressCb(string name, int progress, int type)
        {
            Log.DTccp($"SendFileProgressCb name:{name}, progress:{progress} type:{type}");
            // Sent progress is forwarded unchanged. The matching receive progress goes through
            // OnReceiverProgressCallback.
            OnSendFileProgressCallback?.Invoke(name, progress, type);
        }

        private void SetOnAdClipboardContentEventCallback()
        {
            OnAdClipboardContentEventCallback set = new OnAdClipboardContentEventCallback(AdClipboardContentEventCb);
            _tccpLib.SetOnAdClipboardContentEventCallback(set);
        }

        private void AdClipboardContentEventCb(string content)
        {
            Log.DTccp($"AdClipboardContentEventCb content:{content}");
            // Passes the clipboard text as received; no trimming or null check is applied.
            AdClipboardContentEventCallback?.Invoke(content);
        }

        private void SetOnNavModeChangeCallback()
        {
            OnNavModeChangeCallback set = new OnNavModeChangeCallback(NavModeChangeCb);
            _tccpLib.SetOnNavModeChangeCallback(set);
        }

        private void NavModeChangeCb(int navMode)
        {
            Log.DTccp($"NavModeChangeCb navMode:{navMode}");
            // Same mapping as VideoPreviewCb: 2 is WINDOWED, and for example 0 or 1 becomes
            // EMBBED.
            OnNavModeChangeCallback?.Invoke(navMode == 2 ? TccpLibConstant.NAVIGATION_STATUS.WINDOWED : TccpLibConstant.NAVIGATION_STATUS.EMBBED);
        }

        private void SetOnGetStorageSizeCallback()
        {
            OnGetStorageSizeCallback set = new OnGetStorageSizeCallback(GetStorageSizeCb);
            _tccpLib.SetOnGetStorageSizeCallback(set);
        }

        private void GetStorageSizeCb(long usedSize, long totalSize)
        {
            Log.DTccp($"GetStorageSizeCb usedSize:{usedSize}, totalSize:{totalSize}");
            // Both sizes are forwarded as received, with no ratio or range check. Subscribers must
            // cope with a totalSize of 0 themselves.
            OnGetStorageSizeCallback?.Invoke(usedSize, totalSize);
        }

        private void SetOnGetCastWindowCountCallback()
        {
            OnGetCastWindowCountCallback set = new OnGetCastWindowCountCallback(GetCastWindowCountCb);
            _tccpLib.SetOnGetCastWindowCountCallback(set);
        }

        private void GetCastWindowCountCb(int count)
        {
            // Writes the static PHONE_WINDOW_MAX_COUNT brought in by the using static directive,
            // so any code reading that limit sees the new count. No event is raised.
            PHONE_WINDOW_MAX_COUNT = count;
            Log.DTccp($"GetCastWindowCountCb count:{count}");
        }

        private void SetOnFileTransferCancelCallback()
        {
            OnFileTransferCancelCallback set = new OnFileTransferCancelCallback(OnFileTransferCancel);
            _tccpLib.SetOnFileTransferCancelCallback(set);
        }

        private void OnFileTransferCancel(int type)
        {
            Log.DTccp($"OnFileTransferCancel :{type}");
            // Forwards the cancel type code unchanged.
            OnSetOnFileTransferCancelCallback?.Invoke(type);
        }

        private void SetOnOpenApResultCallback()
        {
            OnOpenApResultCallback set = new OnOpenApResultCallback(OpenApResultCb);
            _tccpLib.SetOnOpenApResultCallback(set);
        }

        private void OpenApResultCb(string ssid, string password, string bssid, int status)
        {
            // The password is masked in the log line but still passed as is to subscribers.
            Log.DTccp($"OpenApResultCb ssid:{ssid}, password:***, bssid:{bssid}, status:{status}");
            TccpLibConstant.OPEN_AP_STATE state;
            // 1 is SUCCESS, 2 is FAILED, and 3 or any other code, such as 0, falls to TIMEOUT, so
            // state is always assigned before the invoke.
            switch (status)
            {
                case 1:
                    state = TccpLibConstant.OPEN_AP_STATE.SUCCESS;
                    break;
                case 2:
                    state = TccpLibConstant.OPEN_AP_STATE.FAILED;
                    break;
                case 3:
                default:
                    state = TccpLibConstant.OPEN_AP_STATE.TIMEOUT;
                    break;
            }
            OnOpenApResultCallback?.Invoke(ssid, password, bssid, state);
        }

        private void SetOnCloseApRequestCallback()
        {
            OnCloseApRequestCallback set = new OnCloseApRequestCallback(CloseApRequestCb);
            _tccpLib.SetOnCloseApRequestCallback(set);
        }

        private void CloseApRequestCb()
        {
            Log.DTccp($"CloseApRequestCb");
            // No arguments; subscribers decide how to close the access point.
            OnCloseApRequestCallback?.Invoke();
        }

        private void SetOnQueryApInfoResponseCallback()
        {
            OnQueryApInfoResponseCallback set = new OnQueryApInfoResponseCallback(QueryApInfoResponseCb);
            _tccpLib.SetOnQueryApInfoResponseCallback(set);
        }

        /// <summary>
        /// Decodes status with the same table as OpenApResultCb and raises OnOpenApResultCallback.
        /// Query responses and open results therefore reach subscribers through one event and
        /// cannot be told apart by the event alone.
        /// </summary>
        private void QueryApInfoResponseCb(string ssid, string password, string bssid, int status)
        {
            Log.DTccp($"OpenApResultCb ssid:{ssid}, password:***, bssid:{bssid}, status:{status}");
            TccpLibConstant.OPEN_AP_STATE state;
            switch (status)
            {
                case 1:
                    state = TccpLibConstant.OPEN_AP_STATE.SUCCESS;
                    break;
                case 2:
                    state = TccpLibConstant.OPEN_AP_STATE.FAILED;
                    break;
                case 3:
                default:
                    state = TccpLibConstant.OPEN_AP_STATE.TIMEOUT;
                    break;
            }
            OnOpenApResultCallback?.Invoke(ssid, password, bssid, state);
        }
    }
}
