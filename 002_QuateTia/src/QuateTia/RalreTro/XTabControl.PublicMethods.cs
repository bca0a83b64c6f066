namespace QuateTia.RalreTro;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;

#region XTabControl

/// <summary>
/// Represents a tab control that displays multiple XTabPages. The visibility, position, size, etc. of these elements can be adjusted.
/// </summary>
public partial class XTabControl : Control
{
    #region Methods (Public)

    /// <summary>
    /// Defines the given XTabPage as non selected. Any action that bring the tab in front (events OnShow, -Enter, etc.) is still triggered.
    /// </summary>
    /// <param name="index">
    /// The index of the XTabPage to be deselected
    /// </param>
    public void DeselectTab(int index)
    {
        int tabIndex = -1;

        // With fewer than two tabs there is no other tab to select, so the call does nothing.
        if (tabPages.CountAll < 2)
        {
            return;
        }

        // First try to get the next tab
        tabIndex = NextSelectableTab(index);

        // If the next tab could not be obtained, take the previous tab
        if (tabIndex == -1)
        {
            tabIndex = PreviousSelectableTab(index);
        }

        // If a tab index was found, set selection
        if (tabIndex != -1)
        {
            if (Deselecting != null)
            {
                // Deselecting is raised before the change; a handler can cancel the change.
                XTabControlCancelEventArgs cancelArgs = new XTabControlCancelEventArgs(tabPages[index], index, false, TabControlAction.Deselecting);

                Deselecting(this, cancelArgs);

                if (cancelArgs.Cancel)
                {
                    return;
                }
            }

            SelectTab(tabIndex);

            // Fire event
            if (Deselected != null)
            {
                Deselected(this, new XTabControlEventArgs(tabPages[index], index, TabControlAction.Deselected));
            }
        }
    }

    /// <summary>
    /// Defines the given XTabPage as non selected. Any action that bring the tab in front (events OnShow, -Enter, etc.) is still triggered.
    /// </summary>
    /// <param name="tabPageName">
    /// The name of the XTabPage to be deselected
    /// </param>
    public void DeselectTab(string tabPageName)
    {
        int index = -1;

        if (tabPages.CountAll < 2)
        {
            return;
        }

        // Get index of XTabPage
        index = tabPages.IndexOfKey(tabPageName);

        if (index != -1)
        {
            DeselectTab(index);
        }
    }

    /// <summary>
    /// Defines the given XTabPage as non selected. Any action that bring the tab in front (events OnShow, -Enter, etc.) is still triggered.
    /// </summary>
    /// <param name="tabPage">
    /// The XTabPage to be deselected
    /// </param>
    public void DeselectTab(XTabPage tabPage)
    {
        // Get index of XTabPage
        int index = tabPages.IndexOf(tabPage);

        // Deselect
        DeselectTab(index);
    }

    /// <summary>
    /// Redraw the tabs.
    /// </summary>
    /// <param name="full">
    /// If true the whole XTabControl is redrawed. If not only the header area is redrawed.
    /// </param>
    public void RefreshTabs(bool full)
    {
        if (IsDisposed)
        {
            return;
        }

        if (!Created)
        {
            return;
        }

        // A full refresh recalculates the row count and tab geometry before layout, so the layout
        // uses current sizes.
        if (full)
        {
            UpdateMaxTabsRow();
            CalculateTabs(true);
        }

        PerformLayout();
        InvalidateTabs(full);
    }

    /// <summary>
    /// Immediately force a redraw of all tabs.
    /// </summary>
    /// <param name="full">
    /// If true the whole XTabControl is redrawed. If not only the header area is redrawed.
    /// </param>
    public void InvalidateTabs(bool full)
    {
        try
        {
            if (IsDisposed || !Created)
            {
                return;
            }

            if (full)
            {
                Invalidate();
            }
            else
            {
                // Only the header strip is invalidated; the extra pixel includes the bottom border
                // line under the tabs.
                Invalidate(new Rectangle(0, 0, Width, tabHeight + 1));
            }
        }
        catch
        { }
    }

    /// <summary>
    /// Ensures that the given <paramref name="tabPage"/> is visible and forces a recalculation of the TabInfo.
    /// </summary>
    /// <param name="tabPage">
    /// The XTabPage to work with
    /// </param>
    public void EnsureVisible(XTabPage tabPage)
    {
        EnsureVisible(tabPage, true);
    }

    /// <summary>
    /// Ensures that the given <paramref name="tabPage"/> is visible.
    /// </summary>
    /// <param name="tabPage">
    /// The XTabPage to work with
    /// </param>
    /// <param name="recalculate">
    /// If true a Recalculation of the TabInfo is forced
    /// </param>
    public virtual void EnsureVisible(XTabPage tabPage, bool recalculate)
    {
        if (tabPage == null)
        {
            throw new ArgumentNullException(nameof(tabPage));
        }

        // The page must belong to this control, because its index is looked up in this control's
        // tab collection.
        if (tabPage.Parent != this)
        {
            throw new ArgumentException("Given tabPage is not owned by the XTabControl");
        }

        // A tab that is already fully visible is left as it is, and no scroll events are raised.
        if (IsTabVisibleFull(tabPage))
        {
            return;
        }

        Rectangle clientRectangle = TabsClientRectangle;
        // The selected tab is drawn wider by its inflate width, so that amount is kept out of the
        // usable width.
        int availableWidth = clientRectangle.Width - selectedTabInflate.Width;
        XTabInfo tInfo = tabPage.TabInfo;
        int index = tabPages.IndexOf(tabPage);
        XTabScrollType scrollDir;

        scrollDir = XTabScrollType.Left;

        if (firstVisibleTab != null)
        {
            int firstTabIndex = tabPages.IndexOf(firstVisibleTab);

            if (index > firstTabIndex)
            {
                scrollDir = XTabScrollType.Right;

                int sum = 0;

                // Only reached when scrolling right; scrolling left makes the target tab the first
                // tab directly.
                while (index >= 0)
                {
                    Rectangle ci = tabPages[index].TabInfo.ClientRectangleAbsolute;
                    int w = ci.Width;
                    sum += w + spaceBetweenTabs;

                    if (sum >= availableWidth)
                    {
                        break;
                    }

                    index--;
                }

                // The loop walks back from the target tab summing widths plus spacing until the
                // row is full; if it overshot, step forward one so the target still fits at the
                // right edge. Example: available width 300, tabs 120 wide with spacing 2 give sums
                // 122, 244, 366, so the loop stops one tab too far left and index is moved back up
                // by one.
                if (index != tInfo.Index && sum > availableWidth)
                {
                    index++;
                }
                else if (index < 0)
                {
                    index = 0;
                }
            }
        }

        // Raise Event
        if (Scrolling != null)
        {
            XTabScrollCancelEventArgs e = new XTabScrollCancelEventArgs(scrollDir);

            Scrolling(this, e);

            // Abort scroll if needed
            if (e.Cancel == true)
            {
                // A canceled scroll leaves firstVisibleTab unchanged and raises no Scrolled event.
                return;
            }
        }

        firstVisibleTab = tabPages[index];

        // Recalculate info
        if (recalculate)
        {
            RecalculateTabInfo();
            InvalidateTabs(true);
        }

        // Raise Event
        if (Scrolled != null)
        {
            Scrolled(this, new XTabScrollEventArgs(scrollDir));
        }
    }

    /// <summary>
    /// Scroll to the the left.
    /// </summary>
    public virtual void ScrollLeft()
    {
        int index;
        XTabPage first = FirstVisibleTab;

        if (first == null)
        {
            return;
        }

        // Scrolling left makes the tab before the first visible tab the new target; at the first
        // tab it stays at index 0.
        index = first.TabInfo.Index - 1;

        if (index < 0)
        {
            index = 0;
        }

        EnsureVisible(tabPages[index]);
    }

    /// <summary>
    /// Scroll to the right.
    /// </summary>
    public virtual void ScrollRight()
    {
        int index;
        XTabPage last = LastVisibleTab;

        if (last == null)
        {
            return;
        }

        index = last.TabInfo.Index;

        // If the last visible tab is fully visible, take the next one
        if (IsTabVisibleFull(tabPages[index]))
        {
            index++;
        }

        if (index >= tabPages.CountAll)
        {
            index = tabPages.CountAll - 1;
        }

        EnsureVisible(tabPages[index]);
    }

    /// <summary>
    /// Gets the tab client Rectangle.
    /// </summary>
    /// <param name="tabPage">
    /// XTabPage to get the rectangle for
    /// </param>
    /// <returns>
    /// Rectangle specifying the area of the XTabPage header area
    /// </returns>
    public virtual Rectangle GetTabClientRectangle(XTabPage tabPage)
    {
        Rectangle rect = tabPage.TabInfo.ClientRectangle;

        // The selected and hot tabs are drawn larger; the inflate is added on the left, right and
        // top but not the bottom, so they stay on the baseline.
        if (tabPage == selectedTab)
        {
            rect = new Rectangle(
                    rect.X - selectedTabInflate.Width,
                    rect.Y - selectedTabInflate.Height,
                    rect.Width + selectedTabInflate.Width * 2,
                    rect.Height + selectedTabInflate.Height);
        }
        else if (tabPage == hotTabPage)
        {
            rect = new Rectangle(
                       rect.X - hotTabInflate.Width,
                       rect.Y - hotTabInflate.Height,
                       rect.Width + hotTabInflate.Width * 2,
                       rect.Height + hotTabInflate.Height);
        }

        return rect;
    }

    /// <summary>
    /// Calculate the size of the largest close button.
    /// </summary>
    /// <returns>
    /// Maximum size of close buttons
    /// </returns>
    public Size GetCloseButtonMaxSize()
    {
        // Takes the largest width and height over all set close button images, so each state fits
        // in the same area; with no images set the result is 0x0.
        int w = 0, h = 0;

        if (closeButtonImage != null)
        {
            w = Math.Max(w, closeButtonImage.Width);
            h = Math.Max(h, closeButtonImage.Height);
        }

        if (closeButtonHotImage != null)
        {
            w = Math.Max(w, closeButtonHotImage.Width);
            h = Math.Max(h, closeButtonHotImage.Height);
        }

        if (closeButtonPressedImage != null)
        {
            w = Math.Max(w, closeButtonPressedImage.Width);
            h = Math.Max(h, closeButtonPressedImage.Height);
        }

        if (closeButtonImageForSelectedTab != null)
        {
            w = Math.Max(w, closeButtonImageForSelectedTab.Width);
            h = Math.Max(h, closeButtonImageForSelectedTab.Height);
        }

        return new Size(w, h);
    }

    /// <summary>
    /// Gets the new tab button.
    /// </summary>
    /// <returns>
    /// The XTabPage form the Control collection.
    /// </returns>
    public XTabPage GetNewTabButton()
    {
        if (!newTabButtonVisible)
        {
            return null;
        }

        // Searched from the end because the new-tab button is kept as the last child.
        int idx = Controls.Count - 1;

        while (idx >= 0)
        {
            XTabPage tab = (XTabPage)Controls[idx];

            if (tab.TabPageType == XTabPageType.NewTabButton)
            {
                return tab;
            }

            idx--;
        }

        return null;
    }

    /// <summary>
    /// Checks whether there is enough space to draw tabs.
    /// </summary>
    /// <returns>
    /// True if there is enough space to draw tabs
    /// </returns>
    public virtual bool CanShowTabs()
    {
        // Hidden tabs are still drawn in design mode.
        if (!showTabs && !DesignMode)
        {
            return false;
        }

        Rectangle r = base.ClientRectangle;

        if (r.Width - sharedPadding.Horizontal <= 0)
        {
            return false;
        }

        if (r.Height - sharedPadding.Vertical <= 0)
        {
            return false;
        }

        // In fixed size mode a width of zero or less leaves no room for any tab.
        if (sizeMode == TabSizeMode.Fixed && itemSize.Width <= 0)
        {
            return false;
        }

        return TabHeight > 0;
    }

    /// <summary>
    /// Resets the TabPadding property to its default value.
    /// </summary>
    public virtual void ResetTabPadding()
    {
        TabPadding = tabTheme.DefaultTabPadding;
    }

    /// <summary>
    /// Resets the TabMargin property to its default value.
    /// </summary>
    public virtual void ResetTabMargin()
    {
        TabMargin = tabTheme.DefaultTabMargin;
    }

    /// <summary>
    /// Resets the TabMaxTextWidth property to its default value.
    /// </summary>
    public virtual void ResetTabMaxTextWidth()
    {
        TabMaxTextWidth = tabTheme.DefaultTabMaxTextWidth;
    }

    /// <summary>
    /// Resets the CloseButtonPosition property to its default value.
    /// </summary>
    public virtual void ResetCloseButtonPositions()
    {
        CloseButtonPositions = tabTheme.DefaultCloseButtonPositions;
    }

    /// <summary>
    /// Resets the CloseButtonImage property to its default value.
    /// </summary>
    public void ResetCloseButtonImage()
    {
        CloseButtonImage = TabTheme.DefaultCloseButtonImage;
    }

    /// <summary>
    /// Resets the CloseButtonImageForSelectedTab property to its default value.
    /// </summary>
    public void ResetCloseButtonImageForSelectedTab()
    {
        CloseButtonImageForSelectedTab = TabTheme.DefaultCloseButtonImageForSelectedTab;
    }

    /// <summary>
    /// Resets the CloseButtonHotImage property to its default value.
    /// </summary>
    public void ResetCloseButtonHotImage()
    {
        CloseButtonHotImage = TabTheme.DefaultCloseButtonHotImage;
    }

    /// <summary>
    /// Resets the CloseButtonPressedImage property to its default value.
    /// </summary>
    public void ResetCloseButtonPressedImage()
    {
        CloseButtonPressedImage = TabTheme.DefaultCloseButtonPressedImage;
    }

    /// <summary>
    /// Resets the NewTabButtonVisible property to its default value.
    /// </summary>
    public virtual void ResetNewTabButtonVisible()
    {
        NewTabButtonVisible = tabTheme.DefaultNewTabButtonVisible;
    }

    /// <summary>
    /// Resets the NewTabButtonWidth property to its default value.
    /// </summary>
    public virtual void ResetNewTabButtonWidth()
    {
        NewTabButtonWidth = tabTheme.DefaultNewTabButtonWidth;
    }

    /// <summary>
    /// Resets the NewTabButtonImage property to its default value.
    /// </summary>
    public virtual void ResetNewTabButtonImage()
    {
        NewTabButtonImage = tabTheme.DefaultNewTabButtonImage;
    }

    /// <summary>
    /// Resets the NewTabButtonHotImage property to its default value.
    /// </summary>
    public virtual void ResetNewTabButtonHotImage()
    {
        NewTabButtonHotImage = tabTheme.DefaultNewTabButtonHotImage;
    }

    /// <summary>
    /// Resets the MinItemSize property to its default value.
    /// </summary>
    public virtual void ResetMinItemSize()
    {
        MinItemSize = tabTheme.DefaultMinItemSize;
    }

    /// <summary>
    /// Resets the ItemSize property to its default value.
    /// </summary>
    public virtual void ResetItemSize()
    {
        ItemSize = tabTheme.DefaultItemSize;
    }

    /// <summary>
    /// Resets the SizeMode property to its default value.
    /// </summary>
    public virtual void ResetSizeMode()
    {
        SizeMode = tabTheme.DefaultSizeMode;
    }

    /// <summary>
    /// Resets the Multiline property to its default value.
    /// </summary>
    public virtual void ResetMultiline()
    {
        Multiline = tabTheme.DefaultMultiline;
    }

    /// <summary>
    /// Resets the ScrollButtonType property to its default value.
    /// </summary>
    public void ResetScrollButtonType()
    {
        ScrollButtonType = tabTheme.DefaultScrollButtonType;
    }

    /// <summary>
    /// Resets the HotTabInflate property to its default value.
    /// </summary>
    public void ResetHotTabInflate()
    {
        HotTabInflate = tabTheme.DefaultHotTabInflate;
    }

    /// <summary>
    /// Resets the SelectedTabInflate property to its default value.
    /// </summary>
    public void ResetSelectedTabInflate()
    {
        SelectedTabInflate = tabTheme.DefaultSelectedTabInflate;
    }

    /// <summary>
    /// Resets the SpaceBeetweenTabs property to its default value.
    /// </summary>
    public void ResetSpaceBetweenTabs()
    {
        SpaceBetweenTabs = tabTheme.DefaultSpaceBetweenTabs;
    }

    /// <summary>
    /// Resets the TabForeColor property to its default value.
    /// </summary>
    public void ResetTabForeColor()
    {
        TabForeColor = tabTheme.DefaultTabForeColor;
    }

    /// <summary>
    /// Resets the HotTabForeColor property to its default value.
    /// </summary>
    public void ResetHotTabForeColor()
    {
        HotTabForeColor = tabTheme.DefaultHotTabForeColor;
    }

    /// <summary>
    /// Resets the HotTabBackColor property to its default value.
    /// </summary>
    public void ResetHotTabBackColor()
    {
        HotTabBackColor = tabTheme.DefaultHotTabBackColor;
    }

    /// <summary>
    /// Resets the BackColor property to its default value.
    /// </summary>
    public void ResetBackColor()
    {
        BackColor = tabTheme.DefaultBackColor;
    }

    /// <summary>
    /// Resets the TabBackColor property to its default value.
    /// </summary>
    public void ResetTabBackColor()
    {
        TabBackColor = tabTheme.DefaultTabBackColor;
    }

    /// <summary>
    /// Resets the SelectedTabBackColor property to its default value.
    /// </summary>
    public void ResetSelectedTabBackColor()
    {
        SelectedTabBackColor = tabTheme.DefaultSelectedTabBackColor;
    }

    /// <summary>
    /// Resets the SelectedTabForeColor property to its default value.
    /// </summary>
    public void ResetSelectedTabForeColor()
    {
        SelectedTabForeColor = tabTheme.DefaultSelectedTabForeColor;
    }

    /// <summary>
    /// Resets the SelectedTabFont property to its default value.
    /// </summary>
    public void ResetSelectedTabFont()
    {
        SelectedTabFont = tabTheme.DefaultSelectedTabFont;
    }

    /// <summary>
    /// Resets the TabPageBackColor property to its default value.
    /// </summary>
    public void ResetTabPageBackColor()
    {
        TabPageBackColor = tabTheme.DefaultTabPageBackColor;
    }

    /// <summary>
    /// Resets the ForeColor property to its default value.
    /// </summary>
    public override void ResetForeColor()
    {
        Color c = tabTheme.DefaultForeColor;

        // An empty theme fore color leaves the current ForeColor as it is.
        if (c != Color.Empty)
        {
            ForeColor = c;
        }
    }

    /// <summary>
    /// Resets the BorderColor property to its default value.
    /// </summary>
    public void ResetBorderColor()
    {
        BorderColor = tabTheme.DefaultBorderColor;
    }

    /// <summary>
    /// Resets the BorderRadius property to its default value.
    /// </summary>
    public void ResetBorderRadius()
    {
        BorderRadius = tabTheme.DefaultBorderRadius;
    }

    /// <summary>
    /// Resets the BorderTabTopRadius property to its default value.
    /// </summary>
    public void ResetBorderTabTopRadius()
    {
        BorderTabTopRadius = tabTheme.DefaultBorderTabTopRadius;
    }

    /// <summary>
    /// Resets the PanelsDefaultTitleBarBackColor property to its default value.
    /// </summary>
    public void ResetPanelsDefaultTitleBarBackColor()
    {
        PanelsDefaultTitleBarBackColor = tabTheme.DefaultPanelsDefaultTitleBarBackColor;
    }

    /// <summary>
    /// Resets the PanelsDefaultTitleBarForeColor property to its default value.
    /// </summary>
    public void ResetPanelsDefaultTitleBarForeColor()
    {
        PanelsDefaultTitleBarForeColor = tabTheme.DefaultPanelsDefaultTitleBarForeColor;
    }

    /// <summary>
    /// Resets the CloseButtonVisibleType property to its default value.
    /// </summary>
    public void ResetCloseButtonVisibleType()
    {
        CloseButtonVisibleType = tabTheme.DefaultCloseButtonVisibleType;
    }

    /// <summary>
    /// Resets the ScrollButtonBackColor property to its default value.
    /// </summary>
    public void ResetScrollButtonBackColor()
    {
        ScrollButtonBackColor = tabTheme.DefaultScrollButtonBackColor;
    }

    internal void RaiseScrollButtonClick(XScrollButtonCancelEventArgs e)
    {
        if (ScrollButtonClick != null)
        {
            ScrollButtonClick(this, e);
        }
    }

    #endregion

    #region Methods (Protected)

    /// <summary>
    /// Raises the ControlAdded event.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains event data
    /// </param>
    protected override void OnControlAdded(ControlEventArgs e)
    {
        XTabPage xtp = e.Control as XTabPage;

        if (xtp == null)
        {
            // Only XTabPage objects may be children; any other control type fails here.
            throw new InvalidCastException("Only a XTabPage based object can be added to the Control");
        }

        // The first added page becomes the scroll start tab, so scrolling has a reference from the
        // start.
        if (firstVisibleTab == null)
        {
            firstVisibleTab = tabPages[0];
        }

        // The first page added is selected; every later page is created hidden so that only the
        // selected page shows.
        if (SelectedTab == null)
        {
            SelectedIndex = 0; // Force the first tab to be drawn encolored
        }
        else
        {
            // The handle is created before hiding, so later Visible changes act on a created
            // control.
            xtp.CreateControl();
            xtp.Visible = false;
        }

        RefreshTabs(true);

        // Bound new control
        xtp.ImageChanging += XTabPage_ImageChanging;
        xtp.ImageChanged += XTabPage_ImageChanged;
        xtp.HotImageChanging += XTabPage_HotImageChanging;
        xtp.HotImageChanged += XTabPage_HotImageChanged;
        xtp.FlashBackColorChanged += XTabPage_FlashBackColorChanged;
        xtp.VisibleChanged += XTabPage_VisibleChanged;

        // Start animation?
        if (xtp.Image != null)
        {
            if (XImagesAnimator.CanAnimate(xtp.Image))
            {
                // Only images the animator reports as animatable are registered, so static images
                // cost no frame work.
                ImageAnimator.Add(xtp.Image);
            }
        }

        // Start flashing?
        if (xtp.FlashBackColor != Color.Empty)
        {
            // Flashing starts only when the flash color is set and differs from the back color,
            // since an equal color would show no change.
            if (xtp.FlashBackColor != xtp.BackColor)
            {
                Flasher.Add(xtp);
            }
        }

        // Raise base method
        base.OnControlAdded(e);

        if (newTabButtonVisible && xtp.TabPageType != XTabPageType.NewTabButton)
        {
            XTabPage xtpNtb = GetNewTabButton();

            if (xtpNtb != null)
            {
                try
                {
                    inInsertTabButton = true;

                    // Removing and re-adding the new-tab button moves it to the end of the
                    // collection, so it always stays after the real tabs. The flag makes
                    // OnControlRemoved skip its cleanup for this temporary removal.
                    tabPages.Remove(xtpNtb);
                    tabPages.Add(xtpNtb);
                }
                finally
                {
                    inInsertTabButton = false;
                }
            }
        }

        Parent?.Invalidate();
    }

    /// <summary>
    /// Raises the ControlRemoved event.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains event data
    /// </param>
    protected override void OnControlRemoved(ControlEventArgs e)
    {
        // Set only while the new-tab button is moved to the end in OnControlAdded; the page is
        // added back at once, so events, selection and firstVisibleTab must stay as they are.
        if (inInsertTabButton)
        {
            return;
        }

        XTabPage xtp = e.Control as XTabPage;

        if (xtp == null)
        {
            return;
        }

        // Remove events
        xtp.ImageChanging -= XTabPage_ImageChanging;
        xtp.ImageChanged -= XTabPage_ImageChanged;
        xtp.HotImageChanging -= XTabPage_HotImageChanging;
        xtp.HotImageChanged -= XTabPage_HotImageChanged;
        xtp.FlashBackColorChanged -= XTabPage_FlashBackColorChanged;
        xtp.VisibleChanged -= XTabPage_VisibleChanged;

        // Stop flashing/animating images
        if (flashingPages != null)
        {
            // Removed pages stop flashing and animating, so no timer keeps a reference to them.
            flashingPages.Remove(xtp);
        }

        if (xtp.Image != null && animateImages != null)
        {
            animateImages.Remove(xtp.Image);
        }

        if (firstVisibleTab != null)
        {
            if (firstVisibleTab == e.Control)
            {
                if (Controls.Count == 0)
                {
                    firstVisibleTab = null;
                }
                else
                {
                    // TabInfo.Index still holds the removed page's old position, so the tab just
                    // before it becomes the first shown tab; at position 0 the new element at 0 is
                    // taken.
                    int index = ((XTabPage)e.Control).TabInfo.Index;

                    if (index == 0)
                    {
                        firstVisibleTab = tabPages[0];
                    }
                    else
                    {
                        firstVisibleTab = tabPages[index - 1];
                    }
                }
            }
        }

        if (selectedTab == e.Control)
        {
            if (Controls.Count == 0)
            {
                SelectedTab = null;
            }
            else
            {
                // Selection moves to the tab that now sits at the removed position, or to the
                // previous one when the removed tab was the last.
                int index = ((XTabPage)e.Control).TabInfo.Index;

                if (index == 0)
                {
                    SelectedTab = tabPages[0];
                }
                else if (index >= tabPages.Count)
                {
                    SelectedTab = tabPages[index - 1];
                }
                else
                {
                    SelectedTab = tabPages[index];
                }
            }
        }

        // Clears the hover reference so the removed page is not drawn as hot.
        if (xtp == mouseOverTab)
        {
            mouseOverTab = null;
        }

        if (xtp.TabPageType == XTabPageType.NewTabButton && newTabButtonVisible)
        { // Update new tab buttons x location
            // Posted to the current synchronization context, so the button locations are updated
            // after this removal has finished rather than during it.
            SendOrPostCallback parentEventFireAction = new SendOrPostCallback(UpdateNewTabButtonsLocationsCallback);

            AsyncOperation async = AsyncOperationManager.CreateOperation(null);

            async.Post(parentEventFireAction, null);
        }

        UpdateMaxTabsRow();
        InvalidateTabs(true);

        base.OnControlRemoved(e);
    }

    /// <summary>
    /// Raises the HotTabBackColorChanged event.
    /// </summary>
    protected virtual void OnHotTabBackColorChanged()
    {
        EventHandler handler = HotTabBackColorChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the TabForeColorChanged event.
    /// </summary>
    protected virtual void OnTabForeColorChanged()
    {
        EventHandler handler = TabForeColorChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the TabBackColorChanged event.
    /// </summary>
    protected virtual void OnTabBackColorChanged()
    {
        EventHandler handler = TabBackColorChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the HotTabForeColorChanged event.
    /// </summary>
    protected virtual void OnHotTabForeColorChanged()
    {
        EventHandler handler = HotTabForeColorChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the HotTabInflateChanged event.
    /// </summary>
    protected virtual void OnHotTabInflateChanged()
    {
        EventHandler handler = HotTabInflateChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the SelectedTabInflateChanged event.
    /// </summary>
    protected virtual void OnSelectedTabInflateChanged()
    {
        EventHandler handler = SelectedTabInflateChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the SpaceBeetweenTabsChanged event.
    /// </summary>
    protected virtual void OnSpaceBeetweenTabsChanged()
    {
        EventHandler handler = SpaceBeetweenTabsChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the ThemeChanged property.
    /// </summary>
    protected virtual void OnThemeChanged()
    {
        EventHandler handler = ThemeChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the TabPaddingChanged property.
    /// </summary>
    protected virtual void OnTabPaddingChanged()
    {
        EventHandler handler = TabPaddingChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the TabMarginChanged property.
    /// </summary>
    protected virtual void OnTabMarginChanged()
    {
        EventHandler handler = TabMarginChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the TabMaxTextWidthChanged property.
    /// </summary>
    protected virtual void OnTabMaxTextWidthChanged()
    {
        EventHandler handler = TabMaxTextWidthChanged;

        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises the OnScaleControl event.
    /// </summary>
    /// <param name="factor">
    /// Factor by which to scale
    /// </param>
    /// <param name="specified">
    /// Scale specification
    /// </param>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        base.ScaleControl(factor, specified);

        // Scaling applies only when the width factor changes, so repeated calls with the same
        // factor do not scale the close button size and padding again. Only the width factor is
        // compared.
        if(factor.Width == lastWidthScaleFactor)
        {
            return;
        }

        lastWidthScaleFactor = factor.Width;

        // Scale close button size
        closeButtonSize = new Size(
            (int)(closeButtonSize.Width * factor.Width),
            (int)(closeButtonSize.Height * factor.Height));

        // Scale shared padding
        sharedPadding = new Padding(
            (int)(sharedPadding.Left * factor.Width),
            (int)(sharedPadding.Top * factor.Height),
            (int)(sharedPadding.Right * factor.Width),
            (int)(sharedPadding.Bottom * factor.Height));

        // Update MaxTextWidths
        UpdateTabMaxTextWidths();
        // Text widths are updated first because the tab recalculation in RefreshTabs depends on
        // them.
        RefreshTabs(true);

        if (Overflow)
        {
            firstTabCalculations.OnClientSizeChanged(EventArgs.Empty);
        }

        // Raise TabPaddingChanged
        OnTabPaddingChanged();
    }

    /// <summary>
    /// Raises the ClientSizeChanged event.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains event data
    /// </param>
    protected override void OnClientSizeChanged(EventArgs e)
    {
        base.OnClientSizeChanged(e);

        if (IsDisposed)
        {
            return;
        }

        if (!Created)
        {
            return;
        }

        // While pages are hidden for a tab change only the row count and layout are updated;
        // otherwise the page bounds follow the new size.
        if (hideTabPagesForTabChanging)
        {
            UpdateMaxTabsRow();
            PerformLayout();
        }
        else
        {
            if (Overflow)
            {
                firstTabCalculations.OnClientSizeChanged(e);
            }

            UpdateTabPagesBounds();
        }

        // Force redraw
        Invalidate(false);
    }

    /// <summary>
    /// Raises the FontChanged event.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains event data
    /// </param>
    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        UpdateTabMaxTextWidths();

        if (IsDisposed || !Created)
        {
            return;
        }

        if (firstTabCalculations != null)
        {
            firstTabCalculations.OnClientSizeChanged(EventArgs.Empty);
        }

        RefreshTabs(true);
    }

    /// <summary>
    /// Raises the PaddingChanged event.
    /// </summary>
    /// <param name="e">
    /// An EventArgs that contains event data
    /// </param>
    protected override void OnPaddingChanged(EventArgs e)
    {
        base.OnPaddingChanged(e);

        if (IsDisposed)
        {
            return;
        }

        if (!Created)
        {
            return;
        }

        firstTabCalculations?.OnClientSizeChanged(EventArgs.Empty);

        RefreshTabs(true);
    }

    /// <summary>
    /// Recreates the control's handle.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    protected void RecreateHandle()
    {
        // The pages and selection are cached before the collection is cleared, because recreating
        // the handle would otherwise lose them; they are added back in the same order and the old
        // index is restored.
        int selectedIndex = SelectedIndex;
        XTabPage[] cache = TabPages.ToArray();

        // Clear
        tabPages.Clear();

        base.RecreateHandle();

        for (int i = 0; i < cache.Length; i++)
        {
            TabPages.Add(cache[i]);
        }

        SelectedIndex = selectedIndex;
    }

    /// <summary>
    /// Determines whether a character is a mnemonic of XTabControl.
    /// </summary>
    /// <param name="charCode">
    /// The character to test
    /// </param>
    /// <returns>
    /// True if charCode is a mnemonic; otherwise, False
    /// </returns>
    protected override bool ProcessMnemonic(char charCode)
    {
        if (useMnemonics && Enabled && tabPages != null)
        {
            foreach (XTabPage page in tabPages)
            {
                // The selected page is skipped, so its mnemonic does not select it again and the
                // key goes on to the base handling.
                if (page != SelectedTab && Control.IsMnemonic(charCode, page.Text))
                {
                    SelectedTab = page;

                    return true;
                }
            }
        }

        return base.ProcessMnemonic(charCode);
    }

    /// <summary>
    /// Checks whether all letters of a mnemonic should be underlined.
    /// </summary>
    /// <param name="e">
    /// An UICuesEventArgs that contains event data
    /// </param>
    protected override void OnChangeUICues(UICuesEventArgs e)
    {
        base.OnChangeUICues(e);

        if (!useMnemonics)
        {
            return;
        }

        // The hotkey prefix is shown only while Alt is held when UI cues change.
        if ((ModifierKeys & Keys.Alt) == 0)
        {
            return;
        }

        stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
    }

    /// <summary>
    /// Determines if key should be considered as input key from within this control.
    /// </summary>
    /// <param name="keyData">
    /// Key to test
    /// </param>
    /// <returns>
    /// True if keyData has to be considered as input key; otherwise, False
    /// </returns>
    protected override bool IsInputKey(Keys keyData)
    {
        // Consider cursor keys for moving the focus between the tabs
        if (((int)keyData & (int)Keys.Left) == (int)Keys.Left ||
            ((int)keyData & (int)Keys.Right) == (int)Keys.Right)
        {
            return true;
        }

        return base.IsInputKey(keyData);
    }

    /// <summary>
    /// Raises the KeyDown event.
    /// </summary>
    /// <param name="e">
    /// An KeyEventArgs that contains event data
    /// </param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        ProcessShortcuts(e);
    }

    /// <summary>
    /// Processes shortcut keys.
    /// (Shortcuts - Ctrl+Tab: Select Next, Ctrl+Shift+Tab: Select Previous).
    /// </summary>
    /// <param name="e">
    /// An KeyEventArgs that contains event data
    /// </param>
    protected virtual void ProcessShortcuts(KeyEventArgs e)
    {
        try
        {
            int newIndex = -1;

            if (e.KeyCode == Keys.Right)
            {
                // Ctrl with an arrow scrolls the tab strip without changing the selection.
                if (e.Control)
                {
                    ScrollRight();

                    return;
                }

                newIndex = NextSelectableTab(SelectedIndex);
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (e.Control)
                {
                    ScrollLeft();

                    return;
                }

                newIndex = PreviousSelectableTab(SelectedIndex);
            }
            else if (e.KeyCode == Keys.Tab && e.Control && tabPages.CountAll > 1)
            {
                if (!e.Shift)
                {
                    newIndex = NextSelectableTab(tabPages.IndexOf(selectedTab));

                    // Ctrl+Tab wraps: when no next tab can be selected it goes to the first tab,
                    // and Ctrl+Shift+Tab goes to the last.
                    if (newIndex == -1)
                    {
                        newIndex = 0;
                    }
                }
                else
                {
                    newIndex = PreviousSelectableTab(tabPages.IndexOf(selectedTab));

                    if (newIndex == -1)
                    {
                        newIndex = tabPages.Count - 1;
                    }
                }
            }

            if (newIndex >= 0)
            {
                SelectedIndex = newIndex;

                // The key press is consumed only when the selection actually changes.
                e.SuppressKeyPress = true;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// When overridden in a derived class, paints the background of the control. The control's window handle must be valid before calling this method.
    /// </summary>
    /// <param name="e">
    /// An PaintEventArgs that contains event data
    /// </param>
    protected override void OnPaint(PaintEventArgs e)
    {
        if (IsDisposed || !Created || !Visible)
        {
            return;
        }

        // Nothing is drawn while either client dimension is zero.
        if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
        {
            return;
        }

        try
        {
            // The theme draws the whole content first, then the base paint raises the Paint event
            // on top of it.
            tabTheme!.PaintContent(e);

            base.OnPaint(e);
        }
        catch (Exception)
        {
        }
    }

    #endregion
}

#endregion
