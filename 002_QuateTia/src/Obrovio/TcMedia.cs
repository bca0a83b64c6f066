using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio;

/// <summary>Represents a graphics representation of a Media.</summary>
internal class TcMedia : TcBase
{
    private static readonly Pen BorderPen = Pens.Gray;
    /// <summary>
    /// Width in pixels of each grip zone at the media's ends, narrowed to the media width when
    /// shorter.
    /// </summary>
    private static readonly int ResizeZoneWidth = 10;
    private readonly double originalDuration;
    private TcClip clip;
    private SolidBrush brush = null!;

    /// <summary>Initializes a new instance of TcMedia class.</summary>
    /// <param name="timelineControl">The Timeline that owns this TcMedia.</param>
    /// <param name="duration">Total duration in seconds.</param>
    /// <param name="clip">The TcClip defining the used part of the media (can be null for full duration).</param>
    /// <param name="defaultColor">The color of the media.</param>
    public TcMedia(TimelineControl timelineControl, double duration, TcClip clip, Color defaultColor) : base(timelineControl)
    {
        originalDuration = duration;
        if (clip == null)
        {
            // With no clip given, the whole media from 0 to its duration is used.
            this.clip = new TcClip { ClipStart = 0, ClipEnd = duration };
        }
        else
        {
            this.clip = clip;
        }

        Color = defaultColor;
    }

    /// <summary>Gets the real duration of the media independently from ClipStart and ClipEnd.</summary>
    public double OriginalDuration => originalDuration;

    /// <summary>Gets or sets the start of the clip in seconds.</summary>
    /// <remarks>Range between 0 and ClipEnd-1.</remarks>
    public double ClipStart
    {
        get => clip.ClipStart;
        set
        {
            if (clip.ClipStart == value)
            {
                return;
            }

            // Keeps at least one second between start and end; handlers may still replace the
            // value.
            if (value < 0)
            {
                value = 0;
            }
            else if (value >= clip.ClipEnd - 1)
            {
                value = clip.ClipEnd - 1;
            }

            // The value stored is whatever the timeline's ClipChanging handling returns, not
            // necessarily the clamped one.
            var finalValue = TimelineControl.FireClipChanging(TcResizeType.Left, value);
            clip.ClipStart = finalValue;

            Refresh();
        }
    }

    /// <summary>Gets or sets the end of the clip in seconds.</summary>
    /// <remarks>Range between ClipStart+1 and OriginalDuration</remarks>
    public double ClipEnd
    {
        get => clip.ClipEnd;
        set
        {
            if (clip.ClipEnd == value)
            {
                return;
            }

            // Mirror of ClipStart: the end stays at least one second after the start and within
            // the original duration.
            if (value <= clip.ClipStart + 1)
            {
                value = clip.ClipStart + 1;
            }
            else if (value > OriginalDuration)
            {
                value = OriginalDuration;
            }

            var finalValue = TimelineControl.FireClipChanging(TcResizeType.Right, value);
            clip.ClipEnd = finalValue;

            Refresh();
        }
    }

    /// <summary>Gets or sets the media color.</summary>
    public Color Color
    {
        get => brush.Color;
        set
        {
            // The brush is still null during construction, when the constructor sets the initial
            // colour.
            if (brush != null)
            {
                brush.Dispose();
            }

            brush = new SolidBrush(value);
            Refresh();
        }
    }

    /// <summary>Gets the real duration of the media in pixel independently from ClipStart and ClipEnd.</summary>
    internal int OriginalDurationInPixels => (int)Math.Ceiling(originalDuration * TimelineControl.Width / originalDuration);

    /// <summary>Gets the duration of the media in pixel.</summary>
    internal int DurationInPixels => (int)Math.Ceiling(Duration * TimelineControl.Width / originalDuration);

    /// <summary>Gets or sets the start of the clip in pixels.</summary>
    internal int ClipStartInPixels
    {
        // Start truncates while end and duration round up with Ceiling, so a partial pixel widens
        // the drawn clip.
        get => (int)(ClipStart * TimelineControl.Width / originalDuration);
        // Pixel to seconds, e.g. 200 px on an 800 px control with 120 s of media gives 30 s.
        set => ClipStart = value * originalDuration / TimelineControl.Width;
    }

    /// <summary>Gets or sets the end of the clip in pixels.</summary>
    internal int ClipEndInPixels
    {
        get => (int)Math.Ceiling(ClipEnd * TimelineControl.Width / originalDuration);
        set => ClipEnd = value * originalDuration / TimelineControl.Width;
    }

    /// <summary>Gets the duration of the media in seconds.</summary>
    public double Duration => clip.Duration;

    /// <summary>Forces a redraw of the media.</summary>
    public void Refresh()
    {
        Invalidate();
        ConstructBuffer();
        Invalidate();
    }

    internal bool OnMouseDown(MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return false;
        }

        if (TimelineControl.ReadOnly)
        {
            return false;
        }

        var mouseRectangle = new Rectangle(e.X, e.Y, 1, 1);
        if (!IsInRect(mouseRectangle))
        {
            return false;
        }

        // The left grip is tested first, so where the grips touch the left one wins.
        GetResizeGrips(out var leftGrip, out var rightGrip);
        if (leftGrip.IntersectsWith(mouseRectangle))
        {
            TimelineControl.ResizeManager.StartResize(this, TcResizeType.Left);
            return true;
        }

        if (rightGrip.IntersectsWith(mouseRectangle))
        {
            TimelineControl.ResizeManager.StartResize(this, TcResizeType.Right);
            return true;
        }

        return false;
    }

    internal bool OnMouseMove(MouseEventArgs e)
    {
        if (TimelineControl.ReadOnly)
        {
            TimelineControl.Cursor = Cursors.Default;
            return false;
        }

        // The rule area above the video track never shows the resize cursor.
        if (e.Location.Y <= TimelineControl.VideoTrackY)
        {
            TimelineControl.Cursor = Cursors.Default;
            return false;
        }

        var mouseRectangle = new Rectangle(e.X, e.Y, 1, 1);
        if (!IsInRect(mouseRectangle))
        {
            TimelineControl.Cursor = Cursors.Default;
            return false;
        }

        GetResizeGrips(out var leftGrip, out var rightGrip);
        if (leftGrip.IntersectsWith(mouseRectangle) || rightGrip.IntersectsWith(mouseRectangle))
        {
            TimelineControl.Cursor = Cursors.VSplit;
            return true;
        }

        TimelineControl.Cursor = Cursors.Default;
        return false;
    }

    /// <summary>Releases all resources used by this GraphicsRepresentation.</summary>
    /// <param name="disposing">If you are disposing explicitly, pass true..</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (brush != null)
        {
            brush.Dispose();
            brush = null!;
        }
    }

    /// <summary>Constructs the buffer.</summary>
    protected override void ConstructBuffer()
    {
        var newBuffer = new Bitmap(DurationInPixels, TimelineControl.TrackHeight);
        using (var graphics = Graphics.FromImage(newBuffer))
        {
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The fill is inset by one pixel so the border drawn next stays visible.
            graphics.FillRectangle(brush, 1, 1, newBuffer.Width - 2, newBuffer.Height - 2);
            graphics.DrawRectangle(BorderPen, 0, 0, newBuffer.Width, newBuffer.Height);

            if (!TimelineControl.ReadOnly)
            {
                // Each grip is an ellipse centred on a media edge, so only its inner half lands
                // inside the bitmap.
                var resizeGripHeight = (int)(3.0f * XForm.ScaleFactor.Width);
                var resizeGripWidth = (int)(5.0f * XForm.ScaleFactor.Height);
                var resizeGripMiddle = newBuffer.Height / 2 - 1;
                graphics.FillEllipse(BorderPen.Brush, -resizeGripHeight + 1, resizeGripMiddle - resizeGripWidth, resizeGripHeight * 2, resizeGripWidth * 2);
                graphics.FillEllipse(BorderPen.Brush, newBuffer.Width - resizeGripHeight - 2, resizeGripMiddle - resizeGripWidth, resizeGripHeight * 2, resizeGripWidth * 2);
            }
        }

        if (Buffer != null)
        {
            Buffer.Dispose();
        }

        Buffer = newBuffer;
        // The bitmap is placed at the clip start, so trimming the start shifts the drawn media.
        BufferCoordinates = new Rectangle(ClipStartInPixels, TimelineControl.VideoTrackY, Buffer.Width, Buffer.Height);
    }

    private void GetResizeGrips(out Rectangle leftGrip, out Rectangle rightGrip)
    {
        var deltaX = Math.Min(ResizeZoneWidth, BufferCoordinates.Width);

        leftGrip = BufferCoordinates;
        leftGrip.Width = deltaX;

        rightGrip = BufferCoordinates;
        rightGrip.X = rightGrip.X + rightGrip.Width - deltaX;
        rightGrip.Width = deltaX;

        ResolveGripsConflict(ref leftGrip, ref rightGrip);
    }

    // If the grips are overlapping, reduce one of them.
    private void ResolveGripsConflict(ref Rectangle leftGrip, ref Rectangle rightGrip)
    {
        // A negative gap means the grips overlap, which happens when the media is narrower than
        // two grip zones.
        var gripDelta = rightGrip.X - (leftGrip.X + leftGrip.Width);
        if (gripDelta >= 0)
        {
            return;
        }

        var clipStartSeconds = ClipStart;
        var clipEndSeconds = OriginalDuration - ClipEnd;

        // The grip on the side already trimmed further is shrunk, leaving the other end easier to
        // grab.
        if (clipStartSeconds > clipEndSeconds)
        {
            if (rightGrip.Width > -gripDelta)
            {
                rightGrip.Width += gripDelta;
            }
            else
            {
                rightGrip.Width = 0;
            }
        }
        else
        {
            if (leftGrip.Width > -gripDelta)
            {
                leftGrip.Width += gripDelta;
            }
            else
            {
                leftGrip.Width = 0;
            }
        }
    }
}
