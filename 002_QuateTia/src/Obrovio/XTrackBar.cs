/*
 * Builds a track bar from a label, a minus button, an XSlider and a plus button laid out left to
 * right. Range, value, step and slider looks are stored in the slider and only passed through
 * here. The slider's value changes are re-raised as this control's ValueChanged with the same
 * cause. The buttons and the Left/Right keys move the value by SmallChange, and ZoomMode hooks the
 * control's own ValueChanged to show the value as a percentage and to snap drags near 100 onto
 * 100.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Obrovio
{
    [DefaultEvent("ValueChanged")]
    public class XTrackBar : Control
    {
        bool backColorGradient;
        bool zoomMode;

        IContainer components;
        public XButton TitleBarTabControl;
        public XButton MinusButton;
        public XButton PlusButton;
        public XSlider XSlidder;
        Label lblText;

        /// <summary>
        /// InitializeComponent must run first, because every property below reads or writes the
        /// child controls it creates; TextVisible = false then hides the label and shifts the minus
        /// button and slider left.
        /// </summary>
        public XTrackBar()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);

            InitializeComponent();

            BackColor = Color.Transparent;
            Text = string.Empty;
            XSlidder.ValueChanged += XSlider_ValueChanged;
            XSlidder.SliderColor = SliderColor;

            TextVisible = false;
        }

        #region "PROPERTIES"

        [DefaultValue("")]
        public override string Text
        {
            // The text lives in the label, so base Control.Text stays unset and the caption shows
            // only while TextVisible is true.
            get { return lblText.Text; }
            set { lblText.Text = value; }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool TextVisible
        {
            get { return lblText.Visible; }
            set
            {
                if (lblText.Visible == value)
                {
                    return;
                }

                if (value)
                {
                    MinusButton.Location = new Point(lblText.Location.X + lblText.Width, MinusButton.Location.Y);
                }
                else
                {
                    MinusButton.Location = new Point(lblText.Location.X, MinusButton.Location.Y);
                }

                // Layout is suspended around the move and resize, and ResumeLayout(false) does not
                // force a layout pass afterwards.
                SuspendLayout();
                {
                    // The slider's right edge stays fixed while its left edge moves to just after
                    // the minus button. With the designer layout (label at 0, width 37; minus
                    // button 17 wide; slider at 57, width 118), hiding gives minus X 0, slider X
                    // 17 and width 175 - 17 = 158; showing again gives minus X 37, slider X 54 and
                    // width 121.
                    int xSlideMaxSize = XSlidder.Location.X + XSlidder.Width;
                    XSlidder.Location = new Point(MinusButton.Location.X + MinusButton.Width, XSlidder.Location.Y);
                    XSlidder.Size = new Size((xSlideMaxSize - XSlidder.Location.X), XSlidder.Size.Height);
                }
                ResumeLayout(false);

                lblText.Visible = value;
            }
        }

        [Category("Appearance"), DefaultValue(typeof(Color), "DarkGray")]
        public Color SliderColor
        {
            get { return XSlidder.SliderColor; }
            set
            {
                XSlidder.SliderColor = value;

                // Repaints only while a live handle exists; before creation or after disposal
                // there is nothing to invalidate.
                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [Category("Appearance"), DefaultValue(9)]
        public int SliderWidth
        {
            get { return XSlidder.SliderWidth; }
            set { XSlidder.SliderWidth = value; }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool ShowMiddleTick
        {
            get { return XSlidder.ShowMiddleTick; }
            set { XSlidder.ShowMiddleTick = value; }
        }

        [DefaultValue(0), Category("Behavior"), Description("Minimum value of TrackBar.")]
        public int Minimum
        {
            get { return XSlidder.Minimum; }
            set { XSlidder.Minimum = value; }
        }

        [DefaultValue(100), Category("Behavior"), Description("Minimum value of TrackBar.")]
        public int Maximum
        {
            get { return XSlidder.Maximum; }
            set { XSlidder.Maximum = value; }
        }

        [DefaultValue(0), Category("Behavior"), Description("Value of TrackBar position.")]
        public int Value
        {
            get { return XSlidder.Value; }
            set { XSlidder.Value = value; }
        }

        [DefaultValue(1), Category("Behavior")]
        public int SmallChange
        {
            get { return XSlidder.SmallChange; }
            set { XSlidder.SmallChange = value; }
        }

        [DefaultValue(true), Category("Appearance")]
        public bool ShowButtons
        {
            // Reports true only when both buttons are visible; the setter always changes them
            // together.
            get { return (MinusButton.Visible && PlusButton.Visible); }
            set
            {
                MinusButton.Visible = value;
                PlusButton.Visible = value;
            }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool BackColorGradient
        {
            get { return backColorGradient; }
            set
            {
                backColorGradient = value;

                if (!IsDisposed && Created)
                {
                    Invalidate();
                }
            }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool ZoomMode
        {
            get { return zoomMode; }
            set
            {
                // Returning when unchanged keeps XTrackBar_ValueChanged subscribed at most once,
                // since each switch on adds it and each switch off removes it.
                if (zoomMode == value)
                {
                    return;
                }

                zoomMode = value;

                if (zoomMode)
                {
                    // Zoom specific settings.
                    ValueChanged += XTrackBar_ValueChanged;

                    // Range defaults are rewritten only at design time on a parented control. From
                    // the 0..100 defaults, Maximum is 100, so Minimum goes to int.MinValue and
                    // Maximum to 150; the old Minimum of 0 then selects 50, giving 50..150 with
                    // Value 100 and the text "100%". A custom old Minimum that is not above
                    // Maximum is put back.
                    if (DesignMode && Parent != null)
                    {
                        int oldMinimum = Minimum;

                        if (Maximum == 100)
                        {
                            Minimum = int.MinValue;
                            Maximum = 150;
                        }

                        if (oldMinimum == 0 || oldMinimum > Maximum)
                        {
                            Minimum = 50;
                        }
                        else
                        {
                            Minimum = oldMinimum;
                        }

                        ShowMiddleTick = true;
                        Value = 100;
                        TextVisible = true;
                        Text = Value.ToString(CultureInfo.CurrentUICulture) + "%";
                    }
                }
                else
                {
                    // Rset other properties.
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
        /// Widens the designer check; any exception while probing yields false, so run-time
        /// behaviour is the fallback.
        /// </summary>
        protected new bool DesignMode
        {
            get
            {
                try { return (base.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime || XTabControl.IsRunningOnVisualStudio); }
                catch (Exception) { return false; }
            }
        }

        #endregion
        #region "EVENTS"

        /// <summary>
        /// Handlers are stored on ValueChangedPrivate, which XSlider_ValueChanged raises; ZoomMode
        /// subscribes its own handler through here too.
        /// </summary>
        [Description("Occurs when the Value property of a track bar changes, either by movement of the scroll box or by manipulation in code.")]
        public event
            EventHandler<XValueChangedEventArgs> ValueChanged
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
        private event
            EventHandler<XValueChangedEventArgs> ValueChangedPrivate;

        /// <summary>
        /// Centres both buttons vertically using their height scaled by XForm.ScaleFactor.Height.
        /// For a 19-pixel client height, a 17-pixel button and a factor of 1, Y is (19 - 17) / 2 =
        /// 1; integer division drops odd halves.
        /// </summary>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            // For when the DPI changes.
            MinusButton.Location = new Point(MinusButton.Location.X, (ClientSize.Height - (int)(MinusButton.Height * XForm.ScaleFactor.Height)) / 2);
            PlusButton.Location = new Point(PlusButton.Location.X, (ClientSize.Height - (int)(PlusButton.Height * XForm.ScaleFactor.Height)) / 2);

            base.OnClientSizeChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Set background gradient.
            if (backColorGradient)
            {
                Color colorStart, colorEnd;

                if (BackColor.GetBrightness() < 0.5)
                {
                    if (BackColor == Color.Transparent)
                    {
                        colorStart = ControlPaint.Light(Parent.BackColor, 0.1f);
                    }
                    else
                    {
                        colorStart = ControlPaint.Light(BackColor, 0.1f);
                    }

                    colorEnd = BackColor;
                }
                else
                {
                    colorStart = BackColor;

                    if (BackColor == Color.Transparent)
                    {
                        colorEnd = ControlPaint.Dark(Parent.BackColor, 0.1f);
                    }
                    else
                    {
                        colorEnd = ControlPaint.Dark(BackColor, 0.1f);
                    }
                }

                using (LinearGradientBrush gBrush = new LinearGradientBrush(new Rectangle(Point.Empty, ClientSize), colorStart, colorEnd, 90))
                {
                    e.Graphics.FillRectangle(gBrush, ClientRectangle);
                }
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Claiming Left and Right as input keys routes them to OnKeyDown instead of letting them
        /// move focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Left || keyData == Keys.Right)
            {
                return true;
            }

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// KeyData is compared exactly, so Left or Right pressed with any modifier held does not
        /// step the value.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Left)
            {
                XSlidder.Value -= XSlidder.SmallChange;
            }
            else if (e.KeyData == Keys.Right)
            {
                XSlidder.Value += XSlidder.SmallChange;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Re-raises the slider's change with this control as sender and the original args, so the
        /// cause is kept.
        /// </summary>
        void XSlider_ValueChanged(object sender, XValueChangedEventArgs e)
        {
            if (ValueChangedPrivate != null)
            {
                ValueChangedPrivate(this, e);
            }
        }

        /// <summary>
        /// A mouse click steps only for the left button; a click whose args are not MouseEventArgs
        /// always steps.
        /// </summary>
        void BtnMinus_Click(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;

            if (me != null && me.Button != MouseButtons.Left)
            {
                return;
            }

            XSlidder.Value -= XSlidder.SmallChange;
        }

        void BtnPlus_Click(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;

            if (me != null && me.Button != MouseButtons.Left)
            {
                return;
            }

            XSlidder.Value += XSlidder.SmallChange;
        }

        /// <summary>
        /// Runs only while ZoomMode is on. It rewrites the caption as the value plus "%", then
        /// snaps a mouse drag landing strictly between 95 and 105 (96 to 104) to exactly 100: a
        /// drag to 103 becomes 100, while a drag to 105 stays. Changes from other causes, such as
        /// keys or buttons, are never snapped.
        /// </summary>
        void XTrackBar_ValueChanged(object sender, XValueChangedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            Text = Value.ToString(CultureInfo.CurrentUICulture) + "%";

            if (e.Cause == XValueChangedCause.MouseDrag && Value > (100 - 5) && Value < (100 + 5))
            {
                Value = 100;
            }
        }

        /// <summary>
        /// Double-clicking the slider resets the value to 100 only in zoom mode and only when 100
        /// lies within Minimum..Maximum.
        /// </summary>
        void XSlidder_DoubleClick(object sender, EventArgs e)
        {
            if (zoomMode && (Minimum <= 100 && Maximum >= 100))
            {
                Value = 100;
            }
        }

        #endregion
        #region "PRIVATE METHODS"

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout in a 193 x 19 control: label 0..37, minus 38..55, slider 57..175
        /// anchored on both sides so it stretches, plus 176..193 anchored right so it follows the
        /// edge. The slider starts at Value 50.
        /// </summary>
        void InitializeComponent()
        {
            lblText = new Label();
            XSlidder = new XSlider();
            PlusButton = new XButton();
            MinusButton = new XButton();
            SuspendLayout();
            // 
            // lblText
            // 
            lblText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            lblText.BackColor = Color.Transparent;
            lblText.Location = new Point(0, 0);
            lblText.Name = "lblText";
            lblText.Size = new Size(37, 19);
            lblText.TabIndex = 2;
            lblText.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // XSlidder
            // 
            XSlidder.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            XSlidder.BackColor = Color.Transparent;
            XSlidder.ForeColor = Color.Silver;
            XSlidder.Location = new Point(57, 1);
            XSlidder.Name = "XSlidder";
            XSlidder.Size = new Size(118, 17);
            XSlidder.TabIndex = 1;
            XSlidder.Value = 50;
            XSlidder.DoubleClick += XSlidder_DoubleClick;
            // 
            // PlusButton
            // 
            PlusButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            PlusButton.Location = new Point(176, 1);
            PlusButton.Name = "PlusButton";
            PlusButton.RoundBorder = true;
            PlusButton.ShowBorders = XBorderVisibility.Always;
            PlusButton.Size = new Size(17, 17);
            PlusButton.TabIndex = 0;
            PlusButton.Text = "+";
            PlusButton.UseVisualStyleBackColor = false;
            PlusButton.Click += BtnPlus_Click;
            // 
            // MinusButton
            // 
            MinusButton.Location = new Point(38, 1);
            MinusButton.Name = "MinusButton";
            MinusButton.RoundBorder = true;
            MinusButton.ShowBorders = XBorderVisibility.Always;
            MinusButton.Size = new Size(17, 17);
            MinusButton.TabIndex = 0;
            MinusButton.Text = "-";
            MinusButton.UseVisualStyleBackColor = false;
            MinusButton.Click += BtnMinus_Click;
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

        #endregion
    }
}
