/*
 * Renders named WPF elements from a XAML resource dictionary into GDI+ bitmaps and caches them by
 * key and size. Load parses the dictionary, and Get looks up or renders an image on the element's
 * dispatcher thread. Calling Load, or DpiChanged with a new value, empties the cache so that later
 * calls render again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace QuateTia.RalreTro;

public static class XamlRenderer {
	///---private fileds-------------------------------------------------
	private static ResourceDictionary dict;
	private static readonly Dictionary<string,Bitmap> cache = new();
	private static int dpi;
	
	///---public properties----------------------------------------------
	public static int Dpi { get { return dpi; } private set { dpi = value; } }
	public static bool IsLoaded => dict != null;
	
	///---public methods-------------------------------------------------
	public static void Load(string xaml) {
	  dict =(ResourceDictionary)XamlReader.Parse(xaml);
	  cache.Clear();
	  }
  
  public static void DpiChanged(int newDpi) {
    // The same value leaves the cache intact, and any change drops every cached bitmap.
    if(newDpi == dpi) return;
    Dpi = newDpi;
    cache.Clear();
    }
  
  public static bool Exists(string key) {
    if(!IsLoaded) return false;
    if(string.IsNullOrWhiteSpace(key)) return false;
    return dict.Contains(key);
    }
  
  //---------------------------------------------------------------------
  public static Bitmap Get(
    string key,
    int width,
    int height,
    int imageDpi = 96
    ) {
    if(!IsLoaded) return null;
    if(string.IsNullOrWhiteSpace(key)) return null;
    //-------------------------------------------------------------------
    string cacheKey = $"{key}_{width}_{height}";
    // For key "Logo" at 32 by 32, the cache key is "Logo_32_32"; callers receive the cached
    // instance itself, which later calls share.
    lock(cache) {
      if(cache.TryGetValue(cacheKey,out Bitmap cached)) return cached;
      }
    
    //-------------------------------------------------------------------
    UIElement source = (UIElement)dict[key];
    if(source == null) {
      MessageBox.Show($"Element '{key}' not found in Xaml");
      return null;
      }
    
    //-------------------------------------------------------------------
    Bitmap bitmap = null;
    // Rendering must run on the thread that owns the element, so Get calls it directly or through
    // that dispatcher's Invoke at ContextIdle priority.
    Action render = () => { bitmap = Render(source,width,height,imageDpi); };
    
    //-------------------------------------------------------------------
    if(source.Dispatcher.CheckAccess()) render();
    else source.Dispatcher.Invoke(render,System.Windows.Threading.DispatcherPriority.ContextIdle);
    
    //-------------------------------------------------------------------
    lock(cache) {
      // Another thread may have rendered the same key meanwhile; the bitmap stored first wins, and
      // this one is disposed.
      if(cache.TryGetValue(cacheKey,out Bitmap existing)) {
        bitmap.Dispose();
        return existing;
        }
      cache.Add(cacheKey,bitmap);
      }
    return bitmap;
    }
  
  //---------------------------------------------------------------------
  private static Bitmap Render(
    UIElement element,
    int width,
    int height,
    int imageDpi
    ) {
    System.Windows.Size size = new System.Windows.Size(width,height);
    // Measure and Arrange lay the element out at the requested size; without them it has no layout
    // to draw.
    element.Measure(size);
    element.Arrange(new Rect(size));
    
    RenderTargetBitmap rtb = new RenderTargetBitmap(
      width,
      height,
      imageDpi,
      imageDpi,
      System.Windows.Media.PixelFormats.Pbgra32
      );
    rtb.Render(element);
    
    // Encoding to PNG in memory turns the WPF bitmap into a stream that System.Drawing.Bitmap can
    // read.
    MemoryStream ms = new MemoryStream();
    PngBitmapEncoder encoder = new PngBitmapEncoder();
    encoder.Frames.Add(BitmapFrame.Create(rtb));
    encoder.Save(ms);
    
    return new Bitmap(ms);
    }
  }
