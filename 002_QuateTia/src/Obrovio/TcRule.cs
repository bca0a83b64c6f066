using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Obrovio;

/// <summary>Represents the rule of the timeline.</summary>
internal class TcRule : TcBase
{
    /// <summary>
    /// Rule height at 96 DPI; RuleHeight scales it, for example to 25 pixels at 150%.
    /// </summary>
    private const int RuleHeight96Dpi = 17;
    private static readonly Font TimeFont = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);

    /// <summary>Initializes a new instance of TcRule class.</summary>
    /// <param name="timelineControl">The timeline control that owns this rule.</param>
    /// <param name="defaultColor">The default color of the rule.</param>
    public TcRule(TimelineControl timelineControl, Color defaultColor) : base(timelineControl)
    {
        Color = defaultColor;
    }

    private Pen pen = null!;

    /// <summary>Gets the height of the rule in pixels.</summary>
    public int RuleHeight => (int)(RuleHeight96Dpi * TimelineControl.ScaleFactor.Height);

    /// <summary>Gets or sets the color of the rule.</summary>
    public Color Color
    {
        get => pen.Color;
        set
        {
            pen?.Dispose();
            pen = new Pen(value);
            Refresh();
        }
    }

    /// <summary>Forces a redraw of the rule.</summary>
    public void Refresh()
    {
        ConstructBuffer();
        Invalidate();
    }

    /// <summary>Constructs the buffer.</summary>
    protected override void ConstructBuffer()
    {
        var newBuffer = new Bitmap(TimelineControl.ClientSize.Width, RuleHeight);
        using (var graphics = Graphics.FromImage(newBuffer))
        {
            graphics.DrawLine(pen, new Point(0, 0), new Point(newBuffer.Width, 0));
            graphics.DrawLine(pen, new Point(0, newBuffer.Height - 1), new Point(newBuffer.Width, newBuffer.Height - 1));

            // Twenty evenly spaced ticks, e.g. every 40 px on an 800 px rule.
            for (var i = 0; i < 20; i++)
            {
                var x = newBuffer.Width * i / 20;
                graphics.DrawLine(pen, new Point(x, 0), new PointF(x, 2));
            }

            using (var brush = pen.Brush)
            {
                var text0 = FormatTime(0);
                graphics.DrawString(text0, TimeFont, brush, 0, 3);

                var text1 = FormatTime(TimelineControl.TotalDuration);
                var textSize = graphics.MeasureString(text1, TimeFont);
                // The total duration is right-aligned by its measured width so the text ends at
                // the rule's right edge.
                graphics.DrawString(text1, TimeFont, brush, newBuffer.Width - textSize.Width, 3);
            }
        }

        if (Buffer != null)
        {
            Buffer.Dispose();
            Buffer = null;
        }

        Buffer = newBuffer;
        BufferCoordinates = new Rectangle(0, 0, Buffer.Width, Buffer.Height);
    }

    /// <summary>Releases all resources used by this GraphicsRepresentation.</summary>
    /// <param name="disposing">If you are disposing explicitly, pass true..</param>
    protected override void Dispose(bool disposing)
    {
        // The pen is released before the base dispose here, the reverse of the order the other
        // parts use.
        if (pen != null)
        {
            pen.Dispose();
            pen = null!;
        }

        base.Dispose(disposing);
    }

    private static string FormatTime(double seconds)
    {
        var time = TimeSpan.FromSeconds(seconds);
        // Hours are shown only from one hour upward; minutes and seconds are always two digits,
        // e.g. 1:05:09 or 05:09.
        if (time.Hours == 0)
        {
            return string.Format("{0}:{1}", time.Minutes.ToString("00"), time.Seconds.ToString("00"));
        }

        return string.Format("{0}:{1}:{2}", time.Hours.ToString("0"), time.Minutes.ToString("00"), time.Seconds.ToString("00"));
    }
}
