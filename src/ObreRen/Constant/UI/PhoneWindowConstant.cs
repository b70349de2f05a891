/*
 * Phone-window constants: a mutable window-count limit, the KEY_CODE values, and the P2P state
 * that PhoneWindowUtils sends when a cast closes.
 */
namespace ObreRen.Constant.UI
{
    public static class PhoneWindowConstant
    {
        /// <summary>
        /// Set from the library's cast-window count.
        /// </summary>
        public static int PHONE_WINDOW_MAX_COUNT = 1;

        /// <summary>
        /// It has no members, so only the default value 0 exists.
        /// </summary>
        public enum PHONE_WINDOW_INDEX
        {
        }

        public enum KEY_CODE
        {
            HOME,
            BACK,
            APP_SWITCH,
            MAX,
            MINI,
            RESTORE,
            CLOSE,
            APENABLED,
            APNOENABLED
        }

        public enum P2P_STATE
        {
            P2P_STATE_CLOSE
        }
    }
}
