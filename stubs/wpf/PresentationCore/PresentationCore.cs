// Stand-in for WPF's PresentationCore, which Mono does not have: only the types and members that
// the library's XamlRenderer names. Nothing is rendered: WPF's renderer is not rebuilt here.
using System.IO;
using System.Collections.Generic;
using System.Windows.Media;

[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class UIElement : Visual
    {
        public void UpdateLayout()
        {
        }

        public void Measure(Size availableSize)
        {
        }

        public void Arrange(Rect finalRect)
        {
        }
    }
}

namespace System.Windows.Media
{
    public class Visual : DependencyObject
    {
    }

    public struct PixelFormat
    {
    }

    public static class PixelFormats
    {
        public static PixelFormat Pbgra32 => default(PixelFormat);
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource
    {
    }

    public sealed class RenderTargetBitmap : BitmapSource
    {
        public RenderTargetBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat)
        {
        }

        public void Render(Visual visual)
        {
            throw new NotSupportedException("WPF does not render here.");
        }
    }

    public sealed class BitmapFrame : BitmapSource
    {
        public static BitmapFrame Create(BitmapSource source)
        {
            throw new NotSupportedException("WPF does not render here.");
        }
    }

    public abstract class BitmapEncoder
    {
        public IList<BitmapFrame> Frames { get; set; } = new List<BitmapFrame>();

        public void Save(Stream stream)
        {
            throw new NotSupportedException("WPF does not render here.");
        }
    }

    public sealed class PngBitmapEncoder : BitmapEncoder
    {
    }
}
