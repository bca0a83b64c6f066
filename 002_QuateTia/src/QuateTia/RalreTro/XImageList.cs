/*
 * Adds XamlRenderer's bitmap for the key, sized to the list at 96 DPI, or the given bitmap when
 * none is returned.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
	public static class XImageList
	{
		public static void AddImage(this ImageList imageList, Bitmap bitmap, string key)
		{
			Bitmap bitmap2 = XamlRenderer.Get(key, imageList.ImageSize.Width, imageList.ImageSize.Height, 96);
			if (bitmap2 != null)
			{
				imageList.Images.Add(bitmap2);
				return;
			}
			imageList.Images.Add(bitmap);
		}
	}
}
