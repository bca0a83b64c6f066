using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obrovio;

/// <summary>
/// Provides a classic Microsoft Ribbon. The TitleBarTabControl can host as many XTabPage derived windows as you like. The TitleBarTabControl can be styled via its {XRibbonTabControl#XRibbonTheme TabTheme} property.
/// </summary>
public class XRibbonForm: XForm, IXGrayedForm
{
      private       XPopupForm?                  titleBarMenuForm;
      private       IContainer?                  components;
      protected     XButton                      TitleBarMenuButton = null!;
      protected     internal XTabControl         TitleBarTabControl = null!;
      
    /// <summary>
    /// Gets/sets the {XPopupForm} which is used when the TitleBarMenuButton is clicked. It is automatically created if this property is not set.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XPopupForm TitleBarMenuForm {
          get {
              return titleBarMenuForm!;
          }
          set {
              if(titleBarMenuForm != null && !titleBarMenuForm.IsDisposed) {
                  titleBarMenuForm.Dispose    ();
              }
              titleBarMenuForm                = value;
          }
      }

    /// <summary>
    /// Initialises a new instance of the {XRibbonForm}. By default the StartPosition property is set to CenterParent and the ShowInTaskbar property is set to true.
    /// </summary>
    public XRibbonForm()
    {
          InitializeComponent         ();
          // The default menu popup is created with an empty recent-items list and no title.
          titleBarMenuForm            = new XPopupForm();                         
          titleBarMenuForm.Content    = new XRibbonMenuUserControl(null, null);
          // Top padding places client content just below the title bar, converted back to unscaled
          // units. One is taken off so it overlaps by one pixel.
          Padding                     = new Padding(0, (int)(TitleBarRect.Bottom / ScaleFactor.Height) - 1, 0, 0);
          TitleBarMenuButton.Click    += new EventHandler(TitleBarMenuButton_Click);
          ShowInTaskbar               = true;
          StartPosition               = FormStartPosition.CenterParent;
          TitleBarTabControl.BackColorChanged += new EventHandler(TitleBarTabControl_BackColorChanged);
      }
    
    /// <summary>
    /// Triggered if the DisplayMenuForm should be displayed (raised right before the menu form is shown)
    /// </summary>
    public event EventHandler                  DisplayTitleBarMenuForm {
          add {
              DisplayTitleBarMenuFormPrivate += value;
          }
          remove {
              DisplayTitleBarMenuFormPrivate -= value;
          }
      }

      private event EventHandler? DisplayTitleBarMenuFormPrivate;

    /// <summary>
    /// Draws this {XRibbonForm} and all controls into the given Bitmap. This method is needed by the system to simulate a gray effect behind any active {XPopupForm}.
    /// </summary>
    /// <param name="bitmap">The target Bitmap</param>
    /// <param name="targetBounds">The bounds to which this Control and its children should be rendered.</param>
    void IXGrayedForm.                         DrawToBitmap(Bitmap bitmap, Rectangle targetBounds) {
        // Moves the menu button to the back while rendering to the bitmap. DrawToBitmap paints
        // children in reverse z-order, so this way the button ends up on top in the gray snapshot.
        // The order is restored afterwards.
        Controls.SetChildIndex                 (TitleBarMenuButton, Controls.Count - 1);
        base.DrawToBitmap                      (bitmap, targetBounds);
        Controls.SetChildIndex                 (TitleBarMenuButton, 0);
    }
    
    protected override void                    OnCreateControl() {
        base.                                  OnCreateControl();
        if(!TitleBarMenuButton.                IsDisposed && TitleBarMenuButton.Created) {
            // Keeps the menu button in front after creation and after every added control. A
            // docked tab control added later would otherwise cover it.
            Controls.SetChildIndex             (TitleBarMenuButton, 0);
        }
    }

    protected override void                    OnControlAdded(System.Windows.Forms.ControlEventArgs e) {
        base.                                  OnControlAdded(e);
        // OnControlAdded runs during InitializeComponent, before the button field is set, which is
        // why the null check comes first.
        if(TitleBarMenuButton != null! && !TitleBarMenuButton.IsDisposed && TitleBarMenuButton.Created) {
            Controls.SetChildIndex             (TitleBarMenuButton, 0);
        }
    }
    
    protected virtual void                     OnDisplayTitleBarMenuForm() {
        DisplayTitleBarMenuFormPrivate?.       Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Raises the Paint event.
    /// </summary>
    /// <param name="e"></param>
    protected override void                    OnPaint(PaintEventArgs e) {
        // Any exception during painting is swallowed, so a theme error cannot break the form's
        // paint loop.
        try {
            base.                              OnPaint(e);
            // Paints the tab strip background behind the semi-transparent menu button, so its
            // alpha blends with the tab colours and not with the form colour.
            if(!TitleBarTabControl.Visible || !TitleBarMenuButton.Visible) {
                return;
            }
            // Skips painting when the repaint does not touch the button area.
            if(!e.ClipRectangle.               IntersectsWith(TitleBarMenuButton.Bounds)) {
                return;
            }
            Rectangle r                        = TitleBarTabControl.Bounds;
            // One pixel narrower, so the border line on the right is not overdrawn.
            r.Width--;
            if(TitleBarTabControl.             OverallTabHeight > 0 && TitleBarTabControl.CanShowTabs()) {
                r.Height = TitleBarTabControl.OverallTabHeight;
            }
            if(TitleBarTabControl.             OverallTabHeight == 0) {
                TitleBarTabControl.TabTheme.   PaintTabPageBackground(e.Graphics, null!, r);
            } else {
                TitleBarTabControl.TabTheme.   PaintTabsBack(e.Graphics, r);
            }
        } catch(Exception)
        {
        }
    }
    
    private void                               TitleBarTabControl_BackColorChanged(object? sender, EventArgs e) {
        if(!IsDisposed && Created) {
            // The button's background shows the tab colour, so it has to be repainted when that
            // colour changes.
            Invalidate                         (TitleBarMenuButton.Bounds);
        }
    }
    private void                               TitleBarMenuButton_Click(object? sender, EventArgs e) {
        if(titleBarMenuForm == null) {
            return;
        }
        titleBarMenuForm.Location              = PointToScreen(TitleBarMenuButton.Location);
        // Places the popup directly below the menu button, one pixel under its bottom edge.
        titleBarMenuForm.Location              = new Point(titleBarMenuForm.Location.X, titleBarMenuForm.Location.Y + TitleBarMenuButton.Height + 1);
        // Subscribers get the event before the form is shown, so they can fill or change it first.
        OnDisplayTitleBarMenuForm              ();
        // Showing it with this form as owner keeps the popup above the ribbon.
        titleBarMenuForm.Show                  (this);
    }

    /// <summary>
    /// Releases the resources used by this window.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void                    Dispose(bool disposing) {
        // The popup is a separate top-level form and not a child control, so it has to be disposed
        // here. This is done only when disposing is true.
        if(disposing && titleBarMenuForm != null) {
            titleBarMenuForm.                  Dispose();
            titleBarMenuForm                   = null;
        }
        
        if(disposing && components != null) {
            components.Dispose                 ();
        }
        base.                                  Dispose(disposing);
    }

    /// <summary>
    /// This method calls all necessary methods to intialize this class and all Components and Controls owned by it.
    /// </summary>
    private void                               InitializeComponent() {
        this.TitleBarMenuButton                = new XButton();
        this.TitleBarTabControl                = new XTabControl();
        this.SuspendLayout                     ();
        // TitleBarMenuButton
        this.TitleBarMenuButton.BackColor      = Color.FromArgb(200, 255, 255, 255);
        this.TitleBarMenuButton.Location       = new Point(7, 4);
        this.TitleBarMenuButton.Name           = "TitleBarMenuButton";
        this.TitleBarMenuButton.RoundBorder    = true;
        this.TitleBarMenuButton.ShowBorders = XBorderVisibility.Never;
        this.TitleBarMenuButton.ShowFocus      = false;
        this.TitleBarMenuButton.Size           = new Size(39, 39);
        this.TitleBarMenuButton.TabIndex       = 6;
        this.TitleBarMenuButton.UseVisualStyleBackColor = false;
        // TitleBarTabControl
        this.TitleBarTabControl.Appearance     = XTabAppearance.Ribbon;
        this.TitleBarTabControl.BackColor      = Color.FromArgb(75, 77, 89);
        this.TitleBarTabControl.BorderColor    = Color.Gray;
        this.TitleBarTabControl.Dock           = DockStyle.Top;
        this.TitleBarTabControl.ForeColor      = Color.Black;
        this.TitleBarTabControl.Location       = new Point(0, 23);
        this.TitleBarTabControl.Name           = "TitleBarTabControl";
        this.TitleBarTabControl.PanelsDefaultTitleBarBackColor = Color.Gray;
        this.TitleBarTabControl.SelectedTabBackColor = Color.SlateGray;
        this.TitleBarTabControl.Size           = new Size(856, 113);
        this.TitleBarTabControl.TabForeColor   = Color.White;
        this.TitleBarTabControl.TabIndex       = 17;
        // XForm (this)
        this.AutoScaleDimensions               = new SizeF(6F, 13F);
        this.AutoScaleMode                     = AutoScaleMode.Font;
        this.ClientSize                        = new Size(856, 577);
        this.Controls.Add                      (this.TitleBarMenuButton);
        this.Controls.Add                      (this.TitleBarTabControl);
        this.MaximumSize                       = new Size(1828, 1200);
        this.Name                              = "XRibbonForm";
        this.Text                              = "XRibbonForm";
        this.Controls.SetChildIndex            (this.TitleBarMinimizeButton, 0);
        this.Controls.SetChildIndex            (this.TitleBarCloseButton, 0);
        this.Controls.SetChildIndex            (this.TitleBarMaximizeButton, 0);
        this.Controls.SetChildIndex            (this.TitleBarTabControl, 0);
        this.Controls.SetChildIndex            (this.TitleBarMenuButton, 0);
        this.ResumeLayout                      (false);
    }
}
