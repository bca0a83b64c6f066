/*
 * Supplies an XP-style tab look: it sets default colors, works out each tab's back color through a
 * fixed priority chain, and paints tabs with a white-to-color gradient. A strip in the hot color
 * is painted along the top of the hot tab and the selected tab. The PaintTabBackground override
 * takes its color as a parameter rather than resolving it itself.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
    public class XTabThemeXP : XTabThemeBase
    {
        public override Color DefaultTabBackColor
        {
            get
            {
                return Color.FromArgb(235, 235, 229);
            }
        }

        public override Color DefaultHotTabBackColor
        {
            get
            {
                return Color.DarkOrange;
            }
        }

        public override Color DefaultHotTabForeColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        public override Color DefaultBorderColor
        {
            get
            {
                return SystemColors.AppWorkspace;
            }
        }

        public override Color DefaultSelectedTabBackColor
        {
            get
            {
                // The selected tab uses the page color, so it blends into the page under it.
                return DefaultTabPageBackColor;
            }
        }

        public override Color DefaultScrollButtonBackColor
        {
            get
            {
                return Color.FromArgb(185, 206, 250);
            }
        }
        /// <summary>
        /// The first match wins, in this order: a flashing tab's FlashBackColor, the page's own
        /// TabBackColor, the owner's SelectedTabBackColor for the selected tab, the owner's
        /// TabBackColor, and then, only when force is true, the first non-transparent BackColor
        /// found while walking up from Owner.Parent. If nothing matches, Color.Transparent is
        /// returned.
        /// </summary>
        public override Color GetTabBackColor(XTabPage tabPage, bool force)
        {
            Color c = Color.Transparent;
            if (Owner.IsTabFlashed(tabPage))
            {
                c = tabPage.FlashBackColor;
            }
            else if (tabPage.TabBackColor != Color.Transparent)
            {
                c = tabPage.TabBackColor;
            }
            else if (tabPage == Owner.SelectedTab && Owner.SelectedTabBackColor != Color.Transparent)
            {
                c = Owner.SelectedTabBackColor;
            }
            else if (Owner.TabBackColor != Color.Transparent)
            {
                c = Owner.TabBackColor;
            }
            else if (force)
            {
                // The loop stops at the first ancestor whose BackColor is not transparent, or at
                // the top of the parent chain.
                for (Control control = Owner.Parent; control != null && c == Color.Transparent; control = control.Parent)
                {
                    c = control.BackColor;
                }
            }
            return c;
        }
        protected override void PaintTabBackground(Graphics g, XTabPage tabPage, Color tabBackColor)
        {
            SmoothingMode oldSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath gp = this.GetTabPath(tabPage, true))
            {
                // A transparent color skips only the body fill; the hot strip below can still be
                // drawn.
                if (tabBackColor != Color.Transparent)
                {
                    using (LinearGradientBrush brush = new LinearGradientBrush(this.GetClientRectangle(tabPage, true), Color.White, tabBackColor, 90.0F))
                    {
                        g.FillPath(brush, gp);
                    }
                }
                if (Owner.HotTabBackColor != Color.Transparent)
                {
                    // The strip marks both the hot tab and the selected tab.
                    if (tabPage == Owner.HotTab || tabPage == Owner.SelectedTab)
                    {
                        Rectangle rect = this.GetClientRectangle(tabPage, false);
                        // The strip is the top 3 pixels of the tab's client rectangle taken
                        // without inflation.
                        rect.Height = 3;
                        using (GraphicsPath gp2 = GetTabPath(rect, false, false, false))
                        {
                            // The strip shades vertically from the hot color to a lighter tint of
                            // it.
                            using (LinearGradientBrush brush = new LinearGradientBrush(rect, Owner.HotTabBackColor, ControlPaint.LightLight(Owner.HotTabBackColor), 90.0F))
                            {
                                g.FillPath(brush, gp2);
                            }
                        }
                    }
                }
            }
            g.SmoothingMode = oldSmoothingMode;
        }
    }
}
