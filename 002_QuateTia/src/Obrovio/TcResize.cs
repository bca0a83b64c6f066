/*
 * Shows and applies a drag that trims a media clip's left or right edge. TcMedia calls StartResize
 * on a grip press; StartResize asks FireMediaResize for permission, then builds a translucent
 * bitmap as wide as the whole media and places its visible rectangle over the current clip. While
 * resizeType is not None, mouse moves clamp the pointer, move one edge of BufferCoordinates and
 * keep the timeline cursor on that edge. Mouse-up writes the edge back into the media's clip
 * bounds and calls StopResize, which clears the state, restores the mouse cursor and sends a None
 * notification.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Obrovio;

/// <summary>Represents the zone you can resize in the timeline.</summary>
internal class TcResize : TcBase
{
    /// <summary>Initializes a new instance of TcResize class.</summary>
    /// <param name="timelineControl">The timeline control that owns this resize zone.</param>
    /// <param name="defaultColor">The default color of the resize zone.</param>
    public TcResize(TimelineControl timelineControl, Color defaultColor) : base(timelineControl)
    {
        // The Color setter only creates the dashed outline pen; the buffer is built by
        // StartResize.
        Color = defaultColor;
    }

    private Pen pen = null!;
    /// <summary>
    /// Holds the media only between StartResize and StopResize.
    /// </summary>
    private TcMedia media = null!;
    /// <summary>
    /// Also serves as the in-progress flag: None means no resize is running.
    /// </summary>
    private TcResizeType resizeType;

    /// <summary>Gets the TcResizeType.</summary>
    public TcResizeType ResizeType => resizeType;

    /// <summary>Gets or sets the color of the resize zone.</summary>
    public Color Color
    {
        get => pen.Color;
        set
        {
            pen?.Dispose();
            pen = new Pen(value);
            pen.DashStyle = DashStyle.Dash;
        }
    }

    /// <summary>Starts a resize operation.</summary>
    /// <param name="media">The media being resized.</param>
    /// <param name="resizeType">ResizeType.</param>
    public void StartResize(TcMedia media, TcResizeType resizeType)
    {
        // A None request is ignored, and so is any start while a resize is already running.
        if (resizeType == TcResizeType.None)
        {
            return;
        }

        if (this.resizeType != TcResizeType.None)
        {
            return;
        }

        bool allowStart;
        if (resizeType == TcResizeType.Left)
        {
            // The handler receives the edge being dragged, in seconds, and returns whether the
            // resize may begin.
            allowStart = TimelineControl.FireMediaResize(resizeType, media.ClipStart);
        }
        else
        {
            allowStart = TimelineControl.FireMediaResize(resizeType, media.ClipEnd);
        }

        if (!allowStart)
        {
            return;
        }

        this.media = media;
        this.resizeType = resizeType;

        // The buffer is built before invalidating, so the new rectangle is painted.
        ConstructBuffer();
        Invalidate();

        TimelineControl.Cursor = Cursors.VSplit;
    }

    /// <summary>Stops the resize operation.</summary>
    public void StopResize()
    {
        if (resizeType == TcResizeType.None)
        {
            return;
        }

        // The state is cleared before the notification, so the handler sees the resize as
        // finished.
        media = null!;
        resizeType = TcResizeType.None;
        if (Buffer != null)
        {
            Buffer.Dispose();
            Buffer = null;
        }

        Invalidate();

        TimelineControl.Cursor = Cursors.Default;
        // A None type with a value of 0 signals the end of the operation.
        TimelineControl.FireMediaResize(TcResizeType.None, 0);
    }

    internal override bool OnPaint(PaintEventArgs e)
    {
        // The outline is drawn only when the base painting reports success.
        if (!base.OnPaint(e))
        {
            return false;
        }

        // One pixel is subtracted so the right and bottom edges fall inside the rectangle.
        e.Graphics.DrawRectangle(pen, BufferCoordinates.X, BufferCoordinates.Y, BufferCoordinates.Width - 1, BufferCoordinates.Height - 1);
        return true;
    }

    internal bool OnMouseMove(MouseEventArgs e)
    {
        var timelineControl = TimelineControl;
        if (timelineControl == null || timelineControl.IsDisposed)
        {
            return false;
        }

        if (resizeType == TcResizeType.None)
        {
            return false;
        }

        if (e.Button != MouseButtons.Left)
        {
            StopResize();
            return false;
        }

        // Clamps the pointer to the client width: on an 800-pixel control, -20 becomes 0 and 950
        // becomes 799.
        var posX = e.X;
        if (posX < timelineControl.ClientRectangle.X)
        {
            posX = timelineControl.ClientRectangle.X;
        }
        else if (posX > timelineControl.ClientSize.Width - 1)
        {
            posX = timelineControl.ClientSize.Width - 1;
        }

        switch (resizeType)
        {
            case TcResizeType.Left:
                OnMouseMoveLeft(posX);
                return true;

            case TcResizeType.Right:
                OnMouseMoveRight(posX);
                return true;
        }

        return false;
    }

    internal bool OnMouseUp(MouseEventArgs e)
    {
        var timelineControl = TimelineControl;
        if (timelineControl == null || timelineControl.IsDisposed)
        {
            return false;
        }

        switch (resizeType)
        {
            case TcResizeType.None:
                return false;

            case TcResizeType.Left:
                // The ClipStartInPixels setter converts to seconds, clamps and fires ClipChanging;
                // the value is read back so the cursor lands on the accepted edge.
                media.ClipStartInPixels = BufferCoordinates.Left;
                timelineControl.CursorPositionInPixels = media.ClipStartInPixels;
                break;

            case TcResizeType.Right:
                // Right is X + Width, the dragged right edge.
                media.ClipEndInPixels = BufferCoordinates.Right;
                timelineControl.CursorPositionInPixels = media.ClipEndInPixels;
                break;
        }

        StopResize();
        return true;
    }

    /// <summary>Constructs the buffer.</summary>
    protected override void ConstructBuffer()
    {
        var timelineControl = TimelineControl;
        if (timelineControl == null || timelineControl.IsDisposed)
        {
            return;
        }

        // The bitmap is as wide as the whole media, but BufferCoordinates limits drawing to the
        // clip; an alpha of 30 makes the fill translucent.
        var newBuffer = new Bitmap(media.OriginalDurationInPixels, timelineControl.TrackHeight);
        using (var graphics = Graphics.FromImage(newBuffer))
        {
            using (var brush = new SolidBrush(Color.FromArgb(30, Color)))
            {
                graphics.FillRectangle(brush, 0, 0, newBuffer.Width - 1, newBuffer.Height - 1);
            }
        }

        if (Buffer != null)
        {
            Buffer.Dispose();
        }

        Buffer = newBuffer;
        // The rectangle starts at the clip's left pixel and spans the clip duration in pixels.
        BufferCoordinates = new Rectangle(media.ClipStartInPixels, timelineControl.VideoTrackY, media.DurationInPixels, Buffer.Height);
    }

    /// <summary>Releases all resources used by this GraphicsRepresentation.</summary>
    /// <param name="disposing">If you are disposing explicitly, pass true..</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (pen != null)
        {
            pen.Dispose();
            pen = null!;
        }

        // The media reference is dropped so the disposed zone no longer points at the media.
        media = null!;
    }

    /// <summary>Does what needs to be done when the mouse is moved while resizing the left side of a media.</summary>
    private void OnMouseMoveLeft(int posX)
    {
        var timelineControl = TimelineControl;
        if (timelineControl == null || timelineControl.IsDisposed)
        {
            return;
        }

        // The left edge is kept at 0 or more and left of the clip end: with ClipEndInPixels 300,
        // 320 becomes 299.
        const int minPos = 0;
        if (posX < minPos)
        {
            posX = minPos;
        }

        var clipEndPos = media.ClipEndInPixels;
        if (posX >= clipEndPos)
        {
            posX = clipEndPos - 1;
        }

        // The old area is invalidated even when the early return below is taken.
        Invalidate();

        if (BufferCoordinates.X == posX)
        {
            return;
        }

        // Moving the left edge shrinks the width by the same amount, so the right edge stays put:
        // X 100 and width 200 moved to 130 give width 170, right still 300.
        var deltaX = posX - BufferCoordinates.X;

        BufferCoordinates.X = posX;
        BufferCoordinates.Width -= deltaX;

        Invalidate();

        // The timeline cursor follows the dragged edge during the drag.
        timelineControl.CursorPositionInPixels = posX;
    }

    /// <summary>Does what needs to be done when the mouse is moved while resizing the right side of a media.</summary>
    private void OnMouseMoveRight(int posX)
    {
        var timelineControl = TimelineControl;
        if (timelineControl == null || timelineControl.IsDisposed)
        {
            return;
        }

        // The right edge is kept at least one pixel past the clip start and no further than the
        // full media width.
        var clipStartPos = media.ClipStartInPixels;
        if (posX <= clipStartPos)
        {
            posX = clipStartPos + 1;
        }

        var maxPos = media.OriginalDurationInPixels;
        if (posX > maxPos)
        {
            posX = maxPos;
        }

        Invalidate();

        // The delta is measured from the current right edge; only the width changes and the left
        // edge stays fixed.
        var deltaX = posX - (BufferCoordinates.X + BufferCoordinates.Width);
        if (deltaX == 0)
        {
            return;
        }

        BufferCoordinates.Width += deltaX;

        Invalidate();

        timelineControl.CursorPositionInPixels = posX;
    }
}
