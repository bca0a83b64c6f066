/*
 * Shows a most-recently-used list as a vertical tool strip headed by a label and a separator, next
 * to left and bottom panels that callers can fill. Clicking an entry raises MruClick with the
 * entry's text, then closes the popup form when that form is the control's direct parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro;

public class XRibbonMenuUserControl : UserControl
{
	public event EventHandler<XMruEventArgs> MruClick;

	private IContainer components;

	public FlowLayoutPanel LeftPanel;

	public FlowLayoutPanel BottomPanel;

	public ToolStrip MostRecentUseToolStrip;

	private ToolStripSeparator toolStripSeparator1;

	private ToolStripLabel lblMostRecentUse;

	public XRibbonMenuUserControl(string mruTitle, string[] mruItems)
	{
		InitializeComponent();
		lblMostRecentUse.Text = mruTitle;
		ResetMru(mruItems);
	}

	public void ResetMru(IEnumerable<string> mruItems)
	{
		// Clear also removes the header label and separator, so they are added back first; null
		// items leave only the header.
		MostRecentUseToolStrip.Items.Clear();
		MostRecentUseToolStrip.Items.Add(lblMostRecentUse);
		MostRecentUseToolStrip.Items.Add(toolStripSeparator1);
		if (mruItems == null)
		{
			return;
		}
		foreach (string mruItem in mruItems)
		{
			ToolStripButton toolStripButton = new ToolStripButton(mruItem);
			toolStripButton.TextAlign = ContentAlignment.MiddleLeft;
			toolStripButton.Click += MostRecentUse_Item_Click;
			MostRecentUseToolStrip.Items.Add(toolStripButton);
		}
	}

	private void MostRecentUse_Item_Click(object sender, EventArgs e)
	{
		string path = ((ToolStripItem)sender).Text;
		if (this.MruClick != null)
		{
			this.MruClick(this, new XMruEventArgs(path));
		}
		if (base.Parent is XPopupForm xPopupForm)
		{
			xPopupForm.AutoHideOrClose();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		toolStripSeparator1 = new ToolStripSeparator();
		LeftPanel = new FlowLayoutPanel();
		lblMostRecentUse = new ToolStripLabel();
		BottomPanel = new FlowLayoutPanel();
		MostRecentUseToolStrip = new ToolStrip();
		MostRecentUseToolStrip.SuspendLayout();
		SuspendLayout();
		toolStripSeparator1.Name = "toolStripSeparator1";
		toolStripSeparator1.Size = new Size(196, 6);
		LeftPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
		LeftPanel.AutoSize = true;
		LeftPanel.BackColor = ColorScheme.TabControlBackColor;
		LeftPanel.BorderStyle = BorderStyle.FixedSingle;
		LeftPanel.FlowDirection = FlowDirection.TopDown;
		LeftPanel.Location = new Point(11, 7);
		LeftPanel.Margin = new Padding(0);
		LeftPanel.Name = "LeftPanel";
		LeftPanel.Size = new Size(146, 266);
		LeftPanel.TabIndex = 4;
		LeftPanel.WrapContents = false;
		lblMostRecentUse.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
		lblMostRecentUse.Name = "lblMostRecentUse";
		lblMostRecentUse.Size = new Size(196, 13);
		lblMostRecentUse.Text = "Most Recent Use";
		lblMostRecentUse.TextAlign = ContentAlignment.MiddleLeft;
		BottomPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left;
		BottomPanel.AutoSize = true;
		BottomPanel.BackColor = ColorScheme.TabControlPanelBorderColor;
		BottomPanel.FlowDirection = FlowDirection.RightToLeft;
		BottomPanel.Location = new Point(15, 275);
		BottomPanel.Name = "BottomPanel";
		BottomPanel.Size = new Size(342, 26);
		BottomPanel.TabIndex = 6;
		MostRecentUseToolStrip.Anchor = AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
		MostRecentUseToolStrip.AutoSize = false;
		MostRecentUseToolStrip.Dock = DockStyle.None;
		MostRecentUseToolStrip.GripStyle = ToolStripGripStyle.Hidden;
		MostRecentUseToolStrip.Items.AddRange(new ToolStripItem[2] { lblMostRecentUse, toolStripSeparator1 });
		MostRecentUseToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
		MostRecentUseToolStrip.Location = new Point(156, 8);
		MostRecentUseToolStrip.Name = "MostRecentUseToolStrip";
		MostRecentUseToolStrip.Padding = new Padding(3, 0, 1, 0);
		MostRecentUseToolStrip.Size = new Size(201, 264);
		MostRecentUseToolStrip.TabIndex = 5;
		MostRecentUseToolStrip.Text = "tsMostRecentUse";
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		BackColor = Color.FromArgb(55, 55, 55);
		base.Controls.Add(LeftPanel);
		base.Controls.Add(BottomPanel);
		base.Controls.Add(MostRecentUseToolStrip);
		base.Name = "XRibbonMenuUserControl";
		base.Size = new Size(370, 307);
		MostRecentUseToolStrip.ResumeLayout(false);
		MostRecentUseToolStrip.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}
}
