// Stand-in for WPF's PresentationFramework, which Mono does not have: only the types and members
// that the library's XamlRenderer names. There is no XAML reader here, so no XAML is ever loaded.
using System.Collections;
using System.Collections.Generic;

[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public object Tag { get; set; }
    }

    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> resources = new Dictionary<object, object>();

        public object this[object key]
        {
            get => resources.TryGetValue(key, out var value) ? value : null;
            set => resources[key] = value;
        }

        public bool Contains(object key)
        {
            return resources.ContainsKey(key);
        }
    }

    public static class LogicalTreeHelper
    {
        public static IEnumerable GetChildren(DependencyObject current)
        {
            return new object[0];
        }
    }
}

namespace System.Windows.Controls
{
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }
}

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        public static object Parse(string xamlText)
        {
            throw new NotSupportedException("There is no XAML reader here.");
        }
    }
}
