/*
 * Supplies a ribbon look for the tab control by overriding the base theme's default colors, sizes
 * and padding, and by reshaping and repainting tabs, pages and borders. Tabs are drawn in three
 * ways: the selected tab goes through the base painting with its full corner radius; the hot tab
 * gets a translucent white glow and a light outline; other tabs are left unfilled unless their
 * color differs from the owner's TabBackColor. The tab page gets a vertical gradient with a
 * brighter 15-pixel band across its top. All drawing reads the current selected tab, hot tab and
 * colors from Owner, so it follows state the owning control keeps up to date.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
    public class XTabThemeRibbon : XTabThemeBase
    {

        public override XTabScrollButtonType DefaultScrollButtonType
        {
            get { return XTabScrollButtonType.LeftAndRight; }
        }

        /// <summary>
        /// An empty size means the selected tab is not enlarged relative to the other tabs.
        /// </summary>
        public override Size DefaultSelectedTabInflate
        {
            get
            {
                return Size.Empty;
            }
        }

        public override int DefaultSpaceBetweenTabs
        {
            get
            {
                return 6;
            }
        }

        public override Color DefaultTabForeColor
        {
            get
            {
                return Color.DarkBlue;
            }
        }

        public override Color DefaultHotTabForeColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        public override Color DefaultHotTabBackColor
        {
            get
            {
                // An alpha of 210 out of 255 makes this partly see-through; PaintTabBackground
                // uses it as the outer color of the hot-tab glow.
                return Color.FromArgb(210, 222, 218, 170);
            }
        }

        public override Color DefaultBackColor
        {
            get
            {
                return Color.FromArgb(255, 191, 219, 255);
            }
        }

        public override Color DefaultTabBackColor
        {
            get
            {
                // Because unselected tabs default to transparent, PaintTabBackground below skips
                // them unless their resolved color differs from the owner's TabBackColor.
                return Color.Transparent;
            }
        }

        public override Color DefaultSelectedTabBackColor
        {
            get
            {
                return Color.FromArgb(255, 223, 233, 247);
            }
        }
        public override Color DefaultSelectedTabForeColor
        {
            get
            {
                return base.DefaultSelectedTabForeColor;
            }
        }
        public override Color DefaultTabPageBackColor
        {
            get
            {
                // The page reuses the selected tab's color, so the selected tab and its page share
                // one fill color.
                return DefaultSelectedTabBackColor;
            }
        }

        public override Color DefaultForeColor
        {
            get
            {
                return Color.FromArgb(255, 21, 66, 139);
            }
        }

        public override Color DefaultBorderColor
        {
            get
            {
                return Color.FromArgb(255, 145, 180, 248);
            }
        }
        public override int DefaultBorderRadius
        {
            get
            {
                return 7;
            }
        }
        public override int DefaultBorderTabTopRadius
        {
            get
            {
                return 7;
            }
        }

        public override Color DefaultPanelsDefaultTitleBarBackColor
        {
            get
            {
                return Color.FromArgb(220, 174, 197, 230);
            }
        }

        public override Color DefaultPanelsDefaultTitleBarForeColor
        {
            get
            {
                return Color.FromArgb(220, 62, 106, 183);
            }
        }
        public override Padding DefaultTabPadding
        {
            get
            {
                // The tabs get a 50-pixel left inset and a 2-pixel top inset.
                return new Padding(50, 2, 0, 0);
            }
        }

        public override Size DefaultMinItemSize
        {
            get
            {
                // Keeps the base minimum width and only fixes the minimum tab height at 17.
                return new Size(base.DefaultMinItemSize.Width, 17);
            }
        }

        public override bool DefaultMultiline
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only the selected tab keeps the radius it is given; every other tab is built with radius
        /// 1, so unselected tab corners come out nearly square while topTabRadius passes through
        /// unchanged.
        /// </summary>
        public override GraphicsPath GetTabPath(Rectangle clientRectangle, bool selectedTab, bool hotTab, bool forFilling, int radius, int topTabRadius)
        {
            if (selectedTab)
            {
                return base.GetTabPath(clientRectangle, selectedTab, hotTab, forFilling, radius, topTabRadius);
            }
            else
            {
                return base.GetTabPath(clientRectangle, selectedTab, hotTab, forFilling, 1, topTabRadius);
            }
        }

        /// <summary>
        /// Paints the page only when its resolved back color is not transparent; a transparent page
        /// is left as is.
        /// </summary>
        public override void PaintTabPageBackground(Graphics g,
                                                    XTabPage tabPage,
                                                    Rectangle clientRectangle)
        {
            Color c = GetTabPageBackColor(tabPage, false);
            if (c == Color.Transparent)
            {
                return;
            }
            using (GraphicsPath gp = GetTabPagePath(clientRectangle))
            {
                // The gradient runs at 90 degrees, from the page color at the top to a much
                // lighter tint at the bottom of the client rectangle.
                using (LinearGradientBrush brush = new LinearGradientBrush(clientRectangle, c,
                      ControlPaint.LightLight(c), 90.0F))
                {
                    g.FillPath(brush, gp);
                }
            }
            // Only the height of the copy is cut, so the white overlay covers the top 15 pixels at
            // full page width.
            Rectangle rect = clientRectangle;
            rect.Height = 15;
            using (GraphicsPath gp = GetTabPagePath(rect))
            {
                // White at alpha 50 brightens the band without hiding the gradient under it.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(50, Color.White)))
                {
                    g.FillPath(brush, gp);
                }
            }
        }

        protected override void PaintTabBackground(Graphics g, XTabPage tabPage)
        {
            XTabPage selectedTab = Owner.SelectedTab;
            Color tabBackColor = GetTabBackColor(tabPage, false);
            // Base painting is used only for the selected tab or for a tab whose color differs
            // from the owner's TabBackColor; other tabs stay unfilled.
            if (tabPage == selectedTab || tabBackColor != Owner.TabBackColor)
            {
                base.PaintTabBackground(g, tabPage);
            }
            // The glow is drawn on top of any base fill, and only when a non-transparent hot color
            // is set and this tab is the hot one.
            if (Owner.HotTabBackColor != Color.Transparent && tabPage == Owner.HotTab)
            {
                SmoothingMode oldSmoothingMode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                try
                {
                    Rectangle rect = GetClientRectangle(tabPage, true);
                    using (GraphicsPath gp = GetTabPath(tabPage, true))
                    {
                        using (PathGradientBrush brush = new PathGradientBrush(gp))
                        {
                            // The gradient center sits at the horizontal middle of the tab and 5
                            // pixels above its top edge, so the light spreads down from above the
                            // tab.
                            brush.CenterPoint = new PointF(Convert.ToSingle(rect.Left + (rect.Width / 2)), Convert.ToSingle(rect.Top - 5));
                            brush.CenterColor = Color.FromArgb(60, Color.White);
                            brush.SurroundColors = new Color[] { Owner.HotTabBackColor };
                            // The three blend stops raise the blend factor from 0 to 1.1 at
                            // position 0.8 and drop it back to 0 at 1.0.
                            Blend blend = new Blend(3);
                            blend.Factors = new float[] { 0.0F, 1.1F, 0.0F };
                            blend.Positions = new float[] { 0.0F, 0.8F, 1.0F };
                            brush.Blend = blend;
                            g.FillPath(brush, gp);
                        }
                        // A second pass with 50-alpha white lightens the whole hot tab evenly over
                        // the glow.
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(50, Color.White)))
                        {
                            g.FillPath(brush, gp);
                        }
                    }
                }
                finally
                {
                    // The finally block puts the caller's smoothing mode back even if a fill
                    // throws.
                    g.SmoothingMode = oldSmoothingMode;
                }
            }
        }

        /// <summary>
        /// The selected tab gets the base border and the hot tab a light outline; any other tab
        /// gets no border.
        /// </summary>
        protected override void PaintTabBorders(Graphics g, XTabPage tabPage)
        {
            if (tabPage == Owner.SelectedTab)
            {
                base.PaintTabBorders(g, tabPage);
            }
            else if (tabPage == Owner.HotTab)
            {
                Color borderColor;
                // Dark fore colors are lightened twice and light ones are darkened. For example,
                // with this theme's default fore color (21, 66, 139) the brightness is (139 + 21)
                // / 2 / 255, about 0.31, which is below 0.9, so the lighten branch runs.
                if (Owner.ForeColor.GetBrightness() < 0.9)
                {
                    borderColor = ControlPaint.LightLight(Owner.ForeColor);
                    borderColor = ControlPaint.LightLight(borderColor);
                }
                else
                {
                    borderColor = ControlPaint.Dark(Owner.ForeColor);
                }
                // Passing false requests the outline path rather than the one used for filling.
                using (GraphicsPath gp = GetTabPath(tabPage, false))
                {
                    using (Pen pen = new Pen(borderColor))
                    {
                        g.DrawPath(pen, gp);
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
