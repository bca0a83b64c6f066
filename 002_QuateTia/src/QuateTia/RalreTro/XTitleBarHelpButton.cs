/*
 * A title-bar help button that draws a question mark with a vertical black-to-white gradient
 * brush. The brush is rebuilt whenever the client size changes, so the gradient spans the current
 * client area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    public class XTitleBarHelpButton : XButtonBase
    {
        private Brush m_aeroFormButtonBorderBrush;
        private StringFormat m_SF;
        public XTitleBarHelpButton()
        {
            BorderRadius = 1;
            BorderColor = Color.FromArgb(140, Color.White);
            ShowBordersShadow = false;

            this.SetStyle(ControlStyles.Selectable, false);
            Size = new Size(18, 18);

            // NoWrap and NoClip keep the glyph on one line and let it extend past its layout area.
            m_SF = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);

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
                base.OnClientSizeChanged(e);
            }
            catch (System.Exception)
            { 
            }

        }

        protected override void PaintContent(Graphics g)
        {
            // The offset is 2 scaled by XForm.ScaleFactor.Width and truncated, so a scale of 1.25
            // gives 2.5, which becomes 2.
            int left = (Int32)(2.0F * XForm.ScaleFactor.Width);
            Point pt = new Point(left, left);
    
            g.DrawString("?", Font, m_aeroFormButtonBorderBrush, pt, m_SF);
            
            base.PaintContent(g);
        }
        protected override void Dispose(bool disposing)
        {
            // The string format and brush are disposed only on explicit disposal, after the base
            // has disposed.
            base.Dispose(disposing);
            if (disposing)
            {
                if (m_SF!=null)
                {
                    m_SF.Dispose();
                    m_SF = null;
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
