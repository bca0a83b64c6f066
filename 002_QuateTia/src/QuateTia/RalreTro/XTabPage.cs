using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
namespace Obrovio
{
    /// <summary>
    /// Represents a single tab page in the XTabControl.
    /// </summary>
    [DesignTimeVisible(false)]
    [Designer(typeof(XTabPageDesigner))]
    [DefaultEvent("Click")]
    [ToolboxItem(false)]
    [DefaultProperty("Text")]
    public class XTabPage : ContainerControl
    {
        #region Members

        private readonly XTabPageType tabPageType;
        private XTabInfo tabInfo;
        private Color backColor;
        private ImageIndexer imageIndexHelper;
        private ImageIndexer hotImageIndexHelper;
        private int[] rightImageIndices;
        private Image image;
        private Image hotImage;
        private Color tabBackColor;
        private Color tabForeColor;
        private Color flashBackColor;
        private bool selectable = true;
        private ContextMenuStrip tabContextMenuStrip;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of the XTabPage class.
        /// </summary>
        public XTabPage()
        {
            SetStyle(ControlStyles.ContainerControl |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.Selectable |
                     ControlStyles.DoubleBuffer |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.UserPaint |
                     ControlStyles.SupportsTransparentBackColor, true);

            // The base colour is set to transparent at the start, because the BackColor property
            // below replaces the base one and only updates its own field.
            base.BackColor = Color.Transparent;
            tabInfo = new XTabInfo();
            backColor = Color.Transparent;
            selectable = true;
            tabBackColor = Color.Transparent;
            tabForeColor = Color.Transparent;
            flashBackColor = Color.Transparent;
            // Starts with an empty array, never null, to match the rule that the RightImageIndices
            // setter keeps.
            rightImageIndices = Array.Empty<int>();

            // Set after the other fields; the Dock override forces Fill anyway.
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Creates an instance of the XTabPage class of the specified XTabPageType.
        /// </summary>
        /// <param name="tabPageType">XTabPageType of the XTabPage.</param>
        public XTabPage(XTabPageType tabPageType) : this()
        {
            // The page type can only be given at construction, because the field is readonly.
            this.tabPageType = tabPageType;
        }

        #endregion

        #region Events

        #region ImageChanging

        /// <summary>
        /// Used to raise the ImageChanging event.
        /// </summary>
        public event EventHandler<CancelEventArgs>? ImageChanging;

        #endregion

        #region ImageChanged

        /// <summary>
        /// Used to raise the ImageChanged event.
        /// </summary>
        public event EventHandler? ImageChanged;

        #endregion

        #region HotImageChanging

        /// <summary>
        /// Used to raise the HotImageChanging event.
        /// </summary>
        public event EventHandler<CancelEventArgs>? HotImageChanging;

        #endregion

        #region HotImageChanged

        /// <summary>
        /// Used to raise the HotImageChanged event.
        /// </summary>
        public event EventHandler? HotImageChanged;

        #endregion

        #region FlashBackColorChanged

        /// <summary>
        /// Used to raise the FlashBackColorChanged event.
        /// </summary>
        public event EventHandler? FlashBackColorChanged;

        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// Determines the XTabPageType of the XTabPage class.
        /// </summary>
        [Browsable(false)]
        public XTabPageType TabPageType => tabPageType;

        /// <summary>
        /// Gets or sets the background color of a control
        /// </summary>
        [DefaultValue(typeof(Color), "Transparent")]
        public Color BackColor
        {
            get => backColor;
            set
            {
                if (backColor != value)
                {
                    backColor = value;
                    // The new value is kept in a private field, not passed to base.BackColor, so
                    // the base colour stays transparent. The change event is raised by hand and
                    // the page is repainted.
                    OnBackColorChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Specifies if the the tab page can be selected.
        /// </summary>
        [Category("Behavior")]
        [Description("Indicates if the user can select the tab page.")]
        [DefaultValue(true)]
        public bool Selectable
        {
            get => selectable;
            set => selectable = value;
        }

        /// <summary>
        /// Gets or sets the image index of image displayed on the tab representing this page.
        /// </summary>
        [TypeConverter(typeof(ImageIndexConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue(-1)]
        [Localizable(true)]
        [Description("Identifies the image displayed on the tab.")]
        public int ImageIndex
        {
            get => ImageIndexHelper.Index;

            set
            {
                if (ImageIndexHelper.Index != value)
                {
                    // -1 means no image; anything lower is rejected before any event fires.
                    if (value < -1)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), "InvalidLowBoundArgument");
                    }

                    var xTabControl = Parent as XTabControl;
                    if (xTabControl != null)
                    {
                        // Takes the parent's image list before changing the index, so a later key
                        // lookup through ActualIndex has a list to search. When the page has no
                        // XTabControl parent, the helper keeps whatever list it had before.
                        ImageIndexHelper.ImageList = xTabControl.ImageList;
                    }

                    // If a handler sets Cancel, the setter returns before anything changes and
                    // ImageChanged is not raised.
                    if (ImageChanging != null)
                    {
                        var ce = new CancelEventArgs();
                        ImageChanging(this, ce);
                        if (ce.Cancel)
                            return;
                    }

                    // Clears the direct image reference without disposing it, so the index choice
                    // is used next. This runs only after ImageChanging had a chance to cancel.
                    image = null;
                    ImageIndexHelper.Index = value;
                    if (ImageChanged != null)
                    {
                        ImageChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the key of image displayed on the tab representing this page.
        /// </summary>
        [TypeConverter(typeof(ImageKeyConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue("")]
        [Localizable(true)]
        [Description("Identifies the image displayed on the tab.")]
        public string ImageKey
        {
            get => ImageIndexHelper.Key;

            set
            {
                if (ImageIndexHelper.Key != value)
                {
                    // An empty or null key is rejected, so a key choice can only be cleared by
                    // setting ImageIndex or Image, which both empty the key.
                    if (string.IsNullOrEmpty(value))
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), "InvalidName");
                    }

                    var xTabControl = Parent as XTabControl;
                    if (xTabControl != null)
                    {
                        ImageIndexHelper.ImageList = xTabControl.ImageList;
                    }

                    if (ImageChanging != null)
                    {
                        var ce = new CancelEventArgs();
                        ImageChanging(this, ce);
                        if (ce.Cancel)
                            return;
                    }

                    // The direct image is dropped, but not disposed, before the key takes effect.
                    image = null;
                    ImageIndexHelper.Key = value;
                    if (ImageChanged != null)
                    {
                        ImageChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the image index of image displayed on the tab representing this page when the mouse is over it.
        /// </summary>
        [TypeConverter(typeof(ImageIndexConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue(-1)]
        [Localizable(true)]
        [Description("Identifies the image displayed on the tab when the mouse is over it.")]
        public int HotImageIndex
        {
            get => HotImageIndexHelper.Index;

            set
            {
                if (HotImageIndexHelper.Index != value)
                {
                    if (value < -1)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), "InvalidLowBoundArgument");
                    }

                    var xTabControl = Parent as XTabControl;
                    if (xTabControl != null)
                    {
                        HotImageIndexHelper.ImageList = xTabControl.ImageList;
                    }

                    if (HotImageChanging != null)
                    {
                        var ce = new CancelEventArgs();
                        HotImageChanging(this, ce);
                        if (ce.Cancel)
                            return;
                    }

                    // Clears the direct hot image so the hot index choice is used next; it is not
                    // disposed here.
                    hotImage = null;
                    HotImageIndexHelper.Index = value;
                    if (HotImageChanged != null)
                    {
                        HotImageChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the key of image displayed on the tab representing this page when the mouse is over it.
        /// </summary>
        [TypeConverter(typeof(ImageKeyConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue("")]
        [Localizable(true)]
        [Description("Identifies the image displayed on the tab when the mouse is over it.")]
        public string HotImageKey
        {
            get => HotImageIndexHelper.Key;

            set
            {
                if (HotImageIndexHelper.Key != value)
                {
                    // An empty or null hot key is rejected, so a hot key is cleared only through
                    // HotImageIndex or HotImage.
                    if (string.IsNullOrEmpty(value))
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), "InvalidName");
                    }

                    var xTabControl = Parent as XTabControl;
                    if (xTabControl != null)
                    {
                        HotImageIndexHelper.ImageList = xTabControl.ImageList;
                    }

                    if (HotImageChanging != null)
                    {
                        var ce = new CancelEventArgs();
                        HotImageChanging(this, ce);
                        if (ce.Cancel)
                            return;
                    }

                    // The direct hot image is dropped, but not disposed, before the hot key takes
                    // effect.
                    hotImage = null;
                    HotImageIndexHelper.Key = value;
                    if (HotImageChanged != null)
                    {
                        HotImageChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the image displayed on the tab representing this page.
        /// </summary>
        [DefaultValue(null)]
        [Description("Image displayed on the tab representing this page.")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image Image
        {
            get => image;

            set
            {
                if (image != value)
                {
                    #region ImageChanging
                    if (ImageChanging != null)
                    {
                        var ce = new CancelEventArgs();
                        ImageChanging(this, ce);
                        if (ce.Cancel)
                            return;
                    }
                    #endregion

                    // Disposes the outgoing image before the new one is stored. It is left alone
                    // when XImagesAnimator reports it can animate, and non-Bitmap images are never
                    // disposed here. A caller that assigns an image and later replaces it must not
                    // keep using the first one.
                    var bitmap = image as Bitmap;
                    if (bitmap != null && !XImagesAnimator.CanAnimate(bitmap))
                        bitmap.Dispose();

                    image = value;
                    // Assigning an image directly switches the helper back to index mode with -1,
                    // dropping any earlier index or key. The field is checked instead of the lazy
                    // property, so no helper is created just to clear it.
                    if (imageIndexHelper != null)
                        imageIndexHelper.Index = -1;

                    #region ImageChanged
                    if (ImageChanged != null)
                    {
                        ImageChanged(this, EventArgs.Empty);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Gets or sets the image displayed on the tab representing this page when the mouse is over it.
        /// </summary>
        [DefaultValue(null)]
        [Description("Image displayed on the tab representing this page when the mouse is over it.")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image HotImage
        {
            get => hotImage;

            set
            {
                if (hotImage != value)
                {
                    #region HotImageChanging
                    if (HotImageChanging != null)
                    {
                        var ce = new CancelEventArgs();
                        HotImageChanging(this, ce);
                        if (ce.Cancel)
                            return;
                    }
                    #endregion

                    // Same disposal rule as Image: the outgoing hot bitmap is disposed unless it
                    // can animate.
                    var bitmap = hotImage as Bitmap;
                    if (bitmap != null && !XImagesAnimator.CanAnimate(bitmap))
                        bitmap.Dispose();

                    hotImage = value;
                    // Drops any hot index or key so the directly assigned hot image is the one
                    // that applies.
                    if (hotImageIndexHelper != null)
                        hotImageIndexHelper.Index = -1;

                    #region HotImageChanged
                    if (HotImageChanged != null)
                    {
                        HotImageChanged(this, EventArgs.Empty);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Identifies the indices of images drawn on the right of the tab's text.
        /// </summary>
        [Category("Appearance")]
        [Description("Image indices of the images to be drawn on the right of the tab's text.")]
        public int[] RightImageIndices
        {
            get => rightImageIndices;

            set
            {
                // Null is stored as an empty array, so the getter never returns null and callers
                // can enumerate it without a check.
                if(value == null)
                {
                    rightImageIndices = Array.Empty<int>();
                }
                else
                {
                    rightImageIndices = value;
                }

                // Repaint if in a tab control parent.
                var xTabControl = Parent as XTabControl;
                if (xTabControl != null)
                {
                    // This setter has no equality check, so assigning even the same array triggers
                    // RefreshTabs. A change made by altering the array's elements in place does
                    // not trigger a refresh.
                    xTabControl.RefreshTabs(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color of the tab representing this page.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Transparent")]
        [Description("Custom background color for the tab representing this page.")]
        public Color TabBackColor
        {
            get => tabBackColor;

            set
            {
                if (tabBackColor != value)
                {
                    tabBackColor = value;

                    // Repaint if in a tab control parent.
                    var xTabControl = Parent as XTabControl;
                    if (xTabControl != null)
                    {
                        // The colour lives on the page but is painted by the parent, so only the
                        // parent's tab area is repainted.
                        xTabControl.InvalidateTabs(false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the fore color of the tab representing this page.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Transparent")]
        [Description("Custom fore color for the tab representing this page.")]
        public Color TabForeColor
        {
            get => tabForeColor;

            set
            {
                if (tabForeColor != value)
                {
                    tabForeColor = value;

                    // Repaint if in a tab control parent.
                    var xTabControl = Parent as XTabControl;
                    if (xTabControl != null)
                    {
                        xTabControl.InvalidateTabs(false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color the tab representing this page should flash to get the user's attention.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Transparent")]
        [Description("Color to use for flashing the background of the tab representing this page.")]
        public Color FlashBackColor
        {
            get => flashBackColor;

            set
            {
                if (flashBackColor != value)
                {
                    flashBackColor = value;
                    // Only the event is raised here; no repaint is requested, so any flashing
                    // effect depends on whoever handles FlashBackColorChanged.
                    if (FlashBackColorChanged != null)
                    {
                        FlashBackColorChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the shortcut to display when the suer right-clicks on the tab representing this page.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(null)]
        [Description("The shortcut to display when the user right-clicks on the tab representing this page.")]
        public ContextMenuStrip? TabContextMenuStrip
        {
            get => tabContextMenuStrip;
            set => tabContextMenuStrip = value;
        }

        /// <summary>
        /// Gets or sets which edge of the parent container a control is docked to.
        /// </summary>
        public override DockStyle Dock
        {
            get => base.Dock;
            // Whatever value is assigned, the page always stays docked to fill its parent.
            set => base.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Gets or sets the text displayed in the tab representing this page.
        /// </summary>
        public override string Text
        {
            get => base.Text;
            set => base.Text = value;
        }

        /// <summary>
        /// Gets Information about the XTabPage.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public XTabInfo TabInfo => tabInfo;

        /// <summary>
        /// Gets the image index helper.
        /// </summary>
        /// <value>The image index helper.</value>
        internal ImageIndexer ImageIndexHelper
        {
            get
            {
                // The helper is created on first use, so reading ImageIndex or ImageKey on a fresh
                // page gives -1 and an empty string.
                if (imageIndexHelper == null)
                {
                    imageIndexHelper = new ImageIndexer();
                }

                return imageIndexHelper;
            }
        }

        /// <summary>
        /// Gets the hot-image index helper.
        /// </summary>
        /// <value>The hot-image index helper.</value>
        internal ImageIndexer HotImageIndexHelper
        {
            get
            {
                if (hotImageIndexHelper == null)
                {
                    hotImageIndexHelper = new ImageIndexer();
                }

                return hotImageIndexHelper;
            }
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Returns the text. 
        /// </summary>
        /// <returns>A String containing the text.</returns>
        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Raises the System.Windows.Forms.Control.EnabledChanged event.
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Any exception is swallowed, including an invalid cast when the parent is not an
            // XTabControl. In that case the enabled change still goes through, but no tabs are
            // repainted.
            try
            {
                if (Parent != null)
                    ((XTabControl)Parent).InvalidateTabs(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates a new instance of the control collection for the control.
        /// </summary>
        /// <returns>A new instance of Control.ControlCollection assigned to the control.</returns>
        protected override Control.ControlCollection CreateControlsInstance()
        {
            // Uses the nested collection so that tab pages cannot be placed inside a tab page.
            return new ControlCollection(this);
        }

        #endregion

        #region ControlCollection

        /// <summary>
        /// Class to represent the controls collection for XTabPage.
        /// </summary>
        public class ControlCollection : Control.ControlCollection
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="owner"></param>
            public ControlCollection(Control owner) : base(owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException(nameof(owner), "Tried to create a XTabPage.ControlCollection with a null owner.");
                }
                // The collection only makes sense for an XTabPage owner; any other owner is
                // rejected at construction. The base constructor runs before this check.
                if (!(owner is XTabPage))
                {
                    throw new ArgumentException("Tried to create a XTabPage.ControlCollection with a non-XTabPage owner.", nameof(owner));
                }
            }

            /// <summary>
            /// Adds a new control to the collection.
            /// </summary>
            /// <param name="value">Value to add.</param>
            public override void Add(Control value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value), "Tried to add a null value to the XTabPage.ControlCollection.");
                }
                // Putting one tab page inside another is rejected; any other non-null control is
                // added normally.
                if (value is XTabPage)
                {
                    throw new ArgumentException("Tried to add a XTabPage control to " + "the XTabPage.ControlCollection.", nameof(value));
                }
                else
                {
                    base.Add(value);
                }
            }
        }

        #endregion

        #region ImageIndexer

        /// <summary>
        /// Remembers whether the tab image was chosen by index or by key; setting one clears the
        /// other, so only the most recent choice is used. Both setters also reset toIndex, so a key
        /// set after an index switches ActualIndex to a key lookup.
        /// </summary>
        internal sealed class ImageIndexer
        {
            private ImageList? imageList;
            private int index = -1;
            private string key = string.Empty;
            private bool toIndex = true;

            /// <summary>
            /// Gives the image list position to draw. In index mode it returns the stored index as
            /// is, even when no image list is attached. In key mode it returns -1 when no list is
            /// attached, and otherwise whatever IndexOfKey returns, which is -1 when the key is
            /// missing.
            /// </summary>
            public int ActualIndex
            {
                get
                {
                    if (toIndex)
                        return index;
                    if (imageList == null)
                        return -1;
                    return imageList.Images.IndexOfKey(key);
                }
            }

            public ImageList? ImageList
            {
                get => imageList;
                set => imageList = value;
            }

            public int Index
            {
                get => index;
                set
                {
                    // Choosing by index wipes the key and switches to index mode.
                    key = string.Empty;
                    index = value;
                    toIndex = true;
                }
            }

            public string Key
            {
                get => key;
                set
                {
                    index = -1;
                    // Null is stored as an empty string, so Key never returns null.
                    key = value ?? string.Empty;
                    toIndex = false;
                }
            }
        }

        #endregion

        #region Serialization methods

        /// <summary>
        /// Resets the RightImageIndices property to an empty array.
        /// </summary>
        protected virtual void ResetRightImageIndices()
        {
            RightImageIndices = Array.Empty<int>();
        }

        /// <summary>
        /// Determines if the RightImageIndices property should be serialized.
        /// </summary>
        /// <returns>true if RightImageIndices has values inside the array, false otherwise.</returns>
        protected virtual bool ShouldSerializeRightImageIndices()
        {
            // An empty array counts as the default, so the designer writes the value out only when
            // indices exist.
            return rightImageIndices != null && rightImageIndices.Length > 0;
        }

        #endregion
    }
}
