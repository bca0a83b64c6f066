using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace QuateTia.RalreTro
{
    public partial class XTabControl : Control
    {
        static XTabControl()
        {
            // Runs once per process. PlatformID lists the Windows values before Unix, so "less
            // than Unix" is true only for the Windows platform IDs.
            runningOnWindows = Environment.OSVersion.Platform < PlatformID.Unix;
            runningOnMono = Type.GetType("Mono.Runtime") != null;
            // Compares the current process name with "devenv". The result is fixed for the life of
            // the process.
            runningOnVisualStudio = System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv";
        }

        private void updateTabRectangles(bool recalculate)
        {
            // There is nothing to lay out without selectedTab or without any tabs.
            if (selectedTab == null || tabPages.CountAll == 0)
            {
                return;
            }
            if (!multiline)
            {
                EnsureVisible(selectedTab, recalculate);
                return;
            }
            // The row is moved to the end of rowOrder only when it is not already last. A re-layout and
            // repaint follow only if recalculate is also true.
            if (selectedTabAtBottom && rowOrder.MoveToEnd(selectedTab.TabInfo.Row) && recalculate)
            {
                updateTabsToStartPage();
                InvalidateTabs(true);
            }
        }

        private void updateTabsToStartPage()
        {
            if (!CanShowTabs() || Controls.Count == 0)
            {
                return;
            }

            bool wasScrollable = overflow;
            overflow = isTabsScrollable();

            if (multiline)
            {
                foreach (XTabPage tabPage in Controls)
                {
                    XTabInfo tabInfo = tabPage.TabInfo;
                    Rectangle oldRect = tabInfo.ClientRectangleAbsolute;
                    // In multi-row mode, Y comes from the row's position in rowOrder rather than from
                    // the row number. Example: tabPadding.Top 10, selectedTabInflate.Height 4, tab height 20 and row
                    // position 2 give Y = 10 + 4 + 40 = 54.
                    tabInfo.ClientRectangle = new Rectangle(oldRect.X, tabPadding.Top + selectedTabInflate.Height + oldRect.Height * rowOrder.IndexOf(tabInfo.Row), oldRect.Width, oldRect.Height);
                }
            }
            else
            {
                // When the tabs become scrollable, scrolling restarts at tabPages[0] and scrollButtons is told the
                // client size changed.
                if (overflow && overflow != wasScrollable)
                {
                    firstVisibleTab = tabPages[0];
                    scrollButtons.OnClientSizeChanged(EventArgs.Empty);
                }

                int xOffset = 0;

                // With left and right buttons, the tabs start after the left button.
                if (overflow && ScrollButtonType == XTabScrollButtonType.LeftAndRight)
                {
                    xOffset = scrollButtons.ScrollLeftButtonBounds.Width;
                }

                if (!overflow || firstVisibleTab == null || firstVisibleTab == tabPages[0])
                {
                    foreach (XTabPage tabPage in Controls)
                    {
                        // The absolute rectangle stays as the unscrolled layout. Only
                        // ClientRectangle is moved, so it can be rebuilt from the absolute
                        // rectangle on every pass.
                        tabPage.TabInfo.ClientRectangle = new Rectangle(tabPage.TabInfo.ClientRectangleAbsolute.X + xOffset, tabPage.TabInfo.ClientRectangleAbsolute.Y, tabPage.TabInfo.ClientRectangleAbsolute.Width, tabPage.TabInfo.ClientRectangleAbsolute.Height);
                    }
                }
                else
                {
                    int originalStart = tabPages[0].TabInfo.ClientRectangleAbsolute.X;
                    int shiftedStart = firstVisibleTab.TabInfo.ClientRectangleAbsolute.X;
                    // This shift puts firstVisibleTab where the first tab would sit unscrolled. Example: the
                    // first tab's absolute X is 0 and firstVisibleTab's absolute X is 250. toShift is then
                    // -250, so firstVisibleTab lands at xOffset.
                    int toShift = originalStart - shiftedStart;

                    foreach (XTabPage tabPage in Controls)
                    {
                        Rectangle oldRect = tabPage.TabInfo.ClientRectangleAbsolute;
                        tabPage.TabInfo.ClientRectangle = new Rectangle(oldRect.X + xOffset + toShift, tabPage.TabInfo.ClientRectangleAbsolute.Y, oldRect.Width, oldRect.Height);
                    }
                }
            }
            updateScroll();
        }
        
        private bool isTabsScrollable()
        {
            if (!multiline)
            {
                if (Controls.Count > 1)
                {
                    Rectangle bounds = TabsBounds;
                    // The last tab is measured against the right bound less selectedTabInflate.Width. Touching
                    // that margin already counts as scrollable. Fewer than two tabs never scroll.
                    return tabPages[Controls.Count - 1].TabInfo.ClientRectangleAbsolute.Right >= bounds.Right - selectedTabInflate.Width;
                }
                return false;
            }
            return false;
        }
        
        private void updateScroll()
        {
            if (!multiline)
            {
                // Whether the tabs scroll changes the layout. If that state is out of date, the
                // layout is redone, and that pass calls updateScroll again. The recursion stops
                // once overflow matches isTabsScrollable().
                if (overflow != isTabsScrollable())
                {
                    updateTabsToStartPage();
                    return;
                }
                setScrollButtons();
            }

            if (Controls.Count == 0)
            {
                return;
            }

            Rectangle clientRect = TabsClientRectangle;
            
            foreach (XTabPage tabPage in Controls)
            {
                // Only the left edge X is checked. A tab whose X is inside the margins stays
                // visible even if its right side is clipped.
                if (multiline)
                    tabPage.TabInfo.Visible = true;
                else if (tabPage.TabInfo.ClientRectangle.X < clientRect.Left + selectedTabInflate.Width)
                    tabPage.TabInfo.Visible = false;
                else if (tabPage.TabInfo.ClientRectangle.X > clientRect.Right - selectedTabInflate.Width)
                    tabPage.TabInfo.Visible = false;
                else
                    tabPage.TabInfo.Visible = true;
            }
            
            // Left enabled with right disabled means the last tab already fits. This walks back
            // from firstVisibleTab, adding the width of each earlier tab, to find the earliest start tab that
            // still leaves the last tab inside the client area. That removes empty space on the
            // right. Example: the last tab's right edge is at 300 and clientRect.Right is 400.
            // Adding a 60-wide tab gives 360, which fits, so that tab becomes the candidate.
            // Adding a 50-wide tab gives 410, which does not fit, so the loop stops.
            if (firstVisibleTab != null && scrollButtons.ScrollLeftButtonEnabled && !scrollButtons.ScrollRightButtonEnabled)
            {
                int endDistance = tabPages[tabPages.CountAll - 1].TabInfo.ClientRectangle.Right;
                XTabPage newStartTabPage = null;

                for (int tabIndex = firstVisibleTab.TabInfo.Index - 1; tabIndex >= 0; tabIndex--)
                {
                    XTabPage tabPage = tabPages[tabIndex];
                    endDistance += tabPage.TabInfo.ClientRectangle.Width;
                    if (endDistance >= clientRect.Right)
                    {
                        break;
                    }
                    else
                    {
                        newStartTabPage = tabPage;
                    }
                }
                
                // Re-layout happens only when the start tab really changes. Without this check,
                // updateTabsToStartPage and updateScroll would keep calling each other.
                if (newStartTabPage != null && firstVisibleTab != newStartTabPage)
                {
                    firstVisibleTab = newStartTabPage;
                    updateTabsToStartPage();
                }
            }
        }
        
        private void setScrollButtons()
        {
            // The buttons are left untouched when scrolling is off or there are fewer than two
            // tabs.
            if (!multiline && overflow && Controls.Count >= 2)
            {
                Rectangle scrollRect = TabsClientRectangle;
                Rectangle firstRect = tabPages[0].TabInfo.ClientRectangle;
                // Left scrolling is possible while the first tab starts before the left margin.
                if (firstRect.X < scrollRect.Left + selectedTabInflate.Width)
                {
                    scrollButtons.ScrollLeftButtonEnabled = true;
                }
                else
                {
                    scrollButtons.ScrollLeftButtonEnabled = false;
                }

                Rectangle lastRect = tabPages[Controls.Count - 1].TabInfo.ClientRectangle;

                // Right scrolling is possible until the last tab ends before the right margin.
                if (lastRect.Right < scrollRect.Right - selectedTabInflate.Width)
                {
                    scrollButtons.ScrollRightButtonEnabled = false;
                }
                else
                {
                    scrollButtons.ScrollRightButtonEnabled = true;
                }
            }
        }

        /// <summary>
        /// Checks if the tabpage can be displayed.
        /// </summary>
        /// <param name="tabPage">tabpage.</param>
        /// <returns>Returns true if the tabpage is visible or runs in designmode.</returns>
        private bool tabPageVisible(XTabPage tabPage)
        {
            // A null page is never shown. In design mode every page is shown, even one that is not
            // Selectable.
            if (tabPage != null)
            {
                return tabPage.Selectable || DesignMode;
            }
            return false;
        }

        private void detachImageList()
        {
            // The handlers are removed before the reference is cleared, so a later RecreateHandle
            // or Disposed on that list no longer reaches this control.
            if (imageList != null)
            {
                imageList.RecreateHandle -= new EventHandler(imageList_RecreateHandle);
                imageList.Disposed -= new EventHandler(imageList_Disposed);
                imageList = null;
            }
        }
        
        void imageList_RecreateHandle(object sender, EventArgs e)
        {
            RefreshTabs(true);
        }

        void imageList_Disposed(object sender, EventArgs e)
        {
            // Goes through the property so the control drops its reference to the disposed list.
            ImageList = null;
        }

        private void detachRightImageList()
        {
            if (rightImageList != null)
            {
                rightImageList.RecreateHandle -= new EventHandler(rightImageList_RecreateHandle);
                rightImageList.Disposed -= new EventHandler(rightImageList_Disposed);
                rightImageList = null;
            }
        }

        void rightImageList_RecreateHandle(object sender, EventArgs e)
        {
            RefreshTabs(true);
        }

        void rightImageList_Disposed(object sender, EventArgs e)
        {
            RightImageList = null;
        }

        /// <summary>
        /// Hides the focus and keyboard accelerator cues of the control.
        /// </summary>
        private void hideFocusCues()
        {
            // WM_CHANGEUISTATE with UIS_SET and the hide-focus and hide-accelerator flags. focusCuesHidden
            // makes the message go out only once. The step is skipped on Mono, and any exception
            // is ignored.
            const uint WM_CHANGEUISTATE = 0x0127;
            const int UIS_SET_HIDEFOCUS_HIDEACCEL = 0x30001;
            try
            {
                if (!focusCuesHidden && !IsRunningOnMono)
                {
                    NativeMethods.SendMessage(Handle, WM_CHANGEUISTATE, (IntPtr)UIS_SET_HIDEFOCUS_HIDEACCEL, IntPtr.Zero);
                    focusCuesHidden = true;
                }
            }
            catch (Exception)
            {
                // ignore failures and continue
            }
        }
        
        void copyTabToClipboard(object state)
        {
            copyTabsToClipboardInternal();
        }

        private sealed class RowOrder : List<int>
        {
            /// <summary>
            /// 10 is only the starting capacity; the list still grows past it.
            /// </summary>
            public RowOrder() : base(10)
            {
            }

            /// <summary>
            /// Moves the given row to the end of the order.
            /// </summary>
            /// <returns>Returns true if the row was moved.</returns>
            public bool MoveToEnd(int item)
            {
                // Add runs before RemoveAt, so index still points at the original item when it is
                // removed. Example: [2,0,1] with MoveToEnd(2) becomes [0,1,2]. The method returns
                // false if the item is missing or already last.
                int index = IndexOf(item);
                if (index == -1 || index == Count - 1)
                {
                    return false;
                }
                Add(this[index]);
                RemoveAt(index);
                return true;
            }
        }
    }
}
