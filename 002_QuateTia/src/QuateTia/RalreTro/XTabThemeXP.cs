/*
 * Gives this theme its default colors, resolves each tab's back color by a fixed priority, and
 * paints tab backgrounds. PaintTabBackground fills the tab outline with a white-to-color gradient.
 * It then marks the hot or selected tab with a three-pixel strip in the hot color across its top.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    public class XTabThemeXP : XTabThemeBase
    {
        public override Color DefaultTabBackColor
        {
            get
            {
                 return Color.FromArgb(235, 235,229);
            }
        }

        public override Color DefaultHotTabBackColor
        {
            get
            {
                return Color.FromArgb(231, 243, 253);
            }
        }

        public override Color DefaultHotTabForeColor
        {
            get
            {
                return Color.Empty;
            }
        }

        public override Color DefaultBorderColor
        {
            get
            {
                return Color.FromArgb(109, 150, 179);
            }
        }

        public override Color DefaultSelectedTabBackColor
        {
            get
            {
                // The selected tab defaults to the tab page color, so the selected tab and the
                // page match.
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
        /// Priority order: a flashing tab's FlashBackColor, then the tab's own TabBackColor, then
        /// the owner's SelectedTabBackColor for the selected tab, then the owner's TabBackColor.
        /// The lookup starts from Color.Transparent, which is what comes back when none of these
        /// colors applies.
        /// </summary>
        public override Color GetTabBackColor(XTabPage tabPage, bool force)
        {
            Color value = Color.Transparent;

            if (Owner.IsTabFlashed(tabPage))
            {
                value = tabPage.FlashBackColor;
            }
            else if (tabPage.TabBackColor != Color.Empty)
            {
                value = tabPage.TabBackColor;
            }
            else if (tabPage == Owner.SelectedTab && Owner.SelectedTabBackColor != Color.Empty)
            {
                value = Owner.SelectedTabBackColor;
            }
            else
            {
                if (Owner.TabBackColor != Color.Empty)
                {
                    value = Owner.TabBackColor;
                }
                else if (force)
                {
                    Control control = Owner.Parent;
                    while (control != null && value == Color.Empty)
                    {
                        value = control.BackColor;
                        control = control.Parent;
                    }
                }
            }
            return value;
        }

        protected override void PaintTabBackground(Graphics g, XTabPage tabPage, Color tabBackColor)
        {
            SmoothingMode sm = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;
            using (GraphicsPath path = GetTabPath(tabPage, true))
            {
                // An empty color skips the gradient, but the hot strip below can still be drawn.
                if (tabBackColor != Color.Empty)
                {
                    Rectangle rect = this.GetClientRectangle(tabPage, true);

                    using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.White, tabBackColor, 90.0f))
                    {
                        g.FillPath(brush, path);
                    }
                }

                if (Owner.HotTabBackColor != Color.Empty && (tabPage == Owner.HotTab || tabPage == Owner.SelectedTab))
                {
                    // Uses the uninflated client rectangle cut to height 3, so the strip covers
                    // only the top three pixels. GetTabPath shapes it, and it is shaded from the
                    // hot color to its ChangeBrightness(-0.05f) variant.
                    Rectangle rect = this.GetClientRectangle(tabPage, false);
                    rect.Height = 3;

                    using (GraphicsPath path2 = GetTabPath(rect, false,false,false))
                    {
                        using (LinearGradientBrush brush2 = new LinearGradientBrush(rect, Owner.HotTabBackColor, Owner.HotTabBackColor.ChangeBrightness(-0.05f), 90.0f))
                        {
                            g.FillPath(brush2, path2);
                        }
                    }
                }
            }
            g.SmoothingMode = sm;
        }
    }
}
