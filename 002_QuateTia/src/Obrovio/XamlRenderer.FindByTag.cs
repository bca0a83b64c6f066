namespace Obrovio;

using System.Windows;

public static partial class XamlRenderer
{
    /// <summary>
    /// The first element of type T, the root included, whose Tag equals tag in the logical tree
    /// under root; null when there is none.
    /// </summary>
    private static T? FindByTag<T>(DependencyObject root, object tag) where T : FrameworkElement
    {
        if (root is T element && Equals(element.Tag, tag))
        {
            return element;
        }

        foreach (var child in LogicalTreeHelper.GetChildren(root))
        {
            if (child is DependencyObject dependencyObject && FindByTag<T>(dependencyObject, tag) is T found)
            {
                return found;
            }
        }

        return null;
    }
}
