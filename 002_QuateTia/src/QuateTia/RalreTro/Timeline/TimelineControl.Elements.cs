using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QuateTia.RalreTro;

namespace QuateTia.RalreTro.Timeline
{
/// <summary>
/// This class represents the element that is drawn in the <see cref="TimelineControl"/> control.
/// </summary>
internal class TimelineControlMedia : Element
{
	private static readonly Pen borderPen;

	private static readonly int gripWidth;

	private readonly double mediaDuration;

	private TcClip currentClip;

	private SolidBrush fillBrush;

	/// <summary>
	/// Creates a new clip element.
	/// </summary>
	/// <param name="timelineControl">TimelineControl the element is drawn on.</param>
	/// <param name="duration">Total duration in seconds.</param>
	/// <param name="clip">Clip to be represented</param>
	/// <param name="defaultColor">Default color of the media node.</param>
	public TimelineControlMedia(TimelineControl timelineControl, double duration, TcClip clip, Color defaultColor)
		: base(timelineControl)
	{
		mediaDuration = duration;
		if (clip == null)
		{
			currentClip = new TcClip
			{
				ClipStart = 0.0,
				ClipEnd = duration
			};
		}
		else
		{
			currentClip = clip;
		}
		Color = defaultColor;
	}

	/// <summary>
	/// The duration of the media file in seconds.
	/// </summary>
	public double TotalDuration => mediaDuration;

	/// <summary>
	/// Length in seconds of the clip.
	/// </summary>
	public double Duration => currentClip.Duration;

	/// <summary>
	/// Start time in seconds of the clip .
	/// </summary>
	public double ClipStart
	{
		get
		{
			return currentClip.ClipStart;
		}
		set
		{
			if (currentClip.ClipStart == value)
			{
				return;
			}
			if (value < 0.0)
			{
				value = 0.0;
			}
			else if (value >= currentClip.ClipEnd - 1.0)
			{
				value = currentClip.ClipEnd - 1.0;
			}
			// The control may snap or reject the clamped start. Its result is applied without a
			// second clamp, so the one-second minimum holds only if gp keeps it.
			double num = TimelineControl.gp(TcResizeType.Left, value);
			if (num != value)
			{
				value = num;
			}
			currentClip.ClipStart = value;
			Refresh();
		}
	}

	/// <summary>
	/// End time in seconds of the clip.
	/// </summary>
	public double ClipEnd
	{
		get
		{
			return currentClip.ClipEnd;
		}
		set
		{
			if (currentClip.ClipEnd == value)
			{
				return;
			}
			// Mirrors the start setter: the end stays at least one second after the start and
			// never passes the media duration.
			if (value <= currentClip.ClipStart + 1.0)
			{
				value = currentClip.ClipStart + 1.0;
			}
			else if (value > TotalDuration)
			{
				value = TotalDuration;
			}
			// As with the start, the value returned by gp wins over the clamped value.
			double num = TimelineControl.gp(TcResizeType.Right, value);
			if (num != value)
			{
				value = num;
			}
			currentClip.ClipEnd = value;
			Refresh();
		}
	}

	/// <summary>
	/// Color of the box that is drawn.
	/// </summary>
	public Color Color
	{
		get
		{
			return fillBrush.Color;
		}
		set
		{
			if (fillBrush != null)
			{
				fillBrush.Dispose();
			}
			fillBrush = new SolidBrush(value);
			Refresh();
		}
	}

	/// <summary>
	/// Gets the total width in pixels.
	/// </summary>
	internal int TotalDurationInPixels
	{
		get
		{
			// The duration cancels out, so this is the control width, e.g. 600 px for any
			// duration, truncated. A zero duration gives NaN before the cast.
			return (int)(TotalDuration * (double)TimelineControl.Width / TotalDuration);
		}
	}

	/// <summary>
	/// Gets the clip width in pixels.
	/// </summary>
	internal int DurationInPixels
	{
		get
		{
			// Seconds map linearly to pixels. For example, a 30 s clip in a 120 s media on a 600
			// px control is 150 px wide.
			return (int)(Duration * (double)TimelineControl.Width / TotalDuration);
		}
	}

	/// <summary>
	/// Gets or sets the left position of the clip represented by this element in pixels.
	/// </summary>
	internal int ClipStartInPixels
	{
		get
		{
			return (int)(ClipStart * (double)TimelineControl.Width / TotalDuration);
		}
		set
		{
			// Inverse of the getter. Pixel 150 on a 600 px control with 120 s of media sets the
			// start to 30 s. Snapping and clamping happen in the start setter.
			ClipStart = (double)value * TotalDuration / (double)TimelineControl.Width;
		}
	}

	/// <summary>
	/// Gets or sets the right position of the clip represented by this element in pixels.
	/// </summary>
	internal int ClipEndInPixels
	{
		get
		{
			return (int)(ClipEnd * (double)TimelineControl.Width / TotalDuration);
		}
		set
		{
			// Inverse mapping for the end. The end setter still clamps and snaps the result.
			ClipEnd = (double)value * TotalDuration / (double)TimelineControl.Width;
		}
	}

	/// <summary>
	/// Updates the element by re-drawing the bitmaps that are used to represent it.
	/// </summary>
	public void Refresh()
	{
		// Invalidates the old bounds before the bitmap and bounds are rebuilt, then invalidates
		// the new bounds. That way both the old and new areas get repainted when the clip moves or
		// shrinks.
		Invalidate();
		RebuildArtwork();
		Invalidate();
	}

	/// <summary>
	/// Starts resizing the clip if the left mouse button was pressed on one of the grips.
	/// </summary>
	/// <param name="e">Mouse event parameters.</param>
	/// <returns>True if the event was handled, otherwise false.</returns>
	internal bool OnMouseDown(MouseEventArgs e)
	{
		if (e.Button != MouseButtons.Left || TimelineControl.ReadOnly)
		{
			return false;
		}
		Rectangle rectangle = new Rectangle(e.X, e.Y, 1, 1);
		// A cheap bounds test runs before the grip rectangles are built. A press outside the
		// element never starts a resize.
		if (!IsInRect(rectangle))
		{
			return false;
		}
		GetGrips(out var leftGrip, out var rightGrip);
		// The left grip is tested first, so when the two grips touch, the left side wins.
		if (leftGrip.IntersectsWith(rectangle))
		{
			TimelineControl.RESIZE.StartResize(this, TcResizeType.Left);
			return true;
		}
		if (rightGrip.IntersectsWith(rectangle))
		{
			TimelineControl.RESIZE.StartResize(this, TcResizeType.Right);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks whether the mouse position is over one of the grips of the element.
	/// </summary>
	/// <remarks>
	/// If the mouse position is over a grip, the cursor is changed to the resize cursor and
	/// <c>true</c> is returned. Otherwise the cursor is changed back to the default one.
	/// </remarks>
	/// <param name="e">Mouse event parameters.</param>
	/// <returns>True to indicate that the event has been handled.</returns>
	internal bool OnMouseMove(MouseEventArgs e)
	{
		if (!TimelineControl.ReadOnly)
		{
			Point point = e.Location;
			// Only points below the legend band, at EmptyTopBar, can hit a grip. Above it the cursor is
			// reset.
			if (point.Y > TimelineControl.EmptyTopBar)
			{
				Rectangle rectangle = new Rectangle(e.X, e.Y, 1, 1);
				if (!IsInRect(rectangle))
				{
					TimelineControl.Cursor = Cursors.Default;
					return false;
				}
				GetGrips(out var leftGrip, out var rightGrip);
				if (leftGrip.IntersectsWith(rectangle) || rightGrip.IntersectsWith(rectangle))
				{
					TimelineControl.Cursor = Cursors.SizeWE;
					return true;
				}
				TimelineControl.Cursor = Cursors.Default;
				return false;
			}
		}
		TimelineControl.Cursor = Cursors.Default;
		return false;
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		if (fillBrush != null)
		{
			fillBrush.Dispose();
			fillBrush = null;
		}
	}

	protected override void RebuildArtwork()
	{
		// The bitmap width equals the clip width. A clip narrower than one pixel gives a zero
		// width, which Bitmap rejects.
		Bitmap bitmap = new Bitmap(DurationInPixels, TimelineControl.TrackHeight);
		Graphics graphics = Graphics.FromImage(bitmap);
		try
		{
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.FillRectangle(fillBrush, 1, 1, bitmap.Width - 2, bitmap.Height - 2);
			// The border is drawn at full size, so its right and bottom edges fall one pixel
			// outside the bitmap and are clipped. The fill is inset by one pixel to leave room for
			// the left and top border.
			graphics.DrawRectangle(borderPen, 0, 0, bitmap.Width, bitmap.Height);
			if (!TimelineControl.ReadOnly)
			{
				// The grip ellipses are sized from the DPI scale factor, so they keep the same
				// physical size on high-DPI screens.
				int num = (int)(3f * XForm.ScaleFactor.Width);
				int num2 = (int)(5f * XForm.ScaleFactor.Height);
				int num3 = bitmap.Height / 2 - 1;
				// The left ellipse is centred near x = 1, so half of it is clipped and it looks
				// like a half-round tab on the edge.
				graphics.FillEllipse(borderPen.Brush, -num + 1, num3 - num2, num * 2, num2 * 2);
				graphics.FillEllipse(borderPen.Brush, bitmap.Width - num - 2, num3 - num2, num * 2, num2 * 2);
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
		}
		Picture = bitmap;
		// The element's bounds follow the clip's pixel start and sit just below the legend.
		PictureBounds = new Rectangle(ClipStartInPixels, TimelineControl.EmptyTopBar, Picture.Width, Picture.Height);
	}

	/// <summary>
	/// Gets coordinates of the control elements that lead to resize the clip.
	/// </summary>
	/// <param name="leftGrip">Coordinates of the left resize grip.</param>
	/// <param name="rightGrip">Coordinates of the right resize grip.</param>
	private void GetGrips(out Rectangle leftGrip, out Rectangle rightGrip)
	{
		// Each grip is at most gripWidth pixels wide, and never wider than the clip itself.
		int num = Math.Min(gripWidth, PictureBounds.Width);
		leftGrip = PictureBounds;
		leftGrip.Width = num;
		rightGrip = PictureBounds;
		rightGrip.X += rightGrip.Width - num;
		rightGrip.Width = num;
		AdjustGrips(ref leftGrip, ref rightGrip);
	}

	/// <summary>
	/// Shrinks the grips so that they don't overlap when the clip is narrow.
	/// </summary>
	/// <param name="leftGrip">Coordinates of the left resize grip.</param>
	/// <param name="rightGrip">Coordinates of the right resize grip.</param>
	private void AdjustGrips(ref Rectangle leftGrip, ref Rectangle rightGrip)
	{
		// A negative gap means the grips overlap. The overlap is taken off only one of them.
		int num = rightGrip.X - (leftGrip.X + leftGrip.Width);
		if (num >= 0)
		{
			return;
		}
		// When the clip sits closer to the media end than to the start, the right grip shrinks.
		// This keeps the grip facing the nearer edge usable.
		if (ClipStart > TotalDuration - ClipEnd)
		{
			if (rightGrip.Width <= -num)
			{
				rightGrip.Width = 0;
			}
			else
			{
				rightGrip.Width += num;
			}
		}
		else if (leftGrip.Width > -num)
		{
			leftGrip.Width += num;
		}
		else
		{
			leftGrip.Width = 0;
		}
	}

	/// <summary>
	/// Static constructor.
	/// </summary>
	static TimelineControlMedia()
	{
		// Pens.White is a shared system pen. It is never disposed here.
		borderPen = Pens.White;
		gripWidth = 10;
	}
}
/// <summary>
/// This class represents the element that is drawn while a clip resizing is performed.
/// </summary>
internal class TimelineControlResize : Element
{
	private Pen pen;

	private TimelineControlMedia media;

	private TcResizeType currentResizeType;

	/// <summary>
	/// Creates a new resize element.
	/// </summary>
	/// <param name="timelineControl">TimelineControl the element is drawn on.</param>
	/// <param name="defaultColor">Default color of the media node.</param>
	public TimelineControlResize(TimelineControl timelineControl, Color defaultColor)
		: base(timelineControl)
	{
		Color = defaultColor;
	}

	/// <summary>
	/// Represents 'none' if not resizing.  If ResizeType is resizing, returns the left or right side being resized.
	/// </summary>
	public TcResizeType ResizeType => currentResizeType;

	/// <summary>
	/// Color of the ResizeBox.
	/// </summary>
	public Color Color
	{
		get
		{
			return pen.Color;
		}
		set
		{
			if (pen != null)
			{
				pen.Dispose();
			}
			pen = new Pen(value);
			pen.DashStyle = DashStyle.Dash;
		}
	}

	/// <summary>
	/// Starts the resizing of a clip.
	/// </summary>
	/// <param name="media">The MediaElement element representing the Media Content.</param>
	/// <param name="resizeType">Which side or none is being resized.</param>
	public void StartResize(TimelineControlMedia media, TcResizeType resizeType)
	{
		// A resize starts only from the idle state. A second press during a drag is ignored.
		if (resizeType == TcResizeType.None || currentResizeType != TcResizeType.None)
		{
			return;
		}
		// The control is asked first with the side and its current time, and can refuse to let the
		// resize start.
		bool num = (resizeType == TcResizeType.Left) ? TimelineControl.FireMediaResize(resizeType, media.ClipStart) : TimelineControl.FireMediaResize(resizeType, media.ClipEnd);
		if (!num)
		{
			return;
		}
		this.media = media;
		currentResizeType = resizeType;
		// The preview bitmap is built from the media's current bounds before it is shown.
		RebuildArtwork();
		Invalidate();
		TimelineControl.Cursor = Cursors.SizeWE;
	}

	/// <summary>
	/// Cancels the resizing.
	/// </summary>
	public void StopResize()
	{
		if (currentResizeType == TcResizeType.None)
		{
			return;
		}
		media = null;
		currentResizeType = TcResizeType.None;
		if (Picture != null)
		{
			Picture.Dispose();
			Picture = null;
		}
		Invalidate();
		TimelineControl.Cursor = Cursors.Default;
		// Tells the control the resize has ended. The return value is not used here.
		TimelineControl.FireMediaResize(TcResizeType.None, 0.0);
	}

	/// <summary>
	/// Returns true if this element is intersecting with the specified <see cref="T:System.Windows.Forms.PaintEventArgs" />.
	/// </summary>
	/// <param name="e">Event parameters to test for intersection.</param>
	/// <returns>True, if intersection occurred; otherwise false.</returns>
	internal override bool OnPaint(PaintEventArgs e)
	{
		if (!base.OnPaint(e))
		{
			return false;
		}
		// The outline is drawn one pixel smaller so its right and bottom edges stay inside the
		// bounds.
		e.Graphics.DrawRectangle(pen, PictureBounds.X, PictureBounds.Y, PictureBounds.Width - 1, PictureBounds.Height - 1);
		return true;
	}

	/// <summary>
	/// Moves the side of the clip that is being resized to the mouse position.
	/// </summary>
	/// <param name="e">Mouse event args that occurred while resizing the clip rendered by this
	/// element.</param>
	internal bool OnMouseMove(MouseEventArgs e)
	{
		TimelineControl timelineControl = TimelineControl;
		if (timelineControl == null || timelineControl.ReadOnly)
		{
			return false;
		}
		if (currentResizeType == TcResizeType.None)
		{
			return false;
		}
		// If the button was released outside the control, the mouse-up is missed. A move with no
		// left button cancels the drag.
		if (e.Button != MouseButtons.Left)
		{
			StopResize();
			return false;
		}
		int num = e.X;
		// The pointer is clamped to the client area so a drag past the edge pins the side there.
		if (num < timelineControl.ClientRectangle.X)
		{
			num = timelineControl.ClientRectangle.X;
		}
		else if (num > timelineControl.ClientSize.Width - 1)
		{
			num = timelineControl.ClientSize.Width - 1;
		}
		switch (currentResizeType)
		{
		case TcResizeType.Left:
			ResizeLeft(num);
			break;
		case TcResizeType.Right:
			ResizeRight(num);
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Stops resizing the element.
	/// </summary>
	internal bool OnMouseUp(MouseEventArgs e)
	{
		TimelineControl timelineControl = TimelineControl;
		if (timelineControl == null || timelineControl.ReadOnly)
		{
			return false;
		}
		switch (currentResizeType)
		{
		case TcResizeType.None:
			return false;
		case TcResizeType.Left:
			// The preview's pixel edge is written back as time. The setter then clamps and snaps
			// it, and the snapped position is reported to the control.
			media.ClipStartInPixels = PictureBounds.Left;
			timelineControl.CursorPositionInPixel = media.ClipStartInPixels;
			break;
		case TcResizeType.Right:
			media.ClipEndInPixels = PictureBounds.Right;
			timelineControl.CursorPositionInPixel = media.ClipEndInPixels;
			break;
		}
		StopResize();
		return true;
	}

	protected override void RebuildArtwork()
	{
		TimelineControl timelineControl = TimelineControl;
		if (timelineControl == null || timelineControl.ReadOnly)
		{
			return;
		}
		// The bitmap spans the full control width while the bounds use the clip width. Only the
		// part inside the bounds is shown.
		Bitmap bitmap = new Bitmap(media.TotalDurationInPixels, timelineControl.TrackHeight);
		Graphics graphics = Graphics.FromImage(bitmap);
		try
		{
			// An alpha of 30 gives a faint tint, so the clip stays visible under the preview.
			SolidBrush solidBrush = new SolidBrush(Color.FromArgb(30, Color));
			try
			{
				graphics.FillRectangle(solidBrush, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
			}
			finally
			{
				if (solidBrush != null)
				{
					solidBrush.Dispose();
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
		}
		Picture = bitmap;
		PictureBounds = new Rectangle(media.ClipStartInPixels, timelineControl.EmptyTopBar, media.DurationInPixels, bitmap.Height);
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		if (pen != null)
		{
			pen.Dispose();
			pen = null;
		}
		media = null;
	}

	/// <summary>
	/// Change the positions while resizing.
	/// </summary>
	/// <param name="posX">Position to be changed.</param>
	private void ResizeLeft(int posX)
	{
		TimelineControl timelineControl = TimelineControl;
		if (timelineControl == null || timelineControl.ReadOnly)
		{
			return;
		}
		int num = 0;
		if (posX < num)
		{
			posX = num;
		}
		int clipRight = media.ClipEndInPixels;
		// The left edge stays at least one pixel before the clip's right edge.
		if (posX >= clipRight)
		{
			posX = clipRight - 1;
		}
		// Invalidates the old preview area before the bounds change.
		Invalidate();
		if (PictureBounds.X == posX)
		{
			return;
		}
		int num2 = posX - PictureBounds.X;
		PictureBounds.X = posX;
		// The right edge stays fixed while the left edge moves. For example, moving X from 100 to
		// 90 adds 10 px of width.
		PictureBounds.Width -= num2;
		Invalidate();
		timelineControl.CursorPositionInPixel = posX;
	}

	/// <summary>
	/// Change the positions while resizing.
	/// </summary>
	/// <param name="posX">Position to be changed.</param>
	private void ResizeRight(int posX)
	{
		TimelineControl timelineControl = TimelineControl;
		if (timelineControl == null || timelineControl.ReadOnly)
		{
			return;
		}
		int clipLeft = media.ClipStartInPixels;
		if (posX <= clipLeft)
		{
			// The right edge stays at least one pixel after the clip's left edge and within the
			// total width.
			posX = clipLeft + 1;
		}
		int totalWidth = media.TotalDurationInPixels;
		if (posX > totalWidth)
		{
			posX = totalWidth;
		}
		Invalidate();
		int num = posX - (PictureBounds.X + PictureBounds.Width);
		if (num == 0)
		{
			return;
		}
		PictureBounds.Width += num;
		Invalidate();
		timelineControl.CursorPositionInPixel = posX;
	}
}
}
