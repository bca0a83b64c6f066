using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Timer = System.Windows.Forms.Timer;

namespace QuateTia.RalreTro;

/// <summary>
/// Rather an experimental control.
/// </summary>
[SuppressMessage("Critical Code Smell", "S4275:Getters and setters should access the expected fields", Justification = "TextBox cannot be assigned with a setter")]
[Designer("System.Windows.Forms.Design.LabelDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
[DesignerCategory("QuateTia.RalreTro")]
[ToolboxItem(true)]
public class XLabelText : Control
{
    /// <summary>
    /// Timer used to detect mouse enters.
    /// </summary>
    private readonly Timer timer;
    private bool autoSizeAlways;
    private TextBox textBox;
    /// <summary>
    /// Create a new instance of <see cref="XLabelText"/> class.
    /// </summary>
    public XLabelText()
    {
        // The control paints its own text with a focus rectangle on hover; the child text box
        // takes over only while editing.
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
        timer = new Timer();
        timer.Interval = 200;
        timer.Tick += Timer_Tick;
        textBox = new TextBox();
        Controls.Add(textBox);
        // Starts multiline; UpdateLayout switches it to single line whenever the control can size
        // itself.
        textBox.Multiline = true;
        textBox.Dock = DockStyle.Fill;
        textBox.Visible = false;
        textBox.Leave += TextBox_Leave;
        textBox.KeyUp += TextBox_KeyUp;
        // Setting AutoSize runs UpdateLayout, which returns early until the text box exists, so
        // the text box must be created before this line.
        AutoSize = true;
        BackColor = RalreTro.DefaultBackColor;
    }

    /// <summary>
    /// Text box displayed when the control has the focus.
    /// </summary>
    [Description("Text box displayed when the control has the focus.")]
    public TextBox TextBox => textBox;

    /// <summary>
    /// Indicates whether the control is automatically resized
    /// to display its entire contents.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if the control is automatically resized
    /// to display its entire contents; otherwise, <see langword="false"/>.
    /// The default value is <see langword="true"/>.
    /// </value>
    [Browsable(true)]
    [Category("Layout")]
    [Description("Indicates whether the control is automatically resized to display its entire contents.")]
    [DefaultValue(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [RefreshProperties(RefreshProperties.All)]
    public override bool AutoSize { get => base.AutoSize; set { base.AutoSize = value; UpdateLayout(); } }

    /// <summary>
    /// Default text box is displayed only when the control has the focus.
    /// This property allows the control to be always sized to content.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if the control is automatically sized to content;
    /// otherwise, <see langword="false"/>.
    /// The default value is <see langword="false"/>.
    /// </value>
    [Category("Layout")]
    [Description("If false, the control is not automatically resized when text changes at runtime.")]
    [DefaultValue(false)]
    public bool AutoSizeAlways { get => autoSizeAlways; set { autoSizeAlways = value; UpdateLayout(); } }

    /// <summary>
    /// Gets a value indicating whether the current context is design mode.
    /// </summary>
    protected new bool DesignMode
    {
        get
        {
            try
            {
                // Any one of the three checks is enough. Exceptions are turned into false so the
                // property can be read while the control is being built or torn down.
                return base.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime || XTabControl.IsRunningOnVisualStudio;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// True when AutoSize is on or the control is stretched by anchors on both sides of either
    /// axis.
    /// </summary>
    private bool CanAutoSize => AutoSize
        || (Anchor & (AnchorStyles.Left | AnchorStyles.Right)) == (AnchorStyles.Left | AnchorStyles.Right)
        || (Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) == (AnchorStyles.Top | AnchorStyles.Bottom);

    /// <summary>
    /// Show or hides the textbox.
    /// </summary>
    /// <param name="show">
    /// Display the textbox if <c>true</c>;
    /// hide the textbox otherwise.
    /// </param>
    public virtual void ShowTextBox(bool show)
    {
        // Showing the editor needs a live, parented control; in design mode the label is never
        // switched into edit mode.
        if (DesignMode || !Created || IsDisposed || Parent == null || textBox == null || textBox.IsDisposed)
            return;
        try
        {
            if (show && !textBox.Visible)
            {
                // Text is copied into the box when editing starts and copied back when it ends, so
                // Text is unchanged while editing.
                textBox.Text = Text;
                textBox.Visible = true;
                textBox.Focus();
                // Clicking the parent or the form ends the edit, because a click on a
                // non-focusable surface may not raise Leave on the text box.
                SubscribeParentClick(true);
            }
            else if (!show && textBox.Visible)
            {
                // Assigning Text here raises OnTextChanged, which resizes the control to the
                // edited content.
                Text = textBox.Text;
                textBox.Visible = false;
                SubscribeParentClick(false);
            }
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    /// <summary>
    /// Refreshes the current focus.
    /// </summary>
    public void RefreshFocus()
    {
        if (!DesignMode && Created && !IsDisposed)
        {
            // The timer doubles as the hover flag: it runs only while the mouse is inside, and
            // each tick checks again so leaving is noticed without a MouseLeave handler.
            bool oldValue = timer.Enabled;
            Point localMousePosition = PointToClient(MousePosition);
            timer.Enabled = ClientRectangle.Contains(localMousePosition);
            // Repaints only when the hover state flips, to show or hide the focus rectangle.
            if (timer.Enabled != oldValue)
                Invalidate();
        }
    }

    #region Miscellaneous

    /// <summary>
    /// Raises the <see cref="E:Paint" /> event.
    /// </summary>
    /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
    protected override void OnPaint(PaintEventArgs e)
    {
        try
        {
            if (!textBox.Visible)
            {
                Brush brush = new SolidBrush(ForeColor);
                try
                {
                    Rectangle rectangle = ClientRectangle;
                    // Shrinks the text area by 3 pixels at the top and bottom, so a 20 pixel high
                    // control draws text in its middle 14 pixels.
                    rectangle.Inflate(0, -3);
                    e.Graphics.DrawString(Text, Font, brush, rectangle);
                }
                finally
                {
                    brush?.Dispose();
                }

                if (timer.Enabled)
                    ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1), ForeColor, BackColor);
            }
            base.OnPaint(e);
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    /// <summary>
    /// Raises the <see cref="E:Click" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
    protected override void OnClick(EventArgs e)
    {
        try
        {
            // The first click only takes focus, and a second click opens the editor. When TabStop
            // is set, OnEnter opens it as soon as focus arrives.
            if (Focused)
                ShowTextBox(true);
            else
                Focus();
            base.OnClick(e);
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    /// <summary>
    /// Raises the <see cref="E:MouseEnter" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
    protected override void OnMouseEnter(EventArgs e)
    {
        try
        {
            RefreshFocus();
            base.OnMouseEnter(e);
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }
    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control" /> and its child controls and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        if (textBox != null)
        {
            // The parent handlers must be removed before the text box is cleared, while Parent is
            // still reachable.
            SubscribeParentClick(false);
            textBox.KeyUp -= TextBox_KeyUp;
            textBox.Leave -= TextBox_Leave;
            textBox.Dispose();
            // Setting the field to null makes later UpdateLayout and ShowTextBox calls return
            // early.
            textBox = null;
        }
        timer.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Raises the <see cref="E:Enter" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
    protected override void OnEnter(EventArgs e)
    {
        try
        {
            if (TabStop)
                ShowTextBox(true);
            base.OnEnter(e);

        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    /// <summary>
    /// Raises the <see cref="E:TextChanged" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
    protected override void OnTextChanged(EventArgs e)
    {
        try
        {
            UpdateLayout();
            base.OnTextChanged(e);
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    /// <summary>
    /// Raises the <see cref="SizeChanged" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
    protected override void OnSizeChanged(EventArgs e)
    {
        try
        {
            UpdateLayout();
            base.OnSizeChanged(e);
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    private void TextBox_KeyUp(object sender, KeyEventArgs e)
    {
        try
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape moves focus back to the label. The text box then raises Leave, which ends
                // the edit and keeps the typed text.
                Focus();
                e.Handled = true;
            }
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    private void TextBox_Leave(object sender, EventArgs e)
    {
        try
        {
            ShowTextBox(false);
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    private void Parent_Click(object sender, EventArgs e)
    {
        try
        {
            ShowTextBox(false);
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        try
        {
            RefreshFocus();
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    private void UpdateLayout()
    {
        if (IsDisposed || textBox == null)
            return;
        if (CanAutoSize)
        {
            if (AutoSize && AutoSizeAlways)
            {
                // Only in AutoSizeAlways mode is the width measured from the text; the height
                // follows the text box, which is single line at this point.
                Graphics graphics = CreateGraphics();
                try
                {
                    SizeF sizeText = graphics.MeasureString(Text, Font);
                    // Adds one pixel to the measured width and truncates it: a width of 52.4
                    // becomes 53.
                    Size = new((int)(sizeText.Width + 1), textBox.Height);
                }
                finally
                {
                    graphics?.Dispose();
                }
            }
            textBox.Multiline = false;
        }
        else
        {
            textBox.Multiline = true;
        }
        if (Created)
            Invalidate();
    }

    private void SubscribeParentClick(bool subscribe)
    {
        if (Parent == null)
            return;
        try
        {
            if (subscribe)
                Parent.Click += Parent_Click;
            else
                Parent.Click -= Parent_Click;
            // The form is subscribed as well when the label sits inside a nested container, so
            // clicks elsewhere on the form also end the edit.
            Form form = FindForm();
            if (form != null && form != Parent)
            {
                if (subscribe)
                    form.Click += Parent_Click;
                else
                    form.Click -= Parent_Click;
            }
        }
#pragma warning disable ERP022
        catch (Exception)
        {
        }
#pragma warning restore ERP022
    }

    #endregion
}
