/*
 * Content for the ribbon's popup menu. It offers a left and a bottom flow panel for callers to
 * fill, plus a vertical tool strip that lists most-recently-used entries under a title label and
 * separator. ResetMru rebuilds that list. Clicking an entry raises MruClick with the entry's text,
 * then asks the hosting XPopupForm to hide or close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Obrovio;

public class XRibbonMenuUserControl: UserControl {
      
      private       IContainer?              components;
      public        FlowLayoutPanel          LeftPanel = null!;
      public        FlowLayoutPanel          BottomPanel = null!;
      public        ToolStrip                MostRecentUseToolStrip = null!;
      private       ToolStripSeparator       toolStripSeparator1 = null!;
      private       ToolStripLabel           lblMostRecentUse = null!;

    public event EventHandler<XMruEventArgs>?  MruClick;
    
    public                                     XRibbonMenuUserControl(string? mruTitle, string[]? mruItems) {
        InitializeComponent                    ();
        lblMostRecentUse.Text                  = mruTitle;
        ResetMru                               (mruItems);
    }
    
    public void                                ResetMru(IEnumerable<string>? mruItems) {
        // Clear also removes the label and separator, so they are added back first to stay at the
        // top. A null list leaves only those two, and duplicate strings each get their own button.
        MostRecentUseToolStrip.Items.Clear     ();
        MostRecentUseToolStrip.Items.Add       (lblMostRecentUse);
        MostRecentUseToolStrip.Items.Add       (toolStripSeparator1);
        if(mruItems != null) {
            foreach(var mru in mruItems) {
                var item                       = new ToolStripButton(mru);
                item.                          TextAlign = ContentAlignment.MiddleLeft;
                item.                          Click += new EventHandler(TsItem_Click);
                MostRecentUseToolStrip.        Items.Add(item);
            }
        }
    }
    
    private void                               TsItem_Click(object? sender, EventArgs e) {
        // With no MruClick subscriber, a click does nothing and the popup stays open.
        if(MruClick != null) {
            var items                          = ((ToolStripItem)sender!).Text;
            MruClick.Invoke                    (this, new XMruEventArgs(items));
            // Parent is an XPopupForm only when this control was set as its Content. Otherwise
            // nothing is hidden.
            var menuPopupForm                  = Parent as XPopupForm;
            menuPopupForm?.                    AutoHideOrClose();
        }
    }
    
    /// <summary>
    /// Releases the resources used by this window.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void                    Dispose(bool disposing) {
        if(disposing && components != null) {
            components.                        Dispose();
        }
        base.Dispose                           (disposing);
    }

    /// <summary>
    /// This method calls all necessary methods to intialize this class and all Components and Controls owned by it.
    /// </summary>
    private void                               InitializeComponent() {
        this.toolStripSeparator1 = new ToolStripSeparator();
        this.LeftPanel = new FlowLayoutPanel();
        this.lblMostRecentUse = new ToolStripLabel();
        this.BottomPanel = new FlowLayoutPanel();
        this.MostRecentUseToolStrip = new ToolStrip();
        this.MostRecentUseToolStrip.SuspendLayout();
        this.SuspendLayout();
        // toolStripSeparator1
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new Size(196, 6);
        // LeftPanel
        this.LeftPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
        this.LeftPanel.AutoSize = true;
        this.LeftPanel.BackColor = Color.White;
        this.LeftPanel.BorderStyle = BorderStyle.FixedSingle;
        this.LeftPanel.FlowDirection = FlowDirection.TopDown;
        this.LeftPanel.Location = new Point(11, 7);
        this.LeftPanel.Margin = new Padding(0);
        this.LeftPanel.Name = "LeftPanel";
        this.LeftPanel.Size = new Size(146, 266);
        this.LeftPanel.TabIndex = 4;
        this.LeftPanel.WrapContents = false;
        // lblMostRecentUse
        this.lblMostRecentUse.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.lblMostRecentUse.Name = "lblMostRecentUse";
        this.lblMostRecentUse.Size = new Size(196, 13);
        this.lblMostRecentUse.Text = "Most Recent Use";
        this.lblMostRecentUse.TextAlign = ContentAlignment.MiddleLeft;
        // BottomPanel
        this.BottomPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.BottomPanel.AutoSize = true;
        this.BottomPanel.BackColor = Color.Transparent;
        this.BottomPanel.FlowDirection = FlowDirection.RightToLeft;
        this.BottomPanel.Location = new Point(15, 275);
        this.BottomPanel.Name = "BottomPanel";
        this.BottomPanel.Size = new Size(342, 26);
        this.BottomPanel.TabIndex = 6;
        // MostRecentUseToolStrip
        this.MostRecentUseToolStrip.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.MostRecentUseToolStrip.AutoSize = false;
        this.MostRecentUseToolStrip.Dock = DockStyle.None;
        this.MostRecentUseToolStrip.GripStyle = ToolStripGripStyle.Hidden;
        this.MostRecentUseToolStrip.Items.AddRange(new ToolStripItem[] {
            this.lblMostRecentUse,
            this.toolStripSeparator1});
        this.MostRecentUseToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
        this.MostRecentUseToolStrip.Location = new Point(156, 8);
        this.MostRecentUseToolStrip.Name = "MostRecentUseToolStrip";
        this.MostRecentUseToolStrip.Padding = new Padding(3, 0, 1, 0);
        this.MostRecentUseToolStrip.Size = new Size(201, 264);
        this.MostRecentUseToolStrip.TabIndex = 5;
        this.MostRecentUseToolStrip.Text = "tsMostRecentUse";
        // XRibbonMenuUserControl
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(55, 55, 55);
        this.Controls.Add(this.LeftPanel);
        this.Controls.Add(this.BottomPanel);
        this.Controls.Add(this.MostRecentUseToolStrip);
        this.Name = "XRibbonMenuUserControl";
        this.Size = new Size(370, 307);
        this.MostRecentUseToolStrip.ResumeLayout(false);
        this.MostRecentUseToolStrip.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
