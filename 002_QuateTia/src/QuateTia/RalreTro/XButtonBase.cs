/*
 * Draws a WinForms button whose look follows three states: Normal, Hot and Pressed. Mouse events,
 * capture changes and RefreshState all go through SetState, which starts animationTimer; each tick
 * moves the shared alpha value by 40 toward 0 or MaxAlpha and repaints. Painting goes OnPaint,
 * then an optional BeforePaint handler that may cancel, then PaintContent, which uses the border,
 * shadow and focus paths. UpdateBordersPaths builds those paths through CreatePath and rebuilds
 * them when the radius or client size changes, while BorderColor and BorderWidth each replace the
 * shared border pen. When HitTest is anything but HTNOWHERE, WndProc answers non-client hit tests
 * with that value and polls the cursor on a second timer.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Base for owner-drawn buttons. Derived classes can override UpdateBordersPaths, CreatePath
    /// and the Paint methods, and can read Alpha, the pens and the cached paths through protected
    /// members.
    /// </summary>
    [DesignerCategory("QuateTia.RalreTro")]
    [ToolboxItem(false)]
    public class XButtonBase : Control
    {
        #region Constantes

        /// <summary>
        /// Maximum alpha that can be applied to the light color.
        /// </summary>
        protected const int MaxAlpha = 160;

        #endregion

        #region Private Fields

        /// <summary>
        /// Drives the highlight fade. It runs only after SetState starts it, and
        /// AnimationTimer_Tick stops it once alpha reaches 0 or MaxAlpha.
        /// </summary>
        private Timer animationTimer;
        /// <summary>
        /// Created lazily on the first WM_NCHITTEST that WndProc intercepts, and stays null while
        /// HitTest is HTNOWHERE.
        /// </summary>
        private Timer hitTestTimer;
        /// <summary>
        /// Holds both border color and width. The BorderColor getter reads the color straight from
        /// this pen, so the pen must exist before anything reads BorderColor.
        /// </summary>
        private Pen borderPen;
        private float borderWidth;
        private Pen borderShadowPen;
        private bool showBordersShadow;
        /// <summary>
        /// The three cached paths are owned by this control. UpdateBordersPaths disposes each one
        /// before it replaces it.
        /// </summary>
        private GraphicsPath borderPath;
        private GraphicsPath focusPath;
        private GraphicsPath borderShadowPath;
        private XButtonState state;
        private XBorderVisibility showBorders;
        private bool showFocus;
        /// <summary>
        /// Opacity of the white highlight on the upper half, kept in the range 0 to MaxAlpha.
        /// </summary>
        private int alpha;
        private int borderRadius;
        private bool disableHotStatus;
        /// <summary>
        /// WndProc checks this on every message and only intercepts messages when it is not
        /// HTNOWHERE.
        /// </summary>
        private NativeMethods.HitTestValues hitTest;

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when starting to paint the control background. It allows to interject custom painting code before other painting operations occur.
        /// </summary>
        public event EventHandler<XButtonPaintHandledEventArgs> BeforePaint;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public XButtonBase()
        {
            this.showBordersShadow = true;
            // A Pen created from a color has width 1, which RealBorderWidth adds when shadows are
            // shown.
            this.borderShadowPen = new Pen(Color.FromArgb(20, Color.Black));
            this.showFocus = true;
            this.animationTimer = new Timer();
            this.animationTimer.Tick += AnimationTimer_Tick;
            // Must run before BorderWidth. This call creates the pen, at width 0 because
            // borderWidth is still unset. The BorderWidth setter then reads BorderColor from that
            // pen, which would fail if the pen were still null.
            BorderColor = Color.FromArgb(150, Color.Black);
            // Scales the radius with the form scale factor, for example 6 × 1.5 = 9. The
            // BorderRadius setter also builds the first set of paths here.
            BorderRadius = (int)(6 * XForm.ScaleFactor.Width);
            BorderWidth = 0.9f;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.StandardClick | ControlStyles.UserPaint, true);
            // A transparent BackColor is only accepted after SupportsTransparentBackColor is
            // enabled on the line above, so these two lines must stay in this order.
            BackColor = Color.Transparent;
            // Set last, so that the client-size change it causes rebuilds the paths with the final
            // border width and radius.
            Size = new Size(75, 23);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the text of the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override string Text
        {
            // Passes straight through to the base Text; the override only hides Text from the
            // designer and from serialization.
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
        /// Indicates when the borders must be shown.
        /// </summary>
        [DefaultValue(typeof(XBorderVisibility), "HotOrPressed")]
        [Category("Appearance")]
        [Description("Specifies when the border of the control must be painted.")]
        public XBorderVisibility ShowBorders
        {
            get
            {
                return this.showBorders;
            }
            set
            {
                this.showBorders = value;
                // Before the handle exists, the new value simply takes effect at the first paint.
                if (!base.IsDisposed && base.Created)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Indicates if a focus rectangle must be shown.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Indicates if a focus rectangle must be shown when the control is focused.")]
        public bool ShowFocus
        {
            get
            {
                return this.showFocus;
            }
            set
            {
                this.showFocus = value;
                if (!base.IsDisposed && base.Created)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Border's width.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(0.9F)]
        [Description("Border width.")]
        public float BorderWidth
        {
            get { return this.borderWidth; }
            set
            {
                // Negative widths fall back to 0.9 and zero is kept. For example, -2 becomes 0.9.
                if (value < 0)
                    this.borderWidth = 0.9F;
                else
                    this.borderWidth = value;

                // Reads the color before the old pen is disposed, because BorderColor comes from
                // that pen.
                Color borderColor = BorderColor;

                if (this.borderPen != null)
                {
                    this.borderPen.Dispose();
                }

                // Only the pen is replaced here. The border path's inset comes from
                // UpdateBordersPaths, which this setter does not call.
                this.borderPen = new Pen(borderColor, this.borderWidth);

                if (!base.IsDisposed && base.Created)
                    Invalidate();
            }
        }

        /// <summary>
        /// Indicates if the border shadow must be painted.
        /// </summary>
        [Description("Indicates whether control's shadow borders can be painted.")]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowBordersShadow
        {
            get { return this.showBordersShadow; }
            set { this.showBordersShadow = value; }
        }

        /// <summary>
        /// Border's color.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "-1769963392")]
        public Color BorderColor
        {
            // The DefaultValue above is a packed ARGB integer compared against this pen color.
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

                // Keeps the current width and swaps only the color.
                this.borderPen = new Pen(value, this.borderWidth);
                if (!base.IsDisposed && base.Created)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Border's radius.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(6)]
        public int BorderRadius
        {
            get { return this.borderRadius; }
            set
            {
                // The value is stored even after disposal, but the paths are rebuilt only while
                // the control is alive.
                this.borderRadius = value;

                if (base.IsDisposed)
                    return;

                // Runs before the handle is created as well, which is how the constructor gets its
                // first paths.
                UpdateBordersPaths();

                if (base.Created)
                    Invalidate();
            }
        }

        /// <summary>
        /// Indicates if hot status must be disabled.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool DisableHotStatus
        {
            // Read only by SetState, where it turns a requested Hot into Normal.
            get { return this.disableHotStatus; }
            set { this.disableHotStatus = value; }
        }

        /// <summary>
        /// Graphics path of the shadow borders.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public GraphicsPath BorderShadowPath
        {
            get { return this.borderShadowPath; }
            // A path assigned here is disposed by the next UpdateBordersPaths and replaced.
            set { this.borderShadowPath = value; }
        }

        /// <summary>
        /// Control's state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public XButtonState State
        {
            get
            {
                return this.state;
            }
            // Goes through SetState, so a derived class that changes state also gets the animation
            // restart and the repaint.
            protected set
            {
                SetState(value);
            }
        }

        /// <summary>
        /// Hit test value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal NativeMethods.HitTestValues HitTest
        {
            get
            {
                return this.hitTest;
            }
            // Setting this has no immediate effect; WndProc reads it on each message.
            set
            {
                this.hitTest = value;
            }
        }

        /// <summary>
        /// Current alpha blending value.
        /// </summary>
        protected int Alpha
        {
            // Read-only to derived classes; only AnimationTimer_Tick changes the value.
            get { return this.alpha; }
        }

        /// <summary>
        /// Gets the real border width in pixels.
        /// </summary>
        protected float RealBorderWidth
        {
            get
            {
                // Returns 0 when borders are never shown. Otherwise it takes the pen width times
                // the scale factor, cuts it to an integer, and adds the shadow pen width if
                // shadows are on. Example: 0.9 at scale 1 gives (int)0.9 = 0, plus 1 = 1. At scale
                // 2 it gives (int)1.8 = 1, plus 1 = 2.
                float realBorderWidth = 0;
                if (ShowBorders == XBorderVisibility.Never)
                    return 0;

                if (this.borderPen != null)
                    realBorderWidth = borderPen.Width;

                realBorderWidth = (int)(realBorderWidth * XForm.ScaleFactor.Width);

                if (ShowBordersShadow)
                {
                    if (this.borderShadowPen != null)
                        return realBorderWidth + this.borderShadowPen.Width;
                }

                return realBorderWidth;
            }
        }

        /// <summary>
        /// Graphics path of the borders.
        /// </summary>
        protected GraphicsPath BorderPath
        {
            get { return this.borderPath; }
            set { this.borderPath = value; }
        }

        /// <summary>
        /// Graphics path of the focus rectangle.
        /// </summary>
        protected GraphicsPath FocusPath
        {
            get { return this.focusPath; }
            set { this.focusPath = value; }
        }

        /// <summary>
        /// Pen used to draw the borders.
        /// </summary>
        protected Pen BorderPen
        {
            get { return this.borderPen; }
        }

        /// <summary>
        /// Pen used to draw the border's shadow.
        /// </summary>
        protected Pen BorderShadowPen
        {
            get { return this.borderShadowPen; }
        }

        /// <summary>
        /// Gets a value indicating whether the component is in design mode or not.
        /// </summary>
        protected new bool DesignMode
        {
            get
            {
                try
                {
                    // Combines three design-time checks. If any of them throws, the control is
                    // treated as running rather than in design.
                    return base.DesignMode || (LicenseManager.UsageMode == LicenseUsageMode.Designtime) || XTabControl.IsRunningOnVisualStudio;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Performs a click on this control.
        /// </summary>
        public void PerformClick()
        {
            // Raises Click with a made-up left-button event at (0,0). It does not change the
            // visual state.
            OnClick(new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
        }

        /// <summary>
        /// Refreshes the control's state.
        /// </summary>
        public void RefreshState()
        {
            // Works out the state from the live cursor and mouse buttons rather than from the
            // events that arrived. Nothing happens before the handle exists, after disposal, or in
            // the designer.
            if (!base.Created || base.IsDisposed)
                return;

            if (DesignMode)
                return;

            // Cursor.Position is in screen coordinates, so it is converted to client coordinates
            // before the bounds test.
            var mouseLocation = base.PointToClient(Cursor.Position);
            var bounds = base.ClientRectangle;

            // Checks run in order: outside the bounds gives Normal, inside with the left button
            // down gives Pressed, and anything else gives Hot.
            if (!bounds.Contains(mouseLocation))
            {
                SetState(XButtonState.Normal);
                return;
            }

            if (Control.MouseButtons == MouseButtons.Left)
            {
                SetState(XButtonState.Pressed);
                return;
            }

            SetState(XButtonState.Hot);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when a mouse button is pressed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                // Only the left button presses the button visually; other buttons leave the state
                // unchanged. Exceptions here, including those from MouseDown subscribers, are
                // caught and discarded.
                if (e.Button == MouseButtons.Left)
                {
                    SetState(XButtonState.Pressed);
                }

                base.OnMouseDown(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when a mouse button is released.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                // Reads the cursor again instead of assuming Hot, because the button may be
                // released outside the control, which must give Normal.
                RefreshState();
                base.OnMouseUp(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when the mouse pointer is entered over the control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(EventArgs e)
        {
            try
            {
                SetState(XButtonState.Hot);
                base.OnMouseEnter(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when the mouse pointer leaves the control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                SetState(XButtonState.Normal);
                base.OnMouseLeave(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when control's client area size has changed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            try
            {
                base.OnClientSizeChanged(e);
                // Runs after the base handler so the new ClientSize is used for the inset
                // rectangles.
                UpdateBordersPaths();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the borders' paths.
        /// </summary>
        protected virtual void UpdateBordersPaths()
        {
            // Builds three rectangles from the client size. The shadow is inset 1 px on each side.
            // The border is inset by the width cut to an integer. The focus path is inset 1 px
            // with 3 px taken off width and height.
            if (this.borderShadowPath != null)
                this.borderShadowPath.Dispose();

            Rectangle rectangle = new Rectangle(1, 1, ClientSize.Width - 2, ClientSize.Height - 2);
            this.borderShadowPath = CreatePath(rectangle);

            if (this.borderPath != null)
                this.borderPath.Dispose();

            // Example with width 0.9 on 75×23: (int)0.9 = 0, so the border rectangle is
            // (0,0,75,23). With width 3.5 the offset is 3 and the size is reduced by (int)7.0 = 7.
            rectangle = new Rectangle((int)BorderWidth, (int)BorderWidth, (int)ClientSize.Width - (int)(2 * BorderWidth), (int)ClientSize.Height - (int)(2 * BorderWidth));
            this.borderPath = CreatePath(rectangle);

            if (this.focusPath != null)
                this.focusPath.Dispose();


            // For 75×23 this gives (1,1,72,20), one pixel inside the shadow rectangle on the right
            // and bottom.
            rectangle = new Rectangle(1, 1, ClientSize.Width - 3, ClientSize.Height - 3);
            this.focusPath = CreatePath(rectangle);
        }

        /// <summary>
        /// Creates the graphics path of the borders.
        /// </summary>
        protected virtual GraphicsPath CreatePath(RectangleF rectangle)
        {
            var path = new GraphicsPath();

            // A radius below 1 gives a plain rectangle. Otherwise the path is four 90° arcs drawn
            // clockwise from the top-left corner. Each arc's bounding square is borderRadius wide,
            // so the visible corner radius is half of it.
            if (this.borderRadius < 1)
            {
                path.AddRectangle(rectangle);
            }
            else
            {
                path.StartFigure();
                path.AddArc(rectangle.Left, rectangle.Top, this.borderRadius, this.borderRadius, 180F, 90F);
                path.AddArc(rectangle.Right - this.borderRadius, rectangle.Top, this.borderRadius, this.borderRadius, 270F, 90F);
                // The bottom-right arc's square is 1 px larger and shifted up and left by 1. With
                // radius 6 on (0,0,75,23), the arcs sit at (0,0,6,6), (69,0,6,6), (68,16,7,7) and
                // (0,17,6,6).
                path.AddArc(rectangle.Right - this.borderRadius - 1, rectangle.Bottom - this.borderRadius - 1, this.borderRadius + 1, this.borderRadius + 1, 0F, 90F);
                path.AddArc(rectangle.Left, rectangle.Bottom - this.borderRadius, this.borderRadius, this.borderRadius, 90F, 90F);
                // AddArc joins consecutive arcs with straight edges, and CloseFigure adds the last
                // edge back to the start.
                path.CloseFigure();
            }
            return path;
        }

        /// <summary>
        /// Called when control must be painted.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (BeforePaint != null)
                {
                    // Give the user an early chance 
                    //to complete the standard paint action
                    XButtonPaintHandledEventArgs args = new XButtonPaintHandledEventArgs(e);
                    // If a handler sets Handled, both the standard drawing and base.OnPaint are
                    // skipped, so Paint subscribers are not raised either.
                    BeforePaint(this, args);
                    if (args.Handled)
                    {
                        return;
                    }
                }

                Graphics g = e.Graphics;
                // Antialiasing is set before PaintContent so that derived overrides inherit it.
                g.SmoothingMode = SmoothingMode.AntiAlias;
                PaintContent(g);
                base.OnPaint(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Paints the content of the control.
        /// </summary>
        protected virtual void PaintContent(Graphics g)
        {
            // Width and height are one less than the client size, so fills stop short of the last
            // row and column.
            int width = base.ClientSize.Width - 1;
            int height = base.ClientSize.Height - 1;

            // The clip uses a fresh full-client path rather than the cached ones, so every later
            // fill gets the same rounded corners. The path is disposed when painting ends.
            using (GraphicsPath path = CreatePath(base.ClientRectangle))
            {
                g.SetClip(path);

                if (this.state != XButtonState.Normal)
                {
                    #region Hot or Pressed State

                    // The top half gets white at the current alpha, so the highlight fades in and
                    // out as the timer moves alpha.
                    if (this.alpha > 0)
                        g.FillRectangle(new SolidBrush(Color.FromArgb(this.alpha, Color.White)), new Rectangle(0, 0, width, height / 2));

                    // This rectangle starts at mid-height but is a full height tall; the clip
                    // trims what runs past the bottom.
                    g.FillRectangle(new SolidBrush(Color.FromArgb(70, Color.Gray)), new Rectangle(0, height / 2, width, height));

                    using (var gp = new GraphicsPath())
                    {
                        gp.AddEllipse(0, 0, width, height);

                        // A radial glow that runs from half-transparent white at the center to
                        // BackColor at the ellipse edge.
                        using (PathGradientBrush brush = new PathGradientBrush(gp))
                        {
                            brush.CenterColor = Color.FromArgb(100, Color.White);
                            brush.SurroundColors = new Color[] { BackColor };
                            g.FillEllipse(brush, 0, 0, width, height);
                        }
                    }

                    // In Hot or Pressed, borders are drawn here only for the HotOrPressed setting.
                    if (ShowBorders == XBorderVisibility.HotOrPressed)
                    {
                        PaintBorders(g, false);
                    }

                    #endregion
                }
                else
                {
                    #region Normal State

                    // The focus rectangle is drawn only in the Normal state, and PaintFocus itself
                    // checks ShowFocus and Focused.
                    PaintFocus(g, false);

                    if (ShowBorders == XBorderVisibility.Always)
                    {
                        PaintBorders(g, false);
                    }

                    #endregion
                }

                // The darkening is drawn last so it covers the highlight and the borders.
                if (this.state == XButtonState.Pressed)
                {
                    DarkenControl(g);
                }
            }            
        }

        /// <summary>
        /// Paints the borders of the button.
        /// </summary>
        protected virtual void PaintBorders(Graphics g, bool force)
        {
            // Passing force as true ignores ShowBorders. Without force, Never draws nothing,
            // HotOrPressed needs a non-Normal state, and Always falls through to drawing.
            if (force == false)
            {
                switch (ShowBorders)
                {
                    case XBorderVisibility.Never:
                        return;

                    case XBorderVisibility.HotOrPressed:
                        if (this.state == XButtonState.Normal)
                            return;
                        break;
                }
            }

            // This smoothing mode stays set on the Graphics for whatever is drawn after it.
            g.SmoothingMode = SmoothingMode.HighQuality;

            // The shadow goes first so the border line is drawn on top of it.
            PaintBordersShadow(g);
            g.DrawPath(this.borderPen, this.borderPath);
        }

        /// <summary>
        /// Paints the control's focus rectangle.
        /// </summary>
        protected virtual void PaintFocus(Graphics g, bool force)
        {
            // Passing force as true draws the rectangle even when the control is unfocused or
            // ShowFocus is off.
            if (force || (this.showFocus && this.Focused))
            {
                using (Pen pen = new Pen(Color.Gray))
                {
                    pen.DashStyle = DashStyle.Dot;
                    g.DrawPath(pen, this.focusPath);
                }
            }
        }

        /// <summary>
        /// Paints the border's shadow.
        /// </summary>
        protected virtual void PaintBordersShadow(Graphics g)
        {
            // Draws the shadow on its own inset path, which lies inside the border path whenever
            // the truncated border width is 0.
            if (this.showBordersShadow == false) return;
            g.DrawPath(this.borderShadowPen, this.borderShadowPath);
        }

        /// <summary>
        /// Paints a trasnparent dark semitone gray rectangle over the control.
        /// </summary>
        /// <param name="g"></param>
        protected void DarkenControl(Graphics g)
        {
            Rectangle rectangle = this.ClientRectangle;
            // Shrinks the rectangle by 2 px on each side. CreatePath then rounds it with the same
            // radius as the border, so the darkening stays inside the outline.
            rectangle.Inflate(-2, -2);

            using (GraphicsPath path = CreatePath(rectangle))
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(50, Color.Black)))
                {
                    g.FillPath(brush, path);
                }
            }
        }

        /// <summary>
        /// Releases all unmanaged resources used by this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the pens, the cached paths and the timers after the base control is
            // disposed.
            base.Dispose(disposing);

            if (disposing)
            {
                if (this.borderShadowPath != null) this.borderShadowPath.Dispose();
                this.borderShadowPath = null;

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

                if (this.animationTimer != null)
                {
                    // Detaches Tick first so AnimationTimer_Tick no longer runs for this control.
                    this.animationTimer.Tick -= AnimationTimer_Tick;
                    this.animationTimer.Dispose();
                    this.animationTimer = null;
                }

                if (this.hitTestTimer != null)
                {
                    this.hitTestTimer.Dispose();
                    this.hitTestTimer = null;
                }
            }
        }

        /// <summary>
        /// Called when the control loses mouse capture.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            try
            {
                // Fires when another window takes the mouse capture, for example in the middle of
                // a press; the state is then read again from the real cursor.
                RefreshState();
                base.OnMouseCaptureChanged(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Processes window messages.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // With HTNOWHERE the control behaves as an ordinary client control and handles every
            // message normally.
            if (this.HitTest == NativeMethods.HitTestValues.HTNOWHERE)
            {
                base.WndProc(ref m);
                return;
            }

            switch (m.Msg)
            {
                // For these two messages the state is refreshed and the base handler is not run.
                case 0x000D: // WM_GETTEXT
                case 0x0020: // WM_SETCURSOR
                    RefreshState();
                    return;

                case 0x0084: // WM_NCHITTEST
                    // Non-client hit testing delivers no MouseLeave, so this timer polls the
                    // cursor every 200 ms until the state returns to Normal. One timer is
                    // created once and restarted on each WM_NCHITTEST.
                    var timer = this.hitTestTimer;
                    if (timer == null)
                    {
                        timer = new Timer { Interval = 200 };
                        timer.Tick += delegate (object sender, EventArgs e)
                        {
                            RefreshState();
                            // Once the cursor has left, RefreshState returns Normal, which ends
                            // the polling. Disposal also ends it.
                            if (State == XButtonState.Normal || base.IsDisposed)
                            {
                                timer.Stop();
                            }
                        };
                        this.hitTestTimer = timer;
                    }
                    timer.Start();

                    ((Form)FindForm()).Cursor = Cursors.Default;
                    // Returning the configured hit-test code makes Windows treat this area as that
                    // part of the non-client frame.
                    m.Result = new IntPtr((int)this.HitTest);
                    return;

                // Swallowed so that the press does not start the default non-client handling.
                case 0x00A1: // WM_NCLBUTTONDOWN
                    return;

                case 0x00A2: // WM_NCLBUTTONUP
                    // Click is raised on release with null arguments, so Click handlers must not
                    // depend on the event data.
                    OnClick(null);
                    return;
            }

            base.WndProc(ref m);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Slowly changes the alpha value.
        /// </summary>
        private void AnimationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Each tick moves alpha by 40. Going Hot from 0 gives 40, 80, 120, 160, and the
                // timer stops on the fourth tick, about 160 ms at a 40 ms interval. Going Normal
                // from 160 takes four 20 ms ticks down to 0.
                int amount = 40;

                // Pressed has no case here, so alpha is left alone. The timer keeps running and
                // repainting every 40 ms until the state changes.
                switch (this.state)
                {
                    case XButtonState.Normal:

                        //Decrease alpha
                        this.alpha -= amount;

                        if (this.alpha <= 0)
                        {
                            this.alpha = 0;
                            this.animationTimer.Stop();
                        }
                        break;

                    case XButtonState.Hot:

                        //Increase alpha
                        this.alpha += amount;

                        if (this.alpha >= MaxAlpha)
                        {
                            this.alpha = MaxAlpha;
                            this.animationTimer.Stop();
                        }
                        break;
                }

                Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Changes the button's state.
        /// </summary>
        /// <param name="newState"></param>
        private void SetState(XButtonState newState)
        {
            try
            {
                // Setting the same state again, or any state after disposal, does nothing, so
                // repeated mouse messages cause no extra repaints.
                if (this.state == newState || base.IsDisposed) return;

                this.animationTimer.Stop();

                // With DisableHotStatus, a request for Hot is stored as Normal. The switch below
                // still uses the requested state, so the timer starts at the Hot interval, and
                // AnimationTimer_Tick then sees Normal and fades alpha down.
                if (newState == XButtonState.Hot && DisableHotStatus)
                {
                    this.state = XButtonState.Normal;
                }
                else
                {
                    this.state = newState;
                }

                switch (newState)
                {
                    case XButtonState.Normal:
                        this.animationTimer.Interval = 20;
                        this.animationTimer.Start();
                        break;

                    case XButtonState.Hot:
                        this.animationTimer.Interval = 40;
                        this.animationTimer.Start();
                        break;

                    case XButtonState.Pressed:
                        this.animationTimer.Interval = 40;
                        this.animationTimer.Start();
                        break;
                }

                // Refresh repaints straight away, so the state change shows without waiting for
                // the next tick.
                Refresh();
            }
            catch
            {
            }
        }

        #endregion
    }
}
