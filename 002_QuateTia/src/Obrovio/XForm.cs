/*
 * Implements a borderless window that paints its own title bar, title text and edge grips, and
 * handles its own moving, resizing and snapping to other windows. The constructor removes the
 * system border. OnSizeChanged then rebuilds the grip and title-bar rectangles that painting,
 * WndProc hit testing, the mouse handlers and the cursor logic all read. Mouse-down picks a drag
 * mode in ongoingResizingType, mouse-move applies it by resizing or by moving through SetLocation,
 * and mouse-up or a released button clears it. As an extender provider the form also maps keys to
 * controls and clicks the mapped control from ProcessDialogKey, while ScaleControl turns 96-DPI
 * sizes into scaled ones and stores the factors in static fields shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Obrovio
{

    [ToolboxItem(false), DesignTimeVisible(false), ComVisible(true), ProvideProperty("Shortcut", typeof(Control))]
    public class XForm : Form, IExtenderProvider
    {
        /// <summary>
        /// Base sizes at 96 DPI. ScaleControl derives gripSize and bottomRightGripSize from these
        /// constants, so repeated scaling does not compound them.
        /// </summary>
        private const int GripSize96Dpi = 3;
        private const int TopGridAdd96Dpi = 3;
        private const int BottomRightGripSize96Dpi = 16;
        /// <summary>
        /// Scaled thickness of the edge grips and the corner grip square, rebuilt into rectangles
        /// by OnSizeChanged.
        /// </summary>
        private int gripSize = GripSize96Dpi;
        private int bottomRightGripSize = BottomRightGripSize96Dpi;
        private int topGridAdd = TopGridAdd96Dpi;
        /// <summary>
        /// Stored and returned by RoundBorders, and setting it only triggers a repaint.
        /// </summary>
        private bool roundBorders = true;

        // --- 96DPI value (not affected by resizings) ---
        private int titleBarHeight96Dpi = 25;
        /// <summary>
        /// Created in InitializeComponent and placed by UpdateTitleBarButtonsPositions; Sizable and
        /// OnMouseDoubleClick use the maximize button, so they need InitializeComponent to have
        /// run.
        /// </summary>
        protected XTitleBarMinimizeButton TitleBarMinimizeButton;
        protected XTitleBarMaximizeButton TitleBarMaximizeButton;
        protected XTitleBarCloseButton TitleBarCloseButton;
        // ---

        private static SizeF scaleFactorSystem = new SizeF(1, 1);
        /// <summary>
        /// Static, so the factors recorded by the last form that ScaleControl scaled apply to every
        /// XForm, including the TitleBarHeight getter and setter.
        /// </summary>
        private static SizeF scaleFactor = new SizeF(1, 1);
        /// <summary>
        /// Maps each shortcut key to one control. SetShortcut keeps it one-to-one, so a key has one
        /// target and a control has at most one key.
        /// </summary>
        private readonly Dictionary<Keys, Control> shortcuts;
        /// <summary>
        /// Translucent silver drawn over the top third of the title bar; it is created once and
        /// disposed in Dispose.
        /// </summary>
        private readonly SolidBrush whiteBar;
        /// <summary>
        /// Shared by every MeasureString call in PaintTitleBar. MeasureTrailingSpaces makes the
        /// trailing space of the separator count toward its width.
        /// </summary>
        private readonly StringFormat stringFormat;
        private System.Drawing.Color gripperColor;
        private System.Drawing.Color titleBarBackColor;
        private System.Drawing.Color? titleBarBackColorInactive = null;
        private string text2;
        private Color textForeColor;
        private Color text2ForeColor;
        /// <summary>
        /// Title bar area in client coordinates, with its height already scaled. OnSizeChanged
        /// moves it to (-1,-1) and makes it one pixel wider than the form.
        /// </summary>
        private Rectangle titleBarRect;
        private bool titleBarAlignLeft;
        private int titleBarAlignLeftOffset;
        private float titleBarFontSize96dpi = 10;
        private Font titleBarFont;
        /// <summary>
        /// The window state last reported through WindowStateChanged, compared in OnSizeChanged to
        /// detect a change.
        /// </summary>
        private FormWindowState oldWindowState;
        /// <summary>
        /// Hit areas rebuilt on every size change; painting, hit testing, cursor choice and drag
        /// start all test points against these rectangles.
        /// </summary>
        private Rectangle leftGrip;
        private Rectangle rightGrip;
        private Rectangle topGrip;
        private Rectangle topGrip2;
        private Rectangle bottomGrip;
        private Rectangle bottomRightGrip;

        private System.Windows.Forms.VisualStyles.VisualStyleRenderer bottomRightGripRenderer;
        /// <summary>
        /// Client point where a move started. A move keeps this point under the cursor.
        /// </summary>
        private Point resizingStart;
        /// <summary>
        /// Press position minus the form size at drag start, so a corner resize keeps the gap
        /// between cursor and corner.
        /// </summary>
        private Point resizingOffset;
        /// <summary>
        /// Last mouse position seen by OnMouseMoveInternal, used to drop repeated move events at
        /// the same point.
        /// </summary>
        private Point oldMouseLocation;
        /// <summary>
        /// Drag mode: None when idle, Bottom or Right|Bottom for resizing, and Top|Left as the
        /// marker for moving the whole window.
        /// </summary>
        private AnchorStyles ongoingResizingType = AnchorStyles.None;
        private bool sizable;
        private IKeyInterceptor keyInterceptor;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Reads the current input language once for all forms; any failure leaves
        /// rightToLeftDefault false and keeps left-to-right layout.
        /// </summary>
        static XForm()
        {
            try
            {
                rightToLeftDefault = InputLanguage.CurrentInputLanguage.Culture.TextInfo.IsRightToLeft;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The order matters here: the border is removed before InitializeComponent adds the
        /// title-bar buttons, and titleBarRect is built from the client size that
        /// InitializeComponent sets.
        /// </summary>
        public XForm()
        {
            if (rightToLeftDefault)
            {
                RightToLeft = RightToLeft.Yes;
            }
            // Set through base because this class hides FormBorderStyle behind a get-only
            // property.
            base.FormBorderStyle = FormBorderStyle.None;
            shortcuts = new Dictionary<Keys, Control>();

            InitializeComponent();

            // Centered format for measuring title text; the drawing code computes its own
            // positions from these measurements.
            stringFormat = new StringFormat { Alignment = StringAlignment.Center };
            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            ForeColor = Color.White;
            BackColor = Color.FromArgb(0xff, 55, 55, 55);
            GripperColor = Color.FromArgb(255, 49, 50, 50);
            titleBarRect = new Rectangle(0, 0, ClientSize.Width, titleBarHeight96Dpi);
            titleBarBackColor = Color.FromArgb(255, 49, 50, 50);
            // If the generic font cannot be created, titleBarFont stays null and PaintTitleBar
            // skips the whole title bar.
            try
            {
                titleBarFont = new Font(FontFamily.GenericSansSerif, titleBarFontSize96dpi);
            }
            catch (System.Exception)
            {
            }
            // Assigned to the field directly, so the maximize button keeps its current Enabled
            // state at construction.
            sizable = true;
            textForeColor = Color.White;
            text2ForeColor = Color.LightBlue;
            whiteBar = new SolidBrush(Color.FromArgb(10, Color.Silver));

            // Top padding is the title bar height minus 2, for example 25 - 2 = 23, so docked
            // children start just under the painted title bar.
            Padding = new Padding(0, titleBarRect.Height - 2, 0, 0);

            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Raised from OnSizeChanged with the previous and current WindowState whenever a size
        /// change comes with a new state.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<XWindowsStateChangedEventArgs> WindowStateChanged
        {
            add { WindowStateChangedPrivate += value; }
            remove { WindowStateChangedPrivate -= value; }
        }
        /// <summary>
        /// Private backing event; OnSizeChanged checks it for null before raising it.
        /// </summary>
        private event EventHandler<XWindowsStateChangedEventArgs> WindowStateChangedPrivate;

        public static SizeF ScaleFactorSystem
        {
            get { return scaleFactorSystem; }
        }

        public static SizeF ScaleFactor
        {
            get { return scaleFactor; }
        }

        /// <summary>
        /// Read by the instance constructor, so a change affects only forms created afterward; the
        /// static constructor sets its first value.
        /// </summary>
        private static bool rightToLeftDefault;
        [Browsable(false)]
        public static bool RightToLeftDefault
        {
            get { return rightToLeftDefault; }
            set { rightToLeftDefault = value; }
        }

        [DefaultValue(-986896)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Each appearance setter follows the same pattern: store the value and repaint only if the
        /// handle exists and the form is not disposed, so setting values before the form is shown
        /// is allowed.
        /// </summary>
        [Category("Appearance"), DefaultValue(-13553102), Description("Form's grippers color (used for resizing).")]
        public Color GripperColor
        {
            get { return gripperColor; }
            set
            {
                gripperColor = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), DefaultValue(25), Description("Title bar's height in pixels.")]
        public int TitleBarHeight
        {
            // Converts back to a 96-DPI value, for example a 45 px bar at scale factor 1.5 reads
            // as 30.
            get { return (int)(titleBarRect.Height / ScaleFactor.Height); }
            set
            {
                // Keeps the unscaled height so that a later ScaleControl can rescale it from this
                // base value.
                titleBarHeight96Dpi = value;
                titleBarRect = new Rectangle(titleBarRect.X, titleBarRect.Y,
                    titleBarRect.Width, (int)(value * ScaleFactor.Height));
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rectangle TitleBarRect
        {
            get { return titleBarRect; }
        }

        [Category("Appearance"), DefaultValue(false), Description("Indicates whether title text must be left aligned or centered.")]
        public bool TitleBarAlignLeft
        {
            get { return titleBarAlignLeft; }
            set
            {
                titleBarAlignLeft = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), DefaultValue(0), Description("Offset where to display title text when text is left aligned.")]
        public int TitleBarAlignLeftOffset
        {
            get { return titleBarAlignLeftOffset; }
            set
            {
                titleBarAlignLeftOffset = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), DefaultValue(-13553102), Description("Title bar's background color.")]
        public Color TitleBarBackColor
        {
            get { return titleBarBackColor; }
            set
            {
                titleBarBackColor = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), DefaultValue(null), Description("Title bar's color when the form is inactive.")]
        public Color? TitleBarBackColorInactive
        {
            get { return titleBarBackColorInactive; }
            set
            {
                titleBarBackColorInactive = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The form takes ownership of the assigned font: the previous font is disposed on each
        /// set, and the current one is disposed in Dispose.
        /// </summary>
        [Category("Appearance"), Description("Title bar's font for displaying Text and Text2 properties.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Font TitleBarFont
        {
            get { return titleBarFont; }
            set
            {
                // A null font is rejected because PaintTitleBar treats a null font as the signal
                // to paint no title bar.
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }

                if (titleBarFont != null)
                {
                    titleBarFont.Dispose();
                }

                // Records the font size as the 96-DPI base size.
                titleBarFontSize96dpi = value.Size;
                titleBarFont = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), Description("Second text associated with this control (displayed in the tile bar)."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual string Text2
        {
            get { return text2; }
            set
            {
                text2 = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), DefaultValue(typeof(Color), "White"), Description("Color used for painting Text.")]
        public virtual Color TextForeColor
        {
            get { return textForeColor; }
            set
            {
                textForeColor = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), DefaultValue(typeof(Color), "LightBlue"), Description("Color used for painting Text2.")]
        public virtual Color Text2ForeColor
        {
            get { return text2ForeColor; }
            set
            {
                text2ForeColor = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), DefaultValue(true), Description("Indicates whereas a region must be used to draw a round window.")]
        public virtual bool RoundBorders
        {
            get { return roundBorders; }
            set
            {
                roundBorders = value;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Get-only and hidden from the designer, so callers cannot bring back a system border over
        /// the painted frame.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new FormBorderStyle FormBorderStyle
        {
            get { return base.FormBorderStyle; }
        }

        /// <summary>
        /// When false, OnMouseDownInternal, WndProc hit testing, PaintGrips, ChangeCursor and
        /// OnMouseDoubleClick all skip their resize behavior.
        /// </summary>
        [Category("Behavior"), DefaultValue(true), Description("Indicates whether the user can resize the form or not.")]
        public bool Sizable
        {
            get { return sizable; }
            set
            {
                sizable = value;
                // Needs the maximize button created by InitializeComponent, which the constructor
                // runs first.
                TitleBarMaximizeButton.Enabled = sizable;
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// When true, pressing the left button anywhere outside the title bar starts a move, in
        /// both sizable and fixed-size forms.
        /// </summary>
        [Category("Behavior"), DefaultValue(false), Description("Indicates whether the user can move the window not only via the title bar but from anywhere in the window.")]
        public bool MovableFromAnywhere { get; set; }

        /// <summary>
        /// Adds the system menu and sizing frame styles even though the border style is None.
        /// WM_NCCALCSIZE handling in WndProc keeps that frame from taking client space.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var p = base.CreateParams;
                p.Style |= 0xC0000; // WS_SYSMENU | WS_THICKFRAME

                // The minimize and maximize style bits follow the MinimizeBox and MaximizeBox
                // properties, set or cleared on each handle creation.
                if (MinimizeBox)
                {
                    p.Style |= 0x20000; // WS_MINIMIZEBOX
                }
                else
                {
                    p.Style &= (~0x20000);
                }

                if (MaximizeBox)
                {
                    p.Style |= 0x10000; // WS_MAXIMIZEBOX
                }
                else
                {
                    p.Style &= (~0x10000);
                }

                return p;
            }
        }

        /// <summary>
        /// Depth-first search: true if the control or any descendant has focus; null, disposed or
        /// not yet created controls count as unfocused.
        /// </summary>
        public static bool HasFocus(Control control)
        {
            if (((control == null) || control.IsDisposed) || !control.Created)
            {
                return false;
            }
            if (control.Focused)
            {
                return true;
            }
            foreach (Control control2 in control.Controls)
            {
                if (HasFocus(control2))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null on any failure, so callers must handle null; SetLocation then moves without
        /// snapping.
        /// </summary>
        [ComVisible(false)]
        public static Rectangle[] GetAllOSWindowsRects()
        {
            try
            {
                return GetAllOSWindowsRectsInternal();
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a closed rounded rectangle from four quarter arcs with a fixed 16 px diameter (8
        /// px corner radius) that does not scale with DPI, going clockwise from the top-left
        /// corner.
        /// </summary>
        public static GraphicsPath CreatePath(int width, int height)
        {
            var path = new GraphicsPath();
            path.StartFigure();
            path.AddArc(0, 0, BottomRightGripSize96Dpi, BottomRightGripSize96Dpi, 180, 90);
            path.AddArc(width - BottomRightGripSize96Dpi, 0, BottomRightGripSize96Dpi, BottomRightGripSize96Dpi, 270, 90);
            path.AddArc(width - BottomRightGripSize96Dpi, height - BottomRightGripSize96Dpi, BottomRightGripSize96Dpi, BottomRightGripSize96Dpi, 0, 90);
            path.AddArc(0, height - BottomRightGripSize96Dpi, BottomRightGripSize96Dpi, BottomRightGripSize96Dpi, 90, 90);
            path.CloseFigure();
            return path;
        }

        public static Bitmap GetUacShield()
        {
            return (NativeMethods.GetUacShield());
        }

        /// <summary>
        /// IsAssignableFrom also matches subclasses, so asking for XForm returns every open form
        /// derived from it.
        /// </summary>
        public static List<Form> GetOpenForms(System.Type type)
        {
            var formList = new List<Form>();
            foreach (Form f in Application.OpenForms)
            {
                if (type.IsAssignableFrom(f.GetType()))
                {
                    formList.Add(f);
                }
            }
            return formList;
        }

        /// <summary>
        /// Uses the runtime type, so a derived form finds the open forms of its own type and of
        /// types derived from it.
        /// </summary>
        public List<Form> GetOpenForms()
        {
            return GetOpenForms(GetType());
        }

        /// <summary>
        /// Walks up the Owner chain from the active form. This form counts as active when it, or a
        /// form it owns directly or indirectly, is active, so a dialog owned by it keeps its title
        /// bar in the active color.
        /// </summary>
        public virtual bool IsActive()
        {
            Form activeForm = Form.ActiveForm;
            while (activeForm != null)
            {
                if (activeForm == this)
                {
                    return true;
                }
                activeForm = activeForm.Owner;
            }
            return false;
        }

        /// <summary>
        /// Together with GetShortcut, this backs the Shortcut property declared by ProvideProperty.
        /// Keys.None removes the control's shortcut without adding a new one.
        /// </summary>
        public void SetShortcut(Control control, Keys value)
        {
            // Takes the key away from any other control first, so the last control assigned a key
            // wins.
            shortcuts.Remove(value); // in case if it already exists
            Keys currentShortcut = GetShortcut(control);
            //remove current shortcut, if any
            shortcuts.Remove(currentShortcut);
            // Keys.None is never stored, so GetShortcutTarget and the removal above never match
            // it.
            if (value != Keys.None)
            {
                shortcuts.Add(value, control);
            }
        }

        /// <summary>
        /// The designer reads these attributes from the Get method of the extender property.
        /// </summary>
        [DefaultValue(typeof(Keys), "None")]
        [Editor(typeof(Obrovio.XFormShortcutEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Keys GetShortcut(Control control)
        {
            if (control != null)
            {
                foreach (var pair in shortcuts)
                {
                    if (pair.Value == control)
                    {
                        return pair.Key;
                    }
                }
            }
            return Keys.None;
        }

        /// <summary>
        /// The Shortcut property is offered for any control except forms, TabControl and
        /// XTabControl.
        /// </summary>
        public bool CanExtend(object extendee)
        {
            return (extendee is Control) &&
                !(extendee is Form) &&
                !(extendee is TabControl) &&
                !(extendee is XTabControl);
        }

        /// <summary>
        /// Null means the key has no target; ProcessDialogKey then passes the key on to the base
        /// class.
        /// </summary>
        internal Control GetShortcutTarget(Keys keys)
        {
            if ((keys == Keys.None) || !shortcuts.ContainsKey(keys))
            {
                return null;
            }
            return shortcuts[keys];
        }

        /// <summary>
        /// Returns true when no drag started, and the caller then forwards the event to the base
        /// class. Drags start only with the left button while the window is in the Normal state.
        /// </summary>
        internal bool OnMouseDownInternal(MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && (WindowState == FormWindowState.Normal))
            {
                Point point = e.Location;
                // The corner grip is tested before the bottom grip, so a press in the overlapping
                // corner resizes in both directions.
                if (sizable)
                {
                    if (bottomRightGrip.Contains(point))
                    {
                        ongoingResizingType = AnchorStyles.Right | AnchorStyles.Bottom;
                    }
                    else if (bottomGrip.Contains(point))
                    {
                        ongoingResizingType = AnchorStyles.Bottom;
                    }
                    else if (MovableFromAnywhere && !titleBarRect.Contains(point))
                    {
                        // Top|Left stands for moving the window, not for resizing from the
                        // top-left corner.
                        ongoingResizingType = AnchorStyles.Top | AnchorStyles.Left;
                    }
                }
                else if (MovableFromAnywhere && !titleBarRect.Contains(point))
                {
                    ongoingResizingType = AnchorStyles.Top | AnchorStyles.Left;
                }

                // Mouse capture keeps move events coming to this form while the cursor leaves it,
                // for example when the form is dragged quickly.
                if (ongoingResizingType != AnchorStyles.None)
                {
                    resizingStart.X = e.X;
                    resizingStart.Y = e.Y;
                    // For example, pressing at x = 850 on a form 856 wide gives an offset of -6.
                    // When the cursor later reaches x = 900, the width becomes 900 - (-6) = 906.
                    resizingOffset.X = e.X - Width;
                    resizingOffset.Y = e.Y - Height;
                    Capture = true;
                }
            }
            return ongoingResizingType == AnchorStyles.None;
        }

        /// <summary>
        /// Returns true when the caller should forward the event to the base class, and false after
        /// this method has moved or resized the form. Any exception is swallowed and reported as
        /// unhandled.
        /// </summary>
        internal bool OnMouseMoveInternal(MouseEventArgs e)
        {
            try
            {
                // Resizing and moving change the form, which can repeat move events at the same
                // point; skipping those avoids extra work.
                if (e.Location == oldMouseLocation)
                {
                    return true;
                }
                oldMouseLocation = e.Location;

                // With no drag in progress, this only updates the cursor to show the drag that a
                // press here would start.
                if (ongoingResizingType == AnchorStyles.None) // future move/resize
                {
                    ChangeCursor(e.Location);
                    return true;
                }
                // A move without the left button down means the button was released outside a
                // mouse-up this form saw, so the drag is ended here.
                if (e.Button != MouseButtons.Left) // mouse button released
                {
                    if (ongoingResizingType != AnchorStyles.None)
                    {
                        ongoingResizingType = AnchorStyles.None;
                        Capture = false;
                    }
                    base.OnMouseMove(e);
                    return true;
                }
                switch (ongoingResizingType)
                {
                    case AnchorStyles.None:
                        base.OnMouseMove(e);
                        break;
                    // The new height is the cursor's Y, which works because the client origin is
                    // the window's top edge. The value is clamped to MinimumSize and MaximumSize
                    // when they are set.
                    case AnchorStyles.Bottom:
                        int height = e.Y;
                        if ((MinimumSize != Size.Empty) && (height < MinimumSize.Height))
                        {
                            height = MinimumSize.Height;
                        }
                        else if ((MaximumSize != Size.Empty) && (height > MaximumSize.Height))
                        {
                            height = MaximumSize.Height;
                        }
                        if (height != Height)
                        {
                            Size = new Size(Width, height);
                        }
                        break;
                    case (AnchorStyles.Right | AnchorStyles.Bottom):
                        // Width and height each follow the cursor minus the press offset and are
                        // clamped separately, so one axis can stop at a limit while the other
                        // keeps changing.
                        int nwseWidth = e.X - resizingOffset.X;
                        if ((MinimumSize != Size.Empty) && (nwseWidth < MinimumSize.Width))
                        {
                            nwseWidth = MinimumSize.Width;
                        }
                        else if ((MaximumSize != Size.Empty) && (nwseWidth > MaximumSize.Width))
                        {
                            nwseWidth = MaximumSize.Width;
                        }
                        int nwseHeight = e.Y - resizingOffset.Y;
                        if ((MinimumSize != Size.Empty) && (nwseHeight < MinimumSize.Height))
                        {
                            nwseHeight = MinimumSize.Height;
                        }
                        else if ((MaximumSize != Size.Empty) && (nwseHeight > MaximumSize.Height))
                        {
                            nwseHeight = MaximumSize.Height;
                        }
                        if ((Width != nwseWidth) || (Height != nwseHeight))
                        {
                            Size = new Size(nwseWidth, nwseHeight);
                        }
                        break;
                    // For example, pressing at client (100,200) and moving the cursor to screen
                    // (500,600) places the form at (400,400), so the pressed point stays under the
                    // cursor.
                    case (AnchorStyles.Top | AnchorStyles.Left):
                        Point screenMouseLocation = PointToScreen(e.Location);
                        var point = new Point(screenMouseLocation.X - resizingStart.X, screenMouseLocation.Y - resizingStart.Y);
                        SetLocation(point);
                        break;
                }
            }
            catch
            {
                return true;
            }
            // A drag was applied, so the caller does not forward the event.
            return false;
        }

        /// <summary>
        /// When a shortcut matches an enabled control, its protected OnClick is called through
        /// reflection, as if the user had clicked it, and the key is treated as handled.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            try
            {
                Control control = GetShortcutTarget(keyData);
                if ((control != null) && control.Enabled)
                {
                    Control activeControl = ActiveControl;
                    // While a TextBox has focus, a shortcut fires only when Control or Alt is held,
                    // so ordinary typing keeps its meaning.
                    if ((activeControl == null) || !(activeControl is TextBox) || ((keyData & (Keys.Control | Keys.Alt)) != Keys.None))
                    {
                        var onClickMethodInfo = control.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                        if (onClickMethodInfo != null)
                        {
                            onClickMethodInfo.Invoke(control, new object[] { EventArgs.Empty });
                        }
                        // Reports the key as handled even when the control type has no OnClick
                        // method.
                        return true;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Reached when no shortcut applies or a failure was swallowed above, leaving normal
            // dialog-key handling in place.
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!IsDisposed && Created)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Scales the 96-DPI base sizes by the factor Windows Forms passes in. For example, a
        /// factor of 1.5 gives a 4 px grip (4.5 truncated), a 24 px corner grip and a 37 px title
        /// bar from 25.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            try
            {
                // The designer keeps unscaled values; only the base scaling still runs.
                if (!DesignMode)
                {
                    if (specified.HasFlag(BoundsSpecified.Width))
                    {
                        // X
                        gripSize = (int)(GripSize96Dpi * factor.Width);
                        bottomRightGripSize = (int)(BottomRightGripSize96Dpi * factor.Width);
                        titleBarAlignLeftOffset = (int)(titleBarAlignLeftOffset * factor.Width);

                        // Written into static fields, so every XForm reads the factors of the most
                        // recently scaled form.
                        scaleFactorSystem.Width = factor.Width;
                        scaleFactor.Width = factor.Width;
                    }
                    if (specified.HasFlag(BoundsSpecified.Height))
                    {
                        // Y
                        titleBarRect = new Rectangle(0, 0, ClientSize.Width, (int)(titleBarHeight96Dpi * factor.Height));
                        topGridAdd = (int)(topGridAdd * factor.Height);

                        scaleFactorSystem.Height = factor.Height;
                        scaleFactor.Height = factor.Height;
                    }
                }
                base.ScaleControl(factor, specified);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Limits maximizing to the working area of the screen the form is on, so a borderless
        /// maximized window leaves uncovered the screen area outside the working area.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (DesignMode)
            {
                return;
            }
            try
            {
                Screen screen = Screen.FromControl(this);
                System.Drawing.Rectangle bounds = screen.Bounds;
                System.Drawing.Rectangle workingArea = screen.WorkingArea;
                // When the working area fills the whole screen, the limits are cleared and default
                // maximizing applies.
                if (bounds == workingArea)
                {
                    MaximizedBounds = System.Drawing.Rectangle.Empty;
                    MaximumSize = System.Drawing.Size.Empty;
                }
                else
                {
                    // MaximizedBounds is relative to the screen's origin. For example, a screen at
                    // (1920,0,1920,1080) with working area (1920,0,1920,1040) gives
                    // (0,0,1920,1040), and MaximumSize also caps manual resizing at 1920x1040.
                    MaximizedBounds = new Rectangle(workingArea.X - bounds.X, workingArea.Y - bounds.Y, workingArea.Width, workingArea.Height);
                    MaximumSize = MaximizedBounds.Size;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Every size or state change passes through here; it rebuilds all hit rectangles, moves
        /// the title-bar buttons, raises WindowStateChanged and repaints at once.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            try
            {
                int width = Width;
                int height = Height;

                // Starting at -1 and adding one pixel of width lets the bar reach past the left
                // and right edges.
                titleBarRect = new Rectangle(-1, -1, width + 1, titleBarRect.Height);
                leftGrip = new Rectangle(-1, -1, gripSize, height);
                rightGrip = new Rectangle(width - gripSize, -1, gripSize, height);
                topGrip = new Rectangle(-1, -1, width, gripSize - 1);
                topGrip2 = new Rectangle(-1, -1, width, gripSize + topGridAdd);
                bottomGrip = new Rectangle(-1, height - gripSize, width, gripSize);
                // For example, a 856x577 form with a 16 px corner grip gives a grip square at
                // (840,561) that is 16 wide and 16 high.
                bottomRightGrip = new Rectangle(width - bottomRightGripSize,
                    height - bottomRightGripSize,
                    bottomRightGripSize, bottomRightGripSize);

                UpdateTitleBarButtonsPositions();

                // The previous state is updated only when a handler is attached, so the old state
                // reported is the one seen at the last raised event.
                if ((WindowStateChangedPrivate != null) && (oldWindowState != WindowState))
                {
                    WindowStateChangedPrivate(this, new XWindowsStateChangedEventArgs(oldWindowState, WindowState));
                    oldWindowState = WindowState;
                }
                // Refresh paints right away, so the grips and title bar follow the new size during
                // a live drag.
                Refresh();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only the title bar is repainted, because activation changes only its background color.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (!IsDisposed && Created)
            {
                Invalidate(titleBarRect);
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (!IsDisposed && Created)
            {
                Invalidate(titleBarRect);
            }
        }

        /// <summary>
        /// Swallows any failure in base handle creation, so the form keeps running even if handle
        /// creation setup fails.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                base.OnHandleCreated(e);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The key hook exists only for forms that can maximize. Shift+Left and Shift+Right are
        /// registered with IDs 0 and 1, and both call OnHotKey.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                if (MaximizeBox)
                {
                    keyInterceptor = new XKeyInterceptorViaHook { HotKey = new HotKeyDel(OnHotKey) };
                    keyInterceptor.RegisterHotKey(0, Keys.Left | Keys.Shift, true);
                    keyInterceptor.RegisterHotKey(1, Keys.Right | Keys.Shift, true);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Each part is painted only when the invalid area touches it. A failure while painting is
        /// swallowed, so the rest of the form still appears.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                Rectangle clipRectangle = e.ClipRectangle;
                Graphics graphics = e.Graphics;
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // The corner grip is not tested on its own because it lies over the right and
                // bottom grips, which make PaintGrips run.
                if (clipRectangle.IntersectsWith(leftGrip) || clipRectangle.IntersectsWith(rightGrip) ||
                    clipRectangle.IntersectsWith(topGrip) || clipRectangle.IntersectsWith(bottomGrip))
                {
                    PaintGrips(graphics);
                }
                if (clipRectangle.IntersectsWith(titleBarRect))
                {
                    PaintTitleBar(graphics);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The title bar is invalidated before any drag starts; the base handler runs only when no
        /// drag began.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Invalidate(titleBarRect);
            if (OnMouseDownInternal(e))
            {
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (OnMouseMoveInternal(e))
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Restores the default cursor, because ChangeCursor runs only while the mouse is over the
        /// form.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                Cursor = Cursors.Default;
            }
            catch (System.Exception)
            {
            }
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Ends any move or resize and releases the capture taken in OnMouseDownInternal.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (ongoingResizingType != AnchorStyles.None)
            {
                ongoingResizingType = AnchorStyles.None;
                Capture = false;
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// A left double-click on the title bar clicks the maximize button, but only for sizable
        /// forms.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if ((e.Button == MouseButtons.Left) && sizable)
            {
                Rectangle rectangle;
                if (WindowState == FormWindowState.Normal)
                {
                    // In the Normal state the area starts below the top grip, so double-clicking
                    // the top resize edge does nothing. With topGrip at y -1 and height 2, the
                    // area starts at y 1.
                    rectangle = new Rectangle(titleBarRect.X, topGrip.Y + topGrip.Height,
                        titleBarRect.Width, titleBarRect.Height - (topGrip.Y + topGrip.Height));
                }
                else
                {
                    rectangle = titleBarRect;
                }
                if (rectangle.Contains(e.Location))
                {
                    TitleBarMaximizeButton.PerformClick();
                }
            }
        }

        /// <summary>
        /// A docked StatusStrip covers the bottom edge and its corner grip, so its mouse events are
        /// routed into the form's drag logic.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is StatusStrip)
            {
                e.Control.MouseMove += new MouseEventHandler(Status_MouseMove);
                e.Control.MouseDown += new MouseEventHandler(Status_MouseDown);
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control is StatusStrip)
            {
                // Removing a new delegate works because delegates for the same target and method
                // compare equal.
                e.Control.MouseMove -= new MouseEventHandler(Status_MouseMove);
                e.Control.MouseDown -= new MouseEventHandler(Status_MouseDown);
            }
        }

        /// <summary>
        /// Takes over the non-client area so the whole window is client area, and tells Windows
        /// where the painted grips and title bar are. The step string records the last branch
        /// reached and goes into the message of any exception rethrown here.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            string s = "0";
            try
            {
                if (!DesignMode)
                {
                    switch (m.Msg)
                    {
                        // Returning without base processing makes the client area cover the whole
                        // window, including the frame space that WS_THICKFRAME would reserve.
                        case 0x83: // WM_NCCALCSIZE
                            s = "1";
                            return;
                        // Reporting success without default processing keeps Windows from drawing
                        // its own non-client frame on activation changes.
                        case 0x86: // WM_NCACTIVATE
                            s = "2";
                            m.Result = new IntPtr(1);
                            return;
                        // The hit point comes in screen coordinates in LParam and is converted to
                        // client coordinates. The corner is tested before the edges, so the corner
                        // wins where grips overlap.
                        case 0x84: // WM_NCHITTEST
                            {
                                s = "3 m.LParam=" + m.LParam.ToInt64();
                                Point s1 = NativeMethods.GetPoint(m.LParam);
                                Point screenP = PointToClient(s1);
                                if (sizable)
                                {
                                    s = "5";
                                    if (bottomRightGrip.Contains(screenP))
                                    {
                                        m.Result = new IntPtr(17); // HTBOTTOMRIGHT
                                        return;
                                    }
                                    if (leftGrip.Contains(screenP))
                                    {
                                        m.Result = new IntPtr(10); // HTLEFT
                                        return;
                                    }
                                    if (rightGrip.Contains(screenP))
                                    {
                                        m.Result = new IntPtr(11); // HTRIGHT
                                        return;
                                    }
                                    if (topGrip.Contains(screenP))
                                    {
                                        m.Result = new IntPtr(12); // HTTOP
                                        return;
                                    }
                                    if (bottomGrip.Contains(screenP))
                                    {
                                        m.Result = new IntPtr(15); // HTBOTTOM
                                        return;
                                    }
                                }
                                s = "6";
                                // Returning caption for the title bar lets Windows do the dragging
                                // there; points elsewhere fall through to base processing.
                                if (titleBarRect.Contains(screenP))
                                {
                                    s = "7";
                                    m.Result = new IntPtr(2); // HTCAPTION
                                    return;
                                }
                                break;
                            }
                        // A close command releases any mouse capture before closing the form, and
                        // base processing is skipped.
                        case 0x112: // WM_SYSCOMMAND
                            s = "8";
                            int command = (int)m.WParam;
                            if (0xF060 == command) // SC_CLOSE
                            {
                                s = "9";
                                NativeMethods.ReleaseCapture();
                                Close();
                                return;
                            }
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new System.ApplicationException("Issue in XForm.WndProc at step " + s, ex);
            }
            base.WndProc(ref m);
        }

        /// <summary>Updates the position of the buttons in the title bar.</summary>
        /// <remarks>This method is supposed to be called when the window is resized.</remarks>
        protected virtual void UpdateTitleBarButtonsPositions()
        {
            // For example, with a client width of 856 and 18 px buttons: close at x 832, maximize
            // at 811 and minimize at 790, each 3 px apart and at y 3.
            TitleBarCloseButton.Location = new Point(ClientSize.Width - TitleBarCloseButton.Width - 6, 3);
            TitleBarMaximizeButton.Location = new Point(TitleBarCloseButton.Location.X - TitleBarMaximizeButton.Width - 3, TitleBarCloseButton.Location.Y);
            TitleBarMinimizeButton.Location = new Point(TitleBarMaximizeButton.Location.X - TitleBarMinimizeButton.Width - 3, TitleBarCloseButton.Location.Y);
        }

        /// <summary>Moves the window to the specified location, possibly applying some position fixes (snap to other windows) to it.</summary>
        /// <param name="newLocation">Location to set.</param>
        protected void SetLocation(Point newLocation)
        {
            // Snapping needs the screen rectangles of the other windows; with null, the location
            // is set unchanged.
            Rectangle[] allWindowsRects = GetAllOSWindowsRects();
            if (allWindowsRects != null)
            {
                // Snapping distance in pixels. A window counts only if its rectangle, grown by
                // this amount, meets the new rectangle.
                const int offset = 10;
                var newRect = new Rectangle(newLocation, Size);
                foreach (Rectangle rectangle in allWindowsRects)
                {
                    if (Rectangle.Inflate(rectangle, offset, offset).IntersectsWith(newRect))
                    {
                        // Only the form's left and top edges are compared. The first matching edge
                        // wins and ends the loop, so at most one axis snaps per move. For example,
                        // a window spanning X 300 to 800 and a new X of 806 gives |800 - 806| = 6,
                        // which snaps X to 800.
                        if (Math.Abs(rectangle.X - newLocation.X) < offset)
                        {
                            newLocation = new Point(rectangle.X, newLocation.Y);
                            break;
                        }
                        if (Math.Abs((rectangle.X + rectangle.Width) - newLocation.X) < offset)
                        {
                            newLocation = new Point(rectangle.X + rectangle.Width, newLocation.Y);
                            break;
                        }
                        if (Math.Abs(rectangle.Y - newLocation.Y) < offset)
                        {
                            newLocation = new Point(newLocation.X, rectangle.Y);
                            break;
                        }
                        if (Math.Abs((rectangle.Y + rectangle.Height) - newLocation.Y) < offset)
                        {
                            newLocation = new Point(newLocation.X, rectangle.Y + rectangle.Height);
                            break;
                        }
                    }
                }
            }
            Location = newLocation;
        }

        /// <summary>
        /// Collects the screen rectangles of visible windows that are not minimized or maximized,
        /// that do not belong to this application's forms, and that are on top at their own
        /// top-left corner.
        /// </summary>
        private static Rectangle[] GetAllOSWindowsRectsInternal()
        {
            // PlatformID values above Win32NT are the non-Windows and CE platforms, where these
            // native calls are not used and no snapping happens.
            if (System.Environment.OSVersion.Platform > PlatformID.Win32NT)
            {
                return null;
            }

            var windowsRects = new List<Rectangle>(50);

            // EnumWindows delegate
            NativeMethods.EnumWindowsProc filter = (hwnd, lparam) =>
            {
                // Returning true from the callback keeps the enumeration going; each filter below
                // skips one window, not the rest.
                if (!NativeMethods.IsWindowVisible(hwnd) || NativeMethods.IsIconic(hwnd) || NativeMethods.IsZoomed(hwnd))
                {
                    return true;
                }

                NativeMethods.RECT r;
                if (!NativeMethods.GetWindowRect(hwnd, out r))
                {
                    return true;
                }

                // Skips this application's own windows, including the form being moved.
                // InvokeRequired excludes forms on other threads, whose Handle must not be read
                // here.
                foreach (Form openForm in Application.OpenForms)
                {
                    if (!openForm.InvokeRequired && (openForm.Handle == hwnd))
                    {
                        return true;
                    }
                }

                // A window whose top-left corner is covered by another window is left out.
                IntPtr windowUnderThisWindow = NativeMethods.WindowFromPoint(r.left, r.top);
                if (hwnd != windowUnderThisWindow)
                {
                    return true;
                }

                // Converts the native left/top/right/bottom edges into a width and height.
                var rect = new Rectangle(r.left, r.top, r.right - r.left, r.bottom - r.top);
                windowsRects.Add(rect);
                return true;
            };

            // enum all the pointers, invoking the delegate with each as a parameter
            NativeMethods.EnumWindows(filter, 0);

            // turn the list into an array and return it.
            return windowsRects.ToArray();
        }

        /// <summary>
        /// Turns status-strip coordinates into form client coordinates and runs the form's move
        /// logic, so the cursor and drags work over the strip.
        /// </summary>
        private void Status_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // While the form holds capture, the form itself receives the moves, so handling
                // them here too would apply them twice.
                if (Capture)
                {
                    return;
                }
                Point pt = ((Control)sender).PointToScreen(e.Location);
                Point point = PointToClient(pt);
                var newE = new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta);
                OnMouseMoveInternal(newE);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Starts a drag from the status strip in form coordinates; the result is ignored, so the
        /// strip still gets its own mouse-down.
        /// </summary>
        private void Status_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                Point pt = ((Control)sender).PointToScreen(e.Location);
                Point point = PointToClient(pt);
                var newE = new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta);
                OnMouseDownInternal(newE);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Antialiasing is turned off so the thin grip rectangles have sharp edges, and the
        /// caller's mode is restored afterward.
        /// </summary>
        private void PaintGrips(Graphics g)
        {
            SmoothingMode mode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.None;
            using (var b = new SolidBrush(gripperColor))
            {
                g.FillRectangle(b, leftGrip);
                g.FillRectangle(b, rightGrip);
                g.FillRectangle(b, topGrip);
                g.FillRectangle(b, bottomGrip);
                if (sizable)
                {
                    if (Application.RenderWithVisualStyles)
                    {
                        // The visual-style renderer is created on first use and kept for later
                        // paints.
                        if (bottomRightGripRenderer == null)
                        {
                            bottomRightGripRenderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.Status.Gripper.Normal);
                        }
                        bottomRightGripRenderer.DrawBackground(g, bottomRightGrip);
                    }
                    else
                    {
                        // Without visual styles, the classic size grip is drawn in the form's back
                        // color.
                        ControlPaint.DrawSizeGrip(g, BackColor, bottomRightGrip);
                    }
                }
            }
            g.SmoothingMode = mode;
        }

        /// <summary>
        /// Draws the background, a translucent highlight over the top third, then Text and Text2
        /// joined by a separator.
        /// </summary>
        private void PaintTitleBar(Graphics g)
        {
            if (titleBarFont == null)
            {
                return;
            }
            Color tbbc = titleBarBackColor;
            // An inactive form uses the inactive color if one is set, otherwise a lighter shade of
            // the active color. The designer always shows the active color.
            if (!DesignMode && !IsActive())
            {
                if (titleBarBackColorInactive.HasValue)
                {
                    tbbc = titleBarBackColorInactive.Value;
                }
                else
                {
                    tbbc = ControlPaint.Light(tbbc);
                }
            }
            using (var backgroundBrush = new SolidBrush(tbbc))
            {
                g.FillRectangle(backgroundBrush, titleBarRect);
            }
            // The highlight covers the top third of the bar, for example 8 px of a 25 px bar.
            var rect = new Rectangle(titleBarRect.X, titleBarRect.Y, titleBarRect.Width, titleBarRect.Height / 3);
            g.FillRectangle(whiteBar, rect);

            string text = Text;
            SizeF textSize = g.MeasureString(text, titleBarFont, PointF.Empty, stringFormat);
            string text2 = this.text2;
            SizeF text2Size = g.MeasureString(text2, titleBarFont, PointF.Empty, stringFormat);
            string separator = string.Empty;
            SizeF separatorSize = SizeF.Empty;
            // The separator is used only when both texts are non-empty.
            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(this.text2))
            {
                // Windows platform IDs sort below Unix in PlatformID, so Windows gets the shorter
                // separator.
                if ((int)System.Environment.OSVersion.Platform < (int)PlatformID.Unix)
                {
                    separator = "- ";
                }
                else
                {
                    separator = " - ";
                }
                separatorSize = g.MeasureString(separator, titleBarFont, PointF.Empty, stringFormat);
            }
            var totalTitleSize = new SizeF(textSize.Width + separatorSize.Width + text2Size.Width,
                Math.Max(textSize.Height, text2Size.Height));
            // The title may use the client width minus 150 pixels, for example 856 - 150 = 706.
            int avaliableWidth = ClientSize.Width - 150;
            // When Text alone is too wide, nothing is drawn. When Text fits but Text plus Text2
            // does not, only Text is drawn. When all of it fits, all three pieces are drawn.
            if (!(textSize.Width > avaliableWidth))
            {
                if (totalTitleSize.Width > avaliableWidth)
                {
                    if (textSize.Width > 0)
                    {
                        int textX;
                        if (titleBarAlignLeft)
                        {
                            textX = 10 + titleBarAlignLeftOffset;
                        }
                        else
                        {
                            // Centered on Text alone, because Text2 is dropped in this case.
                            textX = (int)((titleBarRect.Width - textSize.Width) / 2);
                        }
                        var textRect = new RectangleF(textX, (titleBarRect.Height - textSize.Height) / 2,
                            titleBarRect.Width, titleBarRect.Height);
                        using (var textBrush = new SolidBrush(textForeColor))
                        {
                            g.DrawString(text, titleBarFont, textBrush, textRect);
                        }
                    }
                }
                else
                {
                    int textX;
                    if (titleBarAlignLeft)
                    {
                        textX = 10 + titleBarAlignLeftOffset;
                    }
                    else
                    {
                        // Centered on the combined width, for example (857 - 300) / 2 = 278 for
                        // 300 px of text on an 857 px bar.
                        textX = (int)((titleBarRect.Width - totalTitleSize.Width) / 2);
                    }
                    // The separator and Text2 are placed right after Text, sharing its top edge.
                    var textRect = new RectangleF(textX, (titleBarRect.Height - totalTitleSize.Height) / 2,
                        textSize.Width, textSize.Height);
                    if (textSize.Width > 0)
                    {
                        using (var textBrush = new SolidBrush(textForeColor))
                        {
                            g.DrawString(text, titleBarFont, textBrush, textRect);
                        }
                    }

                    // The separator is drawn in the Text2 color, not the Text color.
                    using (var textBrush = new SolidBrush(text2ForeColor))
                    {
                        if (separatorSize.Width > 0)
                        {
                            var separatorRect = new RectangleF(textRect.X + textSize.Width, textRect.Y, separatorSize.Width,
                                separatorSize.Height);
                            g.DrawString(separator, titleBarFont, textBrush, separatorRect);
                        }
                        if (text2Size.Width > 0)
                        {
                            var text2Rectangle = new RectangleF(textRect.X + textSize.Width + separatorSize.Width, textRect.Y,
                                text2Size.Width, text2Size.Height);
                            g.DrawString(text2, titleBarFont, textBrush, text2Rectangle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows resize cursors only for the bottom and corner grips, the two that
        /// OnMouseDownInternal can start; every other point gets the default cursor.
        /// </summary>
        private void ChangeCursor(Point mouseLocation)
        {
            if (sizable && (WindowState == FormWindowState.Normal))
            {
                if (bottomRightGrip.Contains(mouseLocation))
                {
                    Cursor = Cursors.SizeNWSE;
                }
                else if (bottomGrip.Contains(mouseLocation))
                {
                    Cursor = Cursors.SizeNS;
                }
                else
                {
                    Cursor = Cursors.Default;
                }
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Handles both registered keys the same way. It acts only when this form is active and
        /// maximized, and it always returns false.
        /// </summary>
        private bool OnHotKey(int id)
        {
            try
            {
                if (!IsActive() || (WindowState != FormWindowState.Maximized))
                {
                    return false;
                }
                // Restores the window first; the timer below maximizes it again 20 ms later.
                WindowState = FormWindowState.Normal;
                var timer = new Timer{Interval = 20};
                timer.Tick += delegate
                {
                    try
                    {
                        // The timer disposes itself on its first tick, so it fires once. The form
                        // is checked again because it may have been closed in the meantime.
                        timer.Dispose();
                        if (Created && !IsDisposed)
                        {
                            WindowState = FormWindowState.Maximized;
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                };
                timer.Start();
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The key hook is released even when finalizing, while fonts, brushes, format and region
        /// are released only on explicit disposal; any failure is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (keyInterceptor != null)
                {
                    keyInterceptor.Dispose();
                    keyInterceptor = null;
                }
                if (disposing)
                {
                    whiteBar?.Dispose();
                    stringFormat?.Dispose();
                    if (titleBarFont != null)
                    {
                        titleBarFont.Dispose();
                        titleBarFont = null;
                    }
                    // The region is disposed and detached so that the form does not keep a
                    // disposed region.
                    if (Region != null)
                    {
                        Region.Dispose();
                        Region = null;
                    }
                }
                if ((disposing && (components != null)))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch
            {
                // Nothing to do here
            }
        }

        /// <summary>
        /// Creates the three title-bar buttons and the base form settings. The button positions set
        /// here are replaced by UpdateTitleBarButtonsPositions on every size change.
        /// </summary>
        private void InitializeComponent()
        {
            TitleBarMinimizeButton = new XTitleBarMinimizeButton();
            TitleBarMaximizeButton = new XTitleBarMaximizeButton();
            TitleBarCloseButton = new XTitleBarCloseButton();
            SuspendLayout();
            // 
            // TitleBarMinimizeButton
            // 
            TitleBarMinimizeButton.BackColor = System.Drawing.Color.Transparent;
            TitleBarMinimizeButton.BorderColor = System.Drawing.Color.FromArgb(140, 255, 255, 255);
            TitleBarMinimizeButton.BorderRadius = 1;
            TitleBarMinimizeButton.Location = new System.Drawing.Point(778, 1);
            TitleBarMinimizeButton.Name = "TitleBarMinimizeButton";
            TitleBarMinimizeButton.Size = new System.Drawing.Size(18, 18);
            TitleBarMinimizeButton.TabIndex = 4;
            // 
            // TitleBarMaximizeButton
            // 
            TitleBarMaximizeButton.BackColor = System.Drawing.Color.Transparent;
            TitleBarMaximizeButton.BorderColor = System.Drawing.Color.FromArgb(140, 255, 255, 255);
            TitleBarMaximizeButton.BorderRadius = 1;
            TitleBarMaximizeButton.Location = new System.Drawing.Point(802, 2);
            TitleBarMaximizeButton.Name = "TitleBarMaximizeButton";
            TitleBarMaximizeButton.Size = new System.Drawing.Size(18, 18);
            TitleBarMaximizeButton.TabIndex = 3;
            // 
            // TitleBarCloseButton
            // 
            TitleBarCloseButton.BackColor = System.Drawing.Color.Transparent;
            TitleBarCloseButton.BorderColor = System.Drawing.Color.FromArgb(140, 255, 255, 255);
            TitleBarCloseButton.BorderRadius = 1;
            TitleBarCloseButton.Location = new System.Drawing.Point(826, 2);
            TitleBarCloseButton.Name = "TitleBarCloseButton";
            TitleBarCloseButton.ShowBordersShadow = false;
            TitleBarCloseButton.Size = new System.Drawing.Size(18, 18);
            TitleBarCloseButton.TabIndex = 2;
            // 
            // XForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(55, 55, 55);
            ClientSize = new System.Drawing.Size(856, 577);
            Controls.Add(TitleBarMinimizeButton);
            Controls.Add(TitleBarMaximizeButton);
            Controls.Add(TitleBarCloseButton);
            DoubleBuffered = true;
            Name = "XForm";
            ResumeLayout(false);
        }
    }
}
