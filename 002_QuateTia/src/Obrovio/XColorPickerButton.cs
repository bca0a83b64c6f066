/*
 * Shows the chosen color as a filled swatch in place of button text, and on drop-down opens a
 * palette popup. OnDropDown builds an XPopupForm holding a private XColorPlate, seeded with the
 * current color and captions. When the plate reports a new color, HandleSelectedColorChanged
 * closes the popup and copies the color back into SelectedColor. The plate's "more colors" line
 * opens a ColorDialog, whose result returns to the plate through XMoreColorEventArgs. When the
 * popup closes, MenuForm_FormClosed detaches the handlers, disposes the plate and unlocks the
 * enclosing XPopupForm.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obrovio
{
	[DefaultEvent("SelectedColorChanged")]
	public class XColorPickerButton : XButton
	{
		/// <summary>
		/// Passed with the plate's MoreColors event. Assigning SelectedColor here also pushes the
		/// color into the plate that raised the event, and the plate then raises its own
		/// SelectedColorChanged.
		/// </summary>
		[Serializable]
		public class XMoreColorEventArgs : EventArgs
		{
			private readonly XColorPlate parent;
			private Color selectedColor;

			public XMoreColorEventArgs(object parent, Color currentColor)
			{
				// If the sender is not an XColorPlate the field stays null, and the setter below
				// only stores the value locally.
				this.parent = parent as XColorPlate;
				selectedColor = currentColor;
			}

			public Color SelectedColor
			{
				get => selectedColor;
				set
				{
					selectedColor = value;
					if (parent != null)
						parent.SelectedColor = selectedColor;
				}
			}
		}

		public XColorPickerButton()
		{
			themeColorsText = "Theme colors";
			standardColorsText = "Standard colors";
			hexadecimalColorText = "Hex color";
			transparentColorText = "Transparent color";
			moreColorsText = "More colors...";

			// SelectedColor is read straight from this brush, so it must exist before any getter
			// call; black matches the DefaultValue attribute.
			selectedColorBrush = new SolidBrush(Color.Black);
			// Assigned through base because this class's public DropDownMenuStrip setter throws.
			base.DropDownMenuStrip = new ContextMenuStrip();
			// The public Text property throws, so base text is set directly; PaintText fills the
			// text area with the color instead of drawing this string.
			base.Text = "TTT";
		}
		/// <summary>
		/// Hides the base member of the same name and forwards subscriptions to a private event,
		/// which only the SelectedColor setter raises.
		/// </summary>
		public new event EventHandler<EventArgs> SelectedColorChanged
		{
			add => SelectedColorChangedPrivate += value;
			remove => SelectedColorChangedPrivate -= value;
		}
		private event EventHandler<EventArgs> SelectedColorChangedPrivate;
		/// <summary>
		/// Static, so all pickers share the dialog's custom colors; it starts as null and is filled
		/// after the first OK in the ColorDialog.
		/// </summary>
		public static int[] CustomColors { get; set; }

		private SolidBrush selectedColorBrush;
		private XPopupForm menuForm;
		private bool showTransparentColor; // Позволяет пользователю выбрать или не выбирать прозрачный цвет
		private string themeColorsText;
		private string standardColorsText;
		private string hexadecimalColorText;
		private string transparentColorText;
		private string moreColorsText;

		[DefaultValue(false)]
		[Description("Indicates whether the user can choose a transparent color or not.")]
		public bool ShowTransparentColor
		{
			get => showTransparentColor;
			set => showTransparentColor = value;
		}

		[DefaultValue("Theme colors")]
		[Description("Text for the theme colors section.")]
		public string ThemeColorsText
		{
			get => themeColorsText;
			set => themeColorsText = value;
		}

		[DefaultValue("Standard colors")]
		[Description("Text for the standard colors section.")]
		public string StandardColorsText
		{
			get => standardColorsText;
			set => standardColorsText = value;
		}

		[DefaultValue("Hex color")]
		[Description("Text for the hexadecimal color section.")]
		public string HexadecimalColorText
		{
			get => hexadecimalColorText;
			set => hexadecimalColorText = value;
		}

		[DefaultValue("Transparent color")]
		[Description("Text for the transparent color button.")]
		public string TransparentColorText
		{
			get => transparentColorText;
			set => transparentColorText = value;
		}

		[DefaultValue("More colors...")]
		[Description("Text for the more colors button.")]
		public string MoreColorsText
		{
			get => moreColorsText;
			set => moreColorsText = value;
		}

		[DefaultValue(typeof(Color), "Black")]
		[Description("Specifies the current selected color.")]
		public Color SelectedColor
		{
			get => selectedColorBrush.Color;
			set
			{
				// An equal color returns early, with no new brush and no event. Color equality
				// also compares known-color names, so Color.Black and Color.FromArgb(0, 0, 0)
				// count as different here.
				if (selectedColorBrush.Color == value) return;
				
				selectedColorBrush?.Dispose();
				selectedColorBrush = new SolidBrush(value);
				
				// Repaints only when a handle exists, so the color can be set before the control
				// is created.
				if (!IsDisposed && Created)
					Invalidate();
				
				SelectedColorChangedPrivate?.Invoke(this, EventArgs.Empty);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new ContextMenuStrip DropDownMenuStrip
		{
			get => base.DropDownMenuStrip;
			// Hidden from the designer and serializer, so no generated code calls this throwing
			// setter.
			set => throw new NotSupportedException();
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new string Text
		{
			get => throw new NotSupportedException();
			set => throw new NotSupportedException();
		}

		public override bool IsDropDownVisible
		{
			// True only while a popup exists that is undisposed, created and visible.
			get => menuForm != null && !menuForm.IsDisposed && menuForm.Created && menuForm.Visible;
		}

		protected override void PaintText(Graphics g, Rectangle textRectangle)
		{
			g.FillRectangle(selectedColorBrush, textRectangle);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Closes an open popup so it does not outlive the button.
				if (IsDropDownVisible)
				{
					menuForm.AutoHideOrClose();
					menuForm = null;
				}

				if (selectedColorBrush != null)
				{
					selectedColorBrush.Dispose();
					selectedColorBrush = null;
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
			// Returns early so a second click cannot stack a second popup.
			if (IsDropDownVisible) return;
			{
				// Looks for the enclosing XPopupForm as direct parent, then grandparent, then the
				// containing form, and locks the first one found. MenuForm_FormClosed repeats the
				// same search to unlock it.
				var parent = Parent as XPopupForm;
				if (parent != null)
					parent.Locked = true;
				else if (Parent != null)
				{
					parent = Parent.Parent as XPopupForm;
					if (parent != null)
						parent.Locked = true;
					else
					{
						parent = FindForm() as XPopupForm;
						if (parent != null)
							parent.Locked = true;
					}
				}


				// CloseInsteadOfHide makes the popup close, so FormClosed fires and its cleanup
				// runs.
				menuForm = new XPopupForm {CloseInsteadOfHide = true};
				var colorPanel = new XColorPlate(
					themeColorsText, standardColorsText, hexadecimalColorText,
					transparentColorText, moreColorsText, showTransparentColor)
				{SelectedColor = SelectedColor};
				colorPanel.MoreColors += MoreColorButtonClick;
				colorPanel.SelectedColorChanged += HandleSelectedColorChanged;
				// Scaling triggers XColorPlate.ScaleControl, which computes the plate's layout and
				// Size before it is shown.
				colorPanel.Scale(XForm.ScaleFactor);
				menuForm.Content = colorPanel;
				// Places the popup directly under the button's bottom-left corner, in screen
				// coordinates.
				menuForm.Location = PointToScreen(new Point(0, Height));
				menuForm.Show(this);
				menuForm.FormClosed += MenuForm_FormClosed;
			}
		}

		/// <summary>
		/// Opens a modal ColorDialog seeded with the shared custom colors and the plate's current
		/// color. On OK, assigning e.SelectedColor writes into the plate, which raises its change
		/// event; that ends in HandleSelectedColorChanged closing the popup.
		/// </summary>
		private void MoreColorButtonClick(object sender, XMoreColorEventArgs e)
		{
			using (var colorDialog = new ColorDialog())
			{
				colorDialog.CustomColors = CustomColors;
				colorDialog.Color = e.SelectedColor;
				try
				{
					// Keeps the popup locked while the modal dialog has focus.
					menuForm.Locked = true;
					if (colorDialog.ShowDialog(this) == DialogResult.OK)
					{
						e.SelectedColor = colorDialog.Color;
						CustomColors = colorDialog.CustomColors;
					}
				}
				finally
				{
					// menuForm may already be null if the popup closed while the dialog ran,
					// because MenuForm_FormClosed clears it.
					if (menuForm != null)
						menuForm.Locked = false;
				}
			}
		}

		private void MenuForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Skips plate cleanup once the button is disposed, but the field is still cleared
			// below.
			if (!IsDisposed)
			{
				var colorPlate = (XColorPlate) menuForm.Content;
				colorPlate.MoreColors -= MoreColorButtonClick;
				colorPlate.SelectedColorChanged -= HandleSelectedColorChanged;
				colorPlate.Dispose();
				menuForm.Content = null;
				// Same parent search as in OnDropDown: the found popup is reactivated and
				// unlocked. With no parent at all, the button is only repainted.
				var parent = Parent as XPopupForm;
				if (parent != null)
				{
					parent.Activate();
					parent.Locked = false;
				}
				else if (Parent != null)
				{
					parent = Parent.Parent as XPopupForm;
					if (parent != null)
					{
						parent.Activate();
						parent.Locked = false;
					}
					else
					{
						parent = FindForm() as XPopupForm;
						if (parent != null)
						{
							parent.Activate();
							parent.Locked = false;
						}
					}
				}
				else
				{
					Invalidate();
				}
			}
			menuForm = null;
		}

		private void HandleSelectedColorChanged(object sender, EventArgs e)
		{
			// Closes the popup, then copies the color. The setter raises the public event only if
			// the color actually differs.
			menuForm.AutoHideOrClose();
			SelectedColor = ((XColorPlate) sender).SelectedColor;
		}

		/// <summary>
		/// Draws a 10-by-7 palette. Row 0 is a bordered top row, rows 1 to 5 are shades framed as
		/// one column per hue, and row 6 is a bordered bottom row. Below come an optional
		/// transparent line, a "more colors" line and a hex TextBox. Vertical layout is held in the
		/// topBoxMargin offsets.
		/// </summary>
		[Serializable]
		[DesignTimeVisible(false)]
		private class XColorPlate : Control
		{
			private readonly string themeColorsText;
			private readonly string standardColorsText;
			private readonly string hexadecimalColorText;
			private readonly string transparentColorText;
			private readonly string moreColorsText;

			private readonly bool showTransparentColor;

			/// <summary>
			/// colorMatrix is indexed [x, y], with x from 0 to 9 for columns and y from 0 to 6 for
			/// rows.
			/// </summary>
			private const int ColorMatrixX = 10;
			private const int ColorMatrixY = 7;
			private const int ColorBoxUnit96Dpi = 12;
			private const int ColorBoxMarginX96Dpi = 3;
			/// <summary>
			/// Working copies of the 96-dpi constants. ScaleControl and OnDpiChangedAfterParent
			/// recompute them.
			/// </summary>
			private int colorBoxUnit;
			private int colorBoxMarginX;
			private int topBoxMargin1;
			private int topBoxMargin2;
			private int topBoxMargin3;
			private int topBoxMargin4;
			Size colorBoxSize;
			Font drawingFont;

			private Point selectedBox;
			private bool moreColorsSelected;
			Color[,] colorMatrix;
			private Color selectedColor;
			private bool transparentSelected;
			private Brush foreColorBrush;
			private TextBox txtHex;

			public XColorPlate(string themeColorsText, string standardColorsText, string hexadecimalColorText,
				string transparentColorText, string moreColorsText, bool showTransparentColor)
			{
				colorBoxMarginX = ColorBoxMarginX96Dpi;
				colorBoxUnit = ColorBoxUnit96Dpi;
				// At 96 dpi with unit 12: margin1 = 16, margin2 = 32, margin3 = 32 + 72 + 12 =
				// 116, and margin4 = 132, or 152 with the transparent line.
				topBoxMargin1 = colorBoxUnit + 4;
				topBoxMargin2 = topBoxMargin1 + colorBoxUnit + 4;
				topBoxMargin3 = topBoxMargin2 + 6 * colorBoxUnit + ColorBoxUnit96Dpi;
				topBoxMargin4 = topBoxMargin3 + colorBoxUnit + 4;
				if (showTransparentColor)
					topBoxMargin4 += colorBoxUnit + 8;
				colorBoxSize = new Size(colorBoxUnit, colorBoxUnit);
				drawingFont = new Font("Tahoma", 8, FontStyle.Bold);
				// (-1, -1) means no box is hovered.
				selectedBox = new Point(-1, -1);
				this.themeColorsText = themeColorsText;
				this.standardColorsText = standardColorsText;
				this.hexadecimalColorText = hexadecimalColorText;
				this.transparentColorText = transparentColorText;
				this.moreColorsText = moreColorsText;
				this.showTransparentColor = showTransparentColor;
				selectedColor = Color.Black;
				// Kept so OnDpiChangedAfterParent can scale by the ratio of new to old DPI.
				oldDpi = DeviceDpi;
				SetStyle(ControlStyles.DoubleBuffer |
						ControlStyles.AllPaintingInWmPaint |
						ControlStyles.SupportsTransparentBackColor |
						ControlStyles.ResizeRedraw,
						true);
				Name = "XColorPlate";
				CreateColorMatrix();
			}

			private int oldDpi;
			public new event EventHandler SelectedColorChanged;

			public event EventHandler<XMoreColorEventArgs> MoreColors;

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public Color SelectedColor
			{
				get => selectedColor;
				set
				{
					selectedColor = value;
					if (txtHex != null)
					{
						// TextChanged is detached while the text is written, so this update does
						// not re-enter TxtHex_TextChanged. The text is RRGGBB in uppercase with
						// alpha dropped; for example, R=255, G=0, B=128 gives "FF0080".
						txtHex.TextChanged -= TxtHex_TextChanged;
						txtHex.Text = selectedColor.R.ToString("X2") + selectedColor.G.ToString("X2") + selectedColor.B.ToString("X2");
						txtHex.TextChanged += TxtHex_TextChanged;
					}

					Refresh();
					SelectedColorChanged?.Invoke(this, EventArgs.Empty);
				}
			}

			protected override void OnCreateControl()
			{
				base.OnCreateControl();
				// Created here rather than in the constructor. DrawTexts relies on it, so painting
				// depends on this method having run.
				foreColorBrush = (Brush) Brushes.Navy.Clone();
				// Sits just below the hex caption band and is sized from Width, so Size must
				// already be set by scaling before creation.
				txtHex = new TextBox
				{
					Location = new Point(5, topBoxMargin4 + colorBoxUnit + 4),
					Size = new Size(Width - 10, 20), 
					Text = selectedColor.R.ToString("X2") + selectedColor.G.ToString("X2") + selectedColor.B.ToString("X2")
				};
				txtHex.TextChanged += TxtHex_TextChanged;
				Controls.Add(txtHex);
				// Deferred with BeginInvoke so focus is requested after creation finishes.
				BeginInvoke((Action) (()=> txtHex.Focus()));
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && drawingFont != null)
				{
					drawingFont.Dispose();
					drawingFont = null;
				}
				
				base.Dispose(disposing);
			}

			protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
			{
				try
				{
					// In design mode nothing is recomputed and base.ScaleControl is skipped too.
					// Any exception below is swallowed.
					var scaleFont = !DesignMode;
					if (scaleFont)
					{
					
						// Factors below 1 are clamped to 1, so the plate never shrinks below its
						// 96-dpi size. Trace for factor 1.5: marginX 4, unit 18, m1 24, m2 46, m3
						// 166, m4 226. Width is 22 * 10 + 6 = 226 and height is 226 + 60.
						colorBoxMarginX = (int)(ColorBoxMarginX96Dpi * Math.Max(factor.Width, 1F));
						colorBoxUnit = (int)(ColorBoxUnit96Dpi * Math.Max(factor.Height, 1F));
						topBoxMargin1 = (int)(colorBoxUnit + 4 * Math.Max(factor.Height, 1F));
						topBoxMargin2 = (int)(topBoxMargin1 + colorBoxUnit + 4 * Math.Max(factor.Height, 1F));
						topBoxMargin3 = topBoxMargin2 + 6 * colorBoxUnit + ColorBoxUnit96Dpi;
						topBoxMargin4 = (int)(topBoxMargin3 + colorBoxUnit + 28 * Math.Max(factor.Height, 1F));
						if (showTransparentColor)
							topBoxMargin4 += colorBoxUnit;
						colorBoxSize = new Size(colorBoxUnit, colorBoxUnit);
						base.ScaleControl(factor, specified);
						Size = new Size((colorBoxUnit + colorBoxMarginX) * ColorMatrixX + colorBoxMarginX + 2, topBoxMargin4 + (int)(40 * Math.Max(factor.Height, 1F)));
					}
				}
				catch (Exception)
				{
				}
			}


			protected override void OnDpiChangedAfterParent(EventArgs e)
			{
				// The ratio is applied to the current, already scaled values; for example, 96 to
				// 144 dpi gives 1.5. Size is not changed here.
				var scaleFactor = (float) DeviceDpi / (float) oldDpi;
				oldDpi = DeviceDpi;
				colorBoxMarginX = (int)(colorBoxMarginX * scaleFactor);
				colorBoxUnit = (int)(colorBoxUnit * scaleFactor);
				topBoxMargin1 = (int)(colorBoxUnit + 4 * scaleFactor);
				topBoxMargin2 = (int)(topBoxMargin1 + colorBoxUnit + 4 * scaleFactor);
				topBoxMargin3 = (int)(topBoxMargin2 + 6 * colorBoxUnit + 12 * scaleFactor);
				topBoxMargin4 = (int)(topBoxMargin3 + colorBoxUnit + 8 * scaleFactor);
				if (showTransparentColor)
					topBoxMargin4 += (int)(colorBoxUnit + 8 * scaleFactor);
				colorBoxSize = new Size(colorBoxUnit, colorBoxUnit);
				base.OnDpiChangedAfterParent(e);
			}

			/// <summary>
			/// Builds an opaque color from red, green and blue components.
			/// </summary>
			private static Color C (int red, int green, int blue)
			{
				return Color.FromArgb(red, green, blue);
			}

			private void TxtHex_TextChanged(object sender, EventArgs e)
			{
				// Strips any leading '#' characters and parses only exactly six remaining
				// characters. FromHtml throws on non-hex input, and the empty catch ignores it, so
				// partly typed text is ignored.
				var text = txtHex.Text.TrimStart('#');
				if (text.Length != 6)
					return;
				try
				{
					SelectedColor = ColorTranslator.FromHtml("#" + text);
					SelectedColorChanged?.Invoke(this, EventArgs.Empty);
				}
				catch{}
			}

			void DrawBorders(Graphics g)
			{
				g.DrawRectangle(Pens.LightGray, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			}
			void DrawTexts(Graphics g, Font font)
			{
				g.DrawString(themeColorsText, font, foreColorBrush, new PointF(1, 1));
				g.DrawString(standardColorsText, font, foreColorBrush, new PointF(1, (topBoxMargin2 + 5 * colorBoxUnit) + 4));
				g.DrawString(hexadecimalColorText, font, foreColorBrush, new PointF(1, topBoxMargin4));
			}
			private void CreateColorMatrix()
			{
				// Each of the 10 inner arrays is one on-screen column, listed top to bottom: entry
				// 0 is row 0, entries 1 to 5 are shades, and entry 6 is the bottom row.
				colorMatrix = new [,]
				{
					{ C(255, 255, 255), C(210, 210, 210), C(186, 186, 186), C(154, 154, 154), C(130, 130, 130), C(114, 114, 114), C(255, 43, 105) },
					{ C(0, 0, 0), C(114, 114, 114), C(106, 106, 106), C(78, 78, 78), C(54, 54, 54), C(30, 30, 30), C(255, 0, 0) },
					{ C(246, 234, 210), C(182, 174, 166), C(154, 150, 142), C(114, 110, 106), C(78, 74, 70), C(54, 50, 50), C(254, 186, 10) },
					{ C(26, 62, 114), C(194, 206, 218), C(134, 154, 182), C(78, 106, 150), C(18, 46, 82), C(10, 30, 54), C(255, 255, 0) },
					{ C(82, 122, 174), C(210, 222, 243), C(166, 186, 214), C(122, 154, 194), C(58, 86, 126), C(38, 54, 78), C(150, 214, 66) },
					{ C(186, 70, 66), C(238, 206, 206), C(218, 158, 158), C(202, 114, 110), C(134, 50, 46), C(86, 34, 30), C(26, 170, 66) },
					{ C(150, 182, 86), C(226, 238, 210), C(202, 218, 170), C(174, 198, 126), C(106, 130, 62), C(66, 82, 38), C(2, 178, 238) },
					{ C(128, 102, 160), C(223, 216, 231), C(191, 178, 207), C(159, 140, 183), C(96, 76, 120), C(64, 51, 80), C(0, 114, 188) },
					{ C(75, 172, 198), C(210, 234, 240), C(165, 213, 226), C(120, 192, 212), C(56, 129, 148), C(37, 86, 99), C(47, 54, 153) },
					{ C(245, 157, 86), C(252, 230, 212), C(250, 206, 170), C(247, 181, 128), C(183, 117, 64), C(122, 78, 43), C(111, 49, 152) }
				};
			}

			private void DrawBackground(Graphics g)
			{
				g.Clear(Color.FromArgb(250, 250, 250));
				using (var background = new SolidBrush(Color.FromArgb(221, 231, 238)))
				{
					// Shaded bands behind the three captions: theme, standard and hex.
					g.FillRectangle(background, new Rectangle(2, 2, Width - 4, colorBoxUnit));
					g.FillRectangle(background, new Rectangle(2, topBoxMargin2 + 5 * colorBoxUnit + 5, this.Width - 4, colorBoxUnit));
					g.FillRectangle(background, new Rectangle(2, topBoxMargin4, this.Width - 4, colorBoxUnit));
				}
			}
			
			private Point GetSelectedBox(Point mouseLocation)
			{
				var foundX = -1;
				var foundY = -1;
				var ts = false;
				var ms = false;
				
				// Maps y to a row band and x to a column by stride. At 96 dpi the stride is 15: x
				// = 40 gives 37 % 15 = 7, which is 12 or less, so column 2. x = 16 gives remainder
				// 13, a gap, so -1. A y of 50 in the shade band gives (50 - 32) / 12 + 1 = row 2.
				if ((mouseLocation.Y >= topBoxMargin1) && (mouseLocation.Y <= topBoxMargin1 + colorBoxUnit))
				{
					foundY = 0;
				}
				else if ((mouseLocation.Y >= topBoxMargin2) && (mouseLocation.Y <= topBoxMargin2 + 5 * colorBoxUnit))
				{
					foundY = (mouseLocation.Y - topBoxMargin2) / colorBoxUnit + 1;
				}
				else if ((mouseLocation.Y >= topBoxMargin3) && (mouseLocation.Y <= topBoxMargin3 + colorBoxUnit))
				{
					foundY = 6;
				}
				else if (mouseLocation.Y > topBoxMargin3 + colorBoxUnit && mouseLocation.Y < topBoxMargin4)
				{
					if (showTransparentColor)
					{
						if (mouseLocation.Y <= topBoxMargin4 - colorBoxUnit - ColorMatrixX)
							ts = true;
						else
							ms = true;
					}
					else
					{
						ms = true;
					}
				}

				var restPart = (mouseLocation.X - colorBoxMarginX) % (colorBoxUnit + colorBoxMarginX);
				if (restPart >= 0 && restPart <= colorBoxUnit)
				{
					foundX = (mouseLocation.X - colorBoxMarginX) / (colorBoxUnit + colorBoxMarginX);
					if (foundX >= ColorMatrixX)
						foundX = -1;
				}
				
				// Stored as side effects: OnMouseMove sets them, while OnMouseClick and painting
				// read them.
				transparentSelected = ts;
				moreColorsSelected = ms;
					
				// Either coordinate may be -1; only a point with both 0 or more names a box.
				return new Point(foundX, foundY);
			}

			private void DrawColorBoxes(Graphics g)
			{
				// Row 0 and the bottom row are drawn with per-box borders. Rows 1 to 5 are stacked
				// without gaps and framed by one gray rectangle per column.
				DrawColorBelt(g, 0, topBoxMargin1, true);
				for (var i = 1; i < ColorMatrixY - 1; i++)
					DrawColorBelt(g, i, (i - 1) * colorBoxUnit + topBoxMargin2, false);
				for (var i = 0; i < ColorMatrixX; i++)
					g.DrawRectangle(Pens.Gray, i * (colorBoxUnit + colorBoxMarginX) + colorBoxMarginX, topBoxMargin2, colorBoxUnit, colorBoxUnit * 5);
				DrawColorBelt(g, ColorMatrixY - 1, topBoxMargin2 + 6 * colorBoxUnit + 8, true);
			}

			private void DrawColorBelt(Graphics g, int no, int verticalOffSet, bool border)
			{
				for (var i = 0; i < ColorMatrixX; i++)
					DrawColorBox(g, colorMatrix[i, no], new Point(i * (colorBoxUnit + colorBoxMarginX) + colorBoxMarginX, verticalOffSet), border);
			}

			private void DrawColorBox(Graphics g, Color color, Point location, bool border)
			{
				using (var brush = new SolidBrush(color))
					g.FillRectangle(brush, new Rectangle(location, colorBoxSize));
				if (border)
					g.DrawRectangle(Pens.LightGray, new Rectangle(location, colorBoxSize));
			}

			private void DrawSelectedBox(Graphics g)
			{
				if (selectedBox.X <= -1 || selectedBox.Y <= -1)
					return;
					
				// Spacing is rebuilt from XForm.ScaleFactor rather than colorBoxMarginX. The frame
				// is a white outline on the box plus an orange-red outline one pixel outside it.
				var scale = XForm.ScaleFactor.Width;
				const int cgx = 3;
				var cgxScaled = (int)(cgx * scale);
				var start = new Point(selectedBox.X * (colorBoxUnit + cgxScaled) + cgxScaled, 0);
				if (selectedBox.Y == 0)
				{
					start.Y = topBoxMargin1;
				}
				else if (selectedBox.Y == ColorMatrixY - 1)
				{
					start.Y = topBoxMargin2 + 6 * colorBoxUnit + 8;
				}
				else
				{
					start.Y = topBoxMargin2 + (selectedBox.Y - 1) * colorBoxUnit;
				}
				g.DrawRectangle(Pens.White, new Rectangle(start, colorBoxSize));
				g.DrawRectangle(Pens.OrangeRed, start.X - 1, start.Y - 1, colorBoxUnit + 2, colorBoxUnit + 2);
			}

			private void DrawTransparentAndMoreColorsButtons(Graphics g)
			{
				// tsExtra shifts the "more colors" line down when the transparent line is shown.
				var tsExtra = 0;
				if (showTransparentColor)
				{
					tsExtra = colorBoxUnit + 2;
					g.DrawString(transparentColorText, drawingFont, foreColorBrush, 20, topBoxMargin3 + tsExtra);
					if (transparentSelected)
						g.DrawRectangle(Pens.Gray, 2, topBoxMargin3 + tsExtra, Width - 5, tsExtra);
				}
				g.DrawString(moreColorsText, drawingFont, foreColorBrush, 20, topBoxMargin3 + tsExtra + colorBoxUnit + 6);
				if (moreColorsSelected)
					g.DrawRectangle(Pens.Gray, 2, topBoxMargin3 + tsExtra + colorBoxUnit + 6, Width - 5, colorBoxUnit + 2);
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);
				try
				{
					// Every move re-runs the hit test and repaints, so the hover frame follows the
					// pointer. Any exception is ignored.
					selectedBox = GetSelectedBox(e.Location);
					Invalidate();
				}
				catch
				{
				}
			}
			/// <summary>
			/// Acts on the hover state stored by the last OnMouseMove, not on e.Location.
			/// </summary>
			protected override void OnMouseClick(MouseEventArgs e)
			{
				base.OnMouseClick(e);
				if (transparentSelected)
				{
					SelectedColor = Color.Transparent;
					SelectedColorChanged?.Invoke(this, EventArgs.Empty);
				}

				if (moreColorsSelected)
				{
					MoreColors?.Invoke(this, new XMoreColorEventArgs(this, selectedColor));
				}

				if (selectedBox.X > -1 && selectedBox.Y > -1)
				{
					SelectedColor = colorMatrix[selectedBox.X, selectedBox.Y];
					SelectedColorChanged?.Invoke(this, EventArgs.Empty);
				}
			}
			protected override void OnPaintBackground(PaintEventArgs e)
			{
				base.OnPaintBackground(e);
				DrawBackground(e.Graphics);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				// The selection frame and the action lines are drawn after the boxes and captions,
				// so they appear on top.
				DrawColorBoxes(e.Graphics);
				DrawTexts(e.Graphics, drawingFont);
				DrawBorders(e.Graphics);
				DrawSelectedBox(e.Graphics);
				DrawTransparentAndMoreColorsButtons(e.Graphics);
			}
		}
	}
}
