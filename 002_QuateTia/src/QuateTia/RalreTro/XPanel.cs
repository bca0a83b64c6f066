using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Timer = System.Windows.Forms.Timer;

namespace QuateTia.RalreTro;

/// <summary>
/// This class defines an extended panel.
/// </summary>
[Designer(typeof(XPanelDesigner))]
public partial class XPanel : Panel
{
    /// <summary>
    /// Alpha channel of border colors.
    /// </summary>
    private const int maxAlpha = 80;
    /// <summary>
    /// Height of the bottom title bar.
    /// </summary>
    private int titleBarHeight;
    /// <summary>
    /// Angle of border curves.
    /// </summary>
    private int tens;
    /// <summary>
    /// Brush used to draw border's background.
    /// </summary>
    [SuppressMessage("Design", "CA2213:Disposable fields should be disposed", Justification = "Disposed in Dispose override.")]
    private SolidBrush? backgroundBrush;
    /// <summary>
    /// The current border path of the control.
    /// </summary>
    private GraphicsPath path;
    /// <summary>
    /// Indicates wether the bottom title bar must be displayed.
    /// </summary>
    private bool showBar;
    /// <summary>
    /// Bounds of the bottom title bar.
    /// </summary>
    private Rectangle titleBarBounds;
    /// <summary>
    /// Background color of the bottom title bar.
    /// </summary>
    private Color titleBarBackColor;
    /// <summary>
    /// Brush used to draw bottom title background.
    /// </summary>
    private LinearGradientBrush titleBarBackColorBrush;
    /// <summary>
    /// Fore color of the bottom title bar.
    /// </summary>
    private Color titleBarForeColor;
    /// <summary>
    /// Brush used to draw the bottom title bar's text.
    /// </summary>
    [SuppressMessage("Design", "CA2213:Disposable fields should be disposed", Justification = "Disposed in Dispose override.")]
    private SolidBrush? titleBarForeColorBrush;
    /// <summary>
    /// Brush used to draw common background.
    /// </summary>
    [SuppressMessage("Design", "CA2213:Disposable fields should be disposed", Justification = "Disposed in Dispose override.")]
    private SolidBrush? borderCommonBackgroundBrush;
    /// <summary>
    /// Timer used by "mouse over" animations.
    /// </summary>
    private Timer? animationTimer;
    /// <summary>
    /// Timer used by "mouse over" animations.
    /// </summary>
    private Timer? hotTimer;
    /// <summary>
    /// Current state of the control with hot effects.
    /// </summary>
    private XButtonState state;
    /// <summary>
    /// Current alpha channel.
    /// </summary>
    private int currentAlpha;
    /// <summary>
    /// Indicates wether contents are wrapped or clipped at the control boundary.
    /// </summary>
    private bool wrapContents;

    /// <summary>
    /// Create a new instance of <see cref="XPanel"/> class.
    /// </summary>
    public XPanel()
    {
        // Starting title bar height, which ScaleControl adjusts when the control is scaled by DPI
        // or font.
        titleBarHeight = 17;
        tens = 5;
        SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        // These minimums match the early returns in OnClientSizeChanged and OnPaint, so no path or
        // gradient is built from a smaller area.
        MinimumSize = new Size(10, 4);
        Size = new Size(100, 60);
        // WrapContents is only stored; this control does not read it anywhere.
        WrapContents = false;
        BackColor = RalreTro.DefaultBackColor;
        TitleBarForeColor = RalreTro.DefaultForeColor;
        TitleBarBackColor = RalreTro.DefaultExcelToolbarColor;
        // ShowTitleBar starts false, so this assignment runs its setter and reserves the bar
        // height as bottom padding when Padding is empty.
        ShowTitleBar = true;
        // At rest the title bar gets the full maxAlpha overlay. The hover animation then moves
        // that alpha from the bar to the panel background, so the two always add up to maxAlpha.
        borderCommonBackgroundBrush = new SolidBrush(Color.FromArgb(maxAlpha, RalreTro.DefaultForeColor));
        animationTimer = new();
        animationTimer.Tick += animationTimer_Tick;
        hotTimer = new();
        hotTimer.Interval = 500;
        hotTimer.Tick += hotTimer_Tick;
    }

    /// <summary>
    /// Gets or sets wether contents are wrapped or clipped
    /// at the control boundary.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if contents are wrapped at
    /// the control boundary; <see langword="false"/> if
    /// contents are clipped at the control boundary.
    /// The default value is <see langword="false"/>.
    /// </value>
    [Category("Layout")]
    [Description("Indicates wether contents are wrapped or clipped at the control boundary.")]
    [Localizable(true)]
    [DefaultValue(false)]
    public bool WrapContents { get => wrapContents; set => wrapContents = value; }

    /// <summary>
    /// Gets or sets the text associated with this control.
    /// </summary>
    /// <returns>
    /// The text associated with this control.
    /// </returns>
    [EditorBrowsable(EditorBrowsableState.Always)]
    [Bindable(true)]
    [Browsable(true)]
    public override string Text
    {
        get => base.Text;
        set
        {
            base.Text = value;
            if (IsDisposed)
                return;
            if (!Created)
                return;
            Invalidate();
        }
    }

    /// <summary>
    /// This property is not relevant for this class.
    /// </summary>
    /// <value>
    /// This property is not relevant for this class.
    /// </value>
    [DefaultValue(typeof(Color), "Transparent")]
    [Browsable(false)]
    public override Color BackColor { get => base.BackColor; }

    /// <summary>
    /// Gets or sets a value indicating wether the bottom title bar must
    /// be displayed or not.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if the bottom title bar is displayed;
    /// otherwise, <see langword="false"/>.
    /// The default value is <see langword="true"/>.
    /// </value>
    [Category("Appearance")]
    [DefaultValue(true)]
    [Description("Gets or sets a value indicating wether the bottom title bar must be displayed or not.")]
    [SuppressMessage("csharp.Design", "ERP022: Unobserved exception in a generic catch block", Justification = "<Pending>")]
    public bool ShowTitleBar
    {
        get => showBar;
        set
        {
            if (showBar == value)
                return;
            showBar = value;
            // Padding is changed only if it still holds the value this setter would set itself, so
            // padding chosen by the user is kept.
            if (!showBar && Padding.Equals(new Padding(0, 0, 0, titleBarHeight)))
                Padding = Padding.Empty;
            else if (showBar && Padding.Equals(Padding.Empty))
                Padding = new(0, 0, 0, titleBarHeight);

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets the background color of the bottom title bar.
    /// </summary>
    /// <value>
    /// The background color of the bottom title bar.
    /// The default value is <see cref="RalreTro.DefaultExcelToolbarColor"/>.
    /// </value>
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "Gray")]
    [Description("Background color of the bottom's title bar.")]
    public Color TitleBarBackColor
    {
        get => titleBarBackColor;
        set
        {
            titleBarBackColor = value;
            if (titleBarBackColorBrush != null)
                titleBarBackColorBrush.Dispose();
            // Before the first resize titleBarBounds is empty. That brush is replaced in
            // OnClientSizeChanged once real bounds are known.
            titleBarBackColorBrush= new LinearGradientBrush(titleBarBounds, titleBarBackColor,
                    ControlPaint.Dark(titleBarBackColor, 0.7f), LinearGradientMode.Vertical);

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets the fore color of the bottom title bar.
    /// </summary>
    /// <value>
    /// The fore color of the bottom title bar.
    /// The default value is <see cref="RalreTro.DefaultForeColor"/>.
    /// </value>
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "White")]
    [Description("Fore color of the bottom's title bar.")]
    public Color TitleBarForeColor
    {
        get => titleBarForeColor;
        set
        {
            titleBarForeColor = value;
            titleBarForeColorBrush?.Dispose();
            titleBarForeColorBrush = new SolidBrush(titleBarForeColor);

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets the angle used to draw control's round borders.
    /// </summary>
    /// <value>
    /// The angle used to draw control's round borders.
    /// The default value is 5.
    /// </value>
    [Description("Gets or sets the angle used to draw control's round borders.")]
    [DefaultValue(5)]
    [Category("Appearance")]
    public int CurveWidth
    {
        get => tens;
        set
        {
            tens = value;
            // The path is rebuilt at once, so the next paint uses the new curve size.
            DefinePathOutsideMethod();
            if (IsDisposed)
                return;
            if (Created)
                Invalidate();
        }
    }

    /// <summary>
    /// Refreshes the current state of the control.
    /// </summary>
    public void RefreshState()
    {
        if (!Created || IsDisposed)
            return;
        Point localMousePosition = PointToClient(MousePosition);
        Rectangle rectangle = ClientRectangle;
        // Compares against the whole client rectangle, not the rounded path, so the corners still
        // count as inside.
        if (rectangle.Contains(localMousePosition))
            ChangeState(XButtonState.Hot);
        else
            ChangeState(XButtonState.Normal);
    }

    /// <summary>
    /// Scales the control and positions with the specified factor and restricts the scaling.
    /// </summary>
    /// <param name="factor">Factor by which the control is scaled.</param>
    /// <param name="specified">Bounds of the control to scale.</param>
    [SuppressMessage("csharp.Design", "ERP022: Unobserved exception in a generic catch block", Justification = "<Pending>")]
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        try
        {
            // Title bar height is scaled only at run time, so the designer does not store an
            // already scaled value.
            if (!DesignMode && specified.HasFlag(BoundsSpecified.Height))
                titleBarHeight = (int)(titleBarHeight * factor.Height);
            base.ScaleControl(factor, specified);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Raises the <see cref="E:ClientSizeChanged" /> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
    [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
    protected override void OnClientSizeChanged(EventArgs e)
    {
        // Below the minimum size, the bounds, brush and path are left as they were and the base
        // event is not raised.
        if (ClientRectangle.Width < 10 || ClientRectangle.Height < 4)
            return;
        base.OnClientSizeChanged(e);
        // The bar is one pixel narrower than the client area so its right edge matches the border
        // path. For example, a 100 by 60 panel with a 17 pixel bar gives the rectangle (0, 43, 99,
        // 17).
        titleBarBounds = new(0, ClientSize.Height - titleBarHeight, ClientSize.Width - 1, titleBarHeight);
        titleBarBackColorBrush?.Dispose();
        titleBarBackColorBrush = new(titleBarBounds, titleBarBackColor,
            ControlPaint.Dark(titleBarBackColor, 0.7f), LinearGradientMode.Vertical);
        DefinePathOutsideMethod();
        Invalidate();
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Control.Paint" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs" /> that contains the event data.</param>
    protected override void OnPaint(PaintEventArgs e)
    {
        bool shouldUpdateRegion = false;
        try
        {
            // UpdateRegionForBorder may ask for a region update. It is applied in the finally
            // block, so it also happens when painting returns early or throws.
            UpdateRegionForBorder(ref shouldUpdateRegion);

            if (ClientSize.Width < 10 || ClientSize.Height < 4)
                return;
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            //This draw/fill the border
            if (backgroundBrush != null)
                graphics.FillPath(backgroundBrush, path);
            graphics.DrawPath(RalreTro.ExcelTitlePen, path);
            if (showBar)
            {
                // Clips to the rounded path so the square bar does not cover the curved bottom
                // corners.
                graphics.SetClip(path);

                //Draw border bar
                graphics.FillRectangle(titleBarBackColorBrush, titleBarBounds);
                if (borderCommonBackgroundBrush != null)
                    graphics.FillRectangle(borderCommonBackgroundBrush, titleBarBounds);

                //Draw text
                if (!string.IsNullOrEmpty(Text) && titleBarForeColorBrush != null)
                {
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    SizeF textSize = graphics.MeasureString(Text, Font);
                    RectangleF titleFocusBackColor = new(
                        (titleBarBounds.Width - textSize.Width) / 2 + tens,
                        titleBarBounds.Y + 1,
                        titleBarBounds.Width - (tens * 2),
                        titleBarBounds.Height - 1
                        );
                    graphics.DrawString(Text, Font, titleBarForeColorBrush, titleFocusBackColor);
                }
            }
            base.OnPaint(e);
        }
        finally
        {
            if (shouldUpdateRegion)
                UpdateRegion();
        }
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Control.MouseEnter" /> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
    protected override void OnMouseEnter(EventArgs e)
    {
        //Indicate we are now over
        ChangeState(XButtonState.Hot);
        base.OnMouseEnter(e);
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Control.MouseLeave" /> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
    protected override void OnMouseLeave(EventArgs e)
    {
        //Indicate we left it
        RefreshState();
        base.OnMouseLeave(e);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        // The base class is disposed first; after that the brushes, path and timers are released
        // and their fields set to null.
        base.Dispose(disposing);
        if (disposing)
        {
            if (titleBarBackColorBrush != null)
            {
                titleBarBackColorBrush.Dispose();
                titleBarBackColorBrush = null;
            }
            titleBarForeColorBrush?.Dispose();
            titleBarForeColorBrush = null;

            borderCommonBackgroundBrush?.Dispose();
            borderCommonBackgroundBrush = null;

            backgroundBrush?.Dispose();
            backgroundBrush = null;

            path?.Dispose();
            path = null;

            if (animationTimer != null)
            {
                animationTimer.Tick -= animationTimer_Tick;
                animationTimer.Dispose();
                animationTimer = null;
            }
            if (hotTimer != null)
            {
                hotTimer.Tick -= hotTimer_Tick;
                hotTimer.Dispose();
                hotTimer = null;
            }

        }
    }


    #region Miscellaneous
    private void DefinePathOutsideMethod()
    {
        // The right and bottom edges are at Width - 1 and Height - 1 so the outline pen stays
        // inside the client area.
        int x = ClientSize.Width - 1;
        int y = ClientSize.Height - 1;

        path?.Dispose();
        path = new GraphicsPath();
        // Four corner arcs are added clockwise from the top right. The curve size is used as the
        // arc's width and height, so each corner has a radius of half of it.
        path.AddArc(x - tens, 0, tens, tens, 270, 90);
        path.AddArc(x - tens, y - tens, tens, tens, 0, 90);
        path.AddArc(0, y - tens, tens, tens, 90, 90);
        path.AddArc(0, 0, tens, tens, 180, 90);
        path.CloseFigure();
    }

    [SuppressMessage("csharp.Design", "ERP022: Unobserved exception in a generic catch block", Justification = "<Pending>")]
    private void animationTimer_Tick(object? sender, EventArgs e)
    {
        switch (state)
        {
            case XButtonState.Normal:
                // Fading out from 80 takes four 20 point steps at 50 ms each, about 200 ms in all.
                // Fading in takes four steps at 20 ms, about 80 ms.
                currentAlpha -= 20;
                if (currentAlpha <= 0)
                {
                    currentAlpha = 0;
                    animationTimer!.Stop();
                }
                break;
            case XButtonState.Hot:
                currentAlpha += 20;
                if (currentAlpha >= maxAlpha)
                {
                    currentAlpha = maxAlpha;
                    animationTimer!.Stop();
                }
                break;
        }
        if (backgroundBrush != null)
        {
            backgroundBrush.Dispose();
            backgroundBrush = null;
        }
        // The background brush exists only while alpha is above zero, so OnPaint skips filling
        // when the panel is fully at rest.
        if (currentAlpha > 0)
        {
            backgroundBrush = new(Color.FromArgb(currentAlpha, RalreTro.DefaultForeColor));
        }

        if (borderCommonBackgroundBrush != null)
        {
            borderCommonBackgroundBrush.Dispose();
            borderCommonBackgroundBrush = null;
        }
        // The bar overlay gets the rest of maxAlpha: at alpha 60 the background uses 60 and the
        // bar uses 20.
        if (maxAlpha - currentAlpha > 0)
        {
            borderCommonBackgroundBrush = new(Color.FromArgb(maxAlpha - currentAlpha, RalreTro.DefaultForeColor));
        }
        // Refresh paints straight away rather than waiting, so each step of the fade is shown as
        // the timer ticks.
        Refresh();
    }

    /// <summary>
    /// While the panel is hot, this check runs every 500 ms so the state goes back to normal even
    /// if MouseLeave is never raised.
    /// </summary>
    private void hotTimer_Tick(object? sender, EventArgs e) => RefreshState();


    [SuppressMessage("csharp.Design", "ERP022: Unobserved exception in a generic catch block", Justification = "<Pending>")]
    private void ChangeState(XButtonState newState)
    {
        //The mouse still on the control so return
        if (state == newState)
            return;
        // Both timers are stopped before switching, so a fade in progress turns round from its
        // current alpha.
        animationTimer!.Stop();
        hotTimer!.Stop();
        state = newState;
        switch (newState)
        {
            case XButtonState.Hot:
                animationTimer.Interval = 20;
                animationTimer.Start();
                hotTimer.Start();
                break;
            case XButtonState.Normal:
                animationTimer.Interval = 50;
                animationTimer.Start();
                break;
            case XButtonState.Pressed:
                // Pressed is not supported by this panel, and only Hot and Normal are ever passed
                // in here.
                throw new System.NotSupportedException();
        }
    }
    #endregion
}
