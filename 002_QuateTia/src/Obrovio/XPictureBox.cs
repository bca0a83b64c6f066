/*
 * A PictureBox whose image comes from XamlRenderer by key, rendered at the control's current size
 * with optional text. It is rendered again whenever the key, the text or the size changes. Paint
 * exceptions from the base are swallowed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrovio
{
	[DesignerCategory("QuateTia.RalreTro")]
	[ToolboxItem(true)]
	public class XPictureBox : PictureBox
	{
		[Category("Appearance")]
		[DefaultValue(null)]
		public string ImageKey
		{
			get => imageKey;
			set
			{
				imageKey = value;
				SetImage();
			}
		}

		[Category("Appearance")]
		[DefaultValue(null)]
		public string ImageText
		{
			get => imageText;
			set
			{
				imageText = value;
				SetImage();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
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
			}
		}

		private void SetImage()
		{
			if (DesignMode) return;
			// Nothing is rendered in design mode, for a blank key, or before the renderer is
			// loaded; the current Image is kept in those cases.
			if (!string.IsNullOrWhiteSpace(imageKey) && XamlRenderer.IsLoaded)
				Image = XamlRenderer.Get(imageKey, Width, Height, 96, imageText);
			if (!IsDisposed)
				Invalidate();
		}
		private string imageKey;
		private string imageText;
	}
}
