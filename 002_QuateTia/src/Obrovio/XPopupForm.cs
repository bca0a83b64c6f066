using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Obrovio;

///<summary>
///Provides a borderless form with two new properties ({BorderColor} and {ShowBorders}).
///This form automatically hides itself if it gets deactivated (eg. if you click outside this window)
///or the current {property Content} is {Control.Disposed}.
///</summary>
[ToolboxItem(false), DesignTimeVisible(false), ComVisible(true), InitializationEvent("Load")]
public class XPopupForm: Form
{
  /// <summary>
  /// Each new form starts with the static LockedByDefault value, so changing the static affects
  /// only forms created afterwards.
  /// </summary>
  private   bool            locked = LockedByDefault;              // stores the locked state of this form
  private   bool            closeInsteadOfHide;                    // indicates if this popup form closes instead of beeing just hidden
  private   bool            showBorders;                           // indicates whether a nice border should painted or not
  private   System.Windows.Forms.Timer? timer;                     // used for the nice fade-in effect
  private   Pen?            borderPen;                             // a pen used to color the form borders
  private   IContainer?     components;

    /// <summary>
    /// Gets/sets the color which is used to paint the border. WinForms Designer compatible. Use this property instead of BorderPen to keep the designer support.
    /// If you are not working with the designer or if you are not concerned about designer support, use the {property BorderPen}.
    /// </summary>
    [Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public   Color BorderColor {
          get {
              // Never null after the constructor, because it sets BorderColor. After Dispose the
              // pen is null and this throws.
              return borderPen!.Color;
          }
          set {
              // Keeps the width of the current pen. The first pen gets 3.
              float penWidth                  = 3F;
              if(borderPen != null) {
                  penWidth                    = borderPen.Width;
                  borderPen.Dispose           ();
              }
              borderPen = new Pen(value, penWidth);
              if(!IsDisposed && Created) {
                  Invalidate                  ();
              }
          }
      }
    public static  bool LockedByDefault {
          get;
          set;
      }
  
    /// <summary>
    /// Gets/sets whether the window automatically closes itself instead of beeing just hidden. In some cases (eg. containing ComboBoxes which can not easily be
    /// disposed) hiding is necessary. In all other cases this property should be set to true to save memory and resources.
    /// </summary>
    [Category("Behavior"), DefaultValue(false), Description("Indicates whether the window automatically closes itself instead of beeing just hidden.")]
    public bool CloseInsteadOfHide {
          get {
              return closeInsteadOfHide;
          }
          set {
              closeInsteadOfHide          = value;
          }
      }

    /// <summary>
    /// Gets/sets whether the window can automatically hide/close itself.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Locked {
          get {
              return locked;
          }
          set {
              locked                      = value;
          }
      }

    /// <summary>
    /// Gets whether the window paints a nice border or not.
    /// </summary>
    [Category("Appearance"), DefaultValue(true), Description("Indicates whether this class paints a nice border or not.")]
    public bool ShowBorders {
          get {
              return showBorders;
          }
          set {
              showBorders                 = value;
              if(!IsDisposed && Created) {
                  Invalidate              ();
              }
          }
      }

    /// <summary>
    /// Gets/sets the {Control} which is used inside this popup form.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Control? Content {
          get {
              // The content is always the first child. The setter clears all controls, so there is
              // at most one.
              return Controls.Count == 0 ? null : Controls[0];
          }
          set {
              Controls.Clear          ();
              if(value != null) {
                  value.Location      = Point.Empty;
                  // Sizes the form to fit the content plus the padding, so the content decides the
                  // popup size.
                  Size                = new Size(value.Size.Width + Padding.Horizontal, value.Size.Height + Padding.Vertical);
                  Controls.Add        (value);
              }
          }
      }

    /// <summary>
    /// Gets/sets the underlying {Pen} which is used to paint the border. Also see the {property BorderColor} property.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    protected Pen? BorderPen {
          get {
              return borderPen;
          }
          set {
              borderPen?.Dispose      ();
              borderPen               = value;
              if(!IsDisposed && Created) {
                  Invalidate          ();
              }
          }
      }

    /// <summary>
    /// Initialises a new instance of the {XPopupForm} class.
    /// </summary>
    public XPopupForm()
    {
          InitializeComponent         ();
          showBorders                 = true;
          BorderColor                 = Color.Gray;
          Padding                     = Padding.Empty;
      
          // Runs the fade-in every 20 ms, starting from opacity 0 as set in InitializeComponent.
          timer                       = new System.Windows.Forms.Timer{ Interval = 20};
          timer.Tick                  += new EventHandler(Timer_Tick);
          timer.Start                 ();
      }
    
    /// <summary>
    /// The global method to call if you want this window to be closed or hidden. The hide or close operation is posted asynchronously.
    /// This window will be closed if the user deactivates this form or if the {Content} is {Control.Disposed}.
    /// </summary>
    public  void AutoHideOrClose () {
        if(IsDisposed) return;
        // Posted to the synchronization context so the hide or close runs after the current event
        // handling finishes, not inside Deactivate or Click.
        AsyncOperationManager.CreateOperation(null).Post((state) => {
            try {
                // The form may have been disposed between posting and running.
                if((Disposing || IsDisposed)) {
                    return;
                }
                try {
                    // Passes ownership of child windows on to this popup's own owner, so hiding or
                    // closing the popup does not take them with it. Each is also repainted.
                    foreach(Form frm in Application.OpenForms) {
                        if(frm != this) {
                            if(frm.Owner == this) {
                                frm.Owner = Owner;
                            }
                            frm.Invalidate();
                        }
                    }
                } catch(Exception) {}
                Hide();
                if(closeInsteadOfHide) {
                    Close          ();
                } else {
                    Hide           ();
                }
            } catch(Exception) {}
        }, null);
    }

    /// <summary>
    /// Raises the Deactivate event. This will hide this form. It also checks whether {SystemParametersInfo(#in, #in, #out out, #in fWinIni)} is set to {GETACTIVEWINDOWTRACKING}
    /// indicating if a window should be hidden if it gets deactivated. If so, a timer is setup which closes this popup menu in two seconds. This way it is much easier to activate
    /// windows which pop up your attention.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnDeactivate(EventArgs e) {
        base.OnDeactivate                       (e);
        if(!locked) {
            // With active window tracking on, focus follows the mouse, so an instant hide would
            // close the popup just by moving the pointer away. A 2000 ms delay gives time to come
            // back.
            NativeMethods.SystemParametersInfo  (NativeMethods.SPI.GETACTIVEWINDOWTRACKING, 0, out var activeWindowTracking, 0);
            if(activeWindowTracking) {
                var activeTimer                 = new System.Windows.Forms.Timer { Interval = 2000 };
                // This one-shot timer disposes itself on its first tick before hiding.
                activeTimer.Tick                += (sender, e2) => { activeTimer.Dispose(); AutoHideOrClose(); };
                activeTimer.Start               ();
            } else {
                AutoHideOrClose                 ();
            }
        }
    }

    /// <summary>
    /// Handles the KeyDown event. If <paramref name="e"/>.{KeyCode} is escape the {AutoHideOrClose} method is called.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnKeyDown(KeyEventArgs e) {
        base.OnKeyDown             (e);
        if(e.KeyCode == Keys.Escape && !locked) {
            AutoHideOrClose        ();
        }
    }

    /// <summary>
    /// Raises the FormClosing event. Call {AutoHideOrClose} or {Close}.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnFormClosing(FormClosingEventArgs e) {
        // A locked form cannot be closed at all.
        if(locked) {
            e.Cancel               = true;
            return;
        }
        // In hide mode, closing becomes a posted hide and the close is cancelled, so the form can
        // be shown again.
        if(!closeInsteadOfHide) {
            AutoHideOrClose        ();
            e.Cancel               = true;
        } else {
            base.OnFormClosing     (e);
        }
    }

    /// <summary>
    /// Raises the Paint event.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint                            (e);
        if(showBorders)
        {
            var g                               = e.Graphics;
            int w                               = ClientSize.Width;
            int h                               = ClientSize.Height;
            // Draws the four edges one pixel short of each corner, so the corners stay empty and
            // look rounded.
            g.DrawLine                          (borderPen!, 1, 0, w - 2, 0);
            g.DrawLine                          (borderPen!, w - 1, 1, w - 1, h - 2);
            g.DrawLine                          (borderPen!, w - 2, h - 1, 1, h - 1);
            g.DrawLine                          (borderPen!, 0, h - 2, 0, 1);
        }
    }

    /// <summary>
    /// This method does a nice fade-in when the form becomes visible.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">The event arguments.</param>
    private void Timer_Tick(object? sender, EventArgs e) {
        if(IsDisposed || !Created) return;
        // Each step adds 0.15. Opacity reaches 1 after 7 ticks, about 140 ms at 20 ms per tick.
        Opacity                                 += 0.15;
        if(Opacity >= 1) {
            Opacity                             = 1;
            timer!.Stop                         ();
        }
    }

    /// <summary>
    /// Releases the resources used by this object.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing) {
        if(disposing) {
            if(timer != null) {
                // Unsubscribes before disposing, so no tick can reach a form that is being torn
                // down.
                timer.Tick                              -= new EventHandler(Timer_Tick);
                timer.Dispose                           ();
                timer                                   = null;
            }
            borderPen?.Dispose                          ();
            borderPen                                   = null;
        }
        Tag                                             = null;
        if(disposing && components != null) {
            components.Dispose                          ();
        }
        base.Dispose                                    (disposing);
    }

    /// <summary>
    /// This method calls all necessary methods to intialize this class and all Components and Controls owned by it.
    /// </summary>
    private void InitializeComponent() {
        this.SuspendLayout                              ();
        this.AutoScaleDimensions                        = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode                              = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor                                  = Color.FromArgb(55, 55, 55);
        this.ClientSize                                 = new Size(338, 199);
        this.FormBorderStyle                            = FormBorderStyle.None;
        this.KeyPreview                                 = true;
        this.MaximizeBox                                = false;
        this.MinimizeBox                                = false;
        this.Name                                       = "XPopupForm";
        this.Opacity                                    = 0D;
        this.ShowIcon                                   = false;
        this.ShowInTaskbar                              = false;
        this.SizeGripStyle                              = SizeGripStyle.Hide;
        this.StartPosition                              = FormStartPosition.Manual;
        this.Text                                       = "XRibbonMenuForm";
        this.ResumeLayout                               (false);
    }
}
