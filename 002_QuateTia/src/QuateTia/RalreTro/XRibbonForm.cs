/*
 * Builds a form whose title area holds a round menu button over a docked ribbon tab strip, and
 * shows a popup menu form under that button when it is clicked. The button overlaps the tab strip,
 * so the creation and control-added overrides keep it first in the z-order, while the bitmap
 * capture moves it last for the duration of the capture. Painting fills the form behind the button
 * with the tab strip's backdrop, and a back color change on the tab strip repaints that area. The
 * form owns the popup and disposes it when replaced or disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace QuateTia.RalreTro;

public class XRibbonForm: XForm, IXGrayedForm
{
	public event EventHandler DisplayTitleBarMenuForm;

	private XPopupForm _titleBarMenuForm;

	private IContainer components = null;

	protected XButton TitleBarMenuButton;

	protected internal XTabControl TitleBarTabControl;

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public XPopupForm TitleBarMenuForm
	{
		get
		{
			return _titleBarMenuForm;
		}
		set
		{
			if (_titleBarMenuForm != null && !_titleBarMenuForm.IsDisposed)
			{
				_titleBarMenuForm.Dispose();
			}
			_titleBarMenuForm = value;
		}
	}

	public XRibbonForm()
	{
		InitializeComponent();
		_titleBarMenuForm = new XPopupForm();
		_titleBarMenuForm.Content = new XRibbonMenuUserControl(null, null);
		// Top padding ends just inside the title bar, in unscaled units with truncation: a bar
		// bottom of 69 at a 1.5 height factor gives 46 - 1 = 45.
		Padding = new Padding(0, (int)(base.TitleBarRect.Bottom / XForm.ScaleFactor.Height) - 1, 0, 0);
		TitleBarMenuButton.Click += TitleBarMenuButton_Click;
		base.ShowInTaskbar = true;
		base.StartPosition = FormStartPosition.WindowsDefaultLocation;
		TitleBarTabControl.BackColorChanged += TitleBarMenuButton_BackColorChanged;
	}

	void IXGrayedForm.DrawToBitmap(Bitmap bitmap, Rectangle targetBounds)
	{
		// Index Count - 1 is the back of the z-order; the button goes back to the front once the
		// capture is done.
		base.Controls.SetChildIndex(TitleBarMenuButton, base.Controls.Count - 1);
		DrawToBitmap(bitmap, targetBounds);
		base.Controls.SetChildIndex(TitleBarMenuButton, 0);
	}

	protected override void OnCreateControl()
	{
		base.OnCreateControl();
		if (!TitleBarMenuButton.IsDisposed && TitleBarMenuButton.Created)
		{
			base.Controls.SetChildIndex(TitleBarMenuButton, 0);
		}
	}

	protected override void OnControlAdded(ControlEventArgs e)
	{
		base.OnControlAdded(e);
		if (TitleBarMenuButton != null && !TitleBarMenuButton.IsDisposed)
		{
			if (TitleBarMenuButton.Created)
			{
				base.Controls.SetChildIndex(TitleBarMenuButton, 0);
			}
		}
	}

	protected virtual void OnDisplayTitleBarMenuForm()
	{
		if (this.DisplayTitleBarMenuForm != null)
		{
			this.DisplayTitleBarMenuForm(this, EventArgs.Empty);
		}
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		try
		{
			base.OnPaint(e);
			// The backdrop is only needed when a repaint touches the button, whose back color has
			// an alpha of 200.
			if (!TitleBarTabControl.Visible || !TitleBarMenuButton.Visible || !e.ClipRectangle.IntersectsWith(TitleBarMenuButton.Bounds))
			{
				return;
			}
			Rectangle bounds = TitleBarTabControl.Bounds;
			bounds.Width--;
			// With tabs shown, the backdrop covers only the tab strip height; a zero tab height
			// paints the page background instead.
			if (TitleBarTabControl.OverallTabHeight > 0 && TitleBarTabControl.CanShowTabs())
			{
				bounds.Height = TitleBarTabControl.OverallTabHeight;
			}
			if (TitleBarTabControl.OverallTabHeight == 0)
			{
				TitleBarTabControl.TabTheme.PaintTabPageBackground(e.Graphics, null, bounds);
			}
			else
			{
				TitleBarTabControl.TabTheme.PaintTabsBack(e.Graphics, bounds);
			}
		}
		catch (Exception)
		{
		}
	}

	private void TitleBarMenuButton_BackColorChanged(object sender, EventArgs e)
	{
		if (!base.IsDisposed && base.Created)
		{
			Invalidate(TitleBarMenuButton.Bounds);
		}
	}

	private void TitleBarMenuButton_Click(object sender, EventArgs e)
	{
		if (_titleBarMenuForm != null)
		{
			// The popup goes one pixel below the button's bottom-left corner in screen
			// coordinates: a button at (7,4) with height 39 and a client origin at (100,200) gives
			// (107,244).
			_titleBarMenuForm.Location = base.PointToScreen(TitleBarMenuButton.Location);
			_titleBarMenuForm.Location = new Point(_titleBarMenuForm.Location.X, _titleBarMenuForm.Location.Y + TitleBarMenuButton.Height + 1);
			OnDisplayTitleBarMenuForm();
			_titleBarMenuForm.Show(this);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && _titleBarMenuForm != null)
		{
			_titleBarMenuForm.Dispose();
			_titleBarMenuForm = null;
		}
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		TitleBarMenuButton = new XButton();
		TitleBarTabControl = new XTabControl();
		SuspendLayout();
		TitleBarMenuButton.BackColor = Color.FromArgb(200, 255, 255, 255);
		TitleBarMenuButton.Location = new Point(7, 4);
		TitleBarMenuButton.Name = "TitleBarMenuButton";
		TitleBarMenuButton.RoundBorder = true;
		TitleBarMenuButton.ShowBorders = XBorderVisibility.Never;
		TitleBarMenuButton.ShowFocus = false;
		TitleBarMenuButton.Size = new Size(39, 39);
		TitleBarMenuButton.TabIndex = 6;
		TitleBarMenuButton.UseVisualStyleBackColor = false;
		TitleBarTabControl.Appearance = XTabAppearance.Ribbon;
		TitleBarTabControl.BackColor = Color.FromArgb(75, 77, 89);
		TitleBarTabControl.BorderColor = ColorScheme.TabControlBorderColor;
		TitleBarTabControl.Dock = DockStyle.Top;
		TitleBarTabControl.ForeColor = ColorScheme.TabControlTextForeColor;
		TitleBarTabControl.Location = new Point(0, 23);
		TitleBarTabControl.Name = "TitleBarTabControl";
		TitleBarTabControl.PanelsDefaultTitleBarBackColor = ColorScheme.TabControlBorderColor;
		TitleBarTabControl.SelectedTabBackColor = ColorScheme.TabControlSelectedTabBackColor;
		TitleBarTabControl.Size = new Size(856, 113);
		TitleBarTabControl.TabForeColor = ColorScheme.TabControlBackColor;
		TitleBarTabControl.TabIndex = 17;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(856, 577);
		base.Controls.Add(TitleBarMenuButton);
		base.Controls.Add(TitleBarTabControl);
		base.MaximumSize = new Size(1828, 1200);
		base.Name = "XRibbonForm";
		Text = "XRibbonForm";
		base.Controls.SetChildIndex(TitleBarMinimizeButton, 0);
		base.Controls.SetChildIndex(TitleBarCloseButton, 0);
		base.Controls.SetChildIndex(TitleBarMaximizeButton, 0);
		base.Controls.SetChildIndex(TitleBarTabControl, 0);
		base.Controls.SetChildIndex(TitleBarMenuButton, 0);
		ResumeLayout(false);
	}
}
