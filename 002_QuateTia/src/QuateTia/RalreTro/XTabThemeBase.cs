using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Drawing.Text;
using System.Drawing.Imaging;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Represents a base class for the <see cref="XTabControl"/>'s visual representation.
    /// </summary>
    public class XTabThemeBase
    {
        
        #region Design

        #region Fields

        static readonly Image closeButtonImage;
        static readonly Image closeButtonHotImage;
        static readonly Image closeButtonPressedImage;

        XTabControl owner;

        #endregion
        
        #region Operations

        /// <summary>
        /// The three close-button images are decoded once per process and shared by every theme and
        /// control, because the default-image properties hand out these same instances.
        /// </summary>
        static XTabThemeBase()
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String("\r\n\t\t\t\tiVBORw0KGgoAAAANSUhEUgAAAA0AAAANCAYAAABy6+R8AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8\r\n\t\t\t\tYQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAIFJREFUKFNjYACC\r\n\t\t\t\tKQvXsIHowQ2cgc7rg2I9qFNBdB0QFwIxTAzDFxxAkflArAqVAfEjQOz+4/8Y8fkZpAGkUQimARxYJ/Fr\r\n\t\t\t\tAqkBORXmLKIC1QLJ/SCNIAPwApDT0BWBAke1pqaacf7mY/woutnZOTKxOAlkK8i2OkYmpkhCNg4SeQA9\r\n\t\t\t\thxXanNUP+wAAAABJRU5ErkJggg==")))
            {
                using (Image image = Image.FromStream(stream)) closeButtonImage = new Bitmap(image);
            }

            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String("\r\n\t\t\t\tiVBORw0KGgoAAAANSUhEUgAAAA0AAAANCAYAAABy6+R8AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8\r\n\t\t\t\tYQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAIBJREFUKFNjYBgo\r\n\t\t\t\t0A20+DAQV0Ed4ACk1wHxHCDmwecokAKQYhiAGYDXIyATQbaBQAwpXvaDOgnZRoaJJ/4xEjIEZJsaIUXI\r\n\t\t\t\t8iBnSUIDgSh9INNhzgJpBgUE3FnzNx/D6sRsNKNBQQ6yFSsAhRoonkAY5hcQDYoCECbJf0T5iaAiAOv3\r\n\t\t\t\tEsJjUJBNAAAAAElFTkSuQmCC")))
            {
                using (Image image = Image.FromStream(stream)) closeButtonHotImage = new Bitmap(image);
            }

            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String("\r\n\t\t\t\tiVBORw0KGgoAAAANSUhEUgAAAA0AAAANCAYAAABy6+R8AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8\r\n\t\t\t\tYQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAH1JREFUKFNjYBgo\r\n\t\t\t\t0A20+DAQVyE5wAHIXgfEc4CYB5fDQJIghcgA2RCs+kCmgWyDgRhive0HdQ42W/GaAbINhNWItQnkJEko\r\n\t\t\t\tBgUCQQAyGTkgQAaAAoIRpHP+5mNgGh1kYxED2QayGQOAQg0UTyCM7A8QGxQgIEy0/wj6hygFAGjmEeLZ\r\n\t\t\t\tygdNAAAAAElFTkSuQmCC")))
            {
                using (Image image = Image.FromStream(stream)) closeButtonPressedImage = new Bitmap(image);
            }
        }
			

        /// <summary>
        /// Gets the <see cref="XTabControl"/> which owns this theme.
        /// </summary>
        public XTabControl Owner
        {
            get
            {
                return owner;
            }
            // Only the XTabControl side can attach or detach a theme. Assigning the same owner
            // again does nothing.
            protected internal set
            {
                if (owner == value)
                    return;

                // When the theme is detached, DisposeTheme runs while the old owner is still
                // assigned, so an override can still reach the control it is letting go of.
                if (value == null)
                {
                    DisposeTheme();
                }

                owner = value;
            }
        }

        #region Default properties

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.DefautScrollButtonType"/> property.
        /// </summary>
        public virtual XTabScrollButtonType DefaultScrollButtonType
        {
            get
            {
                return XTabScrollButtonType.BothOnTheRight;
            }
        }
        
        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.HotTabInflate"/> property.
        /// </summary>
        public virtual Size DefaultHotTabInflate
        {
            get
            {
                return new Size(0, 0);
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.SelectedTabInflate"/> property.
        /// </summary>
        public virtual Size DefaultSelectedTabInflate
        {
            get
            {
                // By default the selected tab grows 2 pixels outward and upward; GetTabPath
                // applies this.
                return new Size(2, 2);
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.SpaceBetweenTabs"/> property.
        /// </summary>
        public virtual int DefaultSpaceBetweenTabs
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.TabForeColor"/> property.
        /// </summary>
        public virtual Color DefaultTabForeColor
        {
            get
            {
                // Transparent means "not set" throughout the colour lookups, so the tab fore
                // colour falls back to the owner's ancestors.
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.HotTabForeColor"/> property.
        /// </summary>
        public virtual Color DefaultHotTabForeColor
        {
            get
            {
                return Color.FromArgb(0x3f, 0x3f, 0x8a);
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.HotTabBackColor"/> property.
        /// </summary>
        public virtual Color DefaultHotTabBackColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.BackColor"/> property.
        /// </summary>
        public virtual Color DefaultBackColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.SelectedTabFont"/> property.
        /// </summary>
        public virtual Font DefaultSelectedTabFont
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.TabBackColor"/> property.
        /// </summary>
        public virtual Color DefaultTabBackColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.SelectedTabBackColor"/> property.
        /// </summary>
        public virtual Color DefaultSelectedTabBackColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.SelectedTabForeColor"/> property.
        /// </summary>
        public virtual Color DefaultSelectedTabForeColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.TabPageBackColor"/> property.
        /// </summary>
        public virtual Color DefaultTabPageBackColor
        {
            get
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.ForeColor"/> property.
        /// </summary>
        public virtual Color DefaultForeColor
        {
            get
            {
                // This needs an owner. The form's ForeColor is followed when the control is on a
                // form; otherwise the result is Transparent.
                Form form = owner.FindForm();
                if (form != null)
                {
                    return form.ForeColor;
                }

                return Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.BorderColor"/> property.
        /// </summary>
        public virtual Color DefaultBorderColor
        {
            get
            {
                return Color.FromArgb(127, 127, 127);
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.BorderRadius"/> property.
        /// </summary>
        public virtual int DefaultBorderRadius
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.BorderTabTopRadius"/> property.
        /// </summary>
        public virtual int DefaultBorderTabTopRadius
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.PanelsDefaultTitleBarBackColor"/> property.
        /// </summary>
        public virtual Color DefaultPanelsDefaultTitleBarBackColor
        {
            get
            {
                return Color.LightBlue;
            }
        }


        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.PanelsDefaultTitleBarForeColor"/> property.
        /// </summary>
        public virtual Color DefaultPanelsDefaultTitleBarForeColor
        {
            get
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.TabPadding"/> property.
        /// </summary>
        public virtual Padding DefaultTabPadding
        {
            get
            {
                return new Padding(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.TabMargin"/> property.
        /// </summary>
        public virtual Point DefaultTabMargin
        {
            get
            {
                return new Point(6, 3);
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.TabMaxTextWidth"/> property.
        /// </summary>
        public virtual int DefaultTabMaxTextWidth
        {
            get
            {
                return 250;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.CloseButtonImage"/> property.
        /// </summary>
        public virtual Image DefaultCloseButtonImage
        {
            get
            {
                return closeButtonImage;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.CloseButtonImageForSelectedTab"/> property.
        /// </summary>
        public virtual Image DefaultCloseButtonImageForSelectedTab
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.CloseButtonHotImage"/> property.
        /// </summary>
        public virtual Image DefaultCloseButtonHotImage
        {
            get
            {
                return closeButtonHotImage;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.CloseButtonPressedImage"/> property.
        /// </summary>
        public virtual Image DefaultCloseButtonPressedImage
        {
            get
            {
                return closeButtonPressedImage;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.CloseButtonPositions"/> property.
        /// </summary>
        public virtual XTabCloseButtonPositions DefaultCloseButtonPositions
        {
            get
            {
                return XTabCloseButtonPositions.InTabs;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.NewTabButtonVisible"/> property.
        /// </summary>
        public virtual bool DefaultNewTabButtonVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.NewTabButtonWidth"/> property.
        /// </summary>
        public virtual int DefaultNewTabButtonWidth
        {
            get
            {
                return 30;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.NewTabButtonImage"/> property.
        /// </summary>
        public virtual Image DefaultNewTabButtonImage
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.NewTabButtonHotImage"/> property.
        /// </summary>
        public virtual Image DefaultNewTabButtonHotImage
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.MinItemSize"/> property.
        /// </summary>
        public virtual Size DefaultMinItemSize
        {
            get
            {
                return new Size(25, 16);
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.SizeMode"/> property.
        /// </summary>
        public virtual TabSizeMode DefaultSizeMode
        {
            get
            {
                return TabSizeMode.Normal;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.Multiline"/> property.
        /// </summary>
        public virtual bool DefaultMultiline
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.ItemSize"/> property.
        /// </summary>
        public virtual Size DefaultItemSize
        {
            get
            {
                return new Size(58, 19);
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.CloseButtonVisibleType"/> property.
        /// </summary>
        public virtual XTabCloseButtonVisibleType DefaultCloseButtonVisibleType
        {
            get
            {
                return XTabCloseButtonVisibleType.Never;
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabControl"/>'s default value for the <see cref="XTabControl.ScrollButtonBackColor"/> property.
        /// </summary>
        public virtual Color DefaultScrollButtonBackColor
        {
            get
            {
                return Color.Transparent;
            }
        }

        #endregion
        #endregion
        #endregion
        #region Theming

        #region Operations
        
        
        /// <summary>
        /// Disposes the theme.
        /// </summary>
        public virtual void DisposeTheme()
        {

        }

        /// <summary>
        /// Gets the path of the tab page relative to the active or inactive window frame.
        /// </summary>
        /// <returns>A <see cref="GraphicsPath"/> object that represents the tab page's outline.</returns>
        public GraphicsPath GetTabPagePath()
        {
            // The page outline is based on the border display rectangle, not the full client area.
            Rectangle clientRectangle = owner.BordersDisplayRectangle;
            return GetTabPagePath(clientRectangle);
        }

        /// <summary>
        /// Gets the path of the tab page relative to the active or inactive window frame.
        /// </summary>
        /// <param name="clientRectangle">The bounds of the tab page.</param>
        /// <returns>A <see cref="GraphicsPath"/> object that represents the tab page's outline.</returns>
        public virtual GraphicsPath GetTabPagePath(Rectangle clientRectangle)
        {
            GraphicsPath path;

            int borderRadius = owner.BorderRadius;

            // Shrinking by one pixel keeps the right and bottom border inside the control.
            // Example: width 100 puts Right at 99, the last visible column, instead of 100.
            clientRectangle.Width--;
            clientRectangle.Height--;

            path = new GraphicsPath();
            // A radius below 2 cannot make a visible arc, so a plain rectangle is used.
            if (borderRadius < 2)
            {
                path.AddRectangle(clientRectangle);
                return path;
            }
                
            else
            {
                Padding padding = owner.TabPadding;
                // When tabs exist and the left tab padding is smaller than the radius, the first
                // tab sits over the top-left corner. That corner is made square so the tab meets
                // the page border.
                if (padding.Left < borderRadius && owner.TabPages.CountAll > 0)
                {
                    path.AddLine(clientRectangle.Left, clientRectangle.Top + borderRadius, clientRectangle.Left, clientRectangle.Top);
                    path.AddLine(clientRectangle.Left, clientRectangle.Top, clientRectangle.Left + borderRadius, clientRectangle.Top);
                }
                else
                    path.AddArc(clientRectangle.Left, clientRectangle.Top, borderRadius, borderRadius, 180, 90);

                path.AddArc(clientRectangle.Right - borderRadius, clientRectangle.Top, borderRadius, borderRadius, 270, 90);
                // The bottom-right arc is one pixel larger and shifted up-left by one, which keeps
                // it inside the shrunken rectangle.
                path.AddArc(clientRectangle.Right - borderRadius - 1, clientRectangle.Bottom - borderRadius - 1, borderRadius + 1, borderRadius + 1, 0, 90);
                path.AddArc(clientRectangle.Left, clientRectangle.Bottom - borderRadius, borderRadius, borderRadius, 90, 90);
                path.CloseFigure();
            }
            return path;
        }

        /// <summary>
        /// Gets the path of the area behind all of the tabs.
        /// </summary>
        /// <returns>A <see cref="GraphicsPath"/> object that represents the outline of the tabs' background.</returns>
        public GraphicsPath GetTabsBackPath()
        {
            // The strip is as wide as the client area less one pixel, and exactly OverallTabHeight
            // tall.
            Rectangle clientRectangle = owner.ClientRectangle;
            clientRectangle.Width--;
            clientRectangle.Height = owner.OverallTabHeight;
            return GetTabsBackPath(clientRectangle);
        }

        /// <summary>
        /// Gets the path of the area behind all of the tabs.
        /// </summary>
        /// <param name="clientRectangle">The overall bounds of the tabs.</param>
        /// <returns>A <see cref="GraphicsPath"/> object that represents the outline of the tabs' background.</returns>
        public virtual GraphicsPath GetTabsBackPath(Rectangle clientRectangle)
        {
            GraphicsPath path;

            path = new GraphicsPath();
            // With no tab strip (height 0 or less) an empty path is returned, so callers can fill
            // or draw it without a check.
            if (clientRectangle.Height <= 0)
                return path;

            int borderRadius = Owner.BorderRadius;

            // Radius handling is the same as in GetTabPagePath: below 2 the strip is a rectangle.
            if (borderRadius < 2)
            {
                path.AddRectangle(clientRectangle);
            }
            else
            {
                Padding padding = owner.TabPadding;
                // This uses the same square-corner rule as the page path, applied to the
                // bottom-left of the strip where the first tab meets the page.
                if (padding.Left < borderRadius && owner.TabPages.CountAll > 0)
                {
                    path.AddLine(clientRectangle.Left, clientRectangle.Bottom + borderRadius, clientRectangle.Left, clientRectangle.Bottom);
                    path.AddLine(clientRectangle.Left, clientRectangle.Bottom, clientRectangle.Left + borderRadius, clientRectangle.Bottom);
                }
                else
                    path.AddArc(clientRectangle.Left, clientRectangle.Bottom, borderRadius, borderRadius, 180, 90);

                path.AddArc(clientRectangle.Right - borderRadius, clientRectangle.Bottom, borderRadius, borderRadius, 270, 90);
                // The right side and top are straight lines; only the bottom corners can be
                // rounded.
                path.AddLine(clientRectangle.Right, clientRectangle.Bottom, clientRectangle.Right, clientRectangle.Top);
                path.AddLine(clientRectangle.Right, clientRectangle.Top, clientRectangle.Left, clientRectangle.Top);
                path.CloseFigure();
            }

            return path;
        }


        /// <summary>
        /// Gets the path of a tab relative to the active or inactive window frame.
        /// </summary>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose path is returned.</param>
        /// <returns>A <see cref="GraphicsPath"/> object that represents the tab's outlines.</returns>
        public GraphicsPath GetTabPath(XTabPage tabPage)
        {
            return GetTabPath(tabPage, false);
        }

        /// <summary>
        /// Gets the path of a tab relative to the active or inactive window frame.
        /// </summary>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose path is returned.</param>
        /// <param name="forFilling"><B>true</B> if the path is intended to be used for filling the tab; <b>false</b> if the path is for outlines.</param>
        /// <returns>A <see cref="GraphicsPath"/> object that represents the tab's outlines.</returns>
        public GraphicsPath GetTabPath(XTabPage tabPage, bool forFilling)
        {
            // The selected state takes precedence over the hot state when the inflate size is
            // chosen in the overload below.
            bool selectedTab = tabPage == owner.SelectedTab;
            bool hotTab = tabPage == owner.HotTab;
            return GetTabPath(tabPage.TabInfo.ClientRectangle, selectedTab, hotTab, forFilling);
        }

        /// <summary>
        /// Gets the path of a tab relative to the active or inactive window frame.
        /// </summary>
        /// <param name="clientRectangle">The <see cref="Rectangle"/> which bounds are needed for calculating the tab's outline.</param>
        /// <param name="selectedTab"><b>true</b> if the requested tab is selected tab; otherwise <b>false</b>.</param>
        /// <param name="hotTab"><b>true</b> if the requested tab is the hot tab; otherwise <b>false</b>.</param>
        /// <param name="forFilling"><B>true</B> if the path is intended to be used for filling the tab; <b>false</b> if the path is for outlines.</param>
        /// <returns>A <see cref="GraphicsPath"/> object that represents the tab's outlines.</returns>
        public GraphicsPath GetTabPath(Rectangle clientRectangle, bool selectedTab, bool hotTab, bool forFilling)
        {
            return GetTabPath(clientRectangle, selectedTab, hotTab, forFilling, owner.BorderRadius, owner.BorderTabTopRadius);
        }

        /// <summary>
        /// Gets the path of a tab relative to the active or inactive window frame.
        /// </summary>
        /// <param name="clientRectangle">The <see cref="Rectangle"/> which bounds are needed for calculating the tab's outline.</param>
        /// <param name="selectedTab"><b>true</b> if the requested tab is selected tab; otherwise <b>false</b>.</param>
        /// <param name="hotTab"><b>true</b> if the requested tab is the hot tab; otherwise <b>false</b>.</param>
        /// <param name="forFilling"><B>true</B> if the path is intended to be used for filling the tab; <b>false</b> if the path is for outlines.</param>
        /// <param name="radius">The radius in pixels of the tab's sides.</param>
        /// <param name="topTabRadius">The radius in pixels of the tab's corners.</param>
        /// <returns>A <see cref="GraphicsPath"/> object that represents the tab's outlines.</returns>
        public virtual GraphicsPath GetTabPath(Rectangle clientRectangle, bool selectedTab, bool hotTab, bool forFilling, int radius, int topTabRadius)
        {
            int xAdjustment = 0;
            int yAdjustment = 0;
            int isForFillingAdjustment = 0;

            if (selectedTab)
            {
                xAdjustment = Owner.SelectedTabInflate.Width;
                yAdjustment = Owner.SelectedTabInflate.Height;
            }
            else if (hotTab)
            {
                xAdjustment = Owner.HotTabInflate.Width;
                yAdjustment = Owner.HotTabInflate.Height;
            }

            // On Windows, a path used for filling extends one pixel further down than the outline
            // path, so the fill reaches the border line below the tab. Outline paths never get
            // this extra pixel.
            if (XTabControl.IsRunningOnWindows && forFilling)
                isForFillingAdjustment = 1;

            GraphicsPath path = new GraphicsPath();
            // A tab that starts closer to the left edge than the side radius gets a straight left
            // side instead of the outward arc. That arc would begin at Left - radius, outside the
            // control.
            if(clientRectangle.X < radius)
            {
                // The line runs up from the bottom to whichever is higher: radius above the
                // bottom, or the absolute value of Top minus topTabRadius. Example: Bottom 20,
                // radius 4, Top 2, topTabRadius 4 gives min(16, 2) = 2.
                path.AddLine(
                    clientRectangle.Left - xAdjustment,
                    clientRectangle.Bottom + isForFillingAdjustment,
                    clientRectangle.Left - xAdjustment,
                    Math.Min(
                        clientRectangle.Bottom + isForFillingAdjustment - radius,
                        Math.Abs(clientRectangle.Top - topTabRadius)
                            )
                    );
            }
            else
            {
                // The negative sweep turns the bottom-left corner outward, flaring the tab into
                // the page border. The arc's box sits radius pixels to the left of the tab.
                path.AddArc(clientRectangle.Left - xAdjustment - radius, clientRectangle.Bottom - radius + isForFillingAdjustment, radius, radius, 90, -90);
            }
            // The top corners move up and out by the inflate size, so a selected or hot tab looks
            // larger than its layout rectangle.
            path.AddArc(clientRectangle.Left - xAdjustment, clientRectangle.Top - yAdjustment, topTabRadius, topTabRadius, 180, 90);
            path.AddArc(clientRectangle.Right + xAdjustment - topTabRadius, clientRectangle.Top - yAdjustment, topTabRadius, topTabRadius, 270, 90);
            // This mirrors the bottom-left flare on the right. The figure is left open so that a
            // selected tab's outline has no bottom edge.
            path.AddArc(clientRectangle.Right + xAdjustment, clientRectangle.Bottom - radius + isForFillingAdjustment, radius, radius, -180, -90);
            return path;
        }

        /// <summary>
        /// Gets the bounds of the tab page's client area.
        /// </summary>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose client area's bounds are returned.</param>
        /// <param name="forFilling"><B>true</B> if the path is intended to be used for filling the tab; <b>false</b> if the path is for outlines.</param>
        /// <returns>The bounds of the tab page's client area.</returns>
        public virtual Rectangle GetClientRectangle(XTabPage tabPage, bool forFilling)
        {
            Rectangle clientRectangle = tabPage.TabInfo.ClientRectangle;

            // Inflate grows every side, and then the height is reduced again so only the top rises
            // and the bottom stays on the page border. Example: (10,5,50,20) inflated by (2,2)
            // becomes (8,3,54,24). Height 22 then keeps the bottom at 25.
            if (tabPage == owner.SelectedTab)
            {
                clientRectangle.Inflate(Owner.SelectedTabInflate);
                clientRectangle.Height -= Owner.SelectedTabInflate.Height;
            }

            // For filling, one extra pixel of height matches the fill overlap used in GetTabPath.
            if (forFilling)
                clientRectangle.Height++;

            return clientRectangle;
        }

        /// <summary>
        /// Gets the bounds of the close button that's positioned within the tab page's client area.
        /// </summary>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose client area's the close button is positioned within.</param>
        /// <returns>The bounds of the close button that's positioned within the tab page's client area.</returns>
        public virtual Rectangle GetCloseButtonRectangle(XTabPage tabPage)
        {
            XTabControl tabControl = owner;
            Rectangle rectangle = tabControl.GetTabClientRectangle(tabPage);

            // For the selected tab, the base rectangle shifts by the inflate size, the same way
            // PaintTab shifts it. This keeps the hit rectangle on the painted button. Example:
            // inflate (2,2) moves X by 2 and Y by 1.
            if (tabPage == tabControl.SelectedTab)
            {
                rectangle.X += tabControl.SelectedTabInflate.Width;
                rectangle.Width -= tabControl.SelectedTabInflate.Width;
                rectangle.Y += tabControl.SelectedTabInflate.Height / 2;
                rectangle.Height += tabControl.SelectedTabInflate.Height / 2;
            }

            Rectangle closeButtonRect = tabPage.TabInfo.CloseButtonRectangle;

            // The close button rectangle stored in the tab info is relative to the tab, so it is
            // translated by the tab's origin.
            return new Rectangle(rectangle.X + closeButtonRect.X, rectangle.Y + closeButtonRect.Y, closeButtonRect.Width, closeButtonRect.Height);
        }
        #endregion

        #region Rendering


        /// <summary>
        /// Renders the <see cref="XTabControl"/>'s representation.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the required graphics information.</param>
        public virtual void PaintContent(PaintEventArgs e)
        {
            // Nothing is painted for a disposed, uncreated or hidden control, or one with zero
            // width or height.
            if (owner.IsDisposed || !owner.Created || !owner.Visible || owner.ClientRectangle.Width == 0 || owner.ClientRectangle.Height == 0)
                return;

            // Anti-aliasing is the default for everything painted below. Tab backgrounds switch it
            // off for their fill.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Graphics g = e.Graphics;
            XTabScrollButtonsBase scrollButton = owner.ScrollButton;
            XTabPage selectedTab = owner.SelectedTab;

            // The page background and border come first, so the tabs drawn afterwards overlap the
            // top border.
            PaintTabPageBackground(g, selectedTab);
            PaintTabPageBorders(g);

            // An OverallTabHeight of 0 means there is no tab strip, so tabs and scroll buttons are
            // skipped.
            if (owner.OverallTabHeight != 0)
            {
                PaintTabsBack(g);

                Rectangle scrollLeftButtonRect = Rectangle.Empty, scrollRightButtonRect = Rectangle.Empty;
                // On Windows, the scroll button areas are excluded from the clip so tabs that
                // scroll underneath them are not painted over them.
                if (owner.Overflow)
                {
                    scrollLeftButtonRect = scrollButton.ScrollLeftButtonBounds;
                    scrollRightButtonRect = scrollButton.ScrollRightButtonBounds;
                    if (XTabControl.IsRunningOnWindows)
                    {
                        g.ExcludeClip(scrollLeftButtonRect);
                        g.ExcludeClip(scrollRightButtonRect);
                    }
                }

                // PaintTabs skips the selected tab. It is painted last so its inflated outline
                // lies on top of its neighbours.
                PaintTabs(g, e.ClipRectangle, selectedTab);

                if (selectedTab != null)
                    PaintTab(g, selectedTab);

                // The clip is reset first, because the scroll buttons lie in the excluded areas.
                if (Owner.Overflow)
                {
                    g.ResetClip();
                    PaintScrollButtons(e);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="XTabPage.BackColor"/> of a tab page or <see cref="XTabControl.TabPageBackColor"/> if the tab page's one is not set.
        /// </summary>
        /// <param name="tabPage">The <see cref="XTabPage.BackColor"/>'s of which <see cref="XTabPage"/> is returned.</param>
        /// <param name="force"><b>true</b> to return the first ancestor's back color if <see cref="XTabControl.TabPageBackColor"/> is invisible; otherwise <b>false</b>.</param>
        /// <returns>The tab page's <see cref="XTabPage.BackColor"/> or here's <see cref="XTabControl.TabPageBackColor"/> if the tab page's one is not set; <b>Color.Transparent</b> ONLY when invisible and <see filename="force"/> is <b>false</b> or there are no more ancestors.</returns>
        public virtual Color GetTabPageBackColor(XTabPage tabPage, bool force)
        {
            // Lookup order: the page's BackColor, then the control's TabPageBackColor, then, with
            // force, the nearest ancestor whose BackColor is not Transparent. Transparent is
            // treated as "not set" at each step.
            Color color = Color.Transparent;

            if (tabPage != null)
                color = tabPage.BackColor;

            if (color == Color.Transparent)
                color = owner.TabPageBackColor;

            if (color == Color.Transparent && force)
            {
                Control parentControl = owner.Parent;

                // The walk stops at the first ancestor with a non-Transparent colour. Without one
                // it returns Transparent.
                while (parentControl != null && color == Color.Transparent)
                {
                    color = parentControl.BackColor;
                    parentControl = parentControl.Parent;
                }
            }

            return color;
        }

        /// <summary>
        /// Gets the <see cref="XTabPage.TabBackColor"/> of a tab page or <see cref="XTabControl.TabBackColor"/> if the tab page's one is not set.
        /// </summary>
        /// <param name="tabPage">The <see cref="XTabPage.TabBackColor"/>'s of which <see cref="XTabPage"/> is returned.</param>
        /// <param name="force"><b>true</b> to return the first ancestor's back color if <see cref="XTabControl.TabBackColor"/> is invisible; otherwise <b>false</b>.</param>
        /// <returns>The tab page's <see cref="XTabPage.TabBackColor"/> or here's <see cref="XTabControl.TabBackColor"/> if the tab page's one is not set; <b>Color.Transparent</b> ONLY when invisible and <see filename="force"/> is <b>false</b> or there are no more ancestors.</returns>
        public virtual Color GetTabBackColor(XTabPage tabPage, bool force)
        {
            Color color = Color.Transparent;

            // Lookup order: flash colour, the page's own tab colour, the selected-tab colour, the
            // hot-tab colour (not in design mode), the control's tab colour, and finally, with
            // force, an ancestor's BackColor.
            if (owner.IsTabFlashed(tabPage))
            {
                // While a tab is flashing, its flash colour overrides every other setting,
                // including selection.
                color = tabPage.FlashBackColor;
            }
            else if (tabPage.TabBackColor != Color.Transparent)
            {
                color = tabPage.TabBackColor;
            }
            else if ((tabPage == owner.SelectedTab) && (owner.SelectedTabBackColor != Color.Transparent))
            {
                color = owner.SelectedTabBackColor;
            }
            else
            {
                // Hot colours are ignored in design mode, so the designer shows the resting look.
                if (!owner.DesignMode && (tabPage == owner.HotTab) && (owner.HotTabBackColor != Color.Transparent))
                {
                    color = owner.HotTabBackColor;
                }
                else if (owner.TabBackColor != Color.Transparent)
                {
                    color = owner.TabBackColor;
                }
                else if (force)
                {
                    Control parentControl = owner.Parent;

                    while (parentControl != null && color == Color.Transparent)
                    {
                        color = parentControl.BackColor;
                        parentControl = parentControl.Parent;
                    }
                }
            }

            return color;
        }

        /// <summary>
        /// Gets the <see cref="XTabPage.TabForeColor"/> of a tab page or <see cref="XTabControl.TabForeColor"/> if the tab page's one is not set.
        /// </summary>
        /// <param name="tabPage">The <see cref="XTabPage.TabForeColor"/>'s of which <see cref="XTabPage"/> is returned.</param>
        /// <returns>The tab page's <see cref="XTabPage.TabForeColor"/> or here's <see cref="XTabControl.TabForeColor"/> if the tab page's one is not set; <b>Color.Transparent</b> ONLY when invisible and there are no more ancestors.</returns>
        public virtual Color GetTabForeColor(XTabPage tabPage)
        {
            Color color = Color.Transparent;

            // The hot fore colour beats even the page's own TabForeColor, but never applies to the
            // selected tab.
            if (tabPage == owner.HotTab && tabPage != owner.SelectedTab && owner.HotTabForeColor != Color.Transparent)
            {
                color = owner.HotTabForeColor;
            }
            else
            {
                if (tabPage.TabForeColor != Color.Transparent)
                {
                    color = tabPage.TabForeColor;
                }
                else if (tabPage == owner.SelectedTab && owner.SelectedTabForeColor != Color.Transparent)
                {
                    color = owner.SelectedTabForeColor;
                }
                else
                {
                    if (owner.TabForeColor != Color.Transparent)
                    {
                        color = owner.TabForeColor;
                    }
                    else
                    {
                        // Unlike the back-colour lookups, this ancestor walk always runs, so a set
                        // ancestor ForeColor always wins over Transparent.
                        Control parentControl = owner.Parent;

                        while (parentControl != null && color == Color.Transparent)
                        {
                            color = parentControl.ForeColor;
                            parentControl = parentControl.Parent;
                        }
                    }
                }
            }

            return color;
        }

        /// <summary>
        /// Gets the tab page <see cref="XTabPage.Font"/> of a tab page or <see cref="XTabControl.SelectedTabFont"/> if the tab page is the selected tab page.
        /// </summary>
        /// <returns>The tab page's <see cref="XTabPage.Font"/> or here's <see cref="XTabControl.SelectedTabFont"/> if the tab page is the selected tab page.</returns>
        public virtual Font GetTabFont(XTabPage tabPage)
        {
            Font font;

            // SelectedTabFont applies only to the selected tab. Every other tab, and the selected
            // tab when it is null, uses the control's Font.
            if (owner.SelectedTabFont != null && tabPage == owner.SelectedTab)
                font = owner.SelectedTabFont;
            else
                font = owner.Font;

            return font;
        }

        /// <summary>
        /// Gets the tab page's image.
        /// </summary>
        /// <param name="tabPage">The one of the <see cref="XTabPage"/> the <B>Image</B> is get of.</param>
        /// <returns>The tab page's image.</returns>
        public virtual Image GetTabImage(XTabPage tabPage)
        {
            Image image = null;

            // The hot image is used only outside design mode, on a hot tab that is not selected.
            // Without one, the normal image is used.
            if (owner.DesignMode == false && tabPage == owner.HotTab && tabPage != owner.SelectedTab)
            {
                if (tabPage.HotImage != null)
                    image = tabPage.HotImage;
                else
                {
                    ImageList imageList = owner.ImageList;
                    // Indices outside the ImageList range yield no image and do not throw, so the
                    // lookup falls through to the normal image or to none.
                    if (imageList != null)
                        if (tabPage.hotImageIndexer.Index >= 0 && tabPage.hotImageIndexer.Index < imageList.Images.Count)
                            image = imageList.Images[tabPage.hotImageIndexer.Index];
                }
            }

            if (image == null)
            {
                if (tabPage.Image != null)
                    image = tabPage.Image;
                else
                {
                    ImageList imageList = owner.ImageList;
                    if (imageList != null)
                        if (tabPage.imageIndexer.Index >= 0 && tabPage.imageIndexer.Index < imageList.Images.Count)
                            image = imageList.Images[tabPage.imageIndexer.Index];
                }
            }

            return image;
        }


        /// <summary>
        /// Paints the background behind all of the tabs.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="clientRectangle">The overall bounds of the tabs.</param>
        public virtual void PaintTabsBack(Graphics g, Rectangle clientRectangle)
        {
            // A Transparent BackColor leaves the tab strip unpainted.
            Color color = owner.BackColor;
            if (color != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(color);
                GraphicsPath path = GetTabsBackPath(clientRectangle);

                g.FillPath(brush, path);

                path.Dispose();
                brush.Dispose();
            }
        }

        /// <summary>
        /// Paints the tab page's background behind the tab page'c client area.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose client area the background is painted behind.</param>
        /// <param name="clientRectangle">The bounds of the tab page.</param>
        public virtual void PaintTabPageBackground(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            // A page background that resolves to Transparent is not filled, so ancestors show
            // through.
            Color color = GetTabPageBackColor(tabPage, false);
            if (color == Color.Transparent)
                return;

            GraphicsPath path = GetTabPagePath(clientRectangle);
            SolidBrush brush = new SolidBrush(color);

            g.FillPath(brush, path);

            brush.Dispose();
            path.Dispose();
        }
        #endregion
        #endregion
        #region Utilities

        /// <summary>
        /// Moves the coordinates of a small <see cref="Size"/> so that it would be positioned within another <see cref="Size"/> as if it were big one centered relatively to another one.
        /// </summary>
        /// <param name="biggest">The <see cref="Size"/> the <em>smallest</em> will be centered in.</param>
        /// <param name="smallest">The small <see cref="Size"/> that will be centered.</param>
        /// <param name="location">The location of the left upper corner of the smallest <see cref="Size"/>.</param>
        protected static void Center(Size biggest, Size smallest, ref Point location)
        {
            // Integer division drops the odd pixel. Example: 16 into 13 moves by 1. If the
            // "smallest" is actually larger, the adjustment is negative and the location moves up
            // or left.
            int xAdjustment;
            if (biggest.Width != smallest.Width)
            {
                xAdjustment = (biggest.Width - smallest.Width) / 2;
                location.X += xAdjustment;
            }

            if (biggest.Height != smallest.Height)
            {
                int yAdjustment = (biggest.Height - smallest.Height) / 2;
                location.Y += yAdjustment;
            }
        }

        /// <summary>
        /// Paints the tab page's background behind the tab page'c client area.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose client area the background is painted behind.</param>
        protected virtual void PaintTabPageBackground(Graphics g, XTabPage tabPage)
        {
            Rectangle clientRectangle = owner.DisplayRectangle;
            // The rectangle is inflated by the border pen width on each side, so the background
            // also fills under the page border.
            clientRectangle.Inflate((int)owner.BorderPen.Width, (int)owner.BorderPen.Width);

            PaintTabPageBackground(g, tabPage, clientRectangle);
        }

        /// <summary>
        /// Paints the borders of the tab page relative to the active or inactive window frame.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        protected virtual void PaintTabPageBorders(Graphics g)
        {
            GraphicsPath path = GetTabPagePath();
            // The page border is drawn with the control's shared BorderPen, which is not disposed
            // here.
            g.DrawPath(owner.BorderPen, path);
            path.Dispose();
        }

        /// <summary>
        /// Paints the background behind all of the tabs.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        protected void PaintTabsBack(Graphics g)
        {
            Rectangle clientRectangle = owner.ClientRectangle;
            // On Windows, the strip is pushed one pixel up and left and grown by one pixel, so the
            // fill covers the control's edge pixels. Example: client (0,0,200,…) with tab height
            // 24 becomes (-1,-1,201,25).
            if (XTabControl.IsRunningOnWindows)
            {
                clientRectangle.X--;
                clientRectangle.Width++;
                clientRectangle.Height = owner.OverallTabHeight + 1;
                clientRectangle.Y--;
            }
            else
            {
                // Elsewhere, the strip uses the same one-pixel-narrower rectangle as
                // GetTabsBackPath().
                clientRectangle.Width--;
                clientRectangle.Height = owner.OverallTabHeight;
            }

            PaintTabsBack(g, clientRectangle);
        }

        /// <summary>
        /// Renders the background and outlines of all tabs but for the selected one.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="clipRectangle">The bounds of the area in which tabs should be painted.</param>
        /// <param name="selectedTab"></param>
        protected virtual void PaintTabs(Graphics g, Rectangle clipRectangle, XTabPage selectedTab)
        {
            // Only tabs whose layout rectangle meets the invalidated area are repainted.
            foreach (XTabPage p in Owner.Controls)
                if (p != selectedTab && clipRectangle.IntersectsWith(p.TabInfo.ClientRectangle))
                    PaintTab(g, p);
        }

        /// <summary>
        /// Renders tab's representation.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> which represenattion is rendered.</param>
        protected virtual void PaintTab(Graphics g, XTabPage tabPage)
        {
            Rectangle clientRectangle;

            // Tabs that are scrolled out or hidden are not painted.
            if (!tabPage.TabInfo.Visible)
                return;

            clientRectangle = owner.GetTabClientRectangle(tabPage);

            // Content moves right by the full inflate width and down by half the inflate height,
            // matching GetCloseButtonRectangle. Example: inflate (2,2) gives X+2, Y+1, Width-2,
            // Height+1.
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

            // Order matters: the background is drawn first, the content on it, and the border last
            // so it lies over any overflow.
            PaintTabBackground(g, tabPage);
            PaintTabImage(g, tabPage, clientRectangle);
            PaintTabText(g, tabPage, clientRectangle);
            PaintTabRightImages(g, tabPage, clientRectangle);
            PaintTabCloseButton(g, tabPage, clientRectangle);
            PaintTabBorders(g, tabPage);
        }

        /// <summary>
        /// Renders the tab's background.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose background is rendered.</param>
        protected virtual void PaintTabBackground(Graphics g, XTabPage tabPage)
        {
            Color tabBackColor = GetTabBackColor(tabPage, false);
            PaintTabBackground(g, tabPage, tabBackColor);
        }

        /// <summary>
        /// Renders the tab's background.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose background is rendered.</param>
        /// <param name="tabBackColor">The <see cref="Color"/> of the tab's background.</param>
        protected virtual void PaintTabBackground(Graphics g, XTabPage tabPage, Color tabBackColor)
        {
            if (tabBackColor == Color.Transparent)
                return;

            // Anti-aliasing is turned off so the fill's edges land on whole pixels under the
            // border. The caller's mode is restored afterwards.
            SmoothingMode sm = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.None;
            GraphicsPath path = GetTabPath(tabPage, true);

            if (tabBackColor != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(tabBackColor);
                g.FillPath(brush, path);
                brush.Dispose();
            }

            // On a hot, unselected tab, the hot colour is filled a second time over the normal
            // fill, so a semi-transparent hot colour blends with it.
            if (owner.HotTabBackColor != Color.Transparent && tabPage == owner.HotTab && tabPage != owner.SelectedTab)
            {
                SolidBrush brush = new SolidBrush(owner.HotTabBackColor);
                g.FillPath(brush, path);
                brush.Dispose();
            }

            path.Dispose();

            g.SmoothingMode = sm;
        }

        /// <summary>
        /// Paints left tab image.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose image is rendered.</param>
        /// <param name="clientRectangle">The bounds of the tab page.</param>
        protected virtual void PaintTabImage(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            Image image = GetTabImage(tabPage);
            if (image == null)
                return;

            XTabInfo tabInfo = tabPage.TabInfo;
            Rectangle imageRect = new Rectangle(
                clientRectangle.X + tabInfo.ImageRectangle.X,
                clientRectangle.Y + tabInfo.ImageRectangle.Y, 
                tabInfo.ImageRectangle.Width, 
                tabInfo.ImageRectangle.Height);

            if (owner.Enabled && tabPage.Enabled)
                g.DrawImage(image, imageRect);
            else
            {
                // The image is first scaled to the target rectangle, because DrawImageDisabled
                // draws at the image's own size. The scaled copy is disposed after use.
                Image disabledImage = image.GetThumbnailImage(imageRect.Width, imageRect.Height, null, IntPtr.Zero);

                ControlPaint.DrawImageDisabled(
                    g,
                    disabledImage,
                    imageRect.X,
                    imageRect.Y,
                    owner.TabBackColor);

                disabledImage.Dispose();
            }
        }

        /// <summary>
        /// Renders the tab's text.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose text is rendered.</param>
        /// <param name="clientRectangle">The bounds of the tab page.</param>
        protected virtual void PaintTabText(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            // Empty text paints nothing.
            if (string.IsNullOrEmpty(tabPage.Text))
                return;

            // Shows the hotkey prefix when UseMnemonic is set and we're at design mode.
            if (owner.UseMnemonic && owner.DesignMode)
                owner.StringFormat.HotkeyPrefix = HotkeyPrefix.Show;

            XTabInfo tabInfo = tabPage.TabInfo;

            // Don't need if there's no text
            if (tabInfo.TextRectangle.Width == 0 || tabInfo.TextRectangle.Height == 0)
                return;

            Rectangle textRectangle = new Rectangle(
                clientRectangle.X + tabInfo.TextRectangle.X,
                clientRectangle.Y + tabInfo.TextRectangle.Y,
                tabInfo.TextRectangle.Width, 
                tabInfo.TextRectangle.Height);

            Color foreColor = GetTabForeColor(tabPage);
            Font font = GetTabFont(tabPage);

            Rectangle indicatorRectangle = Rectangle.Empty;
            // Wrapped text gets a trailing indicator. The text rectangle shrinks by the indicator
            // width less dx and dy. Example on Windows: a measured width of 12.6 gives 12 - 0 - 3
            // = 9 pixels less, and the indicator starts 4 pixels left of the new Right and is 13
            // wide.
            if (tabInfo.TextIsWrapped && !string.IsNullOrEmpty(owner.WrappedTabTextIndicator))
            {
                SizeF indicatorSize = g.MeasureString(owner.WrappedTabTextIndicator, font, new PointF(0, 0), owner.StringFormat);

                int dx = 0;
                int dy = 0;
                if (XTabControl.IsRunningOnWindows)
                    dy = 3;
                else
                    dx = 2;
                textRectangle.Width -= (int)indicatorSize.Width - dx - dy;
                indicatorRectangle = new Rectangle(textRectangle.Right - dy - 1, textRectangle.Y, (int)Math.Ceiling(indicatorSize.Width), textRectangle.Height);

            }

            if (owner.Enabled && tabPage.Enabled)
            {
                SolidBrush brush = new SolidBrush(foreColor);
                g.DrawString(tabPage.Text, font, brush, textRectangle, owner.StringFormat);

                if (indicatorRectangle != Rectangle.Empty)
                    g.DrawString(owner.WrappedTabTextIndicator, font, brush, indicatorRectangle, owner.StringFormat);

                brush.Dispose();
            }
            else
            {
                // Disabled text ignores the fore colour; Color.Empty is passed as the back colour.
                ControlPaint.DrawStringDisabled(g, tabPage.Text, font, Color.Empty, textRectangle, owner.StringFormat);
                if (indicatorRectangle != Rectangle.Empty)
                    ControlPaint.DrawStringDisabled(g, owner.WrappedTabTextIndicator, font, Color.Empty, indicatorRectangle, owner.StringFormat);
            }
        }

        /// <summary>
        /// Paints right tab images.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose image is rendered.</param>
        /// <param name="clientRectangle">The bounds of the tab page.</param>
        protected virtual void PaintTabRightImages(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            ImageList imageList = owner.RightImageList;
            // Nothing is drawn without a right ImageList or without indices.
            if (imageList == null || tabPage.RightImageIndices == null || tabPage.RightImageIndices.Length == 0)
                return;

            XTabInfo tabInfo = tabPage.TabInfo;
            int imageWidth = imageList.ImageSize.Width;

            for (int index = 0; index < tabPage.RightImageIndices.Length; index++)
            {
                // Right images sit side by side at one ImageList width apiece. An index outside
                // the list leaves its slot empty but still takes its space.
                Point imageLocation = new Point(
                    clientRectangle.X + tabInfo.RightImageRectangle.X + imageWidth * index, 
                    clientRectangle.Y + tabInfo.RightImageRectangle.Y);

                int imageIndex = tabPage.RightImageIndices[index];
                if (imageIndex >= 0 && imageIndex < imageList.Images.Count)
                {
                    Image image =  imageList.Images[imageIndex];
                    if (owner.Enabled && tabPage.Enabled)
                        g.DrawImage(image, imageLocation);
                    else
                        ControlPaint.DrawImageDisabled(g, image, imageLocation.X, imageLocation.Y, owner.TabBackColor); 
                }
            }
        }

        /// <summary>
        /// Paints the right tab close button image.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose close button is rendered.</param>
        /// <param name="clientRectangle">The bounds of the tab page.</param>
        protected virtual void PaintTabCloseButton(Graphics g, XTabPage tabPage, Rectangle clientRectangle)
        {
            if (!owner.CloseButtonIsVisible(tabPage))
                return;

            Rectangle rect = tabPage.TabInfo.CloseButtonRectangle;
            // A zero-sized close button area means layout gave it no room.
            if (rect.Width == 0 || rect.Height == 0)
                return;

            Rectangle closeButtonRect = new Rectangle(clientRectangle.X + rect.X, clientRectangle.Y + rect.Y, rect.Width, rect.Height);

            Point buttonLocation = closeButtonRect.Location;

            bool painted = false;
            // Precedence: the hot image if the button is highlighted and not pressed, then the
            // pressed image if highlighted, then the selected-tab image. A disabled control or
            // page, or design mode, always uses the plain image.
            if (owner.Enabled && tabPage.Enabled && (!owner.DesignMode))
            {
                // Only one branch runs, so buttonLocation is centred just once.
                if (tabPage == owner.HightlightedCloseButton &&
                    owner.CloseButtonHotImage != null && !owner.CloseButtonIsPressed)
                {
                    Center(closeButtonRect.Size, owner.CloseButtonHotImage.Size, ref buttonLocation);
                    g.DrawImage(owner.CloseButtonHotImage, buttonLocation);
                    painted = true;
                }
                else if (tabPage == owner.HightlightedCloseButton &&
                    owner.CloseButtonPressedImage != null)
                {
                    Center(closeButtonRect.Size, owner.CloseButtonPressedImage.Size, ref buttonLocation);
                    g.DrawImage(owner.CloseButtonPressedImage, buttonLocation);
                    painted = true;
                }
                else if (tabPage == owner.SelectedTab && owner.CloseButtonImageForSelectedTab != null)
                {
                    Center(closeButtonRect.Size, owner.CloseButtonImageForSelectedTab.Size, ref buttonLocation);
                    g.DrawImage(owner.CloseButtonImageForSelectedTab, buttonLocation);
                    painted = true;
                }
            }

            // The plain close image is the fallback whenever no state image applied or was set.
            if (!painted && owner.CloseButtonImage != null)
            {
                Center(closeButtonRect.Size, owner.CloseButtonImage.Size, ref buttonLocation);
                g.DrawImage(owner.CloseButtonImage, buttonLocation);
            }
        }

        /// <summary>
        /// Renders the overall <see cref="PaintTab"/> tab page's borders.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose borders is rendered.</param>
        protected virtual void PaintTabBorders(Graphics g, XTabPage tabPage)
        {
            // The default inner shadow is the border colour at alpha 70.
            PaintTabBorders(g, tabPage, Color.FromArgb(70, owner.BorderColor));
        }

        /// <summary>
        /// Renders the overall <see cref="PaintTab"/> tab page's borders.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="tabPage">The <see cref="XTabPage"/> whose borders is rendered.</param>
        /// <param name="shadowColor">The shadows borders <see cref="Color"/>, inside of which the tab's representation is painted.</param>
        protected virtual void PaintTabBorders(Graphics g, XTabPage tabPage, Color shadowColor)
        {
            GraphicsPath path = GetTabPath(tabPage, false);

            // Non-selected tabs get a closed outline with a bottom edge. The selected tab stays
            // open so it merges into the page.
            if (tabPage != owner.SelectedTab)
                path.CloseFigure();

            g.DrawPath(owner.BorderPen, path);

            if (shadowColor != Color.Transparent)
            {
                Pen pen = new Pen(shadowColor);

                // The shadow path is the tab's outline moved one pixel inward, with the bottom
                // kept at the same height.
                Rectangle clientRectangle = tabPage.TabInfo.ClientRectangle;
                clientRectangle.Inflate(-1, -1);
                clientRectangle.Height += 1;
                GraphicsPath shadowPath = GetTabPath(clientRectangle, owner.SelectedTab == tabPage, owner.HotTab == tabPage, false);

                g.DrawPath(pen, shadowPath);

                shadowPath.Dispose();
                pen.Dispose();
            }

            path.Dispose();
        }

        /// <summary>
        /// Paints the scroll buttons
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the required graphics information.</param>
        protected virtual void PaintScrollButtons(PaintEventArgs e)
        {
            // Scroll buttons are skipped while the first visible tab is itself hidden.
            if (!owner.FirstVisibleTab.TabInfo.Visible)
                return;

            XTabScrollButtonsBase scrollButton = owner.ScrollButton;

            bool scrollLeftButtonHot = scrollButton.ButtonsState == XScrollButtonState.LeftButtonIsHot;
            bool scrollRightButtonHot = scrollButton.ButtonsState == XScrollButtonState.RightButtonIsHot;

            // The hot button is painted last so its highlight border lies over the edge it shares
            // with the other button.
            if (scrollLeftButtonHot)
            {
                if (e.ClipRectangle.IntersectsWith(scrollButton.ScrollRightButtonClientRectangle))
                    PaintScrollButton(e.Graphics, XScrollButton.Right, scrollRightButtonHot);

                if (e.ClipRectangle.IntersectsWith(scrollButton.ScrollLeftButtonClientRectangle))
                    PaintScrollButton(e.Graphics, XScrollButton.Left, scrollLeftButtonHot);
            }
            else
            {
                if (e.ClipRectangle.IntersectsWith(scrollButton.ScrollLeftButtonClientRectangle))
                    PaintScrollButton(e.Graphics, XScrollButton.Left, scrollLeftButtonHot);

                if (e.ClipRectangle.IntersectsWith(scrollButton.ScrollRightButtonClientRectangle))
                    PaintScrollButton(e.Graphics, XScrollButton.Right, scrollRightButtonHot);
            }
        }

        /// <summary>
        /// Renders the <see cref="XTabControl"/> scroll button.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="button">The <see cref="XScrollButton"/> to paint.</param>
        /// <param name="hot">Indicates whether the button is hot or not.</param>
        protected virtual void PaintScrollButton(Graphics g, XScrollButton button, bool hot)
        {
            XTabControl tabControl = Owner;
            // In design mode, the buttons look enabled even on a disabled control.
            bool enabled = tabControl.Enabled || tabControl.DesignMode;
            XTabScrollButtonsBase s = tabControl.ScrollButton;

            Rectangle buttonRect;

            // Any value other than Left or Right paints nothing.
            switch (button)
            {
                case XScrollButton.Left:
                    enabled &= s.ScrollLeftButtonEnabled;
                    buttonRect = s.ScrollLeftButtonClientRectangle;
                    break;
                case XScrollButton.Right:
                    enabled &= s.ScrollRightButtonEnabled;
                    buttonRect = s.ScrollRightButtonClientRectangle;
                    break;
                default:
                    return;
            }

            // A Transparent scroll button colour falls back to the control's TabBackColor.
            Color bb = tabControl.ScrollButtonBackColor == Color.Transparent ? tabControl.TabBackColor : tabControl.ScrollButtonBackColor;
            Color fc = enabled ? tabControl.ForeColor : Color.Empty;

            PaintScrollButton(g, button, hot, buttonRect, bb, fc);
        }

        /// <summary>
        /// Renders the <see cref="XTabControl"/> scroll button in the specified bounds by the specified colors.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="button">The <see cref="XScrollButton"/> to paint.</param>
        /// <param name="hot">Indicates whether the button is hot or not.</param>
        /// <param name="clientRect">The bounds of the scroll button.</param>
        /// <param name="backColor">The button's back color.</param>
        /// <param name="foreColor">The button's fore color.</param>
        protected virtual void PaintScrollButton(Graphics g, XScrollButton button, bool hot, Rectangle clientRect, Color backColor, Color foreColor)
        {
            XTabControl tabControl = Owner;
            XTabScrollButtonsBase s = tabControl.ScrollButton;

            // Background
            if (backColor != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(backColor);
                g.FillRectangle(brush, clientRect);
                brush.Dispose();


                // The shadow is drawn only over a painted background.
                if (s.ScrollButtonShadowPen != null)
                    PaintScrollButtonShadow(g, button, clientRect);
            }

            // Picture
            PaintScrollButtonPicture(g, button, clientRect, tabControl.ForeColor);

            // Border
            g.DrawRectangle(tabControl.BorderPen, clientRect);

            // Hot
            if (hot)
            {
                if (tabControl.HotTabBackColor != Color.Transparent)
                {
                    SolidBrush brush = new SolidBrush(tabControl.HotTabBackColor);
                    g.FillRectangle(brush, clientRect);
                    brush.Dispose();
                }

                if (tabControl.HotTabForeColor != Color.Transparent)
                {
                    // The hot overlay draws the arrow and border again in the hot fore colour at
                    // alpha 100, over the normal ones.
                    foreColor = Color.FromArgb(100, tabControl.HotTabForeColor);
                    PaintScrollButtonPicture(g, button, clientRect, foreColor);

                    Pen pen = new Pen(foreColor);
                    g.DrawRectangle(pen, clientRect);
                    pen.Dispose();
                }
            }
        }

        /// <summary>
        /// Renders the <see cref="XTabControl"/> shadow of the scroll button.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="button">The <see cref="XScrollButton"/> whose shadow to paint.</param>
        /// <param name="clientRect">The bounds of the scroll button.</param>
        protected virtual void PaintScrollButtonShadow(Graphics g, XScrollButton button, Rectangle clientRect)
        {
            XTabScrollButtonsBase s = owner.ScrollButton;
            Pen pen = s.ScrollButtonShadowPen;

            Rectangle rect = clientRect;
            int expandValue = s.ShadowSize;
            // The inner shadow is inset by ShadowSize on every side.
            rect.Inflate(-expandValue, -expandValue);
            g.DrawRectangle(pen, rect); // inner shadow
            // With both buttons on the right, the outer shadow surrounds the pair as one block,
            // from the left button's Left to the right button's Right.
            if (owner.ScrollButton.ButtonType == XTabScrollButtonType.BothOnTheRight)
            {
                Rectangle leftButtonRect = s.ScrollLeftButtonClientRectangle;
                Rectangle rightButtonRect = s.ScrollRightButtonClientRectangle;            
                rect = new Rectangle(leftButtonRect.Left, leftButtonRect.Top, rightButtonRect.Right - leftButtonRect.Left, leftButtonRect.Height);
            }
            else
                rect = clientRect;

            rect.Inflate(expandValue, expandValue);
            g.DrawRectangle(pen, rect);
        }
        
        /// <summary>
        /// Renders the <see cref="XTabControl"/> picture of the scroll button.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> object with which to paint.</param>
        /// <param name="button">The <see cref="XScrollButton"/> whose picture to paint.</param>
        /// <param name="clientRect">The bounds of the scroll button.</param>
        /// <param name="color">The color of the picture.</param>
        protected virtual void PaintScrollButtonPicture(Graphics g, XScrollButton button, Rectangle clientRect, Color color)
        {
            XTabScrollButtonsBase s = owner.ScrollButton;

            // The arrow is a triangle around the button centre. Example: rect 0..20 by 0..20 with
            // Offsetx 3 and Offsety 4 gives the left arrow (13,6), (13,14), (7,10).
            int middlex = clientRect.Left + ((clientRect.Right - clientRect.Left) / 2);
            int middley = clientRect.Top + ((clientRect.Bottom - clientRect.Top) / 2);
            Point[] points = new Point[3];
            switch (button)
            {
                case XScrollButton.Left:
                    points[0] = new Point(middlex + s.Offsetx, middley - s.Offsety);
                    points[1] = new Point(middlex + s.Offsetx, middley + s.Offsety);
                    points[2] = new Point(middlex - s.Offsetx, middley);
                    break;
                case XScrollButton.Right:
                    points[0] = new Point(middlex - s.Offsetx, middley - s.Offsety);
                    points[1] = new Point(middlex - s.Offsetx, middley + s.Offsety);
                    points[2] = new Point(middlex + s.Offsetx, middley);
                    break;
                // Any other button value draws no arrow.
                default:
                    return;
            }

            SolidBrush brush = new SolidBrush(color);
            g.FillPolygon(brush, points);
            brush.Dispose();
        }

        #endregion
    }
}
