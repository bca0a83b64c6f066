/*
 * Two themes for an owner-drawn tab strip are defined here, each derived from XTabThemeBase. Each
 * overrides the base Default* properties to supply colours, sizes, paddings, button-visibility
 * rules and button images, and returns base.X wherever it keeps the base default. Button images
 * are stored as base64 text and decoded once, when the class is first used, into static Image
 * fields that every instance of that theme shares. The painting overrides receive a Graphics and
 * the tab being drawn, read Owner's live state (selected tab, hot tab, back colours, design mode),
 * and fill shapes built by base-class helpers such as GetTabPath and GetClientRectangle.
 */
namespace QuateTia.RalreTro;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// This theme shows a single row of tabs with both scroll buttons on the right and a visible
/// new-tab button, and shows close buttons by the MoreThanOneTab rule. Each tab gets a vertical
/// gradient with a translucent white band over its top half.
/// </summary>
public class XTabThemeFF35 : XTabThemeBase
{
    /// <summary>
    /// Because this field is static, the image is decoded once per process and every instance
    /// returns the same Image object, so disposing an image obtained from a Default*Image property
    /// would affect every control that uses this theme.
    /// </summary>
    private static readonly Image CloseButtonImage = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAAA4AAAAOCAYAAAAfSC3RAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAUpJREFUOE+VkktP" +
        "wkAUhYelC/1Lxp3/0cQE5RGw5SWPBuVZoGBRFJQQHitcCW504fJ4z00mYWed5Etv7j3fdDJtzMjqtDx8" +
        "ff+w/HOdHB+Z07PzmGk3PTyOA2zW80gwS8eUirlIwuHGdER0RXxThkEbda+Ent/AbBoqrNnjzObomEL+" +
        "BqvlTPFqRex371ivXuF37xTW7HFmc3RMIZfBcvGiDHoNTCcjfEqQz8OaM5ujY1wnhYdRRxkGLTlWEePQ" +
        "l7dsFdbscWZzdEw2k0AwaCm8rfKtI4Eudh9bhTV7nNkcHZNJXyPoN5VyycFiPsFehFAEwpo9zmyOjkmn" +
        "4hiIRJxsQi8iHPmoVnIKa/Y4szk6Jp2My05yVKFWycPNJvXZl89ADns2R8ckE5dydjnqP6Bj6jUXzfsq" +
        "np+CSDBLR39qr+riKn4RCWbp/ALDFVhe+B9UPwAAAABJRU5ErkJggg==");
    /// <summary>
    /// This image is returned by DefaultCloseButtonImageForSelectedTab, so the selected tab can
    /// draw its close button differently from the other tabs.
    /// </summary>
    private static readonly Image CloseButtonImageForFirstSelectedTab = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAAA4AAAAOCAYAAAAfSC3RAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAVNJREFUOE+VksFK" +
        "AmEUha/v0SOk0iiWQ8UYUUFF4cKsFuXOylpJkrVwFRgEhloEbQITqgEX7UsipJKBIty0sE0+QgQR3eZc" +
        "+MVF0HjhY+7ccz5mMy6yxyoU+f2mhvXf6Qnp5Eusuaiez3NzM82cyzkCXThkzszxTzbbFXDofDrC35mM" +
        "YK1vsLkU47uVVW6lUgJ23JCpHhwqT4b5K5kULqLzjGlZFt8uxwTsGGSqB4dOx2f5Mx4XHhYW+eWsLEU8" +
        "O3dkqgeHTkan+MntFuo2l70eruULImOw44ZM9eDQcWiifbi2w9IfIm7IlAiHisNj/Oz1CiWPl5vVavtL" +
        "6su4IVM9OHQwOMINv18o9Gki3RcPuaL5BOwYZKoHh/aDBr/qunAVGOAjf0CeDfsddN5UDw7t9Q/xm2F0" +
        "BRyq7GzzYyTKH4mEI9CFIz+1md7iXS3oCHTh/AIXdN4Dw97w1wAAAABJRU5ErkJggg==");
    /// <summary>
    /// This image is returned by DefaultCloseButtonHotImage for the close button's hot state.
    /// </summary>
    private static readonly Image CloseButtonHotImage = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAAA4AAAAOCAYAAAAfSC3RAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAVVJREFUOE+VkjFL" +
        "glEUho8/o98gYi1+RWofRRIlBkEJjg4GOdSiODgagRF+Kg2FQw6JYVJENAoNZSISDRlBhFP+gSCI6M33" +
        "xhWhIT3wcA/nvA+XC9cmvWpYWXSvG2z/rbEZQ4ytTZvUMxZed3aBanUomKUjlcAavsvlkaAjZf8qvopF" +
        "xX0yifNwGPVYDG+ZjII9Z9zpHB05XlzBZz6vOAuFwOq2WriNRhXsWdzpHB058i3jI5VSNCMRPJZKKshz" +
        "sOdO5+hIYW4Jba9X8eB242J8HE3LUjKLPWfc6RwdOTAX+oMbw0DF4fgjcsadFunIvmcebdNUVJxOdGq1" +
        "/k36Zs640zk6kp2exbPPpzi023+lXA6XLpeCPYs7naMje5MmXgIBxVXvHYXee3g++f2KwZnO0ZG0y4NO" +
        "MDgSdOQ0kcDd+gbe0+mhYJaO+tQn8Ti2J6aGglk6P5E48Ek95wKwAAAAAElFTkSuQmCC");
    /// <summary>
    /// This image is returned by DefaultCloseButtonPressedImage for the close button's pressed
    /// state.
    /// </summary>
    private static readonly Image CloseButtonPressedImage = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAAA4AAAAOCAYAAAAfSC3RAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAV1JREFUOE+VkktL" +
        "AmEUho9/w8tCUBcSajKSTBc0wly4MHDhRqFFYIQORCNTuIgWGdTGrEWU0CbpgkVBEOVeI6x+RX/jNO+R" +
        "L4IW6QcP3+E978MwzDjIPnf1Pf586mL890TSC7S0aTmoU9/l2+Iyf5jmSKALh2oz8/xuGGMBh7amEzwo" +
        "lYSbbJabiQRfZDLcLRQEzMiwUz04ZOlz/FYsCoe6zl/9Pg9aLW6nUgJmZNipHhyqxmf5NZcTLpNJfq7V" +
        "pPhi3wAzMuxUDw6tx3S+8vuFts/HDY+HH8plEQBmZNipHhwytPhPcOb18oHL9UdEhp0S4VAlOsXXgYCw" +
        "73Zzr9kcPqlSETAjw0714NDaZIw7waCw7XQOJfvzHNlPAJiRYad6cGg1ovF9OCwc2++xY78P7k4oJPzO" +
        "VA8OlcJRftS0sYBDp5bJ54tp7uXzI4EuHPmpT6obvDIRGQl04XwDbhmlV55aGBIAAAAASUVORK5CYII=");
    /// <summary>
    /// This theme supplies only the normal new-tab image, and DefaultNewTabButtonHotImage keeps the
    /// base hot image.
    /// </summary>
    private static readonly Image NewTabButtonImage = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAH9JREFUOE/tkbEJ" +
        "wCAURJ3UFVzA1soVbLSydwGHCKQNZpALJwg2wWiaFBEefL73j/sqxH+GLyClBBkK7wTWWpBlgxACyJQB" +
        "IyulYIxBSqnCmr1H62it4ZxDjBE55wpr9ng3TFOODY2WoO8NDXqB9x5kaqgXv/6Fs+wgywm+P3gBy+Fo" +
        "MxKgxjoAAAAASUVORK5CYII=");

    /// <summary>
    /// Convert.FromBase64String throws FormatException on malformed text, and Image.FromStream
    /// throws ArgumentException if the bytes are not an image. Because this method runs from static
    /// field initializers, either failure appears as a TypeInitializationException the first time
    /// the class is used.
    /// </summary>
    private static Image LoadImage(string base64)
    {
        MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64));
        // The stream is left open when this method returns. GDI+ images usually need their source
        // stream to stay open while they are in use, and these static images live as long as the
        // program.
        return Image.FromStream(stream);
    }

    /// <summary>
    /// New version firefox theme(3.5+)
    /// </summary>
    public XTabThemeFF35()
    {
    }

    /// <summary>
    /// Scroll buttons的显示方式
    /// </summary>
    public override XTabScrollButtonType DefaultScrollButtonType => XTabScrollButtonType.BothOnTheRight;

    /// <summary>
    /// 鼠标停留在TabPage上时的Inflate值
    /// </summary>
    public override Size DefaultHotTabInflate => new Size(0, 1);
    /// <summary>
    /// 选定了的TabPage的Inflate值
    /// </summary>
    public override Size DefaultSelectedTabInflate => new Size(0, 1);

    /// <summary>
    /// TabPages之间的间距
    /// </summary>
    public override int DefaultSpaceBetweenTabs => 0;

    /// <summary>
    /// TabPage中文字的前景色
    /// </summary>
    public override Color DefaultTabForeColor => base.DefaultTabForeColor;
    /// <summary>
    /// Hot TabPage中文字的前景色
    /// </summary>
    public override Color DefaultHotTabForeColor => Color.Transparent;
    /// <summary>
    /// Hot TabPage的背景色
    /// </summary>
    public override Color DefaultHotTabBackColor => Color.FromArgb(231, 228, 214);

    /// <summary>
    /// Control的背景色
    /// </summary>
    public override Color DefaultBackColor => Color.FromArgb(200, 200, 200);

    /// <summary>
    /// Selected TabPage的Font
    /// </summary>
    public override Font DefaultSelectedTabFont
    {
        // The getter takes the first font it finds, in this order: the hosting form's font, then
        // Owner's font, then an 8.25-point generic sans-serif font. It then returns a bold copy of
        // that font, so each read creates a new Font that the caller owns.
        get
        {
            Font? font = null;
            // FindForm returns null while Owner is not yet placed on a form, and the property
            // pattern skips that case instead of dereferencing null.
            if (Owner.FindForm() is { } owner)
            {
                font = owner.Font;
            }
            if (font == null)
            {
                font = Owner.Font;
            }
            if (font == null)
            {
                // This is the last fallback, used only when neither the form nor Owner yields a
                // font.
                font = new Font(FontFamily.GenericSansSerif, 8.25F);
            }
            // The Font(Font, FontStyle) constructor keeps the family and size but replaces the
            // whole style. For example, a 9-point italic source becomes a 9-point bold font, not a
            // bold italic one.
            return new Font(font, FontStyle.Bold);
        }
    }
    /// <summary>
    /// TabPages中TabPage的背景色
    /// </summary>
    public override Color DefaultTabBackColor => Color.FromArgb(210, 205, 195);
    /// <summary>
    /// 选定了的TabPage的背景色
    /// </summary>
    public override Color DefaultSelectedTabBackColor => Color.FromArgb(231, 228, 214);
    /// <summary>
    /// 选定了的TabPage中文字的前景色
    /// </summary>
    public override Color DefaultSelectedTabForeColor => base.DefaultSelectedTabForeColor;

    /// <summary>
    /// Control的前景色
    /// </summary>
    public override Color DefaultForeColor => base.DefaultForeColor;

    /// <summary>
    /// Control、TabPage的边框颜色
    /// </summary>
    public override Color DefaultBorderColor => base.DefaultBorderColor;

    /// <summary>
    /// Control、TabPage的边框弧度值
    /// </summary>
    public override int DefaultBorderRadius => 4;
    /// <summary>
    /// TabPage的上边框弧度值
    /// </summary>
    public override int DefaultBorderTabTopRadius => 4;

    /// <summary>
    /// TabPage的内边距
    /// </summary>
    public override Padding DefaultTabPadding => new Padding(4, 2, 0, 0);

    /// <summary>
    /// New Tab button是否可见
    /// </summary>
    public override bool DefaultNewTabButtonVisible => true;
    /// <summary>
    /// New Tab button的宽度
    /// </summary>
    public override int DefaultNewTabButtonWidth => 30;
    /// <summary>
    /// New Tab button的图片按钮
    /// </summary>
    public override Image DefaultNewTabButtonImage => NewTabButtonImage;
    /// <summary>
    /// Hot New Tab button的图片按钮
    /// </summary>
    public override Image DefaultNewTabButtonHotImage => base.DefaultNewTabButtonHotImage;

    /// <summary>
    /// TabPage的最小尺寸
    /// </summary>
    public override Size DefaultMinItemSize => new Size(140, 17);

    /// <summary>
    /// 是否支持多行
    /// </summary>
    public override bool DefaultMultiline => false;

    /// <summary>
    /// Close Button的可见类型设定
    /// </summary>
    public override XTabCloseButtonVisibleType DefaultCloseButtonVisibleType => XTabCloseButtonVisibleType.MoreThanOneTab;

    /// <summary>
    /// Close Button的图片
    /// </summary>
    public override Image DefaultCloseButtonImage => CloseButtonImage;
    /// <summary>
    /// Close Button在第一选定了的TabPage中的图片
    /// </summary>
    public override Image DefaultCloseButtonImageForSelectedTab => CloseButtonImageForFirstSelectedTab;
    /// <summary>
    /// Close Button出于热样式下的图片
    /// </summary>
    public override Image DefaultCloseButtonHotImage => CloseButtonHotImage;
    /// <summary>
    /// Close Button出于按下状态下的图片
    /// </summary>
    public override Image DefaultCloseButtonPressedImage => CloseButtonPressedImage;

    /// <summary>
    /// 绘制Control的背景
    /// </summary>
    public override void PaintTabsBack(Graphics g, Rectangle clientRectangle)
    {
        // The fill uses Owner.BackColor, so a colour the user has set overrides DefaultBackColor.
        // If that colour is Transparent, the method fills nothing.
        Color topColor = Owner.BackColor;
        if (!topColor.Equals(Color.Transparent))
        {
            using LinearGradientBrush brush = new LinearGradientBrush(clientRectangle,
                topColor, ControlPaint.Dark(topColor), LinearGradientMode.Vertical);
            // Each blend factor is the share of the end colour at its position down the rectangle.
            // The fill starts as pure BackColor at the top, is 30% toward the darkened colour at
            // 40% of the height, 90% at 70%, and eases back to 80% at the bottom, so the darkest
            // band sits just above the bottom edge.
            Blend blend = new Blend();
            // GDI+ requires Positions to start at 0, end at 1, and have the same number of entries
            // as Factors (four here).
            blend.Positions = [0F, 0.4F, 0.7F, 1F];
            blend.Factors = [0F, 0.3F, 0.9F, 0.8F];
            brush.Blend = blend;
            using GraphicsPath path = GetTabsBackPath(clientRectangle);
            g.FillPath(brush, path);
        }
    }

    /// <summary>
    /// 绘制TabPage的背景
    /// </summary>
    protected override void PaintTabBackground(Graphics g, XTabPage tabPage)
    {
        // GetTabBackColor picks the colour for the tab's current state. If that colour is
        // Transparent, the method returns early and skips both the gradient and the white band
        // below.
        Color topColor = GetTabBackColor(tabPage, false);
        if (topColor.Equals(Color.Transparent))
        {
            return;
        }
        using (GraphicsPath path = GetTabPath(tabPage, true))
        {
            // The brush spans the tab's client rectangle while the fill is clipped to the tab
            // path. At 90 degrees the gradient runs top to bottom, from the state colour to its
            // ControlPaint.Light version.
            Rectangle r = GetClientRectangle(tabPage, true);
            using (LinearGradientBrush brush = new LinearGradientBrush(r,
                topColor, ControlPaint.Light(topColor), 90F))
            {
                g.FillPath(brush, path);
            }
        }
        // Rectangle is a value type, so halving rtop leaves TabInfo.ClientRectangle unchanged.
        // Integer division rounds down, so a 21-pixel-tall tab gives a 10-pixel band.
        Rectangle rtop = tabPage.TabInfo.ClientRectangle;
        rtop.Height /= 2;
        // The band's path is built with the tab's selected and hot flags, so its outline follows
        // the same top shape as the tab itself.
        using (GraphicsPath path = GetTabPath(rtop, tabPage == Owner.SelectedTab, tabPage == Owner.HotTab, false))
        {
            using SolidBrush topwhitepen = new SolidBrush(Color.FromArgb(90, Color.White));
            // An alpha of 90 out of 255 makes the band about 35% white over the gradient beneath
            // it.
            g.FillPath(topwhitepen, path);
        }
    }

    /// <summary>
    /// Paint Scroll Button
    /// </summary>
    protected override void PaintScrollButton(Graphics g, XScrollButton button, bool hot)
    {
        // Scroll buttons are drawn entirely by the base theme for every state.
        base.PaintScrollButton(g, button, hot);
    }
}
/// <summary>
/// This theme places scroll buttons on both sides and shows the close button by the
/// SelectedTabOnlyAndMoreThanOneTab rule. It keeps the base new-tab image but supplies its own hot
/// image, and it fills tabs with a gradient toward white, with a separate gradient for a hot tab
/// that is not selected. DefaultHotTabInflate is not overridden, so the base value applies.
/// </summary>
public class XTabThemeIE8 : XTabThemeBase
{
    /// <summary>
    /// No separate selected-tab close image is defined here, so
    /// DefaultCloseButtonImageForSelectedTab returns the base value for this theme.
    /// </summary>
    private static readonly Image closeButtonImage = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAKlJREFUOE/tklsK" +
        "xCAMRbv/BQhCoRb0owXBDbiHUnABglAfP+oGMigolIE+vmeEQIjeE7zJMPzPlwMIIWjRLtd17TVjDFza" +
        "FkKAeZ6rgFIKUsqaY4xh3/drcSNrrWEcx961ALZteyZuEGttByil3okbpHnhvX8HiDECIeT0heM4nkFy" +
        "zsA5r+JpmkAIUfPiSfHmdnGXZemdnXOQUgLGWK2V6ZQp3UJ+7MEH+rGcykPKl9cAAAAASUVORK5CYII=");
    /// <summary>
    /// This image is returned by DefaultCloseButtonHotImage.
    /// </summary>
    private static readonly Image closeButtonHotImage = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAcZJREFUOE+Vk7tu" +
        "4kAUhknHS6VJkxREiZQiTYrIRR4kD0FNClBKCoTYJYbdoERiFYmkI7u+ZCQkxMUWEIMB2/w5c4wHWdoi" +
        "WPo05zb/nDkjH2ToKxaLmE6n0vz2l81mM5qmHWRKpRI87xObzWYvlssldF1HJp/P88YoCmPCSBEmsShC" +
        "GMo85diO12q1GgtIZ71eE8F2XSNgf0faD1hQCUhHtiT5cXioSGJP19cq1m+34ftLFlcCQRDQHDzMicHb" +
        "G5rn57zh9+UlOre3bP88OsI/npcHbz7nw5SAVKNXUIiGjoeTk1Q33bu7OD+L6xaLxU5gtVrBcR24jgvX" +
        "jRHPz0rg/f6ecpTnnKxzuBPVgWxnNBwxQ8koJpmH+NMmf0i5oaqZzmY7Ad/30e/3FeL1FfrpaeoKZquV" +
        "qplMJjsBeZ9er8dYnQ4eNY03P+RyaN3csF0/PkaX3j2pk9dRV5jTVIUQ+CB+XV2pk7vNBoyXFzQuLjim" +
        "n53h72ML4kNgPB6nBWzbhsSyLMX/YjJv2xZGNBPVgZyoaZgwCNMwYJhkm8m6jXGckCsxGGwFCoUCZjRR" +
        "h55mH+QQ6/U6+Pet1Wool8t7UalUePMX2P4xTZsYoLoAAAAASUVORK5CYII=");
    /// <summary>
    /// This image is returned by DefaultCloseButtonPressedImage.
    /// </summary>
    private static readonly Image closeButtonPressedImage = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAdxJREFUOE+Vkj9P" +
        "20AYxt2p2fph8lVaqQxkKFD1z1AEUru0nwDm7BkStalEwGlIGaqWLgwJAqLgIqXYztlODHEIju0kZnl6" +
        "d8ZnnA60J/3k8/s+73Pv/Xkg0VEsFuG6Lpv+88hkMlI2m81IpVIJiqLg/FwVqKqKCA2apvNvHIt1nc5v" +
        "1Gq7kPL5PC/UdSIgxIRhWDDNnoD9s3is6/VsyLL8twETzhcnRlGOmaQMWHvdrsGT5cdPBJbVB6P2ZlXE" +
        "lP2fvKuUgaZpVNhDv2+j02hie3mFF8gvXuLHxiaff366gMNPZa5hXFwMki1oug7bvuRBxq/v+9hazKW6" +
        "OfxYFnmmGQyGiYHe7dKAA8cZCtRGQxi0duRUznEcDIejxIAQgtFoRLlOEZ8HOWnhWuTcW41LDarRLRiG" +
        "QR/SGOOxRxmjT+94+9lSagvk6Pg2H2mYXlyjaZrwfR9+EOCSnsfe23e8eGdpGd/ef+DzrVwO2sEB1/h+" +
        "wM1SBkEwwXQ6xde1dbGyfargihj48up1dCsrz2GfnWEyncDz/MTAsizMZjNOOAvvhekC2ono4K5BbDRv" +
        "djeeMigUCvRp6ghDuvIcN+ENYuZznuehXq9Darfbj1grlUrlv6hWq2g2mw//ADEQM7vBmtMlAAAAAElF" +
        "TkSuQmCC");
    /// <summary>
    /// This image is only the hot new-tab image; the normal new-tab image comes from the base
    /// class.
    /// </summary>
    private static readonly Image newTabButtonHotImage = LoadImage(
        "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8" +
        "YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAVhJREFUOE+9k8tK" +
        "hGAUx+ddWvUKPUbbnqVx2rjtCaRdECkhIogpTOV1pokgYqBN9AQtxrufnjzHSw1+Em068NdPOed3/t9t" +
        "NvvveD0/hMmejuOA5wfgej4Jx54fwvLuHrDwLbyBWjuAJ0en7xHItm2gqCt8tOMu3oNLKobNCb2fXX0M" +
        "sCyL0llZQsUYCUHYjYrDY6hujwbIyIVpmgOAsRJQfXysrvYcvPgcB4ZhUMeiKIChGgC5aKaE3T63OkG2" +
        "ywv+Gui6TslFkRGEQB2krirI84wK148b/k5omkYd8zSh5DzL95zQv0bhas0HqKpKC5gmMWRZOkB6J/0/" +
        "Pwj5AEVRCJDEDSDtII2Lsmid9AA8I9zDJMsyJcZRBHEStU7SdipovQc8OC4fIEkSsLwB7HbfkDhpIT8A" +
        "eDK5DkRRpG3HTlNCkCJf8wFniwWczue/ShCE6Qv119v9BW1KDYtW4Hc5AAAAAElFTkSuQmCC");

    /// <summary>
    /// This is a private copy of the decoder in the other theme, so this class's static
    /// initializers do not depend on that class. A malformed string here fails this type's
    /// initialization only.
    /// </summary>
    private static Image LoadImage(string base64)
    {
        MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64));
        return Image.FromStream(stream);
    }

    /// <summary>
    /// New version ie8 theme
    /// </summary>
    public XTabThemeIE8()
    {
    }

    /// <summary>
    /// Scroll buttons的显示方式
    /// </summary>
    public override XTabScrollButtonType DefaultScrollButtonType => XTabScrollButtonType.LeftAndRight;

    /// <summary>
    /// 选定了的TabPage的Inflate值
    /// </summary>
    public override Size DefaultSelectedTabInflate => new Size(0, 2);

    /// <summary>
    /// TabPages之间的间距
    /// </summary>
    public override int DefaultSpaceBetweenTabs => 0;

    /// <summary>
    /// TabPage中文字的前景色
    /// </summary>
    public override Color DefaultTabForeColor => base.DefaultTabForeColor;
    /// <summary>
    /// Hot TabPage中文字的前景色
    /// </summary>
    public override Color DefaultHotTabForeColor => Color.Transparent;
    /// <summary>
    /// Hot TabPage的背景色
    /// </summary>
    public override Color DefaultHotTabBackColor => Color.FromArgb(255, 163, 201, 248);

    /// <summary>
    /// Control的背景色
    /// </summary>
    public override Color DefaultBackColor => Color.FromArgb(255, 227, 238, 251);
    /// <summary>
    /// TabPages中TabPage的背景色
    /// </summary>
    public override Color DefaultTabBackColor => Color.FromArgb(255, 223, 233, 247);
    /// <summary>
    /// 选定了的TabPage的背景色
    /// </summary>
    public override Color DefaultSelectedTabBackColor => Color.FromArgb(255, 195, 221, 251);
    /// <summary>
    /// 选定了的TabPage中文字的前景色
    /// </summary>
    public override Color DefaultSelectedTabForeColor => base.DefaultSelectedTabForeColor;

    /// <summary>
    /// Control的前景色
    /// </summary>
    public override Color DefaultForeColor => base.DefaultForeColor;

    /// <summary>
    /// Control、TabPage的边框颜色
    /// </summary>
    public override Color DefaultBorderColor => base.DefaultBorderColor;

    /// <summary>
    /// Control、TabPage的边框弧度值
    /// </summary>
    public override int DefaultBorderRadius => 4;
    /// <summary>
    /// TabPage的上边框弧度值
    /// </summary>
    public override int DefaultBorderTabTopRadius => 4;

    /// <summary>
    /// TabPage的内边距
    /// </summary>
    public override Padding DefaultTabPadding => new Padding(8, 2, 0, 0);

    /// <summary>
    /// New Tab button是否可见
    /// </summary>
    public override bool DefaultNewTabButtonVisible => true;
    /// <summary>
    /// New Tab button的宽度
    /// </summary>
    public override int DefaultNewTabButtonWidth => 30;
    /// <summary>
    /// New Tab button的图片按钮
    /// </summary>
    public override Image DefaultNewTabButtonImage => base.DefaultNewTabButtonImage;
    /// <summary>
    /// Hot New Tab button的图片按钮
    /// </summary>
    public override Image DefaultNewTabButtonHotImage => newTabButtonHotImage;

    /// <summary>
    /// TabPage的最小尺寸
    /// </summary>
    public override Size DefaultMinItemSize => new Size(120, 19);

    /// <summary>
    /// 是否支持多行
    /// </summary>
    public override bool DefaultMultiline => false;

    /// <summary>
    /// Close Button的可见类型设定
    /// </summary>
    public override XTabCloseButtonVisibleType DefaultCloseButtonVisibleType => XTabCloseButtonVisibleType.SelectedTabOnlyAndMoreThanOneTab;

    /// <summary>
    /// Close Button的图片
    /// </summary>
    public override Image DefaultCloseButtonImage => closeButtonImage;
    /// <summary>
    /// Close Button出于热样式下的图片
    /// </summary>
    public override Image DefaultCloseButtonHotImage => closeButtonHotImage;
    /// <summary>
    /// Close Button出于按下状态下的图片
    /// </summary>
    public override Image DefaultCloseButtonPressedImage => closeButtonPressedImage;

    /// <summary>
    /// 绘制TabPage的背景
    /// </summary>
    protected override void PaintTabBackground(Graphics g, XTabPage tabPage)
    {
        // This uses the same state-colour lookup and Transparent early return as the other theme,
        // so no smoothing-mode change is made when nothing is drawn.
        Color topColor = GetTabBackColor(tabPage, false);
        if (topColor.Equals(Color.Transparent))
        {
            return;
        }
        // Anti-aliasing is turned off while the tab is filled, so the tab edges are drawn hard.
        // The caller's mode is saved here and restored at the end.
        SmoothingMode prevMode = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.None;
        // The null-forgiving operator assumes a selected tab exists whenever a tab is painted. The
        // value is used only to keep the hover fill off the selected tab.
        XTabPage selectedTab = Owner.SelectedTab!;
        using (GraphicsPath path = GetTabPath(tabPage, true))
        {
            Rectangle r = GetClientRectangle(tabPage, true);
            // At 90 degrees the gradient runs top to bottom, from the state colour to white,
            // across the tab's client rectangle.
            using (LinearGradientBrush brush = new LinearGradientBrush(r,
                topColor, Color.White, 90F))
            {
                g.FillPath(brush, path);
            }
            // The second fill uses Owner.HotTabBackColor, not DefaultHotTabBackColor. It is
            // skipped at design time and when that colour is Transparent.
            if (!Owner.DesignMode && !Owner.HotTabBackColor.Equals(Color.Transparent))
            {
                // The hot fill applies only to a hovered tab that is not selected, so hovering
                // over the selected tab keeps its selected look. It paints over the first gradient
                // using the same path and rectangle.
                if (tabPage == Owner.HotTab && tabPage != selectedTab)
                {
                    using (LinearGradientBrush brush = new LinearGradientBrush(r,
                        Owner.HotTabBackColor, Color.White, 90F))
                    {
                        g.FillPath(brush, path);
                    }
                }
            }
        }
        // Restoring the saved mode keeps the smoothing change from affecting whatever the caller
        // draws next with the same Graphics.
        g.SmoothingMode = prevMode;
    }

    /// <summary>
    /// Paint Scroll Button
    /// </summary>
    protected override void PaintScrollButton(Graphics g, XScrollButton button, bool hot)
    {
        // As in the other theme, scroll buttons are drawn entirely by the base class.
        base.PaintScrollButton(g, button, hot);
    }
}
