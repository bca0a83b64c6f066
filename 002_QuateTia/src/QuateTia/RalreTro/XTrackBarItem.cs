/*
 * Wraps an XTrackBar as a ToolStrip item so it can sit in a status strip, passing every setting
 * and the ValueChanged event straight to the hosted control. The item keeps no state of its own.
 * Reads and writes go through the XTrackBar property, which casts the host's Control, so layout
 * and zoom behaviour come entirely from XTrackBar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Offers the item only in the StatusStrip designer's list of items.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.StatusStrip)]
    public class XTrackBarItem : ToolStripControlHost
    {
        /// <summary>
        /// Each item creates its own XTrackBar and hands it to the host base.
        /// </summary>
        public XTrackBarItem() : base(new XTrackBar()) { }

        #region Properties
        /// <summary>
        /// Hidden from the property grid and from designer serialization, so settings are saved
        /// through the properties below rather than through the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XTrackBar XTrackBar { get { return Control as XTrackBar; } }
        #endregion

        #region Hidded Base Properties
        /// <summary>
        /// Overridden only to hide BackColor from the grid and keep it out of generated code; get
        /// and set still go to the base item.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Color BackColor { get => base.BackColor; set => base.BackColor = value; }
        #endregion

        #region Changed Base Properties
        /// <summary>
        /// Text goes to the track bar's label, not the item's own text, so it shows only while
        /// TextVisible is true.
        /// </summary>
        [DefaultValue("")]
        public override string Text { get { return XTrackBar.Text; } set { XTrackBar.Text = value; } }
        #endregion

        #region New Properties
        /// <summary>
        /// Toggling this shifts the minus button and slider inside the track bar.
        /// </summary>
        [Category("Appearance"), DefaultValue(false)]
        public bool TextVisible
        {
            get { return XTrackBar.TextVisible; }
            set { XTrackBar.TextVisible = value; }
        }

        /// <summary>
        /// Gets or sets the color to use when shading the button when the user clicks it.
        /// </summary>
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

        [Category("Appearance"), DefaultValue(false)]
        public bool ShowMiddleTick
        {
            get { return XTrackBar.ShowMiddleTick; }
            set { XTrackBar.ShowMiddleTick = value; }
        }

        /// <summary>
        /// Range, value and step end up on the slider inside the track bar, and any checks on them
        /// are XSlider's.
        /// </summary>
        [Category("Behavior"), DefaultValue(0), Description("Minimum value of TrackBar.")]
        public int Minimum
        {
            get { return XTrackBar.Minimum; }
            set { XTrackBar.Minimum = value; }
        }

        [Category("Behavior"), DefaultValue(100), Description("Minimum value of TrackBar.")]
        public int Maximum
        {
            get { return XTrackBar.Maximum; }
            set { XTrackBar.Maximum = value; }
        }

        [Category("Behavior"), DefaultValue(0), Description("Value of TrackBar position.")]
        public int Value
        {
            get { return XTrackBar.Value; }
            set { XTrackBar.Value = value; }
        }

        [Category("Behavior"), DefaultValue(1)]
        public int SmallChange
        {
            get { return XTrackBar.SmallChange; }
            set { XTrackBar.SmallChange = value; }
        }


        [Category("Appearance"), DefaultValue(true)]
        public bool ShowButtons
        {
            get { return XTrackBar.ShowButtons; }
            set { XTrackBar.ShowButtons = value; }
        }

        [Category("Appearance"), DefaultValue(false)]
        public bool BackColorGradient
        {
            get { return XTrackBar.BackColorGradient; }
            set { XTrackBar.BackColorGradient = value; }
        }

        /// <summary>
        /// In the designer, turning this on also rewrites the range around 100, as XTrackBar does.
        /// </summary>
        [Category("Appearance"), DefaultValue(false)]
        public bool ZoomMode
        {
            get { return XTrackBar.ZoomMode; }
            set { XTrackBar.ZoomMode = value; }
        }
        #endregion

        #region Events
        /// <summary>
        /// Handlers are added to the track bar's own event, so they receive the XTrackBar, not this
        /// item, as sender.
        /// </summary>
        [Description("Occurs when the Value property of a track bar changes, either by movement of the scroll box or by manipulation in code.")]
        public event EventHandler<XValueChangedEventArgs> ValueChanged
        {
            add { XTrackBar.ValueChanged += value; }
            remove { XTrackBar.ValueChanged -= value; }
        } 
        #endregion

        protected override void SetBounds(Rectangle bounds)
        {
            bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            base.SetBounds(bounds);
        }
    }
}
