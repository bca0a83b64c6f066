/*
 * Shows a maximize or restore glyph that matches the owning form's window state, and switches the
 * form between maximized and normal when clicked. When the control is created, it caches the
 * owning form and enables itself only if the form allows maximizing and, for an XForm, is also
 * sizable. The pen and brush are rebuilt whenever the client size changes; the pen is one
 * scale-factor unit wide.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
    public class XTitleBarMaximizeButton : XButtonBase
    {
        private Brush brush;
        private Pen pen;
        private Form parentForm;
        public XTitleBarMaximizeButton()
        {
            SpecialButton = NativeMethods.HitTestValues.HTMAXBUTTON;
            BorderRadius = 1;
            BorderColor = Color.FromArgb(140, Color.White);
            SetStyle(ControlStyles.Selectable, false);
            Size = new Size(18, 18);
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            parentForm = FindForm();
            if (parentForm != null)
            {
                // Enabled follows MaximizeBox first, and an XForm must also be Sizable for the
                // button to stay enabled.
                Enabled = parentForm.MaximizeBox;
                XForm xForm = parentForm as XForm;
                if (xForm != null)
                {
                    Enabled = Enabled && xForm.Sizable;
                }
            }
        }
        protected override void OnClientSizeChanged(EventArgs e)
        {
            try
            {
                brush = new LinearGradientBrush(ClientRectangle, Color.Gray, Color.White, LinearGradientMode.ForwardDiagonal);
                pen = new Pen(brush, XForm.ScaleFactor.Width);
                base.OnClientSizeChanged(e);
            }
            catch (Exception)
            {
            }
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // The form is looked up again here in case the control was clicked before it was
            // created.
            if (parentForm == null)
            {
                parentForm = FindForm();
            }
            if (parentForm != null)
            {
                MouseEventArgs mouseEventArgs = e as MouseEventArgs;
                if (mouseEventArgs == null || mouseEventArgs.Button == MouseButtons.Left)
                {
                    // Any state other than Maximized, including Minimized, leads to maximizing.
                    if (parentForm.WindowState == FormWindowState.Maximized)
                    {
                        parentForm.WindowState = FormWindowState.Normal;
                    }
                    else
                    {
                        parentForm.WindowState = FormWindowState.Maximized;
                    }
                }
            }
        }
        protected override void PaintContent(Graphics g)
        {
            // With an 18 by 18 button at scale factor 1, padding is 5 and width and height are 17.
            int padding = (int)(5 * XForm.ScaleFactor.Width);//5

            int width = (ClientSize.Width - 1);
            int height = (ClientSize.Height - 1);
            // parentForm is set only once the control is created or clicked; without an owning
            // form the normal-state icon is drawn.
            switch (parentForm != null ? parentForm.WindowState : FormWindowState.Normal)
            {
                case FormWindowState.Maximized:
                    // This is the front window of the restore glyph, at (5, 9) with size 5 by 5 at
                    // scale factor 1; its top stroke is drawn just below.
                    Rectangle rect = new Rectangle(padding, padding + 4, width - ((padding + 2) + padding), height - (padding * 2) - 2);
                    g.DrawRectangle(pen, rect);
                    g.DrawLine(pen, new Point((int)(rect.X + XForm.ScaleFactor.Width), (int)(rect.Y + XForm.ScaleFactor.Height)), new Point((rect.X + rect.Width) - 1, rect.Y + 1));
                    GraphicsContainer container = g.BeginContainer();
                    // Excluding the front rectangle inside a container keeps the back window's
                    // strokes from showing through it; EndContainer then restores the earlier
                    // clip.
                    g.ExcludeClip(rect);
                    // This is the back window, at (7, 6) with size 5 by 6 at scale factor 1.
                    Rectangle rect2 = new Rectangle(padding + 2, padding + 1, width - ((padding + 2) + padding), height - (padding * 2) - 1);
                    g.DrawRectangle(pen, rect2);
                    g.DrawLine(pen, new Point(rect2.X + 1, rect2.Y + 1), new Point((rect2.X + rect2.Width) - 1, rect2.Y + 1));
                    g.EndContainer(container);
                    break;
                case FormWindowState.Normal:
                    // At scale factor 1 this draws a single window at (5, 6) of size 7 by 6; the
                    // two lines after it thicken its title bar at rows 7 and 8.
                    g.DrawRectangle(pen, padding, padding + XForm.ScaleFactor.Height, width - (padding * 2), (height - (padding * 2)) - 1);
                    g.DrawLine(pen, new Point(padding + 1, padding + 2), new Point((width - padding) - 1, padding + 2));
                    g.DrawLine(pen, new Point(padding + 1, padding + 3), new Point((width - padding) - 1, padding + 3));
                    // A third title-bar row is added when the vertical scale factor is above 1.
                    if (XForm.ScaleFactor.Height > 1f)
                    {
                        g.DrawLine(pen, new Point(padding + 1, padding + 4), new Point((width - padding) - 1, padding + 4));
                    }
                    break;
            }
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
