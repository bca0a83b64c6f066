/*
 * Holds the tab control's public selection state, colour and count properties, and the add/remove
 * accessors for its custom events. Selecting by index goes through SelectedTab, which checks that
 * the page belongs to tabPages, lets Selecting handlers cancel, swaps which page is shown, and
 * then raises Selected and SelectedIndexChanged. The colour setters store their value in a private
 * field and then repaint, and most of them also raise a changed notification. Every custom event
 * keeps its handlers in a private delegate field and updates it with a compare-and-swap retry
 * loop, so subscriptions from different threads don't overwrite each other.
 */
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
        public static bool IsRunningOnWindows => runningOnWindows;

        /// <summary>
        /// Gets a flag indicating if the control is running on the Mono runtime.
        /// </summary>
        [Browsable(false)]
        public static bool IsRunningOnMono => runningOnMono;

        /// <summary>
        /// Gets a flag indicating if the control is running inside Visual Studio.
        /// </summary>
        [Browsable(false)]
        public static bool IsRunningOnVisualStudio => runningOnVisualStudio;


        /// <summary>
        /// Gets a collection of tab pages maintained by this control
        /// </summary>
        /// <value>Collection of tab pages maintained by this control</value>
        [Category("Behavior")]
        [MergableProperty(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XTabPageCollection TabPages => tabPages;





        /// <summary>
        /// Reads tabPages.CountAll, the same count SelectedIndex and SelectedTab use to decide
        /// whether any page exists, while TabCountAll below reads tabPages.Count; keep the two
        /// apart when changing either.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int TabCount => tabPages.CountAll;

        /// <summary>
        /// Reads tabPages.Count, the count the SelectedTab setter checks before it validates
        /// membership, so an empty Count turns any selection into null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int TabCountAll => tabPages.Count;


        /// <summary>
        /// The setter returns early on an equal colour, so assigning the same value causes no
        /// repaint.
        /// </summary>
        [Category("Appearance")]
        [Description("Default color to use when painting the background of a tab tab.")]
        public Color TabPageBackColor
        {
            get => tabPageBackColor;
            set
            {
                if (tabPageBackColor == value) return;
                tabPageBackColor = value;
                // Invalidating a control that is disposed or has no handle yet is skipped; the
                // stored colour is still kept and will be used by the next paint.
                if (!IsDisposed && Created) Invalidate();
            }
        }

        /// <summary>
        /// Declared with new, so this hides Control.BackColor instead of overriding it: code that
        /// reaches the control through a Control reference reads and writes the base property, not
        /// this field, and only this version triggers InvalidateTabs.
        /// </summary>
        public new Color BackColor
        {
            get => backColor;
            set
            {
                // The equality check keeps OnBackColorChanged from firing on assignments that
                // change nothing; the repaint happens before the notification, so handlers see the
                // tabs already invalidated.
                if (backColor == value) return;
                backColor = value;
                InvalidateTabs(false);
                OnBackColorChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The menu is kept in this class's own field rather than in the base storage, so the
        /// getter returns whatever this setter last stored.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get => contextMenuStrip;
            set
            {
                // There is no equality check here, so OnContextMenuStripChanged is raised on every
                // assignment, even when the same menu is assigned again.
                contextMenuStrip = value;
                OnContextMenuStripChanged(EventArgs.Empty);
            }
        }


        /// <summary>
        /// The index is always resolved to a page and routed through SelectedTab, so its
        /// validation, cancellation and events all apply to index-based selection as well.
        /// </summary>
        [Description("Index of currently selected tab page.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        public virtual int SelectedIndex
        {
            get
            {
                // With no pages, the getter returns -1 without looking up selectedTab at all.
                if (tabPages.CountAll == 0) return -1;
                return tabPages.IndexOf(selectedTab);
            }
            set
            {
                // -1 is the one index that clears the selection directly. On a non-empty
                // collection, the SelectedTab setter rejects null with ArgumentNullException
                // unless the current selection is already null, and that exception is not caught
                // here.
                if (value == -1)
                {
                    SelectedTab = null;
                    return;
                }
                // Anything thrown while fetching or selecting the page, such as an index past the
                // end, is swallowed and replaced by a fallback. For example, with three pages,
                // setting 7 selects page 0, and with no pages it clears the selection.
                try
                {
                    SelectedTab = tabPages[value];
                }
                catch (Exception)
                {
                    // The fallback still goes through the SelectedTab setter, so a Selecting
                    // handler can cancel it, and a page 0 that is not of type User is ignored.
                    if (tabPages.CountAll > 0) SelectedTab = tabPages[0];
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
            // Returns the stored reference even when that page is no longer in tabPages; only the
            // setter checks membership.
            get => selectedTab;
            set
            {
                // Reference equality short-circuits, so re-selecting the current page raises no
                // events and changes no visibility.
                if (selectedTab == value) return;

                // ensure the new tab is found in the collection.
                if (tabPages.Count > 0)
                {
                    // Membership is only checked when the collection is non-empty. On an empty
                    // collection, any value, even a page from elsewhere, is replaced by null
                    // below.
                    if (value == null) throw new ArgumentNullException("value is null", "value");
                    if (!tabPages.Contains(value))
                        throw new ArgumentException("Given XTabPage cannot be selected because it is not part of the XTabPAges collection", "value");
                }
                else value = null;


                // Pages whose TabPageType is not User are silently ignored, and the current
                // selection stays as it is. For a maintainer, this means assigning such a page
                // neither throws nor raises Selecting.
                if (value != null && value.TabPageType != TabPageType.User) return;

                // The previous selection is remembered only once the control has a parent, and it
                // is recorded before the Selecting handlers run, so this happens even if they
                // cancel.
                if (base.Parent != null) lastSelectedTabPage = selectedTab;
                // The index computed here is passed to all three events; -1 only occurs when
                // deselecting, and in that case none of the events is raised.
                int num = value == null ? -1 : tabPages.IndexOf(value);

                // Selecting is raised only for a real User page; clearing the selection to null
                // cannot be cancelled.
                if (Selecting != null && value != null && value.TabPageType == TabPageType.User)
                {
                    XTabControlCancelEventArgs selectingArgs = new XTabControlCancelEventArgs(value, num, false, TabControlAction.Selecting);
                    Selecting(this, selectingArgs);
                    // A cancelled selection returns before any visibility change, so the old page
                    // stays shown and selected.
                    if (selectingArgs.Cancel) return;
                }
                // In normal mode, each page is a child control whose Visible flag decides what is
                // shown, so the old page must be hidden before the new one is shown. In virtual
                // mode, visibility is left alone.
                if (selectedTab != null && !virtualMode) selectedTab.Visible = false;

                selectedTab = value;

                if (selectedTab != null)
                {
                    if (!virtualMode)
                    {
                        selectedTab.Visible = true;
                    }
                    else
                    {
                        // In virtual mode, the page content is not shown by toggling Visible, so
                        // the whole control is repainted instead.
                        base.Invalidate();
                    }
                    // Tab rectangles are recalculated only when a page ends up selected; clearing
                    // the selection skips this step and only repaints the tabs below.
                    updateTabRectangles(true);
                }

                InvalidateTabs(false);

                // Selected and SelectedIndexChanged are raised in that order with equal arguments,
                // after the new page is stored and repainting has been requested, so handlers can
                // already read SelectedTab and SelectedIndex. Neither event fires when the
                // selection was cleared.
                if (Selected != null && selectedTab != null && selectedTab.TabPageType == TabPageType.User)
                {
                    Selected(this, new XTabControlEventArgs(value, num, TabControlAction.Selected));
                }
                if (SelectedIndexChanged != null && selectedTab != null && selectedTab.TabPageType == TabPageType.User)
                {
                    SelectedIndexChanged(this, new XTabControlEventArgs(value, num, TabControlAction.Selected));
                }
            }
        }

        /// <summary>
        /// Returns the hotTabPage field as it stands; this property only reads it.
        /// </summary>
        [Browsable(false)]
        public XTabPage HotTab => hotTabPage;

        /// <summary>
        /// Raised when the user mouse-clicks on any part of the tab control
        /// </summary>
        public event EventHandler<XTabClickEventArgs> TabMouseClick
        {
            // The accessor reads the current handler list, builds a new combined delegate, and
            // stores it only if the field still holds the list it started from. If another thread
            // changed the field in between, CompareExchange returns that newer list and the loop
            // retries on it, so no concurrent subscription is lost. Combine with a null list
            // simply yields the new handler.
            add
            {
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = tabMouseClick;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref tabMouseClick, updated, original);
                }
                while ((object)current != original);
            }
            // Delegate.Remove returns the list without the last occurrence of value, or the list
            // unchanged if value is not in it, so unsubscribing a handler that was never added is
            // harmless. The same retry loop protects against concurrent changes.
            remove
            {
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = tabMouseClick;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref tabMouseClick, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the user mouse-double-clicks on any part of the tab control
        /// </summary>
        public event EventHandler<XTabClickEventArgs> TabMouseDoubleClick
        {
            // Same compare-and-swap subscription loop as TabMouseClick, applied to the
            // tabMouseDoubleClick field.
            add
            {
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = tabMouseDoubleClick;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref tabMouseDoubleClick, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler, retrying if another thread replaced
            // tabMouseDoubleClick in between.
            remove
            {
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = tabMouseDoubleClick;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref tabMouseDoubleClick, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the user mouse-clicks the 'New Tab' (plus) button
        /// </summary>
        public event EventHandler<XTabClickEventArgs> NewTabButtonClick
        {
            // Handlers for the new-tab button are kept in newTabButtonClick, and the lock-free
            // combine-and-retry pattern is used here as well.
            add
            {
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = newTabButtonClick;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref newTabButtonClick, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler; a handler added twice must be removed twice
            // before it stops being called.
            remove
            {
                EventHandler<XTabClickEventArgs> original;
                EventHandler<XTabClickEventArgs> current = newTabButtonClick;
                do
                {
                    original = current;
                    EventHandler<XTabClickEventArgs> updated = (EventHandler<XTabClickEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref newTabButtonClick, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when a tab's close button (&quot;x&quot;) has been clicked by the user.
        /// </summary>
        public event EventHandler<XTabCloseButtonClickCancelEventArgs> TabCloseButtonClicked
        {
            // The handler list for close-button clicks is stored in tabCloseButtonClicked; its
            // argument type can be cancelled, so the code raising it can check Cancel after the
            // handlers return.
            add
            {
                EventHandler<XTabCloseButtonClickCancelEventArgs> original;
                EventHandler<XTabCloseButtonClickCancelEventArgs> current = tabCloseButtonClicked;
                do
                {
                    original = current;
                    EventHandler<XTabCloseButtonClickCancelEventArgs> updated = (EventHandler<XTabCloseButtonClickCancelEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref tabCloseButtonClicked, updated, original);
                }
                while ((object)current != original);
            }
            // Same retrying removal; the field becomes null once its last handler is removed.
            remove
            {
                EventHandler<XTabCloseButtonClickCancelEventArgs> original;
                EventHandler<XTabCloseButtonClickCancelEventArgs> current = tabCloseButtonClicked;
                do
                {
                    original = current;
                    EventHandler<XTabCloseButtonClickCancelEventArgs> updated = (EventHandler<XTabCloseButtonClickCancelEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref tabCloseButtonClicked, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Scroll button click subscriptions are kept in scrollButtonClick, whose cancellable
        /// arguments let handlers veto the click; they are updated with the same retry loop.
        /// </summary>
        public event EventHandler<XScrollButtonCancelEventArgs> ScrollButtonClick
        {
            add
            {
                EventHandler<XScrollButtonCancelEventArgs> original;
                EventHandler<XScrollButtonCancelEventArgs> current = scrollButtonClick;
                do
                {
                    original = current;
                    EventHandler<XScrollButtonCancelEventArgs> updated = (EventHandler<XScrollButtonCancelEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref scrollButtonClick, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler from scrollButtonClick using the
            // compare-and-swap retry.
            remove
            {
                EventHandler<XScrollButtonCancelEventArgs> original;
                EventHandler<XScrollButtonCancelEventArgs> current = scrollButtonClick;
                do
                {
                    original = current;
                    EventHandler<XScrollButtonCancelEventArgs> updated = (EventHandler<XScrollButtonCancelEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref scrollButtonClick, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// TabScrolling carries cancellable arguments, while TabScrolled below does not, so
        /// handlers can only veto a scroll through this one.
        /// </summary>
        public event EventHandler<XTabScrollCancelEventArgs> TabScrolling
        {
            add
            {
                EventHandler<XTabScrollCancelEventArgs> original;
                EventHandler<XTabScrollCancelEventArgs> current = tabScrolling;
                do
                {
                    original = current;
                    EventHandler<XTabScrollCancelEventArgs> updated = (EventHandler<XTabScrollCancelEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref tabScrolling, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler from tabScrolling, retrying on concurrent
            // change.
            remove
            {
                EventHandler<XTabScrollCancelEventArgs> original;
                EventHandler<XTabScrollCancelEventArgs> current = tabScrolling;
                do
                {
                    original = current;
                    EventHandler<XTabScrollCancelEventArgs> updated = (EventHandler<XTabScrollCancelEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref tabScrolling, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Handler list for the completed-scroll notification, kept in tabScrolled and updated
        /// atomically.
        /// </summary>
        public event EventHandler<XTabScrollEventArgs> TabScrolled
        {
            add
            {
                EventHandler<XTabScrollEventArgs> original;
                EventHandler<XTabScrollEventArgs> current = tabScrolled;
                do
                {
                    original = current;
                    EventHandler<XTabScrollEventArgs> updated = (EventHandler<XTabScrollEventArgs>)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref tabScrolled, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler from tabScrolled with the same retry loop.
            remove
            {
                EventHandler<XTabScrollEventArgs> original;
                EventHandler<XTabScrollEventArgs> current = tabScrolled;
                do
                {
                    original = current;
                    EventHandler<XTabScrollEventArgs> updated = (EventHandler<XTabScrollEventArgs>)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref tabScrolled, updated, original);
                }
                while ((object)current != original);
            }
        }


        /// <summary>
        /// Raised when the theme has changed, before the TabControl repaints itself.
        /// </summary>
        public event EventHandler ThemeChanged
        {
            // Plain EventHandler subscriptions for theme changes are combined into themeChanged
            // with the same compare-and-swap loop.
            add
            {
                EventHandler original;
                EventHandler current = themeChanged;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref themeChanged, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler from themeChanged.
            remove
            {
                EventHandler original;
                EventHandler current = themeChanged;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref themeChanged, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the tab padding has changed
        /// </summary>
        public event EventHandler TabPaddingChanged
        {
            // Padding-change subscriptions are accumulated in tabPaddingChanged by the retrying
            // combine.
            add
            {
                EventHandler original;
                EventHandler current = tabPaddingChanged;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref tabPaddingChanged, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler from tabPaddingChanged.
            remove
            {
                EventHandler original;
                EventHandler current = tabPaddingChanged;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref tabPaddingChanged, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the tab margin has changed
        /// </summary>
        public event EventHandler TabMarginChanged
        {
            // Margin-change subscriptions are accumulated in tabMarginChanged by the retrying
            // combine.
            add
            {
                EventHandler original;
                EventHandler current = tabMarginChanged;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref tabMarginChanged, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler from tabMarginChanged.
            remove
            {
                EventHandler original;
                EventHandler current = tabMarginChanged;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref tabMarginChanged, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Raised when the maximum size of the tab text has changed
        /// </summary>
        public event EventHandler TabMaxTextWidthChanged
        {
            // Subscriptions to the maximum text width change are accumulated in
            // tabMaxTextWidthChanged by the retrying combine.
            add
            {
                EventHandler original;
                EventHandler current = tabMaxTextWidthChanged;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref tabMaxTextWidthChanged, updated, original);
                }
                while ((object)current != original);
            }
            // Removes one occurrence of the handler from tabMaxTextWidthChanged.
            remove
            {
                EventHandler original;
                EventHandler current = tabMaxTextWidthChanged;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref tabMaxTextWidthChanged, updated, original);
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
            // Unlike TabPageBackColor and BackColor, this setter has no equality check, so every
            // assignment repaints the tabs and raises OnTabBackColorChanged.
            get => tabBackColor;
            set
            {
                // The field is written before InvalidateTabs and the notification, so both already
                // see the new colour.
                tabBackColor = value;
                InvalidateTabs(false);
                OnTabBackColorChanged();
            }
        }


        /// <summary>
        /// Like TabBackColor, this setter repaints and notifies on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        [Category("AppearanceForTabs")]
        [Description("Fore color for all tabs.")]
        public Color TabForeColor
        {
            get => tabForeColor;
            set
            {
                // The colour is stored before the repaint request and the notification, so
                // handlers of OnTabForeColorChanged read the new value.
                tabForeColor = value;
                InvalidateTabs(false);
                OnTabForeColorChanged();
            }
        }

    }
}
