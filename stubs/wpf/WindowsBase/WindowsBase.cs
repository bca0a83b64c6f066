// Stand-in for WPF's WindowsBase, which Mono does not have: only the types and members that the
// library's XamlRenderer names, so that its class loads and runs with no XAML loaded. WPF itself
// (its renderer, dispatcher and XAML reader) is not rebuilt here.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public struct Rect
    {
        public Rect(Size size)
        {
            Width = size.Width;
            Height = size.Height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class DependencyObject : Threading.DispatcherObject
    {
    }
}

namespace System.Windows.Threading
{
    public enum DispatcherPriority
    {
        ContextIdle = 3,
    }

    /// <summary>Runs what it is given on the calling thread: there is one thread for it here.</summary>
    public sealed class Dispatcher
    {
        public bool CheckAccess()
        {
            return true;
        }

        public void Invoke(Action callback, DispatcherPriority priority)
        {
            callback();
        }
    }

    public class DispatcherObject
    {
        private readonly Dispatcher dispatcher = new Dispatcher();

        public Dispatcher Dispatcher => dispatcher;
    }
}
