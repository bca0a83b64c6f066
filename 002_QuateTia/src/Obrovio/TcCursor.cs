/*
 * Draws the timeline's playback cursor and lets the user drag it. The cursor is a bitmap with a
 * gradient head above a vertical line, and its centre sits on the current position in seconds
 * mapped to pixels. A left or right press on the owning control first asks CursorStartChange
 * whether a move may begin, then attaches MouseMove and MouseUp handlers until the button is
 * released. Each move converts the pixel to seconds, clamps it to the media clip and sets
 * Position. Setting Position repaints, fires CursorChanging and restarts a 200 ms timer; on
 * release CursorEndChange fires at once, or on the next tick if the timer is still running.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio;

/// <summary>Represents the cursor of the timeline.</summary>
internal class TcCursor : TcBase
{
    /// <summary>
    /// Width at 96 DPI; CursorWidth scales it, so a scale factor of 1.5 gives 21 pixels.
    /// </summary>
    private const int CursorWidth96Dpi = 14;

    /// <summary>Occurs when the cursor is about to change it's position.</summary>
    public event CursorStartChangeDelegate? CursorStartChange;

    /// <summary>Occurs when the cursor is changing it's position.</summary>
    public event CursorChangingDelegate? CursorChanging;

    /// <summary>Occurs when the cursor has finished changing its position.</summary>
    public event MethodInvoker? CursorEndChange;

    /// <summary>
    /// Assigned by the Color setter in the constructor, so it is set before any drawing reads it.
    /// </summary>
    private Pen pen = null!;
    private Timer timer = null!;
    /// <summary>
    /// Set when a drag ends while the timer is still running; Timer_Tick then raises
    /// CursorEndChange and clears it.
    /// </summary>
    private bool mustFireCursorEndChange;
    /// <summary>
    /// True while the MouseMove and MouseUp handlers are attached; it keeps them from being added
    /// or removed twice.
    /// </summary>
    private bool registered;
    private double position;

    /// <summary>Initializes a new instance of TcCursor class.</summary>
    /// <param name="timelineControl">The timeline control that owns this Cursor.</param>
    /// <param name="defaultColor">The default color of the cursor.</param>
    public TcCursor(TimelineControl timelineControl, Color defaultColor) : base(timelineControl)
    {
        // The timer is restarted on every Position set, so a tick means 200 ms passed with no new
        // position.
        timer = new Timer();
        timer.Interval = 200;
        timer.Tick += Timer_Tick;

        // The Color setter creates the pen and builds the buffer, so it must run before anything
        // reads pen.
        Color = defaultColor;
        // In design mode no mouse handler is attached; Dispose checks the same flag before
        // detaching.
        if (!timelineControl.DesignMode)
        {
            TimelineControl.MouseDown += TimelineControl_MouseDown;
        }
    }

    /// <summary>Gets the width of the cursor in pixels.</summary>
    public int CursorWidth => (int)(CursorWidth96Dpi * TimelineControl.ScaleFactor.Width);

    /// <summary>Gets or sets the cursor position in seconds.</summary>
    public double Position
    {
        get => position;
        set
        {
            // This call may ignore the value, for example when the control is disposed or the
            // position is unchanged, yet CursorChanging still fires and the timer still restarts.
            SetCursorPositionNoEvent(value);
            FireCursorChanging();

            // Stop then Start resets the interval, so the tick comes 200 ms after the last set
            // rather than the first.
            timer.Stop();
            timer.Start();
        }
    }

    /// <summary>Gets or sets the color of the cursor.</summary>
    public Color Color
    {
        get => pen.Color;
        set
        {
            // pen is still null on the first call from the constructor, hence the null-conditional
            // dispose.
            pen?.Dispose();
            pen = new Pen(value);
            ConstructBuffer();
            Invalidate();
        }
    }

    /// <summary>
    /// Maps seconds to pixels by proportion, truncated: 30 s of a 120 s total on an 800-pixel
    /// control gives 200.
    /// </summary>
    internal int PositionInPixels => (int)(Position * TimelineControl.Width / TimelineControl.TotalDuration);

    /// <summary>Forces a redraw of the cursor.</summary>
    public void Refresh()
    {
        // Invalidates the old area, rebuilds the buffer, which can move or resize it, then
        // invalidates the new area.
        Invalidate();
        ConstructBuffer();
        Invalidate();
    }

    /// <summary>Set the position but don't fire any event.</summary>
    /// <param name="position">The position in seconds.</param>
    public void SetCursorPositionNoEvent(double position)
    {
        var timelineControl = TimelineControl;
        if (timelineControl == null || timelineControl.IsDisposed)
        {
            return;
        }

        // Values past the end are pulled to 0.1 s before it (75 with a total of 60 becomes 59.9);
        // negative values pass through unchanged.
        if (position > timelineControl.TotalDuration)
        {
            position = timelineControl.TotalDuration - 0.1;
        }

        // The comparison is made after clamping, so an unchanged value returns without repainting.
        if (position == this.position)
        {
            return;
        }

        this.position = position;
        // The buffer's left edge is half a width left of the position, so the line is centred; at
        // pixel 200 with a 14-pixel buffer it is 193.
        var newPosX = (int)(PositionInPixels - BufferCoordinates.Width / 2.0);
        // The seconds field is already updated even when the pixel column stays the same.
        if (BufferCoordinates.X == newPosX)
        {
            return;
        }

        // Invalidating before and after the move repaints both the old and the new column.
        Invalidate();
        BufferCoordinates.X = newPosX;
        Invalidate();
    }

    /// <summary>Constructs the buffer.</summary>
    protected override void ConstructBuffer()
    {
        // A bitmap cannot be created with zero height, so the buffer is dropped and
        // BufferCoordinates is left as is.
        if (TimelineControl.Height == 0)
        {
            if (Buffer != null)
            {
                Buffer.Dispose();
                Buffer = null;
            }

            return;
        }

        var newBuffer = new Bitmap(CursorWidth, TimelineControl.Height);
        using (var graphics = Graphics.FromImage(newBuffer))
        {
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            var w = newBuffer.Width;
            // The head is as tall as the rule, so it spans the ruler strip.
            var h = TimelineControl.Rule.RuleHeight;

            Color c;
            // The gradient runs from white to a darker or lighter shade of the pen colour, chosen
            // by brightness, so the head stays visible.
            if (pen.Color.GetBrightness() > 0.5)
            {
                c = ControlPaint.Dark(pen.Color);
            }
            else
            {
                c = ControlPaint.Light(pen.Color);
            }

            using (var lineargrbrush = new LinearGradientBrush(new Rectangle(0, 0, w, h), Color.White, c, 45, true))
            {
                // Five points: a flat top inset by 2 pixels, shoulders at y = 5 and the tip at
                // bottom centre at rule height.
                var p = new[]
                {
                    new Point(2, 2),
                    new Point(w - 2, 2),
                    new Point(w, 5),
                    new Point(w / 2, h),
                    new Point(0, 5)
                };
                graphics.FillPolygon(lineargrbrush, p);
            }

            var m = w / 2;
            // The line runs down the centre column from VideoTrackY to the bottom row of the
            // bitmap.
            graphics.DrawLine(pen, m, TimelineControl.VideoTrackY, m, newBuffer.Height - 1);
        }

        int newPosX;
        if (position == 0)
        {
            newPosX = (int)(0 - newBuffer.Width / 2.0);
        }
        else
        {
            // This uses the same mapping as PositionInPixels, but truncates only once, after half
            // the width is subtracted.
            newPosX = (int)(position * TimelineControl.Width / TimelineControl.TotalDuration - newBuffer.Width / 2.0);
        }

        // The old bitmap is disposed only after the new one is fully drawn.
        if (Buffer != null)
        {
            Buffer.Dispose();
            Buffer = null;
        }

        Buffer = newBuffer;
        BufferCoordinates = new Rectangle(newPosX, 0, Buffer.Width, Buffer.Height);
    }

    /// <summary>Releases all resources used by this GraphicsRepresentation.</summary>
    /// <param name="disposing">If you are disposing explicitly, pass true..</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // MouseDown is detached only on explicit disposal; the timer and pen are released in both
        // cases.
        if (disposing && !TimelineControl.DesignMode)
        {
            TimelineControl.MouseDown -= TimelineControl_MouseDown;
        }

        if (timer != null)
        {
            timer.Dispose();
            timer = null!;
        }

        if (pen != null)
        {
            pen.Dispose();
            pen = null!;
        }
    }
    #region " CursorChanging MyRegion "

    /// <summary>Fires the CursorStartChange event.</summary>
    private bool FireCursorStartChange()
    {
        // With no handler the drag is allowed; otherwise the handler's answer decides.
        return CursorStartChange?.Invoke() ?? true;
    }

    /// <summary>Fires the CursorChanging event.</summary>
    private void FireCursorChanging()
    {
        if (CursorChanging != null)
        {
            CursorChanging(Position);
        }
    }

    /// <summary>Fires the CursorEndChange event.</summary>
    private void FireCursorEndChange()
    {
        if (CursorEndChange != null)
        {
            CursorEndChange();
        }
    }

    /// <summary>
    /// Returns false only when CursorStartChange refuses a start; unregistering or a call with no
    /// effect returns true.
    /// </summary>
    private bool ChangeMouseEventsSubscriptions(bool register)
    {
        if (register && !registered)
        {
            // The handler can veto the move before any subscription is made.
            if (!FireCursorStartChange())
            {
                return false;
            }

            registered = true;
            TimelineControl.MouseMove += TimelineControl_MouseMove;
            TimelineControl.MouseUp += TimelineControl_MouseUp;
        }
        else if (!register && registered)
        {
            registered = false;
            TimelineControl.MouseMove -= TimelineControl_MouseMove;
            TimelineControl.MouseUp -= TimelineControl_MouseUp;

            // A running timer means Position was set within the last 200 ms, so the end event is
            // left to Timer_Tick.
            if (timer.Enabled)
            {
                mustFireCursorEndChange = true;
            }
            else
            {
                FireCursorEndChange();
            }
        }

        return true;
    }

    #endregion " CursorChanging MyRegion "

    #region " Events "

    private void TimelineControl_MouseDown(object sender, MouseEventArgs e)
    {
        switch (e.Button)
        {
            case MouseButtons.Left:
                // A left press below the video track's top is ignored unless the control is
                // ReadOnly.
                if (e.Location.Y > TimelineControl.VideoTrackY && !TimelineControl.ReadOnly)
                {
                    return;
                }

                if (!ChangeMouseEventsSubscriptions(true))
                {
                    return;
                }

                SetPositionX(e.Location.X);
                break;

            case MouseButtons.Right:
                // A right click jumps without a drag: it subscribes, sets the position and
                // unsubscribes at once, so start and end events bracket the single jump.
                if (!ChangeMouseEventsSubscriptions(true))
                {
                    return;
                }

                SetPositionX(e.Location.X);
                ChangeMouseEventsSubscriptions(false);
                break;
        }
    }

    private void TimelineControl_MouseMove(object sender, MouseEventArgs e)
    {
        // A move without the left button held ends the drag, which also covers a release that
        // arrived as no MouseUp.
        if (e.Button != MouseButtons.Left)
        {
            ChangeMouseEventsSubscriptions(false);
            return;
        }

        // Moves outside the client area are ignored rather than clamped, so the cursor stays at
        // the last in-range point.
        if (e.Location.X < 0)
        {
            return;
        }

        if (e.Location.X >= TimelineControl.ClientSize.Width)
        {
            return;
        }

        SetPositionX(e.Location.X);
    }

    private void TimelineControl_MouseUp(object sender, MouseEventArgs e)
    {
        ChangeMouseEventsSubscriptions(false);
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        try
        {
            // Stopping makes the tick one-shot until the next Position set restarts it.
            timer.Stop();

            if (!mustFireCursorEndChange)
            {
                return;
            }

            mustFireCursorEndChange = false;
            FireCursorEndChange();
        }
        catch (Exception)
        {
        }
    }

    private void SetPositionX(int posX)
    {
        if (BufferCoordinates.X == posX)
        {
            return;
        }

        var timelineControl = TimelineControl;
        if (timelineControl == null || timelineControl.IsDisposed)
        {
            return;
        }

        // Pixel to seconds: x = 200 on an 800-pixel control with 120 s total gives 30 s.
        var position = posX * timelineControl.TotalDuration / timelineControl.Width;

        var media = timelineControl.Media;
        // The position is clamped to the clip's start and end in seconds.
        if (position < media.ClipStart)
        {
            position = media.ClipStart;
            posX = (int)(position * timelineControl.Width / timelineControl.TotalDuration - BufferCoordinates.Width / 2.0);
        }
        else if (position > media.ClipEnd)
        {
            position = media.ClipEnd;
            posX = (int)(position * timelineControl.Width / timelineControl.TotalDuration - BufferCoordinates.Width / 2.0);
        }

        // The left edge is recomputed for every case, so the check below compares like with like.
        posX = (int)(position * timelineControl.Width / timelineControl.TotalDuration - BufferCoordinates.Width / 2.0);

        // When the buffer would not move, Position is not set, so no events fire.
        if (BufferCoordinates.X == posX)
        {
            return;
        }

        Position = position;
    }

    #endregion " Events "
}
