/*
 * Shows a minimize glyph on a title-bar button and minimizes the owning form on a left click or a
 * click without mouse arguments. When the control is created, it is enabled or disabled to match
 * the form's MinimizeBox setting. The pen and gradient brush are rebuilt whenever the client size
 * changes, and Dispose releases them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace Obrovio
{
    public class XTitleBarMinimizeButton : XButtonBase
    {
        private Brush brush;
        private Pen pen;

        public XTitleBarMinimizeButton()
        {
            SpecialButton = NativeMethods.HitTestValues.HTMINBUTTON;
            BorderRadius = 1;
            BorderColor = Color.FromArgb(140, Color.White);
            SetStyle(ControlStyles.Selectable, false);
            Size = new Size(18, 18);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Form xForm = FindForm();
            if (xForm != null)
            {
                // The button's enabled state mirrors the form's MinimizeBox setting when the
                // control is created.
                Enabled = xForm.MinimizeBox;
            }
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
           try
            {
                brush = new LinearGradientBrush(ClientRectangle, Color.Gray, Color.White, LinearGradientMode.ForwardDiagonal);
                // The stroke is 2 pixels at scale factor 1 and grows with the scale factor.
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
                    xForm.WindowState = FormWindowState.Minimized;
                }
            }
        }

        protected override void PaintContent(Graphics g)
        {
            int x = (int)(5 * XForm.ScaleFactor.Width);
            int width = ClientSize.Width - 1;
            int height = ClientSize.Height - 1;
            // With an 18 by 18 button at scale factor 1, the bar runs from (5, 11) to (12, 11),
            // one row above the bottom inset.
            g.DrawLine(pen, new Point(x, height - x - 1), new Point(width - x, height - x - 1));
            base.PaintContent(g);
        }

        /// <summary>
        /// The empty override means no border shadow is drawn.
        /// </summary>
        protected override void PaintBordersShadow(Graphics g)
        {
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
