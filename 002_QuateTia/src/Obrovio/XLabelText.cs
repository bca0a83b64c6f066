/*
 * A label-style control that paints its Text itself and swaps in a docked TextBox child for
 * editing. Focusing or clicking the control opens the box through ShowTextBox, which copies Text
 * into it and hooks Click on the parent and on the form. Leaving the box, pressing Escape, or
 * clicking the parent or form closes it again, copying the edited text back and unhooking those
 * handlers. A 200 ms timer polls the cursor so a focus rectangle is painted while the pointer
 * hovers. AdjustSize keeps the box's single- or multi-line mode and the optional text-fitted width
 * in step with text, size and layout settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obrovio;

[ToolboxItem(true)]
[DesignerCategory("QuateTia.RalreTro")]
[Designer("System.Windows.Forms.Design.LabelDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
public class XLabelText : Control
{
    /// <summary>
    /// Runs only while the cursor is over the control; its Enabled state doubles as the hover flag
    /// that OnPaint reads to draw the focus rectangle.
    /// </summary>
    private readonly Timer timer;

    /// <summary>
    /// Set to null in Dispose; AdjustSize and ShowTextBox check for that before touching it.
    /// </summary>
    private TextBox textBox;

    private bool autoSizeAlways;

    public XLabelText()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, value: true);
        timer = new Timer();
        timer.Interval = 200;
        timer.Tick += Timer_Tick;
        // The text box is created before AutoSize is assigned below, because that setter calls
        // AdjustSize, which returns without setting Multiline while the box is null.
        textBox = new TextBox();
        Controls.Add(textBox);
        textBox.Multiline = true;
        textBox.Dock = DockStyle.Fill;
        textBox.Visible = false;
        textBox.Leave += TextBox_Leave;
        textBox.KeyUp += TextBox_KeyUp;
        AutoSize = true;
        BackColor = Color.Transparent;
    }

    private void TextBox_KeyUp(object sender, KeyEventArgs e)
    {
        try
        {
            // Moving focus back to this control takes it away from the text box, which raises
            // TextBox_Leave and so closes editing with the typed text kept.
            if (e.KeyData == Keys.Escape)
            {
                Focus();
                e.Handled = true;
            }
        }
        catch (Exception)
        {
        }
    }

    [Description("Text box displayed when the control has the focus.")]
    public TextBox TextBox => textBox;

    [Browsable(true)]
    [Category("Layout")]
    [DefaultValue(true)]
    [Description("Indicates whether the control is automatically resized to display its entire contents.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [RefreshProperties(RefreshProperties.All)]
    public override bool AutoSize
    {
        get
        {
            return base.AutoSize;
        }
        set
        {
            base.AutoSize = value;
            AdjustSize();
        }
    }

    [Category("Layout")]
    [DefaultValue(false)]
    [Description("If false, the control is not automatically resized when text changes at runtime.")]
    public bool AutoSizeAlways
    {
        get
        {
            return autoSizeAlways;
        }
        set
        {
            autoSizeAlways = value;
            AdjustSize();
        }
    }

    protected bool DesignMode
    {
        get
        {
            try
            {
                // Any of the three checks counts as design time; if evaluating them throws, the
                // control behaves as at run time.
                return base.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime || XTabControl.IsRunningOnVisualStudio;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    private bool AutoSized
    {
        get
        {
            // Besides AutoSize, anchoring to both left and right or to both top and bottom also
            // counts; AdjustSize uses this to choose a single-line box.
            if (!AutoSize)
            {
                return (Anchor & (AnchorStyles.Left | AnchorStyles.Right)) == (AnchorStyles.Left | AnchorStyles.Right) || (Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) == (AnchorStyles.Top | AnchorStyles.Bottom);
            }

            return true;
        }
    }

    public virtual void ShowTextBox(bool show)
    {
        // Does nothing in the designer, before the handle exists, after disposal, without a
        // parent, or once the box is gone; each branch acts only on a real change of visibility,
        // so repeated calls do not subscribe Parent_Click twice.
        if (DesignMode || !base.Created || base.IsDisposed || base.Parent == null || textBox == null || textBox.IsDisposed)
        {
            return;
        }
        try
        {
            if (show && !textBox.Visible)
            {
                textBox.Text = Text;
                textBox.Visible = true;
                textBox.Focus();
                SetClickEvent(subscribe: true);
            }
            else if (!show && textBox.Visible)
            {
                // Text is written back before hiding, so OnTextChanged runs AdjustSize with the
                // edited value.
                Text = textBox.Text;
                textBox.Visible = false;
                SetClickEvent(subscribe: false);
            }
        }
        catch (Exception)
        {
        }
    }

    public void RefreshFocus()
    {
        if (!base.Created || base.IsDisposed || DesignMode)
        {
            return;
        }
        // Timer state is the hover flag: it turns on when the cursor is inside the client area and
        // off once a tick finds it outside, and a repaint is requested only when that flag flips.
        bool enabled = timer.Enabled;
        Point point = PointToClient(Cursor.Position);
        timer.Enabled = base.ClientRectangle.Contains(point);
        if (timer.Enabled != enabled)
        {
            Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        try
        {
            if (!textBox.Visible)
            {
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    Rectangle clientRectangle = base.ClientRectangle;
                    // Shrinks the text area by 3 pixels at top and bottom, e.g. a 20-pixel-high
                    // control draws text in a 14-pixel band starting at y=3.
                    clientRectangle.Inflate(0, -3);
                    e.Graphics.DrawString(Text, Font, brush, clientRectangle);
                }
                if (timer.Enabled)
                {
                    // Width and height minus one keep the right and bottom edges of the rectangle
                    // inside the client area.
                    ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(base.ClientRectangle.X, base.ClientRectangle.Y, base.ClientRectangle.Width - 1, base.ClientRectangle.Height - 1), ForeColor, BackColor);
                }
            }
            base.OnPaint(e);
        }
        catch (Exception)
        {
        }
    }

    protected override void OnClick(EventArgs e)
    {
        try
        {
            // A click on an unfocused control only takes focus; when TabStop is set, that focus
            // already opens the box through OnEnter, otherwise a second click does.
            if (Focused)
            {
                ShowTextBox(show: true);
            }
            else
            {
                Focus();
            }
            base.OnClick(e);
        }
        catch (Exception)
        {
        }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        try
        {
            RefreshFocus();
            base.OnMouseEnter(e);
        }
        catch (Exception)
        {
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Handlers on the parent, form and text box are removed before the box is disposed, and
        // the null left behind makes later AdjustSize and ShowTextBox calls return early.
        if (textBox != null)
        {
            SetClickEvent(subscribe: false);
            textBox.KeyUp -= TextBox_KeyUp;
            textBox.Leave -= TextBox_Leave;
            textBox.Dispose();
            textBox = null;
        }
        timer.Dispose();
        base.Dispose(disposing);
    }

    protected override void OnEnter(EventArgs e)
    {
        try
        {
            if (base.TabStop)
            {
                ShowTextBox(show: true);
            }
            base.OnEnter(e);
        }
        catch (Exception)
        {
        }
    }

    protected override void OnTextChanged(EventArgs e)
    {
        try
        {
            AdjustSize();
            base.OnTextChanged(e);
        }
        catch (Exception)
        {
        }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        try
        {
            AdjustSize();
            base.OnSizeChanged(e);
        }
        catch (Exception)
        {
        }
    }

    private void TextBox_Leave(object sender, EventArgs e)
    {
        try
        {
            ShowTextBox(show: false);
        }
        catch (Exception)
        {
        }
    }

    private void Parent_Click(object sender, EventArgs e)
    {
        try
        {
            ShowTextBox(show: false);
        }
        catch (Exception)
        {
        }
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        try
        {
            RefreshFocus();
        }
        catch (Exception)
        {
        }
    }

    private void AdjustSize()
    {
        if (base.IsDisposed || textBox == null)
        {
            return;
        }
        // Auto-sized controls edit in a single-line box, others in a multiline one that fills
        // them.
        if (AutoSized)
        {
            // Only with both flags does the width follow the text: measured width plus one,
            // rounded up, e.g. 57.3 becomes 59; the height is copied from the text box.
            if (AutoSize && AutoSizeAlways)
            {
                using Graphics graphics = CreateGraphics();
                SizeF sizeF = graphics.MeasureString(Text, Font);
                base.Size = new Size((int)Math.Ceiling(sizeF.Width + 1f), textBox.Height);
            }
            textBox.Multiline = false;
        }
        else
        {
            textBox.Multiline = true;
        }
        // Invalidate is skipped while no handle exists, such as during construction.
        if (base.Created)
        {
            Invalidate();
        }
    }

    private void SetClickEvent(bool subscribe)
    {
        if (base.Parent == null)
        {
            return;
        }
        try
        {
            if (subscribe)
            {
                base.Parent.Click += Parent_Click;
            }
            else
            {
                base.Parent.Click -= Parent_Click;
            }
            // The form is hooked separately when it is not the direct parent, so clicks on either
            // surface close the editor.
            Form form = FindForm();
            if (form != null && form != base.Parent)
            {
                if (subscribe)
                {
                    form.Click += Parent_Click;
                }
                else
                {
                    form.Click -= Parent_Click;
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
