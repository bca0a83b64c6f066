/*
 * Implements a WinForms tab control whose tabs are drawn by a pluggable theme object and whose
 * pages are XTabPage child controls. Property setters store a value, then call RefreshTabs for a
 * full relayout or InvalidateTabs for a repaint. RefreshTabs runs CalculateAbsolutePositions, then
 * CalculateTabsRectangles, then CalculateTabsVisibility, which fill each page's TabInfo
 * rectangles; the painter reads them to draw, and GetHitTest reads them for mouse input. Default
 * values come from the painter in tabPainter, and ResetAllPropertiesToDefault applies them by
 * reflection, so a painter must exist before any reset runs. Selection goes through the
 * SelectedTab setter; in a single row, overflowing tabs scroll via firstVisibleTab and
 * scrollButtons, and in multiline mode rows are reordered through multilineTabsOrder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
	/// <summary>
	/// Container whose children must be XTabPage objects (OnControlAdded throws for anything else);
	/// the page for the selected tab fills DisplayRectangle below the tab strip.
	/// </summary>
	[Designer(typeof(XTabControlDesigner))]
	[ToolboxBitmap(typeof(XTabControl), "Resources.TabControlImg.bmp")]
	[DefaultEvent("SelectedIndexChanged")]
	[DefaultProperty("TabPages")]
	[DesignerCategory("QuateTia.RalreTro")]
	[ToolboxItem(true)]
	public class XTabControl : Control
	{
		/// <summary>
		/// Raised by DeselectTab after selection has moved to a neighbouring page, carrying the
		/// page and index that were left.
		/// </summary>
		public event EventHandler<XTabControlEventArgs> Deselected;

		/// <summary>
		/// Raised by DeselectTab before it moves the selection; setting Cancel leaves the selection
		/// where it is.
		/// </summary>
		public event EventHandler<XTabControlCancelEventArgs> Deselecting;

		/// <summary>
		/// Raised by the SelectedTab setter before the change is applied, only for Normal pages;
		/// setting Cancel keeps the current page selected and raises no further selection events.
		/// </summary>
		public event EventHandler<XTabControlCancelEventArgs> Selecting;

		public event EventHandler<XTabControlEventArgs> Selected;

		public event EventHandler SelectedIndexChanged;

		public event EventHandler HotTabInflateChanged;

		public event EventHandler SelectedTabInflateChanged;

		public event EventHandler SpaceBeetweenTabsChanged;

		public event EventHandler TabBackColorChanged;

		public event EventHandler TabForeColorChanged;

		public event EventHandler HotTabForeColorChanged;

		public event EventHandler HotTabBackColorChanged;

		/// <summary>
		/// Raised from OnMouseClick for clicks on any tab except the new-tab button, which raises
		/// NewTabButtonClick instead.
		/// </summary>
		public event EventHandler<XTabClickEventArgs> TabMouseClick;

		public event EventHandler<XTabClickEventArgs> TabMouseDoubleClick;

		public event EventHandler<XTabClickEventArgs> NewTabButtonClick;

		/// <summary>
		/// Raised when a click is released on the close button it was pressed on; unless a handler
		/// cancels, the page is removed outside design mode.
		/// </summary>
		public event EventHandler<XTabCloseButtonClickCancelEventArgs> TabCloseButtonClicked;

		/// <summary>
		/// Raised through FireScrollButtonClick, which the scroll-button objects call.
		/// </summary>
		public event EventHandler<XScrollButtonCancelEventArgs> ScrollButtonClick;

		/// <summary>
		/// Raised by EnsureVisible before firstVisibleTab changes; cancelling leaves the scroll
		/// position unchanged and suppresses TabScrolled.
		/// </summary>
		public event EventHandler<XTabScrollCancelEventArgs> TabScrolling;

		public event EventHandler<XTabScrollEventArgs> TabScrolled;

		public event EventHandler ThemeChanged;

		public event EventHandler TabPaddingChanged;

		public event EventHandler TabMarginChanged;

		public event EventHandler TabMaxTextWidthChanged;

		public XTabControl()
		{
			// UserPaint, AllPaintingInWmPaint and DoubleBuffer make OnPaint and the painter
			// responsible for every pixel, without background flicker; Selectable lets the control
			// take focus so the arrow keys and Ctrl+Tab reach OnKeyDown.
			base.SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			// The row-order list must exist before any layout pass, because
			// CalculateAbsolutePositions adds row numbers to it.
			this.multilineTabsOrder = new XTabControl.TabLines();
			this.selectedTabAtBottom = true;
			this.showTabs = true;
			this.useMnemonic = true;
			this.wrappedTabTextIndicator = "...";
			// The collection is bound to this control; adding to it puts pages into Controls,
			// which leads to OnControlAdded.
			this.tabPages = new XTabPageCollection(this);
			this.stringFormat = new StringFormat();
			this.stringFormat.LineAlignment = StringAlignment.Center;
			// NoWrap keeps MeasureString to a single line, so the measured width is the full text
			// width that CalculateTextRectangle clamps; MeasureTrailingSpaces counts trailing
			// blanks in that width.
			this.stringFormat.FormatFlags = (StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap);
			// Ampersand prefixes start hidden; UseMnemonic and OnChangeUICues switch them to Show
			// when Alt is held or in design mode.
			this.stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
			// Measuring font until CalculateBiggestFont can compare it with SelectedTabFont, which
			// needs a created handle.
			this.fontForCalculations = this.Font;
			this.imageAnimatorFrequency = 55;
			this.flasherFrequency = 800;
			// Creates the default painter without resetting properties; the reset follows on the
			// next line, and it needs a painter because every Reset method reads a Default value
			// from it.
			this.SetAppearance(XTabAppearance.Default, true);
			this.ResetAllPropertiesToDefault();
		}

		/// <summary>
		/// Backed by static fields computed once, when the type is first used.
		/// </summary>
		[Browsable(false)]
		public static bool IsRunningOnWindows
		{
			get
			{
				return XTabControl.RunningOnWindows;
			}
		}

		[Browsable(false)]
		public static bool IsRunningOnMono
		{
			get
			{
				return XTabControl.RunningOnMono;
			}
		}

		[Browsable(false)]
		public static bool IsRunningOnVisualStudio
		{
			get
			{
				return XTabControl.RunningOnVisualStudio;
			}
		}

		[Category("Behavior")]
		[MergableProperty(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public XTabPageCollection TabPages
		{
			get
			{
				return this.tabPages;
			}
		}

		/// <summary>
		/// Counts through tabPages.CountAll, the same measure that SelectedIndex and the
		/// selectable-tab helpers use.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int TabCount
		{
			get
			{
				return this.tabPages.CountAll;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int TabCountAll
		{
			get
			{
				return this.tabPages.Count;
			}
		}

		[Description("Default color to use when painting the background of a tab tab.")]
		[Category("Appearance")]
		public Color TabPageBackColor
		{
			get
			{
				return this.tabPageBackColor;
			}
			// Assigning the current value is a no-op; repainting waits until the handle exists.
			set
			{
				if (this.tabPageBackColor == value)
				{
					return;
				}
				this.tabPageBackColor = value;
				if (!base.IsDisposed && base.Created)
				{
					base.Invalidate();
				}
			}
		}

		/// <summary>
		/// Hides Control.BackColor with a private field, so the base back colour is untouched; code
		/// that sees this control as a plain Control reads the base value instead. A change
		/// repaints only the tab strip, then raises BackColorChanged.
		/// </summary>
		public new Color BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				if (this.backColor == value)
				{
					return;
				}
				this.backColor = value;
				this.InvalidateTabs(false);
				this.OnBackColorChanged(EventArgs.Empty);
			}
		}

		public override ContextMenuStrip ContextMenuStrip
		{
			get
			{
				return this.contextMenuStrip;
			}
			// Kept in a private field; OnMouseClick shows it for right-clicks on a tab that has no
			// TabContextMenuStrip of its own, with Tag set to that tab.
			set
			{
				this.contextMenuStrip = value;
				this.OnContextMenuStripChanged(EventArgs.Empty);
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("Index of currently selected tab page.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SelectedIndex
		{
			// With no pages the index is -1; otherwise it is the position of selectedTab in the
			// collection.
			get
			{
				if (this.tabPages.CountAll == 0)
				{
					return -1;
				}
				return this.tabPages.IndexOf(this.selectedTab);
			}
			set
			{
				// -1 clears the selection through the SelectedTab setter, which raises no Selected
				// or SelectedIndexChanged events for a null page.
				if (value == -1)
				{
					this.SelectedTab = null;
					return;
				}
				// If the indexer or the selection throws (for example for an index past the end),
				// the catch falls back to the first page, or to no selection when the collection
				// is empty.
				try
				{
					this.SelectedTab = this.tabPages[value];
				}
				catch (Exception)
				{
					if (this.tabPages.CountAll > 0)
					{
						this.SelectedTab = this.tabPages[0];
					}
					else
					{
						this.SelectedTab = null;
					}
				}
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Currently selected tab page.")]
		public XTabPage SelectedTab
		{
			get
			{
				return this.selectedTab;
			}
			set
			{
				// Reselecting the current page does nothing and raises no events.
				if (this.selectedTab == value)
				{
					return;
				}
				// While pages exist, null and pages outside this collection are rejected; with an
				// empty collection any value is forced to null.
				if (this.tabPages.Count > 0)
				{
					if (value == null)
					{
						throw new ArgumentNullException("value is null", "value");
					}
					if (!this.tabPages.Contains(value))
					{
						throw new ArgumentException("Given XTabPage cannot be selected because it is not part of the XTabPAges collection", "value");
					}
				}
				else
				{
					value = null;
				}
				// Non-Normal pages, such as the new-tab button, are ignored without an error, so
				// they can never become the selected tab.
				if (value != null && value.TabPageType != XTabPageType.Normal)
				{
					return;
				}
				// The previous page is recorded only once the control has a parent;
				// OnControlRemoved relies on this to clear it when that page is removed.
				if (base.Parent != null)
				{
					this.lastSelectedTabPage = this.selectedTab;
				}
				// The index is computed before the change and passed to Selecting, Selected and
				// SelectedIndexChanged alike; it is -1 for null.
				int arg = (value == null) ? -1 : this.tabPages.IndexOf(value);
				// A Selecting handler can cancel the change.
				if (this.Selecting != null && value != null && value.TabPageType == XTabPageType.Normal)
				{
					XTabControlCancelEventArgs selectingArgs = new XTabControlCancelEventArgs(value, arg, false, TabControlAction.Selecting);
					this.Selecting(this, selectingArgs);
					if (selectingArgs.Cancel)
					{
						return;
					}
				}
				// Outside virtual mode only the selected page is Visible: the old page is hidden
				// before the new one is shown. In virtual mode page visibility is left alone and
				// only a repaint is requested.
				if (this.selectedTab != null && !this.virtualMode)
				{
					this.selectedTab.Visible = false;
				}
				this.selectedTab = value;
				if (this.selectedTab != null)
				{
					if (!this.virtualMode)
					{
						this.selectedTab.Visible = true;
					}
					else
					{
						base.Invalidate();
					}
					// In multiline mode this moves the selected tab's row to the bottom; in a
					// single row it scrolls the strip so the tab is visible.
					this.ReorderSelectedTab(true);
				}
				this.InvalidateTabs(false);
				// Both events fire only when a page remains selected, and they carry the same page
				// and index.
				if (this.Selected != null && this.selectedTab != null && this.selectedTab.TabPageType == XTabPageType.Normal)
				{
					this.Selected(this, new XTabControlEventArgs(value, arg, TabControlAction.Selected));
				}
				if (this.SelectedIndexChanged != null && this.selectedTab != null && this.selectedTab.TabPageType == XTabPageType.Normal)
				{
					this.SelectedIndexChanged(this, new XTabControlEventArgs(value, arg, TabControlAction.Selected));
				}
			}
		}

		[Browsable(false)]
		public XTabPage HotTab
		{
			get
			{
				return this.hotTab;
			}
		}

		[Category("AppearanceForTabs")]
		[Description("Background color for all non-active tabs.")]
		public Color TabBackColor
		{
			get
			{
				return this.tabBackColor;
			}
			set
			{
				// Unlike most setters there is no equality check, so the changed event fires on
				// every assignment.
				this.tabBackColor = value;
				this.InvalidateTabs(false);
				this.OnTabBackColorChanged();
			}
		}

		[Description("Fore color for all tabs.")]
		[Category("AppearanceForTabs")]
		public Color TabForeColor
		{
			get
			{
				return this.tabForeColor;
			}
			set
			{
				this.tabForeColor = value;
				this.InvalidateTabs(false);
				this.OnTabForeColorChanged();
			}
		}

		[Category("AppearanceForTabs")]
		[Description("Background color of the active tab.")]
		public virtual Color SelectedTabBackColor
		{
			get
			{
				return this.selectedTabBackColor;
			}
			set
			{
				if (this.selectedTabBackColor == value)
				{
					return;
				}
				this.selectedTabBackColor = value;
				this.InvalidateTabs(false);
			}
		}

		[Category("AppearanceForTabs")]
		[Description("Fore color of the active tab.")]
		public virtual Color SelectedTabForeColor
		{
			get
			{
				return this.selectedTabForeColor;
			}
			set
			{
				if (this.selectedTabForeColor == value)
				{
					return;
				}
				this.selectedTabForeColor = value;
				this.InvalidateTabs(false);
			}
		}

		[Description("Font used to display text in the active tab.")]
		[Category("AppearanceForTabs")]
		public Font SelectedTabFont
		{
			get
			{
				return this.selectedTabFont;
			}
			set
			{
				// The control takes ownership of the font: the one it replaces is disposed here,
				// and the current one is disposed in Dispose, so a font shared with other controls
				// should not be assigned.
				if (this.selectedTabFont != null && this.selectedTabFont != value)
				{
					this.selectedTabFont.Dispose();
				}
				this.selectedTabFont = value;
				// A bigger selected font can widen tabs, so the measuring font is chosen again
				// before the full relayout.
				this.CalculateBiggestFont();
				this.RefreshTabs(true);
			}
		}

		[Category("AppearanceForTabs")]
		[Description("Number of pixels the hot tab is enlarged.")]
		public Size HotTabInflate
		{
			get
			{
				return this.hotTabInflate;
			}
			set
			{
				if (this.hotTabInflate == value)
				{
					return;
				}
				// Both dimensions must lie in 0..40. The setter raises only the changed event: hot
				// inflation is applied when rectangles are read through GetTabClientRectangle, not
				// during layout.
				if (value.Width < 0 || value.Width > 40 || value.Height < 0 || value.Height > 40)
				{
					throw new ArgumentOutOfRangeException("HotTabInflate");
				}
				this.hotTabInflate = value;
				this.OnHotTabInflateChanged();
			}
		}

		[Description("Tab's text color when the mouse is over it. Hot track feature is disabled if value is set to Color.Transparent.")]
		[Category("AppearanceForTabs")]
		public Color HotTabForeColor
		{
			get
			{
				return this.hotTabForeColor;
			}
			set
			{
				if (this.hotTabForeColor == value)
				{
					return;
				}
				this.hotTabForeColor = value;
				this.InvalidateTabs(false);
				this.OnHotTabForeColorChanged();
			}
		}

		[Description("Tab's back color when the mouse is over it. Hot track feature is disabled if value is set to Color.Transparent.")]
		[Category("AppearanceForTabs")]
		public Color HotTabBackColor
		{
			get
			{
				return this.hotTabBackColor;
			}
			set
			{
				if (this.hotTabBackColor == value)
				{
					return;
				}
				this.hotTabBackColor = value;
				this.InvalidateTabs(false);
				this.OnHotTabBackColorChanged();
			}
		}

		[Description("Control's border color.")]
		[Category("Appearance")]
		public Color BorderColor
		{
			get
			{
				return this.borderPen.Color;
			}
			set
			{
				// The getter reads the pen colour, so the colour lives only in borderPen; a change
				// replaces the pen (width 1) and disposes the old one.
				if (this.borderPen != null && this.borderPen.Color == value)
				{
					return;
				}
				if (this.borderPen != null)
				{
					this.borderPen.Dispose();
				}
				this.borderPen = new Pen(value);
				if (!base.IsDisposed && base.Created)
				{
					base.Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[Description("Radius for the curve designing every corners.")]
		public int BorderRadius
		{
			get
			{
				return this.borderRadius;
			}
			set
			{
				if (this.borderRadius == value)
				{
					return;
				}
				// Zero or negative radii are rejected, so painter defaults passed through
				// ResetBorderRadius must be at least 1.
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("BorderRadius", "Must be greater than 0");
				}
				this.borderRadius = value;
				if (!base.IsDisposed && base.Created)
				{
					base.Invalidate();
				}
			}
		}

		[Description("Radius for the curve designing top corners of every tabs.")]
		[Category("Appearance")]
		public int BorderTabTopRadius
		{
			get
			{
				return this.borderTabTopRadius;
			}
			set
			{
				if (this.borderTabTopRadius == value)
				{
					return;
				}
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("BorderTabTopRadius", "Must be greater than 0");
				}
				this.borderTabTopRadius = value;
				if (!base.IsDisposed && base.Created)
				{
					base.Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[Description("Default value for to the TitleBarBackColor property of any XPanel added to the x tab pages.")]
		public Color PanelsDefaultTitleBarBackColor
		{
			get
			{
				return this.panelsDefaultTitleBarBackColor;
			}
			set
			{
				// Only stored; ResetAllPropertiesToDefault copies it to the XPanel controls placed
				// directly on the pages.
				this.panelsDefaultTitleBarBackColor = value;
			}
		}

		[Description("Default value for to the TitleBarForeColor property of any XPanel added to the x tab pages.")]
		[Category("Appearance")]
		public Color PanelsDefaultTitleBarForeColor
		{
			get
			{
				return this.panelsDefaultTitleBarForeColor;
			}
			set
			{
				this.panelsDefaultTitleBarForeColor = value;
			}
		}

		[Category("AppearanceForTabs")]
		[Description("Number of pixels the selected tab is enlarged.")]
		public Size SelectedTabInflate
		{
			get
			{
				return this.selectedTabInflate;
			}
			set
			{
				if (this.selectedTabInflate == value)
				{
					return;
				}
				// Same 0..40 range as HotTabInflate, but with a full relayout, because
				// CalculateAbsolutePositions offsets the first tab by this inflate so an enlarged
				// selected tab fits at the edges.
				if (value.Width < 0 || value.Width > 40 || value.Height < 0 || value.Height > 40)
				{
					throw new ArgumentOutOfRangeException("SelectedTabInflate");
				}
				this.selectedTabInflate = value;
				this.RefreshTabs(true);
				// While overflowing, the scroll buttons are asked to recompute their bounds for
				// the new tab geometry.
				if (this.Overflow)
				{
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
				this.OnSelectedTabInflateChanged();
			}
		}

		[Description("Number of pixels between every tabs.")]
		[Category("AppearanceForTabs")]
		public int SpaceBetweenTabs
		{
			get
			{
				return this.spaceBetweenTabs;
			}
			set
			{
				if (this.spaceBetweenTabs == value)
				{
					return;
				}
				// Negative spacing is rejected; the value is added after every tab's right edge
				// during layout and EnsureVisible.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("SpaceBetweenTabs");
				}
				this.spaceBetweenTabs = value;
				this.RefreshTabs(true);
				if (this.Overflow)
				{
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
				this.OnSpaceBeetweenTabsChanged();
			}
		}

		[Browsable(false)]
		public Pen BorderPen
		{
			get
			{
				return this.borderPen;
			}
		}

		/// <summary>
		/// Number of row entries in multilineTabsOrder, as recorded by layout passes.
		/// </summary>
		[Browsable(false)]
		public int RowCount
		{
			get
			{
				return this.multilineTabsOrder.Count;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public XTabPage FirstVisibleTab
		{
			get
			{
				return this.firstVisibleTab;
			}
			set
			{
				// The page must belong to this control. Outside overflow the value is only stored;
				// it is used by the next CalculateTabsRectangles.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.Parent != this)
				{
					throw new ArgumentException("Given tabPage is not owned by the XTabControl");
				}
				if (this.firstVisibleTab == value)
				{
					return;
				}
				this.firstVisibleTab = value;
				if (this.Overflow)
				{
					this.CalculateTabsVisibility();
					this.InvalidateTabs(false);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public XTabPage LastVisibleTab
		{
			get
			{
				// Walks forward from the first visible tab and stops at the first tab whose layout
				// flag is not visible. Example: first visible index 3, tabs 3 to 6 visible and 7
				// hidden, returns tab 6; null when the first visible tab is itself hidden.
				int num = (this.firstVisibleTab == null) ? 0 : this.firstVisibleTab.TabInfo.Index;
				XTabPage result = null;
				for (int i = num; i < base.Controls.Count; i++)
				{
					XTabPage tabPage = this.tabPages[i];
					if (!tabPage.TabInfo.Visible)
					{
						break;
					}
					result = tabPage;
				}
				return result;
			}
		}

		[Category("AppearanceForTabs")]
		[Description("Spacing within the tabs and the ClientRectangle.")]
		public Padding TabPadding
		{
			get
			{
				return this.tabPadding;
			}
			// Padding places the tab strip inside the client area: Left and Top offset the first
			// tab, Right limits the strip width, and Bottom separates the strip from the page
			// area.
			set
			{
				if (this.tabPadding.Equals(value))
				{
					return;
				}
				this.tabPadding = value;
				this.RefreshTabs(true);
				if (this.Overflow)
				{
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
				this.OnTabPaddingChanged();
			}
		}

		[Description("Indicates how much extra space should be added around the image, text and close button in the tab.")]
		[Category("AppearanceForTabs")]
		public Point TabMargin
		{
			get
			{
				return this.tabMargin;
			}
			// X is the horizontal gap between the image, text, right images and close button; Y is
			// the vertical margin, counted twice in TabHeight.
			set
			{
				if (this.tabMargin.Equals(value))
				{
					return;
				}
				this.tabMargin = value;
				this.RefreshTabs(true);
				if (this.Overflow)
				{
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
				this.OnTabMarginChanged();
			}
		}

		[Description("Indicates the maximum width of the text displayed in a tab.")]
		[Category("AppearanceForTabs")]
		public int TabMaxTextWidth
		{
			get
			{
				return this.tabMaxTextWidth;
			}
			set
			{
				if (this.tabMaxTextWidth == value)
				{
					return;
				}
				// -1 means no limit, because CalculateTextRectangle clamps only when the value is
				// 0 or more; values below -1 are rejected. Example: with 80, a text measured at
				// 120 pixels gets 80 and TextIsWrapped is set.
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException("TabMaxTextWidth");
				}
				this.tabMaxTextWidth = value;
				this.RefreshTabs(true);
				if (this.Overflow)
				{
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
				this.OnTabMaxTextWidthChanged();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string WrappedTabTextIndicator
		{
			get
			{
				return this.wrappedTabTextIndicator;
			}
			// Only repaints the strip; tab widths do not depend on this string.
			set
			{
				if (this.wrappedTabTextIndicator == value)
				{
					return;
				}
				this.wrappedTabTextIndicator = value;
				this.InvalidateTabs(false);
			}
		}

		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("The ImageList object from which this tab takes its images.")]
		public ImageList ImageList
		{
			get
			{
				return this.imageList;
			}
			set
			{
				if (this.imageList == value)
				{
					return;
				}
				// Unsubscribes from the old list before taking the new one, so a replaced list's
				// RecreateHandle or Disposed events no longer reach this control; disposing the
				// current list sets this property to null.
				this.ReleaseImageList();
				if (value != null)
				{
					this.imageList = value;
					this.imageList.RecreateHandle += this.ImageList_RecreateHandle;
					this.imageList.Disposed += this.ImageList_Disposed;
				}
				this.RefreshTabs(true);
			}
		}

		[Description("Images to be displayed to the right of the tab's text.")]
		[DefaultValue(null)]
		[Category("Appearance")]
		public ImageList RightImageList
		{
			get
			{
				return this.rightImageList;
			}
			set
			{
				if (this.rightImageList == value)
				{
					return;
				}
				this.ReleaseRightImageList();
				if (value != null)
				{
					this.rightImageList = value;
					this.rightImageList.RecreateHandle += this.RightImageList_RecreateHandle;
					this.rightImageList.Disposed += this.RightImageList_Disposed;
				}
				this.RefreshTabs(true);
			}
		}

		[Category("AppearanceForTabs")]
		[Description("Minimum size of each tabs.")]
		public Size MinItemSize
		{
			get
			{
				return this.minItemSize;
			}
			// Minimum width and height of tabs outside Fixed mode; the height also feeds
			// TabHeight.
			set
			{
				if (this.minItemSize.Equals(value))
				{
					return;
				}
				this.minItemSize = value;
				this.RefreshTabs(true);
				if (this.Overflow)
				{
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
			}
		}

		[Category("AppearanceForTabs")]
		[Description("Size of each tabs when SizeMode property is set to fixed.")]
		public Size ItemSize
		{
			get
			{
				return this.itemSize;
			}
			set
			{
				if (this.itemSize.Equals(value))
				{
					return;
				}
				this.itemSize = value;
				// ItemSize is read only in Fixed mode (TabHeight, text width, close button
				// placement, CanShowTabs), so other modes skip the relayout.
				if (this.sizeMode == TabSizeMode.Fixed)
				{
					this.RefreshTabs(true);
					if (this.Overflow)
					{
						this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
					}
				}
			}
		}

		[Description("Indicates how tabs are sized.")]
		[Localizable(true)]
		[Category("Behavior")]
		public TabSizeMode SizeMode
		{
			get
			{
				return this.sizeMode;
			}
			set
			{
				if (this.sizeMode == value)
				{
					return;
				}
				this.sizeMode = value;
				this.RefreshTabs(true);
			}
		}

		[DefaultValue(false)]
		[Description("Indicates whether tab changes immediately when mouse is over it.")]
		[Category("Behavior")]
		public bool TabHotChange
		{
			get
			{
				return this.tabHotChange;
			}
			// When true, OnMouseMove selects the tab under the cursor, except in design mode.
			set
			{
				this.tabHotChange = value;
			}
		}

		[Category("Behavior")]
		[Description("Indicates if more than one row of tabs is allowed.")]
		public bool Multiline
		{
			get
			{
				return this.multiline;
			}
			set
			{
				if (this.multiline == value)
				{
					return;
				}
				// After the relayout the selected tab's row is moved to the bottom, or the tab is
				// scrolled into view.
				this.multiline = value;
				this.RefreshTabs(true);
				this.ReorderSelectedTab(true);
			}
		}

		[Description("Indicates whether the selected tab should always be moved to the bottom row. Meanfull only when Multiline is true.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool SelectedTabAtBottom
		{
			get
			{
				return this.selectedTabAtBottom;
			}
			// Read by ReorderSelectedTab only when Multiline is true.
			set
			{
				if (this.selectedTabAtBottom == value)
				{
					return;
				}
				this.selectedTabAtBottom = value;
				this.RefreshTabs(true);
				this.ReorderSelectedTab(true);
			}
		}

		[Description("Indicates if the tabs are displayed or not.")]
		[Category("AppearanceForTabs")]
		[DefaultValue(true)]
		public bool ShowTabs
		{
			get
			{
				return this.showTabs;
			}
			set
			{
				if (this.showTabs == value)
				{
					return;
				}
				this.showTabs = value;
				this.RefreshTabs(true);
			}
		}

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

		[DefaultValue(true)]
		[Category("Appearance")]
		[Description("Indicates whether the first character that is preceded by an ampersand (&) is used as the mnemonic key of the control.")]
		public bool UseMnemonic
		{
			get
			{
				return this.useMnemonic;
			}
			set
			{
				if (value == this.useMnemonic)
				{
					return;
				}
				// Turning mnemonics off uses HotkeyPrefix.None, so ampersands are drawn as literal
				// characters and ProcessMnemonic stops selecting tabs.
				this.useMnemonic = value;
				if (!this.useMnemonic)
				{
					this.stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
				}
				else
				{
					// Turning them on shows the underline at once in design mode or while Alt is
					// held, and otherwise keeps it hidden until OnChangeUICues sees Alt.
					this.ActivateMnemonics();
					if (this.DesignMode || (Control.ModifierKeys & Keys.Alt) == Keys.Alt)
					{
						this.stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
					}
					else
					{
						this.stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
					}
				}
				this.RefreshTabs(true);
			}
		}

		[DefaultValue(55)]
		[Category("Behavior")]
		[Description("Timer interval for animating the animated images in milliseconds.")]
		public int ImageAnimatorFrequency
		{
			get
			{
				return this.imageAnimatorFrequency;
			}
			set
			{
				// No validation; the value reaches an existing animator at once, otherwise it is
				// used when the ImageAnimator property first creates one.
				this.imageAnimatorFrequency = value;
				if (this.imageAnimator != null)
				{
					this.imageAnimator.Frequency = this.imageAnimatorFrequency;
				}
			}
		}

		[DefaultValue(800)]
		[Category("Behavior")]
		[Description("Timer interval for flashing the tabs in milliseconds.")]
		public int FlashFrequency
		{
			get
			{
				return this.flasherFrequency;
			}
			set
			{
				this.flasherFrequency = value;
				if (this.flasher != null)
				{
					this.flasher.Frequency = this.flasherFrequency;
				}
			}
		}

		[Category("CloseTabButton")]
		[Description("Indicates when a button must be displayed for the user to close a tab.")]
		public XTabCloseButtonVisibleType CloseButtonVisibleType
		{
			get
			{
				return this.closeButtonVisibleType;
			}
			set
			{
				if (this.closeButtonVisibleType == value)
				{
					return;
				}
				// Close buttons add width to the tabs, so changing when they appear needs a full
				// relayout.
				this.closeButtonVisibleType = value;
				this.RefreshTabs(true);
			}
		}

		[Description("Indicates where the close button is displayed.")]
		[Category("CloseTabButton")]
		[Browsable(false)]
		public XTabCloseButtonPositions CloseButtonPositions
		{
			get
			{
				return this.closeButtonPositions;
			}
			set
			{
				if (this.closeButtonPositions == value)
				{
					return;
				}
				this.closeButtonPositions = value;
				this.RefreshTabs(true);
			}
		}

		[Category("CloseTabButton")]
		[Description("Image representing a close button.")]
		public Image CloseButtonImage
		{
			get
			{
				return this.closeButtonImage;
			}
			set
			{
				this.closeButtonImage = value;
				this.InvalidateTabs(false);
			}
		}

		[Category("CloseTabButton")]
		[Description("Image representing a close button for currently selected tab.")]
		public Image CloseButtonImageForSelectedTab
		{
			get
			{
				return this.closeButtonImageForSelectedTab;
			}
			set
			{
				this.closeButtonImageForSelectedTab = value;
				this.InvalidateTabs(false);
			}
		}

		[Category("CloseTabButton")]
		[Description("Image representing a close button when the mouse is over it.")]
		public Image CloseButtonHotImage
		{
			get
			{
				return this.closeButtonHotImage;
			}
			set
			{
				this.closeButtonHotImage = value;
				this.InvalidateTabs(false);
			}
		}

		[Category("CloseTabButton")]
		[Description("Image representing a close button when the mouse presses it.")]
		public Image CloseButtonPressedImage
		{
			get
			{
				return this.closeButtonPressedImage;
			}
			set
			{
				this.closeButtonPressedImage = value;
				this.InvalidateTabs(false);
			}
		}

		[Description("Indicates if a button must be displayed for the user to be able to a new tab.")]
		[Category("NewTabButton")]
		public bool NewTabButtonVisible
		{
			get
			{
				return this.newTabButtonVisible;
			}
			set
			{
				if (this.newTabButtonVisible == value)
				{
					return;
				}
				// The existing button must be fetched before the flag changes, because
				// GetNewTabButton returns null while the flag is false.
				XTabPage newTabButton = this.GetNewTabButton();
				this.newTabButtonVisible = value;
				// Turning the flag on adds a button if none exists; turning it off removes the
				// existing one. With the flag already false, OnControlRemoved does not re-add it.
				if (this.newTabButtonVisible && newTabButton == null)
				{
					this.AddNewTabButton();
				}
				else if (newTabButton != null)
				{
					this.tabPages.Remove(newTabButton);
				}
				this.RefreshTabs(true);
			}
		}

		[Category("NewTabButton")]
		[Description("Width for the button allowing the user to add a new tab.")]
		public int NewTabButtonWidth
		{
			get
			{
				return this.newTabButtonWidth;
			}
			set
			{
				if (this.newTabButtonWidth == value)
				{
					return;
				}
				this.newTabButtonWidth = value;
				this.RefreshTabs(true);
			}
		}

		[Category("NewTabButton")]
		[Description("Image for the button allowing the user to add a new tab.")]
		public Image NewTabButtonImage
		{
			get
			{
				return this.newTabButtonImage;
			}
			set
			{
				if (this.newTabButtonImage == value)
				{
					return;
				}
				this.newTabButtonImage = value;
				// The new image is also pushed onto an existing new-tab button page.
				if (this.newTabButtonVisible)
				{
					XTabPage newTabButton = this.GetNewTabButton();
					if (newTabButton != null)
					{
						newTabButton.Image = this.newTabButtonImage;
					}
				}
				this.InvalidateTabs(true);
			}
		}

		[Category("NewTabButton")]
		[Description("Image when the mouse is over the button allowing the user to add a new tab.")]
		public Image NewTabButtonHotImage
		{
			get
			{
				return this.newTabButtonHotImage;
			}
			set
			{
				if (this.newTabButtonHotImage == value)
				{
					return;
				}
				this.newTabButtonHotImage = value;
				if (this.newTabButtonVisible)
				{
					XTabPage newTabButton = this.GetNewTabButton();
					if (newTabButton != null)
					{
						newTabButton.HotImage = this.newTabButtonHotImage;
					}
				}
				this.InvalidateTabs(true);
			}
		}

		[Category("Behavior")]
		[Description("Indicating whether selected tab automaticaly displays corresponding XTabPage.")]
		[DefaultValue(false)]
		public bool VirtualMode
		{
			get
			{
				return this.virtualMode;
			}
			set
			{
				this.virtualMode = value;
				// Turning virtual mode off makes page visibility match the selection again: the
				// page found visible first is hidden and the selected page shown. Turning it on
				// changes nothing until the next selection.
				if (!this.virtualMode)
				{
					XTabPage visibleTabPage = this.GetVisibleTabPage();
					if (visibleTabPage == this.selectedTab)
					{
						return;
					}
					if (visibleTabPage != null)
					{
						visibleTabPage.Visible = false;
					}
					if (this.selectedTab != null)
					{
						this.selectedTab.Visible = true;
					}
				}
			}
		}

		[Description("Indicates where the scroll buttons must be displayed. Used only when Multiline property is false.")]
		[Category("Behavior")]
		public XTabScrollButtonType ScrollButtonType
		{
			get
			{
				return this.scrollButtons.ButtonType;
			}
			set
			{
				// The null check lets the first assignment, made during construction, go through
				// before any scroll-button object exists.
				if (this.scrollButtons != null && value == this.scrollButtons.ButtonType)
				{
					return;
				}
				// Only the two built-in layouts can be chosen here; other values throw, and custom
				// scroll buttons are assigned through ScrollButton.
				if (value == XTabScrollButtonType.Custom)
				{
					throw new NotSupportedException();
				}
				if (value == XTabScrollButtonType.BothOnTheRight)
				{
					this.ScrollButton = new XTabScrollButtonsBothOnTheRight();
					return;
				}
				if (value != XTabScrollButtonType.LeftAndRight)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				this.ScrollButton = new XTabScrollButtonsLeftAndRight();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public XTabScrollButtonsBase ScrollButton
		{
			get
			{
				return this.scrollButtons;
			}
			set
			{
				if (value == this.scrollButtons)
				{
					return;
				}
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// The control owns its scroll-button object and disposes the one being replaced.
				if (this.scrollButtons != null)
				{
					this.scrollButtons.Dispose();
				}
				this.scrollButtons = value;
				this.scrollButtons.Owner = this;
				// Clearing overflow makes the next layout treat an overflow as newly entered, so
				// CalculateTabsRectangles resets firstVisibleTab and refreshes the new buttons.
				this.overflow = false;
				this.RefreshTabs(true);
			}
		}

		[Description("Back color for the scroll button. If set to Transparent, TabBackColor is used.")]
		[Category("AppearanceForTabs")]
		public Color ScrollButtonBackColor
		{
			get
			{
				return this.scrollButtonBackColor;
			}
			set
			{
				if (this.scrollButtonBackColor == value)
				{
					return;
				}
				this.scrollButtonBackColor = value;
				this.InvalidateTabs(false);
			}
		}

		[Browsable(false)]
		public bool CloseButtonIsPressed
		{
			// Set by OnMouseDown on a highlighted close button and cleared by OnMouseUp;
			// OnMouseClick closes the tab only while it is set.
			get
			{
				return this.closeButtonIsPressed;
			}
		}

		[Browsable(false)]
		public XTabPage HightlightedCloseButton
		{
			// Tab whose close button is under the mouse, kept up to date by OnMouseMove and
			// cleared by OnMouseLeave.
			get
			{
				return this.hightlightedCloseButton;
			}
		}

		[Browsable(false)]
		public StringFormat StringFormat
		{
			get
			{
				return this.stringFormat;
			}
		}

		[Browsable(false)]
		public Rectangle TabsBounds
		{
			get
			{
				// Starts at the padding offsets, spans the client width minus horizontal tab
				// padding, and is as tall as the laid-out tab rows. Example: width 300 with
				// padding Left 4 and Right 6 gives X 4 and width 290.
				Rectangle rectangle = base.ClientRectangle;
				rectangle.X = this.tabPadding.Left;
				rectangle.Y = this.tabPadding.Top;
				rectangle.Width = rectangle.Width - this.tabPadding.Left - this.tabPadding.Right;
				rectangle.Height = this.overallTabHeight;
				return rectangle;
			}
		}

		[Browsable(false)]
		public Rectangle TabsClientRectangle
		{
			get
			{
				Rectangle tabsBounds = this.TabsBounds;
				if (this.Overflow)
				{
					// While overflowing, the scroll buttons take width from the strip; with
					// LeftAndRight the strip also starts after the left button. Example: width 290
					// with two 16-pixel buttons leaves 258.
					switch (this.ScrollButtonType)
					{
					case XTabScrollButtonType.BothOnTheRight:
						tabsBounds.Width = (tabsBounds.Width - this.scrollButtons.ScrollLeftButtonBounds.Width - this.scrollButtons.ScrollRightButtonBounds.Width);
						break;
					case XTabScrollButtonType.LeftAndRight:
						tabsBounds.X = this.scrollButtons.ScrollLeftButtonBounds.Right;
						tabsBounds.Width = (tabsBounds.Width - this.scrollButtons.ScrollLeftButtonBounds.Width - this.scrollButtons.ScrollRightButtonBounds.Width);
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
				Rectangle result;
				// Page area below the tab strip: its top is offset by the strip height, the tab
				// padding bottom and the control's top Padding. Example: client 300x150, Padding
				// 3, strip 28, tab padding bottom 2 gives (3,33,294,114), deflated by a 1-pixel
				// pen to (4,34,292,112).
				if (this.CanShowTabs())
				{
					int num = this.overallTabHeight + this.tabPadding.Bottom + base.Padding.Top;
					result = new Rectangle(base.ClientRectangle.X + base.Padding.Left, base.ClientRectangle.Y + num, base.ClientRectangle.Width - base.Padding.Horizontal, base.ClientRectangle.Height - num - base.Padding.Bottom);
				}
				else
				{
					result = base.DisplayRectangle;
				}
				if (this.borderPen != null)
				{
					result.Inflate(-(int)this.borderPen.Width, -(int)this.borderPen.Width);
				}
				return result;
			}
		}

		[Browsable(false)]
		public Rectangle BordersDisplayRectangle
		{
			get
			{
				Rectangle result;
				// Like DisplayRectangle but ignores Padding and the border pen, giving the outer
				// frame below the strip that the border is drawn around.
				if (this.CanShowTabs())
				{
					int num = this.overallTabHeight + this.tabPadding.Bottom;
					result = new Rectangle(base.ClientRectangle.X, base.ClientRectangle.Y + num, base.ClientRectangle.Width, base.ClientRectangle.Height - num);
				}
				else
				{
					result = base.DisplayRectangle;
				}
				return result;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public bool Overflow
		{
			// True when single-row tabs reach past the right edge of the strip; recomputed by
			// CalculateTabsRectangles.
			get
			{
				return this.overflow;
			}
		}

		[Browsable(false)]
		public int TabHeight
		{
			get
			{
				// Fixed mode uses ItemSize.Height. Otherwise the first image list present sets the
				// height plus twice margin Y, at least MinItemSize.Height; without lists margin Y
				// is added to MinItemSize.Height. Example: list height 16, margin Y 3, min 20
				// gives 22; with no lists it gives 26.
				if (this.sizeMode == TabSizeMode.Fixed)
				{
					return this.itemSize.Height;
				}
				if (this.imageList != null)
				{
					return Math.Max((int)((float)this.imageList.ImageSize.Height + (float)this.tabMargin.Y * 2f), this.minItemSize.Height);
				}
				if (this.rightImageList != null)
				{
					return Math.Max((int)((float)this.rightImageList.ImageSize.Height + (float)this.tabMargin.Y * 2f), this.minItemSize.Height);
				}
				return this.minItemSize.Height + this.tabMargin.Y * 2;
			}
		}

		[Category("Appearance")]
		[Description("Theme for painting the control.")]
		[DefaultValue(XTabAppearance.Default)]
		public XTabAppearance Appearance
		{
			get
			{
				return this.appearance;
			}
			set
			{
				this.SetAppearance(value, false);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public XTabThemeBase TabTheme
		{
			get
			{
				return this.tabPainter;
			}
			set
			{
				// Assigning a custom painter sets Appearance to Custom and resets every property
				// to the new painter's defaults, overwriting customised values.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				this.tabPainter = value;
				this.tabPainter.Owner = this;
				this.appearance = XTabAppearance.Custom;
				if (!base.IsDisposed)
				{
					this.ResetAllPropertiesToDefault();
					if (base.Created)
					{
						base.Invalidate(true);
					}
				}
				if (this.ThemeChanged != null)
				{
					this.ThemeChanged(this, EventArgs.Empty);
				}
			}
		}

		[Browsable(false)]
		public int OverallTabHeight
		{
			get
			{
				return this.overallTabHeight;
			}
		}

		[Browsable(false)]
		public XImagesAnimator ImageAnimator
		{
			get
			{
				// Created on first use, mirroring Enabled and the stored frequency; each frame
				// change repaints the strip.
				if (this.imageAnimator == null)
				{
					this.imageAnimator = new XImagesAnimator();
					this.imageAnimator.Enabled = base.Enabled;
					this.imageAnimator.Frequency = this.imageAnimatorFrequency;
					this.imageAnimator.FrameChanged += this.ImageAnimator_FrameChanged;
				}
				return this.imageAnimator;
			}
		}

		[Browsable(false)]
		public XFlasher<XTabPage> Flasher
		{
			get
			{
				// Created on first use; a colour change repaints the strip. IsTabFlashed reports
				// false while it has not been created.
				if (this.flasher == null)
				{
					this.flasher = new XFlasher<XTabPage>();
					this.flasher.Enabled = base.Enabled;
					this.flasher.Frequency = this.flasherFrequency;
					this.flasher.ColorsChanged += this.Flasher_ColorsChanged;
				}
				return this.flasher;
			}
		}

		[Browsable(false)]
		public XTabPage LastSelectedTabPage
		{
			// Page that was selected before the latest selection change; cleared when that page is
			// removed.
			get
			{
				return this.lastSelectedTabPage;
			}
		}

		protected internal bool DesignMode
		{
			get
			{
				bool result;
				try
				{
					// Design time is also assumed under a designtime license context or inside a
					// process named devenv; if any check throws, runtime is assumed.
					result = (base.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime || XTabControl.IsRunningOnVisualStudio);
				}
				catch (Exception)
				{
					result = false;
				}
				return result;
			}
		}

		protected override Size DefaultSize
		{
			get
			{
				return new Size(300, 150);
			}
		}

		public void ResetAllPropertiesToDefault()
		{
			// GetMethods returns public methods of the runtime type, inherited ones included, in
			// no guaranteed order, so Reset methods must not depend on each other and must take no
			// parameters, because they are invoked with none.
			foreach (var methodInfo in base.GetType().GetMethods())
			{
				if (methodInfo.Name.StartsWith("Reset") && methodInfo.Name != "ResetAllPropertiesToDefault")
				{
					methodInfo.Invoke(this, null);
				}
			}
			// Panel title colours are pushed onto XPanel controls placed directly on a page, not
			// onto nested ones.
			foreach (object obj in this.tabPages)
			{
				XTabPage xtabPage = (XTabPage)obj;
				foreach (object obj2 in xtabPage.Controls)
				{
					Control control = (Control)obj2;
					XPanel xpanel;
					if ((xpanel = (control as XPanel)) != null)
					{
						xpanel.TitleBarBackColor = this.PanelsDefaultTitleBarBackColor;
						xpanel.TitleBarForeColor = this.PanelsDefaultTitleBarForeColor;
					}
				}
			}
		}

		public XTabPage GetVisibleTabPage()
		{
			// Returns the first page whose Control.Visible is true; outside virtual mode this is
			// the selected page.
			foreach (XTabPage xtabPage in this.tabPages)
			{
				if (xtabPage.Visible)
				{
					return xtabPage;
				}
			}
			return null;
		}

		public bool IsTabVisible(XTabPage tabPage)
		{
			if (tabPage == null)
			{
				throw new ArgumentNullException("tabPage");
			}
			if (tabPage.Parent != this)
			{
				throw new ArgumentException("Given tabPage is not owned by the XTabControl");
			}
			// Reports the layout flag from CalculateTabsVisibility, not Control.Visible, so a
			// hidden page can still have a visible tab.
			return tabPage.TabInfo.Visible;
		}

		public bool IsTabVisibleFull(XTabPage tabPage)
		{
			if (tabPage == null)
			{
				throw new ArgumentNullException("tabPage");
			}
			if (tabPage.Parent != this)
			{
				throw new ArgumentException("Given tabPage is not owned by the XTabControl");
			}
			// A tab counts as fully visible when tabs are shown, its layout flag is set, its right
			// edge does not pass the strip's client area, and it does not touch a scroll button.
			if ((!this.showTabs && !this.DesignMode) || !this.IsTabVisible(tabPage))
			{
				return false;
			}
			Rectangle clientRectangle = tabPage.TabInfo.ClientRectangle;
			Rectangle tabsClientRectangle = this.TabsClientRectangle;
			if (clientRectangle.Right > tabsClientRectangle.Right)
			{
				return false;
			}
			if (tabsClientRectangle.Bottom < tabsClientRectangle.Bottom)
			{
				return false;
			}
			if (this.Overflow && (this.scrollButtons.ScrollLeftButtonBounds.IntersectsWith(clientRectangle) || this.scrollButtons.ScrollRightButtonBounds.IntersectsWith(clientRectangle)))
			{
				return false;
			}
			return true;
		}

		public bool IsTabFlashed(XTabPage tabPage)
		{
			return this.flasher != null && this.flasher.IsFlashed(tabPage);
		}

		public XTabPage GetHitTest(Point point)
		{
			// Hidden tabs hit nothing outside design mode, and a point over a scroll button
			// belongs to that button rather than a tab.
			if (!this.showTabs && !this.DesignMode)
			{
				return null;
			}
			if (this.overflow && this.scrollButtons.GetHitTest(point) != 0)
			{
				return null;
			}
			foreach (object obj in this.Controls)
			{
				XTabPage xtabPage = (XTabPage)obj;
				if (xtabPage.TabInfo.Visible)
				{
					// The painter's tab path is used, so shaped tabs are hit exactly; tabs are
					// tested in collection order and the first match wins.
					using (GraphicsPath tabPath = this.tabPainter.GetTabPath(xtabPage))
					{
						if (tabPath.IsVisible(point))
						{
							return xtabPage;
						}
					}
				}
			}
			return null;
		}

		public bool CloseButtonIsVisible()
		{
			// Global check used by layout to reserve space: the type is not Never, the InTabs
			// position flag is set, and the two more-than-one-tab types need more than one page.
			bool flag = this.closeButtonVisibleType != XTabCloseButtonVisibleType.Never;
			bool flag2 = (this.closeButtonPositions & XTabCloseButtonPositions.InTabs) == XTabCloseButtonPositions.InTabs;
			bool flag3 = this.closeButtonVisibleType != XTabCloseButtonVisibleType.MoreThanOneTab || this.tabPages.Count > 1;
			bool flag4 = this.closeButtonVisibleType != XTabCloseButtonVisibleType.SelectedTabOnlyAndMoreThanOneTab || this.tabPages.Count > 1;
			return flag && flag2 && flag3 && flag4;
		}

		public bool CloseButtonIsVisible(XTabPage tabPage)
		{
			// Per-tab check used when painting and hit testing: only Normal pages qualify, and the
			// selected-only types match only the current selection.
			return tabPage != null && tabPage.TabPageType == XTabPageType.Normal && (this.closeButtonVisibleType == XTabCloseButtonVisibleType.Always || (this.closeButtonVisibleType == XTabCloseButtonVisibleType.SelectedTabOnly && tabPage == this.selectedTab) || (this.closeButtonVisibleType == XTabCloseButtonVisibleType.MoreThanOneTab && this.tabPages.Count > 1) || (this.closeButtonVisibleType == XTabCloseButtonVisibleType.SelectedTabOnlyAndMoreThanOneTab && tabPage == this.selectedTab && this.tabPages.Count > 1));
		}

		public XTabPage PreviousSelectableTab(XTabPage tabPage)
		{
			if (tabPage == null)
			{
				return null;
			}
			int tabIndex = this.PreviousSelectableTab(this.tabPages.IndexOf(tabPage));
			if (tabIndex == -1)
			{
				return null;
			}
			return this.tabPages[tabIndex];
		}

		public int PreviousSelectableTab(int tabIndex)
		{
			// An index past the end is clamped to the last page; the search starts just before the
			// given index and walks backwards. Example: index 3 with page 2 not selectable and
			// page 1 Normal returns 1; index 0 returns -1.
			if (tabIndex > this.tabPages.CountAll)
			{
				tabIndex = this.tabPages.CountAll - 1;
			}
			while (tabIndex > 0)
			{
				XTabPage xtabPage = this.tabPages[--tabIndex];
				if (xtabPage.TabPageType == XTabPageType.Normal && this.IsSelectable(xtabPage))
				{
					return tabIndex;
				}
			}
			return -1;
		}

		public XTabPage NextSelectableTab(XTabPage tabPage)
		{
			if (tabPage == null)
			{
				return null;
			}
			int tabIndex = this.NextSelectableTab(this.tabPages.IndexOf(tabPage));
			if (tabIndex == -1)
			{
				return null;
			}
			return this.tabPages[tabIndex];
		}

		public int NextSelectableTab(int tabIndex)
		{
			// A negative index becomes 0 and the search starts after it, so page 0 is not returned
			// from a negative start. It returns the first later Normal, selectable page, or -1.
			if (tabIndex < 0)
			{
				tabIndex = 0;
			}
			while (tabIndex < base.Controls.Count - 1)
			{
				XTabPage xtabPage = this.tabPages[++tabIndex];
				if (xtabPage.TabPageType == XTabPageType.Normal && this.IsSelectable(xtabPage))
				{
					return tabIndex;
				}
			}
			return -1;
		}

		public void SelectTab(string tabPageName)
		{
			// A name with no matching page key throws, with the name passed as the exception
			// argument.
			if (this.tabPages.ContainsKey(tabPageName))
			{
				XTabPage tabPage = this.tabPages[tabPageName];
				this.SelectTab(tabPage);
				return;
			}
			throw new ArgumentNullException(tabPageName);
		}

		public void SelectTab(XTabPage tabPage)
		{
			this.SelectedTab = tabPage;
		}

		public void SelectTab(int index)
		{
			this.SelectedIndex = index;
		}

		public void DeselectTab(int index)
		{
			// With fewer than two pages nothing can take over, so the call does nothing.
			if (this.tabPages.CountAll < 2)
			{
				return;
			}
			// The page after the index is preferred, then the one before; if neither is selectable
			// nothing happens and no events are raised. The given page does not have to be the
			// selected one.
			int num = this.NextSelectableTab(index);
			if (num == -1)
			{
				num = this.PreviousSelectableTab(index);
			}
			if (num != -1)
			{
				if (this.Deselecting != null)
				{
					XTabControlCancelEventArgs cancelArgs = new XTabControlCancelEventArgs(this.tabPages[index], index, false, TabControlAction.Deselecting);
					this.Deselecting(this, cancelArgs);
					if (cancelArgs.Cancel)
					{
						return;
					}
				}
				this.SelectTab(num);
				if (this.Deselected != null)
				{
					this.Deselected(this, new XTabControlEventArgs(this.tabPages[index], index, TabControlAction.Deselected));
				}
			}
		}

		public void DeselectTab(string tabPageName)
		{
			if (this.tabPages.CountAll < 2)
			{
				return;
			}
			int num = this.tabPages.IndexOfKey(tabPageName);
			if (num != -1)
			{
				this.DeselectTab(num);
			}
		}

		public void DeselectTab(XTabPage tabPage)
		{
			int index = this.tabPages.IndexOf(tabPage);
			this.DeselectTab(index);
		}

		public void RefreshTabs(bool full)
		{
			// Layout needs a live handle; until OnCreateControl, setters only store their values.
			if (base.IsDisposed || !base.Created)
			{
				return;
			}
			// A full refresh recomputes all geometry and the selected tab's placement; otherwise
			// it only lays out children and repaints the strip band.
			if (full)
			{
				this.CalculateAbsolutePositions();
				this.ReorderSelectedTab(true);
			}
			base.PerformLayout();
			this.InvalidateTabs(full);
		}

		public void InvalidateTabs(bool full)
		{
			try
			{
				if (!base.IsDisposed && base.Created)
				{
					if (full)
					{
						base.Invalidate();
					}
					else
					{
						// A partial repaint covers only the top band through the strip's bottom
						// edge plus one pixel; exceptions during invalidation are swallowed.
						base.Invalidate(new Rectangle(0, 0, base.Width, this.overallTabHeight + 1));
					}
				}
			}
			catch
			{
			}
		}

		public void EnsureVisible(XTabPage tabPage)
		{
			this.EnsureVisible(tabPage, true);
		}

		public virtual void EnsureVisible(XTabPage tabPage, bool recalculate)
		{
			if (tabPage == null)
			{
				throw new ArgumentNullException("tabPage");
			}
			if (tabPage.Parent != this)
			{
				throw new ArgumentException("Given tabPage is not owned by the XTabControl");
			}
			if (this.IsTabVisibleFull(tabPage))
			{
				return;
			}
			// The available width leaves room for the selected tab's inflation.
			int num = this.TabsClientRectangle.Width - this.selectedTabInflate.Width;
			XTabInfo tabInfo = tabPage.TabInfo;
			int num2 = this.tabPages.IndexOf(tabPage);
			XTabScrollType direction = XTabScrollType.Left;
			if (this.firstVisibleTab != null)
			{
				int num3 = this.tabPages.IndexOf(this.firstVisibleTab);
				// Scrolling right makes the target the last visible tab: tab widths plus spacing
				// are summed backwards from it until the width is used up, stepping forward one if
				// the sum overshoots. Example: width 200, tabs 80 wide with spacing 2, target 5:
				// 82, 164, 246 stops at 3 and overshoots, so 4 becomes first visible.
				if (num2 > num3)
				{
					direction = XTabScrollType.Right;
					int num4 = 0;
					while (num2 >= 0)
					{
						int width = this.tabPages[num2].TabInfo.ClientRectangleAbsolute.Width;
						num4 += width + this.spaceBetweenTabs;
						if (num4 >= num)
						{
							break;
						}
						num2--;
					}
					// If no earlier tab fills the width the loop ends at -1, which is clamped to
					// the first page. When scrolling left, or with no first visible tab, the
					// target itself becomes the first visible tab.
					if (num2 != tabInfo.Index && num4 > num)
					{
						num2++;
					}
					else if (num2 < 0)
					{
						num2 = 0;
					}
				}
			}
			if (this.TabScrolling != null)
			{
				XTabScrollCancelEventArgs xtabScrollCancelEventArgs = new XTabScrollCancelEventArgs(direction);
				this.TabScrolling(this, xtabScrollCancelEventArgs);
				if (xtabScrollCancelEventArgs.Cancel)
				{
					return;
				}
			}
			this.firstVisibleTab = this.tabPages[num2];
			// With recalculate false only firstVisibleTab is stored; the caller must recompute
			// rectangles itself, as CalculateAbsolutePositions does after
			// ReorderSelectedTab(false).
			if (recalculate)
			{
				this.CalculateTabsRectangles();
				this.InvalidateTabs(true);
			}
			if (this.TabScrolled != null)
			{
				this.TabScrolled(this, new XTabScrollEventArgs(direction));
			}
		}

		public virtual void ScrollLeft()
		{
			XTabPage firstVisibleTab = this.FirstVisibleTab;
			if (firstVisibleTab == null)
			{
				return;
			}
			// Brings the tab before the current first visible one into view, clamped at the first
			// page; EnsureVisible does nothing if that tab is already fully shown.
			int num = firstVisibleTab.TabInfo.Index - 1;
			if (num < 0)
			{
				num = 0;
			}
			this.EnsureVisible(this.tabPages[num]);
		}

		public virtual void ScrollRight()
		{
			XTabPage lastVisibleTab = this.LastVisibleTab;
			if (lastVisibleTab == null)
			{
				return;
			}
			int num = lastVisibleTab.TabInfo.Index;
			// If the last visible tab is already fully shown, the next one is targeted instead,
			// clamped to the last page, and EnsureVisible places it at the right end.
			if (this.IsTabVisibleFull(this.tabPages[num]))
			{
				num++;
			}
			if (num >= this.tabPages.CountAll)
			{
				num = this.tabPages.CountAll - 1;
			}
			this.EnsureVisible(this.tabPages[num]);
		}

		public virtual Rectangle GetTabClientRectangle(XTabPage tabPage)
		{
			Rectangle rectangle = tabPage.TabInfo.ClientRectangle;
			// The selected tab grows left, right and upward but not downward, so it stays on the
			// page edge. Example: (10,5,80,24) with inflate (2,3) becomes (8,2,84,27). Selected
			// inflation takes precedence over hot inflation.
			if (tabPage == this.selectedTab)
			{
				rectangle = new Rectangle(rectangle.X - this.selectedTabInflate.Width, rectangle.Y - this.selectedTabInflate.Height, rectangle.Width + this.selectedTabInflate.Width * 2, rectangle.Height + this.selectedTabInflate.Height);
			}
			else if (tabPage == this.hotTab)
			{
				rectangle = new Rectangle(rectangle.X - this.hotTabInflate.Width, rectangle.Y - this.hotTabInflate.Height, rectangle.Width + this.hotTabInflate.Width * 2, rectangle.Height + this.hotTabInflate.Height);
			}
			return rectangle;
		}

		public Size GetCloseButtonMaxSize()
		{
			// Width and height are maximised separately over the four close images, so all states
			// fit one box; (0,0) when no images are set, which makes layout leave out the close
			// button.
			int num = 0;
			int num2 = 0;
			if (this.closeButtonImage != null)
			{
				num = Math.Max(num, this.closeButtonImage.Width);
				num2 = Math.Max(num2, this.closeButtonImage.Height);
			}
			if (this.closeButtonImageForSelectedTab != null)
			{
				num = Math.Max(num, this.closeButtonImageForSelectedTab.Width);
				num2 = Math.Max(num2, this.closeButtonImageForSelectedTab.Height);
			}
			if (this.closeButtonHotImage != null)
			{
				num = Math.Max(num, this.closeButtonHotImage.Width);
				num2 = Math.Max(num2, this.closeButtonHotImage.Height);
			}
			if (this.closeButtonPressedImage != null)
			{
				num = Math.Max(num, this.closeButtonPressedImage.Width);
				num2 = Math.Max(num2, this.closeButtonPressedImage.Height);
			}
			return new Size(num, num2);
		}

		public XTabPage GetNewTabButton()
		{
			if (!this.newTabButtonVisible)
			{
				return null;
			}
			// Searched from the end because OnControlAdded keeps the button as the last page.
			for (int i = base.Controls.Count - 1; i >= 0; i--)
			{
				XTabPage xtabPage = (XTabPage)base.Controls[i];
				if (xtabPage.TabPageType == XTabPageType.NewTabButton)
				{
					return xtabPage;
				}
			}
			return null;
		}

		public virtual bool CanShowTabs()
		{
			// Tabs need ShowTabs or design mode, positive space inside the tab padding, a positive
			// item width in Fixed mode and a positive TabHeight.
			return (this.showTabs || this.DesignMode) && base.ClientRectangle.Width - this.tabPadding.Horizontal > 0 && base.ClientRectangle.Height - this.tabPadding.Vertical > 0 && ((this.sizeMode != TabSizeMode.Fixed || this.itemSize.Width > 0) && this.TabHeight > 0);
		}

		/// <summary>
		/// These Reset methods assign the painter's default through the public setters, so
		/// validation, relayout and changed events run; ResetAllPropertiesToDefault finds them by
		/// name, and the designer pairs them with the ShouldSerialize methods by the same naming
		/// convention.
		/// </summary>
		public virtual void ResetTabPadding()
		{
			this.TabPadding = this.tabPainter.DefaultTabPadding;
		}

		public virtual void ResetTabMargin()
		{
			this.TabMargin = this.tabPainter.DefaultTabMargin;
		}

		public virtual void ResetTabMaxTextWidth()
		{
			this.TabMaxTextWidth = this.tabPainter.DefaultTabMaxTextWidth;
		}

		public virtual void ResetCloseButtonPositions()
		{
			this.CloseButtonPositions = this.tabPainter.DefaultCloseButtonPositions;
		}

		public void ResetCloseButtonImage()
		{
			this.CloseButtonImage = this.TabTheme.DefaultCloseButtonImage;
		}

		public void ResetCloseButtonImageForSelectedTab()
		{
			this.CloseButtonImageForSelectedTab = this.TabTheme.DefaultCloseButtonImageForSelectedTab;
		}

		public void ResetCloseButtonHotImage()
		{
			this.CloseButtonHotImage = this.TabTheme.DefaultCloseButtonHotImage;
		}

		public void ResetCloseButtonPressedImage()
		{
			this.CloseButtonPressedImage = this.TabTheme.DefaultCloseButtonPressedImage;
		}

		public virtual void ResetNewTabButtonVisible()
		{
			this.NewTabButtonVisible = this.tabPainter.DefaultNewTabButtonVisible;
		}

		public virtual void ResetNewTabButtonWidth()
		{
			this.NewTabButtonWidth = this.tabPainter.DefaultNewTabButtonWidth;
		}

		public virtual void ResetNewTabButtonImage()
		{
			this.NewTabButtonImage = this.tabPainter.DefaultNewTabButtonImage;
		}

		public virtual void ResetNewTabButtonHotImage()
		{
			this.NewTabButtonHotImage = this.tabPainter.DefaultNewTabButtonHotImage;
		}

		public virtual void ResetMinItemSize()
		{
			this.MinItemSize = this.tabPainter.DefaultMinItemSize;
		}

		public virtual void ResetItemSize()
		{
			this.ItemSize = this.tabPainter.DefaultItemSize;
		}

		public virtual void ResetSizeMode()
		{
			this.SizeMode = this.tabPainter.DefaultSizeMode;
		}

		public virtual void ResetMultiline()
		{
			this.Multiline = this.tabPainter.DefaultMultiline;
		}

		public void ResetScrollButtonType()
		{
			this.ScrollButtonType = this.tabPainter.DefaultScrollButtonType;
		}

		public void ResetHotTabInflate()
		{
			this.HotTabInflate = this.tabPainter.DefaultHotTabInflate;
		}

		public void ResetSelectedTabInflate()
		{
			this.SelectedTabInflate = this.tabPainter.DefaultSelectedTabInflate;
		}

		public void ResetSpaceBetweenTabs()
		{
			this.SpaceBetweenTabs = this.tabPainter.DefaultSpaceBetweenTabs;
		}

		public void ResetTabForeColor()
		{
			this.TabForeColor = this.tabPainter.DefaultTabForeColor;
		}

		public void ResetHotTabForeColor()
		{
			this.HotTabForeColor = this.tabPainter.DefaultHotTabForeColor;
		}

		public void ResetHotTabBackColor()
		{
			this.HotTabBackColor = this.tabPainter.DefaultHotTabBackColor;
		}

		public void ResetBackColor()
		{
			this.BackColor = this.tabPainter.DefaultBackColor;
		}

		public void ResetTabBackColor()
		{
			this.TabBackColor = this.tabPainter.DefaultTabBackColor;
		}

		public void ResetSelectedTabBackColor()
		{
			this.SelectedTabBackColor = this.tabPainter.DefaultSelectedTabBackColor;
		}

		public void ResetSelectedTabForeColor()
		{
			this.SelectedTabForeColor = this.tabPainter.DefaultSelectedTabForeColor;
		}

		public void ResetSelectedTabFont()
		{
			this.SelectedTabFont = this.tabPainter.DefaultSelectedTabFont;
		}

		public void ResetTabPageBackColor()
		{
			this.TabPageBackColor = this.tabPainter.DefaultTabPageBackColor;
		}

		public override void ResetForeColor()
		{
			// A Transparent default means the painter has no fore colour, and the current
			// ForeColor is kept.
			Color defaultForeColor = this.tabPainter.DefaultForeColor;
			if (defaultForeColor != Color.Transparent)
			{
				this.ForeColor = defaultForeColor;
			}
		}

		public void ResetBorderColor()
		{
			this.BorderColor = this.tabPainter.DefaultBorderColor;
		}

		public void ResetBorderRadius()
		{
			this.BorderRadius = this.tabPainter.DefaultBorderRadius;
		}

		public void ResetBorderTabTopRadius()
		{
			this.BorderTabTopRadius = this.tabPainter.DefaultBorderTabTopRadius;
		}

		public void ResetPanelsDefaultTitleBarBackColor()
		{
			this.PanelsDefaultTitleBarBackColor = this.tabPainter.DefaultPanelsDefaultTitleBarBackColor;
		}

		public void ResetPanelsDefaultTitleBarForeColor()
		{
			this.PanelsDefaultTitleBarForeColor = this.tabPainter.DefaultPanelsDefaultTitleBarForeColor;
		}

		public void ResetCloseButtonVisibleType()
		{
			this.CloseButtonVisibleType = this.tabPainter.DefaultCloseButtonVisibleType;
		}

		public void ResetScrollButtonBackColor()
		{
			this.ScrollButtonBackColor = this.tabPainter.DefaultScrollButtonBackColor;
		}

		/// <summary>
		/// Lets the scroll-button object raise ScrollButtonClick on this control's behalf.
		/// </summary>
		internal void FireScrollButtonClick(XScrollButtonCancelEventArgs e)
		{
			if (this.ScrollButtonClick != null)
			{
				this.ScrollButtonClick(this, e);
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			// Runs after the child has joined Controls; anything that is not an XTabPage throws
			// here.
			XTabPage xtabPage = e.Control as XTabPage;
			if (xtabPage == null)
			{
				throw new InvalidCastException("Only a XTabPage based object can be added to the Control");
			}
			// The first page added becomes the first visible tab.
			if (this.firstVisibleTab == null)
			{
				this.firstVisibleTab = this.tabPages[0];
			}
			// With nothing selected, the first page is selected (ignored if it is not Normal);
			// otherwise the new page gets a handle and stays hidden behind the current one.
			if (this.SelectedTab == null)
			{
				this.SelectedIndex = 0;
			}
			else
			{
				xtabPage.CreateControl();
				xtabPage.Visible = false;
			}
			this.RefreshTabs(true);
			xtabPage.ImageChanging += this.XTabPage_ImageChanging;
			xtabPage.ImageChanged += this.XTabPage_ImageChanged;
			xtabPage.HotImageChanging += this.XTabPage_HotImageChanging;
			xtabPage.HotImageChanged += this.XTabPage_HotImageChanged;
			xtabPage.FlashBackColorChanged += this.XTabPage_FlashColorChanged;
			xtabPage.TextChanged += this.XTabPage_TextChanged;
			// Animated images and distinct flash colours are registered with the lazily created
			// helpers.
			if (xtabPage.Image != null && XImagesAnimator.CanAnimate(xtabPage.Image))
			{
				this.ImageAnimator.Add(xtabPage.Image);
			}
			if (xtabPage.FlashBackColor != Color.Transparent && xtabPage.FlashBackColor != xtabPage.BackColor)
			{
				this.Flasher.Add(xtabPage);
			}
			base.OnControlAdded(e);
			// Keeps the new-tab button last: it is removed and re-added behind the new page while
			// disableOnControlRemovedEvent suppresses OnControlRemoved. The re-add runs this
			// method again, but the button's own type stops a second move.
			if (this.newTabButtonVisible && xtabPage.TabPageType != XTabPageType.NewTabButton)
			{
				XTabPage newTabButton = this.GetNewTabButton();
				if (newTabButton != null)
				{
					try
					{
						this.disableOnControlRemovedEvent = true;
						this.tabPages.Remove(newTabButton);
						this.tabPages.Add(newTabButton);
					}
					finally
					{
						this.disableOnControlRemovedEvent = false;
					}
				}
			}
			// The parent is repainted too, since the control supports transparent back colours.
			if (base.Parent != null)
			{
				base.Parent.Invalidate();
			}
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			// Set while OnControlAdded moves the new-tab button, so that move does not unsubscribe
			// handlers, move the selection or add another button.
			if (this.disableOnControlRemovedEvent)
			{
				return;
			}
			XTabPage xtabPage = e.Control as XTabPage;
			if (xtabPage == null)
			{
				return;
			}
			xtabPage.ImageChanging -= this.XTabPage_ImageChanging;
			xtabPage.ImageChanged -= this.XTabPage_ImageChanged;
			xtabPage.HotImageChanging -= this.XTabPage_HotImageChanging;
			xtabPage.HotImageChanged -= this.XTabPage_HotImageChanged;
			xtabPage.FlashBackColorChanged -= this.XTabPage_FlashColorChanged;
			xtabPage.TextChanged -= this.XTabPage_TextChanged;
			if (this.flasher != null)
			{
				this.flasher.Remove(xtabPage);
			}
			if (xtabPage.Image != null && this.imageAnimator != null)
			{
				this.imageAnimator.Remove(xtabPage.Image);
			}
			// TabInfo.Index still holds the removed page's old position, so the page now just
			// before that position, or the first page, becomes the first visible tab.
			if (this.firstVisibleTab != null && this.firstVisibleTab == e.Control)
			{
				if (base.Controls.Count == 0)
				{
					this.firstVisibleTab = null;
				}
				else
				{
					int index = this.firstVisibleTab.TabInfo.Index;
					if (index == 0)
					{
						this.firstVisibleTab = this.tabPages[0];
					}
					else
					{
						this.firstVisibleTab = this.tabPages[index - 1];
					}
				}
			}
			if (this.selectedTab == e.Control)
			{
				if (base.Controls.Count == 0)
				{
					this.SelectedTab = null;
				}
				else
				{
					// The replacement is chosen from the removed page's old index. Example with
					// A,B,C,+: removing selected C finds + at index 2, not Normal, so B is
					// selected; removing selected B finds C at index 1 and selects C.
					int index2 = ((XTabPage)e.Control).TabInfo.Index;
					if (index2 == 0)
					{
						this.SelectedTab = this.tabPages[0];
					}
					else if (index2 >= this.tabPages.Count || this.tabPages[index2].TabPageType != XTabPageType.Normal)
					{
						this.SelectedTab = this.tabPages[index2 - 1];
					}
					else
					{
						this.SelectedTab = this.tabPages[index2];
					}
				}
			}
			// The SelectedTab setter above may have recorded the removed page as the last selected
			// one, so this check must come after it.
			if (xtabPage == this.lastSelectedTabPage)
			{
				this.lastSelectedTabPage = null;
			}
			// Removing the new-tab button while the feature is on brings it back; the add is
			// posted to the current synchronization context, so it runs after this removal
			// completes rather than inside it.
			if (xtabPage.TabPageType == XTabPageType.NewTabButton && this.newTabButtonVisible)
			{
				AsyncOperationManager.CreateOperation(null).Post(delegate(object obj)
				{
					this.AddNewTabButton();
				}, null);
			}
			// Geometry is recomputed directly, because the removed page's rectangles and the
			// remaining indices are stale.
			this.CalculateAbsolutePositions();
			this.InvalidateTabs(true);
			base.OnControlRemoved(e);
		}

		/// <summary>
		/// Protected virtual raisers for the change events; overrides should call the base method
		/// so subscribers are still notified.
		/// </summary>
		protected virtual void OnHotTabBackColorChanged()
		{
			if (this.HotTabBackColorChanged != null)
			{
				this.HotTabBackColorChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabForeColorChanged()
		{
			if (this.TabForeColorChanged != null)
			{
				this.TabForeColorChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabBackColorChanged()
		{
			if (this.TabBackColorChanged != null)
			{
				this.TabBackColorChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnHotTabForeColorChanged()
		{
			if (this.HotTabForeColorChanged != null)
			{
				this.HotTabForeColorChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnHotTabInflateChanged()
		{
			if (this.HotTabInflateChanged != null)
			{
				this.HotTabInflateChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnSelectedTabInflateChanged()
		{
			if (this.SelectedTabInflateChanged != null)
			{
				this.SelectedTabInflateChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnSpaceBeetweenTabsChanged()
		{
			if (this.SpaceBeetweenTabsChanged != null)
			{
				this.SpaceBeetweenTabsChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnThemeChanged()
		{
			if (this.ThemeChanged != null)
			{
				this.ThemeChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabPaddingChanged()
		{
			if (this.TabPaddingChanged != null)
			{
				this.TabPaddingChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabMarginChanged()
		{
			if (this.TabMarginChanged != null)
			{
				this.TabMarginChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTabMaxTextWidthChanged()
		{
			if (this.TabMaxTextWidthChanged != null)
			{
				this.TabMaxTextWidthChanged(this, EventArgs.Empty);
			}
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			// Only the width factor is compared, and the same factor is not applied twice in a
			// row; previousFactor starts at 0, so the first call always scales.
			if (factor.Width == this.previousFactor)
			{
				return;
			}
			this.previousFactor = factor.Width;
			// Fields are scaled directly to avoid a relayout per property, and OnTabPaddingChanged
			// is raised by hand at the end. Example: factor 1.5 turns MinItemSize (40,20) into
			// (60,30).
			this.minItemSize = new Size((int)((float)this.minItemSize.Width * factor.Width), (int)((float)this.minItemSize.Height * factor.Height));
			this.tabPadding = new Padding((int)((float)this.tabPadding.Left * factor.Width), (int)((float)this.tabPadding.Top * factor.Height), (int)((float)this.tabPadding.Right * factor.Width), (int)((float)this.tabPadding.Bottom * factor.Height));
			this.CalculateBiggestFont();
			this.RefreshTabs(true);
			if (this.Overflow)
			{
				this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
			}
			this.OnTabPaddingChanged();
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			if (base.IsDisposed || !base.Created)
			{
				return;
			}
			// Only multiline layout wraps on width, so only it recomputes absolute positions; a
			// single row just updates the scroll buttons and which tabs fit.
			if (this.multiline)
			{
				this.CalculateAbsolutePositions();
				base.PerformLayout();
			}
			else
			{
				if (this.Overflow)
				{
					this.scrollButtons.OnClientSizeChanged(e);
				}
				this.CalculateTabsVisibility();
			}
			base.Invalidate(false);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// A new control font can change which font is wider, so the measuring font is chosen
			// again before relayout.
			this.CalculateBiggestFont();
			if (!base.IsDisposed && base.Created)
			{
				if (this.scrollButtons != null)
				{
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
				this.RefreshTabs(true);
			}
		}

		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);
			if (!base.IsDisposed && base.Created)
			{
				if (this.scrollButtons != null)
				{
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
				this.RefreshTabs(true);
			}
		}

		/// <summary>
		/// Hides Control.RecreateHandle: pages are taken out before the handle is rebuilt and put
		/// back afterwards, and the selected index is restored, raising the selection events again.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected new void RecreateHandle()
		{
			int selectedIndex = this.SelectedIndex;
			XTabPage[] array = this.TabPages.ToArray();
			this.tabPages.Clear();
			base.RecreateHandle();
			for (int i = 0; i < array.Length; i++)
			{
				this.TabPages.Add(array[i]);
			}
			this.SelectedIndex = selectedIndex;
		}

		protected override bool ProcessMnemonic(char charCode)
		{
			// Selects the first page, other than the current one, whose text has a mnemonic
			// matching the key; otherwise the base handling applies.
			if (this.useMnemonic && base.Enabled && this.tabPages != null)
			{
				foreach (object obj in this.tabPages)
				{
					XTabPage xtabPage = (XTabPage)obj;
					if (xtabPage != this.SelectedTab && Control.IsMnemonic(charCode, xtabPage.Text))
					{
						this.SelectedTab = xtabPage;
						return true;
					}
				}
			}
			return base.ProcessMnemonic(charCode);
		}

		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues(e);
			// Shows prefixes when Alt is held; nothing here switches them back to Hide.
			if (this.useMnemonic && (Control.ModifierKeys & Keys.Alt) == Keys.Alt)
			{
				this.stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Left and Right are treated as input keys so they reach OnKeyDown instead of moving
			// focus between controls.
			if ((keyData & Keys.KeyCode) == Keys.Left || (keyData & Keys.KeyCode) == Keys.Right)
			{
				return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			this.ProcessShortcuts(e);
		}

		protected virtual void ProcessShortcuts(KeyEventArgs e)
		{
			try
			{
				int num = -1;
				Keys keyCode = e.KeyCode;
				// Plain arrows move the selection to the neighbouring selectable tab; Ctrl plus an
				// arrow only scrolls the strip and leaves the key unhandled.
				if (keyCode == Keys.Right)
				{
					if (e.Control)
					{
						this.ScrollRight();
					}
					else
					{
						num = this.NextSelectableTab(this.SelectedIndex);
					}
				}
				else if (keyCode == Keys.Left)
				{
					if (e.Control)
					{
						this.ScrollLeft();
					}
					else
					{
						num = this.PreviousSelectableTab(this.SelectedIndex);
					}
				}
				else if (keyCode == Keys.Tab && e.Control && this.tabPages.CountAll > 1)
				{
					if (!e.Shift)
					{
						num = this.NextSelectableTab(this.tabPages.IndexOf(this.selectedTab));
						if (num == -1)
						{
							num = 0;
						}
					}
					else
					{
						num = this.PreviousSelectableTab(this.tabPages.IndexOf(this.selectedTab));
						if (num == -1)
						{
							num = this.tabPages.Count - 1;
						}
					}
				}
				if (num >= 0)
				{
					this.SelectedIndex = num;
					e.Handled = true;
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				// The painter draws everything; base.OnPaint then raises Paint. Drawing is skipped
				// when hidden or zero-sized, and exceptions are swallowed so a painter error does
				// not escalate.
				if (!base.IsDisposed && base.Created && base.Visible && base.ClientRectangle.Width != 0 && base.ClientRectangle.Height != 0)
				{
					this.tabPainter.PaintContent(e);
					base.OnPaint(e);
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				base.OnMouseDown(e);
				this.closeButtonIsPressed = false;
				if (e.Button != MouseButtons.Left)
				{
					return;
				}
				// Only left presses inside the tab band are handled, and the scroll buttons get
				// the first chance to consume them.
				if (e.Y >= this.overallTabHeight)
				{
					return;
				}
				if (this.overflow && this.scrollButtons.OnMouseDown(e))
				{
					return;
				}
				XTabPage hitTest = this.GetHitTest(e.Location);
				if (hitTest != null)
				{
					// A press on the highlighted close button only marks it pressed, without
					// selecting the tab; closing happens in OnMouseClick.
					if (!this.closeButtonIsPressed && hitTest == this.hightlightedCloseButton)
					{
						this.closeButtonIsPressed = true;
						this.InvalidateTabs(false);
					}
					else if (hitTest.TabPageType == XTabPageType.Normal && hitTest.Enabled && this.IsSelectable(hitTest))
					{
						this.SelectedTab = hitTest;
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Focus is taken in finally, so the control gains focus even for right-clicks and
				// presses outside the strip.
				base.Focus();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			try
			{
				// Releases are forwarded to the scroll buttons, and a pending close-button press
				// is cleared and repainted.
				if (this.overflow)
				{
					this.scrollButtons.OnMouseUp(e);
				}
				if (this.closeButtonIsPressed)
				{
					this.closeButtonIsPressed = false;
					this.InvalidateTabs(false);
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			try
			{
				if (!base.Enabled)
				{
					return;
				}
				XTabPage hitTest = this.GetHitTest(e.Location);
				if (hitTest == null || !hitTest.Enabled)
				{
					return;
				}
				// The tab closes only when the press started on this same close button; a handler
				// can cancel, and in design mode the page is never removed.
				if (this.closeButtonIsPressed && hitTest == this.hightlightedCloseButton)
				{
					bool flag = false;
					if (this.TabCloseButtonClicked != null)
					{
						XTabCloseButtonClickCancelEventArgs xtabCloseButtonClickCancelEventArgs = new XTabCloseButtonClickCancelEventArgs(hitTest, e);
						this.TabCloseButtonClicked(this, xtabCloseButtonClickCancelEventArgs);
						flag = xtabCloseButtonClickCancelEventArgs.Cancel;
					}
					if (!flag && !this.DesignMode)
					{
						this.tabPages.Remove(hitTest);
					}
				}
				else
				{
					if (hitTest.TabPageType == XTabPageType.NewTabButton)
					{
						if (this.NewTabButtonClick != null)
						{
							this.NewTabButtonClick(this, new XTabClickEventArgs(hitTest, e));
						}
					}
					else if (this.TabMouseClick != null)
					{
						this.TabMouseClick(this, new XTabClickEventArgs(hitTest, e));
					}
					// Right-clicks not over a close button open the tab's own menu, or the
					// control's menu, with Tag set to the clicked tab so menu handlers know which
					// tab it was.
					if (e.Button == MouseButtons.Right && this.hightlightedCloseButton == null)
					{
						if (hitTest.TabContextMenuStrip != null)
						{
							hitTest.TabContextMenuStrip.Tag = hitTest;
							hitTest.TabContextMenuStrip.Show(this, e.Location);
						}
						else if (this.contextMenuStrip != null)
						{
							this.contextMenuStrip.Tag = hitTest;
							this.contextMenuStrip.Show(this, e.Location);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			try
			{
				XTabPage hitTest = this.GetHitTest(e.Location);
				if (hitTest == null)
				{
					return;
				}
				// Double-clicks on the new-tab button raise nothing.
				if (hitTest.TabPageType != XTabPageType.NewTabButton && this.TabMouseDoubleClick != null)
				{
					this.TabMouseDoubleClick(this, new XTabClickEventArgs(hitTest, e));
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				base.OnMouseMove(e);
				bool flag = false;
				// When a scroll button consumes the move, hot tracking and close-button
				// highlighting are skipped for this move.
				if (this.Overflow)
				{
					flag = this.scrollButtons.OnMouseMove(e);
				}
				XTabPage hitTest = this.GetHitTest(e.Location);
				bool flag2 = false;
				if (!flag && hitTest != null && hitTest.Selectable)
				{
					// Hovering selects the tab under the cursor when TabHotChange is on; otherwise
					// the hot tab is tracked only while at least one hot colour is not
					// Transparent.
					if (this.tabHotChange && !this.DesignMode)
					{
						this.SelectedTab = hitTest;
					}
					else if (this.hotTabBackColor != Color.Transparent || this.hotTabForeColor != Color.Transparent)
					{
						if (this.hotTab != hitTest)
						{
							this.hotTab = hitTest;
							flag2 = true;
						}
					}
					else if (this.hotTab != null)
					{
						this.hotTab = null;
						flag2 = true;
					}
				}
				bool flag3 = true;
				// The close button is highlighted when the cursor is inside the painter's close
				// rectangle for a tab that shows one; every other position clears the highlight.
				if (!flag && hitTest != null && this.CloseButtonIsVisible(hitTest) && (this.closeButtonPositions & XTabCloseButtonPositions.InTabs) != 0 && this.TabTheme.GetCloseButtonRectangle(hitTest).Contains(e.Location))
				{
					this.hightlightedCloseButton = hitTest;
					flag3 = false;
					flag2 = true;
				}
				if (flag3 && this.hightlightedCloseButton != null)
				{
					this.hightlightedCloseButton = null;
					flag2 = true;
				}
				// The strip is repainted only when the hot tab or the highlight changed.
				if (flag2)
				{
					this.InvalidateTabs(false);
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			try
			{
				base.OnMouseLeave(e);
				if (this.overflow)
				{
					this.scrollButtons.OnMouseLeave(e);
				}
				// Leaving the control drops hot tracking and repaints; the close highlight is
				// cleared as well, so a later click cannot close a tab.
				if (this.hotTab != null)
				{
					this.hotTab = null;
					this.InvalidateTabs(false);
				}
				if (this.hightlightedCloseButton != null)
				{
					this.hightlightedCloseButton = null;
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			try
			{
				base.OnMouseCaptureChanged(e);
				if (this.overflow)
				{
					this.scrollButtons.OnMouseCaptureChanged(e);
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Page references are dropped and the owned helpers (painter link, animator,
				// flasher, string format, selected font, border pen, scroll buttons) are released;
				// image lists are only unsubscribed, not disposed. Exceptions are swallowed and
				// base.Dispose still runs.
				if (disposing)
				{
					this.lastSelectedTabPage = null;
					this.selectedTab = null;
					this.firstVisibleTab = null;
					this.hotTab = null;
					this.hightlightedCloseButton = null;
					if (this.tabPainter != null)
					{
						this.tabPainter.Owner = null;
						this.tabPainter = null;
					}
					if (this.imageAnimator != null)
					{
						this.imageAnimator.FrameChanged -= this.ImageAnimator_FrameChanged;
						this.imageAnimator.Dispose();
						this.imageAnimator = null;
					}
					if (this.flasher != null)
					{
						this.flasher.ColorsChanged -= this.Flasher_ColorsChanged;
						this.flasher.Dispose();
						this.flasher = null;
					}
					this.ReleaseImageList();
					this.ReleaseRightImageList();
					this.multilineTabsOrder.Clear();
					if (this.stringFormat != null)
					{
						this.stringFormat.Dispose();
						this.stringFormat = null;
					}
					if (this.selectedTabFont != null)
					{
						this.selectedTabFont.Dispose();
						this.selectedTabFont = null;
					}
					if (this.borderPen != null)
					{
						this.borderPen.Dispose();
						this.borderPen = null;
					}
					if (this.scrollButtons != null)
					{
						this.scrollButtons.Dispose();
						this.scrollButtons = null;
					}
				}
			}
			catch (Exception)
			{
			}
			base.Dispose(disposing);
		}

		protected override void OnCreateControl()
		{
			// First point at which layout can run: RefreshTabs and CalculateBiggestFont both need
			// a created handle.
			base.OnCreateControl();
			try
			{
				if (this.useMnemonic)
				{
					this.ActivateMnemonics();
				}
				this.CalculateBiggestFont();
				this.RefreshTabs(true);
				if (this.Overflow)
				{
					this.scrollButtons.OnCreateControl();
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			try
			{
				// Disabling drops hot tracking and stops the animator and flasher; enabling starts
				// them again.
				this.hotTab = null;
				if (this.imageAnimator != null)
				{
					this.imageAnimator.Enabled = base.Enabled;
				}
				if (this.flasher != null)
				{
					this.flasher.Enabled = base.Enabled;
				}
			}
			catch (Exception)
			{
			}
			base.OnEnabledChanged(e);
		}

		/// <summary>
		/// Designer serialization hooks: a property is written to designer code only when it
		/// differs from the current painter's default. Images are compared by reference or by
		/// object.Equals.
		/// </summary>
		protected virtual bool ShouldSerializeTabPadding()
		{
			return !this.tabPadding.Equals(this.tabPainter.DefaultTabPadding);
		}

		protected virtual bool ShouldSerializeTabMargin()
		{
			return !this.tabMargin.Equals(this.tabPainter.DefaultTabMargin);
		}

		protected virtual bool ShouldSerializeTabMaxTextWidth()
		{
			return this.tabMaxTextWidth != this.tabPainter.DefaultTabMaxTextWidth;
		}

		protected virtual bool ShouldSerializeCloseButtonPositions()
		{
			return !this.closeButtonPositions.Equals(this.tabPainter.DefaultCloseButtonPositions);
		}

		protected virtual bool ShouldSerializeCloseButtonImage()
		{
			return this.closeButtonImage != this.tabPainter.DefaultCloseButtonImage;
		}

		protected virtual bool ShouldSerializeCloseButtonImageForSelectedTab()
		{
			return this.closeButtonImageForSelectedTab != this.tabPainter.DefaultCloseButtonImageForSelectedTab;
		}

		protected virtual bool ShouldSerializeCloseButtonHotImage()
		{
			return !object.Equals(this.closeButtonHotImage, this.tabPainter.DefaultCloseButtonHotImage);
		}

		protected virtual bool ShouldSerializeCloseButtonPressedImage()
		{
			return !object.Equals(this.closeButtonPressedImage, this.tabPainter.DefaultCloseButtonPressedImage);
		}

		protected virtual bool ShouldSerializeNewTabButtonVisible()
		{
			return this.newTabButtonVisible != this.tabPainter.DefaultNewTabButtonVisible;
		}

		protected virtual bool ShouldSerializeNewTabButtonWidth()
		{
			return this.newTabButtonWidth != this.tabPainter.DefaultNewTabButtonWidth;
		}

		protected virtual bool ShouldSerializeNewTabButtonImage()
		{
			return this.newTabButtonImage != this.tabPainter.DefaultNewTabButtonImage;
		}

		protected virtual bool ShouldSerializeNewTabButtonHotImage()
		{
			return this.newTabButtonHotImage != this.tabPainter.DefaultNewTabButtonHotImage;
		}

		protected virtual bool ShouldSerializeMinItemSize()
		{
			return !this.minItemSize.Equals(this.tabPainter.DefaultMinItemSize);
		}

		protected virtual bool ShouldSerializeSelectedTabFont()
		{
			return !object.Equals(this.selectedTabFont, this.tabPainter.DefaultSelectedTabFont);
		}

		protected virtual bool ShouldSerializeItemSize()
		{
			return !this.itemSize.Equals(this.tabPainter.DefaultItemSize);
		}

		protected bool ShouldSerializeScrollButtonType()
		{
			return this.ScrollButtonType != this.tabPainter.DefaultScrollButtonType;
		}

		protected bool ShouldSerializeHotTabInflate()
		{
			return this.HotTabInflate != this.tabPainter.DefaultHotTabInflate;
		}

		protected bool ShouldSerializeSelectedTabInflate()
		{
			return this.SelectedTabInflate != this.tabPainter.DefaultSelectedTabInflate;
		}

		protected bool ShouldSerializeSpaceBetweenTabs()
		{
			return this.SpaceBetweenTabs != this.tabPainter.DefaultSpaceBetweenTabs;
		}

		protected bool ShouldSerializeTabForeColor()
		{
			return this.TabForeColor != this.tabPainter.DefaultTabForeColor;
		}

		protected bool ShouldSerializeHotTabForeColor()
		{
			return this.HotTabForeColor != this.tabPainter.DefaultHotTabForeColor;
		}

		protected bool ShouldSerializeHotTabBackColor()
		{
			return this.HotTabBackColor != this.tabPainter.DefaultHotTabBackColor;
		}

		protected bool ShouldSerializeBackColor()
		{
			return this.BackColor != this.tabPainter.DefaultBackColor;
		}

		protected bool ShouldSerializeTabBackColor()
		{
			return this.TabBackColor != this.tabPainter.DefaultTabBackColor;
		}

		protected bool ShouldSerializeSizeMode()
		{
			return this.SizeMode != this.tabPainter.DefaultSizeMode;
		}

		protected bool ShouldSerializeMultiline()
		{
			return this.Multiline != this.tabPainter.DefaultMultiline;
		}

		protected bool ShouldSerializeSelectedTabBackColor()
		{
			return this.SelectedTabBackColor != this.tabPainter.DefaultSelectedTabBackColor;
		}

		protected bool ShouldSerializeSelectedTabForeColor()
		{
			return this.SelectedTabForeColor != this.tabPainter.DefaultSelectedTabForeColor;
		}

		protected bool ShouldSerializeTabPageBackColor()
		{
			return this.TabPageBackColor != this.tabPainter.DefaultTabPageBackColor;
		}

		protected bool ShouldSerializeForeColor()
		{
			// Transparent is never serialized, matching ResetForeColor, which treats it as no
			// default.
			return this.ForeColor != Color.Transparent && this.ForeColor != this.tabPainter.DefaultForeColor;
		}

		protected bool ShouldSerializeBorderColor()
		{
			return this.BorderColor != this.tabPainter.DefaultBorderColor;
		}

		protected bool ShouldSerializeBorderTabTopRadius()
		{
			return this.BorderTabTopRadius != this.tabPainter.DefaultBorderTabTopRadius;
		}

		protected bool ShouldSerializePanelsDefaultTitleBarBackColor()
		{
			return this.PanelsDefaultTitleBarBackColor != this.tabPainter.DefaultPanelsDefaultTitleBarBackColor;
		}

		protected bool ShouldSerializePanelsDefaultTitleBarForeColor()
		{
			return this.PanelsDefaultTitleBarForeColor != this.tabPainter.DefaultPanelsDefaultTitleBarForeColor;
		}

		protected bool ShouldSerializeBorderRadius()
		{
			return this.BorderRadius != this.tabPainter.DefaultBorderRadius;
		}

		protected bool ShouldSerializeCloseButtonVisibleType()
		{
			return this.CloseButtonVisibleType != this.tabPainter.DefaultCloseButtonVisibleType;
		}

		protected bool ShouldSerializeScrollButtonBackColor()
		{
			return this.ScrollButtonBackColor != this.tabPainter.DefaultScrollButtonBackColor;
		}

		/// <summary>
		/// Runs before the page swaps its image, so the outgoing image is removed from the animator
		/// while it can still be read.
		/// </summary>
		private void XTabPage_ImageChanging(object sender, CancelEventArgs e)
		{
			XTabPage xtabPage = (XTabPage)sender;
			if (xtabPage.Image != null && this.imageAnimator != null)
			{
				this.imageAnimator.Remove(xtabPage.Image);
			}
		}

		/// <summary>
		/// The new image may be animated and may change the tab width, so it is registered and the
		/// tabs are laid out again.
		/// </summary>
		private void XTabPage_ImageChanged(object sender, EventArgs e)
		{
			XTabPage xtabPage = (XTabPage)sender;
			if (xtabPage.Image != null && XImagesAnimator.CanAnimate(xtabPage.Image))
			{
				this.ImageAnimator.Add(xtabPage.Image);
			}
			this.RefreshTabs(true);
		}

		private void XTabPage_HotImageChanging(object sender, CancelEventArgs e)
		{
			XTabPage xtabPage = (XTabPage)sender;
			if (xtabPage.HotImage != null && this.imageAnimator != null)
			{
				this.imageAnimator.Remove(xtabPage.HotImage);
			}
		}

		private void XTabPage_HotImageChanged(object sender, EventArgs e)
		{
			XTabPage xtabPage = (XTabPage)sender;
			if (xtabPage.HotImage != null && XImagesAnimator.CanAnimate(xtabPage.HotImage))
			{
				this.ImageAnimator.Add(xtabPage.HotImage);
			}
			this.RefreshTabs(true);
		}

		private void XTabPage_FlashColorChanged(object sender, EventArgs e)
		{
			XTabPage xtabPage = (XTabPage)sender;
			// A page flashes only when its flash colour is set and differs from its back colour;
			// otherwise any existing entry is removed.
			if (xtabPage.FlashBackColor != Color.Transparent && xtabPage.FlashBackColor != xtabPage.BackColor)
			{
				this.Flasher.Add(xtabPage);
				return;
			}
			if (this.flasher != null)
			{
				this.flasher.Remove(xtabPage);
			}
		}

		private void ImageAnimator_FrameChanged(object sender, EventArgs e)
		{
			if (base.IsDisposed)
			{
				return;
			}
			this.InvalidateTabs(false);
		}

		private void Flasher_ColorsChanged(object sender, EventArgs e)
		{
			this.InvalidateTabs(false);
		}

		private void XTabPage_TextChanged(object sender, EventArgs e)
		{
			this.RefreshTabs(true);
		}

		private void SetAppearance(XTabAppearance newAppearance, bool calledFromConstructor)
		{
			// Reassigning the same appearance once a painter exists does nothing; the old painter
			// is detached from the control before being replaced.
			if (this.appearance == newAppearance && this.tabPainter != null)
			{
				return;
			}
			this.appearance = newAppearance;
			if (this.tabPainter != null)
			{
				this.tabPainter.Owner = null;
			}
			switch (newAppearance)
			{
			case XTabAppearance.Default:
			// Unknown values, Custom included, fall back to the base theme and are reported as
			// Default, so custom painters must be set through TabTheme.
			default:
				this.tabPainter = new XTabThemeBase();
				this.appearance = XTabAppearance.Default;
				break;
			case XTabAppearance.XP:
				this.tabPainter = new XTabThemeXP();
				break;
			case XTabAppearance.IE8:
				this.tabPainter = new XTabThemeIE8();
				break;
			case XTabAppearance.FF35:
				this.tabPainter = new XTabThemeFF35();
				break;
			case XTabAppearance.VS2008:
				this.tabPainter = new XTabThemeVS2008();
				break;
			case XTabAppearance.Ribbon:
				this.tabPainter = new XTabThemeRibbon();
				break;
			}
			this.tabPainter.Owner = this;
			// The constructor skips the reset because it calls ResetAllPropertiesToDefault itself
			// straight afterwards.
			if (!calledFromConstructor)
			{
				if (!base.IsDisposed)
				{
					this.ResetAllPropertiesToDefault();
					if (base.Created)
					{
						base.Invalidate(true);
					}
				}
				this.OnThemeChanged();
			}
		}

		private void AddNewTabButton()
		{
			XTabPage xtabPage = new XTabPage(XTabPageType.NewTabButton);
			if (this.newTabButtonImage != null)
			{
				xtabPage.Image = this.newTabButtonImage;
			}
			if (this.newTabButtonHotImage != null)
			{
				xtabPage.HotImage = this.newTabButtonHotImage;
			}
			// Adding goes through OnControlAdded, which registers the button's images and
			// handlers.
			this.tabPages.Add(xtabPage);
		}

		private void CalculateAbsolutePositions()
		{
			using (Graphics graphics = base.CreateGraphics())
			{
				this.CalculateAbsolutePositions(graphics);
			}
		}

		private void CalculateAbsolutePositions(Graphics g)
		{
			// When tabs cannot be shown the strip height becomes 0 and existing TabInfo values are
			// left as they were.
			if (!this.CanShowTabs())
			{
				this.overallTabHeight = 0;
				return;
			}
			// The first tab is offset by the selected-tab inflation so an enlarged selected tab
			// still fits inside the padding.
			Point p = new Point(this.tabPadding.Left + this.selectedTabInflate.Width, this.tabPadding.Top + this.selectedTabInflate.Height);
			int num = 0;
			if (base.Controls.Count == 0)
			{
				this.overallTabHeight = 0;
			}
			int tabHeight = this.TabHeight;
			int num2 = -1;
			foreach (object obj in base.Controls)
			{
				XTabPage xtabPage = (XTabPage)obj;
				num2++;
				if (this.multilineTabsOrder.Count <= num)
				{
					this.multilineTabsOrder.Add(num);
				}
				XTabInfo tabInfo = xtabPage.TabInfo;
				// Index mirrors the collection order; EnsureVisible, LastVisibleTab and
				// OnControlRemoved all rely on it.
				tabInfo.Index = num2;
				// Part rectangles are relative to the tab and each starts where the previous one
				// ends, so they must be computed in this order: image, text, right images, close
				// button.
				this.CalculateImageRectangle(xtabPage);
				this.CalculateTextRectangle(g, xtabPage);
				this.CalculateRightImagesRectangle(g, xtabPage);
				this.CalculateCloseButtonRectangle(g, xtabPage);
				int num3;
				// The new-tab button has a fixed width; other tabs end one margin after the close
				// button, and outside Fixed mode they are at least MinItemSize wide.
				if (xtabPage.TabPageType == XTabPageType.NewTabButton)
				{
					num3 = this.newTabButtonWidth;
				}
				else
				{
					num3 = tabInfo.CloseButtonRectangle.Right + this.tabMargin.X;
					if (this.sizeMode != TabSizeMode.Fixed)
					{
						num3 = Math.Max(num3, this.minItemSize.Width);
					}
				}
				tabInfo.ClientRectangleAbsolute = new Rectangle(p.X, p.Y, num3, tabHeight);
				// In multiline mode a tab that is not first in its row and reaches the right limit
				// moves to the start of the next row. Example: width 300, padding 2, inflate 2: a
				// tab at X 250 with width 60 ends at 310, past 296, so it wraps.
				if (this.multiline && (tabInfo.ClientRectangleAbsolute.Left > base.ClientRectangle.Left + this.tabPadding.Left + this.selectedTabInflate.Width && tabInfo.ClientRectangleAbsolute.Right >= base.ClientRectangle.Right - this.tabPadding.Right - this.selectedTabInflate.Width))
				{
					num++;
					if (this.multilineTabsOrder.Count <= num)
					{
						this.multilineTabsOrder.Add(num);
					}
					p = new Point(this.tabPadding.Left + this.selectedTabInflate.Width, this.tabPadding.Top + this.selectedTabInflate.Height + tabHeight * num);
					// A wrapped tab's width is recomputed without the MinItemSize floor.
					tabInfo.ClientRectangleAbsolute = new Rectangle(p.X, p.Y, tabInfo.CloseButtonRectangle.Right + this.tabMargin.X, tabHeight);
				}
				tabInfo.Row = num;
				// After the loop this holds the bottom of the last tab, which is the bottom of the
				// last row.
				this.overallTabHeight = tabInfo.ClientRectangleAbsolute.Bottom;
				p.X = tabInfo.ClientRectangleAbsolute.Right + this.spaceBetweenTabs;
			}
			if (this.multiline)
			{
				// Row numbers beyond the rows now used are removed, largest first. Example: order
				// [0,2,1] with only rows 0 and 1 used removes the 2, leaving [0,1].
				while (num < this.multilineTabsOrder.Count - 1)
				{
					int index = this.multilineTabsOrder.IndexOf(this.multilineTabsOrder.Count - 1);
					this.multilineTabsOrder.RemoveAt(index);
				}
			}
			// Reordering without recalculation, then one rectangle pass, avoids computing the
			// rectangles twice.
			this.ReorderSelectedTab(false);
			this.CalculateTabsRectangles();
			this.InvalidateTabs(true);
		}

		private void CalculateImageRectangle(XTabPage tabPage)
		{
			Image image = tabPage.Image;
			// The hot image is used for sizing when it is wider or when there is no image, so the
			// space fits either state.
			if (image == null || (tabPage.HotImage != null && tabPage.HotImage.Width > image.Width))
			{
				image = tabPage.HotImage;
			}
			int num = -1;
			if (image == null && this.imageList != null)
			{
				int actualIndex = tabPage.ImageIndexHelper.ActualIndex;
				if (actualIndex >= 0 && actualIndex < this.imageList.Images.Count)
				{
					num = actualIndex;
				}
			}
			if (image == null && num == -1)
			{
				tabPage.TabInfo.ImageRectangle = Rectangle.Empty;
				return;
			}
			int width;
			int height;
			// Images shorter than the room between the vertical margins keep their size; others
			// are fitted by aspect ratio. Example: 20 pixels of room, 40x30 image gives ratio 1.33
			// and a 20x15 box.
			if (image != null)
			{
				int num2 = this.TabHeight - this.tabMargin.Y * 2;
				if (image.Height < num2)
				{
					width = image.Width;
					height = image.Height;
				}
				else
				{
					double num3 = (double)image.Width / (double)image.Height;
					if (num3 > 1.0)
					{
						width = num2;
						height = (int)((double)num2 / num3);
					}
					else
					{
						width = (int)((double)num2 * num3);
						height = num2;
					}
				}
			}
			else
			{
				width = this.imageList.ImageSize.Width;
				height = this.imageList.ImageSize.Height;
			}
			// The image sits one margin from the tab's left edge and is centred vertically, never
			// above the tab top.
			tabPage.TabInfo.ImageRectangle = new Rectangle(this.tabMargin.X, Math.Max((int)Math.Round((double)((float)(this.TabHeight - height) / 2f)), 0), width, height);
		}

		private void CalculateTextRectangle(Graphics g, XTabPage tabPage)
		{
			XTabInfo tabInfo = tabPage.TabInfo;
			tabInfo.TextIsWrapped = false;
			// Empty text gets a zero-size rectangle at the image's right edge, so later parts
			// follow the image directly.
			if (string.IsNullOrEmpty(tabPage.Text))
			{
				XTabInfo xtabInfo = tabInfo;
				Rectangle imageRectangle = tabInfo.ImageRectangle;
				xtabInfo.TextRectangle = new Rectangle(imageRectangle.Right, 0, 0, 0);
				return;
			}
			// Measured with the wider of the normal and selected fonts, so a tab does not resize
			// when it becomes selected.
			SizeF sizeF = g.MeasureString(tabPage.Text, this.fontForCalculations, PointF.Empty, this.stringFormat);
			if (this.sizeMode == TabSizeMode.Fixed)
			{
				// Fixed mode gives the text what remains of ItemSize after the image and two
				// margins. Example: width 100, image right 20, margin 4 leaves 72; a negative
				// result gives no text area.
				int num = this.itemSize.Width;
				Rectangle imageRectangle = tabInfo.ImageRectangle;
				sizeF.Width = (float)(num - imageRectangle.Right - this.tabMargin.X * 2);
				if (sizeF.Width < 0f)
				{
					XTabInfo xtabInfo2 = tabInfo;
					imageRectangle = tabInfo.ImageRectangle;
					xtabInfo2.TextRectangle = new Rectangle(imageRectangle.Right, 0, 0, 0);
					return;
				}
			}
			else if (this.tabMaxTextWidth >= 0 && sizeF.Width > (float)this.tabMaxTextWidth)
			{
				sizeF.Width = (float)this.tabMaxTextWidth;
				tabInfo.TextIsWrapped = true;
			}
			// Height is capped at the tab height, and the text is centred vertically one pixel
			// lower.
			sizeF.Height = Math.Min(sizeF.Height, (float)this.TabHeight);
			XTabInfo xtabInfo3 = tabInfo;
			Rectangle imageRectangle2 = tabInfo.ImageRectangle;
			xtabInfo3.TextRectangle = new Rectangle(imageRectangle2.Right + this.tabMargin.X, (int)((float)(this.TabHeight - sizeF.Height) / 2f) + 1, (int)Math.Ceiling((double)sizeF.Width), (int)Math.Ceiling((double)sizeF.Height));
		}

		private void CalculateRightImagesRectangle(Graphics g, XTabPage tabPage)
		{
			XTabInfo tabInfo = tabPage.TabInfo;
			int num;
			// On Windows the right images start 3 pixels before the measured text end when there
			// is text.
			if (IsRunningOnWindows && !string.IsNullOrEmpty(tabPage.Text))
			{
				Rectangle textRectangle = tabInfo.TextRectangle;
				num = textRectangle.Right - 3;
			}
			else
			{
				Rectangle textRectangle = tabInfo.TextRectangle;
				num = textRectangle.Right;
			}
			if (this.rightImageList == null || tabPage.RightImageIndices == null || tabPage.RightImageIndices.Length == 0)
			{
				tabInfo.RightImageRectangle = new Rectangle(num, 0, 0, 0);
				return;
			}
			// The right images sit in a single row, one image width per index, centred vertically
			// two pixels lower.
			int width = this.rightImageList.ImageSize.Width * tabPage.RightImageIndices.Length;
			tabInfo.RightImageRectangle = new Rectangle(num + this.tabMargin.X, (int)((float)(this.TabHeight - this.rightImageList.ImageSize.Height) / 2f) + 2, width, this.rightImageList.ImageSize.Height);
		}

		private void CalculateCloseButtonRectangle(Graphics g, XTabPage tabPage)
		{
			XTabInfo tabInfo = tabPage.TabInfo;
			int right = tabInfo.RightImageRectangle.Right;
			Size closeButtonMaxSize = this.GetCloseButtonMaxSize();
			int num;
			if (this.sizeMode == TabSizeMode.Fixed)
			{
				num = this.itemSize.Width;
			}
			else
			{
				num = this.minItemSize.Width;
			}
			// With no close button the zero-width rectangle is pushed right so the tab reaches the
			// minimum width. Example: minimum 80, margin 4, right edge 50 becomes 76, and the tab
			// ends at 80.
			if (closeButtonMaxSize.Width == 0 || closeButtonMaxSize.Height == 0 || !this.CloseButtonIsVisible())
			{
				if (right + this.tabMargin.X < num)
				{
					right = num - this.tabMargin.X;
				}
				tabInfo.CloseButtonRectangle = new Rectangle(right, 0, 0, 0);
				return;
			}
			right += this.tabMargin.X;
			// A close button that would end short of the minimum is pushed right. Example: minimum
			// 100, margin 4, 16-pixel button, start 44 moves to 76, ending at 92; outside Fixed
			// mode MinItemSize then widens the tab to 100.
			if (right + closeButtonMaxSize.Width + this.tabMargin.X < num)
			{
				right = num - closeButtonMaxSize.Width - this.tabMargin.X * 2;
			}
			tabInfo.CloseButtonRectangle = new Rectangle(right, (int)((float)(this.TabHeight - closeButtonMaxSize.Height) / 2f) + 2, closeButtonMaxSize.Width, closeButtonMaxSize.Height);
		}

		private void CalculateBiggestFont()
		{
			// Without a selected font the control font is used directly, which needs no handle.
			if (this.selectedTabFont == null)
			{
				this.fontForCalculations = this.Font;
				return;
			}
			if (base.IsDisposed || !base.Created)
			{
				return;
			}
			using (Graphics graphics = base.CreateGraphics())
			{
				// Both fonts measure the same sample text, and the wider result becomes the
				// measuring font.
				SizeF sizeF = graphics.MeasureString("xTabPage1", this.Font, PointF.Empty, this.stringFormat);
				if (graphics.MeasureString("xTabPage1", this.selectedTabFont, PointF.Empty, this.stringFormat).Width > sizeF.Width)
				{
					this.fontForCalculations = this.selectedTabFont;
				}
				else
				{
					this.fontForCalculations = this.Font;
				}
			}
		}

		private void ReorderSelectedTab(bool recalculate)
		{
			if (this.selectedTab == null || this.tabPages.CountAll == 0)
			{
				return;
			}
			if (this.multiline)
			{
				// Rows are drawn in the order of multilineTabsOrder, so moving the selected row to
				// the end puts it next to the page; rectangles are recomputed only if the row
				// actually moved.
				if (this.selectedTabAtBottom)
				{
					int row = this.selectedTab.TabInfo.Row;
					if (this.multilineTabsOrder.MoveToEnd(row) && recalculate)
					{
						this.CalculateTabsRectangles();
						this.InvalidateTabs(true);
					}
				}
				return;
			}
			this.EnsureVisible(this.selectedTab, recalculate);
		}

		private void CalculateTabsRectangles()
		{
			if (!this.CanShowTabs() || base.Controls.Count == 0)
			{
				return;
			}
			bool flag = this.overflow;
			this.overflow = this.CalculateHasOverflow();
			// In multiline mode a tab's Y comes from its row's position in the display order.
			// Example: order [1,0] puts a row 0 tab one tab height below the first row position.
			if (this.multiline)
			{
				foreach (object obj in base.Controls)
				{
					XTabInfo xtabInfo = ((XTabPage)obj).TabInfo;
					Rectangle clientRectangleAbsolute = xtabInfo.ClientRectangleAbsolute;
					xtabInfo.ClientRectangle = new Rectangle(clientRectangleAbsolute.X, this.tabPadding.Top + this.selectedTabInflate.Height + clientRectangleAbsolute.Height * this.multilineTabsOrder.IndexOf(xtabInfo.Row), clientRectangleAbsolute.Width, clientRectangleAbsolute.Height);
				}
			}
			else
			{
				// When overflow begins, scrolling restarts at the first tab and the new scroll
				// buttons are measured.
				if (this.overflow && this.overflow != flag)
				{
					this.firstVisibleTab = this.tabPages[0];
					this.scrollButtons.OnClientSizeChanged(EventArgs.Empty);
				}
				int num = 0;
				if (this.overflow && this.ScrollButtonType == XTabScrollButtonType.LeftAndRight)
				{
					num = this.scrollButtons.ScrollLeftButtonBounds.Width;
				}
				// Scrolled tabs shift left by the gap between the first tab and the first visible
				// one. Example: tabs at 4, 86, 168 with the third first visible shift by -164;
				// with a 16-pixel left button it lands at 20.
				if (this.overflow && this.firstVisibleTab != null && this.firstVisibleTab != this.tabPages[0])
				{
					int x = this.tabPages[0].TabInfo.ClientRectangleAbsolute.X;
					int x2 = this.firstVisibleTab.TabInfo.ClientRectangleAbsolute.X;
					int num2 = x - x2;
					foreach (object obj2 in base.Controls)
					{
						XTabInfo xtabInfo2 = ((XTabPage)obj2).TabInfo;
						Rectangle clientRectangleAbsolute2 = xtabInfo2.ClientRectangleAbsolute;
						xtabInfo2.ClientRectangle = new Rectangle(clientRectangleAbsolute2.X + num + num2, xtabInfo2.ClientRectangleAbsolute.Y, clientRectangleAbsolute2.Width, clientRectangleAbsolute2.Height);
					}
				}
				else
				{
					foreach (object obj3 in base.Controls)
					{
						XTabInfo xtabInfo3 = ((XTabPage)obj3).TabInfo;
						xtabInfo3.ClientRectangle = new Rectangle(xtabInfo3.ClientRectangleAbsolute.X + num, xtabInfo3.ClientRectangleAbsolute.Y, xtabInfo3.ClientRectangleAbsolute.Width, xtabInfo3.ClientRectangleAbsolute.Height);
					}
				}
			}
			// Layout always ends by recomputing which tabs fit, which may call back here if the
			// overflow state changed.
			this.CalculateTabsVisibility();
		}

		private bool CalculateHasOverflow()
		{
			// Multiline strips and strips with fewer than two tabs never overflow; otherwise the
			// last tab's unscrolled right edge is compared with the strip's right edge, allowing
			// for inflation.
			if (this.multiline || base.Controls.Count < 2)
			{
				return false;
			}
			Rectangle tabsBounds = this.TabsBounds;
			Rectangle clientRectangleAbsolute = this.tabPages[base.Controls.Count - 1].TabInfo.ClientRectangleAbsolute;
			return clientRectangleAbsolute.Right >= tabsBounds.Right - this.selectedTabInflate.Width;
		}

		private void CalculateTabsVisibility()
		{
			if (!this.multiline)
			{
				// A changed overflow state needs a full rectangle pass, which comes back here with
				// the state settled.
				if (this.overflow != this.CalculateHasOverflow())
				{
					this.CalculateTabsRectangles();
					return;
				}
				this.CalculateEnabledScrollButtons();
			}
			if (base.Controls.Count == 0)
			{
				return;
			}
			Rectangle tabsClientRectangle = this.TabsClientRectangle;
			foreach (object obj in base.Controls)
			{
				XTabInfo xtabInfo = ((XTabPage)obj).TabInfo;
				// In a single row, visibility is decided by the left edge alone, so a tab cut off
				// at the right still counts as visible.
				if (this.multiline)
				{
					xtabInfo.Visible = true;
				}
				else if (xtabInfo.ClientRectangle.X < tabsClientRectangle.Left + this.selectedTabInflate.Width)
				{
					xtabInfo.Visible = false;
				}
				else if (xtabInfo.ClientRectangle.X > tabsClientRectangle.Right - this.selectedTabInflate.Width)
				{
					xtabInfo.Visible = false;
				}
				else
				{
					xtabInfo.Visible = true;
				}
			}
			// When scrolled to the end, earlier tabs are brought back while they still fit, to
			// avoid empty space on the right. Example: right edge 300, last tab ending at 240,
			// tabs 50 wide: 290 fits, 340 does not, so the first visible moves back one.
			if (this.firstVisibleTab != null && this.scrollButtons.ScrollLeftButtonEnabled && !this.scrollButtons.ScrollRightButtonEnabled)
			{
				int num = this.tabPages[this.tabPages.CountAll - 1].TabInfo.ClientRectangle.Right;
				XTabPage xtabPage = null;
				for (int i = this.firstVisibleTab.TabInfo.Index - 1; i >= 0; i--)
				{
					XTabPage xtabPage2 = this.tabPages[i];
					num += xtabPage2.TabInfo.ClientRectangle.Width;
					if (num >= tabsClientRectangle.Right)
					{
						break;
					}
					xtabPage = xtabPage2;
				}
				if (xtabPage != null && this.firstVisibleTab != xtabPage)
				{
					this.firstVisibleTab = xtabPage;
					this.CalculateTabsRectangles();
				}
			}
		}

		private void CalculateEnabledScrollButtons()
		{
			if (this.multiline || !this.overflow || base.Controls.Count < 2)
			{
				return;
			}
			Rectangle tabsClientRectangle = this.TabsClientRectangle;
			// Left is enabled while the first tab starts before the visible area, and right while
			// the last tab reaches its right edge.
			if (this.tabPages[0].TabInfo.ClientRectangle.X < tabsClientRectangle.Left + this.selectedTabInflate.Width)
			{
				this.scrollButtons.ScrollLeftButtonEnabled = true;
			}
			else
			{
				this.scrollButtons.ScrollLeftButtonEnabled = false;
			}
			if (this.tabPages[base.Controls.Count - 1].TabInfo.ClientRectangle.Right >= tabsClientRectangle.Right - this.selectedTabInflate.Width)
			{
				this.scrollButtons.ScrollRightButtonEnabled = true;
				return;
			}
			this.scrollButtons.ScrollRightButtonEnabled = false;
		}

		private bool IsSelectable(XTabPage tabPage)
		{
			// In design mode every page counts as selectable, so the designer can switch to pages
			// that are not selectable at runtime.
			return tabPage != null && (tabPage.Selectable || this.DesignMode);
		}

		private void ReleaseImageList()
		{
			if (this.imageList == null)
			{
				return;
			}
			// Only the event subscriptions and the reference are dropped; the list belongs to the
			// caller.
			this.imageList.RecreateHandle -= this.ImageList_RecreateHandle;
			this.imageList.Disposed -= this.ImageList_Disposed;
			this.imageList = null;
		}

		private void ImageList_RecreateHandle(object sender, EventArgs e)
		{
			this.RefreshTabs(true);
		}

		private void ImageList_Disposed(object sender, EventArgs e)
		{
			// Goes through the setter so the layout is refreshed without the disposed list.
			this.ImageList = null;
		}

		private void ReleaseRightImageList()
		{
			if (this.rightImageList == null)
			{
				return;
			}
			this.rightImageList.RecreateHandle -= this.RightImageList_RecreateHandle;
			this.rightImageList.Disposed -= this.RightImageList_Disposed;
			this.rightImageList = null;
		}

		private void RightImageList_RecreateHandle(object sender, EventArgs e)
		{
			this.RefreshTabs(true);
		}

		private void RightImageList_Disposed(object sender, EventArgs e)
		{
			this.RightImageList = null;
		}

		private void ActivateMnemonics()
		{
			try
			{
				// Sends a window message once per control, skipped on Mono; failures are
				// swallowed, leaving the flag clear so a later call tries again.
				if (!this.mnemonicsActivated && !XTabControl.IsRunningOnMono)
				{
					NativeMethods.SendMessage(base.Handle, 295U, (IntPtr)196609, (IntPtr)0);
					this.mnemonicsActivated = true;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// PlatformID values ordered before Unix are the Windows variants.
		/// </summary>
		private static readonly bool RunningOnWindows = Environment.OSVersion.Platform < PlatformID.Unix;

		private static readonly bool RunningOnMono = Type.GetType("Mono.Runtime") != null;

		private static readonly bool RunningOnVisualStudio = Process.GetCurrentProcess().ProcessName == "devenv";

		/// <summary>
		/// Row numbers in display order; the last entry is the row drawn nearest the page.
		/// </summary>
		private readonly XTabControl.TabLines multilineTabsOrder;

		private XImagesAnimator imageAnimator;

		private int imageAnimatorFrequency;

		private XFlasher<XTabPage> flasher;

		private int flasherFrequency;

		private XTabPageCollection tabPages;

		private int spaceBetweenTabs;

		private Color tabPageBackColor;

		private Color backColor;

		private Color tabBackColor;

		private Color tabForeColor;

		/// <summary>
		/// Font used to measure tab text, the wider of Font and SelectedTabFont, chosen by
		/// CalculateBiggestFont.
		/// </summary>
		private Font fontForCalculations;

		private XTabPage selectedTab;

		private bool tabHotChange;

		private bool multiline;

		private bool selectedTabAtBottom;

		private Padding tabPadding;

		private Point tabMargin;

		private int tabMaxTextWidth;

		private string wrappedTabTextIndicator;

		private ImageList imageList;

		private ImageList rightImageList;

		/// <summary>
		/// Width factor of the last ScaleControl call, used to skip repeated scaling.
		/// </summary>
		private float previousFactor;

		private Size minItemSize;

		private Size itemSize;

		private TabSizeMode sizeMode;

		private bool overflow;

		/// <summary>
		/// Leftmost tab shown in a scrolled single row; layout offsets every tab by its position.
		/// </summary>
		private XTabPage firstVisibleTab;

		/// <summary>
		/// Bottom edge of the laid-out tab rows, including the top padding; 0 when tabs cannot be
		/// shown.
		/// </summary>
		private int overallTabHeight;

		private bool showTabs;

		private Color selectedTabBackColor;

		private Color selectedTabForeColor;

		private Font selectedTabFont;

		private Size selectedTabInflate;

		private Size hotTabInflate;

		/// <summary>
		/// Tab under the mouse for hot-colour painting; set only while a hot colour is not
		/// Transparent.
		/// </summary>
		private XTabPage hotTab;

		private Color hotTabForeColor;

		private Color hotTabBackColor;

		private Pen borderPen;

		private int borderRadius;

		private int borderTabTopRadius;

		private Color panelsDefaultTitleBarBackColor;

		private Color panelsDefaultTitleBarForeColor;

		private bool useMnemonic;

		private bool mnemonicsActivated;

		private XTabCloseButtonVisibleType closeButtonVisibleType;

		private XTabCloseButtonPositions closeButtonPositions;

		private Image closeButtonImage;

		private Image closeButtonImageForSelectedTab;

		private Image closeButtonHotImage;

		private Image closeButtonPressedImage;

		private bool closeButtonIsPressed;

		private bool newTabButtonVisible;

		private int newTabButtonWidth;

		private Image newTabButtonImage;

		private Image newTabButtonHotImage;

		private XTabPage hightlightedCloseButton;

		private StringFormat stringFormat;

		private ContextMenuStrip contextMenuStrip;

		private XTabScrollButtonsBase scrollButtons;

		private Color scrollButtonBackColor;

		private XTabAppearance appearance;

		/// <summary>
		/// Theme that paints the control and supplies every default; replaced by SetAppearance or
		/// TabTheme.
		/// </summary>
		private XTabThemeBase tabPainter;

		private XTabPage lastSelectedTabPage;

		private bool disableOnControlRemovedEvent;

		private bool virtualMode;

		/// <summary>
		/// List of row numbers with an initial capacity of 10.
		/// </summary>
		private sealed class TabLines : List<int>
		{
			public TabLines() : base(10)
			{
			}

			public bool MoveToEnd(int item)
			{
				// Returns false when the row is missing or already last; otherwise it appends the
				// row and removes the old entry. Adding first is fine because appending does not
				// shift the earlier index. Example: [0,1,2] with row 0 becomes [1,2,0].
				int index = this.IndexOf(item);
				if (index == -1 || index == base.Count - 1)
				{
					return false;
				}
				this.Add(base[index]);
				this.RemoveAt(index);
				return true;
			}
		}
	}
}
