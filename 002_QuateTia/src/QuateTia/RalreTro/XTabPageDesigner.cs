using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Provides design-time services and user interface support for the XTabPage control in RalreTro.
    /// </summary>
    /// <remarks>XTabPageDesigner enables customization of the XTabPage control's appearance and behavior
    /// within the Visual Studio designer. It adds design verbs for common operations, such as adding a panel, and manages visual cues
    /// and restrictions to simplify the design experience. <para> This class is typically specified using the Designer attribute on
    /// the XTabPage class. It is not intended to be used directly in application code. </para></remarks>
    public class XTabPageDesigner : ScrollableControlDesigner
    {
        /// <summary>
        /// The verb collection and verb are created lazily on the first Verbs read; until then
        /// addXPanelVerb stays null and theme changes cannot update it.
        /// </summary>
        private DesignerVerbCollection verbCollection;
        /// <summary>
        /// This is set on the first paint from ParentComponent and holds the ThemeChanged
        /// subscription that Dispose removes.
        /// </summary>
        private XTabControl tabControl;
        private XTabPage tabPage;
        private DesignerVerb addXPanelVerb;

        /// <summary>
        /// Gets the collection of design-time verbs available for the associated control.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            // When Verbs is first read, tabControl may still be null, because painting sets it. In
            // that case the verb starts hidden until a ThemeChanged call updates it.
            get
            {
                // Initialize verbs
                if (verbCollection == null)
                {
                    // Create new verb collection
                    verbCollection = new DesignerVerbCollection();

                    // Create new verb
                    addXPanelVerb = new DesignerVerb("Add X Panel", new EventHandler(CreateXPanel));

                    // Add
                    verbCollection.Add(addXPanelVerb);

                    // Set
                    XTabPageDesigner.ShowOrHideAddXPanelVerb(addXPanelVerb, tabControl);
                }

                // Return
                return verbCollection;
            }
        }
        /// <summary>
        /// Gets the selection rules that determine which operations are allowed on the associated control in the design
        /// surface.
        /// </summary>
        public override SelectionRules SelectionRules
        {
            // Only pages whose parent is an XTabControl lose their size handles; a page placed
            // anywhere else keeps the base rules.
            get
            {
                // Get 
                SelectionRules _SelectionRules = base.SelectionRules;

                // When the page is inside a XTabControl, the
                // designer should not show the sizing handles.
                if (this.Control.Parent is XTabControl)
                {
                    // Clearing all sizeable bits leaves move and visibility rules as the base
                    // returned them, so the page is sized by its tab control alone.
                    _SelectionRules = _SelectionRules & (~(SelectionRules.AllSizeable));
                }

                // Return
                return _SelectionRules;
            }
        }

        /// <summary>
        /// Determines whether the specified add XPanel verb should be visible based on the current state of the tab
        /// control.
        /// </summary>
        /// <remarks>The add XPanel verb is only visible when a tab is selected and the tab control uses
        /// the Ribbon appearance. Otherwise, the verb is hidden.</remarks>
        /// <param name="addXPanelVerb">The designer verb to add a new XPanel. Cannot be null.</param>
        /// <param name="tabControl">The XTabControl instance to evaluate for tab selection and appearance. Cannot be null.</param>
        public static void ShowOrHideAddXPanelVerb(DesignerVerb addXPanelVerb, XTabControl tabControl)
        {
            // Null check
            if (addXPanelVerb is null)
                // Return
                return;

            // Null check
            if (tabControl is null)
            {
                // Hide
                addXPanelVerb.Visible = false;
                // A missing control hides the verb rather than leaving it in its last state.
                return;
            }

            // Set
            addXPanelVerb.Visible =
                tabControl.SelectedIndex >= 0 &&
                tabControl.Appearance == XTabAppearance.Ribbon;
        }
        /// <summary>
        /// Adds a new XPanel control to the specified tab page at a default location, provided that the tab page is
        /// parented by an XTabControl.
        /// </summary>
        /// <param name="designerHost">The design-time host that manages the designer transaction and component lifetime. Cannot be null.</param>
        /// <param name="tabPage">The XTabPage to which the new XPanel will be added. Must be a child of an XTabControl.</param>
        public static void AddNewXPanel(IDesignerHost designerHost, XTabPage tabPage)
        {
            // Initialize
            DesignerTransaction designerTransaction = null;

            // If the user cancels the checkout, the method quietly adds nothing. Other checkout
            // failures are rethrown.
            try
            {
                // Create DesignerTransaction
                designerTransaction = designerHost.CreateTransaction("XTabControlAddXPanel");
            }
            catch (CheckoutException checkoutException)
            {
                // Check transaction
                if (checkoutException == CheckoutException.Canceled)
                {
                    // Return
                    return;
                }

                // Throw
                throw;
            }

            // Try
            try
            {
                // Get parent
                var _Parent = (XTabControl)tabPage.Parent;

                // Create XPanel
                XPanel _XPanel = (XPanel)designerHost.CreateComponent(typeof(XPanel));

                // Initialize locations
                int left = 0;
                // Defaults for an empty page: the first panel goes to x = 0 with width 200.
                int width = 200;

                // Loop through controls
                foreach (Control _Control in tabPage.GetPage())
                {
                    // Check location
                    if (_Control.Right > left)
                    {
                        // Set
                        left = _Control.Right;
                        // The loop tracks the rightmost control's right edge and Width. The new
                        // panel then sits after that edge plus the margin, with that width, so it
                        // goes after the rightmost panel. Example: a rightmost control with
                        // Left 210 and Width 180 and a left margin of 3 gives a panel at x 393,
                        // width 180.
                        width = _Control.Width;
                    }
                }

                // Set location
                _XPanel.Location = new Point(left + _Parent.Margin.Left, _Parent.Margin.Top);

                // Set size
                _XPanel.Size = new Size(width, _Parent.Height - _Parent.Margin.Top - _Parent.Margin.Bottom);

                // Set anchor
                _XPanel.Anchor = _XPanel.Anchor | AnchorStyles.Bottom;

                // Set text
                _XPanel.Text = _XPanel.Name;

                // Set title back color
                _XPanel.TitleBarBackColor = _Parent.PanelsDefaultTitleBarBackColor;

                // Set title fore color
                _XPanel.TitleBarForeColor = _Parent.PanelsDefaultTitleBarForeColor;

                // Add
                tabPage.GetPage().Add(_XPanel);
            }
            finally
            {
                // Check
                if (designerTransaction is not null)
                {
                    // Commit
                    designerTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Initializes the designer with the specified component.
        /// </summary>
        /// <remarks>This method overrides the base implementation to perform additional validation
        /// before initializing the designer. If the provided component is not an <see cref="XTabPage"/>, an
        /// exception is displayed and the initialization is skipped.</remarks>
        /// <param name="component">The component to associate with this designer. Must be a valid <see cref="XTabPage"/> instance.</param>
        public override void Initialize(IComponent component)
        {
            // Check
            this.tabPage = component as XTabPage;

            // Check
            if (this.tabPage is null)
            {
                // Display
                this.DisplayError(new ArgumentException(
                    string.Format("Tried to use a XTabPageDesigner with a class that does not inherit from XTabPage."),
                    "component"));
            }
            else
            {
                // Base
                base.Initialize(component);
            }
        }

        /// <summary>
        /// Determines whether the current control can be parented by the specified designer.
        /// </summary>
        /// <param name="parentDesigner">The designer that is being considered as a potential parent for the current control. Can be null.</param>
        /// <returns>true if the control can be parented by the specified designer; otherwise, false.</returns>
        public override bool CanBeParentedTo(IDesigner parentDesigner) => parentDesigner != null && parentDesigner.Component is XTabControl;

        /// <summary>
        /// Handles painting of the designer-time adornments, such as borders and handles, for the associated control.
        /// </summary>
        /// <remarks>This method draws a border around the host control based on its background color to
        /// ensure visibility in the design surface. It also resolves the parent tab control and updates the designer
        /// verbs as needed. Overriding this method allows customization of design-time visual cues.</remarks>
        /// <param name="pe">The <see cref="PaintEventArgs"/> that contains information about the paint operation, including the graphics
        /// context and clip region.</param>
        protected override void OnPaintAdornments(PaintEventArgs pe)
        {
            // Get tab control
            if (this.tabControl == null)
            {
                // Convert
                tabControl = (XTabControl)this.ParentComponent;

                // Add event handler
                tabControl.ThemeChanged += TabControl_ThemeChanged;

                // The handler is called once right after subscribing, so verb visibility reflects
                // the current state without waiting for a theme change. The direct cast throws if
                // the parent component is not an XTabControl.
                TabControl_ThemeChanged(tabControl, EventArgs.Empty);
            }

            // Base
            base.OnPaintAdornments(pe);

            // Colors
            var _BackColor = this.Control.BackColor;
            // The outline is lightened on dark backgrounds (brightness under 0.5) and darkened on
            // light ones, so it stays visible against either kind of background.
            var _Color = (_BackColor.GetBrightness() < 0.50d) ? ControlPaint.Light(this.Control.BackColor) : ControlPaint.Dark(this.Control.BackColor);
            // The pen is created before the try block so that finally can always dispose it, even
            // if drawing throws.
            var _Pen = new Pen(_Color);

            // The dashed rectangle is inset by 3 px from the left and 1 px from the top, with
            // width - 5 and height - 4, so its edges stay inside the page's client area.
            try
            {
                // Set dash
                _Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

                // Paint rectangle to indicate the boundaries of the host control
                pe.Graphics.DrawRectangle(_Pen, 3, 1, tabPage.Width - 5, tabPage.Height - 4);
            }
            finally
            {
                // Dispose
                _Pen.Dispose();
            }
        }
        /// <summary>
        /// Releases the unmanaged resources used by the control and optionally releases the managed resources.
        /// </summary>
        /// <remarks>This method unsubscribes from theme change notifications when disposing. After
        /// calling <c>Dispose</c>, the instance should not be used further.</remarks>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Check
            if (disposing)
            {
                // Unsubscribe event
                if (tabControl != null)
                {
                    // Remove event handler
                    tabControl.ThemeChanged -= TabControl_ThemeChanged;
                }

                // Set to null
                tabControl = null;
                // Fields are cleared only when disposing is true, after unsubscribing, so the
                // parent's ThemeChanged event no longer holds this designer.
                tabPage = null;
            }

            // Base
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the ThemeChanged event of the tab control to update the visibility of the add X Panel verb in the
        /// designer.
        /// </summary>
        /// <param name="sender">The source of the event. Expected to be an instance of XTabControl.</param>
        /// <param name="e">An EventArgs that contains the event data.</param>
        private void TabControl_ThemeChanged(object sender, EventArgs e)
        {
            // Null check
            if (addXPanelVerb == null)
                // Return
                return;

            // Convert sender
            var _XTabControl = (XTabControl)sender;

            // Show or hide add XPanel verb
            ShowOrHideAddXPanelVerb(addXPanelVerb, _XTabControl);
        }
        /// <summary>
        /// Handles the event when a new XPanel is to be created and initiates the panel creation process.
        /// </summary>
        /// <remarks>Call this method to add a new XPanel to the associated tab page. The method checks
        /// for the availability of the IDesignerHost service before proceeding.</remarks>
        /// <param name="sender">The source object that triggers the event to create a new XPanel.</param>
        /// <param name="e">An EventArgs instance containing the event data. This parameter is typically not used.</param>
        private void CreateXPanel(object sender, EventArgs e)
        {
            // Get
            var _Host = (IDesignerHost)this.GetService(typeof(IDesignerHost));

            // null check
            if (_Host == null)
                // Return
                return;

            // Add new XPanel
            AddNewXPanel(_Host, tabPage);
        }
    }
}
