/*
 * Singleton that holds the shared TccpLib from TccpLibHelper and declares the delegate type for
 * drag-event callbacks. DragEventCb shows the drag data in a message box and logs it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using ObreRen.Utils;

namespace VelroRen.Module
{
    public class TccpLibDelegateHelper
    {
        private static TccpLibDelegateHelper _instance = null;
        private static readonly object obj = new object();
        private TccpLib _tccpLib;
        private OnDragEventCallback dragCb;

        public void DragEventCb(String dragInfo, String packageName)
        {
            // MessageBox.Show blocks the calling thread until the box is dismissed, so the log
            // line is written only after that.
            System.Windows.MessageBox.Show(dragInfo + "," + packageName);
            Log.D("dragInfo!!!!!: {0}, packageName: {1}", dragInfo, packageName);
        }

        public static TccpLibDelegateHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new TccpLibDelegateHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private TccpLibDelegateHelper()
        {
            // Reuses the wrapper owned by TccpLibHelper, creating that singleton first if needed.
            _tccpLib = TccpLibHelper.Instance.TccpLibInstance();
        }

        // 拖动事件回调
        public delegate void OnDragEventCallback(
            [MarshalAs(UnmanagedType.LPTStr)] string dragInfo,
            [MarshalAs(UnmanagedType.LPTStr)] string packageName);
    }
}
