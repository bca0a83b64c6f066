/*
 * Design-time support for XPanel. It offers an "Add X Button" verb, draws a dashed outline when
 * the panel has no border, and refuses components that are not XPanel. The verb adds an XButton to
 * the right of the panel's existing children inside a designer transaction. The button is sized to
 * the panel height and gets a generated orb image.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Obrovio;

public class XPanelDesigner : ScrollableControlDesigner
{
    public XPanelDesigner() : base() => AutoResizeHandles = true;

    DesignerVerbCollection verbs;

    public override DesignerVerbCollection Verbs
    {
        get
        {
            // Built once on first access and reused afterwards.
            if (verbs == null)
            {
                verbs = new DesignerVerbCollection();
                var v = new DesignerVerb("Add X Button", AddXButton);
                verbs.Add(v);
            }
            return verbs;
        }
    }

    private XPanel panel;

    public override void Initialize(System.ComponentModel.IComponent component)
    {
        panel = component as XPanel;
        // A component of another type is reported and left uninitialized; base.Initialize is not
        // called for it.
        if (panel == null)
        {
            DisplayError(new ArgumentException("Tried to use a XPanelDesigner with a class that does not inherit from XPanel.", "component"));
            return;
        }
        base.Initialize(component);
    }

    protected override void OnPaintAdornments(PaintEventArgs pe)
    {
        if (((Panel)Component).BorderStyle == BorderStyle.None)
            DrawBorder(pe.Graphics);
        base.OnPaintAdornments(pe);
    }

    protected virtual void DrawBorder(Graphics graphics)
    {
        var panel = (Panel)Component;
        if(panel != null)
            if (panel.Visible)
            {
                // Uses a light pen on a dark back color (brightness below 0.5) and a dark pen
                // otherwise, so the outline stays visible.
                using var pen = new Pen(Control.BackColor.GetBrightness() < .5
                                  ? ControlPaint.Light(Control.BackColor)
                                  : ControlPaint.Dark(Control.BackColor));
                pen.DashStyle = DashStyle.Dash;
                var rectangle = Control.ClientRectangle;
                // Shrinking by one keeps the right and bottom edges inside the client area, since
                // DrawRectangle draws one pixel past the width and height.
                rectangle.Width--;
                rectangle.Height--;
                graphics.DrawRectangle(pen, rectangle);
            }
    }

    private void AddXButton(object sender, EventArgs e)
    {
        var host = (IDesignerHost)GetService(typeof(IDesignerHost));
        if (host == null) return;
        DesignerTransaction t = null;
        try
        {
            try
            {
                t = host.CreateTransaction("XTabControlAddXButton");
            }
            catch (CheckoutException checkoutException)
            {
                // A cancelled checkout aborts quietly; other checkout errors propagate.
                if (checkoutException == CheckoutException.Canceled)
                    return;
                throw;
            }
            var xButton = (XButton)host.CreateComponent(typeof(XButton));
            // Compute new position
            var x = 0;
            // The new button goes after the rightmost existing child: with children ending at 120
            // and a left margin of 3, it is placed at x 123; with no children, x starts at 0.
            foreach (Control control in panel.Controls)
                if (control.Right > x)
                    x = control.Right;
            xButton.Location = new Point(x + panel.Margin.Left, panel.Margin.Top);
            xButton.Anchor |= AnchorStyles.Bottom;
            // The text comes from the generated component name with each "xB" replaced by "b".
            xButton.Text = xButton.Name.Replace("xB", "b");
            xButton.Size = new Size(xButton.Size.Width, panel.DisplayRectangle.Height - panel.Margin.Top - panel.Margin.Bottom);
            xButton.ImageAndTextOrientation = Orientation.Vertical;
            try
            {
                var bitmap = new Bitmap(32, 32);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    // The orb is drawn 3 pixels smaller than the 32 by 32 bitmap; if drawing
                    // fails, the button is kept without an image.
                    XButton.DrawOrb(graphics, new Rectangle(0, 0, bitmap.Width - 3, bitmap.Height - 3), false, false);
                }
                xButton.Image = bitmap;
            }
            catch (Exception)
            {
            }
            panel.Controls.Add(xButton);
        }
        finally
        {
            // Commit runs even when adding fails after the transaction was created.
            t?.Commit();
        }
    }
}
