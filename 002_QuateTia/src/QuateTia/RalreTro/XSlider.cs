/*
 * Provides a horizontal slider control that draws a track, a pre-rendered thumb bitmap and
 * optional centred text. Code, mouse drag, mouse click, mouse wheel and the arrow keys all route
 * through OnValueChanged. That method clamps the value to Minimum..Maximum, raises ValueChanged
 * with the cause, and repaints. The thumb bitmap is rebuilt by CreateBuffer whenever the slider
 * width, slider colour or client size changes. PaintBuffer moves the thumb rectangle on each
 * paint, and mouse hit tests use that rectangle as last painted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    [DefaultEvent("ValueChanged")]
    [DesignTimeVisible(false)]
    public class XSlider : Control
    {
        /// <summary>
        /// Holds the thumb colour: SliderColor reads it back, and OnPaint derives the track colours
        /// from it.
        /// </summary>
        private Pen _sliderPen;
        private int _sliderWidth;
        /// <summary>
        /// Thumb image sized SliderWidth by client height; it stays null when the height is below
        /// 1, and then no thumb is drawn.
        /// </summary>
        private Bitmap? _buffer;
        /// <summary>
        /// Thumb bounds: X is recomputed in PaintBuffer, and OnMouseDown and OnMouseValueChanged
        /// hit-test against it.
        /// </summary>
        private Rectangle _bufRect;
        private bool _showMiddleTick;
        private int _min, _max, _value;
        private int _smallstep;
        /// <summary>
        /// True only during a left-button drag that started on the thumb; mouse up, loss of capture
        /// or a move without the left button clears it.
        /// </summary>
        private bool _mousedown;

        private StringFormat _centerText;

        public event EventHandler<XValueChangedEventArgs>? ValueChanged;

        public XSlider()
            : base()
        {
            // UserMouse lets the control handle mouse input itself, and Selectable lets it take
            // focus so the arrow keys reach OnKeyDown.
            SetStyle(ControlStyles.UserMouse | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor, true);

            base.BackColor = ColorX.ScrollBar;
            base.ForeColor = ColorX.ControlText;
            base.Text = string.Empty;

            _centerText = new StringFormat();
            _centerText.Alignment = StringAlignment.Center;
            _centerText.LineAlignment = StringAlignment.Center;
            _centerText.Trimming = StringTrimming.EllipsisCharacter;

            // These defaults match the DefaultValue attributes; _min keeps its default of 0.
            _sliderWidth = 9;
            _max = 100;
            _value = 50;
            _smallstep = 1;
            // Going through the property creates the pen and builds the thumb bitmap.
            this.SliderColor = ColorX.ScrollSlider;

            base.Size = new Size(90, 16);
        }

        [Category("Appearance")]
        [DefaultValue(9)]
        public int SliderWidth
        {
            get { return _sliderWidth; }
            set
            {
                // Zero or negative widths are rejected; there is no upper bound.
                if (value < 1) throw new ArgumentException("CursorWidth must be greater than 0");
                _sliderWidth = value;

                // The bitmap is as wide as the slider, so it must be rebuilt.
                CreateBuffer();

                if (!IsDisposed && Created)
                    Invalidate();
            }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "DarkGray")]
        public Color SliderColor
        {
            get { return _sliderPen.Color; }
            set
            {
                // The previous pen is disposed before it is replaced; the first call, from the
                // constructor, finds it null.
                if (_sliderPen != null) _sliderPen.Dispose();

                _sliderPen = new Pen(value);

                CreateBuffer();

                if (!IsDisposed && Created)
                    Invalidate();
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ShowMiddleTick
        {
            get { return _showMiddleTick; }
            set
            {
                if (_showMiddleTick == value)
                    return;

                _showMiddleTick = value;

                if (!IsDisposed && Created)
                    Invalidate();
            }
        }

        [Category("Behavior")]
        [DefaultValue(0)]
        public int Minimum
        {
            get { return _min; }
            set
            {
                // Minimum must stay strictly below Maximum, so widening the range needs Maximum
                // set first: with Maximum at 100, setting Minimum to 200 throws.
                if (value >= _max)
                    throw new ArgumentException("Minimum must be lower than Maximum");
                _min = value;

                // The value is clamped directly here, so no ValueChanged event is raised.
                if (_value < _min)
                {
                    _value = _min;

                    if (!IsDisposed && Created)
                        Invalidate();
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(100)]
        public int Maximum
        {
            get { return _max; }
            set
            {
                if (value <= _min)
                    throw new ArgumentException("Maximum must be greater than Minimum");
                _max = value;

                // As with Minimum, the value is clamped without raising ValueChanged.
                if (_value > _max)
                {
                    _value = _max;

                    if (!IsDisposed && Created)
                        Invalidate();
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(50)]
        public int Value
        {
            get { return _value; }
            // Routing through OnValueChanged clamps the value and raises ValueChanged with cause
            // Code, but only when the value actually changes.
            set { OnValueChanged(value, XValueChangedCause.Code); }
        }

        [Category("Behavior")]
        [DefaultValue(1)]
        public int SmallChange
        {
            get { return _smallstep; }
            set
            {
                // Accepts steps from 1 through Maximum.
                if (value < 1)
                    throw new ArgumentException("SmallChange must be greater than 1");
                else if (value > _max)
                    throw new ArgumentException("SmallChange must be lower than Maximum");

                _smallstep = value;
            }
        }

        [DefaultValue("")]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                // Skipping an unchanged text avoids a needless repaint.
                if (Text == value)
                    return;

                base.Text = value;

                if (!IsDisposed && Created)
                    Invalidate();
            }
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            try
            {
                if (!DesignMode)
                {
                    // Slider width scales only at run time and only when width is among the scaled
                    // bounds; a factor of 1.5 turns 9 into 13.
                    if (((int)specified & (int)BoundsSpecified.Width) == (int)BoundsSpecified.Width)
                    {
                        _sliderWidth = (int)(_sliderWidth * factor.Width);
                    }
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
                // The bitmap height follows the client height; failures are swallowed so the base
                // handler still runs.
                this.CreateBuffer();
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
                    return;

                var g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                // The track starts half a thumb in and ends half a thumb before the right edge:
                // width 90 and slider 9 give x=4 and w=81, a line from 4 to 85; height 16 gives
                // cy=9.
                int x = (int)Math.Floor(_sliderWidth / 2.0d);
                int w = ClientSize.Width - _sliderWidth;
                int cx = (int)Math.Floor(ClientSize.Width / 2.0d), cy = (int)Math.Floor(ClientSize.Height / 2.0d) + 1;
                using (Pen hl = new Pen(Color.FromArgb(120, ColorX.PaintLight(_sliderPen.Color))))
                {
                    g.DrawLine(hl, new Point(x, cy), new Point(x + w, cy));
                    if (_showMiddleTick)
                        g.DrawRectangle(hl, cx, cy - 2, 1, 1);
                }
                // A darker line one pixel lower and one pixel further right than the light line
                // gives the track a grooved look.
                using (Pen hl = new Pen(Color.FromArgb(120, ColorX.PaintDark(_sliderPen.Color))))
                    g.DrawLine(hl, new Point(x + 1, cy + 1), new Point(x + w, cy + 1));

                // The thumb is drawn over the track, and the text over both.
                PaintBuffer(g);
                PaintText(g);

            }
            catch (Exception)
            {
            }

            base.OnPaint(e);
        }

        protected virtual void PaintBuffer(Graphics g)
        {
            if (_buffer == null) return;

            // Maps the value onto the free width: width 90, thumb 9, range 0..100 and value 50
            // give 81*50/100 = 40.5, which Math.Round's default to-even rounding makes 40; at
            // Maximum the thumb sits flush right.
            _bufRect.X = (int)Math.Round(((ClientSize.Width - _bufRect.Width) * (_value - _min)) / (float)(_max - _min));

            if (Enabled)
                g.DrawImage(_buffer, _bufRect);
            else
                ControlPaint.DrawImageDisabled(g, _buffer, _bufRect.X, _bufRect.Y, BackColor);
        }

        protected virtual void PaintText(Graphics g)
        {
            if (string.IsNullOrEmpty(Text))
                return;

            // Text is measured with wrapping at the control width, then centred in the client
            // area.
            SizeF sz = g.MeasureString(Text, Font, this.Width);
            PointF txt = new PointF((ClientSize.Width - sz.Width) / 2.0f, (ClientSize.Height - sz.Height) / 2.0f);
            RectangleF rect = new RectangleF(txt, sz);

            if (Enabled)
            {
                using (SolidBrush sb = new SolidBrush(ForeColor))
                    g.DrawString(Text, Font, sb, rect, _centerText);
            }
            else
                ControlPaint.DrawStringDisabled(g, Text, Font, ColorX.GrayText, rect, _centerText);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button != MouseButtons.Left) return;

            // A drag starts only when the press lands on the thumb as last painted.
            if (_bufRect.Contains(e.Location))
                _mousedown = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            try
            {
                if (!_mousedown) return;

                // If the left button is no longer held, the drag ends without changing the value.
                if (e.Button != MouseButtons.Left)
                {
                    _mousedown = false;
                    return;
                }

                this.OnMouseValueChanged(e.X, XValueChangedCause.Mouse);
            }
            catch (Exception)
            {

            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            _mousedown = false;
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);

            if (!Capture)
                _mousedown = false;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Clicking sets the value from X, but OnMouseValueChanged ignores clicks on the thumb,
            // so it does not jump.
            if (e.Button == MouseButtons.Left)
                this.OnMouseValueChanged(e.X, XValueChangedCause.Mouse);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Wheel up (positive delta) lowers the value, and wheel down raises it.
            if (e.Delta > 0)
                OnValueChanged(_value - _smallstep, XValueChangedCause.Mouse);
            else
                OnValueChanged(_value + _smallstep, XValueChangedCause.Mouse);

            base.OnMouseWheel(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Marking Left and Right as input keys sends them to OnKeyDown instead of moving
            // focus.
            if (keyData == Keys.Right || keyData == Keys.Left)
                return true;
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyData is compared exactly, so arrows with Shift, Ctrl or Alt change nothing.
            if (e.KeyData == Keys.Left)
                OnValueChanged(_value - _smallstep, XValueChangedCause.Key);
            else if (e.KeyData == Keys.Right)
                OnValueChanged(_value + _smallstep, XValueChangedCause.Key);

            base.OnKeyDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_centerText != null)
                {
                    // The null checks make a repeated Dispose skip objects already released.
                    _centerText.Dispose(); _centerText = null!;
                }

                if (_buffer != null)
                {
                    _buffer.Dispose(); _buffer = null;
                }

                if (_sliderPen != null)
                {
                    _sliderPen.Dispose(); _sliderPen = null!;
                }
            }

            base.Dispose(disposing);
        }

        private void OnValueChanged(int newValue, XValueChangedCause cause)
        {
            // Out-of-range values are clamped; an unchanged value then returns without an event or
            // a repaint.
            if (newValue < _min)
                newValue = _min;
            else if (newValue > _max)
                newValue = _max;

            if (_value == newValue)
                return;

            _value = newValue;

            // The event args carry only the cause, so handlers read Value for the new value.
            if (this.ValueChanged != null)
                this.ValueChanged(this, new XValueChangedEventArgs(cause));

            if (!IsDisposed && Created)
                Invalidate();
        }

        private void OnMouseValueChanged(int posX, XValueChangedCause cause)
        {
            // Only X is tested, by borrowing the thumb's own Y, so any point over the thumb's
            // horizontal span is ignored.
            if (_bufRect.Contains(new Point(posX, _bufRect.Y))) return;

            // X is mapped across the full width onto the range plus one: width 90 and range 0..100
            // send X 45 to 101*45/90 = 50.5, which rounds to 50, and X 89 to 100. Drag positions
            // past either edge are clamped by OnValueChanged.
            var newValue = (int)Math.Round(((float)(_max + 1 - _min) * posX) / ClientSize.Width + _min);
            OnValueChanged(newValue, cause);
        }

        private void CreateBuffer()
        {
            if (_buffer != null)
            {
                _buffer.Dispose();
                _buffer = null;
            }

            // With no height the bitmap stays null, and PaintBuffer skips the thumb.
            if (ClientSize.Height < 1) return;

            _buffer = new Bitmap(_sliderWidth, ClientSize.Height);

            using (var g = Graphics.FromImage(_buffer))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;

                var w = _buffer.Width - 1;
                var h = _buffer.Height;
                Color DarkColor;

                // The gradient runs toward a darker colour for bright thumbs and a very light one
                // for dark thumbs.
                if (_sliderPen.Color.GetBrightness() > 0.5)
                    DarkColor = ColorX.PaintDark(_sliderPen.Color);
                else
                    DarkColor = ControlPaint.LightLight(_sliderPen.Color);

                // A downward-pointing pentagon: height 16 and width 9 (w=8) give (0,2), (8,2),
                // (8,10), (4,14), (0,10).
                var pts = new Point[]
                {
                    new Point(0, 2),
                    new Point(w, 2),
                    new Point(w, h * 2 / 3),
                    new Point(w / 2, h - 2),
                    new Point(0, h * 2 / 3),
                };

                using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(0, 0, w, h), _sliderPen.Color, DarkColor, 90.0f, true))
                {
                    br.Blend = BlendX.LinearBlend(0.5f);
                    g.FillPolygon(br, pts);
                }

                // Draws a translucent outline and, when the thumb is taller than 6, a centre line
                // from y 6 to just above where the sides bend.
                using (Pen penShadow = new Pen(Color.FromArgb(100, ColorX.VerAlt), 1))
                {
                    g.DrawPolygon(penShadow, pts);
                    if (h > 6)
                        g.DrawLine(penShadow, new Point(w / 2, 6), new Point(w / 2, h * 2 / 3 - 1));
                }
            }

            // The rectangle is reset to the bitmap size at the origin; PaintBuffer sets X on the
            // next paint.
            _bufRect.X = _bufRect.Y = 0;
            _bufRect.Width = _buffer.Width;
            _bufRect.Height = _buffer.Height;
        }
    }
}
