using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace Obrovio
{
    /// <summary>
    /// Base renderer for the <see cref="XTabControl"/> control defining signatures of the various rendering methods.
    /// </summary>
    public class XTabThemeBase
    {
        /// <summary>
        /// These images are shared by every theme instance and every control, so nothing should
        /// dispose them.
        /// </summary>
        private static readonly Image DefaultCloseButtonImageStatic;
        private static readonly Image DefaultCloseButtonHotImageStatic;
        private static readonly Image DefaultCloseButtonPressedImageStatic;

        static XTabThemeBase()
        {
            string closeButton = @"
				iVBORw0KGgoAAAANSUhEUgAAAA0AAAANCAYAAABy6+R8AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
				YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAIFJREFUKFNjYACC
				KQvXsIHowQ2cgc7rg2I9qFNBdB0QFwIxTAzDFxxAkflArAqVAfEjQOz+4/8Y8fkZpAGkUQimARxYJ/Fr
				AqkBORXmLKIC1QLJ/SCNIAPwApDT0BWBAke1pqaacf7mY/woutnZOTKxOAlkK8i2OkYmpkhCNg4SeQA9
				hxXanNUP+wAAAABJRU5ErkJggg==";
            string closeButtonHot = @"
				iVBORw0KGgoAAAANSUhEUgAAAA0AAAANCAYAAABy6+R8AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
				YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAIBJREFUKFNjYBgo
				0A20+DAQV0Ed4ACk1wHxHCDmwecokAKQYhiAGYDXIyATQbaBQAwpXvaDOgnZRoaJJ/4xEjIEZJsaIUXI
				8iBnSUIDgSh9INNhzgJpBgUE3FnzNx/D6sRsNKNBQQ6yFSsAhRoonkAY5hcQDYoCECbJf0T5iaAiAOv3
				EsJjUJBNAAAAAElFTkSuQmCC";
            string closeButtonPressed = @"
				iVBORw0KGgoAAAANSUhEUgAAAA0AAAANCAYAAABy6+R8AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
				YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAH1JREFUKFNjYBgo
				0A20+DAQVyE5wAHIXgfEc4CYB5fDQJIghcgA2RCs+kCmgWyDgRhive0HdQ42W/GaAbINhNWItQnkJEko
				BgUCQQAyGTkgQAaAAoIRpHP+5mNgGh1kYxED2QayGQOAQg0UTyCM7A8QGxQgIEy0/wj6hygFAGjmEeLZ
				ygdNAAAAAElFTkSuQmCC";

            // The three images are decoded once for all instances and shared, and each stream is
            // kept open for as long as its image lives, as GDI+ requires.
            DefaultCloseButtonImageStatic = Image.FromStream(new MemoryStream(Convert.FromBase64String(closeButton)));
            DefaultCloseButtonHotImageStatic = Image.FromStream(new MemoryStream(Convert.FromBase64String(closeButtonHot)));
            DefaultCloseButtonPressedImageStatic = Image.FromStream(new MemoryStream(Convert.FromBase64String(closeButtonPressed)));
        }

        #region Fields

        private XTabControl owner;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the owner of the instance.
        /// </summary>
        public XTabControl Owner
        {
            get
            {
                return owner;
            }
            protected internal set
            {
                // Setting the same owner again does nothing. Setting null first calls
                // DisposeTheme, so the theme can free what it made for the old owner.
                if (Equals(owner, value))
                {
                    return;
                }
                if (value is null)
                {
                    DisposeTheme();
                }
                owner = value;
            }
        }

        /// <inheritdoc cref="XTabControl.ScrollButtonType"/>
        public virtual XTabScrollButtonType DefaultScrollButtonType => XTabScrollButtonType.BothOnTheRight;

        /// <inheritdoc cref="XTabControl.HotTabInflate"/>
        public virtual Size DefaultHotTabInflate => new(0, 0);

        /// <inheritdoc cref="XTabControl.SelectedTabInflate"/>
        public virtual Size DefaultSelectedTabInflate => new(2, 2);

        /// <inheritdoc cref="XTabControl.SpaceBetweenTabs"/>
        public virtual int DefaultSpaceBetweenTabs => 0;

        /// <inheritdoc cref="XTabControl.TabForeColor"/>
        public virtual Color DefaultTabForeColor => Color.Transparent;

        /// <inheritdoc cref="XTabControl.HotTabForeColor"/>
        public virtual Color DefaultHotTabForeColor => Color.SteelBlue;

        /// <inheritdoc cref="XTabControl.HotTabBackColor"/>
        public virtual Color DefaultHotTabBackColor => Color.Transparent;

        /// <inheritdoc cref="XTabControl.BackColor"/>
        public virtual Color DefaultBackColor => Color.Transparent;

        /// <inheritdoc cref="XTabControl.SelectedTabFont"/>
        public virtual Font? DefaultSelectedTabFont => null;

        /// <inheritdoc cref="XTabControl.TabBackColor"/>
        public virtual Color DefaultTabBackColor => SystemColors.ButtonHighlight;

        /// <inheritdoc cref="XTabControl.SelectedTabBackColor"/>
        public virtual Color DefaultSelectedTabBackColor => Color.Transparent;

        /// <inheritdoc cref="XTabControl.SelectedTabForeColor"/>
        public virtual Color DefaultSelectedTabForeColor => Color.Transparent;

        /// <inheritdoc cref="XTabControl.TabPageBackColor"/>
        public virtual Color DefaultTabPageBackColor => SystemColors.ControlLightLight;

        /// <inheritdoc cref="XTabControl.ForeColor"/>
        public virtual Color DefaultForeColor
        {
            get
            {
                // Before the owner is on a form, the default fore colour is transparent.
                var form = owner.FindForm();
                if (form is not null)
                {
                    return form.ForeColor;
                }
                return Color.Transparent;
            }
        }

        /// <inheritdoc cref="XTabControl.BorderColor"/>
        public virtual Color DefaultBorderColor => SystemColors.AppWorkspace;

        /// <inheritdoc cref="XTabControl.BorderRadius"/>
        public virtual int DefaultBorderRadius => 1;

        /// <inheritdoc cref="XTabControl.BorderTabTopRadius"/>
        public virtual int DefaultBorderTabTopRadius => 4;

        /// <inheritdoc cref="XTabControl.PanelsDefaultTitleBarBackColor"/>
        public virtual Color DefaultPanelsDefaultTitleBarBackColor => SystemColors.ActiveCaption;

        /// <inheritdoc cref="XTabControl.PanelsDefaultTitleBarForeColor"/>
        public virtual Color DefaultPanelsDefaultTitleBarForeColor => SystemColors.ControlText;

        /// <inheritdoc cref="XTabControl.TabPadding"/>
        public virtual Padding DefaultTabPadding => new(0, 0, 0, 0);

        /// <inheritdoc cref="XTabControl.TabMargin"/>
        public virtual Point DefaultTabMargin => new(6, 3);

        /// <inheritdoc cref="XTabControl.TabMaxTextWidth"/>
        public virtual int DefaultTabMaxTextWidth => 250;

        /// <inheritdoc cref="XTabControl.CloseButtonImage"/>
        public virtual Image? DefaultCloseButtonImage => DefaultCloseButtonImageStatic;

        /// <inheritdoc cref="XTabControl.CloseButtonImageForSelectedTab"/>
        public virtual Image? DefaultCloseButtonImageForSelectedTab => null;

        /// <inheritdoc cref="XTabControl.CloseButtonHotImage"/>
        public virtual Image? DefaultCloseButtonHotImage => DefaultCloseButtonHotImageStatic;

        /// <inheritdoc cref="XTabControl.CloseButtonPressedImage"/>
        public virtual Image? DefaultCloseButtonPressedImage => DefaultCloseButtonPressedImageStatic;

        /// <inheritdoc cref="XTabControl.CloseButtonPositions"/>
        public virtual XTabCloseButtonPositions DefaultCloseButtonPositions => XTabCloseButtonPositions.InTabs;

        /// <inheritdoc cref="XTabControl.NewTabButtonVisible"/>
        public virtual bool DefaultNewTabButtonVisible => false;

        /// <inheritdoc cref="XTabControl.NewTabButtonWidth"/>
        public virtual int DefaultNewTabButtonWidth => 30;

        /// <inheritdoc cref="XTabControl.NewTabButtonImage"/>
        public virtual Image? DefaultNewTabButtonImage => null;

        /// <inheritdoc cref="XTabControl.NewTabButtonHotImage"/>
        public virtual Image? DefaultNewTabButtonHotImage => null;

        /// <inheritdoc cref="TabControl.MinimumSize"/>
        public virtual Size DefaultMinItemSize => new(25, 16);

        /// <inheritdoc cref="XTabControl.SizeMode"/>
        public virtual TabSizeMode DefaultSizeMode => TabSizeMode.Normal;

        /// <inheritdoc cref="XTabControl.Multiline"/>
        public virtual bool DefaultMultiline => true;

        /// <inheritdoc cref="XTabControl.ItemSize"/>
        public virtual Size DefaultItemSize => new(58, 19);

        /// <inheritdoc cref="XTabControl.CloseButtonVisibleType"/>
        public virtual XTabCloseButtonVisibleType DefaultCloseButtonVisibleType => XTabCloseButtonVisibleType.Never;

        /// <inheritdoc cref="XTabControl.ScrollButtonBackColor"/>
        public virtual Color DefaultScrollButtonBackColor => Color.Transparent;

        #endregion

        #region Methods

        /// <summary>Releases all resources used by the current instance.</summary>
        public virtual void DisposeTheme() { }

        #region Local paths

        /// <summary>
        /// Gets the <see cref="GraphicsPath"/> of the control DisplayRectangle bounds transformed as a rounded rectangle.
        /// </summary>
        /// <returns>A <see cref="GraphicsPath"/> that represents the borders.</returns>
        public GraphicsPath GetTabPagePath()
        {
            var clientRectangle = owner.BordersDisplayRectangle;
            return GetTabPagePath(clientRectangle);
        }

        /// <summary>
        /// Gets the <see cref="GraphicsPath"/> of the control DisplayRectangle bounds transformed as a rounded rectangle.
        /// </summary>
        /// <param name="clientRectangle">The area where the tab page will be drawn. It may be different of the client rectangle if borders are thicker.</param>
        /// <returns>A GraphicsPath that represents the borders.</returns>
        #pragma warning disable CA1822 // Mark members as static (virtual methods cannot become static)
        public virtual GraphicsPath GetTabPagePath(Rectangle clientRectangle)
        {
            var path = new GraphicsPath();
            var radius = owner.BorderRadius;
            // Width and height are cut by one because a one-pixel pen on a path draws its right
            // and bottom edges outside the rectangle's last column and row.
            clientRectangle.Width--;
            clientRectangle.Height--;
            // A radius below 2 gives a plain rectangle, because an arc that small would only blur
            // the corner.
            if (radius < 2)
            {
                path.AddRectangle(clientRectangle);
            }
            else
            {
                // When tabs exist and the first tab starts closer to the edge than the radius, the
                // top-left corner is left square so it joins that tab's straight left line without
                // a gap.
                if (owner.TabPadding.Left < radius && owner.TabPages.CountAll > 0)
                {
                    path.AddLine(clientRectangle.Left, clientRectangle.Top + radius, clientRectangle.Left, clientRectangle.Top);
                    path.AddLine(clientRectangle.Left, clientRectangle.Top, clientRectangle.Left + radius, clientRectangle.Top);
                }
                else
                {
                    path.AddArc(clientRectangle.Left, clientRectangle.Top, radius, radius, 180, 90);
                }
                path.AddArc(clientRectangle.Right - radius, clientRectangle.Top, radius, radius, 270, 90);
                // The bottom-right arc is one pixel larger and starts one pixel further in than
                // the others so the corner still meets the right and bottom edges exactly.
                path.AddArc(clientRectangle.Right - radius - 1, clientRectangle.Bottom - radius - 1, radius + 1, radius + 1, 0, 90);
                path.AddArc(clientRectangle.Left, clientRectangle.Bottom - radius, radius, radius, 90, 90);
            }
            // Closing the figure joins the last arc back to the first segment, giving one closed
            // shape that can be filled or drawn.
            path.CloseFigure();
            return path;
        }
        #pragma warning restore CA1822 // Mark members as static

        /// <summary>Gets the <see cref="GraphicsPath"/> of the root of the tabs.</summary>
        /// <returns>A rounded rectangle <see cref="GraphicsPath"/>.</returns>
        public GraphicsPath GetTabsBackPath()
        {
            var clientRectangle = owner.ClientRectangle;
            clientRectangle.Width--;
            // Only the tab row is covered: the rectangle keeps the control's top and width, and
            // its height becomes the overall tab height.
            clientRectangle.Height = owner.OverallTabHeight;
            return GetTabsBackPath(clientRectangle);
        }

        /// <summary>Gets the <see cref="GraphicsPath"/> of the root of the tabs.</summary>
        /// <param name="clientRectangle">The area where the path will be draw.</param>
        /// <returns>A rounded rectangle <see cref="GraphicsPath"/>.</returns>
        #pragma warning disable CA1822 // Mark members as static (virtual methods cannot become static)
        public virtual GraphicsPath GetTabsBackPath(Rectangle clientRectangle)
        {
            var path = new GraphicsPath();
            // A row with no height gives an empty path, so fills and outlines draw nothing.
            if (clientRectangle.Height <= 0)
            {
                return path;
            }

            var radius = Owner.BorderRadius;
            if (radius < 2)
            {
                path.AddRectangle(clientRectangle);
            }
            else
            {
                if (owner.TabPadding.Left < radius && owner.TabPages.CountAll > 0)
                {
                    // Here the corner is drawn from below Bottom up to Bottom, which is below the
                    // rectangle, in the same way as the square top-left corner of the page path.
                    path.AddLine(clientRectangle.Left, clientRectangle.Bottom + radius, clientRectangle.Left, clientRectangle.Bottom);
                    path.AddLine(clientRectangle.Left, clientRectangle.Bottom, clientRectangle.Left + radius, clientRectangle.Bottom);
                }
                else
                {
                    path.AddArc(clientRectangle.Left, clientRectangle.Bottom, radius, radius, 180, 90);
                }
                path.AddArc(clientRectangle.Right - radius, clientRectangle.Bottom, radius, radius, 270, 90);
                // The right and top edges are straight lines, so only the bottom corners of the
                // tab row follow the border radius.
                path.AddLine(clientRectangle.Right, clientRectangle.Bottom, clientRectangle.Right, clientRectangle.Top);
                path.AddLine(clientRectangle.Right, clientRectangle.Top, clientRectangle.Left, clientRectangle.Top);
                path.CloseFigure();
            }
            return path;
        }
        #pragma warning restore CA1822 // Mark members as static

        #endregion

        #region Tabs paths

        /// <summary>Gets the <see cref="GraphicsPath"/> of the control DisplayRectangle bounds transformed as a rounded rectangle.</summary>
        /// <param name="tabPage">The tab page that has the path.</param>
        /// <returns>A <see cref="GraphicsPath"/> that represents the borders.</returns>
        public GraphicsPath GetTabPath(XTabPage tabPage)
        {
            return GetTabPath(tabPage, false);
        }

        /// <summary>Gets the <see cref="GraphicsPath"/> of the tab as a rounded rectangle.</summary>
        /// <param name="tabPage">The tab page that has the path.</param>
        /// <param name="forFilling">Indicates whether the path will be used to fill the background or to draw the outline.</param>
        /// <returns>A <see cref="GraphicsPath"/> that represents the tab.</returns>
        public GraphicsPath GetTabPath(XTabPage tabPage, bool forFilling)
        {
            return GetTabPath(tabPage.TabInfo.ClientRectangle, tabPage == owner.SelectedTab, tabPage == owner.HotTab, forFilling);
        }

        /// <summary>Gets the <see cref="GraphicsPath"/> of a rounded rectangle.</summary>
        /// <param name="clientRectangle">The area where the rectangle will be drawn.</param>
        /// <param name="selectedTab">
        /// Indicates whether the <paramref name="clientRectangle"/> represent the selected tab page, which dimension might be different from the client rectangle.
        /// </param>
        /// <param name="hotTab">
        /// Indicates whether the <paramref name="clientRectangle"/> represent the hot tab page, which dimension might be different from the client rectangle.
        /// </param>
        /// <param name="forFilling">Indicates whether the path will be used to fill the background or to draw the outline.</param>
        /// <returns>A <see cref="GraphicsPath"/> that represents the tab.</returns>
        public GraphicsPath GetTabPath(Rectangle clientRectangle, bool selectedTab, bool hotTab, bool forFilling)
        {
            return GetTabPath(clientRectangle, selectedTab, hotTab, forFilling, owner.BorderRadius, owner.BorderTabTopRadius);
        }

        /// <summary>Gets the <see cref="GraphicsPath"/> of a rounded rectangle.</summary>
        /// <param name="clientRectangle">The area where the rectangle will be drawn.</param>
        /// <param name="selectedTab">
        /// Indicates whether the <paramref name="clientRectangle"/> represent the selected tab page, which dimension might be different from the client rectangle.
        /// </param>
        /// <param name="hotTab">
        /// Indicates whether the <paramref name="clientRectangle"/> represent the hot tab page, which dimension might be different from the client rectangle.
        /// </param>
        /// <param name="forFilling">Indicates whether the path will be used to fill the background or to draw the outline.</param>
        /// <param name="radius">The radius to use for the tab corners.</param>
        /// <param name="topTabRadius">The radius to use for the top tab corners.</param>
        /// <returns>A <see cref="GraphicsPath"/> that represents the tab.</returns>
        public virtual GraphicsPath GetTabPath(Rectangle clientRectangle, bool selectedTab, bool hotTab, bool forFilling, int radius, int topTabRadius)
        {
            var xInflate = 0;
            var yInflate = 0;
            if (selectedTab)
            {
                xInflate = Owner.SelectedTabInflate.Width;
                yInflate = Owner.SelectedTabInflate.Height;
            }
            else if (hotTab)
            {
                xInflate = Owner.HotTabInflate.Width;
                yInflate = Owner.HotTabInflate.Height;
            }

            var filling = 0;
            // On Windows a fill path is one pixel lower than the outline path so the filled area
            // reaches the border line under the tab; other platforms use the same path for both.
            if (XTabControl.IsRunningOnWindows & forFilling)
            {
                filling = 1;
            }

            var path = new GraphicsPath();
            // A tab that starts closer to the left edge than the radius cannot have the outward
            // bottom-left arc, since it would leave the control, so a straight vertical line is
            // used instead.
            if (clientRectangle.X < radius)
            {
                // The line stops at the larger of bottom minus radius and the absolute distance
                // from top to top radius, so it never climbs past the start of the top arc; for
                // example bottom 20, radius 4 and top 2 with top radius 4 gives max(16, 2) = 16.
                path.AddLine(clientRectangle.Left - xInflate, clientRectangle.Bottom + filling, clientRectangle.Left - xInflate, Math.Max(clientRectangle.Bottom + filling - radius, Math.Abs(clientRectangle.Top - topTabRadius)));
            }
            else
            {
                // The arc sweeps -90 degrees from 90, so the bottom-left corner curves outward
                // into the page border instead of rounding the tab inward.
                path.AddArc(clientRectangle.Left - xInflate - radius, clientRectangle.Bottom - radius + filling, radius, radius, 90, -90);
            }
            // The top corners use the top radius and are moved out and up by the inflate size, so
            // a selected or hot tab is drawn larger than its layout rectangle.
            path.AddArc(clientRectangle.Left - xInflate, clientRectangle.Top - yInflate, topTabRadius, topTabRadius, 180, 90);
            path.AddArc(clientRectangle.Right + xInflate - topTabRadius, clientRectangle.Top - yInflate, topTabRadius, topTabRadius, 270, 90);
            // The bottom-right arc mirrors the left one, starting at -180 and sweeping -90, so
            // both bottom corners flare outward toward the page border.
            path.AddArc(clientRectangle.Right + xInflate, clientRectangle.Bottom - radius + filling, radius, radius, -180, -90);
            // The figure is left open so the outline is not drawn along the bottom; callers close
            // it where they need the bottom edge.
            return path;
        }

        #endregion

        /// <summary>
        /// Gets the rectangle where the tab must be painted relative to the <see cref="TabPage"/> client rectangle.
        /// </summary>
        /// <param name="tabPage">The tab page.</param>
        /// <param name="forFilling">Indicates whether the rectangle will be used to fill the background or to draw the outline.</param>
        /// <returns>The rectangle where the tab must be painted.</returns>
        public virtual Rectangle GetClientRectangle(XTabPage tabPage, bool forFilling)
        {
            var pt = tabPage.TabInfo.ClientRectangle;
            if (tabPage == owner.SelectedTab)
            {
                pt.Inflate(Owner.SelectedTabInflate);
                // The selected tab is inflated on every side, then its height is cut back by the
                // vertical inflate, so the extra height stays above the tab and its bottom moves
                // down by only the inflate height; for example inflate (2,2) on height 19 gives
                // height 21 starting 2 pixels higher.
                pt.Height -= Owner.SelectedTabInflate.Height;
            }
            if (forFilling)
            {
                // A fill rectangle is one pixel taller so the background meets the border line
                // below it.
                pt.Height++;
            }
            return pt;
        }

        /// <summary>
        /// Gets the rectangle bounds of the close button (if existing) relative to the control client area.
        /// </summary>
        /// <param name="tabPage">The tab page.</param>
        /// <returns>The rectangle bounds of the close button.</returns>
        public virtual Rectangle GetCloseButtonRectangle(XTabPage tabPage)
        {
            // A local copy of the owner is used for the many reads below.
            var owner = this.owner;
            var clientRectangle = owner.GetTabClientRectangle(tabPage);
            if (tabPage == owner.SelectedTab)
            {
                // The selected tab's content is pushed right by the horizontal inflate and down by
                // half the vertical inflate, in step with the shift made in PaintTab, so a hit on
                // the close button matches where it is drawn.
                clientRectangle.X += owner.SelectedTabInflate.Width;
                clientRectangle.Width -= owner.SelectedTabInflate.Width;
                clientRectangle.Y += owner.SelectedTabInflate.Height / 2;
                clientRectangle.Height += owner.SelectedTabInflate.Height / 2;
            }

            var rect = tabPage.TabInfo.CloseButtonRectangle;
            return new Rectangle(clientRectangle.X + rect.X, clientRectangle.Y + rect.Y, rect.Width, rect.Height);
        }
        #region Content

        /// <summary>Paints the control.</summary>
        /// <param name="e">
        /// A System.Windows.Forms.PaintEventArgs that contains information about the control to paint.
        /// </param>
        public virtual void PaintContent(PaintEventArgs e)
        {
            // Painting is skipped for a disposed, uncreated or hidden owner and for an empty
            // client area, so the paths below never get a zero-size rectangle.
            if (owner.IsDisposed || !owner.Created || !owner.Visible || owner.ClientRectangle.Width == 0 || owner.ClientRectangle.Height == 0)
            {
                return;
            }
            // Anti-aliasing is set for the whole paint; tab backgrounds switch it off for a moment
            // so their fills keep hard edges.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            var g = e.Graphics;
            var scrollButtons = owner.ScrollButton;

            var selectedTab = owner.SelectedTab;
            PaintTabPageBackground(g, selectedTab);
            PaintTabPageBorders(g);

            // With no tab row (height zero) only the page area is painted; the tab strip, tabs and
            // scroll buttons are all skipped.
            if (owner.OverallTabHeight == 0)
            {
                return;
            }

            // Slightly different code for Windows and Mono - the mono code may also be right for Windows
            PaintTabsBack(g);

            Rectangle slr = Rectangle.Empty;
            Rectangle srr = Rectangle.Empty;
            if (owner.Overflow)
            {
                // Save size of clipping rect
                slr = scrollButtons.ScrollLeftButtonBounds;
                srr = scrollButtons.ScrollRightButtonBounds;

                // Excluding the scroll buttons from the clip stops tabs that slide under them from
                // showing through; the clip is reset before the buttons are painted, so they draw
                // over the strip.
                if (XTabControl.IsRunningOnWindows)
                {
                    // Put scroll buttons into Exclude clipping so that image is not drawn behind scroll-buttons
                    g.ExcludeClip(slr);
                    g.ExcludeClip(srr);
                }
            }

            // Every tab except the selected one is painted first, and the selected one last, so
            // its inflated outline and shadow cover the edges of its neighbours.
            PaintTabs(g, e.ClipRectangle, selectedTab);
            if (selectedTab is not null)
            {
                PaintTab(g, selectedTab);
            }
            // The clip must be reset before the buttons are painted, because they lie inside the
            // excluded areas.
            if (Owner.Overflow)
            {
                g.ResetClip();
                PaintScrollButtons(e);
            }
        }

        #endregion

        #region Launchers

        /// <summary>Gets the actual back color of the specific tab page.</summary>
        /// <param name="tabPage">The tab page to evaluate.</param>
        /// <param name="force">
        /// Indicates whether the search should recursively go into the parents to find an other color.
        /// </param>
        /// <returns>The actual back color of the specific tab page.</returns>
        public virtual Color GetTabPageBackColor(XTabPage tabPage, bool force)
        {
            var color = Color.Transparent;
            if (tabPage is not null)
            {
                color = tabPage.BackColor;
            }

            if (color == Color.Transparent)
            {
                color = owner.TabPageBackColor;
            }

            if (color == Color.Transparent & force)
            {
                // The loop reads each parent's back colour in turn and stops at the first one that
                // is not transparent; if all are transparent the result stays transparent.
                for (Control p = owner.Parent; p is not null && color == Color.Transparent; color = p.BackColor, p = p.Parent) ;
            }

            return color;
        }

        /// <summary>Gets the actual back color of the specific tab page.</summary>
        /// <param name="tabPage">The tab page to evaluate.</param>
        /// <param name="force">
        /// Indicates whether the search should recursively go into the parents to find an other color.
        /// </param>
        /// <returns>The actual back color of the specific tab page.</returns>
        public virtual Color GetTabBackColor(XTabPage tabPage, bool force)
        {
            var color = Color.Transparent;
            // A flashing tab takes its flash colour before all others, even when the tab is
            // selected or hot.
            if (owner.IsTabFlashed(tabPage))
            {
                color = tabPage.FlashBackColor;
            }
            else if (tabPage.TabBackColor != Color.Transparent)
            {
                color = tabPage.TabBackColor;
            }
            else if (tabPage == owner.SelectedTab && owner.SelectedTabBackColor != Color.Transparent)
            {
                color = owner.SelectedTabBackColor;
            }
            else if (!owner.DesignMode && tabPage == owner.HotTab && owner.HotTabBackColor != Color.Transparent)
            {
                color = owner.HotTabBackColor;
            }
            else if (owner.TabBackColor != Color.Transparent)
            {
                color = owner.TabBackColor;
            }
            else if (force)
            {
                for (Control p = owner.Parent; p is not null && color == Color.Transparent; color = p.BackColor, p = p.Parent) ;
            }

            return color;
        }

        /// <summary>Gets the actual fore color of the specific tab page.</summary>
        /// <param name="tabPage">The tab page to evaluate.</param>
        /// <returns>The actual fore color of the tab page.</returns>
        public virtual Color GetTabForeColor(XTabPage tabPage)
        {
            var color = Color.Transparent;
            // The hot fore colour comes first and beats even the tab's own fore colour, but only
            // for an unselected tab.
            if (tabPage == owner.HotTab && tabPage != owner.SelectedTab && owner.HotTabForeColor != Color.Transparent)
            {
                color = owner.HotTabForeColor;
            }
            else if (tabPage.TabForeColor != Color.Transparent)
            {
                color = tabPage.TabForeColor;
            }
            else if (tabPage == owner.SelectedTab && owner.SelectedTabForeColor != Color.Transparent)
            {
                color = owner.SelectedTabForeColor;
            }
            else if (owner.TabForeColor != Color.Transparent)
            {
                color = owner.TabForeColor;
            }
            else
            {
                // Unlike the back colour lookups, the fore colour always falls back to the
                // parents' fore colours, with no force flag.
                for (Control p = owner.Parent; p is not null && color == Color.Transparent; color = p.ForeColor, p = p.Parent) ;
            }

            return color;
        }

        /// <summary>Gets the actual font of the specific tab page.</summary>
        /// <param name="tabPage">The tab page to evaluate.</param>
        /// <returns>The actual font of the tab page.</returns>
        public virtual Font GetTabFont(XTabPage tabPage)
        {
            Font font;
            // The selected tab font is used only if set; every other case uses the control font.
            if (owner.SelectedTabFont is not null && tabPage == owner.SelectedTab)
            {
                font = owner.SelectedTabFont;
            }
            else
            {
                font = owner.Font;
            }

            return font;
        }

        /// <summary>Gets the actual Image of the specific tab page.</summary>
        /// <param name="tabPage">The tab page to evaluate.</param>
        /// <returns>The actual Image of the tab page.</returns>
        public virtual Image? GetTabImage(XTabPage tabPage)
        {
            Image? image = null;
            // The hot image applies only outside design mode and only to an unselected tab; if it
            // is missing or its index is out of range, the normal image is used.
            if (!owner.DesignMode && tabPage == owner.HotTab && tabPage != owner.SelectedTab)
            {
                if (tabPage.HotImage is not null)
                {
                    image = tabPage.HotImage;
                }
                else
                {
                    var imageList = owner.ImageList;
                    if (imageList is not null)
                    {
                        var actualIndex = tabPage.HotImageIndexHelper.ActualIndex;
                        // An out-of-range index yields no image rather than an exception, so a
                        // stale index in an image list is ignored.
                        if (actualIndex >= 0 && actualIndex < imageList.Images.Count)
                        {
                            image = imageList.Images[tabPage.HotImageIndexHelper.ActualIndex];
                        }
                    }
                }
            }

            if (image is null)
            {
                if (tabPage.Image is not null)
                {
                    image = tabPage.Image;
                }
                else
                {
                    var imageList = owner.ImageList;
                    if (imageList is not null)
                    {
                        var actualIndex = tabPage.ImageIndexHelper.ActualIndex;
                        if (actualIndex >= 0 && actualIndex < imageList.Images.Count)
                        {
                            image = imageList.Images[tabPage.ImageIndexHelper.ActualIndex];
                        }
                    }
                }
            }

            return image;
        }

        /// <summary>Paints the back of the tabs for the specified clipping area.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the background.</param>
        /// <param name="clientRectangle">The rectangle that represents where the background must be painted.</param>
        public virtual void PaintTabsBack(Graphics g, Rectangle clientRectangle)
        {
            var backColor = owner.BackColor;
            if (backColor != Color.Transparent)
            {
                using var brushBack = new SolidBrush(backColor);
                using var path = GetTabsBackPath(clientRectangle);
                g.FillPath(brushBack, path);
            }
        }

        /// <summary>
        /// Launcher for painting the background of the control. The specified space is the DisplayRectangle enlarged by the width of the border.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the background.</param>
        /// <param name="tabPage">The tab page that is behind the borders.</param>
        /// <param name="clientRectangle">The client rectangle where the background must be drawn.</param>
        public virtual void PaintTabPageBackground(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            var backColor = GetTabPageBackColor(tabPage, false);
            if (backColor == Color.Transparent)
            {
                return;
            }

            using var path = GetTabPagePath(clientRectangle);
            using var brushBack = new SolidBrush(backColor);
            g.FillPath(brushBack, path);
        }

        /// <summary>Positions the smallest <see cref="Size"/> relatively to the biggest.</summary>
        /// <param name="biggest">The big <see cref="Size"/>.</param>
        /// <param name="smallest">The small <see cref="Size"/>.</param>
        /// <param name="location">The point location of the small within the big.</param>
        protected static void Center(Size biggest, Size smallest, ref Point location)
        {
            if (biggest.Width != smallest.Width)
            {
                // Odd differences round down, so a 13-pixel image in a 16-pixel box is placed 1
                // pixel in, not 2.
                var xMargin = (biggest.Width - smallest.Width) / 2;
                location.X += xMargin;
            }
            if (biggest.Height != smallest.Height)
            {
                var yMargin = (biggest.Height - smallest.Height) / 2;
                location.Y += yMargin;
            }
        }

        #endregion

        #region Painters

        /// <summary>Paints the background of the tab page.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint <paramref name="tabPage"/>.</param>
        /// <param name="tabPage">The tab page background that must be painted.</param>
        protected virtual void PaintTabPageBackground(Graphics g, XTabPage tabPage)
        {
            var rect = owner.DisplayRectangle;
            // The page background reaches under the border by the pen width so no gap shows
            // between fill and border.
            rect.Inflate((int)owner.BorderPen.Width, (int)owner.BorderPen.Width);
            PaintTabPageBackground(g, tabPage, rect);
        }

        /// <summary>Paints the borders of the tab page.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the borders.</param>
        protected virtual void PaintTabPageBorders(Graphics g)
        {
            using var path = GetTabPagePath();
            g.DrawPath(owner.BorderPen, path);
        }

        /// <summary>Paints the background of the tabs.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tabs.</param>
        protected void PaintTabsBack(Graphics g)
        {
            var clientRectangle = owner.ClientRectangle;
            // On Windows the row is grown by one pixel on the left, top and right, and one pixel
            // in height, so its fill also covers the edge pixels that anti-aliasing would leave
            // partly painted.
            if (XTabControl.IsRunningOnWindows)
            {
                clientRectangle.X--;
                clientRectangle.Y--;
                clientRectangle.Width++;
                clientRectangle.Height = owner.OverallTabHeight + 1;
            }
            else
            {
                clientRectangle.Width--;
                clientRectangle.Height = owner.OverallTabHeight;
            }
            PaintTabsBack(g, clientRectangle);
        }

        /// <summary>Paints the background of the tabs.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tabs.</param>
        /// <param name="clipRectangle">The clipping area to paint the tabs.</param>
        /// <param name="selectedTab">The selected tab. It is painted separately for a shadow reason.</param>
        protected virtual void PaintTabs(Graphics g, Rectangle clipRectangle, XTabPage selectedTab)
        {
            foreach (XTabPage tabPage in Owner.Controls)
            {
                // Only tabs that meet the invalidated area are repainted; the selected tab is left
                // out here because the caller paints it last.
                if (tabPage != selectedTab && clipRectangle.IntersectsWith(tabPage.TabInfo.ClientRectangle))
                {
                    PaintTab(g, tabPage);
                }
            }
        }

        /// <summary>Paints a specific <see cref="XTabPage"/>.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tab.</param>
        /// <param name="tabPage">The specific tab page to paint.</param>
        protected virtual void PaintTab(Graphics g, XTabPage tabPage)
        {
            if (!tabPage.TabInfo.Visible)
            {
                return;
            }

            // The content rectangle of a selected or hot tab is moved by its inflate; the same
            // shift is made in GetCloseButtonRectangle for the selected tab, so any change here
            // must be made there too.
            Rectangle clientRectangle = owner.GetTabClientRectangle(tabPage);
            if (tabPage == owner.SelectedTab)
            {
                clientRectangle.X += owner.SelectedTabInflate.Width;
                clientRectangle.Y += owner.SelectedTabInflate.Height / 2;
                clientRectangle.Width -= owner.SelectedTabInflate.Width;
                clientRectangle.Height += owner.SelectedTabInflate.Height / 2;
            }
            else if (tabPage == owner.HotTab)
            {
                clientRectangle.X += owner.HotTabInflate.Width;
                clientRectangle.Y += owner.HotTabInflate.Height / 2;
                clientRectangle.Width -= owner.HotTabInflate.Width;
                clientRectangle.Height += owner.HotTabInflate.Height / 2;
            }

            // The order gives the layers from bottom to top: fill, icon, text, right-hand images,
            // close button, and last the border so it stays visible over the content.
            PaintTabBackground(g, tabPage);
            PaintTabImage(g, tabPage, clientRectangle);
            PaintTabText(g, tabPage, clientRectangle);
            PaintTabRightImages(g, tabPage, clientRectangle);
            PaintTabCloseButton(g, tabPage, clientRectangle);
            PaintTabBorders(g, tabPage);
        }

        /// <summary>Paints the background of a tab.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tab.</param>
        /// <param name="tabPage">The tab page that owns the tab.</param>
        protected virtual void PaintTabBackground(Graphics g, XTabPage tabPage)
        {
            var color = GetTabBackColor(tabPage, false);
            PaintTabBackground(g, tabPage, color);
        }

        /// <summary>Paints the background of a tab with a specific color.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tab.</param>
        /// <param name="tabPage">The tab page that owns the tab.</param>
        /// <param name="tabBackColor">The color of the background of the tab.</param>
        protected virtual void PaintTabBackground(Graphics g, XTabPage tabPage, Color tabBackColor)
        {
            if (tabBackColor == Color.Transparent)
            {
                return;
            }

            var oldSmoothing = g.SmoothingMode;
            // Smoothing is off during the fill so the tab edges stay hard and line up with the
            // border drawn over them, and the old mode is put back afterwards.
            g.SmoothingMode = SmoothingMode.None;
            using var path = GetTabPath(tabPage, true);
            if (tabBackColor != Color.Transparent)
            {
                using var brush = new SolidBrush(tabBackColor);
                g.FillPath(brush, path);
            }

            // The hot colour is filled on top of the tab colour, so a part-transparent hot colour
            // tints the tab instead of replacing it.
            if (owner.HotTabBackColor != Color.Transparent && tabPage == owner.HotTab && tabPage != owner.SelectedTab)
            {
                using var brush = new SolidBrush(owner.HotTabBackColor);
                g.FillPath(brush, path);
            }

            g.SmoothingMode = oldSmoothing;
        }

        /// <summary>Paints the image of the specific tab.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tab.</param>
        /// <param name="tabPage">The tab page that owns the tab.</param>
        /// <param name="clientRectangle">The rectangle to paint the image (client area of the tab).</param>
        protected virtual void PaintTabImage(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            var image = GetTabImage(tabPage);
            if (image is null)
            {
                return;
            }

            var xTabPageInfos = tabPage.TabInfo;
            var rectImage = new Rectangle(clientRectangle.X + xTabPageInfos.ImageRectangle.X, clientRectangle.Y + xTabPageInfos.ImageRectangle.Y, xTabPageInfos.ImageRectangle.Width, xTabPageInfos.ImageRectangle.Height);
            if (owner.Enabled && tabPage.Enabled)
            {
                g.DrawImage(image, rectImage);
            }
            else
            {
                // A thumbnail scaled to the image rectangle is made first because the disabled
                // draw takes only a position, not a size.
                using var img = image.GetThumbnailImage(rectImage.Width, rectImage.Height, null, IntPtr.Zero);
                ControlPaint.DrawImageDisabled(g, img, rectImage.X, rectImage.Y, owner.TabBackColor);
            }

        }

        /// <summary>Paints the text of the specific tab.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tab.</param>
        /// <param name="tabPage">The tab page that owns the tab.</param>
        /// <param name="clientRectangle">The rectangle to paint the text (client area of the tab).</param>
        protected virtual void PaintTabText(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            if (string.IsNullOrEmpty(tabPage.Text))
            {
                return;
            }

            // In design mode the mnemonic underline is always shown when mnemonics are used; this
            // changes the owner's shared string format.
            if (owner.UseMnemonic && owner.DesignMode)
            {
                owner.StringFormat.HotkeyPrefix = HotkeyPrefix.Show;
            }

            var xTabPageInfos = tabPage.TabInfo;

            // A text rectangle of zero width or height means the layout gave the text no room, so
            // nothing is drawn.
            if (xTabPageInfos.TextRectangle.Width == 0 || xTabPageInfos.TextRectangle.Height == 0)
            {
                return;
            }
            var rectText = new Rectangle(clientRectangle.X + xTabPageInfos.TextRectangle.X, clientRectangle.Y + xTabPageInfos.TextRectangle.Y, xTabPageInfos.TextRectangle.Width, xTabPageInfos.TextRectangle.Height);

            var textColor = GetTabForeColor(tabPage);
            var font = GetTabFont(tabPage);
            var indicatorRectangle = Rectangle.Empty;
            if (xTabPageInfos.TextIsWrapped && !string.IsNullOrEmpty(owner.WrappedTabTextIndicator))
            {
                var indicatorSize = g.MeasureString(owner.WrappedTabTextIndicator, font, PointF.Empty, owner.StringFormat);
                int fre2, fre4;
                if (XTabControl.IsRunningOnWindows)
                {
                    fre2 = 0;
                    fre4 = 3;
                }
                else
                {
                    fre2 = 2;
                    fre4 = 0;
                }
                // On Windows the text is narrowed by the indicator width minus 3 and the indicator
                // starts 4 pixels before the new right edge; elsewhere the text is narrowed by the
                // width minus 2 and the indicator starts 1 pixel before the right edge.
                rectText.Width -= (int)indicatorSize.Width - fre2 - fre4;
                indicatorRectangle = new Rectangle(rectText.Right - fre4 - 1, rectText.Y, (int)Math.Ceiling(indicatorSize.Width), rectText.Height);
            }

            if (owner.Enabled && tabPage.Enabled)
            {
                using var brushText = new SolidBrush(textColor);
                g.DrawString(tabPage.Text, font, brushText, rectText, owner.StringFormat);
                if (indicatorRectangle != Rectangle.Empty)
                {
                    g.DrawString(owner.WrappedTabTextIndicator, font, brushText, indicatorRectangle, owner.StringFormat);
                }
            }
            else
            {
                ControlPaint.DrawStringDisabled(g, tabPage.Text, font, SystemColors.ControlLight, rectText, owner.StringFormat);
                if (indicatorRectangle != Rectangle.Empty)
                {
                    ControlPaint.DrawStringDisabled(g, owner.WrappedTabTextIndicator, font, SystemColors.ControlLight, indicatorRectangle, owner.StringFormat);
                }
            }
        }

        /// <summary>Paints the image of the specific tab.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tab.</param>
        /// <param name="tabPage">The tab page that owns the tab.</param>
        /// <param name="clientRectangle">The rectangle to paint the image (client area of the tab).</param>
        protected virtual void PaintTabRightImages(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            var imageList = owner.RightImageList;
            if (imageList is null || tabPage.RightImageIndices is null || tabPage.RightImageIndices.Length == 0)
            {
                return;
            }

            var xTabPageInfos = tabPage.TabInfo;
            var width = imageList.ImageSize.Width;
            for (var i = 0; i < tabPage.RightImageIndices.Length; i++)
            {
                // The right-hand images are laid side by side at the list's image width from the
                // start of the right image rectangle; a bad index leaves its slot empty.
                var location = new Point(clientRectangle.X + xTabPageInfos.RightImageRectangle.X + width * i, clientRectangle.Y + xTabPageInfos.RightImageRectangle.Y);
                var index = tabPage.RightImageIndices[i];
                if (index >= 0 && index < imageList.Images.Count)
                {
                    var image = imageList.Images[index];
                    if (owner.Enabled && tabPage.Enabled)
                    {
                        g.DrawImage(image, location);
                    }
                    else
                    {
                        ControlPaint.DrawImageDisabled(g, image, location.X, location.Y, owner.TabBackColor);
                    }
                }
            }
        }

        /// <summary>Paints the close button of the specific tab.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the tab.</param>
        /// <param name="tabPage">The tab page that owns the tab.</param>
        /// <param name="clientRectangle">The rectangle to paint the image (client area of the tab).</param>
        protected virtual void PaintTabCloseButton(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            if (!owner.CloseButtonIsVisible(tabPage))
            {
                return;
            }

            var xTabPageInfos = tabPage.TabInfo;
            if (xTabPageInfos.CloseButtonRectangle.Width == 0 || xTabPageInfos.CloseButtonRectangle.Height == 0)
            {
                return;
            }
            var rectCloseButton = new Rectangle(clientRectangle.X + xTabPageInfos.CloseButtonRectangle.X, clientRectangle.Y + xTabPageInfos.CloseButtonRectangle.Y, xTabPageInfos.CloseButtonRectangle.Width, xTabPageInfos.CloseButtonRectangle.Height);

            var location = rectCloseButton.Location;
            var painted = false;
            // Hot, pressed and selected-tab images are used only for an enabled tab outside design
            // mode; otherwise the plain close image is drawn.
            if (owner.Enabled && tabPage.Enabled && !owner.DesignMode)
            {
                // The hot image is used only when the button is not pressed; while it is pressed
                // the pressed image is used, and the plain image if that one is missing.
                if (tabPage == owner.HightlightedCloseButton && owner.CloseButtonHotImage is not null && !owner.CloseButtonIsPressed)
                {
                    Center(rectCloseButton.Size, owner.CloseButtonHotImage.Size, ref location);
                    g.DrawImage(owner.CloseButtonHotImage, location);
                    painted = true;
                }
                else if (tabPage == owner.HightlightedCloseButton && owner.CloseButtonPressedImage is not null)
                {
                    Center(rectCloseButton.Size, owner.CloseButtonPressedImage.Size, ref location);
                    g.DrawImage(owner.CloseButtonPressedImage, location);
                    painted = true;
                }
                else if (tabPage == owner.SelectedTab && owner.CloseButtonImageForSelectedTab is not null)
                {
                    Center(rectCloseButton.Size, owner.CloseButtonImageForSelectedTab.Size, ref location);
                    g.DrawImage(owner.CloseButtonImageForSelectedTab, location);
                    painted = true;
                }
            }

            // The plain image is the fallback whenever no state image was drawn; with no plain
            // image nothing is drawn.
            if (!painted && owner.CloseButtonImage is not null)
            {
                Center(rectCloseButton.Size, owner.CloseButtonImage.Size, ref location);
                g.DrawImage(owner.CloseButtonImage, location);
            }
        }

        /// <summary>Paints the border of the specific tab.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the borders.</param>
        /// <param name="tabPage">The tab page that owns the borders.</param>
        protected virtual void PaintTabBorders(Graphics g, XTabPage tabPage)
        {
            PaintTabBorders(g, tabPage, Color.FromArgb(70, Color.White));
        }

        /// <summary>Paints the border of the specific tab.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the borders.</param>
        /// <param name="tabPage">The tab page that owns the borders.</param>
        /// <param name="shadowColor">The color of the inner shadow.</param>
        protected virtual void PaintTabBorders(Graphics g, XTabPage tabPage, Color shadowColor)
        {
            using var path = GetTabPath(tabPage, false);
            // Only unselected tabs are closed, so they get a line along the bottom; the selected
            // tab stays open at the bottom and merges with the page area under it.
            if (tabPage != owner.SelectedTab)
            {
                path.CloseFigure();
            }

            g.DrawPath(owner.BorderPen, path);

            if (shadowColor != Color.Transparent)
            {
                using var shadowPen = new Pen(shadowColor);
                // The shadow uses the layout rectangle shrunk by one pixel and one pixel taller,
                // so it lies just inside the outline and still reaches the bottom edge.
                var clientRectangle = tabPage.TabInfo.ClientRectangle;
                clientRectangle.Inflate(-1, -1);
                clientRectangle.Height++;
                using var pathShadow = GetTabPath(clientRectangle, owner.SelectedTab == tabPage, owner.HotTab == tabPage, false);
                g.DrawPath(shadowPen, pathShadow);
            }
        }

        /// <summary>Paints the enabled scroll buttons.</summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        protected virtual void PaintScrollButtons(PaintEventArgs e)
        {
            // Nothing is painted while the first visible tab is itself hidden by the layout, even
            // if the buttons have bounds.
            if (!owner.FirstVisibleTab.TabInfo.Visible)
            {
                return;
            }

            var scroll = owner.ScrollButton;
            var leftHot = scroll.ButtonsState == XScrollButtonState.LeftButtonIsHot;
            var rightHot = scroll.ButtonsState == XScrollButtonState.RightButtonIsHot;

            // When the left button is hot it is painted after the right one, so its outline lies
            // on top where the two buttons share an edge; otherwise the right button is painted
            // last.
            if (leftHot)
            {
                if (e.ClipRectangle.IntersectsWith(scroll.ScrollRightButtonClientRectangle))
                {
                    PaintScrollButton(e.Graphics, XScrollButton.Right, rightHot);
                }
                if (e.ClipRectangle.IntersectsWith(scroll.ScrollLeftButtonClientRectangle))
                {
                    PaintScrollButton(e.Graphics, XScrollButton.Left, leftHot);
                }
            }
            else
            {
                if (e.ClipRectangle.IntersectsWith(scroll.ScrollLeftButtonClientRectangle))
                {
                    PaintScrollButton(e.Graphics, XScrollButton.Left, leftHot);
                }
                if (e.ClipRectangle.IntersectsWith(scroll.ScrollRightButtonClientRectangle))
                {
                    PaintScrollButton(e.Graphics, XScrollButton.Right, rightHot);
                }
            }
        }

        /// <summary>Paints a specific <see cref="XScrollButton"/>.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the scroll button.</param>
        /// <param name="button">The <see cref="XScrollButton"/> to paint.</param>
        /// <param name="hot">Indicates whether the button has the mouse inside.</param>
        protected virtual void PaintScrollButton(Graphics g, XScrollButton button, bool hot)
        {
			// The caller passes the hot state only for the button under the mouse; a disabled
			// button still gets its border and, when hot, the hot overlay, but its arrow is drawn
			// in gray text colour.
			var control = Owner;
			// In design mode the buttons are painted as enabled even when the control itself is
			// disabled, so the designer shows their normal look.
			var enabled = control.Enabled || control.DesignMode;
			var scroll = control.ScrollButton;

			Rectangle clientRect;
            switch (button)
			{
				case XScrollButton.Left:
					enabled &= scroll.ScrollLeftButtonEnabled;
					clientRect = scroll.ScrollLeftButtonClientRectangle;
					break;
				case XScrollButton.Right:
					enabled &= scroll.ScrollRightButtonEnabled;
					clientRect = scroll.ScrollRightButtonClientRectangle;
					break;
				default:
					return; // Nothing to do
			}

			// A transparent scroll button back colour falls back to the tab back colour.
			var backColor = control.ScrollButtonBackColor == Color.Transparent ? control.TabBackColor : control.ScrollButtonBackColor;
			Color foreColor;
			if (enabled)
			{
				foreColor = control.ForeColor;
			}
			else
			{
				foreColor = SystemColors.GrayText;
			}

            PaintScrollButton(g, button, hot, clientRect, backColor, foreColor);
        }

        /// <summary>Paints a specific <see cref="XScrollButton"/>.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the scroll button.</param>
        /// <param name="button">The <see cref="XScrollButton"/> to paint.</param>
        /// <param name="hot">Indicates whether the button has the mouse inside.</param>
        /// <param name="clientRect">The rectangle that bounds the scroll button.</param>
        /// <param name="backColor">The background color of the button.</param>
        /// <param name="foreColor">The text color of the button.</param>
        protected virtual void PaintScrollButton(Graphics g, XScrollButton button, bool hot, Rectangle clientRect, Color backColor, Color foreColor)
        {
            var control = Owner;
            var scroll = control.ScrollButton;
            if (backColor != Color.Transparent)
            {
                using var brushBack = new SolidBrush(backColor);
                g.FillRectangle(brushBack, clientRect);
                if (scroll.ScrollButtonShadowPen is not null)
                {
                    PaintScrollButtonShadow(g, button, clientRect);
                }
            }

            PaintScrollButtonPicture(g, button, clientRect, foreColor);
            // The border is drawn after the arrow and before the hot overlay, so a
            // part-transparent hot fill tints both.
            g.DrawRectangle(control.BorderPen, clientRect);

            if (hot)
            {
				if (control.HotTabBackColor != Color.Transparent)
				{
					using var hotBackgroundBrush = new SolidBrush(control.HotTabBackColor);
					g.FillRectangle(hotBackgroundBrush, clientRect);
				}
				if (control.HotTabForeColor != Color.Transparent)
				{
					// The hot arrow and border are drawn again at alpha 100 over the hot fill so
					// they stay visible under it.
					foreColor = Color.FromArgb(100, control.HotTabForeColor);
					PaintScrollButtonPicture(g, button, clientRect, foreColor);
					using var pen = new Pen(foreColor);
					g.DrawRectangle(pen, clientRect);
				}
            }
        }

        /// <summary>Paints the shadow of a specific <see cref="XScrollButton"/>.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the scroll button.</param>
        /// <param name="button">The <see cref="XScrollButton"/> to paint.</param>
        /// <param name="clientRect">The rectangle that bounds the scroll button.</param>
        protected virtual void PaintScrollButtonShadow(Graphics g, XScrollButton button, Rectangle clientRect)
        {
            var scroll = owner.ScrollButton;
            var pen = scroll.ScrollButtonShadowPen;
            var rect = clientRect;
            var pad = scroll.ShadowSize;
            // The inner shadow is drawn inset by the shadow size; the outer one is drawn the same
            // amount outside.
            rect.Inflate(-pad, -pad);
            g.DrawRectangle(pen, rect);

            // When both buttons sit on the right, the outer shadow goes around both together as
            // one block, not around each button.
            if (owner.ScrollButton.ButtonType == XTabScrollButtonType.BothOnTheRight)
            {
                var clientRectLeft = scroll.ScrollLeftButtonClientRectangle;
                rect = new Rectangle(clientRectLeft.Left, clientRectLeft.Top, scroll.ScrollRightButtonClientRectangle.Right - clientRectLeft.Left, clientRectLeft.Height);
            }
            else
            {
                rect = clientRect;
            }

            rect.Inflate(pad, pad);
            g.DrawRectangle(pen, rect);
        }

        /// <summary>Paints the triangle of a specific <see cref="XScrollButton"/>.</summary>
        /// <param name="g">The <see cref="Graphics"/> used to paint the scroll button.</param>
        /// <param name="button">The <see cref="XScrollButton"/> to paint.</param>
        /// <param name="clientRect">The rectangle that bounds the scroll button.</param>
        /// <param name="color">The color of the triangle.</param>
        protected virtual void PaintScrollButtonPicture(Graphics g, XScrollButton button, Rectangle clientRect, Color color)
        {
            var scroll = owner.ScrollButton;

            // The arrow is a triangle centred in the button; Offsetx sets its half-width and
            // Offsety its half-height, and the tip points toward the scroll direction.
            var centerx = clientRect.Left + (clientRect.Right - clientRect.Left) / 2;
            var centery = clientRect.Top + (clientRect.Bottom - clientRect.Top) / 2;
            var vertices = new Point[3];
            switch (button)
            {
                case XScrollButton.Left:
                    vertices[0] = new Point(centerx + scroll.Offsetx, centery - scroll.Offsety);
                    vertices[1] = new Point(centerx + scroll.Offsetx, centery + scroll.Offsety);
                    vertices[2] = new Point(centerx - scroll.Offsetx, centery);
                    break;
                case XScrollButton.Right:
                    vertices[0] = new Point(centerx - scroll.Offsetx, centery - scroll.Offsety);
                    vertices[1] = new Point(centerx - scroll.Offsetx, centery + scroll.Offsety);
                    vertices[2] = new Point(centerx + scroll.Offsetx, centery);
                    break;
                default:
                    return;
            }

            using var brushArow = new SolidBrush(color);
            g.FillPolygon(brushArow, vertices);
        }
        #endregion
        #endregion
    }
}
