/*
 * Formats a WPF bitmap for log output as its width and height in device-independent units, comma
 * separated.
 */
using System.Windows.Media.Imaging;

namespace QuateTia;

public static class XLoggerExtensionsWpf
{
    public static string? ToStringLogger(this BitmapSource source)
    {
        if (source is null) return null;

        return $"{source.Width},{source.Height}";
    }
}
