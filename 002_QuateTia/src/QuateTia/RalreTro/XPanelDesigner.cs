using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace QuateTia.RalreTro;

/// <summary>
/// Designer class for <see cref="XPanel"/>.
/// </summary>
public class XPanelDesigner : ScrollableControlDesigner
{
    /// <summary>
    /// Stores the collection of designer verbs.
    /// </summary>
    DesignerVerbCollection? verbs;

    /// <summary>
    /// Stores the <see cref="XPanel"/> that this <see cref="XPanelDesigner"/> relates to.
    /// </summary>
    XPanel? panel;

    /// <summary>
    /// Resize handles follow the panel's current size rather than a fixed handle set.
    /// </summary>
    public XPanelDesigner()
    {
        AutoResizeHandles = true;
    }

    /// <summary>
    /// Adds "Add X Button" <see cref="DesignerVerb"/> to main menu.
    /// </summary>
    public override DesignerVerbCollection Verbs => verbs ??= [
        new DesignerVerb("Add X Button", AddXButton)
    ];

    /// <summary>
    /// Initialize the associated panel.
    /// </summary>
    /// <param name="component">
    /// The panel that this designer is designing. This object must inherit
    /// XPanel, otherwise an ArgumentException is displayed.
    /// </param>
    public override void Initialize(IComponent component)
    {
        // A designer attached to a non-XPanel reports the error and stops before base
        // initialization, so the panel field stays null and later verbs must not rely on it.
        if (component is not XPanel panel)
        {
            DisplayError(new ArgumentException(
                "Tried to use a XPanelDesigner with a class that does not inherit from XPanel.",
                nameof(component)
            ));

            return;
        }

        // The panel is stored before base initialization so it is set by the time the designer can
        // act on it.
        this.panel = panel;
        base.Initialize(component);
    }

    /// <summary>
    /// Handles drawing of the border.
    /// </summary>
    /// <param name="pe">PaintEventArgs.</param>
    protected override void OnPaintAdornments(PaintEventArgs pe)
    {
        // The dotted outline appears only when the panel has no real border, so it stays visible
        // at design time without doubling an existing one.
        if (((Panel)Component).BorderStyle == BorderStyle.None)
        {
            DrawBorder(pe.Graphics);
        }

        base.OnPaintAdornments(pe);
    }

    /// <summary>
    /// Draws the border.
    /// </summary>
    /// <param name="graphics">Graphics device to use.</param>
    protected virtual void DrawBorder(Graphics graphics)
    {
        if (Component is Panel panel && panel.Visible)
        {
            var backColor = Control.BackColor;
            // The outline colour contrasts with the background: a dark background (brightness
            // below 0.5) gets a lighter pen, a light one a darker pen.
            var pen = new Pen(backColor.GetBrightness() < 0.5
                ? ControlPaint.Light(Control.BackColor)
                : ControlPaint.Dark(Control.BackColor));

            try
            {
                pen.DashStyle = DashStyle.Dot;
                var rectangle = Control.ClientRectangle;
                // DrawRectangle covers one pixel beyond the given width and height, so shrinking
                // by one keeps the right and bottom edges inside the client area, e.g. 100x50
                // draws across pixels 0 to 99 and 0 to 49.
                rectangle.Width--;
                rectangle.Height--;
                graphics.DrawRectangle(pen, rectangle);
            }
            finally
            {
                pen?.Dispose();
            }
        }
    }

    /// <summary>
    /// Adds an "X" button to the panel.
    /// </summary>
    private void AddXButton(object? sender, EventArgs e)
    {
        var designerService = (IDesignerHost?)GetService(typeof(IDesignerHost));
        if (designerService is null)
        {
            return;
        }

        DesignerTransaction? transaction = null;

        try
        {
            // Wrapping the additions in one transaction lets the designer undo them as a single
            // step.
            transaction = designerService.CreateTransaction("XTabControlAddXButton");
        }
        catch (CheckoutException ex)
        {
            // A cancelled checkout means the user declined the edit, so it returns quietly, while
            // any other checkout failure propagates.
            if (ex != CheckoutException.Canceled)
            {
                throw;
            }

            return;
        }

        try
        {
            // Add new XButton
            var button = (XButton)designerService.CreateComponent(typeof(XButton));

            // Determine new buttons left
            var left = 0;
            // The new button goes to the right of the rightmost existing child; with no children,
            // left stays 0 and only the margin offsets it.
            foreach (Control control in panel!.Controls)
            {
                if (control.Right > left)
                {
                    left = control.Right;
                }
            }

            // Configure button location
            button.Location = new Point(left + panel.Margin.Left, panel.Margin.Top);
            // Bottom is added to the existing anchor so the button's height follows the panel when
            // it is resized vertically.
            button.Anchor |= AnchorStyles.Bottom;

            // Default Name
            button.Name = button.Name.Replace("xB", "b");

            // Default Height
            button.Size = new Size(button.Size.Width, panel.DisplayRectangle.Height - panel.Margin.Top - panel.Margin.Bottom);
            // The remaining steps are cosmetic, so a failure while drawing the symbol leaves the
            // button without an image instead of aborting the addition.
            button.ImageAndTextOrientation = Orientation.Vertical;
            try
            {
                var bmp = new Bitmap(32, 32);
                using var gfx = Graphics.FromImage(bmp);
                gfx.SmoothingMode = SmoothingMode.AntiAlias;
                // Drawing within 3 pixels less than the 32x32 bitmap leaves a margin so the
                // symbol's edges are not cut off.
                XButton.DrawX(gfx, new Rectangle(0, 0, bmp.Width - 3, bmp.Height - 3), false, false);
                button.Image = bmp;
            }
            catch (Exception)
            {
                // Ignore error with risizing the symbol
            }

            // Added to panel
            panel.Controls.Add(button);
        }
        finally
        {
            // Commit the transaction
            transaction?.Commit();
        }
    }
}
