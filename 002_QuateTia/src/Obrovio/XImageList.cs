using System.Drawing;
using System.Windows.Forms;

namespace Obrovio
{
public static class XImageList
{
    public static void AddImage(this ImageList imageList, Bitmap bitmap, string key)
    {
        // The key picks a vector icon drawn at the list size and 96 DPI; the supplied bitmap is
        // the fallback when no such icon exists.
        var bmp = XamlRenderer.Get(key, imageList.ImageSize.Width, imageList.ImageSize.Height, 96, null);
        if (bmp != null)
        {
            imageList.Images.Add(key, bmp);
            return;
        }
        // Just add
        imageList.Images.Add(key, bitmap);
    }
}
}
