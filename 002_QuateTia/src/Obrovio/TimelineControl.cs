/*
 * Hosts a timeline editing surface and hands its work to four parts: a rule, a cursor, a resize
 * part and an optional media track, each built with this control as its owner. Cursor events are
 * wired straight to the cursor part. MediaResize and ClipChanging are raised through the internal
 * Fire methods, which hand the handler's answer back to the calling part. Painting runs rule,
 * media, resize, then cursor. Mouse input is ignored while ReadOnly is set; otherwise moves go to
 * the resize part first and the media track second. A media track exists only after SetMedia, so
 * both durations read 0 before that.
 */
#pragma warning disable 1591
namespace Obrovio;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

[DesignerCategory("QuateTia.RalreTro")]
[ToolboxItem(true)]
[ToolboxBitmap(typeof(TimelineControl), "Resources.QuateTia.TimelineControl.TimelineControl.bmp")]
public class TimelineControl : UserControl
{
    private readonly TcRule rule;
    private readonly TcCursor cursor;
    private readonly TcResize resize;
    /// <summary>
    /// Updated by ScaleControl only when the size is being scaled, so it stays 1 by 1 until the
    /// first such call.
    /// </summary>
    private SizeF scaleFactor = new Size(1, 1);
    /// <summary>
    /// Null until SetMedia runs; every later SetMedia call disposes it and replaces it.
    /// </summary>
    private TcMedia media;
    private bool readOnly;
    private IContainer? components;

    /// <summary>
    /// InitializeComponent sets Size before rule, cursor and media are assigned, so a size-change
    /// callback raised during construction still finds them null.
    /// </summary>
    public TimelineControl()
    {
        this.InitializeComponent();

        this.rule = new TcRule(this, Color.LightGray);
        this.cursor = new TcCursor(this, Color.LightGreen);
        this.resize = new TcResize(this, Color.Red);
    }

    /// <summary>
    /// Adding or removing a handler goes straight to the cursor part's event; this control keeps no
    /// handler list of its own.
    /// </summary>
    public event CursorStartChangeDelegate CursorStartChange
    {
        add => this.cursor.CursorStartChange += value;
        remove => this.cursor.CursorStartChange -= value;
    }

    public event CursorChangingDelegate CursorChanging
    {
        add => this.cursor.CursorChanging += value;
        remove => this.cursor.CursorChanging -= value;
    }

    public event MethodInvoker CursorEndChange
    {
        add => this.cursor.CursorEndChange += value;
        remove => this.cursor.CursorEndChange -= value;
    }

    public event MediaResizeDelegate? MediaResize;
    public event MediaClipDelegate? ClipChanging;

    [Browsable(false)]
    public double Duration => this.media is null ? 0 : this.media.Duration;

    [Browsable(false)]
    public double TotalDuration => this.media is null ? 0 : this.media.OriginalDuration;

    [DefaultValue(false)]
    public bool ReadOnly
    {
        get => this.readOnly;
        set => this.readOnly = value;
    }

    /// <summary>
    /// Counts the rows below the rule's one-row gap, minus one more row. With a rule 20 high and a
    /// control 113 high, VideoTrackY is 21 and this gives 91.
    /// </summary>
    public int TrackHeight => this.Height - this.VideoTrackY - 1;

    [DefaultValue(typeof(Color), "LightGray")]
    public Color RuleColor
    {
        get => this.rule.Color;
        set => this.rule.Color = value;
    }

    [DefaultValue(typeof(Color), "Red")]
    public Color ResizeColor
    {
        get => this.resize.Color;
        set => this.resize.Color = value;
    }

    [DefaultValue(typeof(Color), "LightGreen")]
    public Color CursorColor
    {
        get => this.cursor.Color;
        set => this.cursor.Color = value;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public double CursorPosition
    {
        get => this.cursor.Position;
        set => this.cursor.Position = value;
    }

    [Browsable(false)]
    public TcClip? MediaClip => this.media is null ? null : new TcClip()
    {
        ClipStart = this.media.ClipStart,
        ClipEnd = this.media.ClipEnd,
    };

    [Browsable(false)]
    public TcResizeType ResizeType => this.resize.ResizeType;

    internal TcResize ResizeManager => this.resize;

    /// <summary>
    /// Hides the base property. It is also true when LicenseManager reports design time, which
    /// covers a control that has no design-time site, and any exception from either check yields
    /// false.
    /// </summary>
    internal new bool DesignMode
    {
        get
        {
            try
            {
                return base.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            }
            catch (Exception) { /* SWALLOW ALL */ }

            return false;
        }
    }

    internal SizeF ScaleFactor => this.scaleFactor;
    internal TcRule Rule => this.rule;
    internal TcMedia? Media => this.media;
    /// <summary>
    /// The media track starts one row below the rule.
    /// </summary>
    internal int VideoTrackY => this.rule.RuleHeight + 1;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal double CursorPositionInPixels
    {
        // Converts a position to pixels across the full width using the uncut duration, and
        // truncates the result. Position 5 with width 500 and TotalDuration 20 gives 125; the
        // setter reverses this, so 125 gives 5.
        get => (int)(this.cursor.Position * this.Width / this.TotalDuration);
        set => this.cursor.Position = (value * this.TotalDuration / this.Width);
    }

    /// <summary>
    /// Disposes any earlier media before creating the new track, then refreshes the rule. When a
    /// clip is given, the cursor moves to the clip start through the same Position setter as
    /// CursorPosition, and the control then repaints.
    /// </summary>
    public void SetMedia(double duration, TcClip? clip = null)
    {
        if (this.media != null)
            this.media.Dispose();

        this.media = new TcMedia(this, duration, clip, Color.AliceBlue);

        this.rule.Refresh();

        // Adjust cursor position
        if (clip != null)
        {
            this.cursor.Position = clip.ClipStart;
        }
        this.Invalidate();
    }

    public void SetCursorPositionNoEvent(double position) => this.cursor.SetCursorPositionNoEvent(position);

    /// <summary>
    /// With no subscriber, a resize is allowed and a clip edge keeps its proposed position. With
    /// several subscribers, the return value of the last handler invoked is what comes back, as for
    /// any multicast delegate.
    /// </summary>
    internal bool FireMediaResize(TcResizeType resizeType, double position)
    {
        if (this.MediaResize != null)
            return this.MediaResize(resizeType, position);
        return true;
    }

    internal double FireClipChanging(TcResizeType resizeType, double position)
    {
        if (this.ClipChanging != null)
            return this.ClipChanging(resizeType, position);

        return position;
    }

    /// <summary>
    /// Only size scaling updates scaleFactor, so a location-only scale keeps the earlier factor;
    /// exceptions from the base call are swallowed.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        try
        {
            if ((specified & BoundsSpecified.Size) != 0)
            {
                this.scaleFactor = factor;
            }

            base.ScaleControl(factor, specified);
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    /// <summary>
    /// The null checks below exist because this runs during construction, from InitializeComponent,
    /// before the parts are assigned.
    /// </summary>
    protected override void OnClientSizeChanged(EventArgs e)
    {
        // Layout refresh is skipped while hidden; a size change made while hidden is refreshed
        // when the control is shown again.
        if (!this.Visible)
        {
            base.OnClientSizeChanged(e);
            return;
        }

        // Refresh change in size
        if (this.rule != null)
            this.rule.Refresh();

        if (this.cursor != null)
            this.cursor.Refresh();

        if (this.media != null)
            this.media.Refresh(); // VideoTrackY can be changed

        base.OnClientSizeChanged(e);
    }

    /// <summary>
    /// The base runs first. When the control becomes visible, all parts refresh to catch up on size
    /// changes that were skipped while it was hidden.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);

        if (!this.Visible)
        {
            return;
        }

        if (this.rule != null)
            this.rule.Refresh();

        if (this.cursor != null)
            this.cursor.Refresh();

        if (this.media != null)
            this.media.Refresh();
    }

    /// <summary>
    /// Parts drawn later cover earlier ones where they overlap, so the cursor is always on top.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        this.rule.OnPaint(e);

        if (this.media != null)
            this.media.OnPaint(e);

        this.resize.OnPaint(e);
        this.cursor.OnPaint(e);
    }

    /// <summary>
    /// The base handler runs before the ReadOnly check, so MouseDown subscribers still see clicks
    /// on a read-only timeline. Exceptions from any part are swallowed.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        try
        {
            base.OnMouseDown(e);

            if (this.readOnly)
            {
                return;
            }

            if (this.media != null)
                this.media.OnMouseDown(e);
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        try
        {
            base.OnMouseMove(e);

            if (this.readOnly)
            {
                return;
            }

            // When the resize part reports that it consumed the move, the media track does not
            // receive it.
            if (this.resize.OnMouseMove(e))
                return;

            if (this.media != null)
                this.media.OnMouseMove(e);
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        try
        {
            base.OnMouseUp(e);

            if (this.readOnly)
            {
                return;
            }

            // Only the resize part receives the button release.
            this.resize.OnMouseUp(e);
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            this.components.Dispose();
            this.cursor.Dispose();
            this.rule.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// DoubleBuffered reduces flicker while the layered parts repaint, and MinimumSize keeps the
    /// control at least 200 by 40.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(75, 77, 89);
        this.BorderStyle = BorderStyle.FixedSingle;
        this.DoubleBuffered = true;
        this.MinimumSize = new Size(200, 40);
        this.Name = "TimelineControl";
        this.Size = new Size(492, 113);
        this.ResumeLayout(false);
    }
}
#pragma warning restore 1591
