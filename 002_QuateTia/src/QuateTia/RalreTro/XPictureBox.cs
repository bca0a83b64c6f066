using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro;

[DesignerCategory("QuateTia.RalreTro")]
[ToolboxItem(true)]
public class XPictureBox : PictureBox
{
    string? imageKey = null!;

    [Category("Appearance")]
    [DefaultValue(null)]
    public string? ImageKey
    {
        get => imageKey;
        set
        {
            imageKey = value;
            SetImage();
        }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        // The image is re-rendered at each size change so the vector resource always matches the
        // control's current dimensions.
        SetImage();
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
        try
        {
            base.OnPaint(pe);
        }
        catch
        {
            // Ignore any errors with painting - parent or owner might not be able
            // to transfer resources or any other service might not be available.
        }
    }

    private void SetImage()
    {
        // Rendering is skipped in the designer, where the XAML resources may not be loaded.
        if (DesignMode)
        {
            return;
        }

        // A blank key or unloaded renderer keeps whatever image is already set; a non-blank key
        // that does not exist throws.
        if (!string.IsNullOrWhiteSpace(imageKey) && XamlRenderer.IsLoaded)
        {
            if (!XamlRenderer.Exists(imageKey))
            {
                throw new NotSupportedException($"'{imageKey}' is not available in XAML resources.");
            }

            // Render image from XAML resources.
            Image = XamlRenderer.Get(imageKey, Width, Height, 96);
        }

        // SetImage can run from size changes late in the control's lifetime, so invalidation is
        // skipped once it is disposed.
        if (!IsDisposed)
        {
            Invalidate();
        }
    }
}
