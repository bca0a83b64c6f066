using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Obrovio
{
    /// <summary>
    /// Defines the data for the XTabControl event.
    /// </summary>
    public class XTabControlCancelEventArgs : CancelEventArgs
    {
        private readonly XTabPage tabPage;
        private readonly int tabPageIndex;
        private readonly TabControlAction action;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="XTabControlCancelEventArgs"/> class.
        /// </summary>
        /// <param name="tabPage"> is the XTabPage.</param>
        /// <param name="tabPageIndex"> is the index of the XTabPage.</param>
        /// <param name="cancel">Value for canceling.</param>
        /// <param name="action">Type of action.</param>
        public XTabControlCancelEventArgs(XTabPage tabPage, int tabPageIndex, bool cancel, TabControlAction action)
        {
            this.tabPage = tabPage;
            this.tabPageIndex = tabPageIndex;
            this.action = action;
            // The caller supplies the starting Cancel value, and handlers may change it.
            Cancel = cancel;
        }
        
        /// <summary>
        /// Gets XTabPage.
        /// </summary>
        public XTabPage TabPage
        {
            get { return tabPage; }
        }
        /// <summary>
        /// Gets the index of the XTabPage.
        /// </summary>
        public int TabPageIndex
        {
            get { return tabPageIndex; }
        }
        
        /// <summary>
        /// Gets the type of Action.
        /// </summary>
        public TabControlAction Action
        {
            get { return action; }
        }
    }
    
    /// <summary>
    /// Delegate for XtabControl.CancelEventArgs.
    /// </summary>
    /// <param name="sender">Sender object.</param>
    /// <param name="e">Event arguments.</param>
    public delegate void XTabControlCancelEventHandler(object sender, XTabControlCancelEventArgs e);

    /// <summary>
    /// Provides designtime support for the XTabControl.
    /// </summary>
    public class XTabControlDesigner : ParentControlDesigner
    {
        private XTabControl tabControl;
        private DesignerVerbCollection verbs;
        private DesignerVerb removeTab;
        private DesignerVerb addXPanel;
        private bool tabHitTest;

        /// <summary>
        /// Gets the design-time action lists supported by the component associated with the designer.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                if (verbs == null)
                {
                    verbs = new DesignerVerbCollection();
                    verbs.Add(new DesignerVerb("Add Tab", OnVerbAddTab));
                    removeTab = new DesignerVerb("Remove Tab", OnVerbRemoveTab);
                    verbs.Add(removeTab);

                    // only if there is a control
                    // factory needs to use the verbs before it's initialized...
                    if (tabControl != null)
                    {
                        // Verbs may be requested before Initialize, when tabControl is still null.
                        // In that case Remove Tab keeps its default visibility.
                        removeTab.Visible = tabControl.TabPages.CountAll > 0;
                    }
                    
                    addXPanel = new DesignerVerb("Add X Panel", OnVerbAddXPanel);
                    verbs.Add(addXPanel);
                    XTabPageDesigner.ShowOrHideAddXPanelVerb(addXPanel, tabControl);
                }
                return verbs;
            }
        }

        /// <summary>
        /// Raises the InitializeNewComponent event.
        /// </summary>
        /// <param name="defaultValues"> is a System.Collections.IDictionary of property
        /// names (keys) and values (values) to set.</param>
        public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
        {
            base.InitializeNewComponent(defaultValues);
            var componentChanging = TypeDescriptor.GetProperties(Component)["Controls"];
            RaiseComponentChanging(componentChanging);
            
            // Two tabs are added between ComponentChanging and ComponentChanged, so a new control
            // always starts with tabs, and the designer records the change.
            OnVerbAddTab(this, EventArgs.Empty); // prevent tabless xTabControl
            OnVerbAddTab(this, EventArgs.Empty);
            RaiseComponentChanged(componentChanging, null, null);
            
            var tabControl = (XTabControl)Component;
            if (tabControl != null)
                tabControl.SelectedIndex = 0;
        }
        
        /// <summary>
        /// Initializes the associated tabControl.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            tabControl = component as XTabControl;
            if (tabControl == null)
            {
                // Reports the error and skips base.Initialize and all event hooks.
                DisplayError(new ArgumentException("Tried to use the XTabControlDesigner with a class that does not inherit from XTabControl.", "component"));
            }
            else
            {
                base.Initialize(component);
                var selectionService = (ISelectionService)GetService(typeof(ISelectionService));
                if (selectionService != null)
                {
                    selectionService.SelectionChanged += new EventHandler(selectionService_SelectionChanged);
                }
                var componentChangeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                if (componentChangeService != null)
                {
                    componentChangeService.ComponentChanged += new ComponentChangedEventHandler(componentChangeService_ComponentChanged);
                }
                // The handler is called once directly, so the Add X Panel verb matches the current
                // theme from the start.
                tabControl.ThemeChanged += new EventHandler(tabControl_ThemeChanged);
                tabControl_ThemeChanged(tabControl, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the default action.
        /// </summary>
        public override void DoDefaultAction()
        {
        }
        
        /// <summary>
        /// Returns a value indicating whether the designer allows parenting to the control.
        /// <paramref name="control">is the control to be parented to XTabControl.</paramref>
        /// </summary>
        public override bool CanParent(Control control)
        {
            // Only an XTabPage that is not already a child may be parented here.
            return control is XTabPage && !Control.Contains(control);
        }
        
        internal static XTabPage findTabPage(object control)
        {
            Control parent = control as Control;
            while (parent != null && !(parent is XTabPage))
            {
                parent = parent.Parent;
            }
            return (XTabPage)parent;
        }
        
        // called when the user creates a new control from the ToolBox
        protected override IComponent[] CreateToolCore(System.Drawing.Design.ToolboxItem tool, int x, int y, int width, int height, bool hasLocation, bool hasSize)
        {
            // Tools dropped on the control are created on the selected page through its designer.
            // Returning null means this designer itself creates nothing.
            if (tabControl.SelectedTab == null)
                throw new ArgumentException("XTabControl: Invalid tab page type.");
            
            var host = (IDesignerHost)GetService(typeof(IDesignerHost));
            if (host != null)
                InvokeCreateTool((XTabPageDesigner)host.GetDesigner(tabControl.SelectedTab), tool);
            return null;
        }

        /// <summary>   
        /// Used to filter or add mouse points from parent control.
        /// </summary>
        /// <param name="point">Hittest point.</param>
        /// <returns>Returns a value indicating whether the point is contained in this parent control.</returns>
        protected override bool GetHitTest(Point point)
        {
            // tabHitTest is true only while the tab control itself is selected. Clicks on tabs or
            // scroll buttons then reach the control instead of the designer.
            if (tabHitTest)
            {
                Point mousePt = tabControl.PointToClient(point);
                XTabPage tp = tabControl.GetHitTest(mousePt);
                XScrollButton sb = XScrollButton.None;

                // Scroll buttons are hit-tested only when Overflow is true.
                if (tabControl.Overflow)
                {
                    sb = tabControl.ScrollButton.GetHitTest(mousePt);
                }
                
                return tp != null || sb != XScrollButton.None || base.GetHitTest(point);

            }
            // When the control is not selected, no point is passed to the control.
            return false;
        }

        /// <summary>
        /// Disposes the resources used by this object.
        /// </summary>
        /// <param name="disposing">Value for disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Unhooks the same service and theme events that Initialize hooked.
            if (disposing)
            {
                var selectionService = (ISelectionService)GetService(typeof(ISelectionService));
                if (selectionService != null)
                {
                    selectionService.SelectionChanged -= selectionService_SelectionChanged;
                }
                var componentChangeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                if (componentChangeService != null)
                {
                    componentChangeService.ComponentChanged -= componentChangeService_ComponentChanged;
                }
                if (tabControl != null)
                {
                    tabControl.ThemeChanged -= tabControl_ThemeChanged;
                }
                tabControl = null;
            }
            base.Dispose(disposing);
        }
        
        //  This method is bound to the above DesignerVerb and is called when the user
        //  clicks the menu item.  This method invokes the Add() function of the
        //  TabPageCollection class.  Since this is done at design-time, the property
        //  setting is recorded by VS.NET and the tabs will be created whenever the designer
        //  reloads this UC.
        private void OnVerbAddTab(object sender, EventArgs e)
        {
            var host = (IDesignerHost)GetService(typeof(IDesignerHost));
            if (host == null)
            {
                return;
            }
            DesignerTransaction trans = null;
            try
            {
                try
                {
                    trans = host.CreateTransaction("XTabControlAddTab");
                }
                catch (CheckoutException checkoutEx)
                {
                    // Canceled is a shared instance, so a reference comparison identifies it. A
                    // canceled checkout ends silently, and any other checkout failure is rethrown.
                    if (checkoutEx == CheckoutException.Canceled)
                    {
                        return;
                    }
                    throw;
                }
                int oldSelectedIndex = tabControl.SelectedIndex;
                var newTab = (XTabPage)host.CreateComponent(typeof(XTabPage));
                // The new tab shows its designer-generated name as its text.
                newTab.Text = newTab.Name;
                tabControl.TabPages.Add(newTab);
                var selectedIndex = TypeDescriptor.GetProperties(tabControl)["SelectedIndex"];
                RaiseComponentChanging(selectedIndex);
                tabControl.SelectedTab = newTab;
                RaiseComponentChanged(selectedIndex, oldSelectedIndex, tabControl.SelectedIndex);
            }
            finally
            {
                // The transaction is committed even when adding the tab throws.
                if (trans != null)
                {
                    trans.Commit();
                }
            }
        }

        //  Like the OnVerbAddTab function, this function is bound to another DesignerVerb and is
        //  called when the user clicks on the menu item.  This function
        //  invokes the Remove() function of the TabPageCollection class
        //  Since this is done at design-time, the property setting is recorded by
        //  VS.NET and the tabs will be removed whenever the designer reloads this UC.
        private void OnVerbRemoveTab(object sender, EventArgs e)
        {
            var host = (IDesignerHost)GetService(typeof(IDesignerHost));
            if (host == null)
            {
                return;
            }
            DesignerTransaction trans = null;
            try
            {
                try
                {
                    trans = host.CreateTransaction("XTabControlRemoveTab");
                }
                catch (CheckoutException checkoutEx)
                {
                    if (checkoutEx == CheckoutException.Canceled)
                    {
                        return;
                    }
                    throw;
                }
                int oldSelectedIndex = tabControl.SelectedIndex;
                // With no selection there is nothing to remove. The finally block still commits
                // the empty transaction.
                if (oldSelectedIndex < 0)
                {
                    return;
                }
                XTabPage tabPageToRemove = tabControl.SelectedTab;
                var selectedIndex = TypeDescriptor.GetProperties(tabControl)["SelectedIndex"];
                RaiseComponentChanging(selectedIndex);
                tabControl.TabPages.Remove(tabPageToRemove);
                host.DestroyComponent(tabPageToRemove);
                // Reports 0 as the new SelectedIndex after the removal.
                RaiseComponentChanged(selectedIndex, oldSelectedIndex, 0);
            }
            finally 
            {
                if (trans != null)
                {
                    trans.Commit();
                }
            }
        }
        
        private void tabControl_ThemeChanged(object sender, EventArgs e)
        {
            var tc = (XTabControl)sender;
            XTabPageDesigner.ShowOrHideAddXPanelVerb(addXPanel, tc);
        }

        void OnVerbAddXPanel(object sender, EventArgs e)
        {
            if (tabControl != null && tabControl.SelectedTab != null)
            {
                var host = (IDesignerHost)GetService(typeof(IDesignerHost));
                if (host != null)
                {
                    XTabPage selectedPage = tabControl.SelectedTab;
                    XTabPageDesigner.AddNewXPanel(host, selectedPage);
                }
            }
        }

        private void componentChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (removeTab != null)
            {
                // Runs on every component change in the design surface, not only changes to this
                // control.
                removeTab.Visible = tabControl.TabPages.CountAll > 0;
            }
            XTabPageDesigner.ShowOrHideAddXPanelVerb(addXPanel, tabControl);
        }

        private void selectionService_SelectionChanged(object sender, EventArgs e)
        {
            // Reset first, so the flag is true only while the tab control is among the selected
            // components.
            tabHitTest = false;
            var selectionService = (ISelectionService)GetService(typeof(ISelectionService));
            if (selectionService == null)
            {
                return;
            }
            var col = selectionService.GetSelectedComponents();
            if (col == null){
                return;
            }
            foreach (object selectedObj in col)
            {
                if (selectedObj == tabControl)
                    tabHitTest = true;

                var xp = findTabPage(selectedObj);
                // Selecting a page, or any control inside one, makes that page the selected tab.
                if (xp != null && xp.Parent == tabControl)
                {
                    int oldSelectedIndex = tabControl.SelectedIndex;
                    var selTP = TypeDescriptor.GetProperties(tabControl)["SelectedIndex"];
                    RaiseComponentChanging(selTP);
                    // Selecting a page turns off tab hit testing.
                    tabHitTest = false;
                    tabControl.SelectedTab = xp;
                    RaiseComponentChanged(selTP, oldSelectedIndex, tabControl.SelectedIndex);
                    
                    // in response to the tab page change, we need to refresh the selection UI
                    // because the user may click on a child of the new selected tab, so it
                    // needs to appear selected
                    Type selManType = typeof(ParentControlDesigner).Assembly.GetType("System.Windows.Forms.Design.Behavior.SelectionManager");
                    MethodInfo refresh = selManType == null ? null : selManType.GetMethod("Refresh", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    object selectionManager = selManType == null ? null : GetService(selManType);
                    if (refresh != null && selectionManager != null)
                    {
                        refresh.Invoke(selectionManager, null);
                    }
                    
                    // Only the first selected component inside a page of this control switches the
                    // tab.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Arguments class for X Tab events. Used in X Tab TabIndexChanged,
    /// SelectedIndexChanging, and SelectedIndexChanged events to access the XTabpage
    /// of the X Tab control
    /// </summary>
    public class XTabControlEventArgs : EventArgs
    {
        private readonly XTabPage tabPage;
        private readonly int tabPageIndex;
        private readonly TabControlAction action;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="XTabControlEventArgs"/> class.
        /// </summary>
        /// <param name="tabPage"> is the XTabPage.</param>
        /// <param name="tabPageIndex"> is the index of the XTabPage.</param>
        /// <param name="action">Type of action.</param>
        public XTabControlEventArgs(XTabPage tabPage, int tabPageIndex, TabControlAction action)
        {
            this.tabPage = tabPage;
            this.tabPageIndex = tabPageIndex;
            this.action = action;
        }
        
        /// <summary>
        /// Gets XTabPage.
        /// </summary>
        public XTabPage TabPage
        {
            get { return tabPage; }
        }
        
        /// <summary>
        /// Gets the index of the XTabPage.
        /// </summary>
        public int TabPageIndex
        {
            get { return tabPageIndex; }
        }
        
        /// <summary>
        /// Gets the type of Action.
        /// </summary>
        public TabControlAction Action
        {
            get { return action; }
        }
    }
 
    /// <summary>
    /// Stores the X Tab page information.
    /// </summary>
    [Serializable]
    public class XTabInfo
    {
        // Fields
        private int index;
        private int row;
        
        /// <summary>
        /// This is the unscrolled layout position. ClientRectangle is this rectangle shifted for
        /// scrolling.
        /// </summary>
        private Rectangle clientRectangleAbsolute;
        private Rectangle clientRectangle;
        private Rectangle imageRectangle;
        private Rectangle textRectangle;
        private Rectangle rightImageRectangle;
        private Rectangle closeButtonRectangle;
        private bool textIsWrapped;
        
        // Properties
        /// <summary>
        /// Gets or sets the index value of the tab.
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        
        /// <summary>
        /// Gets or sets the row number of the tab.
        /// </summary>
        public int Row
        {
            get { return row; }
            set { row = value; }
        }
        
        /// <summary>
        /// Gets or sets the bounds of the tab page.
        /// </summary>
        public Rectangle ClientRectangleAbsolute
        {
            get { return clientRectangleAbsolute; }
            set { clientRectangleAbsolute = value; }
        }
        
        /// <summary>
        /// Gets or sets the area of the tab that consists of all the tab pages viewable.
        /// </summary>
        public Rectangle ClientRectangle
        {
            get { return clientRectangle; }
            set { clientRectangle = value; }
        }
        
        /// <summary>
        /// Gets or sets the area of the tab page containing the image.
        /// </summary>
        public Rectangle ImageRectangle
        {
            get { return imageRectangle; }
            set { imageRectangle = value; }
        }
        
        /// <summary>
        /// Gets or sets the area of the tab page containing the text.
        /// </summary>
        public Rectangle TextRectangle
        {
            get { return textRectangle; }
            set { textRectangle = value; }
        }
        
        /// <summary>
        /// Gets or sets the area of the tab page containing the image on right Image List.
        /// </summary>
        public Rectangle RightImageRectangle
        {
            get { return rightImageRectangle; }
            set { rightImageRectangle = value; }
        }
        
        /// <summary>
        /// Gets or sets the area of the tab page containing the close button.
        /// </summary>
        public Rectangle CloseButtonRectangle
        {
            get { return closeButtonRectangle; }
            set { closeButtonRectangle = value; }
        }
        
        /// <summary>
        /// Gets or sets a valu indicating whether the text is wrapped.
        /// </summary>
        public bool TextIsWrapped
        {
            get { return textIsWrapped; }
            set { textIsWrapped = value; }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the tab is visible.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        
        /// <summary>
        /// Tabs start out visible until a scroll pass hides them.
        /// </summary>
        private bool visible = true;
    }
}
