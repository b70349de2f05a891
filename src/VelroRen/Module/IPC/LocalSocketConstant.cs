/*
 * The frame header and the command numbers that the cast process and its controller exchange over
 * the loopback socket. The controller stand-in (stubs/Controller) compiles this same file.
 */
using System.Text;

namespace CommonLib.Constant
{
    public static class LocalSocketConstant
    {
        /// <summary>
        /// The four ASCII bytes C, A, S, T that open every frame.
        /// </summary>
        public static readonly byte[] HEADER = Encoding.ASCII.GetBytes("CAST");

        // controller -> cast process
        public const int CMD_S2C_CAST = 1001;
        public const int CMD_S2C_RECAST = 1002;
        public const int CMD_S2C_DISCONNECT = 1003;
        public const int CMD_S2C_CANCEL_FILE_TRANSFER_IN = 1004;
        public const int CMD_S2C_CANCEL_FILE_TRANSFER_OUT = 1005;
        public const int CMD_S2C_CANCEL_U_DISK = 1006;
        public const int CMD_S2C_LOCAL_NAME = 1007;

        // cast process -> controller
        public const int CMD_C2S_HELLO = 2001;
        public const int CMD_C2S_STOREAGE = 2002;
        public const int CMD_C2S_DISCONNECT_ACK = 2003;
        public const int CMD_C2S_DISCONNECT = 2004;
        public const int CMD_C2S_NOTIFY_IS_CASTING = 2005;
        public const int CMD_C2S_FILE_TRANSFER_OUT_START = 2006;
        public const int CMD_C2S_FILE_TRANSFER_OUT_FINISH = 2007;
        public const int CMD_C2S_FILE_TRANSFER_OUT_NEW_ROUND = 2008;
        public const int CMD_C2S_FILE_TRANSFER_OUT_PROGRESS = 2009;
        public const int CMD_C2S_FILE_TRANSFER_OUT_ADD_NEW_TASK = 2010;
        public const int CMD_C2S_FILE_TRANSFER_IN_START = 2011;
        public const int CMD_C2S_FILE_TRANSFER_IN_FINISH = 2012;
        public const int CMD_C2S_FILE_TRANSFER_IN_NEW_ROUND = 2013;
        public const int CMD_C2S_FILE_TRANSFER_IN_PROGRESS = 2014;
        public const int CMD_C2S_FILE_TRANSFER_IN_ADD_NEW_TASK = 2015;
        public const int CMD_C2S_FILE_TRANSFER_UNSUPPORTED = 2016;
        public const int CMD_C2S_AP_SSID = 2017;
        public const int CMD_C2S_AP_OPEN = 2018;
        public const int CMD_C2S_AP_CLOSE = 2019;

        public const int CMD_60001_DISPLAY_LOCK = 60001;
        public const int CMD_60002_SECURE_LOCK = 60002;
        public const int CMD_60003_LIST_STRING = 60003;
        public const int CMD_60004_OPEN_AP_RESULT = 60004;
        public const int CMD_60005_CASTPADID = 60005;
        public const int CMD_60006_NOTIFICATION_MESSAGE = 60006;
    }
}
