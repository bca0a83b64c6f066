/*
 * Supplies one tab-strip theme to XTabThemeBase through fixed default colors, sizes, paddings and
 * flags, plus five button images decoded once from embedded base64 into static fields that all
 * instances share. The image properties hand out those same static Bitmap objects, and the other
 * defaults mostly return constants or base values. Drawing goes through two overrides.
 * PaintTabsBack fills the strip with a blended vertical gradient of the owner's BackColor.
 * PaintTabBackground fills each tab with a gradient, then lays a translucent white sheen over its
 * upper half. Both stop early on Color.Transparent, and both create and dispose their brushes and
 * paths on every call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Obrovio
{
	public class XTabThemeFF35 : XTabThemeBase
	{
		public override XTabScrollButtonType DefaultScrollButtonType { get { return XTabScrollButtonType.BothOnTheRight; } }
		public override Size DefaultHotTabInflate { get { return new Size(0, 1); } }
		public override Size DefaultSelectedTabInflate { get { return new Size(0, 1); } }
		public override int DefaultSpaceBetweenTabs { get { return 0; } }
		/// <summary>
		/// Overrides that return the base value keep the base default while sitting beside this
		/// theme's own defaults.
		/// </summary>
		public override Color DefaultTabForeColor { get { return base.DefaultTabForeColor; } }
		public override Color DefaultHotTabForeColor { get { return Color.Transparent; } }
		/// <summary>
		/// Same RGB values as DefaultSelectedTabBackColor, so by default the hot and selected back
		/// colors are equal.
		/// </summary>
		public override Color DefaultHotTabBackColor { get { return Color.FromArgb(231, 228, 214); } }
		public override Color DefaultBackColor { get { return Color.FromArgb(200, 200, 200); } }
		
		/// <summary>
		/// Builds the selected-tab font from the owner's font, then the containing form's font,
		/// then an 8.25-point generic sans serif, taking each only when the earlier one is null.
		/// FindForm gives null when the owner has no form, hence the second check. Every read
		/// constructs a new bold Font, so each caller gets a fresh GDI object it should dispose.
		/// </summary>
		public override Font DefaultSelectedTabFont
		{
			get
			{
				// Use Bold
				Font fnt = Owner.Font;
				if (fnt == null)
				{
					var form = Owner.FindForm();
					if (form != null)
						fnt = form.Font;
					if (fnt == null)
						fnt = new Font(FontFamily.GenericSansSerif, 8.25f); // Fall back
				}
				return new Font(fnt, FontStyle.Bold);
			}
		}

		public override Color DefaultTabBackColor { get { return Color.FromArgb(210, 205, 195); } }
		
		public override Color DefaultSelectedTabBackColor { get { return Color.FromArgb(231, 228, 214); } }
		public override Color DefaultSelectedTabForeColor { get { return base.DefaultSelectedTabForeColor; } }
		public override Color DefaultForeColor { get { return base.DefaultForeColor; } }
		public override Color DefaultBorderColor { get { return base.DefaultBorderColor; } }
		public override int DefaultBorderRadius { get { return 4; } }
		public override int DefaultBorderTabTopRadius { get { return 4; } }
		public override Padding DefaultTabPadding { get { return new Padding(4, 2, 0, 0); } }
		
		public override bool DefaultNewTabButtonVisible { get { return true; } }
		public override int DefaultNewTabButtonWidth { get { return 30; } }
		/// <summary>
		/// The plain new-tab image comes from this theme's static field, while the hot image keeps
		/// the base default.
		/// </summary>
		public override Image DefaultNewTabButtonImage { get { return DefaultNewTabButtonImageStatic; } }
		public override Image DefaultNewTabButtonHotImage { get { return base.DefaultNewTabButtonHotImage; } }
		public override Size DefaultMinItemSize { get { return new Size(140, 17); } }
		public override bool DefaultMultiline { get { return false; } }
		public override XTabCloseButtonVisibleType DefaultCloseButtonVisibleType { get { return XTabCloseButtonVisibleType.MoreThanOneTab; } }

		/// <summary>
		/// These properties return the shared static Bitmaps directly, so one object reaches every
		/// caller and every theme instance; disposing it would break later drawing everywhere.
		/// </summary>
		public override Image DefaultCloseButtonImage { get { return DefaultCloseButtonImageStatic; } }
		public override Image DefaultCloseButtonImageForSelectedTab { get { return DefaultCloseButtonImageForSelectedTabStatic; } }
		public override Image DefaultCloseButtonHotImage { get { return DefaultCloseButtonHotImageStatic; } }
		public override Image DefaultCloseButtonPressedImage { get { return DefaultCloseButtonPressedImageStatic; } }

		/// <summary>
		/// Assigned only in the static constructor; readonly keeps anything from replacing them
		/// afterwards.
		/// </summary>
		static readonly Image DefaultCloseButtonImageStatic;
		static readonly Image DefaultCloseButtonImageForSelectedTabStatic;
		static readonly Image DefaultCloseButtonHotImageStatic;
		static readonly Image DefaultCloseButtonPressedImageStatic;
		static readonly Image DefaultNewTabButtonImageStatic;
		
		/// <summary>
		/// Decodes the embedded PNGs once per process. Image.FromStream needs its stream kept alive
		/// for the image's lifetime, so each image is copied before its stream is disposed.
		/// </summary>
		static XTabThemeFF35()
		{
			// Close Button
			using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

    @"iVBORw0KGgoAAAANSUhEUgAAAA4AAAAOCAYAAAAfSC3RAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAUpJREFUOE+VkktP
wkAUhYelC/1Lxp3/0cQE5RGw5SWPBuVZoGBRFJQQHitcCW504fJ4z00mYWed5Etv7j3fdDJtzMjqtDx8
ff+w/HOdHB+Z07PzmGk3PTyOA2zW80gwS8eUirlIwuHGdER0RXxThkEbda+Ent/AbBoqrNnjzObomEL+
BqvlTPFqRex371ivXuF37xTW7HFmc3RMIZfBcvGiDHoNTCcjfEqQz8OaM5ujY1wnhYdRRxkGLTlWEePQ
l7dsFdbscWZzdEw2k0AwaCm8rfKtI4Eudh9bhTV7nNkcHZNJXyPoN5VyycFiPsFehFAEwpo9zmyOjkmn
4hiIRJxsQi8iHPmoVnIKa/Y4szk6Jp2My05yVKFWycPNJvXZl89ADns2R8ckE5dydjnqP6Bj6jUXzfsq
np+CSDBLR39qr+riKn4RCWbp/ALDFVhe+B9UPwAAAABJRU5ErkJggg==")))
			{
				// Bad data here throws inside the static constructor, which surfaces as a
				// TypeInitializationException and leaves the type unusable for the rest of the
				// process.
				using (var img = Image.FromStream(ms)) DefaultCloseButtonImageStatic = new Bitmap(img);
			}

			// Close Button (For selected tab)
			using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

    @"iVBORw0KGgoAAAANSUhEUgAAAA4AAAAOCAYAAAAfSC3RAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAVNJREFUOE+VksFK
AmEUha/v0SOk0iiWQ8UYUUFF4cKsFuXOylpJkrVwFRgEhloEbQITqgEX7UsipJKBIty0sE0+QgQR3eZc
+MVF0HjhY+7ccz5mMy6yxyoU+f2mhvXf6Qnp5Eusuaiez3NzM82cyzkCXThkzszxTzbbFXDofDrC35mM
YK1vsLkU47uVVW6lUgJ23JCpHhwqT4b5K5kULqLzjGlZFt8uxwTsGGSqB4dOx2f5Mx4XHhYW+eWsLEU8
O3dkqgeHTkan+MntFuo2l70eruULImOw44ZM9eDQcWiifbi2w9IfIm7IlAiHisNj/Oz1CiWPl5vVavtL
6su4IVM9OHQwOMINv18o9Gki3RcPuaL5BOwYZKoHh/aDBr/qunAVGOAjf0CeDfsddN5UDw7t9Q/xm2F0
BRyq7GzzYyTKH4mEI9CFIz+1md7iXS3oCHTh/AIXdN4Dw97w1wAAAABJRU5ErkJggg==")))
			{
				using (var img = Image.FromStream(ms)) DefaultCloseButtonImageForSelectedTabStatic = new Bitmap(img);
			}
			
			// Close Button Hot
			using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

    @"iVBORw0KGgoAAAANSUhEUgAAAA4AAAAOCAYAAAAfSC3RAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAVVJREFUOE+VkjFL
glEUho8/o98gYi1+RWofRRIlBkEJjg4GOdSiODgagRF+Kg2FQw6JYVJENAoNZSISDRlBhFP+gSCI6M33
xhWhIT3wcA/nvA+XC9cmvWpYWXSvG2z/rbEZQ4ytTZvUMxZed3aBanUomKUjlcAavsvlkaAjZf8qvopF
xX0yifNwGPVYDG+ZjII9Z9zpHB05XlzBZz6vOAuFwOq2WriNRhXsWdzpHB058i3jI5VSNCMRPJZKKshz
sOdO5+hIYW4Jba9X8eB242J8HE3LUjKLPWfc6RwdOTAX+oMbw0DF4fgjcsadFunIvmcebdNUVJxOdGq1
/k36Zs640zk6kp2exbPPpzi023+lXA6XLpeCPYs7naMje5MmXgIBxVXvHYXee3g++f2KwZnO0ZG0y4NO
MDgSdOQ0kcDd+gbe0+mhYJaO+tQn8Ti2J6aGglk6P5E48Ek95wKwAAAAAElFTkSuQmCC")))
			{
				using (var img = Image.FromStream(ms)) DefaultCloseButtonHotImageStatic = new Bitmap(img);
			}
			
			// Close Button Pressed
			using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

    @"iVBORw0KGgoAAAANSUhEUgAAAA4AAAAOCAYAAAAfSC3RAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAV1JREFUOE+VkktL
AmEUho9/w8tCUBcSajKSTBc0wly4MHDhRqFFYIQORCNTuIgWGdTGrEWU0CbpgkVBEOVeI6x+RX/jNO+R
L4IW6QcP3+E978MwzDjIPnf1Pf586mL890TSC7S0aTmoU9/l2+Iyf5jmSKALh2oz8/xuGGMBh7amEzwo
lYSbbJabiQRfZDLcLRQEzMiwUz04ZOlz/FYsCoe6zl/9Pg9aLW6nUgJmZNipHhyqxmf5NZcTLpNJfq7V
pPhi3wAzMuxUDw6tx3S+8vuFts/HDY+HH8plEQBmZNipHhwytPhPcOb18oHL9UdEhp0S4VAlOsXXgYCw
73Zzr9kcPqlSETAjw0714NDaZIw7waCw7XQOJfvzHNlPAJiRYad6cGg1ovF9OCwc2++xY78P7k4oJPzO
VA8OlcJRftS0sYBDp5bJ54tp7uXzI4EuHPmpT6obvDIRGQl04XwDbhmlV55aGBIAAAAASUVORK5CYII=")))
			{
				using (var img = Image.FromStream(ms)) DefaultCloseButtonPressedImageStatic = new Bitmap(img);
			}

			// New Tab Button
			using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(

	@"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8
YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAH9JREFUOE/tkbEJ
wCAURJ3UFVzA1soVbLSydwGHCKQNZpALJwg2wWiaFBEefL73j/sqxH+GLyClBBkK7wTWWpBlgxACyJQB
IyulYIxBSqnCmr1H62it4ZxDjBE55wpr9ng3TFOODY2WoO8NDXqB9x5kaqgXv/6Fs+wgywm+P3gBy+Fo
MxKgxjoAAAAASUVORK5CYII=")))
			{
				using (var img = Image.FromStream(ms)) DefaultNewTabButtonImageStatic = new Bitmap(img);
			}
		}

		/// <summary>
		/// The static constructor has always finished before this runs, so the shared images are
		/// ready for every instance.
		/// </summary>
		public XTabThemeFF35()
			: base()
		{
		}

		#region PaintTabsBack, PaintTabBackground, PaintScrollButton

		/// <summary>
		/// Fills the strip shape from GetTabsBackPath with a vertical gradient from the owner's
		/// BackColor at the top toward ControlPaint.LightLight of it at the bottom.
		/// </summary>
		public override void PaintTabsBack(Graphics g, Rectangle clientRectangle)
		{
			var color = Owner.BackColor;
			if (color == Color.Transparent)
				return;

			// LinearGradientBrush needs a rectangle with nonzero width and height, so an empty
			// client area makes this constructor throw.
			using (Brush backColor = new LinearGradientBrush(clientRectangle, color, ControlPaint.LightLight(color), LinearGradientMode.Vertical))
			{
				// Each factor is the fraction of the way toward the light end color at that
				// relative height: the top stays the base color, 40% down is 30% lighter, 70% down
				// peaks at 90%, and the bottom eases back to 80%. Positions must start at 0, end
				// at 1 and match Factors in length, or GDI+ rejects the blend.
				var blend = new Blend();
				blend.Positions = new float[] { 0f, 0.4f, 0.7f, 1f };
				blend.Factors = new float[] { 0f, 0.3f, 0.9f, 0.8f };
				((LinearGradientBrush)backColor).Blend = blend;
				
				using (var path = GetTabsBackPath(clientRectangle))
				{
					g.FillPath(backColor, path);
				}
			}
		}

		/// <summary>
		/// Paints a tab in two layers: a top-to-bottom gradient from the tab's back color to
		/// ControlPaint.Light of it, then a translucent white wash over the top half.
		/// </summary>
		protected override void PaintTabBackground(Graphics g, XTabPage tabPage)
		{
			var color = GetTabBackColor(tabPage, false);
			if (color == Color.Transparent)
				return;

			// Tab Background
			using (var path = GetTabPath(tabPage, true))
			using (Brush backColor = new LinearGradientBrush(GetClientRectangle(tabPage, true), color, ControlPaint.Light(color), 90f))
			{
				g.FillPath(backColor, path);
			}

			// Tab background gradient
			var rc = tabPage.TabInfo.ClientRectangle;
			// Integer division halves the height, so 21 becomes 10 and the sheen covers only the
			// upper part of the tab.
			rc.Height = rc.Height / 2;
			// Passes whether this tab is selected or hot, so the overlay path is built for the
			// tab's current state.
			using (var path = GetTabPath(rc, tabPage == Owner.SelectedTab, tabPage == Owner.HotTab, false))
			using (Brush backColor = new SolidBrush(Color.FromArgb(90, Color.White)))
			{
				// Alpha 90 of 255 makes the white about 35% opaque, lightening the gradient
				// beneath rather than hiding it.
				g.FillPath(backColor, path);
			}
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
