/*
 * Lists the shortcut kinds as an enum numbered from 0 in declaration order, so MIC is 0 and
 * KillMeetChat is 8.
 */
namespace VelroRen.Module.ShortcutKeyNotifications
{
    public static class ShortcutKeyNotificationManager
    {
        public enum ShortcutKeyType
        {
            MIC,
            Camera,
            ShareAsWhiteboard,
            EnForceMaximized,
            EnForceFullScreen,
            EnForceNormalScreen,
            JoinMeet,
            NewMeeting,
            KillMeetChat
        }
    }
}
