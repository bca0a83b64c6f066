/*
 * A title-bar close button that reports the close hit-test value, draws an X with a gradient pen,
 * and closes its form on a left click. The brush and pen are rebuilt on each client size change so
 * the gradient spans the current client area. PaintContent draws with that pen.
 */
using System.Drawing;
using System.Windows.Forms;
using System;

namespace QuateTia.RalreTro
{
    public class XTitleBarCloseButton : XButtonBase
    {
        Brush m_aeroFormButtonBorderBrush;
        Pen m_aeroFormButtonBorderPen;

        public XTitleBarCloseButton()
        {
            hitTest = NativeMethods.HitTestValues.HTCLOSE;
            BorderRadius = 1;
            BorderColor = Color.FromArgb(140, Color.White);

            ShowBordersShadow = false;

            // Not selectable, so clicking the button does not take focus.
            this.SetStyle(ControlStyles.Selectable, false);
            Size = new Size(18, 18);
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            try
            {
                #region Blue Theme
                m_aeroFormButtonBorderBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    ClientRectangle,
                    Color.Black,
                    Color.White,
                    System.Drawing.Drawing2D.LinearGradientMode.Vertical);
                #endregion

                // Pen width scales with XForm.ScaleFactor.Width: 2 at 1.0 and 3 at 1.5.
                m_aeroFormButtonBorderPen = new Pen(m_aeroFormButtonBorderBrush, 2 * XForm.ScaleFactor.Width);
                
                base.OnClientSizeChanged(e);
            }
            catch (System.Exception)
            { 
            }
            
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Only a mouse click with a button other than left is ignored. A click whose arguments
            // are not MouseEventArgs still closes the form.
            MouseEventArgs mouseEventArgs = e as MouseEventArgs;
            if (mouseEventArgs != null && mouseEventArgs.Button != MouseButtons.Left)
            {
                return;
            }
            Form form = this.FindForm();
            if (form == null)
            {
                return;
            }
            form.Close();
        }

        protected override void PaintContent(Graphics g)
        {
            // With an 18x18 client size and scale 1, left is 5 and right and bottom are 17. That
            // gives the diagonals (5,5)-(12,12) and (12,5)-(5,12).
            int left = (Int32)(5.0F * XForm.ScaleFactor.Width);
            int right = ClientSize.Width - 1;
            int bottom = ClientSize.Height - 1;

            g.DrawLine(m_aeroFormButtonBorderPen, new Point(left, left), new Point(right - left, bottom - left));
            g.DrawLine(m_aeroFormButtonBorderPen, new Point(right - left, left), new Point(left, bottom - left));

            base.PaintContent(g);
        } 

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The pen and brush are released only on explicit disposal, after the base has
            // disposed.
            if (disposing)
            {
                if (m_aeroFormButtonBorderPen != null)
                {
                    m_aeroFormButtonBorderPen.Dispose();
                    m_aeroFormButtonBorderPen = null;
                }
                if (m_aeroFormButtonBorderBrush != null)
                {
                    m_aeroFormButtonBorderBrush.Dispose();
                    m_aeroFormButtonBorderBrush = null;
                }
            }
        }
    }
}
