using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QuateTia.RalreTro;

namespace QuateTia.RalreTro.Timeline
{
/// <summary>
/// This class represents the element that is drawn on the top of the <see cref="TimelineControl"/> control.
/// </summary>
internal class TimelineControlRule : Element
{
	/// <summary>
	/// Heigth of the legend in pixels (unscaled).
	/// </summary>
	private const int LegendHeight = 17;
	
	/// <summary>
	/// Font that is used by the legend for drawing.
	/// </summary>
	private static readonly Font legendFont;

	/// <summary>
	/// Pen that is used by this element for drawing.
	/// </summary>
	private Pen linePen;

	/// <summary>
	/// Creates a new legend element.
	/// </summary>
	/// <param name="timelineControl">TimelineControl the element is drawn on.</param>
	/// <param name="defaultColor">Default color of the media node.</param>
	public TimelineControlRule(TimelineControl timelineControl, Color defaultColor)
		: base(timelineControl)
	{
		Color = defaultColor;
	}

	/// <summary>
	/// Hight of the element in pixels. This value is scaled by the system based on the screen
	/// DPI.
	/// </summary>
	public int Height
	{
		get
		{
			return (int)(LegendHeight * TimelineControl.ScaleFactor.Height);
		}
	}

	/// <summary>
	/// Color of the legend.
	/// </summary>
	public Color Color
	{
		get
		{
			return linePen.Color;
		}
		set
		{
			if (linePen != null)
			{
				linePen.Dispose();
			}
			linePen = new Pen(value);
			// Refresh runs from the constructor as well, so the control's size and duration must
			// already be usable when a legend is created.
			Refresh();
		}
	}

	/// <summary>
	/// Updates the element by re-drawing the bitmaps that are used to represent it.
	/// </summary>
	public void Refresh()
	{
		RebuildArtwork();
		Invalidate();
	}

	protected override void RebuildArtwork()
	{
		// The bitmap matches the client width, so it has to be rebuilt when the control is
		// resized.
		Bitmap bitmap = new Bitmap(TimelineControl.ClientSize.Width, Height);
		Graphics graphics = Graphics.FromImage(bitmap);
		try
		{
			graphics.DrawLine(linePen, new Point(0, 0), new Point(bitmap.Width, 0));
			graphics.DrawLine(linePen, new Point(0, bitmap.Height - 1), new Point(bitmap.Width, bitmap.Height - 1));
			// Draws 20 short ticks at equal fractions of the width. The tick at the right edge (i
			// = 20) is not drawn.
			for (int i = 0; i < 20; i++)
			{
				int num = bitmap.Width * i / 20;
				graphics.DrawLine(linePen, new Point(num, 0), new PointF(num, 2f));
			}
			// Pen.Brush returns a new brush for each call, so disposing it here leaves linePen
			// untouched.
			Brush brush = linePen.Brush;
			try
			{
				string text = FormatTime(0.0);
				graphics.DrawString(text, legendFont, brush, 0f, 3f);
				string text2 = FormatTime(TimelineControl.TotalDuration);
				SizeF sizeF = graphics.MeasureString(text2, legendFont);
				// The end time is right-aligned by its measured width so it ends at the bitmap
				// edge.
				graphics.DrawString(text2, legendFont, brush, (float)bitmap.Width - sizeF.Width, 3f);
			}
			finally
			{
				if (brush != null)
				{
					brush.Dispose();
				}
			}
		}
		finally
		{
			if (graphics != null)
			{
				graphics.Dispose();
			}
		}
		if (Picture != null)
		{
			Picture.Dispose();
			Picture = null;
		}
		Picture = bitmap;
		PictureBounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
	}

	protected override void Dispose(bool disposing)
	{
		if (linePen != null)
		{
			linePen.Dispose();
			linePen = null;
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Returns a string with the specified time converted from seconds into hours, minutes
	/// and seconds.
	/// </summary>
	/// <param name="seconds">Amount of seconds.</param>
	private static string FormatTime(double seconds)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
		// Hours are omitted under one hour. Days are dropped, so 25 h prints as 1:00:00.
		if (timeSpan.Hours == 0)
		{
			return string.Format("{0}:{1}", timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
		}
		return string.Format("{0}:{1}:{2}", timeSpan.Hours.ToString("0"), timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
	}

	/// <summary>
	/// Static constructor.
	/// </summary>
	static TimelineControlRule()
	{
		legendFont = new Font("Segoe UI", 8f, FontStyle.Regular);
	}
}
}
