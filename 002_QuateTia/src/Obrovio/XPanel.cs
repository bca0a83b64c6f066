/*
 * Draws a rounded-corner panel with an optional bottom title bar that shows Text, plus a hover
 * highlight that fades in and out. The outline is a GraphicsPath rebuilt from the client size and
 * CurveWidth, and the title bar brushes are recreated when their colors or the size change.
 * Entering the panel switches the state to Hot. A fade timer then steps an alpha value that drives
 * two white overlay brushes in opposite directions, one over the whole panel and one over the
 * title bar. While Hot, a second timer polls the cursor every 500 ms so the state returns to
 * Normal once the pointer is outside the client area. Dispose releases the brushes, the path and
 * both timers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Obrovio;

[Designer(typeof(XPanelDesigner))]
public class XPanel : Panel
{
    /// <summary>
    /// Upper bound for the hover alpha; with steps of 20 the fade takes four ticks each way.
    /// </summary>
    private const int MaxAlpha = 80;

    public XPanel() : base()
    {
        SetStyle(ControlStyles.UserPaint |
                            ControlStyles.AllPaintingInWmPaint |
                            ControlStyles.ResizeRedraw |
                            ControlStyles.OptimizedDoubleBuffer, true);
        // Matches the 10 by 4 floor below which resize handling and painting do nothing.
        MinimumSize = new Size(10, 4);
        Size = new Size(100, 60);
        WrapContents = false;
        BackColor = Color.Transparent;
        TitleBarForeColor = Color.White;
        TitleBarBackColor = Color.Gray;
        ShowTitleBar = true;
        // Starts at full strength because alpha starts at 0; the title bar overlay uses MaxAlpha -
        // alpha while the panel overlay uses alpha.
        titleBarBkgndBrush2 = new(Color.FromArgb(MaxAlpha, Color.White));
        fadeTimer = new Timer();
        fadeTimer.Tick += FadeTimer_Tick;
        checkMouseTimer = new Timer();
        checkMouseTimer.Interval = 500;
        checkMouseTimer.Tick += CheckMouseTimer_Tick;
    }

    /// <summary>
    /// Height of the bottom title bar in pixels; it is scaled with the form at run time and
    /// reserved as bottom Padding while the bar is shown.
    /// </summary>
    private int textAreaHeight = 17;
    private GraphicsPath path;
    private SolidBrush bkgndBrush;
    private bool showTitleBar;
    private Rectangle titleBarRect;
    private Color titleBarBackColor;
    private LinearGradientBrush titleBarBackBrush;
    private Color titleBarForeColor;
    private SolidBrush titleBarForeBrush;
    private SolidBrush titleBarBkgndBrush2;
    private int curveWidth = 5;
    private Timer fadeTimer;
    private Timer checkMouseTimer;
    private XButtonState state;
    /// <summary>
    /// Current hover alpha, kept between 0 and MaxAlpha by the fade timer.
    /// </summary>
    private int alpha;

    [Category("Layout")]
    [Description("Indicates wether contents are wrapped or clipped at the control boundary.")]
    [Localizable(true)]
    [DefaultValue(false)]
    public bool WrapContents { get; set; }

    [Browsable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [Bindable(true)]
    public override string Text
    {
        get => base.Text;
        set
        {
            base.Text = value;
            if (!IsDisposed && Created) Invalidate();
        }
    }

    [Browsable(false)]
    [DefaultValue(typeof(Color), "Transparent")]
    public override Color BackColor => base.BackColor;

    [Category("Appearance")]
    [Description("Gets or sets a value indicating wether the bottom title bar must be displayed or not.")]
    [DefaultValue(true)]
    public bool ShowTitleBar
    {
        get => showTitleBar;
        set
        {
            if (showTitleBar == value) return;
            showTitleBar = value;
            if (showTitleBar)
            {
                // Reserves room at the bottom for the bar only when no padding has been set, and
                // removes it only while it still equals that reserved value, so padding set by the
                // user is kept.
                if (Padding == Padding.Empty)
                    Padding = new Padding(0, 0, 0, textAreaHeight);
            }
            else if (Padding.Equals(new Padding(0, 0, 0, textAreaHeight)))
            {
                Padding = new Padding(0, 0, 0, textAreaHeight);
                Padding = Padding.Empty;
            }
            if (!IsDisposed && Created) Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(typeof(Color), "Gray")]
    [Description("Background color of the bottom's title bar.")]
    public Color TitleBarBackColor
    {
        get => titleBarBackColor;
        set
        {
            titleBarBackColor = value;
            titleBarBackBrush?.Dispose();
            // Vertical gradient from the chosen color down to a lighter shade over titleBarRect;
            // the brush is built again in OnClientSizeChanged once the rectangle is known.
            titleBarBackBrush = new
                                LinearGradientBrush(titleBarRect, titleBarBackColor, ControlPaint.Light(titleBarBackColor, 0.7f), LinearGradientMode.Vertical);
            if (!IsDisposed && Created) Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(typeof(Color), "White")]
    [Description("Fore color of the bottom's title bar.")]
    public Color TitleBarForeColor
    {
        get => titleBarForeColor;
        set
        {
            titleBarForeColor = value;
            titleBarForeBrush?.Dispose();
            titleBarForeBrush = new SolidBrush(titleBarForeColor);
            if (!IsDisposed && Created) Invalidate();
        }
    }

    [Category("Appearance")]
    [Description("Gets or sets the angle used to draw control's round borders.")]
    [DefaultValue(5)]
    public int CurveWidth
    {
        get => curveWidth;
        set
        {
            curveWidth = value;
            // The outline depends on the arc size, so it is rebuilt at once.
            CreatePath();
            if (!IsDisposed && Created) Invalidate();
        }
    }

    public void RefreshState()
    {
        if (!Created || IsDisposed) return;
        // Chooses the state from where the cursor is now, not from the event that triggered the
        // call; mouse leave and the polling timer both use it.
        var mousePos = PointToClient(Cursor.Position);
        if (!ClientRectangle.Contains(mousePos))
        {
            ChangeState(XButtonState.Normal);
            return;
        }
        ChangeState(XButtonState.Hot);
    }

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        try
        {
            // Only run-time height scaling changes the bar height, truncated to int: a factor of
            // 1.5 turns 17 into 25. Exceptions from scaling are swallowed.
            if (!DesignMode)
                if (specified.HasFlag(BoundsSpecified.Height))
                    textAreaHeight = (int)(textAreaHeight * factor.Height);
            base.ScaleControl(factor, specified);
        }
        catch (Exception)
        {
        }
    }

    protected override void OnClientSizeChanged(EventArgs e)
    {
        // Sizes below the minimum are ignored, which leaves the previous rectangle, brush and path
        // in place.
        if (ClientRectangle.Width < 10 || ClientRectangle.Height < 4) return;
        base.OnClientSizeChanged(e);
        // The bar occupies the last textAreaHeight rows; for a 100 by 60 client it is (0, 43, 99,
        // 17).
        titleBarRect = new Rectangle(0, ClientSize.Height - textAreaHeight, ClientSize.Width - 1, textAreaHeight);
        titleBarBackBrush?.Dispose();
        titleBarBackBrush = new LinearGradientBrush(titleBarRect, titleBarBackColor, ControlPaint.Light(titleBarBackColor, 0.7f), LinearGradientMode.Vertical);
        CreatePath();
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        lock (this)
        {
            if (ClientSize.Width < 10 || ClientSize.Height < 4) return;
            var graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if (bkgndBrush != null)
                graphics.FillPath(bkgndBrush, path);
            graphics.DrawPath(Pens.Gray, path);
            if (showTitleBar)
            {
                // Clipping to the rounded path keeps the rectangular bar from covering the rounded
                // bottom corners.
                graphics.SetClip(path);
                graphics.FillRectangle(titleBarBackBrush, titleBarRect);
                if (titleBarBkgndBrush2 != null)
                    graphics.FillRectangle(titleBarBkgndBrush2, titleBarRect);
                if (!string.IsNullOrEmpty(Text) && titleBarForeBrush != null)
                {
                    graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    var size = graphics.MeasureString(Text, Font);
                    // Centers the measured text, shifts it right by curveWidth and narrows the box
                    // by twice curveWidth; for a 99-wide bar, 40-wide text and curveWidth 5, the
                    // box starts at 34.5 and is 89 wide.
                    var rectangleF = new RectangleF((titleBarRect.Width - size.Width) / 2 + curveWidth, titleBarRect.Y + 1, titleBarRect.Width - (curveWidth * 2), titleBarRect.Height - 1);
                    graphics.DrawString(Text, Font, titleBarForeBrush, rectangleF);
                }
            }
            base.OnPaint(e);
        }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        ChangeState(XButtonState.Hot);
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        RefreshState();
        base.OnMouseLeave(e);
    }

    protected override void Dispose(bool disposing)
    {
        // Base disposal runs first; the GDI+ objects and timers are released, and the handlers
        // unhooked, only on explicit disposal.
        base.Dispose(disposing);
        if (disposing)
        {
            if (titleBarBackBrush != null)
            {
                titleBarBackBrush.Dispose();
                titleBarBackBrush = null;
            }
            if (titleBarForeBrush != null)
            {
                titleBarForeBrush.Dispose();
                titleBarForeBrush = null;
            }
            if (titleBarBkgndBrush2 != null)
            {
                titleBarBkgndBrush2.Dispose();
                titleBarBkgndBrush2 = null;
            }
            if (bkgndBrush != null)
            {
                bkgndBrush.Dispose();
                bkgndBrush = null;
            }
            if (path != null)
            {
                path.Dispose();
                path = null;
            }
            if (fadeTimer != null)
            {
                fadeTimer.Tick -= FadeTimer_Tick;
                fadeTimer.Dispose();
                fadeTimer = null;
            }
            if (checkMouseTimer != null)
            {
                checkMouseTimer.Tick -= CheckMouseTimer_Tick;
                checkMouseTimer.Dispose();
                checkMouseTimer = null;
            }
        }
    }

    private void CreatePath()
    {
        path?.Dispose();
        var right = ClientSize.Width - 1;
        var bottom = ClientSize.Height - 1;
        path = new GraphicsPath();
        // Each corner is a quarter arc in a curveWidth square, added clockwise from the top-right;
        // CloseFigure joins the arcs with the straight edges.
        path.AddArc(right - curveWidth, 0, curveWidth, curveWidth, 270, 90);
        path.AddArc(right - curveWidth, bottom - curveWidth, curveWidth, curveWidth, 0, 90);
        path.AddArc(0, bottom - curveWidth, curveWidth, curveWidth, 90, 90);
        path.AddArc(0, 0, curveWidth, curveWidth, 180, 90);
        path.CloseFigure();
    }

    private void FadeTimer_Tick(object sender, EventArgs e)
    {
        switch (state)
        {
        case XButtonState.Normal:
            // Normal fades out by 20 every 50 ms (80, 60, 40, 20, 0), and Hot fades in by 20 every
            // 20 ms up to MaxAlpha; the timer stops itself at the bound.
            alpha -= 20;
            if (alpha <= 0)
            {
                alpha = 0;
                fadeTimer.Stop();
            }
            break;
        case XButtonState.Hot:
            alpha += 20;
            if (alpha >= MaxAlpha)
            {
                alpha = MaxAlpha;
                fadeTimer.Stop();
            }
            break;
        }
        // At alpha 0 there is no panel brush and OnPaint skips the fill; at MaxAlpha the title bar
        // overlay is dropped instead. At alpha 20 the panel overlay is 20 and the bar overlay is
        // 60.
        bkgndBrush?.Dispose();
        bkgndBrush = null;
        if (alpha > 0)
        {
            bkgndBrush = new SolidBrush(Color.FromArgb(alpha, Color.White));
        }
        titleBarBkgndBrush2?.Dispose();
        titleBarBkgndBrush2 = null;
        if (MaxAlpha - alpha > 0)
        {
            titleBarBkgndBrush2 = new SolidBrush(Color.FromArgb(MaxAlpha - alpha,
                                                Color.White));
        }
        // Refresh repaints synchronously, so each fade step is drawn before the next tick.
        Refresh();
    }

    private void CheckMouseTimer_Tick(object sender, EventArgs e) => RefreshState();

    private void ChangeState(XButtonState newState)
    {
        // Repeated calls with the same state are ignored, so the polling timer does not restart
        // the fade.
        if (state == newState) return;
        fadeTimer.Stop();
        checkMouseTimer.Stop();
        state = newState;
        switch (newState)
        {
        case XButtonState.Normal:
            fadeTimer.Interval = 50;
            fadeTimer.Start();
            break;
        case XButtonState.Hot:
            fadeTimer.Interval = 20;
            fadeTimer.Start();
            // Polling runs only while Hot; switching to Normal stops it above and does not restart
            // it. Pressed is not supported here and throws.
            checkMouseTimer.Start();
            break;
        case XButtonState.Pressed:
            throw new NotSupportedException();
        }
    }
}
