/*
 * A composite track bar that lays out an optional text label, a minus button, an XSlider and a
 * plus button in a row, and passes its range, value and appearance properties through to the
 * slider. Slider value changes are raised again as this control's ValueChanged event with the same
 * arguments. The buttons and the Left/Right keys step the value by SmallChange. Zoom mode
 * subscribes to that event itself to show the value as a percentage and snap values near 100, and
 * in the designer it also reshapes the range around 100.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    [DefaultEvent("ValueChanged")]
    public class XTrackBar : Control
    {
        /// <summary>
        /// Read by OnPaint; the setter repaints only once the handle exists.
        /// </summary>
        private bool backColorGradient = false;
        /// <summary>
        /// Lets ZoomMode attach or detach its own handler once per real change of mode.
        /// </summary>
        private bool zoomMode = false;
        private IContainer components;
        /// <summary>
        /// Child controls are public fields created in InitializeComponent; the properties below
        /// read and write them directly.
        /// </summary>
        public XButton TitleBarTabControl;
        public XButton MinusButton;
        public XButton PlusButton;
        public XSlider XSlidder;
        private Label lblText;

        public XTrackBar()
        {
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.ResizeRedraw, true);
            // The children must exist before the lines below touch XSlidder and lblText.
            InitializeComponent();

            BackColor = XMaterialColors.ControlBackColor;
            Text = string.Empty;
            // Without this relay, ValueChanged, and with it zoom mode, never fires.
            XSlidder.ValueChanged += XSlidder_ValueChanged;
            XSlidder.SliderColor = SliderColor;
            // Goes through the TextVisible layout logic, so the minus button and slider move left
            // over the space the label would take.
            TextVisible = false;
        }

        [Description("Occurs when the Value property of a track bar changes, either by movement of the scroll box or by manipulation in code.")]
        public event EventHandler<XValueChangedEventArgs> ValueChanged;

        [DefaultValue("")]
        public override string Text
        {
            get { return lblText.Text; }
            set { lblText.Text = value; }
        }

        [Category("Appearance"), DefaultValue(false)]
        public bool TextVisible
        {
            get { return lblText.Visible; }
            set
            {
                if (lblText.Visible == value) return;
                if (value)
                {
                    MinusButton.Location = new Point(lblText.Location.X + lblText.Width, MinusButton.Location.Y);
                }
                else
                {
                    MinusButton.Location = new Point(lblText.Location.X, MinusButton.Location.Y);
                }
                SuspendLayout();
                // The slider's right edge stays put while its left edge follows the minus button.
                // With the designer sizes the right edge is 57+118=175. Hiding puts the minus
                // button at 0 and the slider at 17 with width 158; showing puts them at 37 and 54,
                // with width 121.
                int x = XSlidder.Location.X + XSlidder.Width;
                XSlidder.Location = new Point(MinusButton.Location.X + MinusButton.Width, XSlidder.Location.Y);
                XSlidder.Size = new Size(x - XSlidder.Location.X, XSlidder.Size.Height);
                ResumeLayout(false);
                lblText.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the color to use when shading the button when the user clicks it.
        /// </summary>
        [DefaultValue(typeof(Color), "DarkGray"), Category("Appearance")]
        public Color SliderColor
        {
            get { return XSlidder.SliderColor; }
            set
            {
                XSlidder.SliderColor = value;
                // Repaints only after the handle is created and before disposal; earlier sets just
                // store the color in the slider.
                if (IsDisposed) return;
                if (!Created) return;
                Invalidate();
            }
        }

        [DefaultValue(9), Category("Appearance")]
        public int SliderWidth
        {
            get { return XSlidder.SliderWidth; }
            set { XSlidder.SliderWidth = value; }
        }

        [Category("Appearance"), DefaultValue(false)]
        public bool ShowMiddleTick
        {
            get { return XSlidder.ShowMiddleTick; }
            set { XSlidder.ShowMiddleTick = value; }
        }

        [Category("Behavior"), DefaultValue(0), Description("Minimum value of TrackBar.")]
        public int Minimum
        {
            get { return XSlidder.Minimum; }
            set { XSlidder.Minimum = value; }
        }

        [Category("Behavior"), DefaultValue(100), Description("Minimum value of TrackBar.")]
        public int Maximum
        {
            get { return XSlidder.Maximum; }
            set { XSlidder.Maximum = value; }
        }

        [Category("Behavior"), DefaultValue(0), Description("Value of TrackBar position.")]
        public int Value
        {
            get { return XSlidder.Value; }
            set { XSlidder.Value = value; }
        }

        [Category("Behavior"), DefaultValue(1)]
        public int SmallChange
        {
            get { return XSlidder.SmallChange; }
            set { XSlidder.SmallChange = value; }
        }

        [Category("Appearance"), DefaultValue(true)]
        public bool ShowButtons
        {
            // Reports true only when both buttons are visible.
            get { return MinusButton.Visible && PlusButton.Visible; }
            set
            {
                MinusButton.Visible = value;
                PlusButton.Visible = value;
            }
        }

        [Category("Appearance"), DefaultValue(false)]
        public bool BackColorGradient
        {
            get { return backColorGradient; }
            set
            {
                backColorGradient = value;
                if (IsDisposed) return;
                if (!Created) return;
                Invalidate();
            }
        }

        [Category("Appearance"), DefaultValue(false)]
        public bool ZoomMode
        {
            get { return zoomMode; }
            set
            {
                if (zoomMode == value) return;
                zoomMode = value;

                if (zoomMode)
                {
                    // This handler keeps the label text as a percentage and snaps near-100 values.
                    ValueChanged += XTrackBar_ValueChanged;

                    // At run time only the handler is attached; the range, tick and label changes
                    // below happen only in the designer, with a parent.
                    if (!DesignMode)
                    {
                        return;
                    }
                    if (Parent != null)
                    {
                        // Example from the defaults 0..100: Minimum goes briefly to Int32.MinValue
                        // and Maximum to 150. Because the old minimum was 0, Minimum becomes 50,
                        // giving 50..150, Value 100 and the label "100%". An old nonzero minimum
                        // is kept unless it is above the new Maximum, in which case 50 is used.
                        int min = Minimum;

                        //if this is a new one just initialized then change the setting
                        if (Maximum == 100)
                        {
                            Minimum = Int32.MinValue;
                            Maximum = 150;
                        }

                        if (min != 0)
                        {
                            if (min > Maximum)
                            {
                                Minimum = 50;
                            }
                            else
                            {
                                Minimum = min;
                            }
                        }
                        else
                        {
                            Minimum = 50;
                        }

                        ShowMiddleTick = true;
                        Value = 100;
                        TextVisible = true;
                        Text = Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "%";
                    }
                }
                else
                {
                    // Leaving zoom mode resets the tick and label only in the designer; the range
                    // stays as it is.
                    if (DesignMode)
                    {
                        ShowMiddleTick = false;
                        TextVisible = false;
                        Text = string.Empty;
                    }
                    ValueChanged -= XTrackBar_ValueChanged;
                }
            }
        }

        /// <summary>
        /// Hides the base property and also counts design-time license usage or a Visual Studio
        /// host as design mode; any exception from these checks counts as run time.
        /// </summary>
        protected bool DesignMode
        {
            get
            {
                try
                {
                    return (base.DesignMode ||
                    LicenseManager.UsageMode == LicenseUsageMode.Designtime ||
                    XTabControl.IsRunningOnVisualStudio);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            // Centres each button vertically using its height scaled by XForm.ScaleFactor: client
            // height 19, button 17 and scale 1 give Y=(19-17)/2=1.
            MinusButton.Location = new Point(MinusButton.Location.X, (ClientSize.Height - (int)(MinusButton.Height * XForm.ScaleFactor.Height)) / 2);
            PlusButton.Location = new Point(PlusButton.Location.X, (ClientSize.Height - (int)(PlusButton.Height * XForm.ScaleFactor.Height)) / 2);
            base.OnClientSizeChanged(e);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // Paints a vertical gradient (90 degrees) from color1 at the top to color2 at the
            // bottom. Dark backgrounds fade from a lighter shade down to BackColor; light ones
            // fade from BackColor down to a darker shade.
            if (backColorGradient)
            {
                Color color1, color2;
                if (BackColor.GetBrightness() < .5)
                {
                    // With the default control back color, the parent's color is used as the base
                    // of the shade instead.
                    if (BackColor == XMaterialColors.ControlBackColor)
                    {
                        color1 = Parent.BackColor.Light(.1f);
                    }
                    else
                    {
                        color1 = ControlPaint.Light(BackColor, .1f);

                    }
                    color2 = BackColor;

                }
                else
                {
                    color1 = BackColor;
                    if (BackColor == XMaterialColors.ControlBackColor)
                    {
                        color2 = Parent.BackColor.Dark(.1f);

                    }
                    else
                    {
                        color2 = ControlPaint.Dark(BackColor, .1f);
                    }
                }
                using (LinearGradientBrush fillBrush = new LinearGradientBrush(new Rectangle(Point.Empty, ClientSize), color1, color2, 90f))
                {
                    e.Graphics.FillRectangle(fillBrush, ClientRectangle);
                }
            }
            // Base painting runs after the gradient, so Paint handlers draw over it.
            base.OnPaint(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Marks Left and Right as input keys so they reach OnKeyDown instead of moving focus.
            if (keyData == Keys.Left || keyData == Keys.Right)
                return true;
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {

            // Each arrow steps by SmallChange; any limits on the result are left to XSlider.
            if (e.KeyData == Keys.Left)
                XSlidder.Value -= XSlidder.SmallChange;
            else if (e.KeyData == Keys.Right)
                XSlidder.Value += XSlidder.SmallChange;

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Passes the slider's arguments on unchanged, so Cause reaches subscribers, while the
        /// sender becomes this control.
        /// </summary>
        private void XSlidder_ValueChanged(object sender, XValueChangedEventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        private void MinusButton_Click(object sender, EventArgs e)
        {
            // Ignores mouse clicks with any button other than left; clicks without MouseEventArgs,
            // such as from the keyboard, still step the value.
            if (e is MouseEventArgs && ((MouseEventArgs)e).Button != MouseButtons.Left) return;
            XSlidder.Value -= XSlidder.SmallChange;
        }

        private void PlusButton_Click(object sender, EventArgs e)
        {
            if (e is MouseEventArgs && ((MouseEventArgs)e).Button != MouseButtons.Left) return;
            XSlidder.Value += XSlidder.SmallChange;
        }

        private void XTrackBar_ValueChanged(object sender, XValueChangedEventArgs e)
        {
            if (IsDisposed) return;
            Text = Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "%";
            // Snapping applies only to changes with the ValueChanged cause and values from 96 to
            // 104, so 97 becomes 100 while 95 and 105 stay.
            if (e.Cause == XValueChangedCause.ValueChanged && (Value > 95 && Value < 105))
            {
                Value = 100;
            }
        }
        private void XSlidder_DoubleClick(object sender, EventArgs e)
        {
            if (zoomMode)
            {
                // A double-click resets to 100 only in zoom mode, and only when 100 lies within
                // Minimum..Maximum.
                if (Minimum > 100 || Maximum < 100) return;
                Value = 100;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the default 193 by 19 layout: label 0-37, minus 38-55, slider 57-175, plus
        /// 176-193. The slider is anchored on all sides so it stretches, the plus button stays at
        /// the right, and the slider starts at 50.
        /// </summary>
        private void InitializeComponent()
        {
            lblText = new Label();
            XSlidder = new XSlider();
            PlusButton = new XButton();
            MinusButton = new XButton();
            SuspendLayout();
            // 
            // lblText
            // 
            lblText.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
            lblText.BackColor = XMaterialColors.ControlBackColor;
            lblText.Location = new Point(0, 0);
            lblText.Name = "lblText";
            lblText.Size = new Size(37, 19);
            lblText.TabIndex = 2;
            lblText.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // xSlidder
            // 
            XSlidder.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            XSlidder.BackColor = XMaterialColors.ControlBackColor;
            XSlidder.ForeColor = XMaterialColors.onPrimary;
            XSlidder.Location = new Point(57, 1);
            XSlidder.Name = "XSlidder";
            XSlidder.Size = new Size(118, 17);
            XSlidder.TabIndex = 1;
            XSlidder.Value = 50;
            XSlidder.DoubleClick += XSlidder_DoubleClick;
            // 
            // plusButton
            // 
            PlusButton.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            PlusButton.Location = new Point(176, 1);
            PlusButton.Name = "PlusButton";
            PlusButton.RoundBorder = true;
            PlusButton.ShowBorders = XBorderVisibility.Always;
            PlusButton.Size = new Size(17, 17);
            PlusButton.TabIndex = 0;
            PlusButton.Text = "+";
            PlusButton.UseVisualStyleBackColor = false;
            PlusButton.Click += PlusButton_Click;
            // 
            // minusButton
            // 
            MinusButton.Location = new Point(38, 1);
            MinusButton.Name = "MinusButton";
            MinusButton.RoundBorder = true;
            MinusButton.ShowBorders = XBorderVisibility.Always;
            MinusButton.Size = new Size(17, 17);
            MinusButton.TabIndex = 0;
            MinusButton.Text = "-";
            MinusButton.UseVisualStyleBackColor = false;
            MinusButton.Click += MinusButton_Click;
            // 
            // XTrackBar
            // 
            Controls.Add(lblText);
            Controls.Add(XSlidder);
            Controls.Add(PlusButton);
            Controls.Add(MinusButton);
            Size = new Size(193, 19);
            ResumeLayout(false);

        }
    }
}
