/*
 * Draws and runs a Windows Forms push button that shows an image, text or both, and can act as a
 * split or drop-down button for an attached ContextMenuStrip. Property setters store state and
 * queue a repaint. PaintContent picks a round or a rectangular painter. Each painter layers
 * background, hover, pressed and checked tints, then calls CalculatePositions to lay out image,
 * text and arrow before drawing them and the borders. The drawn image is cached in imageToUse,
 * built lazily by SetImageToUse and cleared when its inputs or the scale change. dropDownRectangle
 * is recomputed on resize and on menu or shape changes, and OnClick and PaintPressed use it to
 * split the surface into a button part and an arrow part.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Obrovio;

/// <summary>
/// Implements IButtonControl so a form can treat it as its default or cancel button: the form
/// reports default status through NotifyDefault and reads DialogResult.
/// </summary>
[ToolboxItem(true)]
[DesignerCategory("QuateTia.RalreTro")]
public class XButton : XButtonBase, IButtonControl
{
    #region Private

    /// <summary>
    /// Image as assigned, treated as sized for 96 DPI; SetImageToUse either scales it or uses its
    /// size as the target size for XAML rendering.
    /// </summary>
    private Image image96Dpi;
    private string imageKey;
    private string imageText;
    /// <summary>
    /// Cached image that is actually painted; null means SetImageToUse rebuilds it during the next
    /// CalculatePositions call.
    /// </summary>
    private Image imageToUse;
    private Color backColor;
    private Color hotColor;
    private bool useMnemonic;
    private Orientation imageAndTextOrientation;
    private XContentAlignment contentAlignement;
    /// <summary>
    /// Shared by PaintText and PaintDropDownArrow; OnForeColorChanged replaces it so it always
    /// matches ForeColor.
    /// </summary>
    private SolidBrush foreBrush;
    /// <summary>
    /// Used both to measure text in CalculatePositions and to draw it in PaintText, so measured and
    /// drawn sizes agree; the mnemonic code changes its HotkeyPrefix at run time.
    /// </summary>
    private StringFormat stringFormat;
    private bool roundBorder;
    private bool check;
    private ContextMenuStrip dropDownMenuStrip;
    private bool dropDownForceDisplay;
    private bool dropDownForceHide;
    private bool dropDownStyle;
    /// <summary>
    /// Area of the drop-down arrow in client coordinates, or Rectangle.Empty when no arrow is
    /// shown.
    /// </summary>
    private Rectangle dropDownRectangle;
    private bool enableSplitterNotButton;
    private bool defaultButton;
    private DialogResult dialogResult;
    private bool useVisualStyleBackColor;
    /// <summary>
    /// Set once the mnemonic activation message has been sent without an exception, so it is sent
    /// at most once.
    /// </summary>
    private bool mnemonicsActivated;
    private bool showUacShield;

    #endregion

    #region Public

    #region Constructor

    public XButton()
    {
        // Selectable lets the button take focus, which OnMouseDown relies on; with
        // StandardDoubleClick off, DoubleClick is not raised unless DoubleClickEnabled turns the
        // style back on.
        SetStyle(ControlStyles.Selectable, true);
        SetStyle(ControlStyles.StandardDoubleClick, false);

        // Text sits at the vertical center of its rectangle and is cut with an ellipsis when
        // CalculatePositions gives it less room than it needs; Hide swallows the ampersand without
        // underlining until Alt or design mode switches it to Show.
        stringFormat = new StringFormat()
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
            HotkeyPrefix = HotkeyPrefix.Hide
        };

        // Transparent makes PaintRectangleContent skip its background fill; HotColor tints the
        // hover, pressed and checked overlays.
        backColor = Color.Transparent;
        hotColor = Color.Orange;
        useMnemonic = true;

        // Built from the inherited ForeColor here and rebuilt in OnForeColorChanged.
        foreBrush = new SolidBrush(ForeColor);

        Size = new Size(61, 61);
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised by the Checked setter only when the value actually changes, before the repaint is
    /// queued.
    /// </summary>
    public event EventHandler CheckedChanged;

    #endregion

    #region Properties

    [Category("Appearance")]
    [DefaultValue(null)]
    public Image Image
    {
        get { return image96Dpi; }
        // Assigning an image discards the cache and turns the shield off, so the next layout
        // rebuilds from this image; like every setter here, it queues a repaint only once the
        // control exists and is not disposed.
        set
        {
            image96Dpi = value;
            imageToUse = null;
            showUacShield = false;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(null)]
    public string ImageKey
    {
        get { return imageKey; }
        set
        {
            // Outside the designer, a non-blank key is checked once the XAML renderer is loaded;
            // an unknown key throws and leaves the previous key and cache unchanged, while blank
            // keys or an unloaded renderer are accepted without a check.
            if (!DesignMode && !string.IsNullOrWhiteSpace(value) &&
                XamlRenderer.IsLoaded && !XamlRenderer.Exists(value))
                throw new NotSupportedException($"'{value}' is not available in XAML resources.");

            imageKey = value;
            imageToUse = null;
            showUacShield = false;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(null)]
    public string ImageText
    {
        get { return imageText; }
        set
        {
            // Only read when SetImageToUse renders a XAML key; the cache is kept here, so a new
            // value takes effect the next time imageToUse is rebuilt.
            imageText = value;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    /// <summary>
    /// Read-only view of the cache; it stays null until the first layout and after any change that
    /// resets it.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Image ImageToUse => imageToUse;

    /// <summary>
    /// Overridden so a text change queues a repaint, and marked visible so the designer shows and
    /// serializes it.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override string Text
    {
        get { return base.Text; }
        set 
        {
            base.Text = value;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(Orientation.Horizontal)]
    public Orientation ImageAndTextOrientation
    {
        get { return imageAndTextOrientation; }
        set
        {
            // Horizontal places the image left of the text and Vertical places it above, as laid
            // out by CalculatePositions.
            imageAndTextOrientation = value;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(XContentAlignment.Center)]
    public XContentAlignment ContentAlignment
    {
        get { return contentAlignement; }
        set
        {
            // Center centers the content group; TopOrLeft pins it to the left or top edge,
            // depending on the orientation.
            contentAlignement = value;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    /// <summary>
    /// Kept in this class's own field instead of base.BackColor, so the change event is raised by
    /// hand for listeners; PaintRoundContent and disabled images use this value.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "Transparent")]
    public Color BackColor
    {
        get { return backColor; }
        set
        {
            backColor = value;

            if (!IsDisposed && Created)
                Invalidate();

            OnBackColorChanged(EventArgs.Empty);
        }
    }

    [Category("Appearance")]
    [DefaultValue(typeof(Color), "Orange")]
    public Color HotColor
    {
        get { return hotColor; }
        set
        {
            hotColor = value;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(true)]
    [Description("Gets or sets a value indicating whether the first character that is preceded by an ampersand (&) is used as the mnemonic key of the control.")]
    public bool UseMnemonic
    {
        get { return useMnemonic; }
        set
        {
            // With mnemonics off, HotkeyPrefix None draws an ampersand literally; with them on,
            // the mnemonic letter is underlined only in the designer or while Alt is held, and
            // otherwise the ampersand is hidden.
            useMnemonic = value;

            if (!useMnemonic)
                stringFormat.HotkeyPrefix = HotkeyPrefix.None;
            else
            {
                // Reads Handle, which creates the window handle if it does not exist yet.
                ActivateMnemonics();

                if (DesignMode || ModifierKeys.HasFlag(Keys.Alt))
                    stringFormat.HotkeyPrefix = HotkeyPrefix.Show;
                else
                    stringFormat.HotkeyPrefix = HotkeyPrefix.Hide;
            }

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    public bool RoundBorder
    {
        get { return roundBorder; }
        set
        {
            // A round border changes both the arrow area and the border paths, so both are rebuilt
            // before the repaint.
            roundBorder = value;
            UpdateDropDownRectangle();
            UpdateBordersPaths();

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    public bool Checked
    {
        get { return check; }
        set
        {
            // Equal values return early, so CheckedChanged fires only on a real change.
            if (check == value)
                return;

            check = value;
            CheckedChanged?.Invoke(this, EventArgs.Empty);

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Specifies whether the control implements the standard DoubleClick behavior.")]
    public bool DoubleClickEnabled
    {
        // Reads and writes the StandardDoubleClick style bit that the constructor turns off.
        get { return GetStyle(ControlStyles.StandardDoubleClick); }
        set { SetStyle(ControlStyles.StandardDoubleClick, value); }
    }

    [Category("Behavior")]
    [DefaultValue(null)]
    [Description("The shortcut menu to display when the user clicks on the button's valid area (the button itself or the arrow).")]
    public ContextMenuStrip DropDownMenuStrip
    {
        get { return dropDownMenuStrip; }
        set
        {
            // The same menu, or a disposed control, is ignored. The VisibleChanged handler moves
            // from the old menu to the new one, so the button repaints whenever its menu opens or
            // closes, which drives the pressed look.
            if (dropDownMenuStrip == value || IsDisposed)
                return;

            if (dropDownMenuStrip != null)
                dropDownMenuStrip.VisibleChanged -= DropDownMenuStrip_VisibleChanged;

            dropDownMenuStrip = value;

            if (dropDownMenuStrip != null)
                dropDownMenuStrip.VisibleChanged += DropDownMenuStrip_VisibleChanged;

            // Attaching or removing a menu adds or removes the arrow area unless a force flag
            // overrides it.
            UpdateDropDownRectangle();

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Force the dropdown icon to be never displayed even if dropDownMenuStrip is set.")]
    public bool DropDownForceDisplay
    {
        get { return dropDownForceDisplay; }
        set
        {
            // By the code in UpdateDropDownRectangle, true keeps the arrow area even with no menu
            // attached.
            dropDownForceDisplay = value;

            UpdateDropDownRectangle();

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Force the display of the dropdown icon even if DropDownMenuStrip is null.")]
    public bool DropDownForceHide
    {
        get { return dropDownForceHide; }
        set
        {
            // By the code in UpdateDropDownRectangle, true removes the arrow area whatever the
            // other settings are, because it is checked first; PaintDropDownArrow also skips
            // drawing.
            dropDownForceHide = value;

            UpdateDropDownRectangle();

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("When DropDownMenuStrip is not null, indicates if the button must behave like a drop down button (true) or like a split button (false).")]
    public bool DropDownStyle
    {
        get { return dropDownStyle; }
        set
        {
            // True makes every left click open the menu; false makes only clicks right of the
            // arrow area's left edge open it, and the rest act as a normal click.
            dropDownStyle = value;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Category("Behavior")]
    [DefaultValue(DialogResult.None)]
    [Description("Specifies identifiers to indicate the return value of a dialog box.")]
    public DialogResult DialogResult
    {
        get { return dialogResult; }
        set
        {
            // Accepts only values from None through No by their numeric value, inclusive; anything
            // else throws before the field changes.
            if (!IsEnumValid((int)value, (int)DialogResult.None, (int)DialogResult.No))
                throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(DialogResult));

            // OnClick copies this value to the owning form's DialogResult.
            dialogResult = value;
        }
    }

    [Category("Behavior")]
    [DefaultValue(0)]
    [Description("Specifies identifiers to indicate the return value of a dialog box.")]
    public bool UseVisualStyleBackColor
    {
        get { return useVisualStyleBackColor; }
        set { useVisualStyleBackColor = value; }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Indicates whether the Windows' UAC shield must be displayed as the buton's image.")]
    public bool ShowUacShield
    {
        get { return showUacShield; }
        set
        {
            showUacShield = value;

            // Setting this to false clears the cache so the normal image is rebuilt. If
            // GetUacShield returns null, nothing changes except the flag.
            if (showUacShield)
            {
                var bmp = XForm.GetUacShield();

                if (bmp != null)
                {
                    // The shield goes straight into the cache so it shows at once; SetImageToUse
                    // also tries it first whenever the cache is empty.
                    imageToUse = bmp;

                    if (!IsDisposed && Created)
                        Invalidate();
                }
            }
            else
            {
                imageToUse = null;

                if (!IsDisposed && Created)
                    Invalidate();
            }
        }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Indicates if only the splitter button must be enabled and not the control itself.")]
    public bool EnableSplitterNotButton
    {
        get { return enableSplitterNotButton; }
        set
        {
            // When set, the main part draws as disabled, ignores clicks and mnemonics and gets no
            // hover tint, while the arrow part still opens the menu.
            enableSplitterNotButton = value;

            if (!IsDisposed && Created)
                Invalidate();
        }
    }

    [Browsable(false)]
    public virtual bool IsDropDownVisible
    {
        // True only while an attached menu is showing; both painters use it to keep the pressed
        // look and highlighted borders.
        get { return dropDownMenuStrip != null && dropDownMenuStrip.Visible; }
    }

    /// <summary>
    /// Changed through NotifyDefault; it repaints only once a handle exists.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    protected internal bool IsDefault
    {
        get { return defaultButton; }
        set
        {
            if (defaultButton == value)
                return;

            defaultButton = value;

            if (IsHandleCreated)
                Invalidate();
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// IButtonControl entry point through which the form tells the button whether it is the
    /// default; exceptions from the setter are swallowed, so this never throws.
    /// </summary>
    public virtual void NotifyDefault(bool value)
    {
        try
        {
            if (IsDefault != value)
                IsDefault = value;
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Lays out one paint pass. It builds the image cache, then returns the image's top-left point,
    /// the text rectangle and the arrow rectangle. Empty outputs mean nothing to draw: PaintText
    /// skips a zero-sized text rectangle, and PaintDropDownArrow skips an empty arrow rectangle.
    /// </summary>
    public void CalculatePositions(Graphics g, out Point imageLocation, out Rectangle textRectangle, out Rectangle dropDownRect)
    {
        imageLocation = Point.Empty;
        textRectangle = Rectangle.Empty;
        dropDownRect = dropDownRectangle;

        // Adjust the image
        SetImageToUse();

        // Layout stops at the arrow's left edge, so content centers in the button part only: for
        // example a 61 px button with the arrow at X 44 lays out in 44 px, and with no arrow the
        // full 61 px is used.
        int width = dropDownRect == Rectangle.Empty ? ClientSize.Width : dropDownRect.X;
        int height = ClientSize.Height;

        if (imageToUse == null && string.IsNullOrEmpty(Text)) return; // Nothing to do 

        // Image only. A 32 px image in a 61 by 61 button gives (61 − 32) / 2 = 14.5, which
        // Math.Round takes to the even value 14, so the image sits at (14, 14); Math.Max holds it
        // at 0 when the image is larger than the area.
        if (imageToUse != null && string.IsNullOrEmpty(Text))
        {
            // There is only the image displayed
            imageLocation = new Point(
                Math.Max(0, (int)(Math.Round((width - imageToUse.Width) / 2f))),
                Math.Max(0, (int)(Math.Round((height - imageToUse.Height) / 2f))));

            // TopOrLeft moves only the axis named by the orientation to 1 px from the edge; the
            // other axis stays centered.
            if (contentAlignement == XContentAlignment.TopOrLeft)
            {
                switch (imageAndTextOrientation)
                {
                    case Orientation.Horizontal:
                        imageLocation.X = 1;
                        break;

                    case Orientation.Vertical:
                        imageLocation.Y = 1;
                        break;
                }
            }
        }
        else if (imageToUse == null && !string.IsNullOrEmpty(Text))
        {
            // There is only the text displayed
            SizeF sz = g.MeasureString(Text, Font, width - 1, stringFormat);

            // Text only. It is measured with the drawing format and at most width − 1 wide, so it
            // wraps inside the area, then it is centered; sizes are rounded up so the drawn text
            // fits its rectangle.
            textRectangle = new Rectangle(
                (int)Math.Round((width - sz.Width) / 2f),
                (int)Math.Round((height - sz.Height) / 2f),
                (int)Math.Ceiling(sz.Width), (int)Math.Ceiling(sz.Height));

            if (contentAlignement == XContentAlignment.TopOrLeft)
            {
                switch (imageAndTextOrientation)
                {
                    case Orientation.Horizontal:
                        textRectangle.X = 1;
                        break;

                    case Orientation.Vertical:
                        textRectangle.Y = 1;
                        break;
                }
            }
        }
        else
        {
            // There is an image and a Text
            SizeF sz;

            // Image and text together: each orientation centers the group or starts it at 5 px,
            // with a 4 px gap between image and text.
            switch (imageAndTextOrientation)
            {
                case Orientation.Horizontal:

                    // imageLocation is still (0, 0) at this point, so the text may use the width
                    // minus the image and 8 px of gaps; a negative result is held at 0.
                    sz = g.MeasureString(Text, Font, Math.Max(0, width - (imageLocation.X + imageToUse.Width + 8)), stringFormat);

                    // Centered, the image, gap and text form a group at least 4 px from the left.
                    // For example, width 100, image 16 and text 40 give (100 − 16 − 40 − 4) / 2 =
                    // 20, so the image is at X 20 and the text at 20 + 16 + 4 = 40, both centered
                    // vertically.
                    if (contentAlignement == XContentAlignment.Center)
                        imageLocation = new Point(
                            Math.Max(4, (int)Math.Round((width - imageToUse.Width - sz.Width - 4) / 2)),
                            (int)Math.Round((height - imageToUse.Height) / 2f));
                    else
                        imageLocation = new Point(5, (int)Math.Round((height - imageToUse.Height) / 2f));

                    textRectangle = new Rectangle(imageLocation.X + imageToUse.Width + 4, (int)Math.Round((height - sz.Height) / 2f),
                        (int)Math.Ceiling(sz.Width), (int)Math.Ceiling(sz.Height));
                    break;

                case Orientation.Vertical:

                    // The text may use the full width; image and text are each centered
                    // horizontally, and the stack is centered vertically with at least 4 px above
                    // it, or starts at 5 px.
                    sz = g.MeasureString(Text, Font, width, stringFormat);

                    if (contentAlignement == XContentAlignment.Center)
                        imageLocation = new Point(
                            (int)Math.Round((width - imageToUse.Width) / 2f),
                            Math.Max(4, (int)Math.Round((height - imageToUse.Height - sz.Height - 4) / 2)));
                    else
                        imageLocation = new Point((int)Math.Round((width - imageToUse.Width) / 2f), 5);

                    // The text starts 4 px below the image.
                    textRectangle = new Rectangle((int)Math.Round((width - sz.Width) / 2f), imageLocation.Y + imageToUse.Height + 4,
                        (int)Math.Ceiling(sz.Width), (int)Math.Ceiling(sz.Height));
                    break;
            }
        }

        // A disabled label of one character is moved 1 px up and left before PaintText draws it in
        // the disabled style.
        if (!Enabled && !enableSplitterNotButton && !string.IsNullOrEmpty(Text) && Text.Length == 1)
        {
            textRectangle.X--;
            textRectangle.Y--;
        }
    }

    /// <summary>
    /// Paints a glossy sphere into clientRectangle as stacked translucent layers: a soft shadow, an
    /// outline, a body gradient lit from the bottom center, a lower glow ellipse, an upper
    /// highlight cap with a white rim, and a bright band along the lower arc. Each layer draws over
    /// the ones before it, so their order sets the look. PaintImage calls it for a round button
    /// that has neither an image nor text.
    /// </summary>
    internal static void DrawOrb(Graphics g, Rectangle clientRectangle, bool selected, bool pressed)
    {
        var clientRect = clientRectangle;
        // clientRect lies 1 px inside the outline and is the base for every arc below.
        clientRect.Inflate(-1, -1);
        var shadowRect = clientRectangle;
        // The shadow is shifted 1 px right and down and grown by 2 px on each side, so it shows
        // past the orb's lower-right edge.
        shadowRect.Offset(1, 1);
        shadowRect.Inflate(2, 2);
        Color backgroundColor = Color.FromArgb(int.Parse("7C8CA4", System.Globalization.NumberStyles.HexNumber));
        Color shadowColor = Color.FromArgb(int.Parse("99ABC6", System.Globalization.NumberStyles.HexNumber));
        Color highlightCenterColor = Color.White;
        Color highlightOuterColor = Color.White;


        using (var shadowPath = new System.Drawing.Drawing2D.GraphicsPath())
        {
            shadowPath.AddEllipse(shadowRect);
            using (var shadowBrush = new System.Drawing.Drawing2D.PathGradientBrush(shadowPath))
            {
                shadowBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.Clamp;
                shadowBrush.CenterPoint = new PointF(shadowRect.Left + (shadowRect.Width / 2), shadowRect.Top + (shadowRect.Height / 2));
                shadowBrush.CenterColor = Color.FromArgb(180, Color.Black);
                shadowBrush.SurroundColors = new Color[1] { Color.Transparent };
                // The shadow fades in from transparent at its rim over the outer 20 % of the
                // ellipse, then stays at the full 180-alpha black toward the center.
                var shadowGradient = new System.Drawing.Drawing2D.Blend(3);
                shadowGradient.Factors = new float[3] { 0, 1, 1 };
                shadowGradient.Positions = new float[3] { 0, .2f, 1 };
                shadowBrush.Blend = shadowGradient;

                g.FillPath(shadowBrush, shadowPath);
            }
        }
        using (
          var borderPen = new Pen(backgroundColor, 1)
        )
        {
            g.DrawEllipse(borderPen, clientRectangle);
        }

        using (var buttonPath = new System.Drawing.Drawing2D.GraphicsPath())
        {
            buttonPath.AddEllipse(clientRectangle);
            using (var buttonGradient = new System.Drawing.Drawing2D.PathGradientBrush(buttonPath))
            {
                buttonGradient.WrapMode = System.Drawing.Drawing2D.WrapMode.Clamp;
                // The body gradient is centered at the bottom middle: white there, shading to the
                // surround color, with 80 % of the white reached halfway in from the rim.
                buttonGradient.CenterPoint = new PointF(Convert.ToSingle(clientRectangle.Left + clientRectangle.Width / 2),
                    Convert.ToSingle(clientRectangle.Bottom));
                buttonGradient.CenterColor = highlightCenterColor;
                buttonGradient.SurroundColors = new Color[1] { shadowColor };
                var buttonBlend = new System.Drawing.Drawing2D.Blend(3);
                buttonBlend.Factors = new float[3] { 0.0f, 0.8f, 1.0f };
                buttonBlend.Positions = new float[3] { 0, 0.5f, 1 };
                buttonGradient.Blend = buttonBlend;

                g.FillPath(buttonGradient, buttonPath);
            }
        }

        // The lower glow is half the orb's width and height, centered horizontally and starting at
        // the vertical middle, so its bottom touches the orb's bottom, where the gradient's white
        // center lies.
        var highlightRect = new Rectangle(0, 0, clientRectangle.Width / 2, clientRectangle.Height / 2);
        highlightRect.X = clientRectangle.X + (clientRectangle.Width - highlightRect.Width) / 2;
        highlightRect.Y = clientRectangle.Y + clientRectangle.Height / 2;

        using (var highlight1Path = new System.Drawing.Drawing2D.GraphicsPath())
        {
            highlight1Path.AddEllipse(highlightRect);
            using (var highlight1Brush = new System.Drawing.Drawing2D.PathGradientBrush(highlight1Path))
            {
                highlight1Brush.WrapMode = System.Drawing.Drawing2D.WrapMode.Clamp;
                highlight1Brush.CenterPoint = new PointF(Convert.ToSingle(clientRectangle.Left + clientRectangle.Width / 2),
                    Convert.ToSingle(clientRectangle.Bottom));
                highlight1Brush.CenterColor = Color.White;
                highlight1Brush.SurroundColors = new Color[1] { Color.Transparent };

                g.FillPath(highlight1Brush, highlight1Path);
            }
        }

        using (var highlight2Path = new System.Drawing.Drawing2D.GraphicsPath())
        {
            int sweep = 160;
            // start = 180 + (180 − 160) / 2 = 190, and the 160° sweep ends at 350°; GDI+ measures
            // angles clockwise from the positive x axis, so this arc runs over the top of the orb
            // and stops 10° short of each side.
            int start = 180 + (180 - sweep) / 2;
            highlight2Path.AddArc(clientRect, start, sweep);
            var p1 = Point.Round(highlight2Path.PathData.Points[0]);
            var p2 = Point.Round(highlight2Path.PathData.Points[highlight2Path.PathData.Points.Length - 1]);
            // p1 and p2 are the arc's first and last points; a curve from p2 back to p1 through a
            // point 3 px above p2 closes the cap with a slight upward bow.
            var p3 = new Point(clientRect.Left + clientRect.Width / 2, p2.Y - 3);
            highlight2Path.AddCurve(new Point[3] { p2, p3, p1 });
            using (var highlight2Brush = new System.Drawing.Drawing2D.PathGradientBrush(highlight2Path))
            {
                highlight2Brush.WrapMode = System.Drawing.Drawing2D.WrapMode.Clamp;
                // The cap is clear at p3 and turns white toward its edges; at the rim the blend is
                // already 30 % of the way to the clear center.
                highlight2Brush.CenterPoint = p3;
                highlight2Brush.CenterColor = Color.Transparent;
                highlight2Brush.SurroundColors = new Color[1] { highlightOuterColor };
                var highlightGradient = new System.Drawing.Drawing2D.Blend(3);
                highlightGradient.Factors = new float[3] { 0.3f, 0.8f, 1 };
                highlightGradient.Positions = new float[3] { 0, 0.5f, 1 };
                highlight2Brush.Blend = highlightGradient;

                g.FillPath(highlight2Brush, highlight2Path);
            }

            // A second pass over the same cap runs white to transparent from the orb's top down to
            // p1's height, with 80 % of the fade done 40 % of the way down.
            using (var highlight3Brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(clientRectangle.Left, clientRectangle.Top),
                new Point(clientRectangle.Left, p1.Y), Color.White, Color.Transparent))
            {
                var highlight3Gradient = new System.Drawing.Drawing2D.Blend(4);
                highlight3Gradient.Factors = new float[4] { 0.0f, .4f, .8f, 1 };
                highlight3Gradient.Positions = new float[4] { 0, .3f, .4f, 1 };
                highlight3Brush.Blend = highlight3Gradient;

                g.FillPath(highlight3Brush, highlight2Path);
            }
        }

        // Glow
        using (var glowHighlightPath = new System.Drawing.Drawing2D.GraphicsPath())
        {
            // The same 190° to 350° arc is drawn as a 1 px white line for the top rim.
            int sweep = 160;
            int start = 180 + (180 - sweep) / 2;
            glowHighlightPath.AddArc(clientRect, start, sweep);
            using (var glowPen = new Pen(Color.White))
            {
                g.DrawPath(glowPen, glowHighlightPath);
            }
        }
        using (var highlight1Path = new System.Drawing.Drawing2D.GraphicsPath())
        {
            int sweep = 160;
            // start = (180 − 160) / 2 = 10, so these arcs span 10° to 170° across the bottom; a
            // second arc 1 px further in forms a thin band, filled from solid white at the bottom
            // to 50-alpha white at p.Y − 1.
            int start = (180 - sweep) / 2;
            highlight1Path.AddArc(clientRect, start, sweep);
            var p = Point.Round(highlight1Path.PathData.Points[0]);
            var glowRect = clientRect;
            glowRect.Inflate(-1, -1);
            sweep = 160;
            start = (180 - sweep) / 2;
            highlight1Path.AddArc(glowRect, start, sweep);
            using (var highlight1Brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                new Point(clientRect.Left, clientRect.Bottom),
                new Point(clientRect.Left, p.Y - 1),
                highlightOuterColor,
                Color.FromArgb(50, highlightOuterColor)))
            {
                g.FillPath(highlight1Brush, highlight1Path);
            }
        }
    }

    #endregion

    #region Event handling

    /// <summary>
    /// Once the control is created with a parent, activation is sent if mnemonics are on; this
    /// covers UseMnemonic values set before creation.
    /// </summary>
    protected override void OnCreateControl()
    {
        base.OnCreateControl();

        if (Parent != null && useMnemonic)
            ActivateMnemonics();
    }

    /// <summary>
    /// The old brush is disposed and a new one is built before the base raises ForeColorChanged, so
    /// handlers already see the matching brush.
    /// </summary>
    protected override void OnForeColorChanged(EventArgs e)
    {
        foreBrush?.Dispose();
        foreBrush = new SolidBrush(ForeColor);

        base.OnForeColorChanged(e);
    }

    /// <summary>
    /// Alt plus the mnemonic letter goes through OnClick with plain EventArgs: in split mode it
    /// counts as a click at (0, 0) on the button part, and in drop-down style it opens the menu.
    /// Without Alt, or when the button is disabled or only its arrow is enabled, the base handles
    /// the key.
    /// </summary>
    protected override bool ProcessMnemonic(char charCode)
    {
        if (useMnemonic && Enabled && !enableSplitterNotButton && IsMnemonic(charCode, Text) && ModifierKeys.HasFlag(Keys.Alt))
        {
            OnClick(EventArgs.Empty);
            return true;
        }

        return base.ProcessMnemonic(charCode);
    }

    /// <summary>
    /// Shows the underline when a UI-cue change arrives while Alt is down; nothing here switches it
    /// back to Hide.
    /// </summary>
    protected override void OnChangeUICues(UICuesEventArgs e)
    {
        base.OnChangeUICues(e);

        if (useMnemonic && ModifierKeys.HasFlag(Keys.Alt))
            stringFormat.HotkeyPrefix = HotkeyPrefix.Show;
    }

    /// <summary>
    /// Focus comes first, so the button is already focused when MouseDown handlers run.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        Focus();
        base.OnMouseDown(e);
    }

    /// <summary>
    /// Routes a click. Non-left mouse buttons are ignored, while keyboard and mnemonic clicks
    /// arrive as plain EventArgs and pass. Without a menu, it sets the form's DialogResult and then
    /// raises Click; a non-None value on a form shown with ShowDialog closes that form. With a
    /// menu, it opens the menu at the bottom-left corner or, in split mode, decides by the click's
    /// X.
    /// </summary>
    protected override void OnClick(EventArgs e)
    {
        var ev = e as MouseEventArgs;

        if (ev != null && (ev.Button & MouseButtons.Left) != MouseButtons.Left)
            return;

        if (dropDownMenuStrip == null) // There is no ContextMenuStrip available
        {
            var frm = FindForm();

            if (frm != null)
                frm.DialogResult = dialogResult;

            base.OnClick(e);
            return;
        }

        if (dropDownStyle)
            OnDropDown(new Point(0, ClientSize.Height));
        else
        {
            // A click with no mouse data uses (0, 0), which lands on the button part whenever the
            // arrow area starts right of 0.
            var position = ev == null ? Point.Empty : ev.Location;

            if (position.X > dropDownRectangle.Left)
                OnDropDown(new Point(0, ClientSize.Height));
            else
            {
                // A click on the left part while only the arrow is enabled raises nothing and
                // leaves DialogResult alone.
                if (!enableSplitterNotButton)
                {
                    var frm = FindForm();

                    if (frm != null)
                        frm.DialogResult = dialogResult;

                    base.OnClick(e);
                }
            }
        }
    }

    /// <summary>
    /// When the width is scaled outside the designer, the cache is dropped so it is rebuilt at the
    /// current scale factor on the next layout; errors are ignored so base scaling still runs.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        try
        {
            // Keep the image at the correct scale
            if (imageToUse != null && !DesignMode && specified.HasFlag(BoundsSpecified.Width))
                imageToUse = null;
        }
        catch (Exception) { }

        base.ScaleControl(factor, specified);
    }

    /// <summary>
    /// The XAML renderer learns the new DeviceDpi before the cache is cleared, so the rebuilt image
    /// uses it.
    /// </summary>
    protected override void OnDpiChangedAfterParent(EventArgs e)
    {
        XamlRenderer.DpiChanged(DeviceDpi);
        imageToUse = null;

        base.OnDpiChangedAfterParent(e);
    }

    /// <summary>
    /// The arrow area depends on the client width and height, so it is recomputed after every
    /// resize; exceptions are swallowed.
    /// </summary>
    protected override void OnClientSizeChanged(EventArgs e)
    {
        base.OnClientSizeChanged(e);

        try
        {
            UpdateDropDownRectangle();
        }
        catch
        {
            // Ignored
        }
    }

    #endregion

    #region Paint

    /// <summary>
    /// Opens the menu at a point relative to this button; OnClick passes (0, ClientSize.Height),
    /// the bottom-left corner. Callers here reach it only when a menu is attached; overrides can
    /// change how it opens.
    /// </summary>
    protected virtual void OnDropDown(Point position)
    {
        dropDownMenuStrip.Show(this, position);
    }

    /// <summary>
    /// RoundBorder picks the painter; both painters end by drawing image, text, arrow and borders.
    /// </summary>
    protected override void PaintContent(Graphics g)
    {
        if (roundBorder)
            PaintRoundContent(g);
        else
            PaintRectangleContent(g);
    }

    /// <summary>
    /// Round painter. In order it draws a BackColor radial fill that fades to transparent at the
    /// rim (FocusScales 0.8 keeps the inner 80 % solid), the hover tint or focus cue, the pressed
    /// tint, the image, a dark wash over the image when pressed or while the menu is open, and then
    /// text, arrow and borders. One brush is reused, and only its CenterColor changes between
    /// fills.
    /// </summary>
    protected virtual void PaintRoundContent(Graphics g)
    {
        using var path = CreatePath(ClientRectangle);
        using var brush = new PathGradientBrush(path);

        var dropDownButtonIsVisible = IsDropDownVisible;

        brush.CenterColor = BackColor;
        brush.SurroundColors = [Color.Transparent];
        brush.FocusScales = new PointF(.8f, .8f);
        g.FillPath(brush, path);

        // Alpha is inherited state; a checked button uses 160, so it keeps a hover tint, and
        // values above 255 are clamped when the color is built.
        int alpha = Alpha;

        if (check)
            alpha = 160;

        if (alpha > 0)
        {
            if (!enableSplitterNotButton)
            {
                brush.CenterColor = Color.FromArgb(Math.Min(255, alpha), HotColor);
                g.FillPath(brush, path);
            }
        }
        else
            PaintFocus(g, dropDownButtonIsVisible);

        // The single | evaluates both sides but gives the same result as ||; the tint needs the
        // main part enabled, or an open menu.
        if ((State == XButtonState.Pressed && !enableSplitterNotButton) | dropDownButtonIsVisible)
        {
            brush.CenterColor = Color.FromArgb(120, HotColor);
            PaintPressed(g, path, brush);
        }

        CalculatePositions(g, out var imagePoint, out var textRectangle, out var dropDownRect);

        PaintImage(g, imagePoint);

        // Unlike the tint above, this darkening also applies when only the arrow part is enabled.
        if (State == XButtonState.Pressed | dropDownButtonIsVisible)
        {
            brush.CenterColor = Color.FromArgb(50, Color.Black);
            PaintPressed(g, path, brush);
        }

        PaintText(g, textRectangle);
        PaintDropDownArrow(g, dropDownRect);
        PaintBorders(g, dropDownButtonIsVisible);
    }

    /// <summary>
    /// Rectangle painter working inside the border-width inset. With a hover level above 0 (checked
    /// or an open menu forces 160), it draws a two-band gloss, then a pressed or checked tint, a
    /// soft white glow low down and a white wash; otherwise it draws the focus cue. Content comes
    /// last, and the borders are highlighted while checked or while the menu is open.
    /// </summary>
    protected virtual void PaintRectangleContent(Graphics g)
    {
        // For example, BorderWidth 1 on a 61 by 61 client gives the rectangle (1, 1, 59, 59).
        var rect = new Rectangle((int)BorderWidth, (int)BorderWidth,
            ClientSize.Width - (int)Math.Round(2 * BorderWidth),
            ClientSize.Height - (int)Math.Round(2 * BorderWidth));

        if (backColor != Color.Transparent)
        {
            using (var p = CreatePath(rect))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillPath(new SolidBrush(backColor), p);
            }
        }

        var dropDownButtonIsVisible = IsDropDownVisible;

        using (var path = CreatePath(rect))
        {
            int alpha = Alpha;

            if (check | dropDownButtonIsVisible)
                alpha = 160;

            if (alpha > 0)
            {
                // bottomRect starts a third of the way down and covers the rest plus 2 px, and
                // topRect covers the top third plus 1 px, so the two bands overlap slightly.
                var buttonRect = new RectangleF(1, 1, ClientSize.Width - 1 - RealBorderWidth, ClientSize.Height - 2 - RealBorderWidth);
                var bottomRect = new RectangleF(1, buttonRect.Height / 3, buttonRect.Width, buttonRect.Height * 2 / 3 + 2);

                if (!enableSplitterNotButton)
                {
                    var topRect = new RectangleF(1, 1, buttonRect.Width, buttonRect.Height / 3 + 1);
                    // The top band runs from a very light HotColor with the hover alpha to an even
                    // lighter tone; the bottom band runs from HotColor up to that light tone.
                    var topColor = Color.FromArgb(Math.Min(255, alpha), ControlPaint.LightLight(hotColor));
                    var bottomColor = ControlPaint.Light(topColor);

                    using (var brshTop = new LinearGradientBrush(topRect, topColor, bottomColor, 90f))
                    {
                        // Each band is clipped to its rectangle but filled through the shared
                        // path, so the button's outline is kept; ResetClip follows each fill.
                        g.SetClip(topRect);
                        g.FillPath(brshTop, path);
                        g.ResetClip();
                    }

                    var hotColorAlpha = Color.FromArgb(Math.Min(255, alpha), hotColor);

                    using (var brshBottom = new LinearGradientBrush(bottomRect, hotColorAlpha, topColor, 90f))
                    {
                        g.SetClip(bottomRect);
                        g.FillPath(brshBottom, path);
                        g.ResetClip();
                    }
                }

                // Pressed with the main part enabled, or an open menu, gives a 100-alpha HotColor
                // tint through PaintPressed; otherwise a checked button gets a 50-alpha tint over
                // the whole path.
                if ((State == XButtonState.Pressed && !enableSplitterNotButton) | dropDownButtonIsVisible)
                {
                    using (var p = new SolidBrush(Color.FromArgb(100, hotColor)))
                        PaintPressed(g, path, p);
                }
                else if (check)
                {
                    using (var p = new SolidBrush(Color.FromArgb(50, hotColor)))
                        g.FillPath(p, path);
                }

                using (var glowSurface = new GraphicsPath())
                {
                    // The glow ellipse is inset by an eighth of the width on each side and starts
                    // a ninth of the face height above the face's bottom; clipped to bottomRect,
                    // only its top cap shows.
                    var glowInset = rect.Width / 8;
                    var glowRect = new RectangleF(
                        bottomRect.Left + glowInset,
                        buttonRect.Height - (buttonRect.Height / 9),
                        bottomRect.Width - glowInset * 2,
                        bottomRect.Height);

                    glowSurface.AddEllipse(glowRect);

                    using (var p = new SolidBrush(Color.FromArgb(50, Color.White)))
                    {
                        g.SetClip(bottomRect);
                        g.FillPath(p, glowSurface);
                        g.ResetClip();
                    }
                }

                using (var p = new SolidBrush(Color.FromArgb(60, Color.White)))
                    g.FillPath(p, path);
            }
            else
                PaintFocus(g, dropDownButtonIsVisible);

            // Layout runs after the backgrounds, so image, text and arrow draw on top of them.
            CalculatePositions(g, out var imageLocation, out var textRect, out var dropDownRect);

            PaintImage(g, imageLocation);
            PaintText(g, textRect);
            PaintDropDownArrow(g, dropDownRect);
            PaintBorders(g, dropDownButtonIsVisible || check);

            // Clears any clip left from the fills above.
            g.ResetClip();
        }
    }

    /// <summary>
    /// Draws the cached image at the computed point, in ControlPaint's disabled style when the
    /// control or its main part is disabled. With no image, a round button without text gets the
    /// orb instead, in the client area inset 1 px at top and left and 2 px at right and bottom.
    /// </summary>
    protected virtual void PaintImage(Graphics g, Point imageLocation)
    {
        if (imageToUse == null)
        {
            if (RoundBorder && string.IsNullOrEmpty(Text))
            {
                var rectA = ClientRectangle;
                rectA.X += 1;
                rectA.Y += 1;
                rectA.Width -= 3;
                rectA.Height -= 3;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                DrawOrb(g, rectA, State == XButtonState.Hot, State == XButtonState.Pressed);
            }

            return;
        }

        // Drawing into a rectangle of the image's own Size keeps it at its pixel size, whatever
        // resolution the bitmap records.
        if (Enabled && !enableSplitterNotButton)
            g.DrawImage(imageToUse, new RectangleF(imageLocation, imageToUse.Size));
        else
            ControlPaint.DrawImageDisabled(g, imageToUse, imageLocation.X, imageLocation.Y, backColor);
    }

    /// <summary>
    /// Skips empty text and zero-sized rectangles. In the designer with mnemonics on, underlines
    /// are forced on; disabled text is drawn with ControlPaint's disabled style, tinted with
    /// ControlLight.
    /// </summary>
    protected virtual void PaintText(Graphics g, Rectangle textRectangle)
    {
        if (string.IsNullOrEmpty(Text) || textRectangle.Width == 0 || textRectangle.Height == 0)
            return;

        if (useMnemonic && DesignMode)
            stringFormat.HotkeyPrefix = HotkeyPrefix.Show;

        if (Enabled && !enableSplitterNotButton)
            g.DrawString(Text, Font, foreBrush, textRectangle, stringFormat);
        else
            ControlPaint.DrawStringDisabled(g, Text, Font, SystemColors.ControlLight, textRectangle, stringFormat);
    }

    /// <summary>
    /// Draws a downward triangle in the arrow area, scaled with the form. At scale 1 with a 17 px
    /// area, x1 = X + 5, w1 = 17 − 9 = 8, and the apex is 4 px right of x1 and 6 px below the
    /// middle. At scale 1.5 the area is 25 px and the extra (1.5 − 1) × 4 = 2 gives x1 = X + 7, w1
    /// = 14, and an apex 10 px below the middle.
    /// </summary>
    protected virtual void PaintDropDownArrow(Graphics g, Rectangle dropDownRect)
    {
        if (dropDownRect.Width == 0 || dropDownRect.Height == 0 || dropDownForceHide)
            return;

        int x1 = dropDownRect.X + 5 + (int)((XForm.ScaleFactor.Width - 1f) * 4f);
        int w1 = dropDownRect.Width - 9 - (int)((XForm.ScaleFactor.Width - 1f) * 4f);
        int y1 = dropDownRect.Y + (dropDownRect.Height / 2);

        Point[] pts = new[]
        {
            new Point(x1, y1),
            new Point(x1 + w1, y1),
            new Point(x1 + w1 / 2, y1 + w1 - 2 - (int)((XForm.ScaleFactor.Height - 1f) * 4f))
        };

        if (Enabled)
            g.FillPolygon(foreBrush, pts);
        else
            g.FillPolygon(SystemBrushes.GrayText, pts);

        // Split mode adds a vertical divider 3 px left of the triangle, drawn with the inherited
        // border shadow pen, or in gray text when disabled.
        if (!dropDownStyle) // Split case (DropDownStyle = false)
        {
            if (Enabled)
                g.DrawLine(BorderShadowPen, x1 - 3, dropDownRect.Y + 6, x1 - 3, dropDownRect.Height - 6);
            else
                g.DrawLine(SystemPens.GrayText, x1 - 3, dropDownRect.Y + 6, x1 - 3, dropDownRect.Height - 6);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns a new path on every call; round buttons get an ellipse filling the rectangle, and
    /// callers own the result.
    /// </summary>
    protected override GraphicsPath CreatePath(RectangleF rectangle)
    {
        if (roundBorder)
        {
            var p = new GraphicsPath();
            p.AddEllipse(rectangle);

            return p;
        }

        return base.CreatePath(rectangle);
    }

    /// <summary>
    /// For round borders, the border ellipse covers the client area less 1 px, and the shadow and
    /// focus ellipses sit 1 px further in; the old shadow and border paths are disposed before they
    /// are replaced.
    /// </summary>
    protected override void UpdateBordersPaths()
    {
        if (roundBorder)
        {
            BorderShadowPath?.Dispose();
            var shadowRect = new Rectangle(1, 1, ClientSize.Width - 3, ClientSize.Height - 3);
            BorderShadowPath = CreatePath(shadowRect);

            BorderPath?.Dispose();
            var rect = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            BorderPath = CreatePath(rect);

            var btnRect = new Rectangle(1, 1, ClientSize.Width - 3, ClientSize.Height - 3);
            FocusPath = CreatePath(btnRect);
        }
        else
            base.UpdateBordersPaths();
    }

    /// <summary>
    /// The arrow area is empty when it is forced hidden, when no menu is attached and display is
    /// not forced, or after disposal. Its width is 17 px times the scale factor, for example 25 at
    /// 1.5. Rectangular buttons get a full-height strip inside the right border; round buttons use
    /// the middle half of the height and 1 px less width.
    /// </summary>
    protected virtual void UpdateDropDownRectangle()
    {
        if (dropDownForceHide || (!dropDownForceDisplay && dropDownMenuStrip == null) || IsDisposed)
        {
            dropDownRectangle = Rectangle.Empty;
            return;
        }

        int w = (int)(17 * XForm.ScaleFactor.Width);
        int h = Math.Max(0, ClientSize.Height - (int)(RealBorderWidth * 2));

        if (roundBorder)
            dropDownRectangle = new Rectangle((int)(ClientSize.Width - RealBorderWidth - w), h / 4, w - 1, h / 2);
        else
            dropDownRectangle = new Rectangle((int)(ClientSize.Width - RealBorderWidth - w), (int)RealBorderWidth, w, h);
    }

    /// <summary>
    /// Drops the menu reference and releases the brush and the string format, nulling the fields
    /// before the base finishes disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            dropDownMenuStrip = null;

            if (foreBrush != null)
            {
                foreBrush.Dispose();
                foreBrush = null;
            }

            if (stringFormat != null)
            {
                stringFormat.Dispose();
                stringFormat = null;
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Both bounds are inclusive.
    /// </summary>
    private static bool IsEnumValid(int value, int minValue, int maxValue)
    {
        return ((value >= minValue) && (value <= maxValue));
    }

    /// <summary>
    /// Fills the pressed tint over the whole path, except for a split button pressed on its button
    /// part: there the arrow rectangle is clipped out, so only the button part looks pressed.
    /// Drop-down style, an open menu or the mouse past the arrow's left edge fill everything. The
    /// graphics state is saved and restored, so the clip does not carry into later painting.
    /// </summary>
    private void PaintPressed(Graphics g, GraphicsPath path, Brush brush)
    {
        if (dropDownMenuStrip == null || dropDownStyle)
        {
            g.FillPath(brush, path);
            return;
        }

        if (dropDownMenuStrip.Visible)
        {
            g.FillPath(brush, path);
            return;
        }

        if (PointToClient(MousePosition).X > dropDownRectangle.Left || IsDropDownVisible)
        {
            g.FillPath(brush, path);
            return;
        }

        using (var rgn = new Region(path))
        {
            rgn.Exclude(dropDownRectangle);

            var state = g.Save();
            g.SetClip(rgn, CombineMode.Replace);
            g.FillPath(brush, path);
            g.Restore(state);
        }
    }

    /// <summary>
    /// Repaints when the menu opens or closes, so the pressed look and borders follow the menu.
    /// </summary>
    private void DropDownMenuStrip_VisibleChanged(object sender, EventArgs e)
    {
        if (!IsDisposed && Created)
            Invalidate();
    }

    /// <summary>
    /// Sends a window message to this control's own handle. The flag is set only after a send that
    /// throws no exception, so a failed attempt is retried on the next call.
    /// </summary>
    private void ActivateMnemonics()
    {
        try
        {
            if (mnemonicsActivated)
                return;

            NativeMethods.SendMessage(this.Handle, 0x0127u, (nint)0x30001, IntPtr.Zero);
            mnemonicsActivated = true;
        }
        catch (Exception)
        { }
    }

    /// <summary>
    /// Fills the cache only when it is empty, and the first source that gives an image wins: the
    /// UAC shield if requested, then the XAML key rendered at Image's size times the scale factor
    /// with ImageText, then Image itself or a scaled copy. For example, a 32 by 32 Image at scale
    /// 1.25 becomes 40 by 40. Exceptions are reported through Trace.Fail and leave whatever was
    /// assigned before the failure.
    /// </summary>
    private void SetImageToUse()
    {
        try
        {
            if (imageToUse != null)
                return;

            if (showUacShield)
                imageToUse = XForm.GetUacShield();

            // A XAML key takes priority over the plain image. image96Dpi supplies the target size,
            // so a key set without an Image is not rendered and imageToUse stays null.
            if (imageToUse == null && !string.IsNullOrWhiteSpace(imageKey) && XamlRenderer.IsLoaded && image96Dpi != null)
            {
                var width = image96Dpi.Width;
                var height = image96Dpi.Height;
                var bmp = XamlRenderer.Get(imageKey, (int)(width * XForm.ScaleFactor.Width), (int)(height * XForm.ScaleFactor.Height), 96, imageText);
                imageToUse = bmp;
            }

            if (imageToUse == null && image96Dpi != null)
            {
                // At scale 1 the assigned image object is used as it is; any other factor makes a
                // new resized copy with GetThumbnailImage.
                if (XForm.ScaleFactor.Width != 1 || XForm.ScaleFactor.Height != 1)
                    imageToUse = image96Dpi.GetThumbnailImage((int)(image96Dpi.Width * XForm.ScaleFactor.Width), (int)(image96Dpi.Height * XForm.ScaleFactor.Height), null, IntPtr.Zero);
                else
                    imageToUse = image96Dpi;
            }
        }
        catch (Exception ex)
        {
            Trace.Fail(ex.ToString());
        }
    }

    #endregion

    #endregion
}
