/*
 * Draws a button-like control with rounded corners and hand-painted hover, press and focus looks,
 * whose hover highlight fades in and out on a timer. Mouse events, native hit-test messages and
 * RefreshState all lead to ChangeState, which stores the new state, restarts the fade timer and
 * repaints. FadeTimer_Tick then steps Alpha toward its bound and repaints on each tick. OnPaint
 * lets a BeforePaint subscriber take over; otherwise PaintContent clips to a rounded path from
 * CreatePath and layers fills, borders, focus dots and a darkening overlay. When SpecialButton is
 * set, WndProc answers WM_NCHITTEST with that value so the control acts as a non-client part of
 * its window.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Obrovio;

[ToolboxItem(false)]
[DesignerCategory("QuateTia.RalreTro")]
public class XButtonBase : Control
{
    #region Fields

    /// <summary>
    /// Upper bound for alpha during the hover fade-in; with the 40-point step in FadeTimer_Tick it
    /// is reached in four ticks (0, 40, 80, 120, 160).
    /// </summary>
    protected const int MaxAlpha = 160;

    /// <summary>
    /// Drives the hover fade: ChangeState sets its interval and starts it, and FadeTimer_Tick stops
    /// it once alpha hits 0 or MaxAlpha.
    /// </summary>
    private System.Windows.Forms.Timer fadeTimer;
    /// <summary>
    /// Created lazily by WndProc on the first WM_NCHITTEST; it disposes itself and clears this
    /// field once RefreshState yields Normal.
    /// </summary>
    private System.Windows.Forms.Timer hitTestTimer;
    private Pen borderPen;
    private float borderWidth;

    /// <summary>
    /// Created with only a color, so its width is the GDI+ default of 1, which RealBorderWidth adds
    /// to the scaled border width.
    /// </summary>
    private Pen borderShadowPen;
    private bool showBorderShadow;

    /// <summary>
    /// These three paths are cached and owned by the control; UpdateBordersPaths disposes each old
    /// path before replacing it.
    /// </summary>
    private GraphicsPath borderPath;
    private GraphicsPath focusPath;
    private GraphicsPath borderShadowPath;

    private XButtonState state;
    private XBorderVisibility showBorders;
    private bool showFocus;
    /// <summary>
    /// Current fade level, from 0 to MaxAlpha, used as the alpha of the silver band painted over
    /// the top half.
    /// </summary>
    private int alpha;

    private int borderRadius;

    private bool disableHotStatus;

    #endregion

    #region Constructors

    public XButtonBase()
    {
        this.showBorderShadow = true;
        this.borderShadowPen = new Pen(Color.FromArgb(20, Color.White));
        this.ShowFocus = true;

        this.fadeTimer = new System.Windows.Forms.Timer();
        this.fadeTimer.Tick += FadeTimer_Tick;
        // BorderColor must be assigned before BorderWidth, because the BorderWidth setter reads
        // BorderColor, whose getter dereferences borderPen.
        this.BorderColor = Color.FromArgb(150, Color.Gray);
        // The radius scales with the form's horizontal scale factor, so at 1.5x the 6 becomes 9.
        // This setter rebuilds the paths while borderWidth is still 0.
        this.BorderRadius = (int)(6 * XForm.ScaleFactor.Width);
        this.BorderWidth = 0.9f;

        this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.StandardClick, true);

        this.BackColor = Color.Transparent;
        // Changing the size raises OnClientSizeChanged, which rebuilds the cached paths with the
        // final BorderWidth and size.
        this.Size = new Size(75, 23);
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised at the start of OnPaint; a handler that sets Handled to true replaces all default
    /// painting, including the base Paint event.
    /// </summary>
    public event EventHandler<XButtonPaintHandledEventArgs> BeforePaint;

    #endregion

    #region Properties

    /// <summary>
    /// Hidden from the designer and not serialized; the value is only passed through to the base.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override string Text
    {
        get
        {
            return base.Text;
        }
        set
        {
            base.Text = value;
        }
    }

    /// <summary>
    /// Each appearance setter below calls Invalidate only once the control is created and not
    /// disposed, so assignments made in the constructor do not repaint.
    /// </summary>
    [Category("Appearance")]
    [Description("Specifies when the border of the control must be painted.")]
    [DefaultValue(XBorderVisibility.HotOrPressed)]
    public XBorderVisibility ShowBorders
    {
        get
        {
            return this.showBorders;
        }
        set
        {
            this.showBorders = value;

            if (!this.IsDisposed && this.Created)
            {
                this.Invalidate();
            }
        }
    }

    [Category("Appearance")]
    [Description("Indicates if a focus rectangle must be shown when the control is focused.")]
    [DefaultValue(true)]
    public bool ShowFocus
    {
        get
        {
            return this.showFocus;
        }
        set
        {
            this.showFocus = value;

            if (!this.IsDisposed && this.Created)
            {
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// The setter replaces borderPen but does not rebuild borderPath; the path's inset picks up the
    /// new width on the next BorderRadius or client-size change.
    /// </summary>
    [Category("Appearance")]
    [Description("Border width.")]
    [DefaultValue(0.9f)]
    public float BorderWidth
    {
        get
        {
            return this.borderWidth;
        }
        set
        {
            // A negative width is replaced by the 0.9 default; zero is kept.
            if (value < 0f)
            {
                value = 0.9f;
            }

            // The old pen is disposed and a new one is made from its color, since a Pen's width is
            // fixed per instance here.
            borderWidth = value;
            var lastBorderColor = this.BorderColor;
            if (this.borderPen != null)
            {
                this.borderPen.Dispose();
            }
            this.borderPen = new Pen(lastBorderColor, this.borderWidth);

            if (!this.IsDisposed && this.Created)
            {
                this.Invalidate();
            }
            if (!this.IsDisposed && this.Created)
            {
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// The setter does not invalidate, so a change shows on the next repaint.
    /// </summary>
    [Category("Appearance")]
    [Description("Indicates whether control's shadow borders can be painted.")]
    [DefaultValue(true)]
    public bool ShowBordersShadow
    {
        get
        {
            return this.showBorderShadow;
        }
        set
        {
            this.showBorderShadow = value;
        }
    }

    [Category("Appearance")]
    [DefaultValue(typeof(Color), "-1769963392")]
    public Color BorderColor
    {
        get
        {
            return this.borderPen.Color;
        }
        set
        {
            if (this.borderPen != null)
            {
                this.borderPen.Dispose();
            }
            this.borderPen = new Pen(value, this.borderWidth);

            if (!this.IsDisposed && this.Created)
            {
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// The value is used as the width and height of each corner arc's bounding box in CreatePath,
    /// so the visible corner radius is half of it.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(6)]
    public int BorderRadius
    {
        get
        {
            return this.borderRadius;
        }
        set
        {
            this.borderRadius = value;
            this.UpdateBordersPaths();

            if (!this.IsDisposed && this.Created)
            {
                this.Invalidate();
            }
        }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    public bool DisableHotStatus
    {
        get
        {
            return this.disableHotStatus;
        }
        set
        {
            this.disableHotStatus = value;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public GraphicsPath BorderShadowPath
    {
        get
        {
            return this.borderShadowPath;
        }
        set
        {
            this.borderShadowPath = value;
        }
    }

    /// <summary>
    /// Assigning State goes through ChangeState, so subclasses get the same fade and repaint as
    /// mouse-driven changes.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public XButtonState State
    {
        get
        {
            return this.state;
        }
        protected set
        {
            this.ChangeState(value);
        }
    }

    /// <summary>
    /// While this is HTNOWHERE, WndProc passes every message straight to the base.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal NativeMethods.HitTestValues SpecialButton { get; set; }

    protected int Alpha
    {
        get
        {
            return this.alpha;
        }
    }

    /// <summary>
    /// Border thickness in pixels including the shadow, or 0 when borders are never shown.
    /// </summary>
    protected float RealBorderWidth
    {
        get
        {
            if (this.showBorders == XBorderVisibility.Never || this.borderPen == null)
            {
                return 0f;
            }

            var width = this.borderPen.Width;
            // The scaled width is truncated to an int: 0.9 at scale 1.0 becomes 0, while at scale
            // 1.25 it becomes 1; adding the default shadow width of 1 gives 1 and 2.
            width = (int)(width * XForm.ScaleFactor.Width);

            if (this.showBorderShadow && this.borderShadowPen != null)
            {
                return (width + this.borderShadowPen.Width);
            }

            return (float)(width);
        }
    }

    protected GraphicsPath BorderPath
    {
        get
        {
            return this.borderPath;
        }
        set
        {
            this.borderPath = value;
        }
    }

    protected GraphicsPath FocusPath
    {
        get
        {
            return this.focusPath;
        }
        set
        {
            this.focusPath = value;
        }
    }

    protected Pen BorderPen
    {
        get
        {
            return this.borderPen;
        }
    }

    protected Pen BorderShadowPen
    {
        get
        {
            return this.borderShadowPen;
        }
    }

    /// <summary>
    /// Hides the base DesignMode with a wider test that also checks LicenseManager and the Visual
    /// Studio flag; any exception while checking is read as not in design mode.
    /// </summary>
    protected bool DesignMode
    {
        get
        {
            try
            {
                return base.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime || XTabControl.IsRunningOnVisualStudio;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Raises Click through OnClick with a left-button MouseEventArgs at (0, 0), without changing
    /// the visual state.
    /// </summary>
    public void PerformClick()
    {
        this.OnClick(new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
    }

    /// <summary>
    /// Derives the state from the live cursor, not from event data: outside the client rectangle
    /// gives Normal, inside with the left button down gives Pressed, otherwise Hot.
    /// </summary>
    public void RefreshState()
    {
        if (!this.Created || this.IsDisposed || this.DesignMode)
        {
            return;
        }

        var localclientMousePosition = this.PointToClient(Cursor.Position);
        var clientRect = this.ClientRectangle;

        if (!clientRect.Contains(localclientMousePosition))
        {
            ChangeState(XButtonState.Normal);
            return;
        }

        // Equality means the left button must be the only button down; with the right button held
        // too this falls through to Hot.
        if (Control.MouseButtons == MouseButtons.Left)
        {
            ChangeState(XButtonState.Pressed);
            return;
        }

        ChangeState(XButtonState.Hot);
    }

    /// <summary>
    /// All mouse overrides swallow exceptions, so a failure in state handling or in a base handler
    /// never propagates from the event.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        try
        {
            if (e.Button == MouseButtons.Left)
            {
                ChangeState(XButtonState.Pressed);
            }

            base.OnMouseDown(e);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Mouse up re-reads the cursor instead of assuming Hot, so releasing outside the bounds
    /// returns the button to Normal.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        try
        {
            this.RefreshState();
            base.OnMouseUp(e);
        }
        catch
        {
        }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        try
        {
            ChangeState(XButtonState.Hot);
            base.OnMouseEnter(e);
        }
        catch
        {
        }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        try
        {
            this.ChangeState(XButtonState.Normal);
            base.OnMouseLeave(e);
        }
        catch
        {
        }
    }

    protected override void OnClientSizeChanged(EventArgs e)
    {
        try
        {
            base.OnClientSizeChanged(e);
            this.UpdateBordersPaths();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Builds three rounded paths from the client size: the shadow inset 1 pixel on every side, the
    /// border inset by the truncated border width, and the focus path inset 1 pixel with one pixel
    /// less width and height. For 75x23 with width 0.9 they are (1,1,73,21), (0,0,73,21) and
    /// (1,1,72,20).
    /// </summary>
    protected virtual void UpdateBordersPaths()
    {
        //borders shadows
        if (this.borderShadowPath != null)
        {
            this.borderShadowPath.Dispose();
        }

        var borderShadowRectangle =
            new Rectangle(
            1, 1,
            this.ClientSize.Width - 2,
            this.ClientSize.Height - 2);

        this.borderShadowPath = this.CreatePath(borderShadowRectangle);

        //border
        if (this.borderPath != null)
        {
            this.borderPath.Dispose();
        }

        // The offset truncates BorderWidth while the size reduction rounds twice it, so 0.9 gives
        // offset 0 but a shrink of 2.
        var borderRectangle =
                new Rectangle(
                (int)this.BorderWidth, (int)this.BorderWidth,
                this.ClientSize.Width - (int)Math.Round(2 * this.BorderWidth),
                this.ClientSize.Height - (int)Math.Round(2 * this.BorderWidth));

        this.borderPath = CreatePath(borderRectangle);

        //focus
        if (this.focusPath != null)
        {
            this.focusPath.Dispose();
        }

        var focusRectangle = new Rectangle(1, 1, this.ClientSize.Width - 3, this.ClientSize.Height - 3);

        this.focusPath = this.CreatePath(focusRectangle);
    }

    /// <summary>
    /// Returns a new path that the caller owns and must dispose; a radius below 1 yields a plain
    /// rectangle.
    /// </summary>
    protected virtual GraphicsPath CreatePath(RectangleF rectangle)
    {
        var path = new GraphicsPath();

        if (this.borderRadius < 1)
        {
            path.AddRectangle(rectangle);
            return path;
        }

        path.StartFigure();
        // Corners are added clockwise from top-left; for (0,0,75,23) and radius 6 the arc boxes
        // are (0,0,6,6), (69,0,6,6), (68,16,7,7) and (0,17,6,6), and CloseFigure joins them with
        // straight edges.
        path.AddArc(rectangle.Left, rectangle.Top, this.borderRadius, this.borderRadius, 180, 90);
        path.AddArc(rectangle.Right - this.borderRadius,
                 rectangle.Top,
                 this.borderRadius,
                 this.borderRadius, 270, 90);
        // The bottom-right arc box is one pixel larger and shifted up-left by one, unlike the
        // other three corners.
        path.AddArc(rectangle.Right - this.borderRadius - 1,
                 rectangle.Bottom - this.borderRadius - 1,
                 this.borderRadius + 1,
                 this.borderRadius + 1, 0, 90);
        path.AddArc(rectangle.Left, rectangle.Bottom - this.borderRadius, this.borderRadius, this.borderRadius, 90, 90);

        path.CloseFigure();

        return path;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        try
        {
            if (this.BeforePaint != null)
            {
                var eventArgs = new XButtonPaintHandledEventArgs(e);
                // Handlers are invoked synchronously, so Handled is read only after every
                // subscriber has run.
                this.BeforePaint(this, eventArgs);

                if (eventArgs.Handled)
                {
                    return;
                }
            }

            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            this.PaintContent(g);

            // Reached only when no handler claimed the paint, so Paint subscribers run after the
            // custom content.
            base.OnPaint(e);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Paints back to front inside a clip of the rounded client path: in Hot or Pressed, a silver
    /// top band at the fade alpha, a light blue lower half, a radial white glow fading to
    /// BackColor, then borders; in Normal, the focus dots and borders only when ShowBorders is
    /// Always. Pressed adds a dark overlay on top.
    /// </summary>
    protected virtual void PaintContent(Graphics g)
    {
        int w = this.ClientSize.Width - 1;
        int h = this.ClientSize.Height - 1;

        using (GraphicsPath p = CreatePath(this.ClientRectangle))
        {
            g.SetClip(p);

            if (this.state != XButtonState.Normal)
            {
                if (this.alpha > 0)
                {
                    // While fading out the state is already Normal, so this band is not drawn and
                    // alpha only shows on the way up to MaxAlpha.
                    g.FillRectangle(new SolidBrush(Color.FromArgb(this.alpha, Color.Silver)), new Rectangle(0, 0, w, h / 2));
                }

                // The rectangle starts at h/2 with full height h; the clip trims the part below
                // the control.
                g.FillRectangle(new SolidBrush(Color.FromArgb(70, Color.LightBlue)), new Rectangle(0, h / 2, w, h));

                using (System.Drawing.Drawing2D.GraphicsPath ellipse = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    // The gradient's surround color is BackColor, so the glow's edge blends into
                    // the background.
                    ellipse.AddEllipse(0, 0, w, h);

                    using (var brush = new System.Drawing.Drawing2D.PathGradientBrush(ellipse))
                    {
                        brush.CenterColor = Color.FromArgb(100, Color.White);
                        brush.SurroundColors = new[] { this.BackColor };

                        g.FillEllipse(brush, 0, 0, w, h);
                    }
                }

                if (this.showBorders == XBorderVisibility.HotOrPressed)
                {
                    this.PaintBorders(g, false);
                }
            }
            else
            {
                // Focus dots are drawn only in Normal; once hovered or pressed, the fill covers
                // that state and no focus outline is drawn.
                this.PaintFocus(g, false);

                if (showBorders == XBorderVisibility.Always)
                {
                    this.PaintBorders(g, false);
                }
            }

            if (this.state == XButtonState.Pressed)
            {
                this.DarkenControl(g);
            }
        }
    }

    /// <summary>
    /// Without force, it repeats the ShowBorders check: Never draws nothing, Always draws in every
    /// state, and HotOrPressed or any other value draws only outside Normal. Force draws
    /// regardless.
    /// </summary>
    protected virtual void PaintBorders(Graphics g, bool force)
    {
        if (!force)
        {
            switch (this.showBorders)
            {
                case XBorderVisibility.Always:
                    break;

                case XBorderVisibility.Never:
                    return;

                case XBorderVisibility.HotOrPressed:
                    if (this.state == XButtonState.Normal)
                    {
                        return;
                    }

                    break;

                default:
                    if (this.state == XButtonState.Normal)
                    {
                        return;
                    }
                    break;
            }
        }

        // The smoothing mode is changed on the shared Graphics and stays set for anything the
        // caller paints afterwards.
        g.SmoothingMode = SmoothingMode.HighQuality;
        this.PaintBordersShadow(g);
        g.DrawPath(this.borderPen, this.borderPath);
    }

    /// <summary>
    /// Draws a dotted gray outline along focusPath when forced, or when ShowFocus is on and the
    /// control has focus.
    /// </summary>
    protected virtual void PaintFocus(Graphics g, bool force)
    {
        if (force || (this.showFocus && this.Focused))
        {
            using (var p = new Pen(Color.Gray))
            {
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                g.DrawPath(p, this.focusPath);
            }
        }
    }

    protected virtual void PaintBordersShadow(Graphics g)
    {
        if (!this.showBorderShadow)
        {
            return;
        }

        g.DrawPath(this.borderShadowPen, this.borderShadowPath);
    }

    /// <summary>
    /// Shrinks the client rectangle by 2 pixels per side, so a 75x23 control gets a 71x19 rounded
    /// overlay of black at alpha 50.
    /// </summary>
    protected void DarkenControl(Graphics g)
    {
        var r = this.ClientRectangle;
        r.Inflate(-2, -2);

        using (var p = this.CreatePath(r))
        {
            using (var b = new SolidBrush(Color.FromArgb(50, Color.Black)))
            {
                g.FillPath(b, p);
            }
        }
    }

    /// <summary>
    /// The base is disposed first; afterwards the cached paths, pens and both timers are released,
    /// and the fade timer's handler is detached before disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        if (disposing)
        {
            if (this.borderShadowPath != null)
            {
                this.borderShadowPath.Dispose();
                this.borderShadowPath = null;
            }

            if (this.borderPath != null)
            {
                this.borderPath.Dispose();
                this.borderPath = null;
            }

            if (this.borderShadowPen != null)
            {
                this.borderShadowPen.Dispose();
                this.borderShadowPen = null;
            }

            if (this.borderPen != null)
            {
                this.borderPen.Dispose();
                this.borderPen = null;
            }

            if (this.fadeTimer != null)
            {
                this.fadeTimer.Tick -= this.FadeTimer_Tick;
                this.fadeTimer.Dispose();
                this.fadeTimer = null;
            }

            if (this.hitTestTimer != null)
            {
                this.hitTestTimer.Dispose();
                this.hitTestTimer = null;
            }
        }
    }

    protected override void OnMouseCaptureChanged(EventArgs e)
    {
        try
        {
            this.RefreshState();
            base.OnMouseCaptureChanged(e);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Non-client handling only applies when SpecialButton is set; returning early on the cases
    /// below keeps those messages from reaching the base procedure.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        if (this.SpecialButton != NativeMethods.HitTestValues.HTNOWHERE)
        {
            //We will receive the NC messages first and once the mouse hovers over the
            //button we will receive a WM_NCHITTEST message. 
            //When we receive this message it means that we are hitting the border/padding of the button.
            //We simply need to return this special button/component - namely HTMINBUTTON, 
            //and the windows message pump does the rest. 
            //If we simply hit the button then if that button needs to do anything extra then 
            //that needs to be taken care of before we return the button to the Windows message pump

            switch (m.Msg)
            {
                case NativeMethods.WM.NCHITTEST:
                    // A hit test starts a 200 ms poll, unless one is already running, that keeps
                    // refreshing the state and only disposes itself once the state reads Normal,
                    // so hover and press visuals follow the cursor even though no client mouse
                    // messages arrive.
                    if (this.hitTestTimer == null)
                    {
                        // Timer resolves to System.Windows.Forms.Timer, so its Tick runs on the UI
                        // thread and may call RefreshState directly.
                        Timer t = new Timer() { Interval = 200 };
                        t.Tick += (sender, args) =>
                        {
                            this.RefreshState();
                            if (this.State == XButtonState.Normal)
                            {
                                t.Dispose();
                                this.hitTestTimer = null;
                            }
                        };
                        this.hitTestTimer = t;
                        t.Start();
                    }

                    // The form's cursor is reset to the default arrow while the pointer is over
                    // the special area.
                    this.FindForm().Cursor = Cursors.Default;
                    // The hit-test answer is the SpecialButton value itself, so Windows treats
                    // this area as that non-client element.
                    m.Result = new IntPtr((int)SpecialButton);
                    return;

                // Both messages only refresh the state from the cursor and are not handed to the
                // base.
                case NativeMethods.WM.GETTEXT:
                case NativeMethods.WM.SETCURSOR:
                    this.RefreshState();
                    return;

                // The non-client button-down is consumed so the default handling for that hit-test
                // area does not run.
                case NativeMethods.WM.NCLBUTTONDOWN:
                    return;

                //We are here to simulate Click
                //We can call the button's click event from here.
                case NativeMethods.WM.NCLBUTTONUP:
                    // OnClick is raised with null event data, unlike PerformClick, which passes a
                    // MouseEventArgs.
                    this.OnClick(null);
                    return;
            }
        }
        base.WndProc(ref m);
    }

    /// <summary>
    /// Each tick moves alpha 40 points toward its target for the stored state: down to 0 in Normal,
    /// up to MaxAlpha in Hot. The timer stops when the bound is reached, and every tick repaints.
    /// </summary>
    private void FadeTimer_Tick(object sender, EventArgs e)
    {
        try
        {
            var stepSize = 40;

            switch (this.state)
            {
                // Pressed has no case, so a tick in that state leaves alpha as it is and only
                // repaints.
                case XButtonState.Normal:
                    this.alpha -= stepSize;

                    if (this.alpha <= 0)
                    {
                        this.alpha = 0;
                        this.fadeTimer.Stop();
                    }
                    break;

                case XButtonState.Hot:
                    this.alpha += stepSize;

                    if (this.alpha >= MaxAlpha)
                    {
                        this.alpha = MaxAlpha;
                        this.fadeTimer.Stop();
                    }
                    break;
            }

            // Refresh paints synchronously, so each fade step is visible even while other messages
            // are pending.
            this.Refresh();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Ignores repeated states and disposed controls; otherwise it stops any running fade, stores
    /// the state, restarts the timer for the new direction and repaints at once.
    /// </summary>
    private void ChangeState(XButtonState newState)
    {
        try
        {
            if (this.state == newState || this.IsDisposed)
            {
                return;
            }

            this.fadeTimer.Stop();

            // With DisableHotStatus set, a request for Hot is stored as Normal, so hover never
            // shows the highlighted look.
            if (newState == XButtonState.Hot && disableHotStatus)
            {
                this.state = XButtonState.Normal;
            }
            else
            {
                this.state = newState;
            }

            // The switch reads the requested state, not the stored one, so a suppressed Hot still
            // uses the 40 ms interval while its ticks fade toward 0 because the stored state is
            // Normal. Fade-out ticks every 20 ms and fade-in every 40 ms, so each takes four
            // steps.
            switch (newState)
            {
                case XButtonState.Normal:
                    this.fadeTimer.Interval = 20;
                    this.fadeTimer.Start();
                    break;

                case XButtonState.Hot:
                    this.fadeTimer.Interval = 40;
                    this.fadeTimer.Start();
                    break;

                case XButtonState.Pressed:
                    this.fadeTimer.Interval = 40;
                    this.fadeTimer.Start();
                    break;
            }

            this.Refresh();
        }
        catch
        {
        }
    }

    #endregion
}

/// <summary>
/// Carries the Graphics and clip rectangle of the original paint event, plus a Handled flag that
/// OnPaint reads after raising BeforePaint.
/// </summary>
public class XButtonPaintHandledEventArgs : PaintEventArgs
{
    #region Constructors

    public XButtonPaintHandledEventArgs(PaintEventArgs e) : base(e.Graphics, e.ClipRectangle)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Starts false; setting it true makes OnPaint return without painting its own content or
    /// raising Paint.
    /// </summary>
    public bool Handled
    {
        get
        {
            return this.handled;
        }
        set
        {
            this.handled = value;
        }
    }

    #endregion

    #region Fields

    private bool handled;

    #endregion
}
