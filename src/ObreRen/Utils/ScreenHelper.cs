using System.Windows;
using System.Windows.Forms;

namespace ObreRen.Utils
{
    /// <summary>
    /// Primary-screen figures for laying out the windows: sizes in pixels, the DIPs per pixel, and
    /// the screen against the 1920-pixel design width that the BASIC* constants were laid out for.
    /// </summary>
    public static class ScreenHelper
    {
        private const double DESIGN_WIDTH = 1920;

        private static double currentScale = 1;

        public static void Init()
        {
            GetCurrentDpiScaleByWidth();
        }

        public static int GetScreenWidth()
        {
            return Screen.PrimaryScreen.Bounds.Width;
        }

        public static int GetScreenHeight()
        {
            return Screen.PrimaryScreen.Bounds.Height;
        }

        public static double GetCurrentScale()
        {
            return currentScale;
        }

        public static double GetWidthScale()
        {
            return GetScreenWidth() / DESIGN_WIDTH;
        }

        /// <summary>
        /// Reads the scale again (after a display change): the screen's width in DIPs over its width
        /// in pixels.
        /// </summary>
        public static double GetCurrentDpiScaleByWidth()
        {
            currentScale = SystemParameters.PrimaryScreenWidth / GetScreenWidth();
            return currentScale;
        }
    }
}
