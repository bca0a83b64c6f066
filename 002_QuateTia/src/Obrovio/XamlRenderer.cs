/*
 * Turns elements stored in a XAML ResourceDictionary into System.Drawing bitmaps and caches them.
 * Load parses the XAML, and Get returns null until it has run. Get builds a cache key from the
 * resource key, the size and optional label text. It renders on the element's own dispatcher
 * thread when called from another thread, and stores the result. Load, and DpiChanged when the
 * value really changes, both empty the cache. The lock guards only the dictionary, so rendering
 * happens outside it.
 */
namespace Obrovio;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

/// <summary>
///     Renders XAML UI elements to Bitmap.
///
///     Requires references to:
///         WindowsBase
///         PresentationCore
///         PresentationFramework
/// </summary>
public static partial class XamlRenderer
{
    /// <summary>
    /// Shared by all callers; entries are removed only by Load or DpiChanged.
    /// </summary>
    private static readonly Dictionary<String, Bitmap> Cache = new();
    private static ResourceDictionary? resourceDictionary;

    /// <summary>
    ///     The current dots per inch setting.
    /// </summary>
    public static Int32 Dpi { get; private set; }

    /// <summary>
    ///     Returns if xaml is loaded.
    /// </summary>
    public static Boolean IsLoaded => resourceDictionary is not null;

    /// <summary>
    ///     Loads a xaml string.
    /// </summary>
    public static void Load(String xaml)
    {
        resourceDictionary = (ResourceDictionary)XamlReader.Parse(xaml);
        lock (Cache)
            Cache.Clear();
    }

    /// <summary>
    ///     Sets the dots per inch setting.
    /// </summary>
    public static void DpiChanged(Int32 newDpi)
    {
        if (newDpi == Dpi)
            return;

        Dpi = newDpi;
        lock (Cache)
            Cache.Clear();
    }

    /// <summary>
    ///     Returns if a resource with the key exists in xaml.
    /// </summary>
    public static Boolean Exists(String key)
    {
        if (!IsLoaded)
            return false;

        if (String.IsNullOrWhiteSpace(key))
            return false;

        return resourceDictionary!.Contains(key);
    }

    /// <summary>
    ///     Gets the bitmap for a resource key.
    /// </summary>
    public static Bitmap? Get(String key, Int32 width, Int32 height, Int32 imageDpi = 96, String? text = null)
    {
        if (!IsLoaded)
            return null;

        if (String.IsNullOrWhiteSpace(key))
            return null;

        // Example: key Play at 32 by 32 with text "Go on" becomes Play_32_32_Goon, because spaces
        // and newlines are dropped.
        var keyWithSizeDpi = key + "_" + width + "_" + height;
        if (text is not null)
            keyWithSizeDpi = keyWithSizeDpi + "_" + text.Replace(" ", String.Empty).Replace("\n", String.Empty);

        lock (Cache)
        {
            if (Cache.TryGetValue(keyWithSizeDpi, out var value))
                return value;
        }

        // The indexer yields null for a missing key, which is handled below. A resource that is
        // not a UIElement fails the cast with an exception.
        var element = (UIElement)resourceDictionary![key];
        if (element is null)
        {
            Trace.Fail(String.Format("Element '{0}' not found in Xaml", key));
            return null;
        }

        Bitmap? bitmap = null;

        // The resource element is one shared instance, so its label text is overwritten on each
        // call before rendering.
        Action render = () =>
        {
            // Set the text of the KeyLabel
            if (text is not null)
            {
                (FindByTag<TextBlock>(element, "KeyLabel") ?? throw new InvalidOperationException("No element with Tag 'KeyLabel' found."))
                    .Text = text;

                element.UpdateLayout();
            }

            bitmap = XamlRenderer.RenderBitmap(element, width, height, imageDpi);
        };

        // WPF objects may only be touched on their dispatcher's thread. Invoke blocks until render
        // finishes, and an exception thrown inside it comes back to this caller.
        if (element.Dispatcher.CheckAccess())
            render();
        else
        {
            element.Dispatcher.Invoke(render, DispatcherPriority.ContextIdle);
        }

        // Two threads that miss the same key may both render it; the later store replaces the
        // earlier one.
        lock (Cache)
            Cache[keyWithSizeDpi] = bitmap!;

        return bitmap;
    }

    /// <summary>
    /// Measure and Arrange at the target size lay the element out before it is drawn. The PNG
    /// stream stays open because a GDI+ Bitmap built from a stream needs that stream for the
    /// bitmap's whole lifetime.
    /// </summary>
    private static Bitmap RenderBitmap(UIElement element, Int32 width, Int32 height, Int32 imageDpi)
    {
        var size = new System.Windows.Size(width, height);

        element.Measure(size);
        element.Arrange(new Rect(size));

        var renderTargetBitmap = new RenderTargetBitmap(width, height, imageDpi, imageDpi, PixelFormats.Pbgra32);
        renderTargetBitmap.Render(element);

        var stream = new MemoryStream();
        PngBitmapEncoder encoder = new();
        encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
        encoder.Save(stream);

        return new(stream);
    }
}
