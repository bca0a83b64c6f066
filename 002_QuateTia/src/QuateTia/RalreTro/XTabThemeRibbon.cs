/*
 * Supplies a tab theme's default colors, sizes and radii, and overrides how tab outlines, tab
 * backgrounds, tab borders and the tab page are painted. The painting overrides read the owning
 * control through Owner to get the selected tab, the hot tab and its current colors. Only the
 * selected tab keeps the requested corner radius. Hot tabs get a radial white glow over the hot
 * color, and the page gets a vertical gradient with a translucent white band across its top.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    public class XTabThemeRibbon : XTabThemeBase
    {

        public override XTabScrollButtonType DefaultScrollButtonType
        {
            get { return XTabScrollButtonType.LeftAndRight; }
        }

        public override Size DefaultSelectedTabInflate
        {
            get { return Size.Empty; }
        }

        public override int DefaultSpaceBetweenTabs
        {
            get { return 6; }
        }

        public override Color DefaultTabForeColor
        {
            get { return Color.Empty; }
        }

        public override Color DefaultHotTabForeColor
        {
            get { return Color.Empty; }
        }

        public override Color DefaultHotTabBackColor
        {
            // Alpha 210 of 255 keeps the hot color partly transparent, so whatever is painted
            // beneath shows through the glow drawn in PaintTabBackground.
            get { return Color.FromArgb(210, 222, 218, 170); }
        }

        public override Color DefaultBackColor
        {
            get { return Color.FromArgb(255, 191, 219, 255); }
        }

        public override Color DefaultTabBackColor
        {
            get { return Color.Empty; }
        }

        public override Color DefaultSelectedTabBackColor
        {
            get { return Color.FromArgb(255, 223, 233, 247); }
        }

        public override Color DefaultSelectedTabForeColor
        {
            get { return base.DefaultSelectedTabForeColor; }
        }

        public override Color DefaultTabPageBackColor
        {
            // Returns the selected tab's default, so the page and the selected tab default to the
            // same color.
            get { return DefaultSelectedTabBackColor; }
        }

        public override Color DefaultForeColor
        {
            get { return Color.FromArgb(255, 21, 66, 139); }
        }

        public override Color DefaultBorderColor
        {
            get { return Color.FromArgb(255, 145, 180, 248); }
        }

        public override int DefaultBorderRadius
        {
            get { return 7; }
        }

        public override int DefaultBorderTabTopRadius
        {
            get { return 7; }
        }

        public override Color DefaultPanelsDefaultTitleBarBackColor
        {
            get { return Color.FromArgb(220, 174, 197, 230); }
        }

        public override Color DefaultPanelsDefaultTitleBarForeColor
        {
            get { return Color.FromArgb(220, 62, 106, 183); }
        }

        public override Padding DefaultTabPadding
        {
            // Padding order is left, top, right, bottom: 50 on the left and 2 on top.
            get { return new Padding(50, 2, 0, 0); }
        }

        public override Size DefaultMinItemSize
        {
            get { return new Size(base.DefaultMinItemSize.Width, 17); }
        }

        public override bool DefaultMultiline
        {
            get { return false; }
        }

        public override GraphicsPath GetTabPath(Rectangle clientRectangle, bool selectedTab, bool hotTab, bool forFilling, int radius, int topTabRadius)
        {
            // Only the selected tab passes the caller's radius on. Every other tab passes 1 as the
            // radius, while topTabRadius goes through unchanged.
            if (selectedTab)
            {
                return base.GetTabPath(clientRectangle, selectedTab, hotTab, forFilling, radius,topTabRadius);
            }
            else
            {
                return base.GetTabPath(clientRectangle, selectedTab, hotTab, forFilling, 1, topTabRadius);
            }
        }

        public override void PaintTabPageBackground(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            Color color=GetTabPageBackColor(tabPage, false);

            // An empty page color skips both the gradient and the top band, so this method paints
            // nothing at all.
            if (color == Color.Empty)
            {
                return;
            }

            using (var path = GetTabPagePath(clientRectangle))
            {
                // Angle 90 runs the gradient from top to bottom, from the page color to
                // color.ChangeBrightness(-0.05f).
                using (LinearGradientBrush brush = new LinearGradientBrush(clientRectangle, color, color.ChangeBrightness(-0.05f), 90.0f))
                {
                    g.FillPath(brush, path);
                }
            }
            // Rectangle is a struct, so rect is a copy and setting its Height leaves
            // clientRectangle intact. The band covers the top 15 pixels with white at alpha 50.
            Rectangle rect = clientRectangle;
            rect.Height = 15;
            using (var path = GetTabPagePath(rect))
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(50, Color.White)))
                {
                    g.FillPath(brush, path);
                }
            }
        }

        protected override void PaintTabBackground(Graphics g, XTabPage tabPage)
        {
            XTabPage selectedTabPage = Owner.SelectedTab;
            Color backColor = GetTabBackColor(tabPage, false);

            // The base fill runs only for the selected tab or for a tab whose resolved color
            // differs from Owner.TabBackColor. An ordinary tab that uses the owner's tab color
            // gets no fill here, and whatever was painted beneath it stays visible.
            if (tabPage == selectedTabPage || backColor != Owner.TabBackColor)
            {
                base.PaintTabBackground(g, tabPage);
            }

            // The hot overlay also applies when the hot tab is the selected one, and it is drawn
            // on top of the base fill.
            if (Owner.HotTabBackColor != Color.Empty && tabPage == Owner.HotTab)
            {
                // The previous SmoothingMode is restored in finally, so an exception while filling
                // does not leave the Graphics in high-quality mode for later painting.
                SmoothingMode sm = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.HighQuality;
                try
                {
                    Rectangle clientRectangle = this.GetClientRectangle(tabPage, true);

                    using (GraphicsPath path = GetTabPath(tabPage, true))
                    {
                        using (PathGradientBrush brush = new PathGradientBrush(path))
                        {
                            // Centers the glow horizontally and 5 pixels above the tab top, using
                            // integer division. For example, Left 10, Width 81 and Top 4 give (50,
                            // -1).
                            brush.CenterPoint = new PointF((float)(clientRectangle.Left + (clientRectangle.Width / 2)), (float)(clientRectangle.Top - 5));
                            brush.CenterColor = Color.FromArgb(60, Color.White);
                            brush.SurroundColors = new Color[] { Owner.HotTabBackColor };

                            // Three blend points, at positions 0, 0.8 and 1 with factors 0, 1.1
                            // and 0, shape how the white center and the hot surround color mix
                            // across the path.
                            Blend blend = new Blend(3);
                            blend.Factors = new float[] { 0f, (float)1.1, 0f };
                            blend.Positions = new float[] { 0f, (float)0.8, 1f };
                            brush.Blend = blend;
                            g.FillPath(brush, path);

                        }
                        // A second pass with white at alpha 50 lightens the whole tab interior.
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(50, Color.White)))
                        {
                            g.FillPath(brush, path);
                        }
                    }
                }
                finally
                {
                    g.SmoothingMode = sm;
                }
            }
        }

        protected override void PaintTabBorders(Graphics g, XTabPage tabPage)
        {
            // The selected tab gets the base borders only. The hot tab gets an outline derived
            // from the fore color, and any other tab gets no border.
            if (tabPage == Owner.SelectedTab)
            {
                base.PaintTabBorders(g, tabPage);
                return;            
            }
            if (tabPage == Owner.HotTab)
            {
                Color color;
                // GetBrightness returns a value from 0 to 1. Below 0.9, the fore color goes
                // through ChangeBrightness(-0.05f) twice; otherwise ControlPaint.Dark supplies the
                // outline color.
                if (Owner.ForeColor.GetBrightness() < 0.9)
                {
                    color = Owner.ForeColor.ChangeBrightness(-0.05f);
                    color = color.ChangeBrightness(-0.05f);
                }
                else
                {
                    color = System.Windows.Forms.ControlPaint.Dark(Owner.ForeColor);
                }

                using (GraphicsPath path = GetTabPath(tabPage, false))
                {
                   
                    using (Pen pen = new Pen(color))
                    {
                        g.DrawPath(pen, path);
                    }
                }
            }
        }

        protected override void PaintScrollButton(Graphics g, XScrollButton button, bool hot)
        {
            base.PaintScrollButton(g, button, hot);
        }

    }
}
