/*
 * Holds a phone window's port, video handle and topmost flag; its properties raise no change
 * notifications.
 */
using System;
using GalaSoft.MvvmLight;

namespace ObreRen.ViewModel
{
    public class PhoneWindowViewModel : ViewModelBase
    {
        public int port { get; set; }

        public IntPtr videoPtr { get; set; }

        public bool isTopMost { get; set; }

        public bool GetTopMost()
        {
            return isTopMost;
        }
    }
}
