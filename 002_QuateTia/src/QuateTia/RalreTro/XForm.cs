/*
 * Implements a borderless window that draws its own title bar, edge strips and resize grip, and
 * rebuilds native moving, resizing, maximizing and closing on top of them. OnSizeChanged rebuilds
 * a set of rectangles that both WndProc and the mouse overrides use. WndProc maps them to native
 * hit-test codes, while DoMouseDown and DoMouseMove run a manual drag keyed by the anchor field
 * that ends in SetLocation, which snaps to edges of other visible top-level windows. ScaleControl
 * and OnDpiChanged scale the pixel sizes and static factors that layout and painting read. The
 * class also provides a Shortcut extender property, and ProcessDialogKey clicks the bound control
 * through reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms.VisualStyles;
using System.Linq;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// A title bar styled Form.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.ComponentModel.DesignTimeVisible(false)]
    [System.ComponentModel.ProvideProperty("Shortcut", typeof(Control))]
    public class XForm : Form, IExtenderProvider
    {
        #region Constants
        /// <summary>
        /// Unscaled pixel sizes; ScaleControl recomputes borderWidth and titleButtonSize from
        /// these, so repeated scaling of those two doesn't compound.
        /// </summary>
        private const int BORDER_WIDTH = 3;
        private const int TITLE_BUTTON_SIZE = 16;
        private const int GRIPPER_WIDTH = 3;
        #endregion

        #region Static fields

        /// <summary>
        /// Static, so shared by every XForm in the process; only ScaleControl writes it, so it
        /// holds the last auto-scale factor rather than a per-monitor value.
        /// </summary>
        private static SizeF _ScaleFactorSystem = new SizeF(1.0f, 1.0f);
        /// <summary>
        /// Also shared by all forms; ScaleControl writes it, and OnDpiChanged replaces it with the
        /// DpiToScaleFactor of the new DPI. TitleBarHeight divides and multiplies by its Height.
        /// </summary>
        private static SizeF _ScaleFactor = new SizeF(1.0f, 1.0f);
        /// <summary>
        /// Read once from the UI culture of the thread that first touches the type; while true, the
        /// constructor turns on RightToLeft for each new form.
        /// </summary>
        private static bool _RightToLeftDefault;
        /// <summary>
        /// True only while base.OnDpiChanged runs, so UpdateTitleBarButtonsPositions skips the
        /// resize that the DPI change triggers; being static, it applies to any XForm resized
        /// during that window.
        /// </summary>
        private static bool resizingForDpiChange;
        #endregion

        #region Private fields
        /// <summary>
        /// Maps each shortcut key to the control it clicks; SetShortcut keeps each key bound to at
        /// most one control, and Keys.None is never stored.
        /// </summary>
        private readonly Dictionary<Keys, Control> shortcutsV2;
        private int borderWidth = BORDER_WIDTH;
        private int titleButtonSize = TITLE_BUTTON_SIZE;
        private int gripperWidth = GRIPPER_WIDTH;
        /// <summary>
        /// Nearly transparent black (alpha 10) laid over the top third of the title bar by
        /// DrawTitleBar; disposed in Dispose.
        /// </summary>
        private readonly SolidBrush shadowBrush;
        /// <summary>
        /// Used for every MeasureString call in DrawTitleBar; MeasureTrailingSpaces is added in the
        /// constructor so a separator's trailing space counts in its width.
        /// </summary>
        private readonly StringFormat titleBarTextStringFormat;
        private Color gripperColorValue = Color.FromArgb(255, 49, 50, 50);
        private Color titleBarBackColor = Color.FromArgb(255, 55, 55, 55);
        /// <summary>
        /// When null, an inactive title bar uses a lightened TitleBarBackColor instead.
        /// </summary>
        private Color? titleBarBackColorInactive;

        /// <summary>
        /// Shown after the title, joined by a separator, only when the whole line fits; see
        /// DrawTitleBar.
        /// </summary>
        private string text2Value;
        private Color textForeColorValue = Color.White;
        private Color text2ForeColorValue = Color.LightBlue;

        private bool roundBordersValue = true;
        /// <summary>
        /// Unscaled title bar height; the scaled height used for layout and painting lives in
        /// titleBarBounds.Height.
        /// </summary>
        private int titleBarHeightValue = 25;
        /// <summary>
        /// Title bar area in client coordinates, rebuilt on each size change; its height is the
        /// scaled bar height and survives those rebuilds.
        /// </summary>
        private Rectangle titleBarBounds;

        private bool titleBarAlignLeft;
        /// <summary>
        /// Added to the 10 pixel left margin when the title is left aligned; ScaleControl and
        /// OnDpiChanged multiply its current value.
        /// </summary>
        private int titleBarAlignLeftOffsetValue;

        /// <summary>
        /// Null when the font couldn't be created; DrawTitleBar then paints nothing, and
        /// OnDpiChanged reads it to build the scaled font.
        /// </summary>
        private Font titleBarFontValue;
        private float titleBarFontSizeValue = 10.0f;

        /// <summary>
        /// Window state last reported through WindowStateChanged; starts at the enum default,
        /// Normal.
        /// </summary>
        private FormWindowState lastWindowState;

        /// <summary>
        /// By the rectangles OnSizeChanged builds, topBounds is the left strip, leftBounds the
        /// right strip, rightBounds a thin top strip, bottomBounds a wider top strip,
        /// topGripperBounds the bottom strip and bottomRightBounds the square grip in the lower
        /// right corner.
        /// </summary>
        private Rectangle topBounds;
        private Rectangle leftBounds;
        private Rectangle rightBounds;
        private Rectangle topGripperBounds;
        private Rectangle bottomBounds;
        private Rectangle bottomRightBounds;

        /// <summary>
        /// Created on the first paint of a sizable form when visual styles are supported, then
        /// reused.
        /// </summary>
        private VisualStyleRenderer gripperRenderer;
        /// <summary>
        /// Client point where a drag started; during a move the new location is the screen pointer
        /// minus this point.
        /// </summary>
        private Point mouseDown;
        /// <summary>
        /// Press point minus the form size at drag start, usually negative; during a corner resize
        /// the new size is the pointer minus this offset, so the grabbed point keeps its distance
        /// from the corner.
        /// </summary>
        private Point mouseDownTopLeftOffset;
        /// <summary>
        /// Last pointer position seen by DoMouseMove, used to drop repeated move events at the same
        /// point.
        /// </summary>
        private Point locationMouseMove;
        /// <summary>
        /// Drag mode: None when idle, Bottom for a bottom edge resize, Right|Bottom for a corner
        /// resize, Left|Top for a move. DoMouseDown sets it; mouse up, or a move arriving without
        /// the left button, clears it.
        /// </summary>
        private AnchorStyles anchor;
        private bool sizableValue = true;
        /// <summary>
        /// Keyboard hook created in OnLoad when MaximizeBox is set, released in Dispose.
        /// </summary>
        private IKeyInterceptor keyInterceptor;
        /// <summary>
        /// Backing delegate for WindowStateChanged; OnSizeChanged raises it only when it isn't
        /// null.
        /// </summary>
        private event EventHandler<XWindowsStateChangedEventArgs> WindowStateChangedEvent;
        /// <summary>
        /// When set, a left press outside the title bar starts moving the window; see DoMouseDown.
        /// </summary>
        private bool movableFromAnywhere;

        #endregion

        #region Constructor

        /// <summary>
        /// Reads the culture's right-to-left flag once; if reading it throws, the default stays
        /// false.
        /// </summary>
        static XForm()
        {
            try
            {
                _RightToLeftDefault = System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates a new instance of XForm.
        /// </summary>
        public XForm()
        {
            // Runs before the border style is cleared; since RightToLeftDefault is static,
            // changing it affects only forms constructed afterwards.
            if (RightToLeftDefault) this.RightToLeft = RightToLeft.Yes;
            // Set through base because this class hides FormBorderStyle with a getter-only
            // property; with no native border, this class draws and hit-tests the title bar, edges
            // and grip itself.
            base.FormBorderStyle = FormBorderStyle.None;

            //init
            shortcutsV2 = new Dictionary<Keys, Control>();
            // Creates the three title bar buttons that Sizable and UpdateTitleBarButtonsPositions
            // use, so it runs before anything touches them.
            InitializeComponent();
            titleBarTextStringFormat = new StringFormat()
            {
                Alignment = StringAlignment.Center,
            };
            titleBarTextStringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

            this.ForeColor = Color.White;

            this.BackColor = Color.FromArgb(255, 55, 55, 55);
            this.GripperColor = Color.FromArgb(255, 49, 50, 50);             
            // Title bar spans the client width at the unscaled height, 25 by default; ScaleControl
            // and OnSizeChanged later replace it.
            this.titleBarBounds = new Rectangle(0, 0, this.ClientSize.Width, titleBarHeightValue);
            this.titleBarBackColor = Color.FromArgb(255, 49, 50, 50);
            try
            {
                // If construction throws, the field stays null and DrawTitleBar draws nothing in
                // the title bar.
                this.titleBarFontValue = new Font("Open Sans", titleBarFontSizeValue);
            }
            catch (System.Exception)
            {
            }
            this.sizableValue = true;
            this.textForeColorValue = Color.White;
            this.text2ForeColorValue = Color.LightBlue;
            this.shadowBrush = new SolidBrush(Color.FromArgb(10, Color.Black));
            // Top padding is the title bar height minus 2, 23 with the default 25, so docked child
            // controls start just below the bar, overlapping it by two pixels.
            this.Padding = new Padding(0, this.titleBarBounds.Height - 2, 0, 0);
            
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        #endregion


        #region Events

        /// <summary>
        /// Fires when WindowState property changes.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler<XWindowsStateChangedEventArgs> WindowStateChanged
        {
            // Subscriptions go to the private event field, which OnSizeChanged raises on window
            // state changes.
            add { WindowStateChangedEvent += value; }
            remove { WindowStateChangedEvent -= value; }
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the current scale factor.
        /// </summary>
        public static SizeF ScaleFactorSystem { get { return _ScaleFactorSystem; } }

        /// <summary>
        /// Gets the current scale factor.
        /// </summary>
        public static SizeF ScaleFactor { get { return _ScaleFactor; } }

        /// <summary>
        /// Gets or sets if by default, newly created instances of forms must use right to left layout.
        /// </summary>
        [Browsable(false)]
        public static bool RightToLeftDefault
        {
            get { return _RightToLeftDefault; }
            set { _RightToLeftDefault = value; }
        }

        /// <summary>
        /// Gets or sets the background color for the control.
        /// </summary>
        [DefaultValue(-986896)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Gets or sets form's grippers color (used for resizing).
        /// </summary>
        [Description("Form's grippers color (used for resizing).")]
        [Category("Appearance")]
        [DefaultValue(-13553102)]
        public Color GripperColor
        {
            get { return gripperColorValue; }
            set
            {
                gripperColorValue = value;
                // A repaint is requested only once a handle exists; before that the value is just
                // stored and used by the first paint.
                if (!IsDisposed && Created)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets title bar's height in pixels.
        /// </summary>
        [Category("Appearance")]
        [Description("Title bar's height in pixels.")]
        [DefaultValue(25)]

        public int TitleBarHeight
        {
            get
            {
                // Returns the unscaled height: the scaled pixel height divided by
                // ScaleFactor.Height and truncated. At factor 1.5 a bar 37 pixels tall reports 24,
                // not 25.
                return (int)(titleBarBounds.Height / ScaleFactor.Height);
            }
            set
            {
                titleBarHeightValue = value;
                // Keeps position and width and stores the height scaled by the current factor, so
                // 30 at factor 1.5 gives 45 pixels; OnSizeChanged keeps this height when it
                // rebuilds the rectangle.
                titleBarBounds = new Rectangle(titleBarBounds.X, titleBarBounds.Y, titleBarBounds.Width, (int)(value * ScaleFactor.Height));
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets title bar's bounds.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Rectangle TitleBarRect { get { return titleBarBounds; } }



        /// <summary>
        /// Gets or sets whether title text must be left aligned or centered.
        /// </summary>
        [Description("Indicates whether title text must be left aligned or centered.")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool TitleBarAlignLeft
        {
            get { return titleBarAlignLeft; }
            set
            {
                titleBarAlignLeft = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets offset where to display title text when text is left aligned.
        /// </summary>
        [Description("Offset where to display title text when text is left aligned.")]
        [Category("Appearance")]
        [DefaultValue(0)]
        public int TitleBarAlignLeftOffset
        {
            get { return titleBarAlignLeftOffsetValue; }
            set
            {
                titleBarAlignLeftOffsetValue = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets title bar's background color.
        /// </summary>
        [Category("Appearance")]
        [Description("Title bar's background color.")]
        [DefaultValue(-13553102)]
        public Color TitleBarBackColor
        {
            get { return titleBarBackColor; }
            set
            {
                titleBarBackColor = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets title bar's color when the form is inactive <see cref="F:Control.BackColor"/>.
        /// </summary>
        [Description("Title bar's color when the form is inactive.")]
        [Category("Appearance")]
        [DefaultValue(null)]
        public Color? TitleBarBackColorInactive
        {
            get { return titleBarBackColorInactive; }
            set
            {
                titleBarBackColorInactive = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets title bar's font for displaying <see cref="Form.Text"/> and <see cref="XForm.Text2"/> properties.
        /// </summary>
        [Description("Title bar's font for displaying Text and Text2 properties.")]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Font TitleBarFont
        {
            get { return titleBarFontValue; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The form owns its title bar font: the previous one is disposed here and the
                // current one in Dispose, so a font passed in must not be disposed or shared by
                // the caller.
                if (titleBarFontValue != null)
                    titleBarFontValue.Dispose();
                titleBarFontSizeValue = value.Size;
                titleBarFontValue = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets second text associated with this control (displayed in the tile bar).
        /// </summary>
        [Description("Second text associated with this control (displayed in the tile bar).")]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual string Text2
        {
            get { return text2Value; }
            set
            {
                text2Value = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Color of the title text drawn by DrawTitleBar.
        /// </summary>
        [Category("Appearance")]
        [Description("Color used for painting Text.")]
        [DefaultValue(typeof(Color), "White")]
        public virtual Color TextForeColor
        {
            get { return textForeColorValue; }
            set
            {
                textForeColorValue = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Color of Text2 and of the separator before it in DrawTitleBar.
        /// </summary>
        [Description("Color used for painting Text2.")]
        [DefaultValue(typeof(Color), "LightBlue")]
        [Category("Appearance")]
        public virtual Color Text2ForeColor
        {
            get { return text2ForeColorValue; }
            set
            {
                text2ForeColorValue = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whereas a region must be used to draw a round window.
        /// </summary>
        [Category("Appearance")]
        [Description("Indicates whereas a region must be used to draw a round window.")]
        [DefaultValue(true)]
        public virtual bool RoundBorders
        {
            get { return roundBordersValue; }
            set
            {
                roundBordersValue = value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets the form's border style.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new FormBorderStyle FormBorderStyle { get { return base.FormBorderStyle; } }

        #region Behavior

        /// <summary>
        /// Gets or sets whether the user can resize the form or not.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Indicates whether the user can resize the form or not.")]
        public bool Sizable
        {
            get { return sizableValue; }
            set
            {
                // Also enables or disables the maximize button; the double-click toggle, the
                // resize hit areas and the resize drags check Sizable as well.
                TitleBarMaximizeButton.Enabled = sizableValue= value;
                if (!IsDisposed && Created)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the user can move the window not only via the title bar but from anywhere in the window.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Indicates whether the user can move the window not only via the title bar but from anywhere in the window.")]
        public bool MovableFromAnywhere
        {
            get { return movableFromAnywhere; }
            set
            {
                movableFromAnywhere = value;
            }
        }
        #endregion // Behavior
        #endregion // Properties

        #region Overridden base Properties
        /// <summary>
        /// Gets the required creation parameters when the control handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Adds the system menu and thick frame styles although the border style is None;
                // WndProc returns early on WM_NCCALCSIZE, so no native frame is reserved or drawn.
                CreateParams cp = base.CreateParams;
                cp.Style |= 0x000C0000; // WS_SYSMENU | WS_THICKFRAME
                // Each box bit follows its property: set when enabled, otherwise cleared with a
                // mask that is the complement of that bit.
                if (MaximizeBox)
                    cp.Style |= 0x00010000; // WS_MAXIMIZEBOX
                else
                    cp.Style &= unchecked((int)0xFFFEFFFF);
                if (MinimizeBox)
                    cp.Style |= 0x00020000; // WS_MINIMIZEBOX
                else
                    cp.Style &= unchecked((int)0xFFFDFFFF);
                return cp;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Indicates whether a control has the focus.
        /// </summary>
        public static bool HasFocus(Control control)
        {
            // A null, disposed or hidden control counts as unfocused even if a child still reports
            // focus; otherwise the search recurses depth first through all descendants and stops
            // at the first focused one.
            if (control == null || control.IsDisposed || !control.Visible)
                return false;
            if (control.Focused)
                return true;
            foreach (Control child in control.Controls)
                if (HasFocus(child))
                    return true;
            return false;
        }

        /// <summary>
        /// Gets rectangles for all the other non-minimized non-maximized OS windows bounds.
        /// </summary>
        [ComVisible(false)]
        public static Rectangle[] GetAllOSWindowsRects()
        {
            try
            {
                // Any exception from the native enumeration becomes null, so callers such as
                // SetLocation treat null as no windows to snap to.
                return GetAllWindowsRectsInternal();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static System.Drawing.Drawing2D.GraphicsPath CreatePath(int width, int height)
        {
            // Each corner arc is drawn inside a 16 by 16 box, so the corner radius is 8; for a 200
            // by 100 path the right arcs start at x 184 and the bottom arcs at y 84. The caller
            // owns and disposes the returned path.
            int radius = 16;
            GraphicsPath gfxPath = new GraphicsPath();
            // Top left arc
            gfxPath.StartFigure();
            gfxPath.AddArc(0, 0, radius, radius, 180, 90);
            // Top right arc
            gfxPath.AddArc(width - radius, 0, radius, radius, 270, 90);
            // Bottom right arc
            gfxPath.AddArc(width - radius, (height - radius), radius, radius, 0, 90);
            // Bottom left arc
            gfxPath.AddArc(0, (height - radius), radius, radius, 90, 90);
            gfxPath.CloseFigure();
            return gfxPath;
        }

        /// <summary>
        /// Gets Bitmap of UAC shield.
        /// </summary>
        public static System.Drawing.Bitmap GetUacShield()
        {
            return NativeMethods.GetUacShield();
        }

        /// <summary>
        /// Gets all open forms assignable to the specified type.
        /// </summary>
        public static List<Form> GetOpenForms(Type type)
        {
            List<Form> list = new List<Form>();
            // Matches the exact type or any derived type, so passing typeof(Form) returns every
            // open form.
            foreach (Form form in Application.OpenForms)
                if (type.IsAssignableFrom(form.GetType()))
                    list.Add(form);
            return list;
        }

        /// <summary>
        /// Gets all open instances of this form's type.
        /// </summary>
        public List<Form> GetOpenForms()
        {
            return GetOpenForms(this.GetType());
        }

        /// <summary>
        /// Indicates whether form or its owner form are active.
        /// </summary>
        public virtual bool IsActive()
        {
            // Walks from the active form up its owner chain: true when this form is active or owns
            // the active form directly or indirectly, such as while a dialog it owns has focus.
            // With no active form it returns false.
            Form activeForm = Form.ActiveForm;
            while (activeForm != null)
            {
                if (activeForm == this)
                    return true;
                activeForm = activeForm.Owner;
            }
            return false;
        }

        /// <summary>
        /// Assigns a keyboard shortcut to the specified control.
        /// </summary>
        public void SetShortcut(Control control, Keys value)
        {
            // Removes the control's previous key and whatever control held the new key, so no key
            // is bound twice; passing Keys.None only clears the control's binding. A control with
            // no shortcut yields Keys.None, which is never stored, so that first removal does
            // nothing.
            Keys key = GetShortcut(control);
            shortcutsV2.Remove(key);
            shortcutsV2.Remove(value);
            if (value != Keys.None)
                shortcutsV2.Add(value, control);
        }
        [DefaultValue(Keys.None), Editor(typeof(ShortcutKeysEditor), typeof(UITypeEditor))]
        public Keys GetShortcut(Control control)
        {
            // Linear search over all bindings; returns the first key bound to this control, or
            // Keys.None.
            if (control == null)
                return Keys.None;
            foreach (KeyValuePair<Keys, Control> pair in shortcutsV2)
                if (pair.Value == control)
                    return pair.Key;
            return Keys.None;
        }
        #endregion

        #region Interface implenetation <IExtenderProvider>
        /// <summary>
        /// Specifies whether this object can provide its extender properties to the specified object.
        /// </summary>
        /// <param name="extendee">The <see cref="System.Object"/> to receive the extender properties.</param>
        /// <returns>true if this object can provide extender properties to the specified object; otherwise, false.</returns>
        public bool CanExtend(object extendee)
        {
            // Offers the Shortcut property to every control except forms and tab controls.
            return extendee is Control && !(extendee is Form) && !(extendee is TabControl) && !(extendee is XTabControl);
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Gets control's shortcut.
        /// </summary>
        internal Control GetShortcutControl(Keys keys)
        {
            // Keys.None is never stored, so it returns null at once, as does any unbound key.
            if (keys == Keys.None)
                return null;

            if (!shortcutsV2.ContainsKey(keys))
                return null;
            else
                return shortcutsV2[keys];
        }

        internal bool DoMouseDown(MouseEventArgs e)
        {
            // Only a left press in Normal state can start a drag. Checks run in order: corner
            // grip, then bottom strip, then, with MovableFromAnywhere, any point outside the title
            // bar; a press on the title bar itself starts no drag here.
            if (e.Button == MouseButtons.Left && this.WindowState == FormWindowState.Normal)
            {
                Point point = e.Location;
                if (this.Sizable)
                {
                    if (bottomRightBounds.Contains(point))
                        anchor = AnchorStyles.Right | AnchorStyles.Bottom;
                    else if (topGripperBounds.Contains(point))
                        anchor = AnchorStyles.Bottom;
                    else if (MovableFromAnywhere && !this.titleBarBounds.Contains(point))
                        anchor = AnchorStyles.Left | AnchorStyles.Top;
                }
                else if (MovableFromAnywhere && !this.titleBarBounds.Contains(point))
                    anchor = AnchorStyles.Left | AnchorStyles.Top;

                // Records the press point, both as a client position for moves and relative to the
                // lower right corner for corner resizes, and captures the mouse so moves outside
                // the window still arrive.
                if (anchor != AnchorStyles.None)
                {
                    mouseDown.X = e.X;
                    mouseDown.Y = e.Y;
                    mouseDownTopLeftOffset.X = e.X - Width;
                    mouseDownTopLeftOffset.Y = e.Y - Height;
                    Capture = true;
                }
            }
            // True when no drag mode is set, telling OnMouseDown to run the base handler; a
            // started drag swallows the press.
            return anchor == AnchorStyles.None;
        }

        internal bool DoMouseMove(MouseEventArgs e)
        {
            try
            {
                // A repeated event at the same point is ignored but reported as unhandled, so base
                // processing still runs.
                if (e.Location == locationMouseMove)
                    return true;
                locationMouseMove = e.Location;
                // Without a drag, a move only updates the cursor over the grip and bottom strip.
                if (anchor == AnchorStyles.None)
                {
                    SetCursor(e.Location);
                    return true;
                }
                if (e.Button == MouseButtons.Left)
                {
                    switch (anchor)
                    {
                        case AnchorStyles.None:
                            base.OnMouseMove(e);
                            break;
                        case AnchorStyles.Bottom:
                            {
                                // Bottom edge resize: the new height is the pointer's client Y,
                                // clamped to the MinimumSize and MaximumSize heights when those
                                // sizes are set; with MinimumSize 300 by 200, a pointer at Y 150
                                // gives height 200.
                                int top = e.Y;
                                if (this.MinimumSize != Size.Empty && top < this.MinimumSize.Height)  top = this.MinimumSize.Height;
                                else if (this.MaximumSize != Size.Empty && top > this.MaximumSize.Height) top = this.MaximumSize.Height;

                                if (Height != top)  Height = top; 
                            }
                            break;
                        case AnchorStyles.Right | AnchorStyles.Bottom:
                            {
                                // Corner resize: pointer minus the press offset. Width 800 pressed
                                // at X 795 gives offset -5; moving to X 850 gives width 855. Each
                                // dimension is clamped on its own, and Size is assigned once so
                                // the form resizes in one step.
                                int width = e.X - mouseDownTopLeftOffset.X;
                                if (this.MinimumSize != Size.Empty && width < this.MinimumSize.Width) width = this.MinimumSize.Width;
                                else if (this.MaximumSize != Size.Empty && width > this.MaximumSize.Width) width = this.MaximumSize.Width;

                                int height = e.Y - mouseDownTopLeftOffset.Y;
                                if (this.MinimumSize != Size.Empty && height < this.MinimumSize.Height) height = this.MinimumSize.Height;
                                else if (this.MaximumSize != Size.Empty && height > this.MaximumSize.Height) height = this.MaximumSize.Height;

                                if (Width != width || Height != height) Size = new Size(width, height);
                            }
                            break;
                        case AnchorStyles.Left | AnchorStyles.Top:
                            // Move: the pointer in screen coordinates minus the client point of
                            // the press. Pressed at (40, 60) with the pointer now at (500, 300),
                            // the proposed location is (460, 240), which SetLocation may then
                            // snap.
                            Point mouseUp = PointToScreen(e.Location);
                            Point formRenameMemory = new Point(mouseUp.X - mouseDown.X, mouseUp.Y - mouseDown.Y);
                            SetLocation(formRenameMemory);
                            break;
                    }
                }
                else
                {
                    // A move without the left button while dragging ends the drag and releases
                    // capture, covering a release this form never saw.
                    if (anchor != AnchorStyles.None)
                    {
                        anchor = AnchorStyles.None;
                        Capture = false;
                    }
                    base.OnMouseMove(e);
                    return true;
                }
                // During a drag it returns false, so the caller skips the base move handler.
                return false;
            }
            catch
            {
                // Any error during the move is swallowed and reported as unhandled.
                return true;
            }
        }
        #endregion // Methods
        #region Methods Overridden
        /// <summary>
        /// Get DPI
        /// </summary>
        protected static float DpiToScaleFactor(int dpi)
        {
            // Maps the listed DPI values to a factor relative to 96; any other value, such as 120,
            // falls back to 1.
            switch (dpi)
            {
                case 96 /*DPI_96*/ : return 1f;
                case 144 /*DPI_144*/ : return 1.5f;
                case 192 /*DPI_192*/ : return 2f;
                case 240 /*DPI_240*/ : return 2.5f;
                case 288 /*DPI_288*/ : return 3f;
                default: return 1f;
            }
            
        }


        /// <summary>
        /// Processes a dialog key.
        /// </summary>
        /// <param name="keyData">The key. </param>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            try
            {
                Control shortcutControl = GetShortcutControl(keyData);
                // A disabled or unbound target leaves the key to base handling.
                if (shortcutControl != null && shortcutControl.Enabled)
                {
                    // do not invoke buttons when focus is in text box
                    Control focused = this.ActiveControl;
                    // In a text box the shortcut still fires when Control or Alt is held.
                    if (focused == null || !(focused is TextBox) || (keyData & (Keys.Control | Keys.Alt)) != Keys.None)
                    {
                        // perform click
                        MethodInfo method = shortcutControl.GetType().GetMethod("OnClick",
                            BindingFlags.NonPublic | BindingFlags.Instance);
                        // OnClick is protected, so it is looked up by reflection on the control's
                        // runtime type and invoked to raise its Click event. The key counts as
                        // handled even when no such method is found.
                        if (method != null)
                            method.Invoke(shortcutControl, new object[] { EventArgs.Empty });
                        return true;
                    }
                }
            }
            catch(Exception)
            {
            }
            // Also reached when the lookup or the click handler throws, since the exception is
            // swallowed.
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The title is painted by DrawTitleBar, so a text change needs a repaint.
            if (!IsDisposed && Created)
                this.Invalidate();
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (DesignMode) return;
            try
            {
                // Recomputes maximize limits for the screen holding the form on every move, so
                // maximizing uses the working area of the current monitor.
                Screen screen = Screen.FromControl(this);
                Rectangle screenBounds = screen.Bounds;
                Rectangle workingArea = screen.WorkingArea;
                if (screenBounds.Equals(workingArea))
                {
                    // When nothing reserves screen space, maximizing uses the defaults and size is
                    // unlimited.
                    MaximizedBounds = Rectangle.Empty;
                    MaximumSize = Size.Empty;
                }
                else
                {
                    // MaximizedBounds is relative to the screen's origin, so the working area is
                    // shifted. A 1920 by 1080 screen at (0, 0) with a 40 pixel bottom bar gives
                    // (0, 0, 1920, 1040). MaximumSize gets the same size, which also caps the drag
                    // resizes in DoMouseMove.
                    MaximizedBounds = new Rectangle(workingArea.X - screenBounds.X, workingArea.Y - screenBounds.Y,
                        workingArea.Width, workingArea.Height);
                    MaximumSize = MaximizedBounds.Size;
                }
            }
            catch(Exception)
            {
            }
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            try
            {
                // In the designer the stored sizes stay unscaled; base scaling still runs.
                if (!DesignMode)
                {
                    if (specified.HasFlag(BoundsSpecified.Width))
                    {
                        // Width factor: border and button size are rebuilt from the constants,
                        // while the alignment offset scales its current value. The static factors
                        // change for every form.
                        borderWidth = (int)(BORDER_WIDTH * factor.Width);
                        titleButtonSize = (int)(TITLE_BUTTON_SIZE * factor.Width);
                        titleBarAlignLeftOffsetValue = (int)(titleBarAlignLeftOffsetValue * factor.Width);
                        _ScaleFactorSystem.Width = factor.Width;
                        _ScaleFactor.Width = factor.Width;
                    }

                    if (specified.HasFlag(BoundsSpecified.Height))
                    {
                        // Height factor: the title bar is rebuilt from the unscaled height at the
                        // client width, so 25 at 1.25 gives 31; gripperWidth scales its current
                        // value.
                        titleBarBounds = new Rectangle(0, 0, this.ClientSize.Width, (int)(titleBarHeightValue * factor.Height));
                        gripperWidth = (int)(gripperWidth * factor.Height);
                        _ScaleFactorSystem.Height = factor.Height;
                        _ScaleFactor.Height = factor.Height;
                    }
                }
                // Exceptions from scaling, including from base, are swallowed.
                base.ScaleControl(factor, specified);
            }
            catch(Exception)
            {
            }
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            // Ratio of new to old DPI, such as 144 / 96 = 1.5; each pixel size the form holds is
            // multiplied by it, so a 25 pixel title bar becomes 37.
            float factor = (float)e.DeviceDpiNew / e.DeviceDpiOld;
            // Absolute factor from the new DPI rather than the ratio, used for both axes.
            _ScaleFactor = new SizeF(DpiToScaleFactor(e.DeviceDpiNew), DpiToScaleFactor(e.DeviceDpiNew));
            borderWidth = (int)(borderWidth * factor);
            titleButtonSize = (int)(titleButtonSize * factor);
            titleBarAlignLeftOffsetValue = (int)(titleBarAlignLeftOffsetValue * factor);
            gripperWidth = (int)(gripperWidth * factor);
            titleBarBounds.Height = (int)(titleBarBounds.Height * factor);
            // New title font at the scaled size; TextBoxes directly on the form also get scaled
            // fonts, and Labels directly on the form have AutoSize turned off.
            titleBarFontValue = new Font(titleBarFontValue.FontFamily, titleBarFontValue.Size * factor);
            this.Controls.OfType<Label>().ToList().ForEach(label => label.AutoSize = false);
            this.Controls.OfType<TextBox>().ToList().ForEach(textBox => textBox.Font = new Font(textBox.Font.FontFamily, textBox.Font.Size * factor));
            // The base call resizes the window, which runs OnSizeChanged; the flag keeps
            // UpdateTitleBarButtonsPositions from moving the buttons during that pass.
            resizingForDpiChange = true;

            base.OnDpiChanged(e);
            resizingForDpiChange = false;

            this.SuspendLayout();
            // Keeps the top padding two pixels below the new title bar height, as the constructor
            // set it.
            this.Padding = new Padding(this.Padding.Left, titleBarBounds.Height - 2, this.Padding.Right, this.Padding.Bottom);
            this.ResumeLayout(false);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            try
            {
                int width = Width;
                int height = Height;
                // Reaches one pixel past the top-left corner and keeps the current scaled height.
                this.titleBarBounds = new Rectangle(-1, -1, width + 1, this.titleBarBounds.Height);
                // Edge strips borderWidth thick, reaching one pixel past the window origin. With
                // width 856, height 577 and borderWidth 3, the bottom strip is (-1, 574, 856, 3)
                // and the right strip is (853, -1, 3, 577).
                this.topBounds = new Rectangle(-1, -1, borderWidth, height);
                this.leftBounds = new Rectangle(width - borderWidth, -1, borderWidth, height);
                this.rightBounds = new Rectangle(-1, -1, width, borderWidth - 1);
                this.bottomBounds = new Rectangle(-1, -1, width, borderWidth + gripperWidth);
                this.topGripperBounds = new Rectangle(-1, height - borderWidth, width, borderWidth);

                // Bottom right button bounds.
                this.bottomRightBounds = new Rectangle(width - titleButtonSize, height - titleButtonSize, titleButtonSize, titleButtonSize);

                // Position title bar buttons
                UpdateTitleBarButtonsPositions();

                // Raised only when a handler is attached and the state differs from the last one
                // reported; lastWindowState advances only when the event fires.
                if (WindowStateChangedEvent != null)
                    if (lastWindowState != WindowState)
                    {
                        WindowStateChangedEvent(this, new XWindowsStateChangedEventArgs(lastWindowState, WindowState));
                        lastWindowState = WindowState;
                    }
                // Repaints synchronously so the borders and title bar match the new size at once.
                this.Refresh();
            }
            catch(Exception)
            {
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Only the title bar depends on activation, since DrawTitleBar picks the inactive
            // color from IsActive.
            if (!IsDisposed && Created)
                this.Invalidate(this.titleBarBounds);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (!IsDisposed && Created)
                this.Invalidate(this.titleBarBounds);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                // Exceptions while the handle is created are swallowed.
                base.OnHandleCreated(e);
            }
            catch(Exception)
            {
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                // A modal dialog whose owner window is topmost becomes topmost too, so it stays
                // above its owner.
                if (this.Modal && !this.TopMost)
                {
                    IntPtr windowHandle = NativeMethods.GetWindow(this.Handle, NativeMethods.GW_OWNER);
                    if (windowHandle != IntPtr.Zero)
                    {
                        int parentTopMost = NativeMethods.GetWindowLong(windowHandle, NativeMethods.GWL_EXSTYLE) & NativeMethods.WS_EX_TOPMOST;
                        int childTopMost = NativeMethods.GetWindowLong(this.Handle, NativeMethods.GWL_EXSTYLE) & NativeMethods.WS_EX_TOPMOST;
                        if (parentTopMost != 0 && childTopMost == 0)
                            this.TopMost = true;
                    }
                }
            }
            catch(Exception)
            {
            }

            try
            {
                // For forms that can be maximized, a keyboard hook registers Shift+Left and
                // Shift+Right; each press calls OnWinUpKeyPress.
                if (MaximizeBox)
                {
                    keyInterceptor = new XKeyInterceptorViaHook() { HotKey = new HotKeyDel(OnWinUpKeyPress) };
                    keyInterceptor.RegisterHotKey(0, Keys.Shift | Keys.Left, true);
                    keyInterceptor.RegisterHotKey(1, Keys.Shift | Keys.Right, true);
                }
            }
            catch(Exception)
            {
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                // Only parts meeting the clip rectangle are redrawn, and painting errors are
                // swallowed.
                Rectangle clipRect = e.ClipRectangle;
                Graphics g = e.Graphics;

                g.SmoothingMode = SmoothingMode.AntiAlias;

                // Draw frame's border and gripper
                if (clipRect.IntersectsWith(this.topBounds) ||
                    clipRect.IntersectsWith(this.leftBounds) ||
                    clipRect.IntersectsWith(this.rightBounds) ||
                    clipRect.IntersectsWith(this.topGripperBounds))
                    DrawBorders(g);

                // Draw title bar and its background
                if (clipRect.IntersectsWith(this.titleBarBounds))
                    DrawTitleBar(g);
            }
            catch(Exception) { 
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Repaints the title bar first; the press reaches the base handler only when
            // DoMouseDown starts no drag.
            Invalidate(this.titleBarBounds);
            if (DoMouseDown(e))
                base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // DoMouseMove returns true when the move isn't consumed by a drag.
            if (DoMouseMove(e))
                base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                // Resets any resize cursor SetCursor set.
                Cursor = Cursors.Default;
            }
            catch(Exception) { 
            }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Ends any drag and releases the capture DoMouseDown took.
            if (anchor != AnchorStyles.None)
            {
                anchor = AnchorStyles.None;
                Capture = false;
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Only a left double-click on a sizable form toggles maximize.
            if (e.Button != MouseButtons.Left || !this.Sizable)
                return;
            Rectangle titleBarDoWindowStateChangeBounds;
            // In Normal state the thin top strip is left out. With borderWidth 3 that strip is
            // (-1, -1, width, 2), so the toggle area starts at Y 1 and is one pixel shorter than
            // the title bar.
            if (this.WindowState == FormWindowState.Normal)
                titleBarDoWindowStateChangeBounds = new Rectangle(titleBarBounds.X, rightBounds.Y + rightBounds.Height,
                    titleBarBounds.Width, titleBarBounds.Height - (rightBounds.Y + rightBounds.Height));
            else
                titleBarDoWindowStateChangeBounds = titleBarBounds;
            // Clicking the maximize button performs the actual state change.
            if (titleBarDoWindowStateChangeBounds.Contains(e.Location)) TitleBarMaximizeButton.PerformClick();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Status strips forward their moves and presses, translated to form coordinates, so a
            // press over a strip along the bottom can still start a resize or move.
            if (e.Control is StatusStrip)
            {
                e.Control.MouseMove += new MouseEventHandler(Control_MouseMove);
                e.Control.MouseDown += new MouseEventHandler(Control_MouseDown);
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control is StatusStrip)
            {
                // A new delegate over the same method and target equals the one added in
                // OnControlAdded, so this detaches it.
                e.Control.MouseMove -= new MouseEventHandler(Control_MouseMove);
                e.Control.MouseDown -= new MouseEventHandler(Control_MouseDown);
            }
        }
        protected override void WndProc(ref Message m)
        {
            // Records the branch reached, so a failure is rethrown with that step in its message.
            string step = "0";
            try
            {
                // In the designer every message goes straight to base processing.
                if (!DesignMode)
                    switch (m.Msg)
                    {
                        // Goes on to base processing like any unlisted message.
                        case 0x0085:// WM_NCPAINT

                            break;
                        case 0x0083:// WM_NCCALCSIZE	
                            // Returns without base processing and with a zero result, so no
                            // non-client area is reserved and the client area fills the window.
                            step = "1";
                            return;
                        case 0x0086:// WM_NCACTIVATE
                            step = "2";
                            // Reports the activation change as handled without letting default
                            // processing redraw a native frame.
                            m.Result = new IntPtr(1);
                            return;
                        case 0x0084:// WM_NCHITTEST
                            step = "3 m.LParam=" + m.LParam.ToInt64();
                            // The message carries screen coordinates; they are turned into client
                            // coordinates to match the rectangles from OnSizeChanged.
                            Point pt_screen = NativeMethods.GetPoint(m.LParam);
                            Point pt_window = PointToClient(pt_screen);
                            // The corner grip is tested first so it wins where it overlaps the
                            // strips; each match returns that rectangle's fixed hit-test code so
                            // Windows runs the resize. Non-sizable forms skip all edges.
                            if (Sizable)
                            {
                                step = "5";
                                if (bottomRightBounds.Contains(pt_window))
                                {
                                    m.Result = new IntPtr(17);
                                    return;
                                }
                                else if (topBounds.Contains(pt_window))
                                {
                                    m.Result = new IntPtr(10);
                                    return;
                                }
                                else if (leftBounds.Contains(pt_window))
                                {
                                    m.Result = new IntPtr(11);
                                    return;
                                }
                                else if (rightBounds.Contains(pt_window))
                                {
                                    m.Result = new IntPtr(12);
                                    return;
                                }
                                else if (topGripperBounds.Contains(pt_window))
                                {
                                    m.Result = new IntPtr(15);
                                    return;
                                }
                            }
                            step = "6";
                            // The title bar returns its own code; any other point goes on to base
                            // processing.
                            if (titleBarBounds.Contains(pt_window))
                            {
                                step = "7";
                                m.Result = new IntPtr(2);
                                return;
                            }
                            break;
                        case 0x112: // WM_SYSCOMMAND
                            step = "8";
                            // A close command releases mouse capture, closes the form and is not
                            // passed on to base.
                            if ((int)m.WParam == 61536/*SC_CLOSE*/)
                            {
                                step = "9";
                                NativeMethods.ReleaseCapture();
                                Close();
                                return;
                            }
                            break;
                    }
            }
            catch (Exception ex)
            {
                // Any failure while handling a message is rethrown with the step reached, and base
                // processing is skipped for that message.
                throw new ApplicationException("Issue in XForm.WndProc at step " + step, ex);
            }
            base.WndProc(ref m);
        }
        #endregion // Methods Overridden

        #region Other Methods Virtual
        protected virtual void UpdateTitleBarButtonsPositions()
        {
            if (!resizingForDpiChange)
            {
                // Close sits 6 pixels from the right, centered in the title bar but at least 3
                // from the top; maximize and minimize follow leftward with 3 pixel gaps. With
                // client width 856, 18 pixel buttons and a 25 pixel bar: close at (832, 3),
                // maximize (811, 3), minimize (790, 3).
                this.TitleBarCloseButton.Location = new Point(this.ClientSize.Width - TitleBarCloseButton.Width - 6, Math.Max(3, (titleBarBounds.Height - TitleBarCloseButton.Height) / 2));
                this.TitleBarMaximizeButton.Location = new Point(this.TitleBarCloseButton.Location.X - TitleBarMaximizeButton.Width - 3, TitleBarCloseButton.Location.Y);
                this.TitleBarMinimizeButton.Location = new Point(this.TitleBarMaximizeButton.Location.X - TitleBarMinimizeButton.Width - 3, TitleBarCloseButton.Location.Y);
            }
        }
        #endregion // Methods virtual

        #region Other Methods
        /// <summary>
        /// Sets form's location optimized for multiple monitors: allows joining screens by simply sticking to screens edges.
        /// </summary>
        protected void SetLocation(Point newLocation)
        {
            // Without window rectangles the proposed location is used unchanged.
            System.Drawing.Rectangle[] windowRects = GetAllOSWindowsRects();
            if (windowRects != null)
            {
                const int TOLERANCE = 10;
                // Only the form's top-left corner is compared with the other windows' edges; the
                // form's size is used only for the overlap test.
                var formRect = new Rectangle(newLocation, Size);
                foreach (var windowRect in windowRects)
                {
                    // Windows within 10 pixels count as near. The first edge within tolerance wins
                    // and ends the search: for a window spanning X 500 to 900, a proposed X of 905
                    // snaps the form's left edge to 900.
                    var inflatedWindowRect = Rectangle.Inflate(windowRect, TOLERANCE, TOLERANCE);
                    if (inflatedWindowRect.IntersectsWith(formRect))
                    {
                        // Left window edge
                        if (Math.Abs(windowRect.X - newLocation.X) < TOLERANCE)
                        {
                            newLocation = new Point(windowRect.X, newLocation.Y);
                            break;
                        }
                        // Right window edge
                        if (Math.Abs(windowRect.X + windowRect.Width - newLocation.X) < TOLERANCE)
                        {
                            newLocation = new Point(windowRect.X + windowRect.Width, newLocation.Y);
                            break;
                        }
                        // Top window edge
                        if (Math.Abs(windowRect.Y - newLocation.Y) < TOLERANCE)
                        {
                            newLocation = new Point(newLocation.X, windowRect.Y);
                            break;
                        }
                        // Bottom window edge
                        if (Math.Abs(windowRect.Y + windowRect.Height - newLocation.Y) < TOLERANCE)
                        {
                            newLocation = new Point(newLocation.X, windowRect.Y + windowRect.Height);
                            break;
                        }
                    }
                }
            }
            Location = newLocation;
        }
        #endregion // Other Methods

        #region Private Methods

        static Rectangle[] GetAllWindowsRectsInternal()
        {
            // Platform values above Win32NT return null, which SetLocation treats as no windows.
            if ((int)Environment.OSVersion.Platform > (int)PlatformID.Win32NT)
                return null;
            var rects = new List<Rectangle>(50);
            // The callback returns true for each window so enumeration always continues; it only
            // decides whether to record the window.
            NativeMethods.EnumWindows(delegate (IntPtr hwnd, int lparam)
            {
                // skip invisible windows
                if (!NativeMethods.IsWindowVisible(hwnd))
                    return true;
                // skip minimized windows
                if (NativeMethods.IsIconic(hwnd))
                    return true;
                // skip maximized windows
                if (NativeMethods.IsZoomed(hwnd))
                    return true;
                // skip OS windows
                NativeMethods.RECT rect;
                // Windows whose rectangle can't be read are skipped.
                if (!NativeMethods.GetWindowRect(hwnd, out rect))
                    return true;
                // skip own form
                foreach (Form form in Application.OpenForms)
                    if (!form.IsDisposed && form.Handle == hwnd)
                        return true;
                // skip invisible parts of OS windows
                IntPtr hwnd2 = NativeMethods.WindowFromPoint(rect.left, rect.top);
                // Keeps a window only when it is the window found at its own top-left corner,
                // which drops windows whose corner another window covers.
                if (hwnd != hwnd2)
                    return true;

                // OK, add rectangle
                var rect2 = new Rectangle(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
                rects.Add(rect2);
                return true;
            }, 0);
            // Rectangles are in screen coordinates, matching Location.
            return rects.ToArray();
        }

        void Control_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // While the form holds capture it gets moves directly, so forwarded ones are
                // dropped.
                if (Capture)
                    return;
                Point pointInScreen = ((Control)sender).PointToScreen(e.Location);
                Point clientPoint = PointToClient(pointInScreen);
                // Re-expresses the event in form client coordinates so DoMouseMove compares it
                // with the form's rectangles.
                MouseEventArgs newMouseEventArgs = new MouseEventArgs(e.Button, e.Clicks, clientPoint.X, clientPoint.Y, e.Delta);
                DoMouseMove(newMouseEventArgs);
            }
            catch(Exception)
            {
            }
        }

        void Control_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                Point loc = ((Control)sender).PointToScreen(e.Location);
                Point clientPoint = PointToClient(loc);
                MouseEventArgs newMouseEventArgs = new MouseEventArgs(e.Button, e.Clicks, clientPoint.X, clientPoint.Y, e.Delta);
                // The result is ignored, so the strip's own press handling goes on unchanged.
                DoMouseDown(newMouseEventArgs);
            }
            catch(Exception)
            {
            }
        }

        void DrawBorders(Graphics g)
        {
            SmoothingMode oldSmoothingMode = g.SmoothingMode;
            // Anti-aliasing is off so the strips fill whole pixels; the caller's mode is restored
            // afterwards.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            SolidBrush brush = new SolidBrush(gripperColorValue);
            try
            {
                g.FillRectangle(brush, this.topBounds);
                g.FillRectangle(brush, this.leftBounds);
                g.FillRectangle(brush, this.rightBounds);
                g.FillRectangle(brush, this.topGripperBounds);

                if (Sizable)
                {
                    // Uses the themed status bar gripper when visual styles are supported, else
                    // the classic size grip drawn over BackColor.
                    if (VisualStyleRenderer.IsSupported)
                    {
                        if (this.gripperRenderer == null)
                            this.gripperRenderer = new VisualStyleRenderer(VisualStyleElement.Status.Gripper.Normal);
                        this.gripperRenderer.DrawBackground(g, this.bottomRightBounds);
                    }
                    else
                        ControlPaint.DrawSizeGrip(g, BackColor, this.bottomRightBounds);
                }
            }
            finally
            {
                if (brush != null)
                    brush.Dispose();
            }
            g.SmoothingMode = oldSmoothingMode;
        }

        void DrawTitleBar(Graphics g)
        {
            // Without a font, no part of the title bar is painted.
            if(titleBarFontValue == null) return;

            Color tempColor = this.titleBarBackColor;
            // In the designer the active color is always used.
            if (!DesignMode && !IsActive())
            {
                if (titleBarBackColorInactive.HasValue)
                    tempColor = titleBarBackColorInactive.Value;
                else
                    tempColor = ControlPaint.Light(tempColor);
            }
            SolidBrush titleBarBackBrush = new SolidBrush(tempColor);
            try
            {
                g.FillRectangle(titleBarBackBrush, this.titleBarBounds);
            }
            finally
            {
                if (titleBarBackBrush != null)
                    titleBarBackBrush.Dispose();
            }
            Rectangle bounds = new Rectangle(titleBarBounds.X, titleBarBounds.Y,
                titleBarBounds.Width, titleBarBounds.Height / 3);
            // Darkens the top third of the bar slightly with the shadow brush.
            g.FillRectangle(shadowBrush, bounds);

            //titile
            var title = this.Text;
            var titleSize = g.MeasureString(title, titleBarFontValue, PointF.Empty, titleBarTextStringFormat);

            //text2
            var text2 = text2Value;
            var text2Size = g.MeasureString(text2, titleBarFontValue, PointF.Empty, titleBarTextStringFormat);

        var separator=string.Empty;
        var separatorSize = System.Drawing.SizeF.Empty;
            // A separator is added only when both texts are non-empty; which of two separator
            // strings is used depends on the platform value.
            if (!String.IsNullOrEmpty(title) && !String.IsNullOrEmpty(text2Value))
            {
            if ((int)Environment.OSVersion.Platform < 4) separator = "- ";
            else separator = " - ";
            separatorSize = g.MeasureString(separator, titleBarFontValue, PointF.Empty, titleBarTextStringFormat);
            }

            SizeF totalSize = new SizeF(titleSize.Width + separatorSize.Width + text2Size.Width, Math.Max(titleSize.Height, text2Size.Height));
            // 150 pixels of the client width are kept for the buttons. If the title alone doesn't
            // fit, nothing is written; if only the full line doesn't fit, the title is drawn
            // alone; otherwise title, separator and Text2 follow in a row. With client width 856
            // the limit is 706.
            if (titleSize.Width <= ClientSize.Width - 150)
            {
                if (totalSize.Width > ClientSize.Width - 150)
                {
                    if (titleSize.Width > 0)
                    {
                        int x;
                        // Left aligned text starts at 10 plus the offset; centered text is placed
                        // by half the spare width, so a 200 pixel title in an 857 pixel bar starts
                        // at 328.
                        if (titleBarAlignLeft) x = 10 + titleBarAlignLeftOffsetValue;
                        else x = (int)((titleBarBounds.Width - titleSize.Width) / 2);
                        var titleRect = new RectangleF(x, (titleBarBounds.Height - titleSize.Height) / 2, titleBarBounds.Width, titleBarBounds.Height);
                        using (var textBrush = new SolidBrush(textForeColorValue))
                            g.DrawString(title, titleBarFontValue, textBrush, titleRect);
                    }
                }
                else
                {
                    int x;
                    if (titleBarAlignLeft) x = 10 + titleBarAlignLeftOffsetValue;
                    else x = (int)((titleBarBounds.Width - totalSize.Width) / 2);
                    // One rectangle is centered for the whole line; separator and Text2 are placed
                    // after the title by measured widths and both use the Text2 color.
                    var totalRect = new RectangleF(x, (titleBarBounds.Height - totalSize.Height) / 2, titleSize.Width, titleSize.Height);
                    if (titleSize.Width > 0)
                    {
                        using (var textBrush = new SolidBrush(textForeColorValue))
                            g.DrawString(title, titleBarFontValue, textBrush, totalRect);
                    }
                    using (var text2Brush = new SolidBrush(text2ForeColorValue))
                    {
                        if (separatorSize.Width > 0)
                        {
                            var separatorRect = new RectangleF(totalRect.X + titleSize.Width, totalRect.Y, separatorSize.Width, separatorSize.Height);
                            g.DrawString(separator, titleBarFontValue, text2Brush, separatorRect);
                        }
                        if (text2Size.Width > 0)
                        {
                            var text2Rect = new RectangleF(totalRect.X + titleSize.Width + separatorSize.Width, totalRect.Y, text2Size.Width, text2Size.Height);
                            g.DrawString(text2, titleBarFontValue, text2Brush, text2Rect);
                        }
                    }
                }
            }
        }

        void SetCursor(Point mouseLocation)
        {
            // Resize cursors show only where DoMouseDown would start a resize: the corner grip and
            // bottom strip of a sizable form in Normal state.
            if (Sizable && this.WindowState == FormWindowState.Normal)
            {
                if (bottomRightBounds.Contains(mouseLocation))
                    this.Cursor = Cursors.SizeNWSE;
                else if (topGripperBounds.Contains(mouseLocation))
                    this.Cursor = Cursors.SizeNS;
                else
                    this.Cursor = Cursors.Default;
            }
            else
            { this.Cursor = Cursors.Default; }
        }

        bool OnWinUpKeyPress(int id)
        {
            try
            {
                // Acts only when this form is active and maximized: it restores the form, then a
                // one-shot 20 ms timer maximizes it again if the form still exists. Every path
                // returns false.
                if (IsActive() && this.WindowState == FormWindowState.Maximized)
                {
                    this.WindowState = FormWindowState.Normal;
                    Timer t = new Timer();
                    t.Interval = 20;
                    t.Tick += delegate (object a, EventArgs b)
                    {
                        try
                        {
                            // The timer disposes itself on its first tick, so it fires only once.
                            t.Dispose();
                            if (Created && !IsDisposed)
                                WindowState = FormWindowState.Maximized;
                        }
                        catch
                        {
                        }
                    };
                    t.Start();
                }
                else
                    return false;
            }
            catch(Exception) { 
            }
            return false;
        }
        #endregion.
        #region Auto generated code
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The keyboard hook is released even when disposing is false, unlike the brush,
                // format, font and region.
                if (keyInterceptor != null)
                {
                    keyInterceptor.Dispose();
                    keyInterceptor = null;
                }
                if (disposing)
                {
                    if (shadowBrush != null)
                        shadowBrush.Dispose();
                    if (titleBarTextStringFormat != null)
                        titleBarTextStringFormat.Dispose();
                    if (titleBarFontValue != null)
                    {
                        titleBarFontValue.Dispose();
                        titleBarFontValue = null;
                    }
                    // Disposes any window region assigned to the form and clears the property.
                    if (Region != null)
                    {
                        Region.Dispose();
                        Region = null;
                    }
                }
                if (disposing && (pm != null))
                    pm.Dispose();
                // Any exception during disposal, including from base, is swallowed.
                base.Dispose(disposing);
            }
            catch { }
        }

        /// <summary>
        /// Component container; Dispose releases it when it isn't null.
        /// </summary>
        private IContainer pm;




        /// <summary>
        /// Builds the three title bar buttons and base form settings; the fixed button positions
        /// set here are replaced by UpdateTitleBarButtonsPositions on each size change.
        /// AutoScaleMode Font lets WinForms call ScaleControl with a font-based factor.
        /// </summary>
        private void InitializeComponent()
        {
            TitleBarMinimizeButton = new XTitleBarMinimizeButton();
            TitleBarMaximizeButton = new XTitleBarMaximizeButton();
            TitleBarCloseButton = new XTitleBarCloseButton();
            SuspendLayout();

            // TitleBarMinimizeButton


            TitleBarMinimizeButton.BackColor = Color.FromArgb(255, 55, 55, 55);
            TitleBarMinimizeButton.BorderColor = Color.FromArgb(140, 255, 255, 255);
            TitleBarMinimizeButton.BorderRadius = 1;
            TitleBarMinimizeButton.Location = new Point(778, 1);
            TitleBarMinimizeButton.Name = "TitleBarMinimizeButton";
            TitleBarMinimizeButton.Size = new Size(18, 18);
            TitleBarMinimizeButton.TabIndex = 4;


            // TitleBarMaximizeButton

            TitleBarMaximizeButton.BackColor = Color.FromArgb(255, 55, 55, 55);
            TitleBarMaximizeButton.BorderColor = Color.FromArgb(140, 255, 255, 255);
            TitleBarMaximizeButton.BorderRadius = 1;
            TitleBarMaximizeButton.Location = new Point(802, 2);
            TitleBarMaximizeButton.Name = "TitleBarMaximizeButton";
            TitleBarMaximizeButton.Size = new Size(18, 18);
            TitleBarMaximizeButton.TabIndex = 3;


            // TitleBarCloseButton

            TitleBarCloseButton.BackColor = Color.FromArgb(255, 55, 55, 55);
            TitleBarCloseButton.BorderColor = Color.FromArgb(140, 255, 255, 255);
            TitleBarCloseButton.BorderRadius = 1;
            TitleBarCloseButton.Location = new Point(826, 2);
            TitleBarCloseButton.Name = "TitleBarCloseButton";
            TitleBarCloseButton.ShowBordersShadow = false;
            TitleBarCloseButton.Size = new Size(18, 18);
            TitleBarCloseButton.TabIndex = 2;

            // XForm

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(255, 55, 55, 55);
            ClientSize = new Size(856, 577);
            Controls.Add(TitleBarMinimizeButton);
            Controls.Add(TitleBarMaximizeButton);
            Controls.Add(TitleBarCloseButton);
            DoubleBuffered = true;
            Name = "XForm";
            ResumeLayout(false);
        }



        #endregion
        #region Fields

        // XForm value
        protected XTitleBarMinimizeButton TitleBarMinimizeButton;
        /// <summary>
        /// Created in InitializeComponent and positioned by UpdateTitleBarButtonsPositions; its
        /// Enabled state follows Sizable, and a title bar double-click clicks it.
        /// </summary>
        protected XTitleBarMaximizeButton TitleBarMaximizeButton;
        protected XTitleBarCloseButton TitleBarCloseButton;
        #endregion
    }
}
