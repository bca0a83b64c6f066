/*
 * Owner-drawn horizontal slider. Each paint draws a track line, an optional middle tick, a cached
 * thumb bitmap placed in proportion to Value within Minimum..Maximum, and centred text.
 * ConstructBuffer rebuilds the thumb when its width, its colour or the client size changes.
 * bufferCoordinates holds the thumb's last painted rectangle and doubles as the hit-test area for
 * starting a drag. Code, click, drag, wheel and arrow-key changes all pass through SetValue, which
 * clamps the value, ignores no-ops, raises ValueChanged with the cause and then repaints.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
	[DefaultEvent("ValueChanged")]
	[DesignTimeVisible(false)]
	public class XSlider : Control
	{
		/// <summary>
		/// Only carries SliderColor. The getter reads pen.Color, so the constructor assigns
		/// SliderColor before anything reads it.
		/// </summary>
		private Pen pen;
		private int sliderWidth;
		private Bitmap buffer;
		/// <summary>
		/// ConstructBuffer sets its size and origin, and PaintBuffer moves X on every paint. Mouse
		/// hit tests therefore use the last painted position.
		/// </summary>
		private Rectangle bufferCoordinates;
		private bool showMiddleTick;
		private int minimum;
		private int maximum;
		private int currentValue;
		private int smallChange;
		/// <summary>
		/// True from a left press on the thumb until release, loss of capture, or a move without
		/// the left button held.
		/// </summary>
		private bool moving;
		private StringFormat stringFormat;

		public XSlider()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer |
					 ControlStyles.ResizeRedraw |
					 ControlStyles.SupportsTransparentBackColor |
					 ControlStyles.UserPaint |
					 ControlStyles.AllPaintingInWmPaint, true);

			BackColor = Color.Transparent;
			ForeColor = Color.Silver;
			Text = string.Empty;

			stringFormat = new StringFormat
			{
				Alignment = StringAlignment.Near,
				LineAlignment = StringAlignment.Center,
				Trimming = StringTrimming.EllipsisCharacter
			};

			sliderWidth = 9;
			maximum = 100;
			currentValue = 50;
			smallChange = 1;
			// Assigned after sliderWidth so the pen exists before any ConstructBuffer call.
			// Setting Size next fires OnClientSizeChanged, which builds the thumb at the final
			// height.
			SliderColor = Color.DarkGray;

			Size = new Size(90, 16);
		}

		public event EventHandler<XValueChangedEventArgs> ValueChanged
		{
			add
			{
				ValueChangedPrivate += value;
			}

			remove
			{
				ValueChangedPrivate -= value;
			}
		}

		/// <summary>
		/// The public ValueChanged forwards here, and SetValue is the only place that raises it.
		/// </summary>
		private event EventHandler<XValueChangedEventArgs> ValueChangedPrivate;

		[Category("Appearance")]
		[DefaultValue(9)]
		public int SliderWidth
		{
			get
			{
				return sliderWidth;
			}

			set
			{
				if (value < 1)
				{
					throw new ArgumentException("CursorWidth must be greater than 0");
				}

				sliderWidth = value;

				// Rebuilds the thumb bitmap at the new width.
				ConstructBuffer();

				if (!IsDisposed && Created)
				{
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(typeof(Color), "DarkGray")]
		public Color SliderColor
		{
			get
			{
				return pen.Color;
			}

			set
			{
				if (pen != null)
				{
					pen.Dispose();
				}

				pen = new Pen(value);
				ConstructBuffer();

				if (!IsDisposed && Created)
				{
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowMiddleTick
		{
			get
			{
				return showMiddleTick;
			}

			set
			{
				if (showMiddleTick == value)
				{
					return;
				}

				showMiddleTick = value;

				if (!IsDisposed && Created)
				{
					Invalidate();
				}
			}
		}

		[Category("Behavior")]
		[DefaultValue(0)]
		public int Minimum
		{
			get
			{
				return minimum;
			}

			set
			{
				// Minimum must stay strictly below Maximum. A Value below the new minimum is
				// raised silently: with Value 5 and Minimum set to 10, Value becomes 10 and no
				// ValueChanged fires.
				if (value >= maximum)
				{
					throw new ArgumentException("Minimum must be lower than Maximum");
				}

				minimum = value;

				if (currentValue < minimum)
				{
					currentValue = minimum;
				}

				if (!IsDisposed && Created)
				{
					Invalidate();
				}
			}
		}

		[Category("Behavior")]
		[DefaultValue(100)]
		public int Maximum
		{
			get
			{
				return maximum;
			}

			set
			{
				if (value <= minimum)
				{
					throw new ArgumentException("Maximum must be greater than Minimum");
				}

				maximum = value;

				// Lowers Value silently, without raising ValueChanged, just as Minimum raises it.
				if (currentValue > maximum)
				{
					currentValue = maximum;
				}

				if (!IsDisposed && Created)
				{
					Invalidate();
				}
			}
		}

		[Category("Behavior")]
		[DefaultValue(50)]
		public int Value
		{
			get
			{
				return currentValue;
			}

			set
			{
				// Setting Value in code is clamped to the range and raises ValueChanged with cause
				// ValueChangedByCode only if the value really changes.
				SetValue(value, XValueChangedCause.ValueChangedByCode);
			}
		}

		[Category("Behavior")]
		[DefaultValue(1)]
		public int SmallChange
		{
			get
			{
				return smallChange;
			}

			set
			{
				if (value < 1)
				{
					// The step must lie between 1 and Maximum inclusive.
					throw new ArgumentException("SmallChange must be greater than 1");
				}

				if (value > maximum)
				{
					throw new ArgumentException("SmallChange must be lower than Maximum");
				}

				smallChange = value;
			}
		}

		[DefaultValue("")]
		public override string Text
		{
			get
			{
				return base.Text;
			}

			set
			{
				// Unchanged text skips the repaint.
				if (Text == value) return;

				base.Text = value;

				if (!IsDisposed && Created)
				{
					Invalidate();
				}
			}
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			try
			{
				if (!DesignMode)
					if ((specified & BoundsSpecified.Width) == BoundsSpecified.Width)
					{
						// Scales the thumb width by the horizontal factor and truncates: 9 at a
						// factor of 1.5 becomes 13. Any exception here, including one from the
						// base scaling, is swallowed.
						sliderWidth = (int)(sliderWidth * factor.Width);
					}
				base.ScaleControl(factor, specified);
			}
			catch (Exception)
			{
			}
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			try
			{
				ConstructBuffer();
			}
			catch (Exception)
			{
			}

			base.OnClientSizeChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				if (ClientSize.Width == 0 || ClientSize.Height == 0)
				{
					return;
				}

				Graphics g = e.Graphics;
				g.SmoothingMode = SmoothingMode.None;

				// For a 90×16 client with a 9-pixel thumb: halfCursorWidth is Math.Round(4.5),
				// which is 4 (round half to even), trackWidth is 81, and the track runs from x 4
				// to 85 at y 9.
				int halfCursorWidth = (int)Math.Round(sliderWidth / 2.0f);
				int trackWidth = ClientSize.Width - sliderWidth;
				int halfWidth = (int)Math.Round(ClientSize.Width / 2.0f);
				int halfHeight = (int)Math.Round(ClientSize.Height / 2.0f) + 1;

				using (Pen trackPen = new Pen(Color.FromArgb(120, ControlPaint.Light(SliderColor))))
				{
					g.DrawLine(trackPen, new Point(halfCursorWidth, halfHeight), new Point(halfCursorWidth + trackWidth, halfHeight));

					if (showMiddleTick)
					{
						g.DrawRectangle(trackPen, halfWidth, halfHeight - 2, 1, 1);
					}
				}

				using (Pen trackFirstShadowPen = new Pen(Color.FromArgb(120, ControlPaint.LightLight(SliderColor))))
				{
					// A lighter line one pixel below and one pixel right of the track, drawn at
					// alpha 120 like the track.
					g.DrawLine(trackFirstShadowPen, new Point(halfCursorWidth + 1, halfHeight + 1), new Point(halfCursorWidth + trackWidth, halfHeight + 1));
				}

				PaintBuffer(g);
				PaintText(g);
			}
			catch (Exception)
			{
			}

			// A zero-size client returns from inside the try before reaching here, so the base
			// Paint event is not raised then.
			base.OnPaint(e);
		}

		protected virtual void PaintBuffer(Graphics g)
		{
			if (buffer == null)
			{
				return;
			}

			// X = (client width − thumb width) × (Value − Minimum) / (Maximum − Minimum). For
			// width 90, thumb 9, Value 50 in 0..100: 81 × 50 / 100 = 40.5, which rounds to 40.
			bufferCoordinates.X = (int)Math.Round((float)((ClientSize.Width - bufferCoordinates.Width) * (currentValue - minimum)) / (maximum - minimum));

			if (Enabled)
			{
				g.DrawImage(buffer, bufferCoordinates);
			}
			else
			{
				// A disabled control draws a greyed copy of the thumb against BackColor.
				ControlPaint.DrawImageDisabled(g, buffer, bufferCoordinates.X, bufferCoordinates.Y, BackColor);
			}
		}

		protected virtual void PaintText(Graphics g)
		{
			if (string.IsNullOrEmpty(Text))
			{
				return;
			}

			// Measured with the control's Width as the wrap limit and centred in the client area;
			// stringFormat trims overflow with an ellipsis.
			SizeF stringSize = g.MeasureString(Text, Font, Width);
			PointF stringLocation = new PointF((ClientSize.Width - stringSize.Width) / 2.0f, (ClientSize.Height - stringSize.Height) / 2.0f);
			RectangleF stringRegion = new RectangleF(stringLocation, stringSize);

			if (Enabled)
			{
				using (SolidBrush textBrush = new SolidBrush(ForeColor))
				{
					g.DrawString(Text, Font, textBrush, stringRegion, stringFormat);
				}
			}
			else
			{
				ControlPaint.DrawStringDisabled(g, Text, Font, SystemColors.ControlLight, stringRegion, stringFormat);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button != MouseButtons.Left)
			{
				return;
			}

			// A drag starts only on the thumb; presses on the track are handled as clicks in
			// OnMouseClick.
			if (bufferCoordinates.Contains(e.Location))
			{
				moving = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			try
			{
				if (!moving)
				{
					return;
				}

				// A move without the left button held ends the drag.
				if (e.Button != MouseButtons.Left)
				{
					moving = false;
					return;
				}

				SetValueUsingX(e.X,XValueChangedCause.MouseDrag);
			}
			catch (Exception)
			{
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			moving = false;
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);

			// Losing mouse capture also ends the drag.
			if (!Capture)
			{
				moving = false;
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			if (e.Button == MouseButtons.Left)
			{
				// A click jumps the value to the clicked x; SetValueUsingX ignores clicks that
				// land on the thumb.
				SetValueUsingX(e.X,XValueChangedCause.MouseClick);
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// A positive delta (wheel away from the user) lowers the value by SmallChange; a
			// negative delta raises it.
			if(e.Delta>0)
				SetValue(currentValue - smallChange, XValueChangedCause.MouseWheel);
			else
				SetValue(currentValue + smallChange, XValueChangedCause.MouseWheel);
			base.OnMouseWheel(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Marking Left and Right as input keys makes them reach OnKeyDown instead of moving
			// focus.
			if (keyData == Keys.Left || keyData == Keys.Right)
			{
				return true;
			}

			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Requires an exact KeyData match, so arrows pressed with modifiers do nothing.
			if (e.KeyData == Keys.Left)
			{
				SetValue(currentValue - smallChange, XValueChangedCause.Key);
			}
			else if (e.KeyData == Keys.Right)
			{
				SetValue(currentValue + smallChange, XValueChangedCause.Key);
			}

			base.OnKeyDown(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (stringFormat != null)
				{
					stringFormat.Dispose();
					stringFormat = null;
				}

				if (buffer != null)
				{
					buffer.Dispose();
					buffer = null;
				}

				if (pen != null)
				{
					pen.Dispose();
					pen = null;
				}
			}

			base.Dispose(disposing);
		}

		private void SetValue(int newValue, XValueChangedCause cause)
		{
			if (newValue < minimum)
			{
				newValue = minimum;
			}
			else if (newValue > maximum)
			{
				newValue = maximum;
			}

			// Compared after clamping, so at Maximum pressing Right changes nothing and raises no
			// event.
			if (currentValue == newValue) return;

			currentValue = newValue;

			if (ValueChangedPrivate != null)
			{
				// Raised before Invalidate; handlers already see the new Value.
				ValueChangedPrivate.Invoke(this, new XValueChangedEventArgs(cause));
			}

			if (!IsDisposed && Created)
			{
				Invalidate();
			}
		}

		private void SetValueUsingX(int posX, XValueChangedCause cause)
		{
			// Only the x coordinate is tested, because y is pinned to the thumb's top.
			if (bufferCoordinates.Contains(new Point(posX, bufferCoordinates.Y)))
			{
				return;
			}

			// Maps x across the range plus one: for 0..100 at width 90, x = 45 gives 101 × 45 / 90
			// = 50.5, which rounds to 50; x = 89 gives about 99.9, which rounds to 100. SetValue
			// then clamps the result.
			int newValue = (int)Math.Round((float)((maximum + 1 - minimum) * posX) / ClientSize.Width + minimum);

			SetValue(newValue, cause);
		}

		private void ConstructBuffer()
		{
			if (buffer != null)
			{
				buffer.Dispose();
				buffer = null;
			}

			// With no height, no thumb is built, and PaintBuffer draws nothing.
			if (ClientSize.Height < 1)
			{
				return;
			}

			// The thumb is sliderWidth wide and as tall as the client area.
			buffer = new Bitmap(sliderWidth, ClientSize.Height);
			using (Graphics bg = Graphics.FromImage(buffer))
			{
				bg.SmoothingMode = SmoothingMode.AntiAlias;

				int bw = buffer.Width - 1;
				int bh = buffer.Height;

				Color col2;
				// The second gradient colour contrasts with the first: bright colours pair with a
				// darker shade, dark colours with a much lighter one.
				if (pen.Color.GetBrightness() > 0.5)
				{
					col2 = ControlPaint.Dark(pen.Color);
				}
				else
				{
					col2 = ControlPaint.LightLight(pen.Color);
				}

				// A pentagon with a flat top at y 2, sides down to two thirds of the height, and a
				// point at the bottom centre. For 9×16 (bw 8): (0,2), (8,2), (8,10), (4,14),
				// (0,10).
				Point[] p = new Point[]
				{
					new Point(0, 2),
					new Point(bw, 2),
					new Point(bw, bh * 2 / 3),
					new Point(bw / 2, bh - 2),
					new Point(0, bh * 2 / 3)
				};

				using (LinearGradientBrush cursorGrad = new LinearGradientBrush(new Rectangle(0, 0, bw, bh), pen.Color, col2, 90f, true))
				{
					// A vertical gradient with a triangular blend: the second colour peaks at
					// mid-height and returns to the first at the top and bottom.
					cursorGrad.SetBlendTriangularShape(0.5f);
					bg.FillPolygon(cursorGrad, p);
				}

				using (Pen borderPen = new Pen(Color.FromArgb(100, Color.White)))
				{
					bg.DrawPolygon(borderPen, p);

					// A centre line runs from y 6 to just above two thirds of the height, and is
					// drawn only when the thumb is taller than 6 pixels.
					if (bh > 6)
					{
						bg.DrawLine(borderPen, new Point(bw / 2, 6), new Point(bw / 2, bh * 2 / 3 - 1));
					}
				}
			}

			// Resets the origin; PaintBuffer recomputes X on each paint.
			bufferCoordinates.X = 0;
			bufferCoordinates.Y = 0;
			bufferCoordinates.Width = buffer.Width;
			bufferCoordinates.Height = buffer.Height;
		}
	}
}
