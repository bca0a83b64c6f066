/*
 * Supplies another tab-strip theme to XTabThemeBase through fixed default colors, sizes, paddings
 * and flags, plus four button images decoded once from embedded base64 into static fields shared
 * by all instances. Unlike XTabThemeFF35, it does not override the strip-back painting or the
 * selected-tab close image. It also puts its own new-tab image on the hot state and leaves the
 * normal image at the base default. Tab painting turns antialiasing off and fills a gradient to
 * white. On a hot, unselected tab it adds a second gradient in the hot color, then puts the
 * smoothing mode back.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
    public class XTabThemeIE8 : XTabThemeBase
    {
        public override XTabScrollButtonType DefaultScrollButtonType { get { return XTabScrollButtonType.LeftAndRight; } }
        /// <summary>
        /// Only the selected tab's inflate is overridden here; the hot inflate keeps the base
        /// default.
        /// </summary>
        public override Size DefaultSelectedTabInflate { get { return new Size(0, 2); } }
        public override int DefaultSpaceBetweenTabs { get { return 0; } }
        public override Color DefaultTabForeColor { get { return base.DefaultTabForeColor; } }
        public override Color DefaultHotTabForeColor { get { return Color.Transparent; } }
        public override Color DefaultHotTabBackColor { get { return Color.FromArgb(255, 163, 201, 248); } }
        public override Color DefaultBackColor { get { return Color.FromArgb(255, 227, 238, 251); } }
        public override Color DefaultTabBackColor { get { return Color.FromArgb(255, 223, 233, 247); } }
        public override Color DefaultSelectedTabBackColor { get { return Color.FromArgb(255, 195, 221, 251); } }
        public override Color DefaultSelectedTabForeColor { get { return base.DefaultSelectedTabForeColor; } }
        public override Color DefaultForeColor { get { return base.DefaultForeColor; } }
        public override Color DefaultBorderColor { get { return base.DefaultBorderColor; } }
        public override int DefaultBorderRadius { get { return 4; } }
        public override int DefaultBorderTabTopRadius { get { return 4; } }
        public override Padding DefaultTabPadding { get { return new Padding(8, 2, 0, 0); } }

        public override bool DefaultNewTabButtonVisible { get { return true; } }
        public override int DefaultNewTabButtonWidth { get { return 30; } }
        /// <summary>
        /// Normal new-tab image stays the base default while the hot state gets this theme's
        /// decoded image, the reverse of XTabThemeFF35.
        /// </summary>
        public override Image DefaultNewTabButtonImage { get { return base.DefaultNewTabButtonImage; } }
        public override Image DefaultNewTabButtonHotImage { get { return DefaultNewTabButtonImageStatic; } }
        public override Size DefaultMinItemSize { get { return new Size(120, 19); } }
        public override bool DefaultMultiline { get { return false; } }
        public override XTabCloseButtonVisibleType DefaultCloseButtonVisibleType { get { return XTabCloseButtonVisibleType.SelectedTabOnlyAndMoreThanOneTab; } }

        /// <summary>
        /// These return the shared static Bitmaps directly, so disposing one would break later
        /// drawing for every instance. The selected-tab close image is not overridden, so it stays
        /// the base default.
        /// </summary>
        public override Image DefaultCloseButtonImage { get { return DefaultCloseButtonImageStatic; } }
        public override Image DefaultCloseButtonHotImage { get { return DefaultCloseButtonHotImageStatic; } }
        public override Image DefaultCloseButtonPressedImage { get { return DefaultCloseButtonPressedImageStatic; } }

        /// <summary>
        /// Set only by the static constructor below and never reassigned.
        /// </summary>
        static readonly Image DefaultCloseButtonImageStatic;
        static readonly Image DefaultCloseButtonHotImageStatic;
        static readonly Image DefaultCloseButtonPressedImageStatic;
        static readonly Image DefaultNewTabButtonImageStatic;
        
        /// <summary>
        /// Each image is decoded once per process. Image.FromStream expects the stream to stay
        /// open, so each image is copied before its stream is disposed.
        /// </summary>
        static XTabThemeIE8()
        {
            // Close Button
            using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

                @"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAKlJREFUOE/tklsK
xCAMRbv/BQhCoRb0owXBDbiHUnABglAfP+oGMigolIE+vmeEQIjeE7zJMPzPlwMIIWjRLtd17TVjDFza
FkKAeZ6rgFIKUsqaY4xh3/drcSNrrWEcx961ALZteyZuEGttByil3okbpHnhvX8HiDECIeT0heM4nkFy
zsA5r+JpmkAIUfPiSfHmdnGXZemdnXOQUgLGWK2V6ZQp3UJ+7MEH+rGcykPKl9cAAAAASUVORK5CYII=")))
            {
                // A decoding failure here becomes a TypeInitializationException, after which the
                // type cannot be used for the rest of the process.
                using (var img = Image.FromStream(ms)) DefaultCloseButtonImageStatic = new Bitmap(img);
            }


            // Close Button Hot
            using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

    @"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAcZJREFUOE+Vk7tu
4kAUhknHS6VJkxREiZQiTYrIRR4kD0FNClBKCoTYJYbdoERiFYmkI7u+ZCQkxMUWEIMB2/w5c4wHWdoi
WPo05zb/nDkjH2ToKxaLmE6n0vz2l81mM5qmHWRKpRI87xObzWYvlssldF1HJp/P88YoCmPCSBEmsShC
GMo85diO12q1GgtIZ71eE8F2XSNgf0faD1hQCUhHtiT5cXioSGJP19cq1m+34ftLFlcCQRDQHDzMicHb
G5rn57zh9+UlOre3bP88OsI/npcHbz7nw5SAVKNXUIiGjoeTk1Q33bu7OD+L6xaLxU5gtVrBcR24jgvX
jRHPz0rg/f6ecpTnnKxzuBPVgWxnNBwxQ8koJpmH+NMmf0i5oaqZzmY7Ad/30e/3FeL1FfrpaeoKZquV
qplMJjsBeZ9er8dYnQ4eNY03P+RyaN3csF0/PkaX3j2pk9dRV5jTVIUQ+CB+XV2pk7vNBoyXFzQuLjim
n53h72ML4kNgPB6nBWzbhsSyLMX/YjJv2xZGNBPVgZyoaZgwCNMwYJhkm8m6jXGckCsxGGwFCoUCZjRR
h55mH+QQ6/U6+Pet1Wool8t7UalUePMX2P4xTZsYoLoAAAAASUVORK5CYII=")))
            {
                using (var img = Image.FromStream(ms)) DefaultCloseButtonHotImageStatic = new Bitmap(img);
            }

            // Close Button Pressed
            using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

    @"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAdxJREFUOE+Vkj9P
20AYxt2p2fph8lVaqQxkKFD1z1AEUru0nwDm7BkStalEwGlIGaqWLgwJAqLgIqXYztlODHEIju0kZnl6
d8ZnnA60J/3k8/s+73Pv/Xkg0VEsFuG6Lpv+88hkMlI2m81IpVIJiqLg/FwVqKqKCA2apvNvHIt1nc5v
1Gq7kPL5PC/UdSIgxIRhWDDNnoD9s3is6/VsyLL8twETzhcnRlGOmaQMWHvdrsGT5cdPBJbVB6P2ZlXE
lP2fvKuUgaZpVNhDv2+j02hie3mFF8gvXuLHxiaff366gMNPZa5hXFwMki1oug7bvuRBxq/v+9hazKW6
OfxYFnmmGQyGiYHe7dKAA8cZCtRGQxi0duRUznEcDIejxIAQgtFoRLlOEZ8HOWnhWuTcW41LDarRLRiG
QR/SGOOxRxmjT+94+9lSagvk6Pg2H2mYXlyjaZrwfR9+EOCSnsfe23e8eGdpGd/ef+DzrVwO2sEB1/h+
wM1SBkEwwXQ6xde1dbGyfargihj48up1dCsrz2GfnWEyncDz/MTAsizMZjNOOAvvhekC2ono4K5BbDRv
djeeMigUCvRp6ghDuvIcN+ENYuZznuehXq9Darfbj1grlUrlv6hWq2g2mw//ADEQM7vBmtMlAAAAAElF
TkSuQmCC")))
            {
                using (var img = Image.FromStream(ms)) DefaultCloseButtonPressedImageStatic = new Bitmap(img);
            }

            // New Tab Button
            using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

	@"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAVhJREFUOE+9k8tK
hGAUx+ddWvUKPUbbnqVx2rjtCaRdECkhIogpTOV1pokgYqBN9AQtxrufnjzHSw1+Em068NdPOed3/t9t
NvvveD0/hMmejuOA5wfgej4Jx54fwvLuHrDwLbyBWjuAJ0en7xHItm2gqCt8tOMu3oNLKobNCb2fXX0M
sCyL0llZQsUYCUHYjYrDY6hujwbIyIVpmgOAsRJQfXysrvYcvPgcB4ZhUMeiKIChGgC5aKaE3T63OkG2
ywv+Gui6TslFkRGEQB2krirI84wK148b/k5omkYd8zSh5DzL95zQv0bhas0HqKpKC5gmMWRZOkB6J/0/
Pwj5AEVRCJDEDSDtII2Lsmid9AA8I9zDJMsyJcZRBHEStU7SdipovQc8OC4fIEkSsLwB7HbfkDhpIT8A
eDK5DkRRpG3HTlNCkCJf8wFniwWczue/ShCE6Qv119v9BW1KDYtW4Hc5AAAAAElFTkSuQmCC")))
            {
                using (var img = Image.FromStream(ms)) DefaultNewTabButtonImageStatic = new Bitmap(img);
            }
        }

        /// <summary>
        /// The static constructor has already filled the shared images before any instance is
        /// built.
        /// </summary>
        public XTabThemeIE8()
            : base()
        {
        }

		#region PaintTabBackground, PaintScrollButton

		/// <summary>
		/// Fills the tab path with its back color fading to white, then repaints the same path in
		/// the hot color when the tab is hovered but not selected.
		/// </summary>
		protected override void PaintTabBackground(Graphics g, XTabPage tabPage)
		{
			var color = GetTabBackColor(tabPage, false);
			if (color == Color.Transparent)
				return;
			
			// Smoothing is switched off so path edges fill without antialiasing. The prior mode is
			// kept in sm and restored at the end, so later drawing on the same Graphics keeps its
			// mode.
			var sm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.None;

			// Read once and compared below so the hot layer never lands on the selected tab.
			var selTab = Owner.SelectedTab;
			using (var path = GetTabPath(tabPage, true))
			{
				// One rectangle serves both gradients, so the base and hot layers line up from top
				// to bottom.
				var rc = GetClientRectangle(tabPage, true);
				// An angle of 90 degrees runs the gradient top to bottom, from the tab's back
				// color to white.
				using (Brush backColor = new LinearGradientBrush(rc, color, Color.White, 90f))
				{
					g.FillPath(backColor, path);
				}

				// The hot layer needs all four conditions: run time, a non-transparent hot color,
				// and a tab that is hot but not selected. Hovering the selected tab therefore
				// leaves only the base gradient. The hot gradient is painted over the base layer
				// on the same path.
				if (!Owner.DesignMode && Owner.HotTabBackColor != Color.Transparent && tabPage == Owner.HotTab && tabPage != selTab)
				{
					using (Brush backColor = new LinearGradientBrush(rc, Owner.HotTabBackColor, Color.White, 90f))
					{
						g.FillPath(backColor, path);
					}
				}
			}
            
			g.SmoothingMode = sm;
		}

        /// <summary>
        /// Keeps the base scroll-button drawing unchanged for this theme.
        /// </summary>
        protected override void PaintScrollButton(Graphics g, XScrollButton button, bool hot)
        {
            base.PaintScrollButton(g, button, hot);
        }

		#endregion
	}
}
