/*
 * Supplies tab theme defaults and draws tabs with a slanted left edge and a rounded top-right
 * corner. GetTabPath builds that outline from the tab rectangle, inflating it for the selected or
 * hot tab through the owner's inflate sizes. PaintTabs walks the pages from last to first and
 * skips the selected one. PaintTabBackground fills each outline with a white-to-color vertical
 * gradient and lays a second gradient over the hot tab.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    public class XTabThemeVS2008 : XTabThemeBase
    {

        public override XTabScrollButtonType DefaultScrollButtonType
        {
            get { return XTabScrollButtonType.BothOnTheRight; }
        }

        public override Size DefaultSelectedTabInflate
        {
            // The default inflate adds 0 to the width and 2 to the height. GetTabPath reads the
            // owner's SelectedTabInflate for the selected tab.
            get { return new Size(0, 2); }
        }

        public override int DefaultSpaceBetweenTabs
        {
            get { return 0; }
        }

        public override Color DefaultTabForeColor
        {
            get { return base.DefaultTabForeColor; }
        }

        public override Color DefaultHotTabForeColor
        {
            get { return Color.Empty; }
        }

        public override Color DefaultHotTabBackColor
        {
            get { return Color.FromArgb(255, 129, 208, 241); }
        }

        public override Color DefaultBackColor
        {
            get { return base.DefaultBackColor; }
        }

        /// <summary>
        /// Takes the containing form's font, then the owner's font, then a generic sans-serif 8.25
        /// font, and returns a bold copy. Every read allocates a new Font, which nothing here
        /// disposes.
        /// </summary>
        public override Font DefaultSelectedTabFont
        {
            get
            {
                Font fontParent = null;
                Form form = this.Owner.FindForm();
                if (form != null)
                {
                    fontParent = form.Font;
                }
                if (fontParent == null)
                {
                    fontParent = this.Owner.Font;
                }
                if (fontParent == null)
                {
                    fontParent = new Font(FontFamily.GenericSansSerif, 8.25f);
                }
                return new Font(fontParent, FontStyle.Bold);
            }
        }

        public override Color DefaultTabBackColor
        {
            get { return Color.FromArgb(255, 152, 180, 210); }
        }

        public override Color DefaultSelectedTabBackColor
        {
            get { return Color.FromArgb(255, 210, 230, 250); }
        }

        public override Color DefaultSelectedTabForeColor
        {
            get {  return base.DefaultSelectedTabForeColor; }
        }

        public override Color DefaultForeColor
        {
            get { return base.DefaultForeColor; }
        }

        public override Color DefaultBorderColor
        {
            get { return Color.FromArgb(105, 161, 191); }
        }

        public override int DefaultBorderRadius
        {
            get { return 4; }
        }

        public override int DefaultBorderTabTopRadius
        {
            get { return 4; }
        }

        public override Padding DefaultTabPadding
        {
            get { return new Padding(12,2, 0, 0); }
        }

        /// <summary>
        /// Curve serves both as the minimum item height and as the distance the slanted left edge
        /// reaches to the left of the tab rectangle.
        /// </summary>
        private const int Curve = 12;
        private const int CurveOffset = 9;

        public override Size DefaultMinItemSize
        {
            get { return new Size(base.DefaultMinItemSize.Width, Curve); }
        }

        public override bool DefaultMultiline
        {
            get { return false; }
        }

        public override XTabCloseButtonVisibleType DefaultCloseButtonVisibleType
        {
            get { return XTabCloseButtonVisibleType.Never; }
        }

        public override XTabCloseButtonPositions DefaultCloseButtonPositions
        {
            get { return base.DefaultCloseButtonPositions; }
        }

        public override GraphicsPath GetTabPath(Rectangle clientRectangle, bool selectedTab, bool hotTab, bool forFilling, int radius, int topTabRadius)
        {
            // topTabRadius is overwritten with 10 whatever the caller passes, so the zero and
            // below-two checks below only ever trip on radius.
            topTabRadius = 10;
            int widthInflate = 0, heightInflate = 0;
            // Selected tabs take the owner's SelectedTabInflate and hot tabs take HotTabInflate;
            // all others get no inflate.
            if (selectedTab)
            {
                widthInflate = Owner.SelectedTabInflate.Width;
                heightInflate = Owner.SelectedTabInflate.Height;
            }
            else if (hotTab)
            {
                widthInflate = Owner.HotTabInflate.Width;
                heightInflate = Owner.HotTabInflate.Height;
            }

            int addBottom;

            addBottom = 0;
            // Paths used for filling reach one pixel lower than outline paths.
            if (forFilling)
            {
                addBottom = 1;
            }

            GraphicsPath path = new GraphicsPath();

            // Both rectangle branches give the same shape. Inflate grows each side, so a 0x2
            // inflate turns 80x20 into 80x24, and addBottom is then added to the height.
            if (radius == 0 || topTabRadius == 0)
            {
                clientRectangle.Inflate(widthInflate, heightInflate);
                clientRectangle.Height += addBottom; 
                path.AddRectangle(clientRectangle);
            }
            else if (radius < 2 || topTabRadius < 2)
            {
                Rectangle rectangle = clientRectangle;
                rectangle.Inflate(widthInflate, heightInflate);
                rectangle.Height += addBottom; 
                path.AddRectangle(rectangle);
            }
            else
            {
                //如果是选项卡左侧  添加左边线 绘制曲线部分
                path.AddLine(clientRectangle.Left - widthInflate - Curve, clientRectangle.Bottom + addBottom, clientRectangle.Left - widthInflate + 4, clientRectangle.Top - heightInflate + 2);
                // Trace with Left 100, Top 0, Right 180, Bottom 20, no inflate and forFilling
                // true: the slant runs from (88, 21) to (104, 2), and this edge runs from (109, 0)
                // to (170, 0). The arc spans x 170 to 180 and y 0 to 10, and the right edge drops
                // from (180, 10) to (180, 21). GraphicsPath joins consecutive segments of one
                // figure with straight lines.
                path.AddLine(clientRectangle.Left - widthInflate + 9, clientRectangle.Top - heightInflate, clientRectangle.Right + widthInflate - topTabRadius, clientRectangle.Top - heightInflate);

                path.AddArc(clientRectangle.Right + widthInflate - topTabRadius, clientRectangle.Top - heightInflate, topTabRadius, topTabRadius, 270.0f, 90.0f);

                path.AddLine(clientRectangle.Right + widthInflate, clientRectangle.Top - heightInflate + topTabRadius, clientRectangle.Right + widthInflate, clientRectangle.Bottom + addBottom);
            }
            return path;
        }

        protected override void PaintTabs(Graphics g, Rectangle clipRectangle, XTabPage selectedTab)
        {
            // Reverse order paints the last tab first, so each earlier tab is drawn over the next
            // one. The selected tab and tabs outside the clip rectangle are skipped.
            for (int i = Owner.Controls.Count - 1; i >= 0; i--)
            {
                XTabPage tabPage = this.Owner.TabPages[i];

                if (tabPage == selectedTab) continue;
                if (!clipRectangle.IntersectsWith(tabPage.TabInfo.ClientRectangle)) continue;                
                PaintTab(g, tabPage);
            }
        }

        protected override void PaintTabBackground(Graphics g, XTabPage tabPage)
        {
            Color color = GetTabBackColor(tabPage, false);

            // An empty resolved color skips the fill, the hot overlay and the smoothing change.
            if (color == Color.Empty) return;

            SmoothingMode sm = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;
            XTabPage selectedTabPage = Owner.SelectedTab;
            using (GraphicsPath path = GetTabPath(tabPage, true))
            {
                Rectangle rect = this.GetClientRectangle(tabPage, true);

                // Angle 90 fades from white at the top of the tab's client rectangle to the tab
                // color at its bottom.
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.White,color, 90.0f))
                {
                    g.FillPath(brush, path);
                }

                // The hot gradient is drawn over the normal fill only at run time, only when a hot
                // color is set, and never on the selected tab.
                if (!Owner.DesignMode && Owner.HotTabBackColor != Color.Empty && tabPage == Owner.HotTab && tabPage != selectedTabPage)
                {
                    using (LinearGradientBrush brush2 = new LinearGradientBrush(rect, Color.White, Owner.HotTabBackColor, 90.0f))
                    {
                        g.FillPath(brush2, path);
                    }
                }


            }
            g.SmoothingMode = sm;
        }
    }
}
