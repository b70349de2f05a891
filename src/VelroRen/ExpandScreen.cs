/*
 * Holds extended-screen settings, defaulting to 2200 by 2296 pixels at 60 frames per second.
 */
namespace VelroRen
{
    public class ExpandScreen
    {
        public int ScreenWidth { get; set; } = 2200;

        public int ScreenHeight { get; set; } = 2296;

        public long ImageQuality { get; set; } = 1;

        public int FrameRate { get; set; } = 60;
    }
}
