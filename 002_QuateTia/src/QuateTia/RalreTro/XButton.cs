/*
 * Implements a Windows Forms button that paints itself in one of three looks: flat with role-based
 * colouring, elliptic when RoundBorder is set, or a rectangular gradient. It can show an optional
 * drop-down or split arrow that opens a ContextMenuStrip, and it implements IButtonControl so a
 * form can treat it as a dialog button. Property setters store their value and invalidate only
 * once the control is created. PaintContent picks a painter; each painter draws its background
 * layers, then calls CalculatePositions and the shared PaintImage, PaintText and
 * PaintDropDownArrow helpers. The image actually drawn is cached in imageToUse: UpdateImage builds
 * it lazily from ImageKey or Image scaled by XForm.ScaleFactor, and ResetImage clears it whenever
 * the source, size, DPI or scale changes. The arrow's area, dropDownRectangle, is shared by
 * layout, painting, click routing and FillSplitButton.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace QuateTia.RalreTro;

[DesignerCategory("QuateTia.RalreTro")]
[ToolboxItem(true)]
public class XButton : XButtonBase, IButtonControl {
    /// <summary>
    /// Fill colour of a Primary flat button when BackColor is Transparent, and the colour a Ghost
    /// border blends toward while hovered.
    /// </summary>
    public static readonly Color AccentColor = Color.FromArgb(68, 114, 162);

    /// <summary>
    /// Used for the Danger role's translucent veil and for its outline, which is drawn at alpha 110
    /// when the button is disabled.
    /// </summary>
    public static readonly Color DangerColor = Color.FromArgb(229, 115, 115);

    /// <summary>
    /// Source image assigned through Image. UpdateImage draws it as is only at scale 1 with no
    /// logical size; otherwise it draws a scaled copy.
    /// </summary>
    private Image? normalImage;

    /// <summary>
    /// Logical image size before DPI scaling. Size.Empty means the source image's own pixel size is
    /// used.
    /// </summary>
    private Size imageSize;

    /// <summary>
    /// Resampled bitmap that this control creates in UpdateImage and disposes in ResetImage. It is
    /// the only cached image disposed here.
    /// </summary>
    private Bitmap? normalImageHi;

    private string? imageKey;

    /// <summary>
    /// Image that layout and painting actually use. Null means UpdateImage rebuilds it on the next
    /// CalculatePositions call. It may hold the source image, a XAML render, a thumbnail,
    /// normalImageHi or the UAC shield.
    /// </summary>
    private Image? imageToUse;

    private Color backColor;

    private Color hotColor;

    private bool useMnemonic;

    private Orientation imageAndTextOrientation;

    private XContentAlignment contentAlignment;

    /// <summary>
    /// Brush for the label and the drop-down arrow. It is replaced whenever ForeColor changes and
    /// disposed in Dispose.
    /// </summary>
    private SolidBrush textBrush = null!;

    /// <summary>
    /// Shared text format. Its HotkeyPrefix switches between Hide, Show and None to control how the
    /// ampersand mnemonic is drawn.
    /// </summary>
    private StringFormat stringFormat;

    private bool roundBorder;

    private bool isChecked;

    private ContextMenuStrip? dropDownMenu;

    private bool forceDropDownDisplay;

    private bool forceDropDownHide;

    private bool dropDownStyle;

    /// <summary>
    /// Client-space area of the drop-down arrow. Rectangle.Empty means no arrow is shown and layout
    /// uses the full width.
    /// </summary>
    private Rectangle dropDownRectangle;

    private bool enableSplitterNotButton;

    private bool isDefault;

    private DialogResult dialogResult;

    private bool visualStyleBackColor;

    /// <summary>
    /// Set after WM_CHANGEUISTATE has been sent successfully, so the UI-state message goes out at
    /// most once.
    /// </summary>
    private bool isMnemonicDisplayed;

    private bool showUacShield;

    private XButtonStyle buttonStyle = XButtonStyle.Flat;

    private Color highlightColor;

    private bool dimImageWhenUnchecked;

    private Color checkedAccentColor;

    private XButtonRole role;

    public XButton() {
        // Selectable lets the button take keyboard focus. With StandardDoubleClick off, fast
        // repeated clicks are not raised as DoubleClick unless DoubleClickEnabled turns the style
        // back on.
        SetStyle(ControlStyles.Selectable, true);
        SetStyle(ControlStyles.StandardDoubleClick, false);
        stringFormat = new();
        stringFormat.Alignment = StringAlignment.Near;
        stringFormat.LineAlignment = StringAlignment.Center;
        stringFormat.Trimming = StringTrimming.EllipsisCharacter;
        // The mnemonic underline starts hidden and is shown later when Alt is held or in design
        // mode.
        stringFormat.HotkeyPrefix = HotkeyPrefix.Hide;
        backColor = Color.Transparent;
        hotColor = Color.Orange;
        highlightColor = Color.White;
        buttonStyle = XButtonStyle.Flat;
        useMnemonic = true;
        // The text brush must exist before the first paint; OnForeColorChanged replaces it
        // afterwards.
        textBrush = new(ForeColor);
        Size = new(61, 61);
    }

    public event EventHandler? CheckedChanged;

    [Category("Appearance")]
    [DefaultValue(null)]
    public Image? Image {
        get => normalImage;
        set {
            // A new source image empties the cache and clears the shield flag, so the next layout
            // rebuilds imageToUse from this image.
            normalImage = value;
            ResetImage();
            showUacShield = false;
            if(!IsDisposed && Created) {
                Invalidate();
            }
        }
    }

    [DefaultValue(typeof(Size), "0, 0")]
    [Category("Appearance")]
    public Size ImageLogicalSize {
        get => imageSize;
        set {
            // Size.Empty is allowed and means "natural size". Any other size needs both sides
            // positive, so (16, 0) throws while (0, 0) is accepted.
            if(value != Size.Empty) {
                if(value.Width <= 0 || value.Height <= 0) {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
            imageSize = value;
            // The cache is dropped because UpdateImage resamples to this size.
            ResetImage();
            Invalidate();
        }
    }

    [DefaultValue(null)]
    [Category("Appearance")]
    public string? ImageKey {
        get => imageKey;
        set {
            // The key is checked only at run time and only once the XAML renderer is loaded, so
            // the designer accepts any key.
            if(!DesignMode && !string.IsNullOrEmpty(value) && XamlRenderer.IsLoaded && !XamlRenderer.Exists(value)) {
                throw new NotSupportedException($"'{value}' is not available in XAML resources.");
            }
            imageKey = value;
            ResetImage();
            showUacShield = false;
            if(IsDisposed) {
                return;
            }
            if(Created) {
                Invalidate();
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    [Browsable(false)]
    public Image? ImageToUse => imageToUse;

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override string Text {
        get => base.Text;
        set {
            base.Text = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [DefaultValue(typeof(Orientation), "Horizontal")]
    [Category("Appearance")]
    public Orientation ImageAndTextOrientation {
        get => imageAndTextOrientation;
        set {
            imageAndTextOrientation = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [DefaultValue(typeof(XContentAlignment), "Center")]
    [Category("Appearance")]
    public XContentAlignment ContentAlignment {
        get => contentAlignment;
        set {
            contentAlignment = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [DefaultValue(typeof(Color), "Transparent")]
    [Category("Appearance")]
    public Color BackColor {
        get => backColor;
        // Kept in a local field rather than the base property. Transparent means no background
        // fill, except that a flat Primary button falls back to AccentColor.
        set {
            backColor = value;
            if(!IsDisposed && Created) {
                Invalidate();
            }
            // BackColorChanged is raised even before the handle exists, while the repaint waits
            // for creation.
            OnBackColorChanged(EventArgs.Empty);
        }
    }

    [DefaultValue(typeof(Color), "Orange")]
    [Category("Appearance")]
    public Color HotColor {
        get => hotColor;
        set {
            hotColor = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [DefaultValue(typeof(XButtonStyle), "Flat")]
    [Category("Appearance")]
    public XButtonStyle ButtonStyle {
        get => buttonStyle;
        set {
            buttonStyle = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [DefaultValue(typeof(XButtonRole), "Auto")]
    [Category("Appearance")]
    public XButtonRole Role {
        get => role;
        set {
            role = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Browsable(false)]
    public XButtonRole EffectiveRole {
        get {
            // An explicit role wins. Auto resolves to Primary only when the owning form's
            // AcceptButton is this button, otherwise to Ghost. The check runs again on every
            // paint, so changing AcceptButton changes the look.
            if(role != XButtonRole.Auto) {
                return role;
            }
            Form? form = FindForm();
            return form is not null && ReferenceEquals(form.AcceptButton, this) ? XButtonRole.Primary : XButtonRole.Ghost;
        }
    }

    [Category("Appearance")]
    [DefaultValue(typeof(Color), "White")]
    public Color HighlightColor {
        get => highlightColor;
        set {
            highlightColor = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    public bool DimImageWhenUnchecked {
        get => dimImageWhenUnchecked;
        set {
            dimImageWhenUnchecked = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(typeof(Color), "")]
    public Color CheckedAccentColor {
        get => checkedAccentColor;
        set {
            checkedAccentColor = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(true)]
    [Description("Gets or sets a value indicating whether the first character that is preceded by an ampersand (&) is used as the mnemonic key of the control.")]
    public new bool UseMnemonic {
        get => useMnemonic;
        set {
            useMnemonic = value;
            // None makes an ampersand print literally. When enabled, the underline shows only if
            // Alt is held or the designer is active.
            if(!value) {
                stringFormat.HotkeyPrefix = HotkeyPrefix.None;
            } else {
                // Marks the window's UI state before the prefix mode is chosen.
                UpdateMnemonic();
                if(!DesignMode && (ModifierKeys & Keys.Alt) == 0) {
                    stringFormat.HotkeyPrefix = HotkeyPrefix.Hide;
                } else {
                    stringFormat.HotkeyPrefix = HotkeyPrefix.Show;
                }
            }
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    public bool RoundBorder {
        get => roundBorder;
        set {
            // Both the border paths and the arrow area depend on the shape, so they are rebuilt
            // before repainting.
            roundBorder = value;
            UpdateBordersPaths();
            UpdateDropDownRectangle();
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Category("Appearance")]
    [DefaultValue(false)]
    public bool Checked {
        get => isChecked;
        set {
            // Assigning the current value does nothing, so CheckedChanged fires only on a real
            // change, and it fires before the repaint.
            if(isChecked == value) {
                return;
            }
            isChecked = value;
            CheckedChanged?.Invoke(this, EventArgs.Empty);
            if(!IsDisposed) {
                if(Created) {
                    Invalidate();
                }
            }
        }
    }

    [Description("Specifies whether the control implements the standard DoubleClick behavior.")]
    [Category("Behavior")]
    [DefaultValue(false)]
    public bool DoubleClickEnabled {
        // Maps directly onto the StandardDoubleClick control style that the constructor switched
        // off.
        get => GetStyle(ControlStyles.StandardDoubleClick);
        set => SetStyle(ControlStyles.StandardDoubleClick, value);
    }

    [Description("The shortcut menu to display when the user clicks on the button's valid area (the button itself or the arrow).")]
    [Category("Behavior")]
    [DefaultValue(null)]
    public ContextMenuStrip? DropDownMenuStrip {
        get => dropDownMenu;
        set {
            // Moves the VisibleChanged handler from the old menu to the new one, so the button
            // repaints when the menu opens or closes. Assignments after disposal are ignored.
            if(dropDownMenu != value && !IsDisposed) {
                if(dropDownMenu is not null) {
                    dropDownMenu.VisibleChanged -= DropDown_VisibleChanged;
                }
                dropDownMenu = value;
                if(dropDownMenu is not null) {
                    dropDownMenu.VisibleChanged += DropDown_VisibleChanged;
                }
                UpdateDropDownRectangle();
                if(IsDisposed || !Created) {
                    return;
                }
                Invalidate();
            }
        }
    }

    [Description("Force the dropdown icon to be never displayed even if dropDownMenuStrip is set.")]
    [Category("Behavior")]
    [DefaultValue(false)]
    public bool DropDownForceDisplay {
        get => forceDropDownDisplay;
        set {
            // When set, UpdateDropDownRectangle reserves the arrow area even when no menu is
            // assigned.
            forceDropDownDisplay = value;
            UpdateDropDownRectangle();
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Description("Force the display of the dropdown icon even if DropDownMenuStrip is null.")]
    [Category("Behavior")]
    [DefaultValue(false)]
    public bool DropDownForceHide {
        get => forceDropDownHide;
        set {
            // When set, the arrow area is emptied whatever the menu and display settings are.
            forceDropDownHide = value;
            UpdateDropDownRectangle();
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Description("When DropDownMenuStrip is not null, indicates if the button must behave like a drop down button (true) or like a split button (false).")]
    [Category("Behavior")]
    [DefaultValue(false)]
    public bool DropDownStyle {
        get => dropDownStyle;
        set {
            // True makes a click anywhere open the menu and suppresses the separator line; false
            // keeps the split behaviour where only the arrow area opens it.
            dropDownStyle = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Description("Specifies identifiers to indicate the return value of a dialog box.")]
    [Category("Behavior")]
    [DefaultValue(typeof(DialogResult), "None")]
    public DialogResult DialogResult {
        get => dialogResult;
        set {
            // Accepts only values from DialogResult.None through DialogResult.No inclusive; any
            // value outside that range throws.
            if(!IsEnumValid((int)value, (int)DialogResult.None, (int)DialogResult.No)) {
                throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(DialogResult));
            }
            dialogResult = value;
        }
    }

    [Description("Specifies identifiers to indicate the return value of a dialog box.")]
    [Category("Behavior")]
    [DefaultValue(0)]
    public bool UseVisualStyleBackColor {
        get => visualStyleBackColor;
        set => visualStyleBackColor = value;
    }

    [Description("Indicates whether the Windows' UAC shield must be displayed as the buton's image.")]
    [Category("Appearance")]
    [DefaultValue(false)]
    public bool ShowUacShield {
        get => showUacShield;
        set {
            // Turning the flag off only records it; the shield image stays in imageToUse until
            // something calls ResetImage.
            showUacShield = value;
            if(!value) {
                return;
            }
            // If no shield bitmap is available, the current image is kept.
            Bitmap? iShield = XForm.GetUacShield();
            if(iShield is null) {
                return;
            }
            // The shield goes straight into the cache, and UpdateImage returns early while
            // imageToUse is set, so the shield is not overwritten.
            imageToUse = iShield;
            if(!IsDisposed && Created) {
                Invalidate();
            }
        }
    }

    [Category("Behavior")]
    [Description("Indicates if only the splitter button must be enabled and not the control itself.")]
    [DefaultValue(false)]
    public bool EnableSplitterNotButton {
        get => enableSplitterNotButton;
        set {
            // When set, the main body draws as disabled and ignores clicks, while the arrow still
            // opens the menu.
            enableSplitterNotButton = value;
            if(IsDisposed || !Created) {
                return;
            }
            Invalidate();
        }
    }

    [Browsable(false)]
    public virtual bool IsDropDownVisible => dropDownMenu is not null && dropDownMenu.Visible;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    protected internal bool IsDefault {
        get => isDefault;
        set {
            // The form sets this through NotifyDefault. The repaint happens only once a window
            // handle exists.
            if(isDefault == value) {
                return;
            }
            isDefault = value;
            if(!IsHandleCreated) {
                return;
            }
            Invalidate();
        }
    }

    /// <summary>
    /// IButtonControl hook that the form calls when this becomes or stops being the default button.
    /// Exceptions from the property are swallowed.
    /// </summary>
    public virtual void NotifyDefault(bool value) {
        try {
            if(IsDefault != value) {
                IsDefault = value;
            }
        } catch(Exception) {
        }
    }

    public void CalculatePositions(Graphics g, out Point imageLocation, out Rectangle textRectangle, out Rectangle dropDownRect) {
        imageLocation = Point.Empty;
        textRectangle = Rectangle.Empty;
        dropDownRect = dropDownRectangle;
        // Builds the cached image first so that layout uses the scaled image size.
        UpdateImage();
        // The usable width ends where the arrow begins. For example, a client width of 80 with the
        // arrow at X 62 lays content out within 62 pixels.
        int imW = dropDownRect == Rectangle.Empty ? ClientSize.Width : dropDownRect.X;
        int imH = ClientSize.Height;
        // With neither an image nor visible text, both outputs stay empty and nothing is drawn.
        if(imageToUse is null && String.IsNullOrWhiteSpace(Text)) {
            return;
        }
        if(imageToUse is not null && String.IsNullOrWhiteSpace(Text)) {
            // Image only: centred and clamped at 0. A 32x32 image in a 61x61 client lands at
            // ceil(14.5) = 15 on both axes.
            imageLocation = new(Math.Max(0, (int)Math.Ceiling((imW - imageToUse.Width) / 2f)), Math.Max(0, (int)Math.Ceiling((imH - imageToUse.Height) / 2f)));
            // Top/left alignment pins just one axis to the edge, depending on orientation; the
            // other axis stays centred.
            if(contentAlignment == XContentAlignment.TopOrLeft) {
                switch(imageAndTextOrientation) {
                    case Orientation.Horizontal:
                        imageLocation.X = 1 + Padding.Left;
                        break;
                    case Orientation.Vertical:
                        imageLocation.Y = 1;
                        break;
                }
            }
        } else if(imageToUse is null && !String.IsNullOrWhiteSpace(Text)) {
            // Text only: measured against the usable width minus one pixel, then centred, with
            // sizes rounded up.
            SizeF fnSize = g.MeasureString(Text, Font, imW - 1, stringFormat);
            textRectangle = new((int)Math.Ceiling((imW - fnSize.Width) / 2f), (int)Math.Ceiling((imH - fnSize.Height) / 2f), (int)Math.Ceiling(fnSize.Width), (int)Math.Ceiling(fnSize.Height));
            if(contentAlignment == XContentAlignment.TopOrLeft) {
                switch(imageAndTextOrientation) {
                    case Orientation.Horizontal:
                        textRectangle.X = 1 + Padding.Left;
                        break;
                    case Orientation.Vertical:
                        textRectangle.Y = 1;
                        break;
                }
            }
        } else if(imageToUse is not null && !String.IsNullOrWhiteSpace(Text)) {
            switch(imageAndTextOrientation) {
                case Orientation.Horizontal: {
                    // imageLocation is still Point.Empty here, so the text may use the usable
                    // width minus the image width and an 8-pixel allowance.
                    SizeF fnSize = g.MeasureString(Text, Font, Math.Max(0, imW - (imageLocation.X + imageToUse.Width + 8)), stringFormat);
                    if(contentAlignment == XContentAlignment.Center) {
                        // Centres the image, a 4-pixel gap and the text as one group, with at
                        // least 4 pixels on the left. With a usable width of 100, a 16-pixel image
                        // and 40 pixels of text, the image goes at 20 and the text at 40.
                        imageLocation = new(Math.Max(4, (int)Math.Ceiling((imW - imageToUse.Width - fnSize.Width - 4) / 2f)), (int)Math.Ceiling((imH - imageToUse.Height) / 2f));
                    } else {
                        imageLocation = new(5 + Padding.Left, (int)Math.Ceiling((imH - imageToUse.Height) / 2f));
                    }
                    // Text starts 4 pixels after the image and is vertically centred on its own
                    // height.
                    textRectangle = new(imageLocation.X + imageToUse.Width + 4, (int)Math.Ceiling((imH - fnSize.Height) / 2f), (int)Math.Ceiling(fnSize.Width), (int)Math.Ceiling(fnSize.Height));
                    break;
                }
                case Orientation.Vertical:
                if(buttonStyle == XButtonStyle.Flat) {
                    // A flat button centres vertical content on the full client width when it
                    // still clears the arrow by 4 pixels. With width 100, the arrow at 83 and
                    // content 30 wide: 50 + 15 + 4 = 69 <= 83, so imW becomes 100.
                    if(dropDownRect != Rectangle.Empty) {
                        var measuredSize = g.MeasureString(Text, Font, ClientSize.Width, stringFormat);
                        float fImageCenter = Math.Max(imageToUse.Width, measuredSize.Width) / 2f;
                        if(ClientSize.Width / 2f + fImageCenter + 4 <= dropDownRect.X) {
                            imW = ClientSize.Width;
                        }
                    }
                    SizeF fnSize = g.MeasureString(Text, Font, imW, stringFormat);
                    if(contentAlignment == XContentAlignment.Center) {
                        // The image sits above the text with a 4-pixel gap, the pair centred
                        // vertically with at least a 4-pixel top margin. Top alignment puts the
                        // image at Y 5.
                        imageLocation = new((int)Math.Ceiling((imW - imageToUse.Width) / 2f), Math.Max(4, (int)Math.Ceiling((imH - imageToUse.Height - fnSize.Height - 4) / 2f)));
                    } else {
                        imageLocation = new((int)Math.Ceiling((imW - imageToUse.Width) / 2f), 5);
                    }
                    textRectangle = new((int)Math.Ceiling((imW - fnSize.Width) / 2f), imageLocation.Y + imageToUse.Height + 4, (int)Math.Ceiling(fnSize.Width), (int)Math.Ceiling(fnSize.Height));
                } else {
                    // Other styles use the same vertical stacking but always keep to the width
                    // left of the arrow.
                    SizeF fnSize = g.MeasureString(Text, Font, imW, stringFormat);
                    if(contentAlignment == XContentAlignment.Center) {
                        imageLocation = new((int)Math.Ceiling((imW - imageToUse.Width) / 2f), Math.Max(4, (int)Math.Ceiling((imH - imageToUse.Height - fnSize.Height - 4) / 2f)));
                    } else {
                        imageLocation = new((int)Math.Ceiling((imW - imageToUse.Width) / 2f), 5);
                    }
                    textRectangle = new((int)Math.Ceiling((imW - fnSize.Width) / 2f), imageLocation.Y + imageToUse.Height + 4, (int)Math.Ceiling(fnSize.Width), (int)Math.Ceiling(fnSize.Height));
                }
                break;
            }
        }
        // A disabled single-character label is nudged one pixel up and left.
        if(!Enabled && !enableSplitterNotButton && !String.IsNullOrWhiteSpace(Text) && Text.Length == 1) {
            --textRectangle.X;
            --textRectangle.Y;
        }
    }

    /// <summary>
    /// Draws a glossy highlight over a rectangle in layers: an outer shadow, a bottom-lit face, a
    /// lower glow, an upper gloss cap and a lower rim. PaintImage uses it for round buttons that
    /// have text but no image.
    /// </summary>
    internal static void DrawHighlighting(Graphics g, Rectangle clientRectangle, bool selected, bool pressed) {
        Rectangle borderRectangle = clientRectangle;
        // Arcs use a rectangle one pixel inside the client rectangle so they stay within the
        // outline.
        borderRectangle.Inflate(-1, -1);

        Rectangle irAround = clientRectangle;
        irAround.Offset(1, 1);
        // The shadow rectangle is shifted by one pixel and grown by two on each side, so it spills
        // past the button edge, mostly down and right.
        irAround.Inflate(2, 2);
        Color baCutColor = Color.FromArgb(int.Parse("7C8CA4", System.Globalization.NumberStyles.HexNumber));
        Color baDarkDot = Color.FromArgb(int.Parse("99ABC6", System.Globalization.NumberStyles.HexNumber));
        Color baHighlight = Color.White;
        Color baFace = Color.White;

        Rectangle irUpper;
        using(GraphicsPath btos = new()) {
            btos.AddRectangle(irAround);
            using PathGradientBrush basemap = new(btos);
            {
                basemap.WrapMode = WrapMode.Clamp;
            }
            {
                // Width/2 and Height/2 are integer divisions done before the float cast.
                basemap.CenterPoint = new((float)(irAround.Left + irAround.Width / 2), (float)(irAround.Top + irAround.Height / 2));
            }
            {
                basemap.CenterColor = Color.FromArgb(180, Color.Black);
            }
            {
                basemap.SurroundColors = new[] { Color.Transparent };
            }
            Blend bl = new(3);
            // For a path gradient, position 0 is the outline and 1 the centre point. The shadow
            // fades from transparent at the edge to full strength 20% of the way in.
            bl.Factors = new[] { 0F, 1F, 1F };
            bl.Positions = new[] { 0F, 0.2F, 1F };
            basemap.Blend = bl;
            g.FillPath(basemap, btos);
        }
        using(Pen pen1 = new(baCutColor, 1)) {
            g.DrawRectangle(pen1, clientRectangle);
        }
        using(GraphicsPath btos = new()) {
            btos.AddRectangle(clientRectangle);
            using(PathGradientBrush basemap = new(btos)) {
                {
                    basemap.WrapMode = WrapMode.Clamp;
                }
                {
                    // Centring at the bottom edge makes the face brightest at the bottom middle
                    // and darker toward the outline.
                    basemap.CenterPoint = new((float)(clientRectangle.Left + clientRectangle.Width / 2), (float)clientRectangle.Bottom);
                }
                {
                    basemap.CenterColor = baHighlight;
                }
                {
                    basemap.SurroundColors = new[] { baDarkDot };
                }
                Blend bl = new(3);
                bl.Factors = new[] { 0F, 0.8F, 1F };
                bl.Positions = new[] { 0F, 0.5F, 1F };
                basemap.Blend = bl;
                g.FillPath(basemap, btos);
            }
        }
        // Half-width, half-height glow placed below the vertical centre. For a 60x40 rectangle
        // that is 30x20 at X+15, Y+20.
        irUpper = new(0, 0, clientRectangle.Width / 2, clientRectangle.Height / 2);
        irUpper.X = clientRectangle.X + (clientRectangle.Width - irUpper.Width) / 2;
        irUpper.Y = clientRectangle.Y + clientRectangle.Height / 2;
        using(GraphicsPath path1 = new()) {
            path1.AddRectangle(irUpper);
            using PathGradientBrush basemap1 = new(path1);
            {
                basemap1.WrapMode = WrapMode.Clamp;
            }
            {
                basemap1.CenterPoint = new((float)(clientRectangle.Left + clientRectangle.Width / 2), (float)clientRectangle.Bottom);
            }
            {
                basemap1.CenterColor = Color.White;
            }
            {
                basemap1.SurroundColors = new[] { Color.Transparent };
            }
            g.FillPath(basemap1, path1);
        }
        using(GraphicsPath btos1 = new()) {
            int B1 = 160;
            // A start angle of 180 + (180 - 160) / 2 = 190 with a 160-degree sweep gives an arc
            // that is symmetric about the top.
            int R1 = 180 + (180 - B1) / 2;
            btos1.AddPie(borderRectangle, R1, B1);

            PointF[] points = btos1.PathPoints;
            // The endpoints are taken from the first and last path points of the pie figure.
            Point endSun31 = Point.Round(points[0]);

            points = btos1.PathPoints;
            Point endSun1 = Point.Round(points[points.Length - 1]);

            // The closing apex sits horizontally centred, 3 pixels above the point taken as
            // endSun1, giving the gloss a shallow pointed base.
            Point endSun2 = new(borderRectangle.Left + borderRectangle.Width / 2, endSun1.Y - 3);
            btos1.AddLines(new Point[] { endSun1, endSun2, endSun31 });
            using(PathGradientBrush basemap1 = new(btos1)) {
                {
                    basemap1.WrapMode = WrapMode.Clamp;
                }
                {
                    basemap1.CenterPoint = endSun2;
                }
                {
                    basemap1.CenterColor = Color.Transparent;
                }
                {
                    basemap1.SurroundColors = new[] { baFace };
                }
                Blend bl = new(3);
                bl.Factors = new[] { 0.3F, 0.8F, 1F };
                bl.Positions = new[] { 0F, 0.5F, 1F };
                basemap1.Blend = bl;
                g.FillPath(basemap1, btos1);
            }
            using LinearGradientBrush basemap = new(new Point(clientRectangle.Left, clientRectangle.Top), new Point(clientRectangle.Left, endSun31.Y), Color.White, Color.Transparent);
            {
                Blend bl = new(4);
                bl.Factors = new[] { 0F, 0.4F, 0.8F, 1F };
                bl.Positions = new[] { 0F, 0.3F, 0.4F, 1F };
                basemap.Blend = bl;
            }
            g.FillPath(basemap, btos1);
        }
        using(GraphicsPath btos = new()) {
            int B1 = 160;
            int R1 = 180 + (180 - B1) / 2;
            btos.AddPie(borderRectangle, R1, B1);
            using Pen bias = new(Color.White);
            g.DrawPath(bias, btos);
        }
        using(GraphicsPath loops = new()) {
            int B1 = 160;
            // A start angle of (180 - 160) / 2 = 10 with the same sweep mirrors the cap onto the
            // lower half.
            int R1 = (180 - B1) / 2;
            loops.AddPie(borderRectangle, R1, B1);

            PointF[] points = loops.PathPoints;
            Point endSun3 = Point.Round(points[0]);

            Rectangle insll = borderRectangle;
            insll.Inflate(-1, -1);
            B1 = 160;
            R1 = (180 - B1) / 2;
            // The same pie one pixel smaller is added to the path, and both figures are filled
            // together with a faint gradient.
            loops.AddPie(insll, R1, B1);
            using LinearGradientBrush glbg = new(new Point(borderRectangle.Left, borderRectangle.Bottom), new Point(borderRectangle.Left, endSun3.Y - 1), baFace, Color.FromArgb(50, baFace));
            g.FillPath(glbg, loops);
        }
    }

    protected override void OnCreateControl() {
        base.OnCreateControl();
        // The UI-state message is sent only once the control has a parent.
        if(Parent is null) {
            return;
        }
        if(useMnemonic) {
            UpdateMnemonic();
        }
    }

    protected override void OnForeColorChanged(EventArgs e) {
        // The previous brush is disposed before being replaced, so only one brush is held at a
        // time.
        textBrush?.Dispose();
        textBrush = new(ForeColor);
        base.OnForeColorChanged(e);
    }

    protected override bool ProcessMnemonic(char charCode) {
        // The mnemonic fires only while Alt is actually held, and only when the main body is
        // active. It then goes through OnClick, so the click and dialog result behave as for a
        // mouse click.
        if(useMnemonic && Enabled && !enableSplitterNotButton && IsMnemonic(charCode, Text) && ModifierKeys.HasFlag(Keys.Alt)) {
            // A plain EventArgs skips the mouse-button check, and the missing location counts as X
            // 0. In split mode that is never right of the arrow's left edge, so the main action
            // runs.
            OnClick(EventArgs.Empty);
            return true;
        }
        return base.ProcessMnemonic(charCode);
    }

    protected override void OnChangeUICues(UICuesEventArgs e) {
        base.OnChangeUICues(e);
        // Only switches the underline on; hiding it again is left to the UseMnemonic setter.
        if(useMnemonic && ModifierKeys.HasFlag(Keys.Alt)) {
            stringFormat.HotkeyPrefix = HotkeyPrefix.Show;
        }
    }

    protected override void OnMouseDown(MouseEventArgs e) {
        // Takes focus before the base raises MouseDown.
        Focus();
        base.OnMouseDown(e);
    }

    protected override void OnClick(EventArgs e) {
        MouseEventArgs? me = e as MouseEventArgs;
        // Right and middle clicks are ignored. Keyboard and mnemonic clicks arrive without
        // MouseEventArgs and are allowed.
        if(me is not null && (me.Button & MouseButtons.Left) != MouseButtons.Left) {
            return;
        }
        Form? fen;
        if(dropDownMenu is not null) {
            if(dropDownStyle) {
                // In drop-down style any click opens the menu just below the button's bottom-left
                // corner and never raises Click.
                OnDropDown(new(0, ClientSize.Height));
                return;
            }
            Point pt = me is null ? Point.Empty : me.Location;
            // In split style a click right of the arrow's left edge opens the menu instead of
            // clicking.
            if(pt.X > dropDownRectangle.Left) {
                OnDropDown(new(0, ClientSize.Height));
                return;
            }
            // Clicks on the body of a splitter-only button do nothing.
            if(enableSplitterNotButton) {
                return;
            }
            fen = FindForm();
        } else {
            fen = FindForm();
        }
        if(fen is not null) {
            // The form's DialogResult is set before Click is raised.
            fen.DialogResult = dialogResult;
        }
        base.OnClick(e);
    }

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
        try {
            // update image scaling
            if(imageToUse is not null && !DesignMode && specified.HasFlag(BoundsSpecified.Width)) {
                ResetImage();
            }
        } catch(Exception) {
        }
        base.ScaleControl(factor, specified);
    }

    protected override void OnDpiChangedAfterParent(EventArgs e) {
        // The renderer learns the new DPI before the cache is cleared, so the next UpdateImage
        // call renders at that DPI.
        XamlRenderer.DpiChanged(DeviceDpi);
        ResetImage();
        base.OnDpiChangedAfterParent(e);
    }

    protected override void OnClientSizeChanged(EventArgs e) {
        base.OnClientSizeChanged(e);
        try {
            // The arrow area depends on client width and height. Failures during resizing are
            // ignored.
            UpdateDropDownRectangle();
        } catch {
        }
    }

    protected virtual void OnDropDown(Point position) {
        // Expects a non-null menu; OnClick calls it only inside its menu branch. Overridable so
        // subclasses can change how the menu opens.
        dropDownMenu!.Show(this, position);
    }

    protected override void PaintContent(Graphics g) {
        // Flat style takes priority over RoundBorder; the flat painter handles round shapes itself
        // through CreatePath.
        if(buttonStyle == XButtonStyle.Flat) {
            PaintFlatContent(g);
            return;
        }
        if(roundBorder) {
            PaintRoundContent(g);
            return;
        }
        PaintRectangleContent(g);
    }

    protected virtual void PaintRoundContent(Graphics g) {
        using GraphicsPath backgroundPath = CreatePath(ClientRectangle);

        using PathGradientBrush pgb = new(backgroundPath);
        bool ddVisible = IsDropDownVisible;
        {
            pgb.CenterColor = BackColor;
            pgb.SurroundColors = new[] { Color.Transparent };
            // FocusScales keeps the centre colour over the inner 80% before fading to transparent
            // at the edge.
            pgb.FocusScales = new(0.8f, 0.8f);
        }
        g.FillPath(pgb, backgroundPath);

        // A checked button always gets the hover tint at alpha 160, whatever the base class's
        // Alpha value is.
        int alpha = Alpha;
        if(isChecked) {
            alpha = 160;
        }
        if(alpha > 0) {
            if(!enableSplitterNotButton) {
                pgb.CenterColor = Color.FromArgb(Math.Min(255, alpha), hotColor);
                g.FillPath(pgb, backgroundPath);
            }
        } else {
            // The focus cue is drawn only when there is no hover tint.
            PaintFocus(g, ddVisible);
        }
        // The pressed tint uses FillSplitButton, so in split mode the arrow area can stay
        // unpressed.
        if((State == XButtonState.Pressed && !enableSplitterNotButton) | ddVisible) {
            pgb.CenterColor = Color.FromArgb(120, hotColor);
            FillSplitButton(g, backgroundPath, pgb);
        }

        CalculatePositions(g, out Point imageLocation, out Rectangle textRectangle, out Rectangle dropDownRect);

        PaintImage(g, imageLocation);

        // This dark overlay comes after the image but before the text, so it darkens the image but
        // not the label.
        if(State == XButtonState.Pressed || ddVisible) {
            pgb.CenterColor = Color.FromArgb(50, Color.Black);
            FillSplitButton(g, backgroundPath, pgb);
        }

        PaintText(g, textRectangle);

        PaintDropDownArrow(g, dropDownRect);

        PaintBorders(g, ddVisible);
    }

    protected virtual void PaintFlatContent(Graphics g) {
        // Margin scales with DPI but is at least 1. At scale 1.5 it is ceil(3) = 3.
        int margin = Math.Max(1, (int)Math.Ceiling(2f * XForm.ScaleFactor.Width));
        // The half-pixel offset puts the outline on pixel centres, so thin strokes render evenly.
        RectangleF rectangle = new(margin + 0.5f, margin + 0.5f, ClientSize.Width - 2 * margin - 1F, ClientSize.Height - 2 * margin - 1F);
        float radius = 4F * XForm.ScaleFactor.Width;
        float borderThickness = Math.Max(1f, XForm.ScaleFactor.Width);
        bool showDropDown = IsDropDownVisible;
        bool pressed = State == XButtonState.Pressed || showDropDown;
        // Treats 160 as full hover strength, so Alpha 80 gives a ratio of 0.5.
        float alphaRatio = Alpha / 160f;
        var role = EffectiveRole;

        g.SmoothingMode = SmoothingMode.AntiAlias;
        using GraphicsPath path = roundBorder ? CreatePath(rectangle) : CreateRoundedRectanglePath(rectangle, radius);
        if(role == XButtonRole.Primary) {
            // Primary fill: disabled uses alpha 110; pressed darkens 18% toward black; hovering
            // lightens by up to 12%, for example 6% at ratio 0.5.
            Color accent = backColor == Color.Transparent ? AccentColor : backColor;
            if(!Enabled) {
                accent = Color.FromArgb(110, accent);
            } else if(!enableSplitterNotButton) {
                accent = pressed ? BlendColors(accent, Color.Black, 0.18F) : BlendColors(accent, Color.White, 0.12F * alphaRatio);
            }
            using SolidBrush accentBrush = new(accent);
            g.FillPath(accentBrush, path);
        } else if(backColor != Color.Transparent) {
            using SolidBrush backgroundBrush = new(backColor);
            g.FillPath(backgroundBrush, path);
        }
        if(role != XButtonRole.Primary && !enableSplitterNotButton) {
            Color roleColor = role == XButtonRole.Danger ? DangerColor : highlightColor;
            // Non-primary veil strength: Danger 64 and others 28 at full hover, plus 42 when
            // checked, plus 40 or 24 when pressed. A fully hovered, checked, pressed Ghost gets 28
            // + 42 + 24 = 94.
            int roleVeil = role == XButtonRole.Danger ? (int)(64 * alphaRatio) : (int)(28 * alphaRatio);
            if(isChecked) {
                roleVeil += 42;
            }
            if(pressed) {
                roleVeil += role == XButtonRole.Danger ? 40 : 24;
            }
            if(roleVeil > 0) {
                using SolidBrush roleBrush = new(Color.FromArgb(Math.Min(255, roleVeil), roleColor));
                g.FillPath(roleBrush, path);
            }
        }
        // Danger always gets its outline, drawn at alpha 110 when disabled.
        if(role == XButtonRole.Danger) {
            using Pen dangerPen = new(Enabled ? DangerColor : Color.FromArgb(110, DangerColor), borderThickness);
            g.DrawPath(dangerPen, path);
        }
        // An unchecked Ghost draws a border only if the base's ShowBorders is Always; the border
        // drifts toward AccentColor as hover grows.
        if(role == XButtonRole.Ghost && ShowBorders == XBorderVisibility.Always && !isChecked) {
            using Pen borderPen = new(Enabled ? BlendColors(BorderColor, AccentColor, alphaRatio) : BorderColor, borderThickness);
            g.DrawPath(borderPen, path);
        }
        // A checked Ghost gets a faint highlight outline and, if set, a small vertically centred
        // accent bar on the left.
        if(role == XButtonRole.Ghost && !enableSplitterNotButton && isChecked) {
            using Pen borderPen = new(Color.FromArgb(80, highlightColor), borderThickness);
            g.DrawPath(borderPen, path);
            if(!checkedAccentColor.IsEmpty) {
                float accentWidth = 3F * XForm.ScaleFactor.Width;
                // The bar is 3 scaled pixels wide, and its height is the smaller of 8 scaled
                // pixels and 45% of the button height.
                float accentHeight = Math.Min(8F * XForm.ScaleFactor.Height, rectangle.Height * 0.45F);
                using GraphicsPath accentPath = CreateRoundedRectanglePath(new(rectangle.Left + 3F * XForm.ScaleFactor.Width, rectangle.Top + (rectangle.Height - accentHeight) / 2F, accentWidth, accentHeight), accentWidth / 2F);
                using SolidBrush accentBrush = new(checkedAccentColor);
                g.FillPath(accentBrush, accentPath);
            }
        }
        // The focus cue shows only when not hovering.
        if(alphaRatio == 0) {
            PaintFocus(g, showDropDown);
        }

        CalculatePositions(g, out Point imageLocation, out Rectangle textRectangle, out Rectangle dropDownRect);
        // Dimming applies only to enabled, unchecked buttons with an image. It scales the image's
        // alpha to 0.6 while hovered and 0.4 otherwise.
        if(dimImageWhenUnchecked && !isChecked && imageToUse is not null && Enabled) {
            float alpha = alphaRatio > 0 ? 0.6F : 0.4F;
            using ImageAttributes attributes = new();
            attributes.SetColorMatrix(new ColorMatrix() { Matrix33 = alpha });
            g.DrawImage(imageToUse, new Rectangle(imageLocation, imageToUse.Size), 0, 0, imageToUse.Width, imageToUse.Height, GraphicsUnit.Pixel, attributes);
        } else {
            PaintImage(g, imageLocation);
        }
        PaintText(g, textRectangle);
        PaintDropDownArrow(g, dropDownRect);
    }

    private static Color BlendColors(Color background, Color overlay, float amount) {
        // Linear interpolation per channel, alpha included, with amount clamped to [0, 1] and
        // results truncated. Blending (68, 114, 162) toward black by 0.18 gives (55, 93, 132).
        amount = Math.Max(0F, Math.Min(1F, amount));
        return Color.FromArgb(
            (int)(background.A + (overlay.A - background.A) * amount),
            (int)(background.R + (overlay.R - background.R) * amount),
            (int)(background.G + (overlay.G - background.G) * amount),
            (int)(background.B + (overlay.B - background.B) * amount));
    }

    private static GraphicsPath CreateRoundedRectanglePath(RectangleF rectangle, float radius) {
        GraphicsPath path = new();
        // The diameter is capped at the shorter side, so a short rectangle becomes a capsule. A
        // radius of 4 on a rectangle 6 high gives a diameter of 6.
        float diameter = Math.Min(radius * 2F, Math.Min(rectangle.Width, rectangle.Height));
        // Under one pixel, arcs would degenerate, so a plain rectangle is returned instead.
        if(diameter < 1F) {
            path.AddRectangle(rectangle);
            return path;
        }
        // Corners are added clockwise from the top-left, and GraphicsPath joins them with straight
        // edges.
        path.AddArc(rectangle.Left, rectangle.Top, diameter, diameter, 180F, 90F);
        path.AddArc(rectangle.Right - diameter, rectangle.Top, diameter, diameter, 270F, 90F);
        path.AddArc(rectangle.Right - diameter, rectangle.Bottom - diameter, diameter, diameter, 0F, 90F);
        path.AddArc(rectangle.Left, rectangle.Bottom - diameter, diameter, diameter, 90F, 90F);
        path.CloseFigure();
        return path;
    }

    protected virtual void PaintRectangleContent(Graphics g) {
        // Content area inset by the base's border width on every side.
        Rectangle rectangle = new(
            (int)BorderWidth,
            (int)BorderWidth,
            ClientSize.Width - (int)Math.Ceiling(BorderWidth * 2),
            ClientSize.Height - (int)Math.Ceiling(BorderWidth * 2));
        if(backColor != Color.Transparent) {
            using(GraphicsPath backgroundPath = CreatePath(rectangle)) {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillPath(new SolidBrush(backColor), backgroundPath);
            }
        }

        bool ddVisible = IsDropDownVisible;
        using(GraphicsPath backgroundPath = CreatePath(rectangle)) {
            int alpha = Alpha;
            // Checked buttons and open menus force full tint strength.
            if(isChecked || ddVisible) {
                alpha = 160;
            }

            if(alpha > 0) {
                // Splits the area into a top third and a lower two-thirds band. With a 61x61
                // client and RealBorderWidth 1, width is 59 and height 58, so the upper band is
                // about 20 pixels high.
                float width = (ClientSize.Width - 1F) - RealBorderWidth;
                float height = (ClientSize.Height - 2F) - RealBorderWidth;
                RectangleF rect = new(1F, height / 3F, width, height * 2F / 3F + 2F);
                if(!enableSplitterNotButton) {
                    RectangleF rect1 = new(1F, 1F, width, height / 3F + 1F);
                    Color c11 = Color.FromArgb(Math.Min(255, alpha), hotColor);
                    Color c12 = ControlPaint.LightLight(c11);
                    using(LinearGradientBrush pgb = new(rect1, c11, c12, 90F)) {
                        // Each gradient is clipped to its own band so it only colours that part of
                        // the background path.
                        g.SetClip(rect1);
                        g.FillPath(pgb, backgroundPath);
                        g.ResetClip();
                    }
                    Color c21 = Color.FromArgb(Math.Min(255, alpha), hotColor);
                    using(LinearGradientBrush pgb = new(rect, c21, c11, 90F)) {
                        g.SetClip(rect);
                        g.FillPath(pgb, backgroundPath);
                        g.ResetClip();
                    }
                }

                // Pressed or open: stronger tint, limited by FillSplitButton. A checked, idle
                // button gets a lighter uniform tint instead.
                if((State == XButtonState.Pressed && !enableSplitterNotButton) | ddVisible) {
                    using(SolidBrush pgb = new(Color.FromArgb(100, hotColor))) {
                        FillSplitButton(g, backgroundPath, pgb);
                    }
                } else if(isChecked) {
                    using(SolidBrush pgb = new(Color.FromArgb(50, hotColor))) {
                        g.FillPath(pgb, backgroundPath);
                    }
                }

                using(GraphicsPath areaPath = new()) {
                    // An ellipse inset by an eighth of the width on each side, starting near the
                    // bottom and clipped to the lower band, adds a soft glow.
                    int lft = rectangle.Width / 8;
                    RectangleF rectangle2 = new(rect.Left + lft, height - height / 9F, rect.Width - (lft * 2), rect.Height);
                    areaPath.AddEllipse(rectangle2);
                    using(SolidBrush pgb = new(Color.FromArgb(50, Color.White))) {
                        g.SetClip(rect);
                        g.FillPath(pgb, areaPath);
                        g.ResetClip();
                    }
                }

                using(SolidBrush pgb = new(Color.FromArgb(60, Color.White))) {
                    g.FillPath(pgb, backgroundPath);
                }
            } else {
                PaintFocus(g, ddVisible);
            }

            CalculatePositions(g, out Point imageLocation, out Rectangle textRectangle, out Rectangle dropDownRect);

            PaintImage(g, imageLocation);
            PaintText(g, textRectangle);
            PaintDropDownArrow(g, dropDownRect);

            // Borders are drawn in their highlighted form while the menu is open or the button is
            // checked.
            PaintBorders(g, ddVisible || isChecked);
            // Clears any clip left by the steps above before other painting happens.
            g.ResetClip();
        }
    }

    protected virtual void PaintImage(Graphics g, Point imageLocation) {
        if(imageToUse == null) {
            // Without an image, a round button with text gets the glossy highlight over the client
            // area, shrunk to fit inside the outline.
            if(RoundBorder && !String.IsNullOrWhiteSpace(Text)) {
                Rectangle imageRectangle = ClientRectangle;
                imageRectangle.X += 1;
                imageRectangle.Y += 1;
                imageRectangle.Width -= 3;
                imageRectangle.Height -= 3;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                DrawHighlighting(g, imageRectangle, State == XButtonState.Hot, State == XButtonState.Pressed);
            }
            return;
        }
        if(Enabled) {
            if(enableSplitterNotButton) {
                // A splitter-only button and a disabled button both draw the image greyed.
                ControlPaint.DrawImageDisabled(g, imageToUse, imageLocation.X, imageLocation.Y, backColor);
                return;
            }
        } else {
            ControlPaint.DrawImageDisabled(g, imageToUse, imageLocation.X, imageLocation.Y, backColor);
            return;
        }

        // Drawn at the cached image's own pixel size, because UpdateImage has already applied
        // scaling.
        g.DrawImage(imageToUse, new RectangleF(imageLocation, imageToUse.Size));
    }

    protected virtual void PaintText(Graphics g, Rectangle textRectangle) {
        // Skips empty text and an empty rectangle, which CalculatePositions leaves when there is
        // no text.
        if(String.IsNullOrEmpty(Text) || textRectangle.Width == 0 || textRectangle.Height == 0) {
            return;
        }
        if(useMnemonic) {
            if(DesignMode) {
                // The designer always shows the mnemonic underline.
                stringFormat.HotkeyPrefix = HotkeyPrefix.Show;
            }
        }
        if(Enabled && !enableSplitterNotButton) {
            // White text is used on the solid accent fill of a flat Primary button.
            bool useWhiteLabel = buttonStyle == XButtonStyle.Flat && EffectiveRole == XButtonRole.Primary;
            g.DrawString(Text, Font, useWhiteLabel ? Brushes.White : textBrush, textRectangle, stringFormat);
            return;
        }

        // A disabled or splitter-only label uses the system greyed-text rendering.
        ControlPaint.DrawStringDisabled(g, Text, Font, SystemColors.GrayText, textRectangle, stringFormat);
    }

    protected virtual void PaintDropDownArrow(Graphics g, Rectangle dropDownRect) {
        if(dropDownRect.Width == 0 || dropDownRect.Height == 0 || forceDropDownHide) {
            return;
        }
        // The width is forced even and at least 6, so the tip at width/2 is a whole pixel. At
        // scale 1.1, ceil(8.8) = 9 becomes 8, giving height 4.
        int width = Math.Max(6, (int)Math.Ceiling(8F * XForm.ScaleFactor.Width) & ~1);
        int height = width / 2;
        int x = dropDownRect.X + (dropDownRect.Width - width) / 2;
        int y = dropDownRect.Y + (dropDownRect.Height - height) / 2;
        // A downward-pointing triangle centred in the arrow area.
        Point[] arrow = new[] {
            new Point(x, y),
            new Point(x + width, y),
            new Point(x + width / 2, y + height)
        };
        if(Enabled) {
            g.FillPolygon(textBrush, arrow);
        } else {
            g.FillPolygon(SystemBrushes.ControlDark, arrow);
        }
        // Drop-down style has no separator, because the whole button acts as the arrow.
        if(dropDownStyle) {
            return;
        }
        int x2 = dropDownRect.X + 2;
        if(Enabled) {
            g.DrawLine(BorderShadowPen, new Point(x2, dropDownRect.Y + 6), new Point(x2, dropDownRect.Height - 6));
        } else {
            g.DrawLine(SystemPens.ControlDark, new Point(x2, dropDownRect.Y + 6), new Point(x2, dropDownRect.Height - 6));
        }
    }

    protected override GraphicsPath CreatePath(RectangleF rectangle) {
        // A round border turns every shape path into the ellipse inscribed in the rectangle.
        // Backgrounds, borders and clipping all come through here.
        if(roundBorder) {
            GraphicsPath pth = new();
            pth.AddEllipse(rectangle);
            return pth;
        }
        return base.CreatePath(rectangle);
    }

    protected override void UpdateBordersPaths() {
        if(roundBorder) {
            BorderShadowPath?.Dispose();
            // The shadow and focus ellipses share a one-pixel inset; the outer border uses the
            // full client area less one pixel.
            Rectangle routlineRect = new(1, 1, ClientSize.Width - 3, ClientSize.Height - 3);
            BorderShadowPath = CreatePath(routlineRect);
            BorderPath?.Dispose();
            Rectangle routlineRect1 = new(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            BorderPath = CreatePath(routlineRect1);
            Rectangle rinlineRect = new(1, 1, ClientSize.Width - 3, ClientSize.Height - 3);
            FocusPath = CreatePath(rinlineRect);
        } else {
            base.UpdateBordersPaths();
        }
    }

    protected virtual void UpdateDropDownRectangle() {
        // The area is empty when hidden, when neither a menu nor forced display is set, or after
        // disposal.
        if(forceDropDownHide || (!forceDropDownDisplay && dropDownMenu is null) || IsDisposed) {
            dropDownRectangle = Rectangle.Empty;
            return;
        }
        // Base arrow width is 17 logical pixels, truncated after scaling.
        int dropDownRectWidth = (int)(17F * XForm.ScaleFactor.Width);
        int dropDownRectHeight = Math.Max(0, ClientSize.Height - (int)(RealBorderWidth * 2));
        if(roundBorder) {
            // Round buttons get a narrower box over the middle half of the height. At 80x40 with
            // scale 1 and border 1 this gives (62, 9, 16, 19) instead of (62, 1, 17, 38).
            dropDownRectangle = new(
                (int)(ClientSize.Width - RealBorderWidth - dropDownRectWidth),
                dropDownRectHeight / 4,
                dropDownRectWidth - 1,
                dropDownRectHeight / 2
            );
        } else {
            dropDownRectangle = new(
                (int)(ClientSize.Width - RealBorderWidth - dropDownRectWidth),
                (int)RealBorderWidth,
                dropDownRectWidth,
                dropDownRectHeight
            );
        }
    }

    protected override void Dispose(bool disposing) {
        if(disposing) {
            // ResetImage disposes the resampled bitmap; the brush and format are then released and
            // nulled.
            ResetImage();
            dropDownMenu = null;
            if(textBrush != null) {
                textBrush.Dispose();
                textBrush = null!;
            }
            if(stringFormat is not null) {
                stringFormat.Dispose();
                stringFormat = null!;
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Inclusive range check on the enum's integer value.
    /// </summary>
    private static bool IsEnumValid(int value, int minValue, int maxValue) => value >= minValue && value <= maxValue;

    private void FillSplitButton(Graphics g, GraphicsPath path, Brush brush) {
        // The whole shape is filled when there is no split or the menu is open, or when the mouse
        // is right of the arrow's left edge. Otherwise the arrow area is excluded, so only the
        // main part looks pressed.
        if(dropDownMenu == null || dropDownStyle) {
            g.FillPath(brush, path);
        } else if(dropDownMenu.Visible) {
            g.FillPath(brush, path);
        } else if(PointToClient(MousePosition).X > dropDownRectangle.Left || IsDropDownVisible) {
            g.FillPath(brush, path);
        } else {
            using Region region = new(path);
            region.Exclude(dropDownRectangle);
            // The graphics state is saved and restored so the clip does not leak into later
            // drawing.
            GraphicsState s = g.Save();
            g.SetClip(region, CombineMode.Replace);
            g.FillPath(brush, path);
            g.Restore(s);
        }
    }

    private void DropDown_VisibleChanged(Object? sender, EventArgs e) {
        // Repaints so the pressed look follows the menu opening and closing.
        if(!IsDisposed && Created) {
            Invalidate();
        }
    }

    private void UpdateMnemonic() {
        try {
            if(isMnemonicDisplayed) {
                return;
            }
            const uint WM_CHANGEUISTATE = 0x0127;
            const int UIS_SET = 1;
            const int UISF_HIDEFOCUS = 0x1;
            const int UISF_HIDEACCEL = 0x2;
            // Sends UIS_SET with both hide flags in the high word, so wParam is (3 << 16) | 1.
            // Reading Handle here can create the window.
            NativeMethods.SendMessage(Handle, WM_CHANGEUISTATE, (IntPtr)((UISF_HIDEACCEL | UISF_HIDEFOCUS) << 16 | UIS_SET), IntPtr.Zero);
            // Set only after a successful send; a failure leaves it false, so the next call tries
            // again.
            isMnemonicDisplayed = true;
        } catch(Exception) {
        }
    }

    private void ResetImage() {
        // Only normalImageHi is disposed. Other cached images, such as the source, a XAML render,
        // a thumbnail or the shield, are just dropped.
        imageToUse = null;
        if(normalImageHi is null) {
            return;
        }
        normalImageHi.Dispose();
        normalImageHi = null;
    }

    private void UpdateImage() {
        try {
            // An existing cache entry, including the UAC shield, is kept as is.
            if(imageToUse != null) {
                return;
            }
            // A XAML key takes priority. It renders at the logical size, or the source image's
            // size, times ScaleFactor at 96 DPI.
            if(!String.IsNullOrWhiteSpace(imageKey) && XamlRenderer.IsLoaded) {
                int imW = imageSize.IsEmpty ? normalImage!.Width : imageSize.Width;
                int imH = imageSize.IsEmpty ? normalImage!.Height : imageSize.Height;
                Bitmap bmpx = XamlRenderer.Get(imageKey!, (int)(imW * XForm.ScaleFactor.Width), (int)(imH * XForm.ScaleFactor.Height), 96);
                imageToUse = bmpx;
            }
            if(imageToUse == null && normalImage != null) {
                if(!imageSize.IsEmpty) {
                    // Logical size is scaled and rounded up with a minimum of 1, so 16x16 at scale
                    // 1.5 becomes 24x24.
                    int imW = Math.Max(1, (int)Math.Ceiling(imageSize.Width * XForm.ScaleFactor.Width));
                    int imH = Math.Max(1, (int)Math.Ceiling(imageSize.Height * XForm.ScaleFactor.Height));
                    normalImageHi = new(imW, imH, PixelFormat.Format32bppPArgb);
                    using(Graphics g = Graphics.FromImage(normalImageHi)) {
                        using ImageAttributes atb = new();
                        // SourceCopy with bicubic resampling writes the scaled pixels straight
                        // into the premultiplied bitmap.
                        g.CompositingMode = CompositingMode.SourceCopy;
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        // TileFlipXY mirrors edge pixels when sampling, which keeps a faint halo
                        // off the resized image's border.
                        atb.SetWrapMode(WrapMode.TileFlipXY);
                        g.DrawImage(normalImage, new Rectangle(0, 0, imW, imH), 0, 0, normalImage.Width, normalImage.Height, GraphicsUnit.Pixel, atb);
                    }
                    imageToUse = normalImageHi;
                } else if(XForm.ScaleFactor.Width != 1f || XForm.ScaleFactor.Height != 1f) {
                    // Without a logical size, a non-unit scale produces a scaled thumbnail of the
                    // source.
                    imageToUse = normalImage.GetThumbnailImage((int)(normalImage.Width * XForm.ScaleFactor.Width), (int)(normalImage.Height * XForm.ScaleFactor.Height), null, IntPtr.Zero);
                } else { 
                    // At scale 1 the source image is used directly. Any exception leaves the cache
                    // null, and no image is drawn.
                    imageToUse = normalImage;
                }
            }
        } catch(Exception) {
        }
    }
}
