/*
 * Wraps a new XTrackBar as a tool strip item, which the designer offers only for status strips.
 * Each property and the ValueChanged event forward straight to the hosted control, so all state
 * lives in the XTrackBar and not in the item. Changing a property here therefore behaves exactly
 * as changing it on the hosted control, including its repaint and zoom-mode side effects.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing;

namespace Obrovio
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.StatusStrip)]
    public class XTrackBarItem : ToolStripControlHost
    {
        public XTrackBarItem()
            : base(new XTrackBar())
        {
        }

        #region "PROPERTIES"

        /// <summary>
        /// Casts Control with as, so it returns null if the hosted control is not an XTrackBar;
        /// every forwarding member below reads through it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XTrackBar XTrackBar
        {
            get { return Control as XTrackBar; }
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, while get and set keep
        /// the base host behaviour.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Reads and writes the hosted control's label text, not the item's own Text.
        /// </summary>
        [DefaultValue("")]
        public override string Text
        {
            get { return XTrackBar.Text; }
            set { XTrackBar.Text = value; }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool TextVisible
        {
            get { return XTrackBar.TextVisible; }
            set { XTrackBar.TextVisible = value; }
        }

        [Category("Appearance"), DefaultValue(typeof(Color), "DarkGray")]
        public Color SliderColor
        {
            get { return XTrackBar.SliderColor; }
            set { XTrackBar.SliderColor = value; }
        }

        [Category("Appearance"), DefaultValue(9)]
        public int SliderWidth
        {
            get { return XTrackBar.SliderWidth; }
            set { XTrackBar.SliderWidth = value; }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool ShowMiddleTick
        {
            get { return XTrackBar.ShowMiddleTick; }
            set { XTrackBar.ShowMiddleTick = value; }
        }

        [DefaultValue(0), Category("Behavior"), Description("Minimum value of TrackBar.")]
        public int Minimum
        {
            get { return XTrackBar.Minimum; }
            set { XTrackBar.Minimum = value; }
        }

        [DefaultValue(100), Category("Behavior"), Description("Minimum value of TrackBar.")]
        public int Maximum
        {
            get { return XTrackBar.Maximum; }
            set { XTrackBar.Maximum = value; }
        }

        [DefaultValue(0), Category("Behavior"), Description("Value of TrackBar position.")]
        public int Value
        {
            get { return XTrackBar.Value; }
            set { XTrackBar.Value = value; }
        }

        [DefaultValue(1), Category("Behavior")]
        public int SmallChange
        {
            get { return XTrackBar.SmallChange; }
            set { XTrackBar.SmallChange = value; }
        }

        [DefaultValue(true), Category("Appearance")]
        public bool ShowButtons
        {
            get { return XTrackBar.ShowButtons; }
            set { XTrackBar.ShowButtons = value; }
        }

        [DefaultValue(false), Category("Appearance")]
        public bool BackColorGradient
        {
            get { return XTrackBar.BackColorGradient; }
            set { XTrackBar.BackColorGradient = value; }
        }

        /// <summary>
        /// Forwards to XTrackBar.ZoomMode, whose design-time range defaults apply only when the
        /// hosted control has a parent and its DesignMode check holds.
        /// </summary>
        [DefaultValue(false), Category("Appearance")]
        public bool ZoomMode
        {
            get { return XTrackBar.ZoomMode; }
            set { XTrackBar.ZoomMode = value; }
        }

        #endregion
        #region "EVENTS"

        /// <summary>
        /// Handlers attach to the hosted control's event, so they receive the XTrackBar, not this
        /// item, as sender.
        /// </summary>
        [Description("Occurs when the Value property of a track bar changes, either by movement of the scroll box or by manipulation in code.")]
        public event
            EventHandler<XValueChangedEventArgs> ValueChanged
        {
            add
            {
                XTrackBar.ValueChanged += value;
            }
            remove
            {
                XTrackBar.ValueChanged -= value;
            }
        }

        /// <summary>
        /// Rebuilds the rectangle from its own fields, so the bounds reach the base unchanged.
        /// </summary>
        protected override void SetBounds(Rectangle bounds)
        {
            bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            base.SetBounds(bounds);
        }

        #endregion
    }
}
