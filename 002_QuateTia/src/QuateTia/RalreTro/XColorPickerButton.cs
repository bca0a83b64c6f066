/*
 * A drop-down button that paints its text area in a selected color and, when dropped down, opens a
 * popup form hosting a private color plate. OnDropDown builds the plate and subscribes to its
 * SelectedColorChanged and MoreColors events. A pick on the plate updates the plate's color, which
 * calls ColorBoxSelected; that closes or hides the popup and copies the color to the button. "More
 * colors" opens a ColorDialog whose result is written back into the plate through
 * XMoreColorEventArgs. PopupClosed unhooks and disposes the plate and sets Locked back to false on
 * any enclosing XPopupForm that OnDropDown set to true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Provides a button with the ability to select a color.
    /// </summary>
    [DefaultEvent("SelectedColorChanged")]
    public class XColorPickerButton : XButton
    {
        /// <summary>
        /// Holds the selected color; SelectedColor reads its Color, and PaintText fills with it, so
        /// it is replaced rather than mutated on every change.
        /// </summary>
        SolidBrush brush;
        /// <summary>
        /// The popup currently shown; set by OnDropDown and cleared to null by PopupClosed or
        /// Dispose, so it is null whenever no drop-down is open.
        /// </summary>
        XPopupForm popup;
        private bool showTransparentColor;
        private string themeColorsText = "Theme colors";
        private string standardColorsText = "Standard colors";
        private string hexadecimalColorText = "Hex color";
        private string transparentColorText = "Transparent color";
        private string moreColorsText = "More colors...";

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public XColorPickerButton() : base()
        {
            // Starts the selection as black, matching the DefaultValue declared on SelectedColor.
            brush = new SolidBrush(Color.Black);
            // The base class is given its own menu strip here; the hiding DropDownMenuStrip
            // property below refuses any replacement, and Dispose releases this one.
            base.DropDownMenuStrip = new ContextMenuStrip();
            // Assigns a placeholder through base because the hiding Text property below throws on
            // every access.
            base.Text = "TTT";
        }

        /// <summary>
        /// Occurs when the user changed the selected color.
        /// </summary>
        public event EventHandler<EventArgs> SelectedColorChanged;

        /// <summary>
        /// Gets or sets the available custom colors of this class.
        /// </summary>
        public static int[] CustomColors { get; set; }

        /// <summary>
        /// Indicates whether the user can choose a transparent color or not.
        /// </summary>
        [Description("Indicates whether the user can choose a transparent color or not.")]
        [DefaultValue(false)]
        public bool ShowTransparentColor
        {
            get
            {
                return showTransparentColor;
            }

            set
            {
                showTransparentColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the theme colors tooltip.
        /// </summary>
        [Description("Text for the theme colors section.")]
        [DefaultValue("Theme colors")]
        public string ThemeColorsText
        {
            get
            {
                return themeColorsText;
            }

            set
            {
                themeColorsText = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the standard colors tooltip.
        /// </summary>
        [Description("Text for the standard colors section.")]
        [DefaultValue("Standard colors")]
        public string StandardColorsText
        {
            get
            {
                return standardColorsText;
            }

            set
            {
                standardColorsText = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the hexadecimal color tooltip.
        /// </summary>
        [Description("Text for the hexadecimal color section.")]
        [DefaultValue("Hex color")]
        public string HexadecimalColorText
        {
            get
            {
                return hexadecimalColorText;
            }

            set
            {
                hexadecimalColorText = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the transparent color button.
        /// </summary>
        [Description("Text for the transparent color button.")]
        [DefaultValue("Transparent color")]
        public string TransparentColorText
        {
            get
            {
                return transparentColorText;
            }

            set
            {
                transparentColorText = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the more colors button.
        /// </summary>
        [Description("Text for the more colors button.")]
        [DefaultValue("More colors...")]
        public string MoreColorsText
        {
            get
            {
                return moreColorsText;
            }

            set
            {
                moreColorsText = value;
            }
        }

        /// <summary>
        /// Specifies the current selected color.
        /// </summary>
        [DefaultValue(typeof(Color), "Black")]
        [Description("Specifies the current selected color.")]
        public Color SelectedColor
        {
            get
            {
                return brush.Color;
            }

            set
            {
                // Returns early when the color is unchanged, so no event is raised.
                // System.Drawing.Color equality also compares known-color identity, so Color.Black
                // and an ARGB-built black count as different.
                if (brush.Color == value)
                {
                    return;
                }

                // The old brush is disposed before the new one is made, because each SolidBrush
                // holds a GDI+ handle.
                if (brush != null)
                {
                    brush.Dispose();
                }

                brush = new SolidBrush(value);

                // Invalidates only when the handle exists and the control is not disposed, so the
                // property can be set before the control is shown.
                if (!IsDisposed)
                {
                    if (Created)
                    {
                        Invalidate();
                    }
                }

                // Raised after the repaint request, so handlers read the new color through
                // SelectedColor.
                SelectedColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the drop down menu strip that is attached to this button.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ContextMenuStrip DropDownMenuStrip
        {
            get
            {
                return base.DropDownMenuStrip;
            }

            set
            {
                // The strip is owned by this control and disposed with it, so it cannot be
                // swapped.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// This property is not supported in this class, and should not be used.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new string Text
        {
            get
            {
                // Both accessors throw, so any code that reads Text through this type fails; the
                // base text stays at the placeholder set in the constructor.
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets a value indicates whether this drop down is visible or not.
        /// </summary>
        public override bool IsDropDownVisible
        {
            get
            {
                // Checks existence, disposal and creation in that order before reading Visible, so
                // a popup that has not yet been shown or has already closed reports false.
                if (popup != null && (popup.IsDisposed == false && popup.Created))
                {
                    return popup.Visible;
                }

                return false;
            }
        }

        /// <summary>
        /// Draws the text of this button based on parameters specified.
        /// </summary>
        /// <param name="g">A graphics object to draw on.</param>
        /// <param name="textRectangle">A rectangle to use for text drawing.</param>
        protected override void PaintText(Graphics g, Rectangle textRectangle)
        {
            // Fills the text rectangle with the color instead of drawing text, which makes the
            // button face a color swatch.
            g.FillRectangle(brush, textRectangle);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this class and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">A value indicates whether to release the managed resources or not.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // An open popup is closed first. The field is cleared here too, because
                // PopupClosed skips its cleanup once the button is disposed.
                if (IsDropDownVisible)
                {
                    popup.AutoHideOrClose();
                    popup = null;
                }

                if (brush != null)
                {
                    brush.Dispose();
                    brush = null;
                }

                if (base.DropDownMenuStrip != null)
                {
                    base.DropDownMenuStrip.Dispose();
                    base.DropDownMenuStrip = null;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnDropDown(Point position)
        {
            XPopupForm parentPopup;
            XColorPlate content;

            // Prevents a second popup from stacking on top of one that is already visible.
            if (IsDropDownVisible)
            {
                return;
            }

            // Finds an enclosing XPopupForm by checking the direct parent, then the grandparent,
            // then the form, and sets its Locked to true. PopupClosed repeats the same lookup to
            // set Locked back to false, so the two searches must stay in step.
            if (Parent is XPopupForm childPopup)
            {
                childPopup.Locked = true;
            }
            else if (Parent != null)
            {
                parentPopup = Parent.Parent as XPopupForm;

                if (parentPopup == null)
                {
                    parentPopup = FindForm() as XPopupForm;
                }

                if (parentPopup != null)
                {
                    parentPopup.Locked = true;
                }
            }

            // CloseInsteadOfHide is set, so each drop-down gets a fresh popup and plate;
            // PopupClosed disposes the plate.
            popup = new XPopupForm() { CloseInsteadOfHide = true };
            // The initial color is given in the object initializer, before the handlers below are
            // attached, so that assignment does not call ColorBoxSelected and close the popup at
            // once.
            content = new XColorPlate(ThemeColorsText, StandardColorsText, HexadecimalColorText, TransparentColorText, MoreColorsText, ShowTransparentColor) { SelectedColor = SelectedColor };
            content.MoreColors += MoreColorsButtonClick;
            content.SelectedColorChanged += ColorBoxSelected;
            // Scaling calls the plate's ScaleControl, which computes its layout and final size
            // from the factor.
            content.Scale(XForm.ScaleFactor);
            popup.Content = content;
            // Places the popup's top-left corner at the button's bottom-left corner in screen
            // coordinates.
            popup.Location = PointToScreen(new Point(0, Height));
            popup.Show(this);
            // Subscribed after Show; PopupClosed also clears popup, which lets a later drop-down
            // proceed.
            popup.FormClosed += PopupClosed;
        }

        private void MoreColorsButtonClick(object sender, XMoreColorEventArgs e)
        {
            using (var colorDialog = new ColorDialog())
            {
                // Seeds the dialog with the shared custom colors, and with the plate's color as
                // passed in the event args.
                colorDialog.CustomColors = CustomColors;
                colorDialog.Color = e.SelectedColor;

                try
                {
                    // Locked stays true while the modal dialog is open and is set back to false in
                    // the finally block.
                    popup.Locked = true;

                    if (colorDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Setting the args' color writes through to the plate's SelectedColor.
                        // That raises the plate's event and so runs ColorBoxSelected, which closes
                        // or hides the popup and updates the button.
                        e.SelectedColor = colorDialog.Color;
                        CustomColors = colorDialog.CustomColors;
                    }
                }
                finally
                {
                    // The null check matters because, if the popup closed during the steps above
                    // and PopupClosed ran, the field is already null.
                    if (popup != null)
                    {
                        popup.Locked = false;
                    }
                }
            }
        }

        private void PopupClosed(object sender, FormClosedEventArgs e)
        {
            XPopupForm parent;

            // When the button is already disposed, only the field is cleared; the plate and the
            // parent popup are left untouched.
            if (!IsDisposed)
            {
                // Handlers are detached before the plate is disposed, so the plate is left holding
                // no references to this button.
                var p = popup.Content as XColorPlate;
                p.MoreColors -= MoreColorsButtonClick;
                p.SelectedColorChanged -= ColorBoxSelected;
                p.Dispose();
                popup.Content = null;

                // Mirrors the lookup in OnDropDown: activates the enclosing popup and sets its
                // Locked back to false.
                if (Parent is XPopupForm parentPopup2)
                {
                    parentPopup2.Activate();
                    parentPopup2.Locked = false;
                }
                else if (Parent != null)
                {
                    parent = Parent.Parent as XPopupForm;

                    if (parent == null)
                    {
                        parent = FindForm() as XPopupForm;
                    }

                    if (parent != null)
                    {
                        parent.Activate();
                        parent.Locked = false;
                    }
                }
                else
                {
                    // With no parent there is no enclosing popup to restore, so the button is only
                    // redrawn.
                    Invalidate();
                }
            }

            popup = null;
        }

        private void ColorBoxSelected(object sender, EventArgs e)
        {
            // The popup is closed or hidden before the button's color changes, so
            // SelectedColorChanged handlers run after the drop-down is dismissed.
            popup.AutoHideOrClose();
            // Reached for every change of the plate's color, whether from a click, the hex box,
            // the transparent choice or the color dialog.
            SelectedColor = (sender as XColorPlate).SelectedColor;
        }

        /// <summary>
        /// Provides data for the More Colors button.
        /// </summary>
        [Serializable]
        public class XMoreColorEventArgs : EventArgs
        {
            private readonly XColorPlate parent;
            private Color selectedColor;

            /// <summary>
            /// Initializes a new instance of this class.
            /// </summary>
            /// <param name="parent">The parent control.</param>
            /// <param name="currentColor">The current color.</param>
            public XMoreColorEventArgs(object parent, Color currentColor)
            {
                // Uses an as cast, so a sender other than XColorPlate leaves parent null; the
                // setter then only stores the color.
                this.parent = parent as XColorPlate;
                selectedColor = currentColor;
            }

            /// <summary>
            /// Gets or sets the current selected color.
            /// </summary>
            public Color SelectedColor
            {
                get
                {
                    return selectedColor;
                }

                set
                {
                    // Storing and then forwarding to the plate means that assigning this property
                    // is how a handler applies a new color to the open plate.
                    selectedColor = value;

                    if (parent != null)
                    {
                        parent.SelectedColor = selectedColor;
                    }
                }
            }
        }

        /// <summary>
        /// Owner-drawn grid of 10 columns by 7 rows of color boxes, with optional "transparent" and
        /// "more colors" rows and a hex text box. All hit testing and drawing read the same layout
        /// fields, so they must be changed together.
        /// </summary>
        [Serializable]
        [DesignTimeVisible(false)]
        private class XColorPlate : Control
        {
            /// <summary>
            /// Column count; colorMatrix's first index runs over these 10 columns, and the second
            /// index over ColorMatrixY rows.
            /// </summary>
            private const int ColorMatrixX = 10;
            private const int ColorMatrixY = 7;
            private const int ColorBoxUnit96Dpi = 12;
            private const int ColorBoxMarginX96Dpi = 3;
            private readonly string themeColorsText;
            private readonly string standardColorsText;
            private readonly string hexadecimalColorText;
            private readonly string transparentColorText;
            private readonly string moreColorsText;
            private readonly bool showTransparentColor;
            /// <summary>
            /// Box edge and gap in pixels, starting at the 96-dpi values and recomputed by
            /// ScaleControl and OnDpiChangedAfterParent.
            /// </summary>
            private int colorBoxUnit;
            private int colorBoxMarginX;
            /// <summary>
            /// Vertical bands: 1 is the top theme row, 2 is the start of the five shaded rows, 3 is
            /// the standard row, and 4 is the hex header below the transparent and more colors
            /// rows.
            /// </summary>
            private int topBoxMargin1;
            private int topBoxMargin2;
            private int topBoxMargin3;
            private int topBoxMargin4;
            private Size colorBoxSize;
            private Font drawingFont;
            /// <summary>
            /// Column and row under the mouse, taken from GetSelectedBox; -1 in either coordinate
            /// means no box.
            /// </summary>
            private Point selectedBox;
            /// <summary>
            /// Hover flags written by GetSelectedBox and read by OnMouseClick and the button
            /// painter, so a click acts on the region found by the last mouse move.
            /// </summary>
            private bool moreColorsSelected;
            private Color[,] colorMatrix;
            private Color selectedColor;
            private bool transparentSelected;
            private Brush foreColorBrush;
            private TextBox txtHex;
            private int oldDpi;

            public XColorPlate(string themeColorsText, string standardColorsText, string hexadecimalColorText, string transparentColorText, string moreColorsText, bool showTransparentColor)
            {
                colorBoxMarginX = ColorBoxMarginX96Dpi;
                colorBoxUnit = ColorBoxUnit96Dpi;
                // At 96 dpi these give topBoxMargin1 = 16, topBoxMargin2 = 32, topBoxMargin3 = 32
                // + 72 + 12 = 116 and topBoxMargin4 = 132. The transparent row adds 20, making it
                // 152.
                topBoxMargin1 = colorBoxUnit + 4;
                topBoxMargin2 = topBoxMargin1 + colorBoxUnit + 4;
                topBoxMargin3 = topBoxMargin2 + 6 * colorBoxUnit + ColorBoxUnit96Dpi;
                topBoxMargin4 = topBoxMargin3 + colorBoxUnit + 4;

                if (showTransparentColor == true)
                {
                    topBoxMargin4 += colorBoxUnit + 8;
                }

                colorBoxSize = new Size(colorBoxUnit, colorBoxUnit);
                drawingFont = new Font("Tahoma", 8F, FontStyle.Bold);
                selectedBox = new Point(-1, -1);
                selectedColor = Color.Black;
                this.themeColorsText = themeColorsText;
                this.standardColorsText = standardColorsText;
                this.hexadecimalColorText = hexadecimalColorText;
                this.transparentColorText = transparentColorText;
                this.moreColorsText = moreColorsText;
                this.showTransparentColor = showTransparentColor;
                // Baseline for OnDpiChangedAfterParent, which scales by the ratio of the new DPI
                // to this one.
                oldDpi = base.DeviceDpi;
                base.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
                base.Name = "XColorPlate";
                // The matrix must exist before any paint or click indexes into it.
                CreateColorMatrix();
            }

            public event EventHandler SelectedColorChanged;

            public event EventHandler<XMoreColorEventArgs> MoreColors;

            /// <summary>
            /// Gets or sets the current selected color.
            /// </summary>
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public Color SelectedColor
            {
                get
                {
                    return selectedColor;
                }

                set
                {
                    selectedColor = value;

                    // txtHex is null until OnCreateControl runs, so a color set earlier is written
                    // to the box at creation instead.
                    if (txtHex != null)
                    {
                        // The handler is detached while the text is rewritten, so the update does
                        // not re-enter TxtHex_TextChanged and set the color again. Only RGB is
                        // written; Color.Transparent shows as FFFFFF.
                        txtHex.TextChanged -= TxtHex_TextChanged;
                        txtHex.Text = String.Format("{0:X2}{1:X2}{2:X2}", selectedColor.R, selectedColor.G, selectedColor.B);
                        txtHex.TextChanged += TxtHex_TextChanged;
                    }

                    Refresh();
                    // Raised on every assignment, changed or not; the button listens here to close
                    // the popup and take the color.
                    SelectedColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            protected override void OnCreateControl()
            {
                base.OnCreateControl();
                // Resources that need the created control are made here rather than in the
                // constructor.
                foreColorBrush = SystemBrushes.FromSystemColor(SystemColors.ControlText);
                txtHex = new TextBox();
                // Sits just under the hex header band that starts at topBoxMargin4, and spans the
                // width less 5 pixels on each side.
                txtHex.Location = new Point(5, topBoxMargin4 + colorBoxUnit + 4);
                txtHex.Size = new Size(base.Width - 10, 20);
                txtHex.Text = String.Format("{0:X2}{1:X2}{2:X2}", selectedColor.R, selectedColor.G, selectedColor.B);
                txtHex.TextChanged += TxtHex_TextChanged;
                base.Controls.Add(txtHex);
                // Focus is posted rather than called directly, so it runs after creation finishes
                // and the popup is shown.
                base.BeginInvoke(new Action(() => { txtHex.Focus(); }));
            }

            /// <summary>
            /// Releases the unmanaged resources used by this class and optionally releases the managed resources.
            /// </summary>
            /// <param name="disposing">A value indicates whether to release the managed resources or not.</param>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (drawingFont != null)
                    {
                        drawingFont.Dispose();
                        drawingFont = null;
                    }
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// Scales the layout of this control based on the specified scale factor.
            /// </summary>
            /// <param name="factor">The scale factor.</param>
            /// <param name="specified">The bounds of the control.</param>
            protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
            {
                try
                {
                    // Math.Max keeps every factor at least 1, so the plate never shrinks below its
                    // 96-dpi layout. At factor 1.5: margin 4, unit 18, margins 24, 48, 168 and
                    // 228, width (18 + 4) * 10 + 4 + 2 = 226, height 228 + 60 = 288.
                    if (!DesignMode)
                    {
                        colorBoxMarginX = (int)(ColorBoxMarginX96Dpi * Math.Max(factor.Width, 1F));
                        colorBoxUnit = (int)(ColorBoxUnit96Dpi * Math.Max(factor.Height, 1F));
                        topBoxMargin1 = (int)(colorBoxUnit + 4 * Math.Max(factor.Height, 1F));
                        topBoxMargin2 = (int)(topBoxMargin1 + colorBoxUnit + 4 * Math.Max(factor.Height, 1F));
                        topBoxMargin3 = topBoxMargin2 + 6 * colorBoxUnit + ColorBoxUnit96Dpi;
                        topBoxMargin4 = (int)(topBoxMargin3 + colorBoxUnit + 28F * Math.Max(factor.Height, 1F));

                        if (showTransparentColor == true)
                        {
                            topBoxMargin4 += colorBoxUnit;
                        }

                        colorBoxSize = new Size(colorBoxUnit, colorBoxUnit);
                        // Size is assigned after base scaling, so the computed layout size
                        // overrides whatever size base scaling produced.
                        base.ScaleControl(factor, specified);
                        base.Size = new Size((colorBoxUnit + colorBoxMarginX) * ColorMatrixX + colorBoxMarginX + 2, topBoxMargin4 + (int)(40 * Math.Max(factor.Height, 1F)));
                    }
                }
                catch (Exception)
                {
                }
            }

            protected override void OnDpiChangedAfterParent(EventArgs e)
            {
                // Scales the current values by the ratio of the new DPI to the old one, for
                // example 96 to 144 gives 1.5 and turns a unit of 12 into 18. Storing the new DPI
                // makes the next change relative to this one; truncation to int happens at each
                // change.
                float dChange = (float)DeviceDpi / (float)oldDpi;
                oldDpi = DeviceDpi;
                colorBoxMarginX = (int)(colorBoxMarginX * dChange);
                colorBoxUnit = (int)(colorBoxUnit * dChange);
                topBoxMargin1 = (int)(colorBoxUnit + 4 * dChange);
                topBoxMargin2 = (int)(topBoxMargin1 + colorBoxUnit + 4 * dChange);
                topBoxMargin3 = (int)(topBoxMargin2 + 6 * colorBoxUnit + +12 * dChange);
                topBoxMargin4 = (int)(topBoxMargin3 + colorBoxUnit + 8 * dChange);

                if (showTransparentColor == true)
                {
                    topBoxMargin4 += (int)(colorBoxUnit + 8 * dChange);
                }

                colorBoxSize = new Size(colorBoxUnit, colorBoxUnit);
                base.OnDpiChangedAfterParent(e);
            }

            /// <summary>
            /// Fires when the mouse is moving on the surface of this control.
            /// </summary>
            /// <param name="e">An EventArgs that contains the event data.</param>
            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);

                try
                {
                    // Besides the returned box, this also updates the transparent and more colors
                    // hover flags.
                    selectedBox = GetSelectedBox(e.Location);
                    base.Invalidate();
                }
                catch
                {
                }
            }

            /// <summary>
            /// Fires when the mouse is clicked on the surface of this control.
            /// </summary>
            /// <param name="e">An EventArgs that contains the event data.</param>
            protected override void OnMouseClick(MouseEventArgs e)
            {
                base.OnMouseClick(e);

                // The three checks are independent; GetSelectedBox can set a row while the column
                // is -1, and then only the flags decide the action.
                if (transparentSelected == true)
                {
                    SelectedColor = Color.Transparent;
                    SelectedColorChanged?.Invoke(this, EventArgs.Empty);
                }

                if (moreColorsSelected == true)
                {
                    // The args carry this plate, so the handler's assignment to SelectedColor
                    // updates the plate directly.
                    MoreColors?.Invoke(this, new XMoreColorEventArgs(this, selectedColor));
                }

                // Needs both coordinates; for example, a hover at column 2, row 0 selects
                // colorMatrix[2, 0].
                if (selectedBox.X > -1)
                {
                    if (selectedBox.Y > -1)
                    {
                        SelectedColor = colorMatrix[selectedBox.X, selectedBox.Y];
                        SelectedColorChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Raises the System.Windows.Forms.Control.PaintBackground event.
            /// </summary>
            /// <param name="e">A System.Windows.Forms.PaintEventArgs that contains the event data.</param>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
                base.OnPaintBackground(e);
                // Draws the light background and the three header bands after the base background.
                DrawBackground(e.Graphics);
            }

            /// <summary>
            /// Raises the System.Windows.Forms.Control.Paint event.
            /// </summary>
            /// <param name="e">A System.Windows.Forms.PaintEventArgs that contains the event data.</param>
            protected override void OnPaint(PaintEventArgs e)
            {
                // Order matters: boxes first, then headers, borders, the hover highlight on top,
                // then the two text buttons.
                DrawColorBoxes(e.Graphics);
                DrawTexts(e.Graphics, drawingFont);
                DrawBorders(e.Graphics);
                DrawSelectedBox(e.Graphics);
                DrawTransparentAndMoreColorsButtons(e.Graphics);
            }

            private static Color C(int red, int green, int blue)
            {
                // Builds fully opaque colors from 0–255 components, as Color.FromArgb throws for
                // values out of range.
                return Color.FromArgb(red, green, blue);
            }

            private void TxtHex_TextChanged(object sender, EventArgs e)
            {
                // Accepts text with or without leading '#'. Only exactly six remaining characters
                // are parsed, for example "#FF8000" gives 255, 128, 0, and invalid hex throws
                // inside FromHtml and is ignored.
                string hex = txtHex.Text.TrimStart('#');

                if (hex.Length != 6)
                {
                    return;
                }

                try
                {
                    SelectedColor = ColorTranslator.FromHtml("#" + hex);
                    SelectedColorChanged?.Invoke(this, EventArgs.Empty);
                }
                catch
                {
                }
            }

            private void DrawBorders(Graphics g)
            {
                g.DrawRectangle(Pens.Black, 0, 0, base.ClientSize.Width - 1, base.ClientSize.Height - 1);
            }

            private void DrawTexts(Graphics g, Font font)
            {
                g.DrawString(themeColorsText, font, foreColorBrush, 1, 1);
                // The standard colors header sits just below the five shaded rows; at 96 dpi that
                // is 32 + 60 + 4 = 96.
                g.DrawString(standardColorsText, font, foreColorBrush, 1, topBoxMargin2 + 5 * colorBoxUnit + 4);
                g.DrawString(hexadecimalColorText, font, foreColorBrush, 1, topBoxMargin4);
            }

            private void CreateColorMatrix()
            {
                // Each inner row of the initializer is one column of the grid, so index [column,
                // row]: [1, 0] is black at the top of the second column, and row 6 holds the
                // standard colors.
                colorMatrix = new Color[,]
                {
                    {C(255, 255, 255), C(210, 210, 210), C(186, 186, 186), C(154, 154, 154), C(130, 130, 130), C(114, 114, 114), C(255, 43, 105)},
                    {C(0, 0, 0), C(114, 114, 114), C(106, 106, 106), C(78, 78, 78), C(54, 54, 54), C(30, 30, 30), C(255, 0, 0)},
                    {C(246, 234, 210), C(182, 174, 166), C(154, 150, 142), C(114, 110, 106), C(78, 74, 70), C(54, 50, 50), C(254, 186, 10)},
                    {C(26, 62, 114), C(194, 206, 218), C(134, 154, 182), C(78, 106, 150), C(18, 46, 82), C(10, 30, 54), C(255, 255, 0)},
                    {C(82, 122, 174), C(210, 222, 243), C(166, 186, 214), C(122, 154, 194), C(58, 86, 126), C(38, 54, 78), C(150, 214, 66)},
                    {C(186, 70, 66), C(238, 206, 206), C(218, 158, 158), C(202, 114, 110), C(134, 50, 46), C(86, 34, 30), C(26, 170, 66)},
                    {C(150, 182, 86), C(226, 238, 210), C(202, 218, 170), C(174, 198, 126), C(106, 130, 62), C(66, 82, 38), C(2, 178, 238)},
                    {C(128, 102, 160), C(223, 216, 231), C(191, 178, 207), C(159, 140, 183), C(96, 76, 120), C(64, 51, 80), C(0, 114, 188)},
                    {C(75, 172, 198), C(210, 234, 240), C(165, 213, 226), C(120, 192, 212), C(56, 129, 148), C(37, 86, 99), C(47, 54, 153)},
                    {C(245, 157, 86), C(252, 230, 212), C(250, 206, 170), C(247, 181, 128), C(183, 117, 64), C(122, 78, 43), C(111, 49, 152)}
                };
            }

            private void DrawBackground(Graphics g)
            {
                g.Clear(Color.FromArgb(250, 250, 250));

                using (var b = new SolidBrush(Color.FromArgb(221, 231, 238)))
                {
                    // Header bands sit behind the three captions drawn in DrawTexts, using the
                    // same y positions.
                    g.FillRectangle(b, 2, 2, base.Width - 4, colorBoxUnit);
                    g.FillRectangle(b, 2, topBoxMargin2 + 5 * colorBoxUnit + 5, base.Width - 4, colorBoxUnit);
                    g.FillRectangle(b, 2, topBoxMargin4, base.Width - 4, colorBoxUnit);
                }
            }

            private Point GetSelectedBox(Point mouseLocation)
            {
                int x = -1;
                int y = -1;
                bool transparent = false;
                bool moreColors = false;

                // Rows come from the y bands. At 96 dpi, y 16–28 is row 0, and y 32–92 maps with
                // (y − 32) / 12 + 1, so y = 50 gives row 2. y 116–128 is row 6.
                if (mouseLocation.Y >= topBoxMargin1 && mouseLocation.Y <= topBoxMargin1 + colorBoxUnit)
                {
                    y = 0;
                }
                else if (mouseLocation.Y >= topBoxMargin2 && mouseLocation.Y <= topBoxMargin2 + (5 * colorBoxUnit))
                {
                    y = ((mouseLocation.Y - topBoxMargin2) / colorBoxUnit) + 1;
                }
                else if (mouseLocation.Y >= topBoxMargin3 && mouseLocation.Y <= topBoxMargin3 + colorBoxUnit)
                {
                    y = 6;
                }
                else if (mouseLocation.Y > topBoxMargin3 + colorBoxUnit && mouseLocation.Y < topBoxMargin4)
                {
                    if (showTransparentColor == false || mouseLocation.Y > topBoxMargin4 - colorBoxUnit - 10)
                    {
                        moreColors = true;
                    }
                    else
                    {
                        transparent = true;
                    }
                }

                // Each column occupies unit + gap pixels. At 96 dpi, x = 40 gives (40 − 3) % 15 =
                // 7, which is in a box, so the column is 37 / 15 = 2; x = 17 falls in the gap.
                // Left of the first box the remainder is negative, so no column.
                int mod = (mouseLocation.X - colorBoxMarginX) % (colorBoxUnit + colorBoxMarginX);

                if (mod >= 0 && mod <= colorBoxUnit)
                {
                    x = (mouseLocation.X - colorBoxMarginX) / (colorBoxUnit + colorBoxMarginX);

                    // Columns past the last one, when the control is wider than the grid, are
                    // rejected.
                    if (x >= ColorMatrixX)
                    {
                        x = -1;
                    }
                }

                // The flags are set even when no row or column matches, so leaving those regions
                // clears them.
                transparentSelected = transparent;
                moreColorsSelected = moreColors;
                return new Point(x, y);
            }

            private void DrawColorBoxes(Graphics g)
            {
                // Rows 0 and 6 get individual black borders; rows 1–5 are drawn borderless, and
                // each five-box column is then outlined once in gray.
                DrawColorBelt(g, 0, topBoxMargin1, true);

                for (int row = 1; row < 6; row++)
                {
                    DrawColorBelt(g, row, (row - 1) * colorBoxUnit + topBoxMargin2, false);
                }

                for (int column = 0; column < ColorMatrixX; column++)
                {
                    g.DrawRectangle(Pens.Gray, column * (colorBoxUnit + colorBoxMarginX) + colorBoxMarginX, topBoxMargin2, colorBoxUnit, colorBoxUnit * 5);
                }

                // The y used here, topBoxMargin2 + 6 units + 8, is also used by DrawSelectedBox
                // for row 6.
                DrawColorBelt(g, 6, topBoxMargin2 + 6 * colorBoxUnit + 8, true);
            }

            private void DrawColorBelt(Graphics g, int no, int verticalOffSet, bool border)
            {
                int column;

                for (column = 0; column < ColorMatrixX; column++)
                {
                    DrawColorBox(g, colorMatrix[column, no], new Point(column * (colorBoxUnit + colorBoxMarginX) + colorBoxMarginX, verticalOffSet), border);
                }
            }

            private void DrawColorBox(Graphics g, Color color, Point location, bool border)
            {
                using (var b = new SolidBrush(color))
                {
                    g.FillRectangle(b, new Rectangle(location, colorBoxSize));
                }

                if (border == true)
                {
                    g.DrawRectangle(Pens.Black, new Rectangle(location, colorBoxSize));
                }
            }

            private void DrawSelectedBox(Graphics g)
            {
                if (selectedBox.X <= -1 || selectedBox.Y <= -1)
                {
                    return;
                }

                Point point;
                // Column spacing here comes from XForm.ScaleFactor rather than colorBoxMarginX.
                int margin = (int)(3 * XForm.ScaleFactor.Width);
                point = new Point(selectedBox.X * (colorBoxUnit + margin) + margin, 0);

                if (selectedBox.Y == 0)
                {
                    point.Y = topBoxMargin1;
                }
                else if (selectedBox.Y == 6)
                {
                    point.Y = topBoxMargin2 + 6 * colorBoxUnit + 8;
                }
                else
                {
                    point.Y = topBoxMargin2 + (selectedBox.Y - 1) * colorBoxUnit;
                }

                // A red outline on the box and a white outline one pixel outside it on every side
                // make a two-tone highlight.
                g.DrawRectangle(Pens.Red, new Rectangle(point, colorBoxSize));
                g.DrawRectangle(Pens.White, point.X - 1, point.Y - 1, colorBoxUnit + 2, colorBoxUnit + 2);
            }

            private void DrawTransparentAndMoreColorsButtons(Graphics g)
            {
                int box = 0;

                // When transparency is shown, its caption takes the first line below the standard
                // row, and box pushes the more colors caption down by one unit plus 2.
                if (showTransparentColor == true)
                {
                    box = colorBoxUnit + 2;
                    g.DrawString(transparentColorText, drawingFont, foreColorBrush, 20F, topBoxMargin3 + box);
                    if (transparentSelected == true)
                    {
                        g.DrawRectangle(Pens.Gray, 2, topBoxMargin3 + box, base.Width - 5, box);
                    }
                }

                g.DrawString(moreColorsText, drawingFont, foreColorBrush, 20F, topBoxMargin3 + box + colorBoxUnit + 6);

                if (moreColorsSelected == true)
                {
                    // The gray hover frame spans nearly the full width so that the whole row
                    // appears as one button.
                    g.DrawRectangle(Pens.Gray, 2, topBoxMargin3 + box + colorBoxUnit + 6, base.Width - 5, colorBoxUnit + 2);
                }
            }

            private void SelectTextBox()
            {
                // Moves keyboard focus to the hex box; it needs OnCreateControl to have created
                // txtHex first.
                txtHex.Focus();
            }
        }
    }
}
