using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Text;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Tab control similar to the tab controls in web browsers. Supports scroll buttons, customized with themes and lots of additional features.
    /// </summary>
    public partial class XTabControl : Control
    {
        #region Mouse events

        /// <summary>
        /// Raises the OnMouseDown event.
        /// </summary>
        /// <param name="e">An MouseEventArgs containing in Location the position of the click.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Every mouse handler swallows exceptions, so a failing handler or hit test never
            // reaches the message loop. The finally block still moves focus to the control.
            try
            {
                base.OnMouseDown(e);
                // Clearing the pressed-close state on every press means a close is only armed by a
                // press that lands on the hovered close button.
                isCloseButtonVisible = false;
                if (e.Button != MouseButtons.Left)
                {
                    return;
                }
                // Presses below the tab strip belong to page content and never change the
                // selection.
                if (e.Y >= tabAreaBottom)
                {
                    return;
                }
                // Scroll buttons get the first chance at the press. If they handle it, no tab is
                // hit-tested.
                if (overflow && scrollButtons.OnMouseDown(e))
                {
                    return;
                }
                XTabPage hitTest = GetHitTest(e.Location);
                if (hitTest != null)
                {
                    // A press on the hovered close button arms the close and does not select the
                    // tab. The close itself happens in OnMouseClick.
                    if (isCloseButtonVisible == false && hitTest == tabPageOnCloseButton)
                    {
                        isCloseButtonVisible = true;
                        InvalidateTabs(false);
                        return;
                    }
                    if (hitTest.TabPageType == XTabPageType.Normal && hitTest.Enabled && hitTest.Selectable)
                    {
                        // Selection goes through the cancelable Changing notification. A handler
                        // can refuse it, and the current tab then stays selected.
                        if (OnTabPageSelectedIndexChanging(hitTest))
                        {
                            SelectedTab = hitTest;
                        }
                        return;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Focus();
            }
        }

        /// <summary>
        /// Raises the OnMouseUp event.
        /// </summary>
        /// <param name="e">An MouseEventArgs containing in Location the position of the click.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the mouse always disarms a pressed close button and redraws, whether or
            // not the click completed.
            base.OnMouseUp(e);
            try
            {
                if (overflow)
                {
                    scrollButtons.OnMouseUp(e);
                }
                if (isCloseButtonVisible)
                {
                    isCloseButtonVisible = false;
                    InvalidateTabs(false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises the OnMouseClick event.
        /// </summary>
        /// <param name="e">An MouseEventArgs containing in Location the position of the click.</param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            try
            {
                if (!Enabled)
                {
                    return;
                }

                XTabPage tab = GetHitTest(e.Location);
                if (tab == null || tab.Enabled == false)
                {
                    return;
                }

                // Closing requires both a press armed on the close button and a click on the same
                // tab. Handlers may cancel it. In design mode the tab is never removed.
                if (isCloseButtonVisible && tab == tabPageOnCloseButton)
                {
                    bool cancel = false;
                    if (TabCloseButtonClick != null)
                    {
                        XTabCloseButtonClickCancelEventArgs c = new XTabCloseButtonClickCancelEventArgs(tab, e);
                        TabCloseButtonClick(this, c);
                        cancel = c.Cancel;
                    }
                    if (!cancel && !DesignMode)
                    {
                        tabPages.Remove(tab);
                        return;
                    }
                }
                else
                {
                    if (tab.TabPageType == XTabPageType.NewTabButton)
                    {
                        if (NewTabButtonClick != null)
                        {
                            NewTabButtonClick(this, new XTabClickEventArgs(tab, e));
                        }
                    }
                    else
                    {
                        if (TabMouseClick != null)
                        {
                            TabMouseClick(this, new XTabClickEventArgs(tab, e));
                        }
                    }
                    // The context menu only appears when the pointer is not over a close button.
                    // The tab's own menu wins over the control-wide menu. The tab is stored in Tag
                    // so that menu handlers can tell which tab was clicked.
                    if (e.Button == MouseButtons.Right && tabPageOnCloseButton == null)
                    {
                        //Show the context menu
                        if (tab.TabContextMenuStrip != null)
                        {
                            tab.TabContextMenuStrip.Tag = tab;
                            tab.TabContextMenuStrip.Show(this, e.Location);
                            return;
                        }
                        else if (contextMenuStrip != null)
                        {
                            contextMenuStrip.Tag = tab;
                            ((ToolStripDropDown)contextMenuStrip).Show(this, e.Location);
                            return;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises the OnMouseDoubleClick event.
        /// </summary>
        /// <param name="e">An MouseEventArgs containing in Location the position of the click.</param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            try
            {
                XTabPage tab = GetHitTest(e.Location);
                if (tab == null)
                {
                    return;
                }

                if (tab.TabPageType != XTabPageType.NewTabButton)
                {
                    if (TabMouseDoubleClick != null)
                    {
                        TabMouseDoubleClick(this, new XTabClickEventArgs(tab, e));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises the OnMouseMove event.
        /// </summary>
        /// <param name="e">An MouseEventArgs containing the Location of the mouse.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                base.OnMouseMove(e);

                bool overflowBtnWasAffected = false;
                // Scroll buttons that consume the move block the hover and close-button tracking
                // for tabs, so only one hot element shows at a time.
                if (Overflow)
                {
                    overflowBtnWasAffected = scrollButtons.OnMouseMove(e);
                }

                XTabPage hitTest = GetHitTest(e.Location);
                bool redraw = false;

                if (overflowBtnWasAffected == false)
                {
                    if (hitTest != null && hitTest.Selectable)
                    {
                        // With FollowMouse, hovering selects the tab, except in the designer,
                        // where it would make editing impossible.
                        if (FollowMouse && DesignMode == false)
                        {
                            SelectedTab = hitTest;
                        }
                        else if (hotTabBackColor != Color.Empty || hotTabForeColor != Color.Empty)
                        {
                            if (hoveredPage != hitTest)
                            {
                                hoveredPage = hitTest;
                                redraw = true;
                            }
                        }
                        else if (hoveredPage != null)
                        {
                            hoveredPage = null;
                            redraw = true;
                        }
                    }
                }

                bool noTabOnCloseButton = true;
                if (overflowBtnWasAffected == false)
                {
                    // A tab's close button only counts as hovered when close buttons are
                    // positioned in tabs and are visible for that tab.
                    if (hitTest != null && CloseButtonIsVisible(hitTest) && (closeButtonPositions & XTabCloseButtonPositions.InTabs) != 0)
                    {
                        if (TabTheme.GetCloseButtonRectangle(hitTest).Contains(e.Location))
                        {
                            tabPageOnCloseButton = hitTest;
                            noTabOnCloseButton = false;
                            redraw = true;
                        }
                    }
                }

                if (noTabOnCloseButton)
                {
                    if (tabPageOnCloseButton != null)
                    {
                        tabPageOnCloseButton = null;
                        redraw = true;
                    }
                }

                if (redraw)
                {
                    InvalidateTabs(false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises the OnMouseLeave event.
        /// </summary>
        /// <param name="e">An EventArgs.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                base.OnMouseLeave(e);
                if (overflow)
                {
                    scrollButtons.OnMouseLeave(e);
                }

                if (hoveredPage != null)
                {
                    hoveredPage = null;
                    InvalidateTabs(false);
                }
                // The close-button hover is cleared without a repaint here, because the hover
                // reset above already repaints when a hot colour is in use.
                if (tabPageOnCloseButton != null)
                {
                    tabPageOnCloseButton = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises the OnMouseCaptureChanged event.
        /// </summary>
        /// <param name="e">An EventArgs.</param>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            try
            {
                base.OnMouseCaptureChanged(e);
                if (overflow)
                {
                    scrollButtons.OnMouseCaptureChanged(e);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Various methods

        /// <summary>
        /// Releases all resources used by this XTabControl.
        /// </summary>
        /// <param name="disposing">A boolean to know if it's called manually.</param>
        protected override void Dispose(bool disposing)
        {
            // Events are detached before the image animator and the flasher are disposed, so late
            // frame or colour callbacks cannot reach a disposed control. base.Dispose runs even if
            // cleanup throws.
            try
            {
                if (disposing)
                {
                    lastSelectedTabPage = null;
                    selectedTab = null;
                    firstVisibleTab = null;
                    hoveredPage = null;
                    tabPageOnCloseButton = null;

                    if (tabTheme != null)
                    {
                        // The theme's back-reference is cleared so that the theme no longer points
                        // at this control.
                        tabTheme.Owner = null;
                        tabTheme = null;
                    }

                    if (imagesAnimator != null)
                    {
                        imagesAnimator.FrameChanged -= new EventHandler(Images_FrameChanged);
                        imagesAnimator.Dispose();
                        imagesAnimator = null;
                    }

                    if (tabFlasher != null)
                    {
                        tabFlasher.ColorsChanged -= Flasher_ColorsChanged;
                        tabFlasher.Dispose();
                        tabFlasher = null;
                    }

                    UnHandleTabProperties();
                    UnhandleFont();
                    rowOrder.Clear();

                    if (stringFormat != null)
                    {
                        stringFormat.Dispose();
                        stringFormat = null;
                    }

                    if (selectedTabFont != null)
                    {
                        selectedTabFont.Dispose();
                        selectedTabFont = null;
                    }

                    if (borderPen != null)
                    {
                        borderPen.Dispose();
                        borderPen = null;
                    }

                    if (scrollButtons != null)
                    {
                        scrollButtons.Dispose();
                        scrollButtons = null;
                    }
                }
            }
            catch
            {
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Raises the OnCreateControl event.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            try
            {
                // Parent handling waits until control creation, when the parent is known.
                if (useMnemonic)
                {
                    HandleParent();
                }
                // The font must be chosen before RefreshTabs, because the tab layout measures text
                // with it.
                ChooseTabsFont();
                RefreshTabs(true);
                if (Overflow)
                {
                    scrollButtons.OnCreateControl();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises the OnEnabledChanged event.
        /// </summary>
        /// <param name="e">An EventArgs.</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            try
            {
                // Hover is reset, and animation and flashing follow the enabled state, so a
                // disabled control stops redrawing for them.
                hoveredPage = null;
                if (imagesAnimator != null)
                {
                    imagesAnimator.Enabled = Enabled;
                }
                if (tabFlasher != null)
                {
                    tabFlasher.Enabled = Enabled;
                }
            }
            catch
            {
            }
            base.OnEnabledChanged(e);
        }

        #endregion

        #region ShouldSerialize

        /// <summary>
        /// If it returns True, the designer will serialize the TabPadding property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeTabPadding()
        {
            return !tabPadding.Equals(tabTheme.DefaultTabPadding);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the TabMargin property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeTabMargin()
        {
            return !tabMargin.Equals(tabTheme.DefaultTabMargin);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the TabMaxTextWidth property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeTabMaxTextWidth()
        {
            return tabMaxTextWidth != tabTheme.DefaultTabMaxTextWidth;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the CloseButtonPositions property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeCloseButtonPositions()
        {
            return closeButtonPositions != tabTheme.DefaultCloseButtonPositions;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the CloseButtonImage property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeCloseButtonImage()
        {
            return closeButtonImage != tabTheme.DefaultCloseButtonImage;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the CloseButtonImageForSelectedTab property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeCloseButtonImageForSelectedTab()
        {
            return closeButtonImageForSelectedTab != tabTheme.DefaultCloseButtonImageForSelectedTab;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the CloseButtonHotImage property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeCloseButtonHotImage()
        {
            return !object.Equals(closeButtonHotImage, tabTheme.DefaultCloseButtonHotImage);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the CloseButtonPressedImage property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeCloseButtonPressedImage()
        {
            return !object.Equals(closeButtonPressedImage, tabTheme.DefaultCloseButtonPressedImage);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the NewTabButtonVisible property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeNewTabButtonVisible()
        {
            return newTabButtonVisible != tabTheme.DefaultNewTabButtonVisible;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the NewTabButtonWidth property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeNewTabButtonWidth()
        {
            return newTabButtonWidth != tabTheme.DefaultNewTabButtonWidth;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the NewTabButtonImage property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeNewTabButtonImage()
        {
            return newTabButtonImage != tabTheme.DefaultNewTabButtonImage;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the NewTabButtonHotImage property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeNewTabButtonHotImage()
        {
            return newTabButtonHotImage != tabTheme.DefaultNewTabButtonHotImage;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the MinItemSize property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeMinItemSize()
        {
            return !minItemSize.Equals(tabTheme.DefaultMinItemSize);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the SelectedTabFont property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeSelectedTabFont()
        {
            return !object.Equals(selectedTabFont, tabTheme.DefaultSelectedTabFont);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the ItemSize property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected virtual bool ShouldSerializeItemSize()
        {
            return !itemSize.Equals(tabTheme.DefaultItemSize);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the ScrollButtonType property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeScrollButtonType()
        {
            return ScrollButtonType != tabTheme.DefaultScrollButtonType;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the HotTabInflate property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeHotTabInflate()
        {
            return !HotTabInflate.Equals(tabTheme.DefaultHotTabInflate);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the SelectedTabInflate property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeSelectedTabInflate()
        {
            return !SelectedTabInflate.Equals(tabTheme.DefaultSelectedTabInflate);
        }

        /// <summary>
        /// If it returns True, the designer will serialize the SpaceBetweenTabs property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeSpaceBetweenTabs()
        {
            return SpaceBetweenTabs != tabTheme.DefaultSpaceBetweenTabs;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the TabForeColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeTabForeColor()
        {
            return TabForeColor != tabTheme.DefaultTabForeColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the HotTabForeColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeHotTabForeColor()
        {
            return HotTabForeColor != tabTheme.DefaultHotTabForeColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the HotTabBackColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeHotTabBackColor()
        {
            return HotTabBackColor != tabTheme.DefaultHotTabBackColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the BackColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeBackColor()
        {
            return BackColor != tabTheme.DefaultBackColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the TabBackColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeTabBackColor()
        {
            return TabBackColor != tabTheme.DefaultTabBackColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the SizeMode property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeSizeMode()
        {
            return SizeMode != tabTheme.DefaultSizeMode;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the Multiline property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeMultiline()
        {
            return Multiline != tabTheme.DefaultMultiline;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the SelectedTabBackColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeSelectedTabBackColor()
        {
            return SelectedTabBackColor != tabTheme.DefaultSelectedTabBackColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the SelectedTabForeColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeSelectedTabForeColor()
        {
            return SelectedTabForeColor != tabTheme.DefaultSelectedTabForeColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the TabPageBackColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeTabPageBackColor()
        {
            return TabPageBackColor != tabTheme.DefaultTabPageBackColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the ForeColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeForeColor()
        {
            // An empty ForeColor counts as unset and is not written even when the theme default
            // differs.
            return ForeColor != Color.Empty && ForeColor != tabTheme.DefaultForeColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the BorderColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeBorderColor()
        {
            return BorderColor != tabTheme.DefaultBorderColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the BorderTabTopRadius property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeBorderTabTopRadius()
        {
            return BorderTabTopRadius != tabTheme.DefaultBorderTabTopRadius;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the PanelsDefaultTitleBarBackColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializePanelsDefaultTitleBarBackColor()
        {
            return PanelsDefaultTitleBarBackColor != tabTheme.DefaultPanelsDefaultTitleBarBackColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the PanelsDefaultTitleBarForeColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializePanelsDefaultTitleBarForeColor()
        {
            return PanelsDefaultTitleBarForeColor != tabTheme.DefaultPanelsDefaultTitleBarForeColor;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the BorderRadius property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeBorderRadius()
        {
            return BorderRadius != tabTheme.DefaultBorderRadius;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the CloseButtonVisibleType property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeCloseButtonVisibleType()
        {
            return CloseButtonVisibleType != tabTheme.DefaultCloseButtonVisibleType;
        }

        /// <summary>
        /// If it returns True, the designer will serialize the ScrollButtonBackColor property.
        /// </summary>
        /// <returns>A Boolean value.</returns>
        protected bool ShouldSerializeScrollButtonBackColor()
        {
            return ScrollButtonBackColor != tabTheme.DefaultScrollButtonBackColor;
        }

        #endregion

        #region Private Methods

        #region ImagesCollection

        /// <summary>
        /// Before an image is replaced, the outgoing one is removed from the animator so that its
        /// frames stop raising redraws.
        /// </summary>
        private void TabsImageChanging(object sender, CancelEventArgs e)
        {
            XTabPage tabPage = (XTabPage)sender;
            if (tabPage.Image != null)
            {
                if (imagesAnimator != null)
                {
                    imagesAnimator.Remove(tabPage.Image);
                }
            }
        }

        private void TabsImageChanged(object sender, EventArgs e)
        {
            XTabPage tabPage = (XTabPage)sender;
            if (tabPage.Image != null)
            {
                // Only images that can animate are registered with the animator. Afterwards the
                // layout is recalculated, because the new image may change the tab width.
                if (XImagesAnimator.CanAnimate(tabPage.Image))
                {                        
                    ImageAnimator.Add(tabPage.Image);
                }                    
            }
            RefreshTabs(true);
        }

        private void TabsHotImageChanging(object sender, CancelEventArgs e)
        {
            XTabPage tabPage = (XTabPage)sender;
            if (tabPage.HotImage != null)
            {
                if (imagesAnimator != null)
                {
                    imagesAnimator.Remove(tabPage.HotImage);
                }
            }
        }

        private void TabsHotImageChanged(object sender, EventArgs e)
        {
            XTabPage tabPage = (XTabPage)sender;
            if (tabPage.HotImage != null)
            {
                if (XImagesAnimator.CanAnimate(tabPage.HotImage))
                {
                    ImageAnimator.Add(tabPage.HotImage);
                }
            }
            RefreshTabs(true);
        }

        #endregion

        private void TabsFlashColorChanged(object sender, EventArgs e)
        {
            XTabPage tabPage = (XTabPage)sender;
            // A tab flashes only when its flash colour is set and differs from its back colour.
            // Otherwise it is removed from the flasher.
            if (tabPage.FlashBackColor == Color.Empty)
            {
                if (tabFlasher != null)
                {
                    tabFlasher.Remove(tabPage);
                }
            }
            else
            {
                if (tabPage.FlashBackColor != tabPage.BackColor)
                {
                    Flasher.Add(tabPage);
                }
                else
                {
                    if (tabFlasher != null)
                    {
                        tabFlasher.Remove(tabPage);
                    }
                }
            }
        }

        /// <summary>
        /// Frame callbacks can arrive after disposal, so they are ignored then.
        /// </summary>
        private void Images_FrameChanged(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            InvalidateTabs(false);
        }

        private void Flasher_ColorsChanged(object sender, EventArgs e)
        {
            InvalidateTabs(false);
        }

        private void TabPage_PropertyChanged(object sender, EventArgs e)
        {
            RefreshTabs(true);
        }

        private void HandleAppearance(XTabAppearance newAppearance, bool calledFromConstructor)
        {
            // Re-selecting the current appearance is a no-op once a theme exists. The first call
            // still creates one.
            if (appearance == newAppearance && tabTheme != null)
            {
                return;
            }
            appearance = newAppearance;
            if (tabTheme != null)
            {
                tabTheme.Owner = null;
            }
            switch (newAppearance)
            {
                case XTabAppearance.XP:
                    {
                        tabTheme = new XTabThemeXP();
                        break;
                    }
                case XTabAppearance.IE8:
                    {
                        tabTheme = new XTabThemeIE8();
                        break;
                    }
                case XTabAppearance.FF35:
                    {
                        tabTheme = new XTabThemeFF35();
                        break;
                    }
                case XTabAppearance.VS2008:
                    {
                        tabTheme = new XTabThemeVS2008();
                        break;
                    }
                case XTabAppearance.Ribbon:
                    {
                        tabTheme = new XTabThemeRibbon();
                        break;
                    }
                // Unknown values fall back to the base theme, and the stored appearance is
                // normalised to Default to match.
                case XTabAppearance.Default:
                default:
                    {
                        tabTheme = new XTabThemeBase();
                        appearance = XTabAppearance.Default;
                        break;
                    }
            }
            tabTheme.Owner = this;
            // Outside the constructor, a theme switch resets all properties to the new theme's
            // defaults and repaints if the handle exists. The theme change is raised even on a
            // disposed control.
            if (!calledFromConstructor)
            {
                if (!IsDisposed)
                {
                    ResetAllPropertiesToDefault();
                    if (Created)
                    {
                        Invalidate(true);
                    }
                }
                OnThemeChanged();
            }
        }

        /// <summary>
        /// The new-tab button is itself a tab page of type NewTabButton, added to the tab
        /// collection. CalculateTabs gives it the configured width instead of a measured one.
        /// </summary>
        private void MakeNewTabAddingButton()
        {
            XTabPage tabPage = new XTabPage(XTabPageType.NewTabButton);
            if (newTabButtonImage != null)
            {
                tabPage.Image = newTabButtonImage;
            }
            if (newTabButtonHotImage != null)
            {
                tabPage.HotImage = newTabButtonHotImage;
            }
            tabPages.Add(tabPage);
        }

        /// <summary>
        /// Owns the Graphics object it creates and disposes it even if the layout throws.
        /// </summary>
        private void CalculateTabs()
        {
            Graphics g = CreateGraphics();
            try
            {
                CalculateTabs(g);
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }
            }
        }

        /// <summary>
        /// Lays out every tab in child-control order, starting at the padding plus offset. It
        /// stores each tab's absolute rectangle and row, and tabAreaBottom becomes the bottom of
        /// the last tab placed. When tabs cannot be shown, tabAreaBottom is 0, and mouse presses
        /// are then ignored everywhere, because OnMouseDown drops any press at or below
        /// tabAreaBottom.
        /// </summary>
        private void CalculateTabs(Graphics g)
        {
            if (CanShowTabs() == false)
            {
                tabAreaBottom = 0;
                return;
            }

            Point tabPosition = new Point(tabPadding.Left + selectedTabInflate.Width, tabPadding.Top + selectedTabInflate.Height);
            int row = 0;
            if (Controls.Count == 0)
            {
                tabAreaBottom = 0;
            }
            int tabHeight = TabHeight;
            int tabIndex = -1;
            foreach (XTabPage tabPage in Controls)
            {
                tabIndex++;
                if (rowOrder.Count <= row)
                {
                    rowOrder.Add(row);
                }
                //calculate mesurements
                XTabInfo tabInfo = tabPage.TabInfo;
                tabInfo.Index = tabIndex;
                // The order matters: each rectangle starts at the right edge of the one before it.
                // The sequence is image, then text, then right images, then close button, so the
                // close button's Right is the tab's content width.
                CalculateTabImageRectangle(tabPage);
                CalculateTabTextRectangle(g, tabPage);
                CalculateTabRightImageRectangle(g, tabPage);
                CalculateCloseButtonRectangle(g, tabPage);
                int calculatedWidth;
                if (tabPage.TabPageType == XTabPageType.NewTabButton)
                {
                    calculatedWidth = newTabButtonWidth;
                }
                else
                {
                    // The width is the close button's right edge plus the horizontal margin.
                    // Outside Fixed mode it is raised to at least the minimum item width. For
                    // example, a close button ending at 90 with a margin of 6 and a minimum of 120
                    // gives 120.
                    calculatedWidth = tabInfo.CloseButtonRectangle.Right + tabMargin.X;
                    if (sizeMode != TabSizeMode.Fixed)
                    {
                        calculatedWidth = Math.Max(calculatedWidth, minItemSize.Width);
                    }
                }
                tabInfo.ClientRectangleAbsolute = new Rectangle(tabPosition.X, tabPosition.Y, calculatedWidth, tabHeight);
                
                if (multiline)
                {
                    // A tab only wraps when it is not already first in its row. This keeps a
                    // single tab wider than the control from moving to a new row on every pass.
                    bool notFirstInRow = tabInfo.ClientRectangleAbsolute.Left > ClientRectangle.Left + tabPadding.Left + selectedTabInflate.Width;
                    bool reachesRightEdge = tabInfo.ClientRectangleAbsolute.Right >= ClientRectangle.Right - tabPadding.Right - selectedTabInflate.Width;
                    if ((notFirstInRow && reachesRightEdge))
                    {
                        row++;
                        if (rowOrder.Count <= row)
                        {
                            rowOrder.Add(row);
                        }
                        tabPosition = new Point(tabPadding.Left + selectedTabInflate.Width, tabPadding.Top + selectedTabInflate.Height + tabHeight * row);
                        // The tab that wraps is re-measured without the minimum item width. It can
                        // therefore come out narrower than the same tab laid out in a row.
                        tabInfo.ClientRectangleAbsolute = new Rectangle(tabPosition.X, tabPosition.Y, tabInfo.CloseButtonRectangle.Right + tabMargin.X, tabHeight);
                    }
                }
                tabInfo.Row = row;
                tabAreaBottom = tabInfo.ClientRectangleAbsolute.Bottom;
                // The next tab starts after this tab's right edge plus the spacing between tabs.
                // Wrapped tabs therefore continue on the new row from its left edge.
                tabPosition.X = tabInfo.ClientRectangleAbsolute.Right + spaceBetweenTabs;
                
            }

            if (multiline)
            {
                // Trims the row list down to the number of rows actually used. Because the list
                // holds its own indices, IndexOf(Count - 1) finds the last entry, which is then
                // removed.
                while (row < rowOrder.Count - 1)
                {
                    int lastindex = rowOrder.IndexOf(rowOrder.Count - 1);
                    rowOrder.RemoveAt(lastindex);
                }
            }
            // Scroll and new-tab buttons are placed after all tab positions are known, and only
            // then are the tabs invalidated.
            CalculateScrollButtons(false);
            CalculateNewTabButton();
            InvalidateTabs(true);
        }

        private void CalculateTabImageRectangle(XTabPage tabPage)
        {
            Image img = tabPage.Image;
            // A hot image wider than the normal image is used for sizing. This stops the tab width
            // from jumping when the tab becomes hot.
            if (img == null || (tabPage.HotImage != null && tabPage.HotImage.Width > img.Width))
            {
                img = tabPage.HotImage;
            }
            int imagesIndex = -1;
            if (img == null && imageList != null)
            {
                // Falls back to the image list only when no Image or HotImage is set and the index
                // is within range. Any other index leaves the tab without an image.
                int useIndex = tabPage.bca.bci;
                if (useIndex >= 0 && useIndex < imageList.Images.Count)
                {
                    imagesIndex = useIndex;
                }
            }
            if (img == null && imagesIndex == -1)
            {
                tabPage.TabInfo.ImageRectangle = Rectangle.Empty;
                return;
            }
            int maxHeight;
            int imgWidth;
            int imgHeight;
            if (img != null)
            {
                // Images are capped to the tab height minus the top and bottom margins, keeping
                // the aspect ratio. For example, with a cap of 16, a 32x16 image has a ratio of 2
                // and becomes 16x8.
                maxHeight = TabHeight - tabMargin.Y * 2;
                if (img.Height < maxHeight)
                {
                    imgWidth = img.Width;
                    imgHeight = img.Height;
                }
                else
                {
                    double ratio = ((double)img.Width / (double)img.Height);
                    if (ratio > 1.0)
                    {
                        imgWidth = maxHeight;
                        imgHeight = (int)(maxHeight / ratio);
                    }
                    else
                    {
                        imgWidth = (int)(maxHeight * ratio);
                        imgHeight = maxHeight;
                    }
                }
            }
            else
            {
                imgWidth = imageList.ImageSize.Width;
                imgHeight = imageList.ImageSize.Height;
            }
            // The image is centred vertically and clamped at 0, so an image taller than the tab is
            // aligned to the top instead of given a negative Y.
            tabPage.TabInfo.ImageRectangle = new Rectangle(
                tabMargin.X,
                Math.Max((int)Math.Round((TabHeight - imgHeight) / 2f), 0),
                imgWidth,
                imgHeight);
        }

        private void CalculateTabTextRectangle(Graphics g, XTabPage tabPage)
        {
            XTabInfo tabInfo = tabPage.TabInfo;
            tabInfo.TextIsWrapped = false;
            if (string.IsNullOrEmpty(tabPage.Text))
            {
                tabInfo.TextRectangle = new Rectangle(tabInfo.ImageRectangle.Right, 0, 0, 0);
                return;
            }

            SizeF textSize = g.MeasureString(tabPage.Text, tabFont, PointF.Empty, stringFormat);
            if (sizeMode == TabSizeMode.Fixed)
            {
                // Fixed mode ignores the measured text and gives the text whatever item width is
                // left after the image and two margins. For example, 100 - 20 - 2*4 = 72. If that
                // goes negative, the text is treated as empty just below.
                textSize.Width = itemSize.Width - tabInfo.ImageRectangle.Right - tabMargin.X * 2;
            }
            else if (tabMaxTextWidth >= 0)
            {
                // A negative max text width means no limit. Otherwise longer text is clipped to
                // the limit and marked as wrapped.
                if (textSize.Width > tabMaxTextWidth)
                {
                    textSize.Width = tabMaxTextWidth;
                    tabInfo.TextIsWrapped = true;
                }
            }
            if (textSize.Width < 0)
            {
                tabInfo.TextRectangle = new Rectangle(tabInfo.ImageRectangle.Right, 0, 0, 0);
                return;
            }

            textSize.Height = Math.Min(textSize.Height, TabHeight);

            // Text starts one margin after the image and is centred vertically with a 1-pixel
            // downward nudge. Its height was capped to the tab height above.
            tabInfo.TextRectangle = new Rectangle(
                tabInfo.ImageRectangle.Right + tabMargin.X,
                (int)((TabHeight - textSize.Height) / 2f) + 1,
                (int)Math.Round(textSize.Width),
                (int)Math.Round(textSize.Height)
                );
        }

        private void CalculateTabRightImageRectangle(Graphics g, XTabPage tabPage)
        {
            //calculate images if any
            XTabInfo tabInfo = tabPage.TabInfo;
            int imagesXPos;
            // On Windows, text that is not empty pulls the right images 3 pixels left, into the
            // measured text width.
            if (IsRunningOnWindows && !string.IsNullOrEmpty(tabPage.Text))
            {
                imagesXPos = tabInfo.TextRectangle.Right - 3;
                
            }
            else
            {
                imagesXPos = tabInfo.TextRectangle.Right;
            }

            if (rightImageList == null || tabPage.RightImageIndices == null || tabPage.RightImageIndices.Length == 0)
            {
                tabInfo.RightImageRectangle = new Rectangle(imagesXPos, 0, 0, 0);
                return;
            }

            // Right images sit side by side, so their total width is the image-list width times
            // the number of indices. For example, 3 indices of 16 px give 48.
            int imagesWidth = rightImageList.ImageSize.Width * tabPage.RightImageIndices.Length;
            int imagesHeight = rightImageList.ImageSize.Height;
            tabInfo.RightImageRectangle = new Rectangle(
                imagesXPos + tabMargin.X,
                (int)((TabHeight - rightImageList.ImageSize.Height) / 2f) + 2,
                imagesWidth,
                imagesHeight);
        }

        private void CalculateCloseButtonRectangle(Graphics g, XTabPage tabPage)
        {
            //if there's close button
            XTabInfo tabInfo = tabPage.TabInfo;
            int imagesRight = tabInfo.RightImageRectangle.Right;
            Size closeButtonSize = GetCloseButtonMaxSize();

            int maxWidth = sizeMode == TabSizeMode.Fixed ? itemSize.Width : minItemSize.Width;
            // With no visible close button, a zero-size rectangle is kept at the right content
            // edge. Its X is pushed out so that the tab fills the minimum (or fixed) width, and
            // CalculateTabs uses that Right as the width.
            if (closeButtonSize.Width == 0 || closeButtonSize.Height == 0 ||
                !CloseButtonIsVisible())
            {
                if (imagesRight + tabMargin.X < maxWidth)
                {
                    imagesRight = maxWidth - tabMargin.X;
                }
                tabInfo.CloseButtonRectangle = new Rectangle(imagesRight, 0, 0, 0);
                return;
            }
            imagesRight += tabMargin.X;
            // Pushes the close button right so that the tab reaches at least the minimum (or
            // fixed) item width. The button keeps two margins of room on its right.
            if (imagesRight + closeButtonSize.Width + tabMargin.X < maxWidth)
            {
                imagesRight = maxWidth - closeButtonSize.Width - tabMargin.X * 2;
            }
            tabInfo.CloseButtonRectangle = new Rectangle(
                imagesRight,
                (int)((TabHeight - closeButtonSize.Height) / 2f) + 2,
                closeButtonSize.Width,
                closeButtonSize.Height);
        }

        /// <summary>
        /// Chooses the font used for tab layout: the selected-tab font if it measures wider than
        /// the normal font, otherwise the normal font. Sizing with the wider font stops tabs from
        /// resizing when they are selected.
        /// </summary>
        private void ChooseTabsFont()
        {
            if (selectedTabFont == null)
            {
                tabFont = Font;
                return;
            }
            // Measuring needs a live handle. Before creation, the previous choice of font is kept.
            if (IsDisposed || !Created)
            {
                return;
            }
            Graphics g = CreateGraphics();
            try
            {
                SizeF normalSize = g.MeasureString("xTabPage1", Font, PointF.Empty, stringFormat);
                if (g.MeasureString("xTabPage1", selectedTabFont, PointF.Empty, stringFormat).Width > normalSize.Width)
                {
                    tabFont = selectedTabFont;
                    return;
                }
                tabFont = Font;
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }
            }
        }

        #endregion
    }
}
