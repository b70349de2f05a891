/*
 * Enumerations for the TCCP library's values: screen orientation, navigation status, reasons a
 * display changes state, and the outcome of opening an access point.
 */
namespace ObreRen.Constant
{
    public static class TccpLibConstant
    {
        /// <summary>
        /// SEASCAPE is the 180-degree portrait that the phone reports as REVERSE_PORTRAIT: one value
        /// under two names.
        /// </summary>
        public enum SCREEN_ORIENTATION
        {
            /// <summary>
            /// Members without a value count from 0, so UNSPECIFIED is 0 and REVERSELANDSCAPE is 4,
            /// while SEASCAPE also equals 3.
            /// </summary>
            SCREEN_ORIENTATION_UNSPECIFIED,
            SCREEN_ORIENTATION_PORTRAIT,
            SCREEN_ORIENTATION_LANDSCAPE,
            SCREEN_ORIENTATION_REVERSE_PORTRAIT,
            SCREEN_ORIENTATION_REVERSELANDSCAPE,
            SCREEN_ORIENTATION_SEASCAPE = SCREEN_ORIENTATION_REVERSE_PORTRAIT
        }

        public enum NAVIGATION_STATUS
        {
            EMBBED,
            WINDOWED
        }

        public enum DISPLAY_STATE_CHANGE_REASON
        {
            OTHER,
            USER_TRIGGER,
            OTHER_REASION,
            DISPLAF_STATE_CHANGE_PAUSE_BY_USER,
            DISPLAF_STATE_CHANGE_PAUSE_BY_POWER
        }

        public enum OPEN_AP_STATE
        {
            SUCCESS,
            FAILED,
            TIMEOUT
        }
    }
}
