/*
 * Formats a WPF bitmap for logs as width,height in device-independent units, or null.
 */
using System.Windows.Media.Imaging;

namespace Obrovio;

public static class XLoggerExtensionsWpf
{
    public static string ToStringLogger(this BitmapSource source)
    {
        if (source == null)
        {
            return null;
        }
        return $"{source.Width},{source.Height}";
    }
}
