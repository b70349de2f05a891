namespace VelroRen.Module
{
    /// <summary>
    /// The callbacks whose Direct delegates carry TCHAR strings: each delegate is kept in the field
    /// that waits for it and handed to the library.
    /// </summary>
    partial class TccpLibCallbackHelper
    {
        private void SetOnMsgNotifyCallback()
        {
            OnMsgNotifyEventCallbackDirect = new OnMsgNotifyDirect(MsgNotifyCb);
            _tccpLib.SetOnMsgNotifyCallback(OnMsgNotifyEventCallbackDirect);
        }

        private void SetOnDragEventCallback()
        {
            dragCbDirect = new OnDragEventCallbackDirect(DragEventCb);
            _tccpLib.SetOnDragEventCallback(dragCbDirect);
        }

        private void SetOnRunningContentChangedCallback()
        {
            OnRunningContentChangedEventCallbackDirect = new OnRunningContentChangedDirect(RunningContentChangedCb);
            _tccpLib.SetOnRunningContentChangedCallback(OnRunningContentChangedEventCallbackDirect);
        }

        private void SetOnReceiveProgressCallback()
        {
            onReceiveDirect = new OnReceiveProgressDirect(ReceiveProgressCb);
            _tccpLib.SetOnReceiveProgressCallback(onReceiveDirect);
        }
    }
}
