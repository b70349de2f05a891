/*
 * Relays lock-screen, secure-lock and hotspot results from the socket reader thread to subscribers
 * through two events. Lock and secure-lock notices pass only when the phone has reported the
 * com.meldaria.screen_control ability through GetAbility, and both map a 0 state to a paused
 * display. Handlers run on the thread that raised the event, which here is the reader thread.
 */
using System;
using ObreRen.Constant;
using ObreRen.Utils;

namespace VelroRen.Module.IPC
{
    public class SocketOperations
    {
        private static SocketOperations _instance = null;
        private static readonly Object obj = new Object();
        /// <summary>
        /// Created on first access under the lock; the inner null check stops a second instance
        /// when two threads race.
        /// </summary>
        public static SocketOperations Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new SocketOperations();
                        }
                    }
                }

                return _instance;
            }
        }
        /// <summary>
        /// Both raisers in this class always pass -999 as displayId.
        /// </summary>
        public delegate void DisplayStateChangeEvent(TccpLibConstant.DISPLAY_STATE_CHANGE_REASON reason, int displayId, bool pause);

        public event DisplayStateChangeEvent displayStateChangeEvent;

        public delegate void OnOpenApResultCallbackEvent(bool state);

        //熄屏或解除熄屏回调
        public void SetScreenState(int displayLockState)
        {
            // A 0 state gives pause true, and 1 or any other value gives pause false; when the
            // ability is absent no event is raised at all.
            if (LocalSocketClientHelper.Instance.GetAbility("com.meldaria.screen_control"))
            {
                bool screenState = false;
                if (displayLockState == 0)
                {
                    screenState = true;
                }
                displayStateChangeEvent?.Invoke(TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.DISPLAF_STATE_CHANGE_PAUSE_BY_USER, -999, screenState);
            }
        }

        //安全模式开启或关闭回调
        public void SetSecureState(int secureState)
        {
            // Same mapping and ability check as SetScreenState, reported with the power reason
            // instead of the user reason.
            if (LocalSocketClientHelper.Instance.GetAbility("com.meldaria.screen_control"))
            {
                bool screenState = false;
                if (secureState == 0)
                {
                    screenState = true;
                }
                displayStateChangeEvent?.Invoke(TccpLibConstant.DISPLAY_STATE_CHANGE_REASON.DISPLAF_STATE_CHANGE_PAUSE_BY_POWER, -999, screenState);
            }
        }
        //APP回调TRE开启是否成功
        public void SetOpenApResult(bool state)
        {
            Log.D("SetOpenApResult state:{0}", state);
            // No ability check here: the result is forwarded as given.
            onOpenApResultCallbackEvent?.Invoke(state);
        }
        public event OnOpenApResultCallbackEvent onOpenApResultCallbackEvent;
    }
}
