/*
 * Exposes the tab control's appearance and tab-layout settings as designer-visible properties over
 * private fields. Most setters follow one pattern: compare with the stored value, store it, then
 * react. Changes that only affect painting (colors, images, indicator text) call
 * InvalidateTabs(false). Changes that affect tab geometry call RefreshTabs(true), call
 * scrollButtons.OnClientSizeChanged while Overflow is set, and often raise a matching On...Changed
 * notification. Several setters check ranges and throw ArgumentOutOfRangeException before storing
 * anything.
 */
#define TRACE


using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace QuateTia.RalreTro ;

public partial class XTabControl : Control
{
	/// <summary>
	/// Assigning the current color does nothing. A different color triggers only a tab repaint
	/// through InvalidateTabs(false), with no layout pass and no change notification.
	/// </summary>
	[Description("Background color of the active tab.")]
	[Category("AppearanceForTabs")]
	public virtual Color SelectedTabBackColor
	{
		get
		{
			return selectedTabBackColor;
		}
		set
		{
			// The for (;;) with an unconditional break runs its body exactly once, so it is a
			// single pass and not a retry loop; the same shape recurs in many setters below.
			for (; ; )
			{
				if (selectedTabBackColor != value)
				{
					selectedTabBackColor = value;
					InvalidateTabs(false);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Follows the same rule as SelectedTabBackColor: an equal value is ignored, and a new one only
	/// repaints the tabs.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Fore color of the active tab.")]
	public virtual Color SelectedTabForeColor
	{
		get
		{
			return selectedTabForeColor;
		}
		set
		{
			for (; ; )
			{
				if (selectedTabForeColor != value)
				{
					selectedTabForeColor = value;
					InvalidateTabs(false);
				}
				break;
			}
		}
	}

	/// <summary>
	/// The control owns the font it holds: replacing it with a different instance disposes the old
	/// one, so a font passed in should not be shared with code that keeps using it. Null is stored
	/// as given.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Font used to display text in the active tab.")]
	public Font SelectedTabFont
	{
		get
		{
			return selectedTabFont;
		}
		set
		{
			for (; ; )
			{
				// The identity check keeps a re-assignment of the current font from disposing the
				// font that is about to stay in use.
				if ((selectedTabFont != null) && (selectedTabFont != value))
				{
					selectedTabFont.Dispose();
				}
				selectedTabFont = value;
				break;
			}
			// These two calls run on every assignment, including one that repeats the current
			// font. ChooseTabsFont runs first, so RefreshTabs(true) sees the font state after the
			// change.
			ChooseTabsFont();
			RefreshTabs(true);
		}
	}

	/// <summary>
	/// Each dimension must be in 0..40. For example, (5, 3) is accepted, while (41, 0) or (0, -1)
	/// throws. Unlike SelectedTabInflate, this setter does no layout refresh; it only raises
	/// OnHotTabInflateChanged.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Number of pixels the hot tab is enlarged.")]
	public Size HotTabInflate
	{
		get
		{
			return hotTabInflate;
		}
		set
		{
			for (; ; )
			{
				if (hotTabInflate != value)
				{
					// If either dimension fails its check, the nested ifs fall through to the
					// throw. The break after OnHotTabInflateChanged is what skips it for valid
					// input.
					if ((value.Width >= 0) && (value.Width <= 40))
					{
						if ((value.Height >= 0) && (value.Height <= 40))
						{
							hotTabInflate = value;
							OnHotTabInflateChanged();
							break;
						}
					}
					throw new ArgumentOutOfRangeException("HotTabInflate");
				}
				break;
			}
		}
	}

	/// <summary>
	/// The repaint is requested before OnHotTabForeColorChanged is raised, so handlers run after
	/// InvalidateTabs has already been called.
	/// </summary>
	[Description("Tab's text color when the mouse is over it. Hot track feature is disabled if value is set to Color.Transparent.")]
	[Category("AppearanceForTabs")]
	public Color HotTabForeColor
	{
		get
		{
			return hotTabForeColor;
		}
		set
		{
			for (; ; )
			{
				if (hotTabForeColor != value)
				{
					hotTabForeColor = value;
					InvalidateTabs(false);
					OnHotTabForeColorChanged();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Uses the same order as HotTabForeColor: InvalidateTabs(false) first, then
	/// OnHotTabBackColorChanged, and only when the value differs.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Tab's back color when the mouse is over it. Hot track feature is disabled if value is set to Color.Transparent.")]
	public Color HotTabBackColor
	{
		get
		{
			return hotTabBackColor;
		}
		set
		{
			for (; ; )
			{
				if (hotTabBackColor != value)
				{
					hotTabBackColor = value;
					InvalidateTabs(false);
					OnHotTabBackColorChanged();
				}
				break;
			}
		}
	}

	[Category("Appearance")]
	[Description("Control's border color.")]
	public Color BorderColor
	{
		get
		{
			return borderPen.Color;
		}
		// A new Pen is built on every change, and the old one is disposed. The getter reads
		// borderPen.Color, so borderPen must be non-null before BorderColor is read. Invalidate is called only
		// while the control is created and not disposed.
		set
		{
			if ((borderPen == null) || (borderPen.Color != value))
			{
				if (borderPen != null)
				{
					borderPen.Dispose();
				}
				// Pen(Color) makes a pen of width 1. BorderPen returns this same instance, so a
				// reference obtained earlier from BorderPen is disposed once BorderColor changes.
				borderPen = new Pen(value);
				if (!IsDisposed && Created)
				{
					Invalidate();
				}
			}
		}
	}

	/// <summary>
	/// The value must be at least 1; 0 or a negative value throws. Repeating the current value
	/// returns before that check. A change repaints the whole control, not just the tabs.
	/// </summary>
	[Category("Appearance")]
	[Description("Radius for the curve designing every corners.")]
	public int BorderRadius
	{
		get
		{
			return borderRadius;
		}
		set
		{
			if (borderRadius != value)
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("BorderRadius", "Must be greater than 0");
				}
				borderRadius = value;
				if (!base.IsDisposed && base.Created)
				{
					Invalidate();
				}
			}
		}
	}

	/// <summary>
	/// Keeps the same rules as BorderRadius: at least 1, no check when the value is unchanged, and
	/// a full Invalidate only on a created, undisposed control.
	/// </summary>
	[Category("Appearance")]
	[Description("Radius for the curve designing top corners of every tabs.")]
	public int BorderTabTopRadius
	{
		get
		{
			return borderTabTopRadius;
		}
		set
		{
			if (borderTabTopRadius != value)
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("BorderTabTopRadius", "Must be greater than 0");
				}
				borderTabTopRadius = value;
				if (!base.IsDisposed && base.Created)
				{
					Invalidate();
				}
			}
		}
	}

	/// <summary>
	/// Stored directly, with no equality test, repaint or notification.
	/// </summary>
	[Description("Default value for to the TitleBarBackColor property of any XPanel added to the x tab pages.")]
	[Category("Appearance")]
	public Color PanelsDefaultTitleBarBackColor
	{
		get
		{
			return panelsDefaultTitleBarBackColor;
		}
		set
		{
			panelsDefaultTitleBarBackColor = value;
		}
	}

	/// <summary>
	/// Like PanelsDefaultTitleBarBackColor, this is a plain store with no side effects in this
	/// setter.
	/// </summary>
	[Description("Default value for to the TitleBarForeColor property of any XPanel added to the x tab pages.")]
	[Category("Appearance")]
	public Color PanelsDefaultTitleBarForeColor
	{
		get
		{
			return panelsDefaultTitleBarForeColor;
		}
		set
		{
			panelsDefaultTitleBarForeColor = value;
		}
	}

	[Description("Number of pixels the selected tab is enlarged.")]
	[Category("AppearanceForTabs")]
	public Size SelectedTabInflate
	{
		get
		{
			return selectedTabInflate;
		}
		// The range rule is the same as for HotTabInflate: both dimensions in 0..40. Unlike
		// HotTabInflate, this setter also recomputes the tab layout and notifies scrollButtons when Overflow
		// is set.
		set
		{
			if (selectedTabInflate == value)
			{
				return;
			}
			if ((value.Width < 0) || (value.Width > 40) || (value.Height < 0) || (value.Height > 40))
			{
				throw new ArgumentOutOfRangeException("SelectedTabInflate");
			}
			// The order is store, refresh the layout, update scrollButtons, then notify, so
			// OnSelectedTabInflateChanged runs after the new geometry is in place.
			selectedTabInflate = value;
			RefreshTabs(true);
			// When tabs overflow, changing tab geometry also changes the overflow area, so scrollButtons is
			// told the client size changed. Without this it would keep measurements based on the
			// old tab sizes.
			if (Overflow)
			{
				scrollButtons.OnClientSizeChanged(EventArgs.Empty);
			}
			OnSelectedTabInflateChanged();
		}
	}

	/// <summary>
	/// Negative values throw. Zero and any positive value are accepted, with no upper bound. The
	/// flow after storing matches SelectedTabInflate.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Number of pixels between every tabs.")]
	public int SpaceBetweenTabs
	{
		get
		{
			return spaceBetweenTabs;
		}
		set
		{
			if (spaceBetweenTabs == value)
			{
				return;
			}
			if (value < 0)
			{
				throw new ArgumentOutOfRangeException("SpaceBetweenTabs");
			}
			spaceBetweenTabs = value;
			RefreshTabs(true);
			if (Overflow)
			{
				scrollButtons.OnClientSizeChanged(EventArgs.Empty);
			}
			OnSpaceBeetweenTabsChanged();
		}
	}

	/// <summary>
	/// This is the live pen held in borderPen, not a copy. Disposing it, or keeping it across a
	/// BorderColor change, affects the control's border drawing.
	/// </summary>
	[Browsable(false)]
	public Pen BorderPen
	{
		get
		{
			return borderPen;
		}
	}

	/// <summary>
	/// The row count is the current number of entries in rowOrder, so it changes only when code
	/// elsewhere rebuilds that list.
	/// </summary>
	[Browsable(false)]
	public int RowCount
	{
		get
		{
			return rowOrder.Count;
		}
	}

	/// <summary>
	/// Null throws ArgumentNullException, and a page whose Parent is not this control throws
	/// ArgumentException. A valid page is always stored, but the start page is moved and the tabs
	/// are repainted only while Overflow is set.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public XTabPage FirstVisibleTab
	{
		get
		{
			return firstVisibleTab;
		}
		set
		{
			for (; ; )
			{
				// The test is inverted: non-null values are handled inside, and null falls through
				// to the ArgumentNullException below.
				if (!(value == null))
				{
					if (value.Parent != this)
					{
						throw new ArgumentException("Given tabPage is not owned by the XTabControl");
					}
					if (firstVisibleTab != value)
					{
						firstVisibleTab = value;
						if (Overflow)
						{
							// updateTabsToStartPage runs before InvalidateTabs(false), so the
							// repaint is requested after the start page has been updated.
							updateTabsToStartPage();
							InvalidateTabs(false);
						}
					}
					break;
				}
				throw new ArgumentNullException("value");
			}
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public XTabPage LastVisibleTab
	{
		// Walks forward from the first visible tab's index and stops at the first tab whose
		// TabInfo is not visible. Returns null when there are no pages or when the first tab it
		// reaches is hidden. When firstVisibleTab is null the walk starts at index 0.
		get
		{
			XTabPage xTabPage = null;
			int i = ((firstVisibleTab == null) ? 0 : firstVisibleTab.TabInfo.Index);
			// Controls.Count bounds an index into tabPages, so each child control is expected to
			// line up with a tabPages entry. For example, if the first visible index is 2, tabs 2
			// and 3 are visible and tab 4 is hidden, the result is tab 3.
			while (i < base.Controls.Count)
			{
				XTabPage xTabPage2 = tabPages[i];
				if (!xTabPage2.TabInfo.Visible)
				{
					break;
				}
				xTabPage = xTabPage2;
				i++;
			}
			return xTabPage;
		}
	}

	/// <summary>
	/// Equality uses Padding.Equals, and no value is rejected, including negative sides. A change
	/// refreshes the layout, updates scrollButtons under Overflow, then raises OnTabPaddingChanged.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Spacing within the tabs and the ClientRectangle.")]
	public Padding TabPadding
	{
		get
		{
			return tabPadding;
		}
		set
		{
			if (tabPadding.Equals(value))
			{
				return;
			}
			tabPadding = value;
			RefreshTabs(true);
			if (Overflow)
			{
				scrollButtons.OnClientSizeChanged(EventArgs.Empty);
			}
			OnTabPaddingChanged();
		}
	}

	/// <summary>
	/// Any Point is accepted without range checks. The refresh, scroll-button and notification
	/// sequence is the same as for TabPadding.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Indicates how much extra space should be added around the image, text and close button in the tab.")]
	public Point TabMargin
	{
		get
		{
			return tabMargin;
		}
		set
		{
			if (tabMargin.Equals(value))
			{
				return;
			}
			tabMargin = value;
			RefreshTabs(true);
			if (Overflow)
			{
				scrollButtons.OnClientSizeChanged(EventArgs.Empty);
			}
			OnTabMarginChanged();
		}
	}

	/// <summary>
	/// Values below -1 throw, so -2 fails while -1, 0 and positive widths are accepted.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Indicates the maximum width of the text displayed in a tab.")]
	public int TabMaxTextWidth
	{
		get
		{
			return tabMaxTextWidth;
		}
		set
		{
			if (tabMaxTextWidth == value)
			{
				return;
			}
			if (value < -1)
			{
				throw new ArgumentOutOfRangeException("TabMaxTextWidth");
			}
			tabMaxTextWidth = value;
			RefreshTabs(true);
			if (Overflow)
			{
				scrollButtons.OnClientSizeChanged(EventArgs.Empty);
			}
			OnTabMaxTextWidthChanged();
		}
	}

	/// <summary>
	/// String inequality compares contents, so assigning an equal string triggers no repaint. Null
	/// is accepted and stored.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public string WrappedTabTextIndicator
	{
		get
		{
			return wrappedTabTextIndicator;
		}
		set
		{
			for (; ; )
			{
				if (wrappedTabTextIndicator != value)
				{
					wrappedTabTextIndicator = value;
					InvalidateTabs(false);
				}
				break;
			}
		}
	}

	[Category("Appearance")]
	[DefaultValue(null)]
	[Description("The ImageList object from which this tab takes its images.")]
	public ImageList ImageList
	{
		get
		{
			return imageList;
		}
		set
		{
			for (; ; )
			{
				if (imageList != value)
				{
					// detachImageList() runs before the new list is attached, whatever the new value. A
					// non-null list is hooked for RecreateHandle and Disposed so the tab images
					// can react to either event.
					detachImageList();
					if (value != null)
					{
						imageList = value;
						imageList.RecreateHandle += new EventHandler(imageList_RecreateHandle);
						((Component)imageList).Disposed += new EventHandler(imageList_Disposed);
					}
					// RefreshTabs(true) runs both when a list is attached and when the value is
					// null.
					RefreshTabs(true);
					break;
				}
				break;
			}
		}
	}

	[DefaultValue(null)]
	[Description("Images to be displayed to the right of the tab's text.")]
	[Category("Appearance")]
	public ImageList RightImageList
	{
		get
		{
			return rightImageList;
		}
		set
		{
			for (; ; )
			{
				if (rightImageList != value)
				{
					// This mirrors ImageList: detachRightImageList() runs first, then a non-null list is hooked for
					// RecreateHandle and Disposed.
					detachRightImageList();
					if (value != null)
					{
						rightImageList = value;
						rightImageList.RecreateHandle += new EventHandler(rightImageList_RecreateHandle);
						((Component)rightImageList).Disposed += new EventHandler(rightImageList_Disposed);
					}
					RefreshTabs(true);
					break;
				}
				break;
			}
		}
	}

	/// <summary>
	/// There is no validation and no change notification; only the layout refresh and the
	/// scroll-button update under Overflow happen.
	/// </summary>
	[Category("AppearanceForTabs")]
	[Description("Minimum size of each tabs.")]
	public Size MinItemSize
	{
		get
		{
			return minItemSize;
		}
		set
		{
			for (; ; )
			{
				if (!minItemSize.Equals(value))
				{
					minItemSize = value;
					RefreshTabs(true);
					if (Overflow)
					{
						scrollButtons.OnClientSizeChanged(EventArgs.Empty);
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// The value is stored in every SizeMode, but the layout is refreshed only when SizeMode is
	/// Fixed. A size set in another mode is kept without being applied by this setter.
	/// </summary>
	[Description("Size of each tabs when SizeMode property is set to fixed.")]
	[Category("AppearanceForTabs")]
	public Size ItemSize
	{
		get
		{
			return itemSize;
		}
		set
		{
			for (; ; )
			{
				if (!itemSize.Equals(value))
				{
					itemSize = value;
					if (sizeMode == TabSizeMode.Fixed)
					{
						RefreshTabs(true);
						if (Overflow)
						{
							scrollButtons.OnClientSizeChanged(EventArgs.Empty);
						}
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// A different mode triggers RefreshTabs(true); equal values are ignored.
	/// </summary>
	[Category("Behavior")]
	[Description("Indicates how tabs are sized.")]
	[Localizable(true)]
	public TabSizeMode SizeMode
	{
		get
		{
			return sizeMode;
		}
		set
		{
			for (; ; )
			{
				if (sizeMode != value)
				{
					sizeMode = value;
					RefreshTabs(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Plain store; nothing is repainted or refreshed here.
	/// </summary>
	[Category("Behavior")]
	[Description("Indicates whether tab changes immediately when mouse is over it.")]
	[DefaultValue(false)]
	public bool TabHotChange
	{
		get
		{
			return tabHotChange;
		}
		set
		{
			tabHotChange = value;
		}
	}

	[Category("Behavior")]
	[Description("Indicates if more than one row of tabs is allowed.")]
	public bool Multiline
	{
		get
		{
			return multiline;
		}
		set
		{
			for (; ; )
			{
				if (multiline != value)
				{
					// Toggling Multiline changes how many rows exist, so the tabs are laid out
					// again and then updateTabRectangles(true) runs.
					multiline = value;
					RefreshTabs(true);
					updateTabRectangles(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Uses the same refresh pair as Multiline: RefreshTabs(true), then updateTabRectangles(true),
	/// only on a real change.
	/// </summary>
	[Category("Behavior")]
	[DefaultValue(true)]
	[Description("Indicates whether the selected tab should always be moved to the bottom row. Meanfull only when Multiline is true.")]
	public bool SelectedTabAtBottom
	{
		get
		{
			return selectedTabAtBottom;
		}
		set
		{
			for (; ; )
			{
				if (selectedTabAtBottom != value)
				{
					selectedTabAtBottom = value;
					RefreshTabs(true);
					updateTabRectangles(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Toggling visibility re-runs RefreshTabs(true); an unchanged value is ignored.
	/// </summary>
	[DefaultValue(true)]
	[Category("AppearanceForTabs")]
	[Description("Indicates if the tabs are displayed or not.")]
	public bool ShowTabs
	{
		get
		{
			return showTabs;
		}
		set
		{
			for (; ; )
			{
				if (showTabs != value)
				{
					showTabs = value;
					RefreshTabs(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Overridden only to hide Text from the property grid, data binding and editor completion;
	/// reads and writes go straight to the base control.
	/// </summary>
	[Bindable(false)]
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public override string Text
	{
		get
		{
			return base.Text;
		}
		set
		{
			base.Text = value;
		}
	}

	/// <summary>
	/// Maps the flag onto stringFormat.HotkeyPrefix. False gives None. True calls hideFocusCues,
	/// then picks Show in design mode or while Alt is held, otherwise Hide. For example, enabling
	/// it at run time with Alt down gives Show.
	/// </summary>
	[DefaultValue(true)]
	[Category("Appearance")]
	[Description("Indicates whether the first character that is preceded by an ampersand (&) is used as the mnemonic key of the control.")]
	public bool UseMnemonic
	{
		get
		{
			return useMnemonic;
		}
		set
		{
			if (value == useMnemonic)
			{
				return;
			}
			useMnemonic = value;
			if (!useMnemonic)
			{
				stringFormat.HotkeyPrefix = HotkeyPrefix.None;
			}
			else
			{
				hideFocusCues();
				if (DesignMode)
				{
					stringFormat.HotkeyPrefix = HotkeyPrefix.Show;
				}
				else if ((Control.ModifierKeys & Keys.Alt) != Keys.None)
				{
					stringFormat.HotkeyPrefix = HotkeyPrefix.Show;
				}
				else
				{
					stringFormat.HotkeyPrefix = HotkeyPrefix.Hide;
				}
			}
			RefreshTabs(true);
		}
	}

	[DefaultValue(55)]
	[Description("Timer interval for animating the animated images in milliseconds.")]
	[Category("Behavior")]
	public int ImageAnimatorFrequency
	{
		get
		{
			return imageAnimatorFrequency;
		}
		// No range check is applied to the interval.
		set
		{
			// The interval is stored even when imagesAnimator is null, and it is pushed to imagesAnimator only when imagesAnimator
			// exists.
			imageAnimatorFrequency = value;
			if (imagesAnimator != null)
			{
				imagesAnimator.Frequency = imageAnimatorFrequency;
			}
		}
	}

	[DefaultValue(800)]
	[Description("Timer interval for flashing the tabs in milliseconds.")]
	[Category("Behavior")]
	public int FlashFrequency
	{
		get
		{
			return flashFrequency;
		}
		// Any integer is accepted here; no check is made.
		set
		{
			// The interval is stored even when tabFlasher is null, and it is pushed to tabFlasher only when tabFlasher
			// exists.
			flashFrequency = value;
			if (tabFlasher != null)
			{
				tabFlasher.Frequency = flashFrequency;
			}
		}
	}

	/// <summary>
	/// A different value re-runs RefreshTabs(true), since the close button's presence can change
	/// what each tab contains.
	/// </summary>
	[Category("CloseTabButton")]
	[Description("Indicates when a button must be displayed for the user to close a tab.")]
	public XTabCloseButtonVisibleType CloseButtonVisibleType
	{
		get
		{
			return closeButtonVisibleType;
		}
		set
		{
			for (; ; )
			{
				if (closeButtonVisibleType != value)
				{
					closeButtonVisibleType = value;
					RefreshTabs(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Hidden from the property grid despite its category; a real change triggers
	/// RefreshTabs(true).
	/// </summary>
	[Browsable(false)]
	[Category("CloseTabButton")]
	[Description("Indicates where the close button is displayed.")]
	public XTabCloseButtonPositions CloseButtonPositions
	{
		get
		{
			return closeButtonPositions;
		}
		set
		{
			for (; ; )
			{
				if (closeButtonPositions != value)
				{
					closeButtonPositions = value;
					RefreshTabs(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Images are stored without an equality check and without disposing the previous one, unlike
	/// SelectedTabFont. Every assignment repaints the tabs.
	/// </summary>
	[Category("CloseTabButton")]
	[Description("Image representing a close button.")]
	public Image CloseButtonImage
	{
		get
		{
			return closeButtonImage;
		}
		set
		{
			closeButtonImage = value;
			InvalidateTabs(false);
		}
	}

	/// <summary>
	/// Same handling as CloseButtonImage: store, then InvalidateTabs(false).
	/// </summary>
	[Description("Image representing a close button for currently selected tab.")]
	[Category("CloseTabButton")]
	public Image CloseButtonImageForSelectedTab
	{
		get
		{
			return closeButtonImageForSelectedTab;
		}
		set
		{
			closeButtonImageForSelectedTab = value;
			InvalidateTabs(false);
		}
	}

	/// <summary>
	/// Stored and repainted like the other close-button images, with no ownership taken.
	/// </summary>
	[Description("Image representing a close button when the mouse is over it.")]
	[Category("CloseTabButton")]
	public Image CloseButtonHotImage
	{
		get
		{
			return closeButtonHotImage;
		}
		set
		{
			closeButtonHotImage = value;
			InvalidateTabs(false);
		}
	}

	/// <summary>
	/// Like the other close-button images, every assignment repaints the tabs, even if the image is
	/// unchanged.
	/// </summary>
	[Category("CloseTabButton")]
	[Description("Image representing a close button when the mouse presses it.")]
	public Image CloseButtonPressedImage
	{
		get
		{
			return closeButtonPressedImage;
		}
		set
		{
			closeButtonPressedImage = value;
			InvalidateTabs(false);
		}
	}
}
