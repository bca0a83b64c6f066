/*
 * Design-time support for XTabPage. The designer accepts only XTabPage components, allows
 * parenting only to an XTabControl, removes the resize grips inside one, and paints a dashed
 * outline so the page edge shows on the design surface. It offers an "Add X Panel" verb whose
 * visibility depends on the parent having a selected tab and Ribbon appearance. The parent is
 * resolved on the first adornment paint, which also subscribes to its ThemeChanged event so the
 * verb is re-evaluated; Dispose removes that handler. The verb runs AddNewXPanel inside a designer
 * transaction to create and place an XPanel.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System;

namespace Obrovio
{
    public class XTabPageDesigner : ScrollableControlDesigner
    {
        #region Public Members

        /// <summary>
        /// The collection and its single verb are created once, on first access. If no adornment
        /// paint has run yet, _tabControl is still null and the verb starts hidden; the first paint
        /// then recomputes visibility through the ThemeChanged handler.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                if (_verbs == null)
                {
                    _verbs = new DesignerVerbCollection();
                    _addXPanelVerb = new DesignerVerb("Add X Panel", AddXPanel);
                    _verbs.Add(_addXPanelVerb);
                    ShowOrHideAddXPanelVerb(_addXPanelVerb, _tabControl);
                }
                return _verbs;
            }
        }

        /// <summary>
        /// Only the sizing rules are removed, and only while the page sits in an XTabControl; the
        /// base designer's other rules are kept.
        /// </summary>
        public override SelectionRules SelectionRules
        {
            get
            {
                SelectionRules rules = base.SelectionRules;

                Control control = Control.Parent;
                if (control is XTabControl)
                    rules &= ~SelectionRules.AllSizeable;

                return rules;
            }
        }

        /// <summary>
        /// A null verb is ignored and a null tab control hides the verb. Otherwise the verb is
        /// shown only when some tab is selected (SelectedIndex not negative) and Appearance is
        /// Ribbon.
        /// </summary>
        public static void ShowOrHideAddXPanelVerb(DesignerVerb addXPanelVerb,
                                                   XTabControl tabControl)
        {
            if (addXPanelVerb == null)
                return;

            if (tabControl == null)
            {
                addXPanelVerb.Visible = false;
                return;
            }

            addXPanelVerb.Visible = ((tabControl.SelectedIndex >= 0) && (tabControl.Appearance == XTabAppearance.Ribbon));
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// tabPage.Parent must be an XTabControl or the cast below throws. A checkout the user
        /// cancels ends the call quietly with nothing created; other checkout failures propagate.
        /// Any transaction that was opened is committed in finally, even if creating or placing the
        /// panel throws.
        /// </summary>
        public static void AddNewXPanel(IDesignerHost designerHost, XTabPage tabPage)
        {
            DesignerTransaction transaction = null;
            try
            {
                try
                {
                    transaction = designerHost.CreateTransaction("XTabControlAddXPanel");
                }
                catch (CheckoutException ce)
                {
                    if (ce == CheckoutException.Canceled)
                        return;
                    throw;
                }

                XTabControl tabControl = (XTabControl)tabPage.Parent;
                XPanel panel = (XPanel)designerHost.CreateComponent(typeof(XPanel));
                int left = 0, width = 200;
                // Places the panel after the child with the largest right edge and reuses that
                // child's width; with no children it starts at 0 with width 200. Example: children
                // ending at 150 (width 100) and at 320 (width 150), with margins of 3, give
                // location (323, 3) and width 150.
                foreach (Control c in tabPage.Controls)
                {
                    if (c.Right > left)
                    {
                        left = c.Right;
                        width = c.Width;
                    }
                }
                panel.Location = new Point(left + tabControl.Margin.Left, tabControl.Margin.Top);
                // Height fills the tab control's display rectangle minus its top and bottom
                // margins; Bottom is added to the existing anchors so the panel stretches
                // vertically with the page.
                panel.Size = new Size(width, tabControl.DisplayRectangle.Height - tabControl.Margin.Top - tabControl.Margin.Bottom);
                panel.Anchor |= AnchorStyles.Bottom;
                // The caption starts as the name the designer host gave the new component, and the
                // title bar colors come from the tab control's panel defaults.
                panel.Text = panel.Name;
                panel.TitleBarBackColor = tabControl.PanelsDefaultTitleBarBackColor;
                panel.TitleBarForeColor = tabControl.PanelsDefaultTitleBarForeColor;
                tabPage.Controls.Add(panel);
            }
            finally
            {
                if (transaction != null)
                    transaction.Commit();
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// For a component that is not an XTabPage the error is shown and base initialization is
        /// skipped, leaving the designer uninitialized.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            _tabPage = component as XTabPage;
            if (_tabPage == null)
            {
                DisplayError(new ArgumentException(
                    "Tried to use a XTabPageDesigner with a class that does not " +
                    "inherit from XTabPage.", "component"));
                return;
            }

            base.Initialize(component);
        }

        public override bool CanBeParentedTo(IDesigner parentDesigner)
        {
            return ((parentDesigner != null) && (parentDesigner.Component is XTabControl));
        }

        /// <summary>
        /// ParentComponent must be an XTabControl here or the cast throws. The lookup and
        /// subscription happen once, on the first paint, and the handler is run by hand so the verb
        /// state is set straight away.
        /// </summary>
        protected override void OnPaintAdornments(PaintEventArgs pe)
        {
            if (_tabControl == null)
            {
                _tabControl = (XTabControl)ParentComponent;
                _tabControl.ThemeChanged += XTabPageDesigner_ThemeChanged;
                XTabPageDesigner_ThemeChanged(_tabControl, EventArgs.Empty); // needed to initialize the Add X Panel designer verb state
            }

            base.OnPaintAdornments(pe);

            // The outline contrasts with the page color: a lightened back color on dark
            // backgrounds (brightness below 0.5), a darkened one otherwise. The dashed rectangle
            // starts 3 pixels in from the left and 1 from the top, and is 5 pixels narrower and 4
            // shorter than the page.
            using (Pen pen = new Pen(this.Control.BackColor.GetBrightness() < 0.5 ? ControlPaint.Light(this.Control.BackColor) : ControlPaint.Dark(this.Control.BackColor)))
            {
                pen.DashStyle = DashStyle.Dash;
                pe.Graphics.DrawRectangle(pen, 3, 1, _tabPage.Width - 5, _tabPage.Height - 4);
            }
        }

        /// <summary>
        /// Unsubscribing from ThemeChanged stops the parent from keeping this designer referenced
        /// through the event; _tabPage is cleared only when a parent had been resolved.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_tabControl != null)
                {
                    _tabControl.ThemeChanged -= XTabPageDesigner_ThemeChanged;
                    _tabControl = null;
                    _tabPage = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Ignored until Verbs has created the verb; sender is the tab control the handler was
        /// attached to.
        /// </summary>
        private void XTabPageDesigner_ThemeChanged(object sender, EventArgs e)
        {
            if (_addXPanelVerb == null)
                return;

            XTabControl tabControl = (XTabControl)sender;
            ShowOrHideAddXPanelVerb(_addXPanelVerb, tabControl);
        }

        /// <summary>
        /// Without a designer host service nothing happens; otherwise the panel goes onto this
        /// designer's own page.
        /// </summary>
        private void AddXPanel(object sender, EventArgs e)
        {
            IDesignerHost designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
            if (designerHost == null)
                return;

            AddNewXPanel(designerHost, _tabPage);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// _verbs and _addXPanelVerb are built lazily by Verbs; _tabControl is set on the first
        /// paint and cleared in Dispose.
        /// </summary>
        private DesignerVerbCollection _verbs;
        private XTabControl _tabControl;
        private XTabPage _tabPage;
        private DesignerVerb _addXPanelVerb;

        #endregion
    }
}
