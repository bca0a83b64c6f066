/*
 * Compares the effective DPI of all monitors through the native per-monitor DPI query, using 96
 * for a monitor whose query fails.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QuateTia.RalreTro ;

public static class XScreen
{
    private const uint MonitorDefaultToNearest = 2;

    public static bool AnyScreensHaveBiggerDpi()
    {
        try
        {
            int? dpi = null;
            // Returns true as soon as any screen's horizontal DPI differs from the first screen's,
            // for example 96 followed by 144; an exception also returns true.
            return Screen.AllScreens.Any(scr =>
            {
                scr.GetDpi(out var thisDpi, out _);
                if (dpi is null)
                    dpi = thisDpi;
                return thisDpi != dpi;
            });
        }
        catch
        {
            return true;
        }
    }

    public static bool AllScreensHaveSameDpi()
    {
        try
        {
            int? dpi = null;
            return !Screen.AllScreens.Any(scr =>
            {
                scr.GetDpi(out var thisDpi, out _);
                if (dpi is null)
                    dpi = thisDpi;
                return thisDpi != dpi;
            });
        }
        catch
        {
            // A failure reports true here as well, the same as in the method above.
            return true;
        }
    }

    internal static void GetDpi(this Screen screen, out int dpiX, out int dpiY)
    {
        try
        {
            // Looks up the monitor nearest to a point one pixel inside the screen's top-left
            // corner.
            NativeMethods.GetDpiForMonitor(NativeMethods.MonitorFromPoint(new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1), MonitorDefaultToNearest), NativeMethods.DpiType.Effective, out dpiX, out dpiY);
        }
        catch
        {
            dpiX = 96;
            dpiY = 96;
        }
    }
}
