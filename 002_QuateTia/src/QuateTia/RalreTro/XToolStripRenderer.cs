/*
 * Draws menu check marks as an antialiased tick tinted with each item's ForeColor, replacing the
 * default check image.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Obrovio;

public class XToolStripRenderer : ToolStripProfessionalRenderer
{
	protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
	{
		var rect = e.ImageRectangle;
		// An empty image rectangle can't back a bitmap, so the default rendering is kept.
		if (rect.Width <= 0 || rect.Height <= 0) {
			base.OnRenderItemCheck(e);
			return;
		}
		var tintColor = e.Item.ForeColor;
		using var mark = CreateFlatMark(rect.Size, tintColor);
		base.OnRenderItemCheck(new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, mark, rect));
	}

	private static Bitmap CreateFlatMark(Size size, Color color)
	{
		var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
		var shortSide = Math.Min(size.Width, size.Height);
		// For a 16x16 rectangle, shortSide is 16, markSide is max(8, 10) = 10, the offset is 3 and
		// the pen width is max(2, 1.43) = 2.
		var markSide = Math.Max(shortSide * 0.5f, Math.Min(shortSide, 10f));
		var x = (size.Width - markSide) / 2f;
		var y = (size.Height - markSide) / 2f;
		using var graphics = Graphics.FromImage(bitmap);
		using var pen = new Pen(color, Math.Max(2f, markSide / 7f))
		{
			StartCap = LineCap.Round,
			EndCap = LineCap.Round,
			LineJoin = LineJoin.Round
		};
		graphics.SmoothingMode = SmoothingMode.AntiAlias;

		// Three points form the tick, at the left, lower middle and upper right, given as
		// fractions of markSide.
		var points = new PointF[] {
			new(x, y + markSide * 0.55f),
			new(x + markSide * 0.36f, y + markSide * 0.88f),
			new(x + markSide, y + markSide * 0.15f)
		};
		graphics.DrawLines(pen, points);
		return bitmap;
	}
}
