namespace QuateTia.RalreTro;

#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;

#endregion

#region XTabControl Class

public partial class XTabControl : Control
{
	#region Properties

	/// <summary>Indicates if a button must be displayed for the user to be able to a new tab.</summary>
	[Description("Indicates if a button must be displayed for the user to be able to a new tab.")]
	[Category("NewTabButton")]
	public bool NewTabButtonVisible
	{
		get => newTabButtonVisible;
		set
		{
			if (newTabButtonVisible == value)
				return;

			// The button is looked up before newTabButtonVisible changes, so removal still finds it when the flag
			// is switched off.
			XTabPage newTabButton = GetNewTabButton();
			newTabButtonVisible = value;
			// Turning the flag on adds the button only if none exists, so repeated toggling never
			// creates duplicates.
			if (newTabButtonVisible && newTabButton == null)
				MakeNewTabAddingButton();
			else if (newTabButton != null)
				tabPages.Remove(newTabButton);

			RefreshTabs(true);
		}
	}


	/// <summary>Width for the button allowing the user to add a new tab.</summary>
	[Category("NewTabButton")]
	[Description("Width for the button allowing the user to add a new tab.")]
	public int NewTabButtonWidth
	{
		get => newTabButtonWidth;
		set
		{
			if (newTabButtonWidth != value)
			{
				newTabButtonWidth = value;
				RefreshTabs(true);
			}
		}
	}

	/// <summary>Image for the button allowing the user to add a new tab.</summary>
	[Description("Image for the button allowing the user to add a new tab.")]
	[Category("NewTabButton")]
	public Image NewTabButtonImage
	{
		get => newTabButtonImage;
		set
		{
			if (newTabButtonImage != value)
			{
				newTabButtonImage = value;
				if (newTabButtonVisible)
				{
					XTabPage newTabButton = GetNewTabButton();
					if (newTabButton != null)
						newTabButton.Image = newTabButtonImage;
				}
				InvalidateTabs(true);
			}
		}
	}

	/// <summary>Image when the mouse is over the button allowing the user to add a new tab.</summary>
	[Category("NewTabButton")]
	[Description("Image when the mouse is over the button allowing the user to add a new tab.")]
	public Image NewTabButtonHotImage
	{
		get => newTabButtonHotImage;
		set
		{
			if (newTabButtonHotImage != value)
			{
				newTabButtonHotImage = value;
				if (newTabButtonVisible)
				{
					XTabPage newTabButton = GetNewTabButton();
					if (newTabButton != null)
						newTabButton.HotImage = newTabButtonHotImage;
				}

				InvalidateTabs(true);
			}
		}
	}

	/// <summary>Indicating whether selected tab automaticaly displays corresponding <see cref="XTabPage"/>.</summary>
	[Description("Indicating whether selected tab automaticaly displays corresponding XTabPage.")]
	[Category("Behavior")]
	[DefaultValue(false)]
	public bool VirtualMode 
	{ 
		get => virtualMode;
		// Unlike the other setters this one is not guarded by an equality check, so setting true
		// again re-syncs page visibility with the selected page (selectedTab).
		set
		{
			virtualMode = value;
			if (virtualMode)
			{
				XTabPage visibleTabPage = GetVisibleTabPage();
				// Hides the first visible page and shows the selected one, so that in this mode
				// only the selected page is shown.
				if (visibleTabPage != selectedTab)
				{
					if (visibleTabPage != null)
						visibleTabPage.Visible = false;

					if (selectedTab != null)
						selectedTab.Visible = true;
				}
			}
		}
	}

	/// <summary>Indicates where the scroll buttons must be displayed. Used only when Multiline property is false.</summary>
	[Category("Behavior")]
	[Description("Indicates where the scroll buttons must be displayed. Used only when Multiline property is false.")]
	public XTabScrollButtonType ScrollButtonType
	{
		get => scrollButtons.ButtonType;
		set
		{
			// The null check lets the first assignment build a button set before scrollButtons exists. The
			// getter alone would throw when scrollButtons is null.
			if (scrollButtons == null || value != scrollButtons.ButtonType)
			{
				if (value == XTabScrollButtonType.Custom)
					throw new NotSupportedException();
				else
				{
					switch (value)
					{
						case XTabScrollButtonType.BothOnTheRight:
							ScrollButton = new XTabScrollButtonsBothOnTheRight();
							break;
						case XTabScrollButtonType.LeftAndRight:
							ScrollButton = new XTabScrollButtonsLeftAndRight();
							break;
						case XTabScrollButtonType.Custom:
							throw new NotSupportedException();
						default:
							throw new ArgumentOutOfRangeException(nameof(value));
					}
				}
			}
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public XTabScrollButtonsBase ScrollButton
	{
		get => scrollButtons;
		set
		{
			// Assigning the same instance is ignored. A new one disposes the previous set, takes
			// ownership, and clears the overflow flag until RefreshTabs recomputes the layout.
			if (value != scrollButtons)
			{
				if (value == null)
					throw new ArgumentNullException(nameof(value));

				if (scrollButtons != null)
					scrollButtons.Dispose();

				scrollButtons = value;
				scrollButtons.Owner = this;
				overflow = false;
				RefreshTabs(true);
			}
		}
	}

	/// <summary>Back color for the scroll button. If set to Transparent, TabBackColor is used.</summary>
	[Description("Back color for the scroll button. If set to Transparent, TabBackColor is used.")]
	[Category("AppearanceForTabs")]
	public Color ScrollButtonBackColor
	{
		get => scrollButtonsColor;
		set
		{
			if (!(scrollButtonsColor == value))
			{
				scrollButtonsColor = value;
				InvalidateTabs(false);
			}
		}
	}

	[Browsable(false)]
	public bool CloseButtonIsPressed
	{
		get => isCloseButtonPressed;
	}

	[Browsable(false)]
	public XTabPage HightlightedCloseButton
	{
		get => hightlightedCloseButton;
	}

	[Browsable(false)]
	public StringFormat StringFormat
	{
		get => stringFormat;
	}

	[Browsable(false)]
	public Rectangle TabsBounds
	{
		// Spans the width inside tabPadding and uses the overall tab strip height overallTabHeight. For example, width
		// 300 with tabPadding.Left 2 and tabPadding.Right 2 gives X 2 and width 296.
		get
		{
			Rectangle clientRectangle = ClientRectangle;
			clientRectangle.X = tabPadding.Left;
			clientRectangle.Y = tabPadding.Top;
			clientRectangle.Width = clientRectangle.Width - tabPadding.Left - tabPadding.Right;
			clientRectangle.Height = overallTabHeight;
			return clientRectangle;
		}
	}

	[Browsable(false)]
	public Rectangle TabsClientRectangle
	{
		get
		{
			Rectangle tabsBounds = TabsBounds;
			if (Overflow)
			{
				// The scroll buttons take width only while tabs overflow. With BothOnTheRight the
				// strip just narrows. With LeftAndRight it also starts after the left button.
				switch (ScrollButtonType)
				{
					case XTabScrollButtonType.BothOnTheRight:
						tabsBounds.Width -= scrollButtons.ScrollLeftButtonBounds.Width + scrollButtons.ScrollRightButtonBounds.Width;
						break;
					case XTabScrollButtonType.LeftAndRight:
						tabsBounds.X = scrollButtons.ScrollLeftButtonBounds.Right;
						tabsBounds.Width -= scrollButtons.ScrollLeftButtonBounds.Width + scrollButtons.ScrollRightButtonBounds.Width;
						break;
				}
			}
			return tabsBounds;
		}
	}

	public override Rectangle DisplayRectangle
	{
		get
		{
			// When tabs show, the page area starts below the tab strip (overallTabHeight + tabPadding.Bottom) plus
			// padding. For example, height 150, overallTabHeight 24, tabPadding.Bottom 2 and zero padding gives Y 26 and
			// height 124.
			Rectangle result = (!CanShowTabs()) ? base.DisplayRectangle : new Rectangle(base.ClientRectangle.X + base.Padding.Left, base.ClientRectangle.Y + overallTabHeight + tabPadding.Bottom + base.Padding.Top, base.ClientRectangle.Width - base.Padding.Horizontal, base.ClientRectangle.Height - (overallTabHeight + tabPadding.Bottom + base.Padding.Top) - base.Padding.Bottom);
			// When borderPen is set, its width is taken off every side, so a width of 1 shrinks each side
			// by 1 pixel.
			if (borderPen != null)
				result.Inflate((int)-borderPen.Width, (int)-borderPen.Width);
			return result;
		}
	}

	[Browsable(false)]
	public Rectangle BordersDisplayRectangle
	{
		get
		{
			Rectangle result;
			if (!CanShowTabs())
			{
				result = base.DisplayRectangle;
			}
			else
			{
				// Same as DisplayRectangle but without padding or the borderPen inset, so the border
				// fills the whole area below the tabs.
				int num = overallTabHeight + tabPadding.Bottom;
				result = new Rectangle(base.ClientRectangle.X, base.ClientRectangle.Y + num, base.ClientRectangle.Width, base.ClientRectangle.Height - num);
			}
			return result;
		}
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool Overflow
	{
		get => overflow;
	}

	/// <summary>
	/// Gets the height of the tabs.
	/// </summary>
	[Browsable(false)]
	public int TabHeight
	{
		get
		{
			// In Fixed mode the height comes from itemSize. Otherwise an image list sets a minimum
			// of image height plus vertical padding on both sides, but never less than minItemSize.Height.
			if (sizeMode == TabSizeMode.Fixed)
			{
				return itemSize.Height;
			}
			else if (imageList != null)
			{
				return Math.Max(imageList.ImageSize.Height + tabMargin.Y * 2, minItemSize.Height);
			}
			else if (rightImageList != null)
			{
				return Math.Max(rightImageList.ImageSize.Height + tabMargin.Y * 2, minItemSize.Height);
			}
			else
			{
				return minItemSize.Height + tabMargin.Y * 2;
			}
		}
	}

	[Category("Appearance")]
	[Description("Theme for painting the control.")]
	[DefaultValue(XTabAppearance.Default)]
	public XTabAppearance Appearance { get => appearance; set => HandleAppearance(value, false); }

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public XTabThemeBase TabTheme
	{
		get => tabTheme;
		set
		{
			if (value == null)
				throw new ArgumentNullException(nameof(value));

			tabTheme = value;
			tabTheme.Owner = this;
			// Assigning a theme object always switches Appearance to Custom, even when the theme
			// matches a built-in one.
			appearance = XTabAppearance.Custom;

			// A disposed control keeps the new theme but skips the property reset and repaint. The
			// event below is raised either way.
			if (!IsDisposed)
			{
				ResetAllPropertiesToDefault();
				if (Created)
					Invalidate(true);
			}
			themeChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>for internal use only</summary>
	[Browsable(false)]
	public int OverallTabHeight => overallTabHeight;

	/// <summary>Gets the timer used to animate the images.</summary>
	[Browsable(false)]
	public XImagesAnimator ImageAnimator
	{
		get
		{
			// Created lazily on first access and starts with the control's Enabled state. Its
			// handler is attached only once, here.
			if (imagesAnimator == null)
			{
				imagesAnimator = new XImagesAnimator
				{
					Enabled = Enabled
				};
				imagesAnimator.Frequency = imageAnimatorFrequency;
				imagesAnimator.FrameChanged += imagesAnimator_FrameChanged;
			}
			return imagesAnimator;
		}
	}

	/// <summary>Gets the flasher used to flash the tabs.</summary>
	[Browsable(false)]
	public XFlasher<XTabPage> Flasher
	{
		get
		{
			// Created lazily like the animator. IsTabFlashed checks tabFlasher directly so that it never
			// creates a flasher just to answer false.
			if (tabFlasher == null)
			{
				tabFlasher = new XFlasher<XTabPage>
				{
					Enabled = Enabled
				};
				tabFlasher.Frequency = flashFrequency;
				tabFlasher.ColorsChanged += tabFlasher_ColorsChanged;
			}
			return tabFlasher;
		}
	}

	/// <summary>For internal use only.</summary>
	[Browsable(false)]
	public XTabPage LastSelectedTabPage => lastSelectedTabPage;
    #endregion

    #region Protected Properties

	protected internal bool DesignMode
	{
		get
		{
			try
			{
				// Adds the license usage mode and the IsRunningOnVisualStudio check to the base
				// flag. Any exception while checking counts as not in design mode.
				return base.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime || IsRunningOnVisualStudio;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	protected override Size DefaultSize => new Size(300, 150);

	#endregion

	#region Public Methods

	/// <summary>Reset all properties to their default value, discarding any user set attributes.</summary>
	public void ResetAllPropertiesToDefault()
	{
		// Calls every public method whose name starts with "Reset", except this one so it does not
		// recurse. Each one is invoked with no arguments, so any such method with parameters makes
		// Invoke throw. The order follows reflection and is not fixed.
		foreach (var method in GetType().GetMethods())
		{
			if (method.Name.StartsWith("Reset") && !method.Name.Equals("ResetAllPropertiesToDefault"))
				method.Invoke(this, null);
		}

		// After the property resets, the panel title bar colors are pushed onto each XPanel
		// directly inside a tab page. Nested panels are not reached.
		foreach (XTabPage tp in tabPages)
		{
			foreach (var control in tp.Controls)
			{
				if (control is XPanel pnl)
				{
					pnl.TitleBarBackColor = PanelsDefaultTitleBarBackColor;
					pnl.TitleBarForeColor = PanelsDefaultTitleBarForeColor;
				}
			}
		}
	}

	/// <summary>Gets the first <see cref="XTabPage"/> that is visible.</summary>
	public XTabPage GetVisibleTabPage()
	{
		foreach (XTabPage tabPage in tabPages)
		{
			if (tabPage.Visible)
				return tabPage;
		}
		return null;
	}


	/// <summary>Indicates whether a <see cref="XTabPage"/> is visible.</summary>
	/// <param name="tabPage">The <see cref="XTabPage"/> to check.</param>
	/// <returns><see langword="true"/> if tab page is visible, else <see langword="false"/>.</returns>
	public bool IsTabVisible(XTabPage tabPage)
	{
		if (tabPage == null)
			throw new ArgumentNullException(nameof(tabPage));

		if (tabPage.Parent != this)
			throw new ArgumentException("Given tabPage is not owned by the XTabControl");

		return tabPage.TabInfo.Visible;
	}


	/// <summary>Indicates whether a <see cref="XTabPage"/> is visible and no part is hidden behind the scroll buttons.</summary>
	/// <param name="tabPage">The <see cref="XTabPage"/> to check.</param>
	/// <returns><see langword="true"/> if tab page is visible, else <see langword="false"/>.</returns>
	public bool IsTabVisibleFull(XTabPage tabPage)
	{
		if (tabPage == null)
			throw new ArgumentNullException(nameof(tabPage));

		if (tabPage.Parent != this)
			throw new ArgumentException("Given tabPage is not owned by the XTabControl");

		// Tab geometry is only valid once showTabs is set or in design mode. Before that, no tab reports
		// as fully visible.
		if (showTabs || DesignMode)
		{
			if (!IsTabVisible(tabPage))
				return false;

			Rectangle clientRectangle = tabPage.TabInfo.ClientRectangle;
			Rectangle tabsClientRectangle = TabsClientRectangle;
			// A tab is only fully visible if it does not extend past the tab client area and does
			// not overlap either scroll button.
			if (clientRectangle.Right > tabsClientRectangle.Right || clientRectangle.Bottom > tabsClientRectangle.Bottom)
				return false;

			if (Overflow)
			{
				if (clientRectangle.IntersectsWith(scrollButtons.ScrollLeftButtonBounds) || clientRectangle.IntersectsWith(scrollButtons.ScrollRightButtonBounds))
					return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>Indicates whether a <see cref="XTabPage"/> is flashed.</summary>
	/// <param name="tabPage">The <see cref="XTabPage"/> to check.</param>
	/// <returns><see langword="true"/> if tab page is flashed, else <see langword="false"/>.</returns>
	public bool IsTabFlashed(XTabPage tabPage) => (tabFlasher != null) ? tabFlasher.IsFlashed(tabPage) : false;

	/// <summary>Gets the tab under the given point.</summary>
	/// <param name="point">Coordinates relatively to the control.</param>
	/// <returns>XTabPage under the point or null.</returns>
	public XTabPage GetHitTest(Point point)
	{
		if (!showTabs && !DesignMode)
			return null;

		// A point on a scroll button never hits a tab, even when a tab path lies under it.
		if (Overflow && scrollButtons.GetHitTest(point) != default)
			return null;

		// Enumerates Controls and casts every child to XTabPage, so any other child control here
		// throws.
		foreach (XTabPage tp in Controls)
		{
			if (tp.TabInfo.Visible)
			{
				// The theme builds a new path for each tab, and it is disposed on every iteration,
				// including the one that returns.
				GraphicsPath gp = tabTheme.GetTabPath(tp);
				try
				{
					if (gp.IsVisible(point))
						return tp;
				}
				finally
				{
					gp?.Dispose();
				}
			}
		}
		return null;
	}

	/// <summary>Indicates whether the close button is displayed globally.</summary>
	/// <returns>True if close buttons can be displayed, else false.</returns>
	/// <remarks>It may vary for each tab page.</remarks>
	public bool CloseButtonIsVisible()
	{
		bool a = closeButtonVisibleType != XTabCloseButtonVisibleType.None;
		bool b = (closeButtonPositions & XTabCloseButtonPositions.InTabs) == XTabCloseButtonPositions.InTabs;
		// The two "more than one tab" modes count tabPages, so with a single page these checks report no
		// close button.
		bool c = closeButtonVisibleType != XTabCloseButtonVisibleType.MoreThanOneTab || tabPages.Count > 1;
		bool d = closeButtonVisibleType != XTabCloseButtonVisibleType.SelectedTabOnlyAndMoreThanOneTab || tabPages.Count > 1;
		return a && b && c && d;
	}


	/// <summary>Indicates whether the close button is visible for a specific tab page.</summary>
	/// <param name="tabPage">The tab page.</param>
	/// <returns>True if close button can be displayed, else false.</returns>
	public bool CloseButtonIsVisible(XTabPage tabPage)
	{
		// Only Normal pages can show a close button, so special pages such as the new-tab button
		// never do.
		if (tabPage == null || tabPage.TabPageType != XTabPageType.Normal)
			return false;

		switch (closeButtonVisibleType)
		{
			case XTabCloseButtonVisibleType.MoreThanOneTab:
				if (tabPages.Count > 1)
					return true;
				break;
			case XTabCloseButtonVisibleType.Always:
				return true;
			case XTabCloseButtonVisibleType.SelectedTabOnly:
				if (tabPage == selectedTab)
					return true;
				break;
			case XTabCloseButtonVisibleType.SelectedTabOnlyAndMoreThanOneTab:
				if (tabPage == selectedTab)
					return tabPages.Count > 1;
				break;
		}
		return false;
	}

	/// <summary>Gets the closest previous tab page that can be selected.</summary>
	/// <param name="tabPage">Starting tab page.</param>
	/// <returns>A tab page object or <see langword="null"/>.</returns>
	public XTabPage PreviousSelectableTab(XTabPage tabPage)
	{
		if (tabPage == null)
			return null;

		int index = PreviousSelectableTab(tabPages.IndexOf(tabPage));

		return (index == -1 ? null : tabPages[index]);
	}


	/// <summary>Gets the closest previous tab page that can be selected.</summary>
	/// <param name="tabIndex">Starting tab page index.</param>
	/// <returns>An index or -1.</returns>
	public int PreviousSelectableTab(int tabIndex)
	{
		// An index above CountAll is clamped to the last page. Index 0 or -1 from IndexOf yields
		// -1.
		if (tabIndex > tabPages.CountAll)
			tabIndex = tabPages.CountAll - 1;

		while (tabIndex > 0)
		{
			XTabPage tabPage = tabPages[--tabIndex];
			// Skips non-Normal pages and those tabPageVisible rejects, scanning toward index 0.
			if (tabPage.TabPageType == XTabPageType.Normal && tabPageVisible(tabPage))
				return tabIndex;
		}
		return -1;
	}



	/// <summary>Gets the closest next tab page that can be selected.</summary>
	/// <param name="tabPage">Starting tab page.</param>
	/// <returns>A tab page object or null.</returns>
	public XTabPage NextSelectableTab(XTabPage tabPage)
	{
		if (tabPage == null)
			return null;

		int index = NextSelectableTab(tabPages.IndexOf(tabPage));

		return (index == -1 ? null : tabPages[index]);
	}


	/// <summary>Gets the closest next tab page that can be selected.</summary>
	/// <param name="tabIndex">Starting tab page index.</param>
	/// <returns>An index or -1.</returns>
	public int NextSelectableTab(int tabIndex)
	{
		// A negative start is clamped to 0, so the scan begins at index 1 and page 0 is never
		// returned.
		if (tabIndex < 0)
			tabIndex = 0;

		// The bound uses Controls.Count while indexing tabPages. This assumes both collections hold the
		// same pages.
		while (tabIndex < Controls.Count - 1)
		{
			XTabPage tabPage = tabPages[++tabIndex];
			if (tabPage.TabPageType == XTabPageType.Normal && tabPageVisible(tabPage))
				return tabIndex;
		}
		return -1;
	}

	/// <summary>
	/// Selects a tab page.
	/// </summary>
	/// <param name="tabPageName">The name of the tab page.</param>
	/// <exception cref="ArgumentNullException"></exception>
	public void SelectTab(string tabPageName)
	{
		if (tabPages.ContainsKey(tabPageName))
		{
			XTabPage tabPage = tabPages[tabPageName];
			SelectTab(tabPage);
		}
		else
		{
			// An unknown name throws ArgumentNullException, with the name itself passed as the
			// parameter name.
			throw new ArgumentNullException(tabPageName);
		}
	}

	public void SelectTab(XTabPage tabPage) => SelectedTab = tabPage;
	public void SelectTab(int index) => SelectedIndex = index;

    #endregion
}
#endregion
