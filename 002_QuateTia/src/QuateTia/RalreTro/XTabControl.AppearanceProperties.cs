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
	[Description("Background color of the active tab.")]
	[Category("AppearanceForTabs")]
	public virtual Color SelectedTabBackColor
	{
		get
		{
			return wf;
		}
		set
		{
			// This loop body always runs exactly once, because every path ends in break. The tabs
			// are repainted only when the color actually changes.
			for (; ; )
			{
				if (wf != value)
				{
					wf = value;
					InvalidateTabs(false);
				}
				break;
			}
		}
	}

	[Category("AppearanceForTabs")]
	[Description("Fore color of the active tab.")]
	public virtual Color SelectedTabForeColor
	{
		get
		{
			return wg;
		}
		set
		{
			for (; ; )
			{
				if (wg != value)
				{
					wg = value;
					InvalidateTabs(false);
				}
				break;
			}
		}
	}

	[Category("AppearanceForTabs")]
	[Description("Font used to display text in the active tab.")]
	public Font SelectedTabFont
	{
		// The control takes ownership of the font: the previous font is disposed when a new one is
		// assigned, so a caller must not pass in a Font it still uses elsewhere or intends to
		// reuse after replacing it.
		get
		{
			return wh;
		}
		set
		{
			for (; ; )
			{
				if ((wh != null) && (wh != value))
				{
					wh.Dispose();
				}
				wh = value;
				break;
			}
			zb();
			RefreshTabs(true);
		}
	}

	[Category("AppearanceForTabs")]
	[Description("Number of pixels the hot tab is enlarged.")]
	public Size HotTabInflate
	{
		get
		{
			return wj;
		}
		// Both dimensions must lie in 0..40 inclusive, or ArgumentOutOfRangeException is thrown.
		// Assigning the current value returns before the range check, so it never throws.
		set
		{
			for (; ; )
			{
				if (wj != value)
				{
					if ((value.Width >= 0) && (value.Width <= 40))
					{
						if ((value.Height >= 0) && (value.Height <= 40))
						{
							wj = value;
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

	[Description("Tab's text color when the mouse is over it. Hot track feature is disabled if value is set to Color.Transparent.")]
	[Category("AppearanceForTabs")]
	public Color HotTabForeColor
	{
		get
		{
			return wl;
		}
		set
		{
			for (; ; )
			{
				if (wl != value)
				{
					wl = value;
					// Repaint first, then raise the change notification. Per the description,
					// Color.Transparent turns hot tracking off.
					InvalidateTabs(false);
					OnHotTabForeColorChanged();
				}
				break;
			}
		}
	}

	[Category("AppearanceForTabs")]
	[Description("Tab's back color when the mouse is over it. Hot track feature is disabled if value is set to Color.Transparent.")]
	public Color HotTabBackColor
	{
		get
		{
			return wm;
		}
		set
		{
			for (; ; )
			{
				if (wm != value)
				{
					wm = value;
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
			return wn.Color;
		}
		// A new Pen is built on every change, and the old one is disposed. The getter reads
		// wn.Color, so wn must be non-null before BorderColor is read. Invalidate is called only
		// while the control is created and not disposed.
		set
		{
			if ((wn == null) || (wn.Color != value))
			{
				if (wn != null)
				{
					wn.Dispose();
				}
				wn = new Pen(value);
				if (!IsDisposed && Created)
				{
					Invalidate();
				}
			}
		}
	}

	[Category("Appearance")]
	[Description("Radius for the curve designing every corners.")]
	public int BorderRadius
	{
		get
		{
			return wo;
		}
		set
		{
			// The value must be at least 1. Because the equality test comes first, reassigning an
			// existing value never throws.
			if (wo != value)
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("BorderRadius", "Must be greater than 0");
				}
				wo = value;
				if (!base.IsDisposed && base.Created)
				{
					Invalidate();
				}
			}
		}
	}

	[Category("Appearance")]
	[Description("Radius for the curve designing top corners of every tabs.")]
	public int BorderTabTopRadius
	{
		get
		{
			return wp;
		}
		set
		{
			// Same rule as BorderRadius: the value must be at least 1.
			if (wp != value)
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("BorderTabTopRadius", "Must be greater than 0");
				}
				wp = value;
				if (!base.IsDisposed && base.Created)
				{
					Invalidate();
				}
			}
		}
	}

	[Description("Default value for to the TitleBarBackColor property of any XPanel added to the x tab pages.")]
	[Category("Appearance")]
	public Color PanelsDefaultTitleBarBackColor
	{
		get
		{
			return wq;
		}
		set
		{
			// The value is only stored here. Nothing is repainted.
			wq = value;
		}
	}

	[Description("Default value for to the TitleBarForeColor property of any XPanel added to the x tab pages.")]
	[Category("Appearance")]
	public Color PanelsDefaultTitleBarForeColor
	{
		get
		{
			return wr;
		}
		set
		{
			wr = value;
		}
	}

	[Description("Number of pixels the selected tab is enlarged.")]
	[Category("AppearanceForTabs")]
	public Size SelectedTabInflate
	{
		get
		{
			return wi;
		}
		// The range rule is the same as for HotTabInflate: both dimensions in 0..40. Unlike
		// HotTabInflate, this setter also recomputes the tab layout and notifies xh when Overflow
		// is set.
		set
		{
			if (wi == value)
			{
				return;
			}
			if ((value.Width < 0) || (value.Width > 40) || (value.Height < 0) || (value.Height > 40))
			{
				throw new ArgumentOutOfRangeException("SelectedTabInflate");
			}
			wi = value;
			RefreshTabs(true);
			// When tabs overflow, changing tab geometry also changes the overflow area, so xh is
			// told the client size changed. Without this it would keep measurements based on the
			// old tab sizes.
			if (Overflow)
			{
				xh.OnClientSizeChanged(EventArgs.Empty);
			}
			OnSelectedTabInflateChanged();
		}
	}

	[Category("AppearanceForTabs")]
	[Description("Number of pixels between every tabs.")]
	public int SpaceBetweenTabs
	{
		get
		{
			return vi;
		}
		set
		{
			if (vi == value)
			{
				return;
			}
			// Zero is allowed and means tabs touch. Negative values throw.
			if (value < 0)
			{
				throw new ArgumentOutOfRangeException("SpaceBetweenTabs");
			}
			vi = value;
			RefreshTabs(true);
			if (Overflow)
			{
				xh.OnClientSizeChanged(EventArgs.Empty);
			}
			OnSpaceBeetweenTabsChanged();
		}
	}

	[Browsable(false)]
	public Pen BorderPen
	{
		get
		{
			return wn;
		}
	}

	[Browsable(false)]
	public int RowCount
	{
		get
		{
			return vc.Count;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public XTabPage FirstVisibleTab
	{
		get
		{
			return wc;
		}
		// Null throws ArgumentNullException, and a page whose Parent is not this control throws
		// ArgumentException. Both checks run before the equality test, so they apply even when the
		// value is unchanged. Scroll state is only recomputed when Overflow is set.
		set
		{
			for (; ; )
			{
				if (!(value == null))
				{
					if (value.Parent != this)
					{
						throw new ArgumentException("Given tabPage is not owned by the XTabControl");
					}
					if (wc != value)
					{
						wc = value;
						if (Overflow)
						{
							zf();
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
		// reaches is hidden. When wc is null the walk starts at index 0.
		get
		{
			XTabPage xTabPage = null;
			int i = ((wc == null) ? 0 : wc.TabInfo.Index);
			while (i < base.Controls.Count)
			{
				XTabPage xTabPage2 = vh[i];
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

	[Category("AppearanceForTabs")]
	[Description("Spacing within the tabs and the ClientRectangle.")]
	public Padding TabPadding
	{
		get
		{
			return vs;
		}
		set
		{
			if (vs.Equals(value))
			{
				return;
			}
			vs = value;
			RefreshTabs(true);
			if (Overflow)
			{
				xh.OnClientSizeChanged(EventArgs.Empty);
			}
			OnTabPaddingChanged();
		}
	}

	[Category("AppearanceForTabs")]
	[Description("Indicates how much extra space should be added around the image, text and close button in the tab.")]
	public Point TabMargin
	{
		get
		{
			return vt;
		}
		set
		{
			if (vt.Equals(value))
			{
				return;
			}
			vt = value;
			RefreshTabs(true);
			if (Overflow)
			{
				xh.OnClientSizeChanged(EventArgs.Empty);
			}
			OnTabMarginChanged();
		}
	}

	[Category("AppearanceForTabs")]
	[Description("Indicates the maximum width of the text displayed in a tab.")]
	public int TabMaxTextWidth
	{
		get
		{
			return vu;
		}
		set
		{
			if (vu == value)
			{
				return;
			}
			// -1 is the lowest accepted value. Anything below it throws.
			if (value < -1)
			{
				throw new ArgumentOutOfRangeException("TabMaxTextWidth");
			}
			vu = value;
			RefreshTabs(true);
			if (Overflow)
			{
				xh.OnClientSizeChanged(EventArgs.Empty);
			}
			OnTabMaxTextWidthChanged();
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public string WrappedTabTextIndicator
	{
		get
		{
			return vv;
		}
		set
		{
			for (; ; )
			{
				if (vv != value)
				{
					vv = value;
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
			return vw;
		}
		set
		{
			for (; ; )
			{
				if (vw != value)
				{
					// zi() runs before the new list is attached, whatever the new value. A
					// non-null list is hooked for RecreateHandle and Disposed so the tab images
					// can react to either event.
					zi();
					if (value != null)
					{
						vw = value;
						vw.RecreateHandle += new EventHandler(zj);
						((Component)vw).Disposed += new EventHandler(zk);
					}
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
			return vx;
		}
		set
		{
			for (; ; )
			{
				if (vx != value)
				{
					// This mirrors ImageList: zl() runs first, then a non-null list is hooked for
					// RecreateHandle and Disposed.
					zl();
					if (value != null)
					{
						vx = value;
						vx.RecreateHandle += new EventHandler(zm);
						((Component)vx).Disposed += new EventHandler(zn);
					}
					RefreshTabs(true);
					break;
				}
				break;
			}
		}
	}

	[Category("AppearanceForTabs")]
	[Description("Minimum size of each tabs.")]
	public Size MinItemSize
	{
		get
		{
			return vz;
		}
		set
		{
			for (; ; )
			{
				if (!vz.Equals(value))
				{
					vz = value;
					RefreshTabs(true);
					if (Overflow)
					{
						xh.OnClientSizeChanged(EventArgs.Empty);
					}
				}
				break;
			}
		}
	}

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
					// ItemSize only affects layout in Fixed size mode. In other modes the new
					// value is stored without a relayout, and it takes effect once SizeMode
					// becomes Fixed.
					if (wa == TabSizeMode.Fixed)
					{
						RefreshTabs(true);
						if (Overflow)
						{
							xh.OnClientSizeChanged(EventArgs.Empty);
						}
					}
				}
				break;
			}
		}
	}

	[Category("Behavior")]
	[Description("Indicates how tabs are sized.")]
	[Localizable(true)]
	public TabSizeMode SizeMode
	{
		get
		{
			return wa;
		}
		set
		{
			for (; ; )
			{
				if (wa != value)
				{
					wa = value;
					RefreshTabs(true);
				}
				break;
			}
		}
	}

	[Category("Behavior")]
	[Description("Indicates whether tab changes immediately when mouse is over it.")]
	[DefaultValue(false)]
	public bool TabHotChange
	{
		get
		{
			return vp;
		}
		set
		{
			vp = value;
		}
	}

	[Category("Behavior")]
	[Description("Indicates if more than one row of tabs is allowed.")]
	public bool Multiline
	{
		get
		{
			return vq;
		}
		set
		{
			for (; ; )
			{
				if (vq != value)
				{
					// Toggling Multiline changes how many rows exist, so the tabs are laid out
					// again and then zc(true) runs.
					vq = value;
					RefreshTabs(true);
					zc(true);
				}
				break;
			}
		}
	}

	[Category("Behavior")]
	[DefaultValue(true)]
	[Description("Indicates whether the selected tab should always be moved to the bottom row. Meanfull only when Multiline is true.")]
	public bool SelectedTabAtBottom
	{
		get
		{
			return vr;
		}
		set
		{
			for (; ; )
			{
				if (vr != value)
				{
					vr = value;
					RefreshTabs(true);
					zc(true);
				}
				break;
			}
		}
	}

	[DefaultValue(true)]
	[Category("AppearanceForTabs")]
	[Description("Indicates if the tabs are displayed or not.")]
	public bool ShowTabs
	{
		get
		{
			return we;
		}
		set
		{
			for (; ; )
			{
				if (we != value)
				{
					we = value;
					RefreshTabs(true);
				}
				break;
			}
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
			return ws;
		}
		set
		{
			if (value == ws)
			{
				return;
			}
			ws = value;
			// With mnemonics on, the ampersand prefix is always underlined in the designer. At run
			// time it is underlined only while Alt is held at the moment of the change, and hidden
			// otherwise.
			if (!ws)
			{
				// Turning mnemonics off renders ampersands literally rather than as shortcut
				// markers.
				xg.HotkeyPrefix = HotkeyPrefix.None;
			}
			else
			{
				zo();
				if (DesignMode)
				{
					xg.HotkeyPrefix = HotkeyPrefix.Show;
				}
				else if ((Control.ModifierKeys & Keys.Alt) != Keys.None)
				{
					xg.HotkeyPrefix = HotkeyPrefix.Show;
				}
				else
				{
					xg.HotkeyPrefix = HotkeyPrefix.Hide;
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
			return ve;
		}
		set
		{
			// The interval is stored even when vd is null, and it is pushed to vd only when vd
			// exists.
			ve = value;
			if (vd != null)
			{
				vd.Frequency = ve;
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
			return vg;
		}
		set
		{
			// The interval is stored even when vf is null, and it is pushed to vf only when vf
			// exists.
			vg = value;
			if (vf != null)
			{
				vf.Frequency = vg;
			}
		}
	}

	[Category("CloseTabButton")]
	[Description("Indicates when a button must be displayed for the user to close a tab.")]
	public XTabCloseButtonVisibleType CloseButtonVisibleType
	{
		get
		{
			return wu;
		}
		set
		{
			for (; ; )
			{
				if (wu != value)
				{
					wu = value;
					RefreshTabs(true);
				}
				break;
			}
		}
	}

	[Browsable(false)]
	[Category("CloseTabButton")]
	[Description("Indicates where the close button is displayed.")]
	public XTabCloseButtonPositions CloseButtonPositions
	{
		get
		{
			return wv;
		}
		set
		{
			for (; ; )
			{
				if (wv != value)
				{
					wv = value;
					RefreshTabs(true);
				}
				break;
			}
		}
	}

	[Category("CloseTabButton")]
	[Description("Image representing a close button.")]
	public Image CloseButtonImage
	{
		get
		{
			return ww;
		}
		// The image is not disposed or copied, and the tabs are repainted on every assignment,
		// even when the value is the same.
		set
		{
			ww = value;
			InvalidateTabs(false);
		}
	}

	[Description("Image representing a close button for currently selected tab.")]
	[Category("CloseTabButton")]
	public Image CloseButtonImageForSelectedTab
	{
		get
		{
			return wx;
		}
		set
		{
			wx = value;
			InvalidateTabs(false);
		}
	}

	[Description("Image representing a close button when the mouse is over it.")]
	[Category("CloseTabButton")]
	public Image CloseButtonHotImage
	{
		get
		{
			return wy;
		}
		set
		{
			wy = value;
			InvalidateTabs(false);
		}
	}

	[Category("CloseTabButton")]
	[Description("Image representing a close button when the mouse presses it.")]
	public Image CloseButtonPressedImage
	{
		get
		{
			return wz;
		}
		set
		{
			wz = value;
			InvalidateTabs(false);
		}
	}
}
