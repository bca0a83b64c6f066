#nullable disable

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// This control contains a collection of <see cref="XTabPage"/> controls
    /// </summary>
    public partial class XTabControl : Control

    {

        /// <summary>
        /// Gets a flag indicating if the control is running on the Windows operating system.
        /// </summary>
        [Browsable(false)]
        public static bool IsRunningOnWindows => uz;

        /// <summary>
        /// Gets a flag indicating if the control is running on the Mono runtime.
        /// </summary>
        [Browsable(false)]
        public static bool IsRunningOnMono => va;

        /// <summary>
        /// Gets a flag indicating if the control is running inside Visual Studio.
        /// </summary>
        [Browsable(false)]
        public static bool IsRunningOnVisualStudio => vb;


        /// <summary>
        /// Gets a collection of tab pages maintained by this control
        /// </summary>
        /// <value>Collection of tab pages maintained by this control</value>
        [Category("Behavior")]
        [MergableProperty(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XTabPageCollection TabPages => vh;





        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int TabCount => vh.CountAll;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int TabCountAll => vh.Count;


        [Category("Appearance")]
        [Description("Default color to use when painting the background of a tab tab.")]
        public Color TabPageBackColor
        {
            get => vj;
            set
            {
                // Skipping equal values avoids a needless repaint.
                if (vj == value) return;
                vj = value;
                // Invalidate only once the window handle exists and the control is not disposed.
                // Setting the color during construction or after disposal just stores it.
                if (!IsDisposed && Created) Invalidate();
            }
        }

        public new Color BackColor
        {
            get => backColor;
            set
            {
                // Hides the base BackColor. The value is kept in a separate field, so the base
                // property is not updated by this setter.
                if (backColor == value) return;
                backColor = value;
                // Repaint the tabs before raising BackColorChanged, so handlers observe the
                // already-invalidated control.
                InvalidateTabs(false);
                OnBackColorChanged(EventArgs.Empty);
            }
        }

        public override ContextMenuStrip ContextMenuStrip
        {
            get => contextMenuStrip;
            set
            {
                // There is no equality check, so assigning the same menu still raises
                // ContextMenuStripChanged.
                contextMenuStrip = value;
                OnContextMenuStripChanged(EventArgs.Empty);
            }
        }


        [Description("Index of currently selected tab page.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        public virtual int SelectedIndex
        {
            get
            {
                // An empty collection always reports -1, whatever the field holds.
                if (vh.CountAll == 0) return -1;
                // Gives the position of the selected page in TabPages.
                return vh.IndexOf(vo);
            }
            set
            {
                // -1 is the only index that explicitly clears the selection.
                if (value == -1)
                {
                    SelectedTab = null;
                    return;
                }
                // Any exception from indexing or from the SelectedTab setter is swallowed. The
                // selection then falls back to the first page, or is cleared when there are no
                // pages.
                try
                {
                    SelectedTab = vh[value];
                }
                catch (Exception)
                {
                    // If the first page is not a User page, the SelectedTab setter ignores it and
                    // the selection is left unchanged.
                    if (vh.CountAll > 0) SelectedTab = vh[0];
                    else SelectedTab = null;
                }
            }
        }

        /// <summary>
        /// Gets a reference to the currently selected tab page.
        /// </summary>
        [Browsable(false)]
        [Description("Currently selected tab page.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        public XTabPage SelectedTab
        {
            get => vo;
            set
            {
                // Re-selecting the current tab returns here, so no Selecting or Selected events
                // are raised and nothing repaints.
                if (vo == value) return;

                // ensure the new tab is found in the collection.
                if (vh.Count > 0)
                {
                    // Null is rejected only while the collection holds pages; when it is empty,
                    // any value is coerced to null below, which clears the selection.
                    if (value == null) throw new ArgumentNullException("value is null", "value");
                    if (!vh.Contains(value))
                        throw new ArgumentException("Given XTabPage cannot be selected because it is not part of the XTabPAges collection", "value");
                }
                else value = null;


                // Pages whose TabPageType is not User cannot be selected; the call is silently
                // ignored and the previous selection stays.
                if (value != null && value.TabPageType != TabPageType.User) return;

                if (base.Parent != null) xl = vo;
                // Index passed to the event args; -1 when the selection is being cleared.
                int num = value == null ? -1 : vh.IndexOf(value);

                if (xq != null && value != null && value.TabPageType == TabPageType.User)
                {
                    // Raised before any state changes, so handlers still see the old page in
                    // SelectedTab. It is not raised when clearing to null.
                    XTabControlCancelEventArgs selectingArgs = new XTabControlCancelEventArgs(value, num, false, TabControlAction.Selecting);
                    xq(this, selectingArgs);
                    if (selectingArgs.Cancel) return;
                }
                // The old page is hidden before the field is reassigned, because after the
                // assignment the reference to it is gone.
                if (vo != null && !xn) vo.Visible = false;

                // From here on, SelectedTab returns the new page, or null.
                vo = value;

                if (vo != null)
                {
                    if (!xn)
                    {
                        vo.Visible = true;
                    }
                    else
                    {
                        base.Invalidate();
                    }
                    // Only runs for a non-null selection. Clearing to null skips both the
                    // visibility change and this call.
                    zc(true);
                }

                // Runs for every change, including clearing, so the tab strip never keeps drawing
                // the old tab as active.
                InvalidateTabs(false);

                // Raised after the field is updated, so handlers reading SelectedTab see the new
                // page. Nothing is raised when the selection is cleared.
                if (xr != null && vo != null && vo.TabPageType == TabPageType.User)
                {
                    xr(this, new XTabControlEventArgs(value, num, TabControlAction.Selected));
                }
                // A second Selected notification with the same arguments, raised after the first
                // handler list.
                if (xs != null && vo != null && vo.TabPageType == TabPageType.User)
                {
                    xs(this, new XTabControlEventArgs(value, num, TabControlAction.Selected));
                }
            }
        }

        [Browsable(false)]
        public XTabPage HotTab => wk;

        /// <summary>
        /// Raised when the user mouse-clicks on any part of the tab control
        /// </summary>
        public event EventHandler<XTabClickEventArgs> TabMouseClick
        {
            add
            {
                // Lock-free add. It reads the current delegate, builds a combined one, and
                // publishes it only if the field still holds the delegate that was read. Otherwise
                // it retries with the newer value, so concurrent subscriptions are never lost.
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = ya;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref ya, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                // Same compare-exchange retry as add. Removing a handler that was never added
                // leaves the list unchanged, and the loop ends on the first pass.
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = ya;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref ya, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the user mouse-double-clicks on any part of the tab control
        /// </summary>
        public event EventHandler<XTabClickEventArgs> TabMouseDoubleClick
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the double-click
                // handler list.
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = yb;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yb, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = yb;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yb, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the user mouse-clicks the 'New Tab' (plus) button
        /// </summary>
        public event EventHandler<XTabClickEventArgs> NewTabButtonClick
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the new-tab button
                // handler list.
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = yc;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yc, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = yc;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yc, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when a tab's close button (&quot;x&quot;) has been clicked by the user.
        /// </summary>
        public event EventHandler<XTabCloseButtonClickCancelEventArgs> TabCloseButtonClicked
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the close-button
                // handler list.
                EventHandler<XTabCloseButtonClickCancelEventArgs> original;
                EventHandler<XTabCloseButtonClickCancelEventArgs> current = yd;
                do
                {
                    original = current;
                    EventHandler<XTabCloseButtonClickCancelEventArgs> updated = (EventHandler<XTabCloseButtonClickCancelEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yd, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler<XTabCloseButtonClickCancelEventArgs> original;
                EventHandler<XTabCloseButtonClickCancelEventArgs> current = yd;
                do
                {
                    original = current;
                    EventHandler<XTabCloseButtonClickCancelEventArgs> updated = (EventHandler<XTabCloseButtonClickCancelEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yd, updated, original);
                }
                while ((object)current != original);
            }
        }

        public event EventHandler<XScrollButtonCancelEventArgs> ScrollButtonClick
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the scroll-button
                // handler list.
                EventHandler<XScrollButtonCancelEventArgs> original;
                EventHandler<XScrollButtonCancelEventArgs> current = ye;
                do
                {
                    original = current;
                    EventHandler<XScrollButtonCancelEventArgs> updated = (EventHandler<XScrollButtonCancelEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref ye, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler<XScrollButtonCancelEventArgs> original;
                EventHandler<XScrollButtonCancelEventArgs> current = ye;
                do
                {
                    original = current;
                    EventHandler<XScrollButtonCancelEventArgs> updated = (EventHandler<XScrollButtonCancelEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref ye, updated, original);
                }
                while ((object)current != original);
            }
        }

        public event EventHandler<XTabScrollCancelEventArgs> TabScrolling
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the TabScrolling
                // handler list.
                EventHandler<XTabScrollCancelEventArgs> original;
                EventHandler<XTabScrollCancelEventArgs> current = yf;
                do
                {
                    original = current;
                    EventHandler<XTabScrollCancelEventArgs> updated = (EventHandler<XTabScrollCancelEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yf, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler<XTabScrollCancelEventArgs> original;
                EventHandler<XTabScrollCancelEventArgs> current = yf;
                do
                {
                    original = current;
                    EventHandler<XTabScrollCancelEventArgs> updated = (EventHandler<XTabScrollCancelEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yf, updated, original);
                }
                while ((object)current != original);
            }
        }

        public event EventHandler<XTabScrollEventArgs> TabScrolled
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the TabScrolled
                // handler list.
                EventHandler<XTabScrollEventArgs> original;
                EventHandler<XTabScrollEventArgs> current = yg;
                do
                {
                    original = current;
                    EventHandler<XTabScrollEventArgs> updated = (EventHandler<XTabScrollEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yg, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler<XTabScrollEventArgs> original;
                EventHandler<XTabScrollEventArgs> current = yg;
                do
                {
                    original = current;
                    EventHandler<XTabScrollEventArgs> updated = (EventHandler<XTabScrollEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yg, updated, original);
                }
                while ((object)current != original);
            }
        }


        /// <summary>
        /// Raised when the theme has changed, before the TabControl repaints itself.
        /// </summary>
        public event EventHandler ThemeChanged
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the ThemeChanged
                // handler list.
                EventHandler original;
                EventHandler current = yh;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yh, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler original;
                EventHandler current = yh;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yh, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the tab padding has changed
        /// </summary>
        public event EventHandler TabPaddingChanged
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the
                // TabPaddingChanged handler list.
                EventHandler original;
                EventHandler current = yi;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yi, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler original;
                EventHandler current = yi;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yi, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the tab margin has changed
        /// </summary>
        public event EventHandler TabMarginChanged
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the
                // TabMarginChanged handler list.
                EventHandler original;
                EventHandler current = yj;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yj, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler original;
                EventHandler current = yj;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yj, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the maximum size of the tab text has changed
        /// </summary>
        public event EventHandler TabMaxTextWidthChanged
        {
            add
            {
                // Same compare-exchange retry loop as TabMouseClick, applied to the
                // TabMaxTextWidthChanged handler list.
                EventHandler original;
                EventHandler current = yk;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref yk, updated, original);
                }
                while ((object)current != original);
            }
            remove
            {
                EventHandler original;
                EventHandler current = yk;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref yk, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Gets/sets the back color of the non-active tabs.
        /// </summary>
        [Description("Background color for all non-active tabs.")]
        [Category("AppearanceForTabs")]
        public Color TabBackColor
        {
            get => vl;
            set
            {
                // There is no equality check, so every assignment repaints the tabs and raises the
                // change notification, even for the same color.
                vl = value;
                InvalidateTabs(false);
                OnTabBackColorChanged();
            }
        }


        [Category("AppearanceForTabs")]
        [Description("Fore color for all tabs.")]
        public Color TabForeColor
        {
            get => vm;
            set
            {
                // As with TabBackColor, every assignment repaints and notifies, even when the
                // color is unchanged.
                vm = value;
                InvalidateTabs(false);
                OnTabForeColorChanged();
            }
        }

    }
}
