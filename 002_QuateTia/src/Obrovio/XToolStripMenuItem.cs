using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obrovio
{
    [ToolboxItem(true)]
    [DesignerCategory("QuateTia.RalreTro")]
    public class XToolStripMenuItem : ToolStripMenuItem
    {
        string imageKey;
        Size renderedSize;

        #region "PROPERTIES"

        [Category("Appearance")]
        [DefaultValue(null)]
        public string ImageXamlKey
        {
            get { return imageKey; }
            set
            {
                imageKey = value;
                SetImage();
                if (!IsDisposed)
                {
                    Invalidate();
                }
            }
        }

        #endregion
        #region "EVENTS"

        protected override void OnPaint(PaintEventArgs e)
        {
            // Rebuilding when the parent's ImageScalingSize differs from the rendered size makes
            // the icon follow the parent's current ImageScalingSize.
            if (Parent != null && !string.IsNullOrWhiteSpace(imageKey) && XamlRenderer.IsLoaded
                && Parent.ImageScalingSize != renderedSize)
            {
                SetImage();
            }

            base.OnPaint(e);
        }

        #endregion
        #region "PRIVATE METHODS"

        /// <summary>
        /// Re-renders the icon from the XAML resource at the owning strip's ImageScalingSize, or at
        /// the current image size when there is no parent. With neither, the image stays as it is.
        /// It does not invalidate: it runs on every paint. A key missing from loaded resources
        /// throws.
        /// </summary>
        void SetImage()
        {
            if (DesignMode)
            {
                return;
            }

            // Blank key or resources not yet loaded: nothing to do.
            if (!string.IsNullOrWhiteSpace(imageKey) && XamlRenderer.IsLoaded)
            {
                if (!XamlRenderer.Exists(imageKey))
                {
                    throw new NotSupportedException($"'{imageKey}' is not available in XAML resources.");
                }

                Size itemSize;

                if (Parent != null)
                {
                    itemSize = Parent.ImageScalingSize;
                }
                else if (Image != null)
                {
                    itemSize = Image.Size;
                }
                else
                {
                    return;
                }

                Image = (Image)XamlRenderer.Get(imageKey, itemSize.Width, itemSize.Height, 96, null);
                renderedSize = itemSize;
            }
        }

        #endregion
    }
}
