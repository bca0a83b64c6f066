using System.ComponentModel;

namespace QuateTia.RalreTro;

/// <summary>
/// Menu item whose image is rendered from a XAML resource key, re-rendered on paint when the
/// parent's image scaling size changes so it follows that size.
/// </summary>
[ToolboxItem(true)]
[DesignerCategory($"{nameof(QuateTia)}.{nameof(RalreTro)}")]
public class XToolStripMenuItem : ToolStripMenuItem
{
	private string? imageXamlKey;

	[DefaultValue(null)]
	[Category("Appearance")]
	public string? ImageXamlKey
	{
		get => imageXamlKey;
		set
		{
			imageXamlKey = value;
			SetImage();
		}
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(imageXamlKey) && XamlRenderer.IsLoaded && Parent is not null && (Image is null || Image.Size != Parent.ImageScalingSize)) SetImage();
		base.OnPaint(e);
	}

	private void SetImage()
	{
		if (DesignMode) return;
		if (!string.IsNullOrWhiteSpace(imageXamlKey) && XamlRenderer.IsLoaded) {
			// An unknown key throws here, and because this also runs from OnPaint, it fails the
			// paint too.
			if (!XamlRenderer.Exists(imageXamlKey)) throw new NotSupportedException($"'{imageXamlKey}' is not available in XAML resources.");
			Size size;
			if (Parent is not null) {
				size = Parent.ImageScalingSize;
			} else {
				if (Image is null) return;
				size = Image.Size;
			}
			Image = (Image)XamlRenderer.Get(imageXamlKey, size.Width, size.Height, 96);
		}
		if (!IsDisposed) Invalidate();
	}
}
