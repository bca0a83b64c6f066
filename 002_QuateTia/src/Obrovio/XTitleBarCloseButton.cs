/*
 * Draws an X-shaped close glyph on a small title-bar button and closes the owning form on a left
 * click or a click without mouse arguments. The gradient brush and the pen are rebuilt whenever
 * the client size changes, so the gradient spans the current client rectangle. PaintContent uses
 * that pen, and Dispose releases both the pen and the brush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace Obrovio
{
    public class XTitleBarCloseButton : XButtonBase
    {
        private Brush brush;
        private Pen pen;

        public XTitleBarCloseButton()
        {
            SpecialButton = NativeMethods.HitTestValues.HTCLOSE;
            BorderRadius = 1;
            BorderColor = Color.FromArgb(140, Color.White);
            ShowBordersShadow = false;
            SetStyle(ControlStyles.Selectable, false);
            Size = new Size(18, 18);
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
           try
            {
                // The diagonal gray-to-white gradient is sized to the current client rectangle,
                // which is why it is rebuilt on every size change.
                brush = new LinearGradientBrush(ClientRectangle, Color.Gray, Color.White, LinearGradientMode.ForwardDiagonal);
                // The stroke width scales with the form scale factor: 2 pixels at a factor of 1.
                pen = new Pen(brush, 2 * XForm.ScaleFactor.Width);
                base.OnClientSizeChanged(e);
            }
             catch (System.Exception)
            {
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            MouseEventArgs mouseEventArgs = e as MouseEventArgs;
            // A click with no MouseEventArgs, such as a non-mouse click, is treated like a left
            // click.
            if (mouseEventArgs == null || mouseEventArgs.Button == MouseButtons.Left)
            {
                Form xForm = FindForm();
                if (xForm != null)
                {
                    xForm.Close();
                }
            }
        }

        protected override void PaintContent(Graphics g)
        {
            // With an 18 by 18 button at scale factor 1, x is 5 and width and height are 17, so
            // the strokes run from (5, 5) to (12, 12) and from (12, 5) to (5, 12).
            int x = (int)(5 * XForm.ScaleFactor.Width);
            int width = ClientSize.Width - 1;
            int height = ClientSize.Height - 1;
            g.DrawLine(pen, new Point(x, x), new Point(width - x, height - x));
            g.DrawLine(pen, new Point(width - x, x), new Point(x, height - x));
            base.PaintContent(g);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (pen != null)
                {
                    pen.Dispose();
                    pen = null;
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
