/*
 * Reads each monitor's effective DPI through native MonitorFromPoint and GetDpiForMonitor, falling
 * back to a fixed 0x60 on both axes when that call throws. The two public methods have the same
 * body: each compares the horizontal DPI of every screen and returns true only when all match, or
 * when anything throws.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Obrovio
{
    public static class XScreen
    {
        // MonitorFromPoint
        private const int MONITOR_DEFAULTTONEAREST = 0x00000002;

        public static bool AnyScreensHaveBiggerDpi()
        {
            try
            {
                int oldx = 0;
                // Any stops at the first screen whose DPI differs from the one before it, and the
                // result is negated.
                return !Screen.AllScreens.Any(scr =>
                {
                    GetDpi(scr, out int x, out _);
                    // For DPIs 96, 96, 144, the third screen differs, so Any returns true and the
                    // method returns false.
                    if (oldx != 0 && x != oldx) return true;
                    oldx = x;
                    return false;
                });
            }
            catch
            {
                // Any failure is reported as true.
                return true;
            }
        }

        public static bool AllScreensHaveSameDpi()
        {
            try
            {
                int oldx = 0;
                return !Screen.AllScreens.Any(scr =>
                {
                    GetDpi(scr, out int x, out _);
                    if (oldx != 0 && x != oldx) return true;
                    oldx = x;
                    return false;
                });
            }
            catch
            {
                return true;
            }
        }

        internal static void GetDpi(this Screen screen, out int dpiX, out int dpiY)
        {
            try
            {
                // Takes a point one pixel inside the screen's top-left corner;
                // MONITOR_DEFAULTTONEAREST maps it to the nearest monitor if it lies on none.
                var moninitorPoint = new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
                var monitorHandle = NativeMethods.MonitorFromPoint(moninitorPoint, MONITOR_DEFAULTTONEAREST);
                NativeMethods.GetDpiForMonitor(monitorHandle, NativeMethods.DpiType.Effective, out dpiX, out dpiY);
            }
            catch
            {
                dpiX = 0x60;
                dpiY = 0x60;
            }
        }
    }
}
