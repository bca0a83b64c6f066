/*
 * Draws a "?" on a small title-bar help button, using a diagonal gradient brush that is rebuilt
 * whenever the client size changes. The brush and the string format are released in Dispose.
 * Unlike the close, maximize and minimize buttons, this class sets no SpecialButton value and
 * handles no clicks itself.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
    public class XTitleBarHelpButton : XButtonBase
    {
        private Brush brush;
        private StringFormat stringFormat;

        public XTitleBarHelpButton()
        {
            BorderRadius = 1;
            BorderColor = Color.FromArgb(140, Color.White);
            ShowBordersShadow = false;
            SetStyle(ControlStyles.Selectable, false);
            Size = new Size(18, 18);
            // NoWrap and NoClip keep the single glyph on one line and let it draw past the layout
            // bounds.
            stringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            try
            {
                brush = new LinearGradientBrush(ClientRectangle, Color.Gray, Color.White, LinearGradientMode.ForwardDiagonal);
                base.OnClientSizeChanged(e);
            }
             catch (System.Exception)
            {
            }
        }

        protected override void PaintContent(Graphics g)
        {
            // The glyph sits at an offset of 2 pixels at scale factor 1, growing with the scale
            // factor.
            int v = (int)(2 * XForm.ScaleFactor.Width);
            g.DrawString("?", Font, brush, new Point(v, v), stringFormat);
            base.PaintContent(g);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (stringFormat != null)
                {
                    stringFormat.Dispose();
                    stringFormat = null;
                }
                if (brush != null)
                {
                    brush.Dispose();
                    brush = null;
                }
            }
        }
    }
}
