/*
 * Supplies a tab look with slanted left edges by overriding default colors, sizes and the
 * selected-tab font, and by building each tab's outline itself. GetTabPath forces a top radius of
 * 10 and adds a left slant that reaches Overflow1 pixels past the tab's left edge. The same
 * constant sets the left tab padding and the minimum tab height. PaintTabs draws the unselected
 * tabs in reverse index order, so where two slanted paths overlap, the lower-index tab is drawn
 * last and lies on top. PaintTabBackground fills each tab with a white-to-color vertical gradient
 * and, outside design mode, adds a hot-tab gradient over an unselected hot tab.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
    public class XTabThemeVS2008 : XTabThemeBase
    {
        public override XTabScrollButtonType DefaultScrollButtonType
        {
            get { return XTabScrollButtonType.BothOnTheRight; }
        }

        public override Size DefaultSelectedTabInflate
        {
            get
            {
                // Through Owner.SelectedTabInflate, GetTabPath widens the selected tab by 0 pixels
                // horizontally and 2 pixels vertically.
                return new Size(0, 2);
            }
        }

        public override int DefaultSpaceBetweenTabs
        {
            get
            {
                return 0;
            }
        }

        public override Color DefaultTabForeColor
        {
            get
            {
                return base.DefaultTabForeColor;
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
                return Color.FromArgb(255, 129, 208, 241);
            }
        }

        public override Color DefaultBackColor
        {
            get
            {
                return base.DefaultBackColor;
            }
        }

        public override Font DefaultSelectedTabFont
        {
            get
            {
                // Falls back from the owner's font, to the owning form's font, to an 8.25-point
                // generic sans-serif font, so the bold copy always has a base font.
                Font textBoxFont = Owner.Font;
                if (textBoxFont == null)
                {
                    Form topForm = Owner.FindForm();
                    if (topForm != null)
                    {
                        textBoxFont = topForm.Font;
                    }
                    if (textBoxFont == null)
                    {
                        textBoxFont = new Font(FontFamily.GenericSansSerif, 8.25F);
                    }
                }
                // Each read builds a new bold Font object from the chosen base font.
                return new Font(textBoxFont, FontStyle.Bold);
            }
        }

        public override Color DefaultTabBackColor
        {
            get
            {
                return Color.FromArgb(255, 152, 180, 210);
            }
        }

        public override Color DefaultSelectedTabBackColor
        {
            get
            {
                return Color.FromArgb(255, 210, 230, 250);
            }
        }

        public override Color DefaultSelectedTabForeColor
        {
            get
            {
                return base.DefaultSelectedTabForeColor;
            }
        }

        public override Color DefaultForeColor
        {
            get
            {
                return base.DefaultForeColor;
            }
        }

        public override Color DefaultBorderColor
        {
            get
            {
                return Color.FromArgb(255, 105, 161, 191);
            }
        }
        public override int DefaultBorderRadius
        {
            get
            {
                return 4;
            }
        }
        public override int DefaultBorderTabTopRadius
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Overflow1 sets how far the slant reaches left in GetTabPath, the left tab padding and
        /// the minimum tab height.
        /// </summary>
        private const int Overflow1 = 12;
        private const int Overflow2 = 9;

        public override Padding DefaultTabPadding
        {
            get
            {
                // The left padding equals the slant width, so the padding spans the slanted edge.
                return new Padding(Overflow1, 2, 0, 0);
            }
        }

        public override Size DefaultMinItemSize
        {
            get
            {
                return new Size(base.DefaultMinItemSize.Width, Overflow1);
            }
        }

        public override bool DefaultMultiline
        {
            get
            {
                return false;
            }
        }

        public override XTabCloseButtonVisibleType DefaultCloseButtonVisibleType
        {
            get
            {
                return XTabCloseButtonVisibleType.Never;
            }
        }

        public override XTabCloseButtonPositions DefaultCloseButtonPositions
        {
            get
            {
                return base.DefaultCloseButtonPositions;
            }
        }


        /// <summary>
        /// For example, for a client rectangle at (20, 5) of size 80 by 18, neither selected nor
        /// hot, with forFilling set: the slant runs from (8, 24) to (24, 7), the top edge from (29,
        /// 5) to (90, 5), the arc fits in (90, 5, 10, 10), and the right edge runs from (100, 15)
        /// down to (100, 24).
        /// </summary>
        public override GraphicsPath GetTabPath(Rectangle clientRectangle, bool selectedTab, bool hotTab, bool forFilling, int radius, int topTabRadius)
        {
            // The radius passed in is always replaced with 10, so in the test below only a zero
            // radius leads to a plain rectangle.
            topTabRadius = 10;
            int inflateWidth = 0;
            int inflateHeight = 0;
            if (selectedTab)
            {
                // Selected and hot tabs grow by their owner-set inflate sizes; a tab that is both
                // uses the selected inflate.
                inflateWidth = Owner.SelectedTabInflate.Width;
                inflateHeight = Owner.SelectedTabInflate.Height;
            }
            else if (hotTab)
            {
                inflateWidth = Owner.HotTabInflate.Width;
                inflateHeight = Owner.HotTabInflate.Height;
            }
            int filling = 0;
            // Paths built for filling reach one pixel lower, so a fill covers the row of the
            // bottom edge.
            if (forFilling)
            {
                filling = 1;
            }
            GraphicsPath gp = new GraphicsPath();


            // && binds tighter than ||, so this reads radius == 0, or topTabRadius == 0, or both
            // radii below 2.
            if (radius == 0 || topTabRadius == 0 || radius < 2 && topTabRadius < 2)
            {
                clientRectangle.Inflate(inflateWidth, inflateHeight);
                clientRectangle.Height += filling;
                gp.AddRectangle(clientRectangle);
            }
            else
            {
                // The slant starts Overflow1 pixels left of the inflated left edge at the bottom
                // and ends 4 pixels right of it, 2 pixels below the top.
                gp.AddLine(clientRectangle.Left - inflateWidth - Overflow1, clientRectangle.Bottom + filling, clientRectangle.Left - inflateWidth + 4, clientRectangle.Top - inflateHeight+2);// this slant line added
                gp.AddLine(clientRectangle.Left - inflateWidth + 9, clientRectangle.Top - inflateHeight , clientRectangle.Right + inflateWidth - topTabRadius, clientRectangle.Top - inflateHeight);// this slant line added
                // The arc sweeps 90 degrees from 270, rounding the top-right corner inside a
                // square of side topTabRadius.
                gp.AddArc(clientRectangle.Right + inflateWidth - topTabRadius, clientRectangle.Top - inflateHeight, topTabRadius, topTabRadius, 270, 90);
                gp.AddLine(clientRectangle.Right + inflateWidth, clientRectangle.Top - inflateHeight + topTabRadius, clientRectangle.Right + inflateWidth, clientRectangle.Bottom + filling);
            }
            return gp;
        }



        protected override void PaintTabs(Graphics g, Rectangle clipRectangle, XTabPage selectedTab)
        {
            // Counting down from the last index means that where paths overlap, lower-index tabs
            // are painted after and over higher-index ones; the selected tab is left out of this
            // loop.
            for (int index = Owner.Controls.Count - 1; index >= 0; index--)
            {
                XTabPage tabPage = Owner.TabPages[index];
                if (tabPage != selectedTab)
                {
                    if (clipRectangle.IntersectsWith(tabPage.TabInfo.ClientRectangle))
                    {
                        PaintTab(g, tabPage);
                    }
                }
            }
        }

        /// <summary>
        /// Paints tab background.
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="tabPage">Tab page.</param>
        protected override void PaintTabBackground(Graphics g, XTabPage tabPage)
        {
            Color tabBackColor = GetTabBackColor(tabPage, false);
            // A transparent resolved color means no fill at all, not even the hot gradient.
            if (tabBackColor == Color.Transparent)
            {
                return;
            }
            SmoothingMode oldSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            XTabPage selectedTab = Owner.SelectedTab;
            using (GraphicsPath gp = this.GetTabPath(tabPage, true))
            {
                Rectangle rect = this.GetClientRectangle(tabPage, true);
                // At 90 degrees the brush runs from white at the top of the client rectangle to
                // the tab color at the bottom.
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.White, tabBackColor, 90.0F))
                {
                    g.FillPath(brush, gp);
                }
                // The hot gradient is added only at run time and never over the selected tab.
                if (!Owner.DesignMode)
                {
                    if (Owner.HotTabBackColor != Color.Transparent && tabPage == Owner.HotTab && tabPage != selectedTab)
                    {
                        using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.White, Owner.HotTabBackColor, 90.0F))
                        {
                            g.FillPath(brush, gp);
                        }
                    }
                }
            }
            // Puts the caller's smoothing mode back once both fills are done.
            g.SmoothingMode = oldSmoothingMode;
        }

    }
}
