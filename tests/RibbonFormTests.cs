using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Obrovio.Tests
{
public class RibbonFormTests
{
    [Fact]
    public void TitleBarMenuOpensAndAClickOnARecentItemRaisesMruClick()
    {
        using (var form = new XRibbonForm { Size = new Size(600, 400), StartPosition = FormStartPosition.Manual, Location = new Point(30, 30) })
        {
            var menu = new XRibbonMenuUserControl("Recent", new[] { "first.txt", "second.txt" });
            form.TitleBarMenuForm.Content = menu;
            string clicked = null;
            menu.MruClick += (s, e) => clicked = e.Text;
            form.Show();
            ParentSession.Pump();

            var button = form.Controls.Find("TitleBarMenuButton", true)[0];
            ParentSession.ClickAt(button.PointToScreen(new Point(button.Width / 2, button.Height / 2)));
            Assert.True(form.TitleBarMenuForm.Visible);

            var strip = menu.MostRecentUseToolStrip;
            var item = strip.Items.Cast<ToolStripItem>().First(i => i.Text == "second.txt");
            ParentSession.ClickAt(strip.PointToScreen(new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2)));
            Assert.Equal("second.txt", clicked);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AutoCloseFormFadesAFormTheCursorLeftAndClosesOrHidesIt(bool onlyHide)
    {
        var form = new Form { Size = new Size(200, 150), StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) };
        form.Show();
        ParentSession.Pump();
        ParentSession.Xdotool("mousemove 900 900");
        var raised = new List<string>();
        using (var closer = new XAutoCloseForm(form, 100, 0) { OnlyHide = onlyHide })
        {
            closer.Leaving += (s, e) => raised.Add("Leaving");
            closer.Closing += (s, e) => raised.Add("Closing");
            closer.Closed += (s, e) => raised.Add("Closed");
            closer.Start();
            for (int i = 0; i < 50 && !raised.Contains("Closed"); i++)
            {
                ParentSession.Pump(100);
            }
        }
        Assert.Equal(new[] { "Leaving", "Closing", "Closed" }, raised);
        Assert.False(form.Visible);
        Assert.Equal(!onlyHide, form.IsDisposed);
        form.Dispose();
    }

    private static Bitmap Picture(Control control)
    {
        var picture = new Bitmap(control.Width, control.Height);
        control.DrawToBitmap(picture, new Rectangle(Point.Empty, control.Size));
        return picture;
    }

    private static bool SamePicture(Bitmap a, Bitmap b)
    {
        for (int x = 0; x < a.Width; x++)
        {
            for (int y = 0; y < a.Height; y++)
            {
                if (a.GetPixel(x, y) != b.GetPixel(x, y))
                {
                    return false;
                }
            }
        }
        return true;
    }

    [Fact]
    public void ButtonPaintsItsStatesImageAndTextAndRaisesClick()
    {
        using (var form = new Form { Size = new Size(300, 200), StartPosition = FormStartPosition.Manual, Location = new Point(40, 40) })
        using (var image = new Bitmap(16, 16))
        {
            using (var graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.Red);
            }
            var button = new XButton { Text = "Press", Image = image, Size = new Size(140, 40), Location = new Point(20, 20) };
            form.Controls.Add(button);
            var clicks = 0;
            button.Click += (s, e) => clicks++;
            form.Show();
            ParentSession.Pump();

            using (var normal = Picture(button))
            {
                var colors = Enumerable.Range(0, normal.Width).SelectMany(x => Enumerable.Range(0, normal.Height).Select(y => normal.GetPixel(x, y))).ToList();
                Assert.Contains(colors, c => c.R > 200 && c.G < 60 && c.B < 60);
                Assert.Contains(colors, c => c.R < 80 && c.G < 80 && c.B < 80);

                var center = button.PointToScreen(new Point(button.Width / 2, button.Height / 2));
                ParentSession.Xdotool($"mousemove {center.X} {center.Y}");
                ParentSession.Pump(800);
                using (var hot = Picture(button))
                {
                    Assert.False(SamePicture(normal, hot));
                    ParentSession.Xdotool("mousedown 1");
                    ParentSession.Pump(800);
                    using (var pressed = Picture(button))
                    {
                        Assert.False(SamePicture(hot, pressed));
                    }
                    ParentSession.Mouse("mouseup 1");
                    Assert.Equal(1, clicks);
                }

                ParentSession.Xdotool("mousemove 900 900");
                button.Enabled = false;
                ParentSession.Pump(800);
                using (var disabled = Picture(button))
                {
                    Assert.False(SamePicture(normal, disabled));
                }
            }
        }
    }

    [Fact]
    public void UacShieldBecomesTheButtonsImageAndMakesRoomBesideItsText()
    {
        using (var plain = new XButton { Text = "Admin", Size = new Size(140, 40) })
        using (var shielded = new XButton { Text = "Admin", Size = new Size(140, 40), ShowUacShield = true })
        using (var withoutShield = Picture(plain))
        using (var withShield = Picture(shielded))
        {
            Assert.Equal(new Size(16, 16), shielded.ImageToUse.Size);
            Assert.False(SamePicture(withoutShield, withShield));

            shielded.ShowUacShield = false;
            using (var turnedOff = Picture(shielded))
            {
                Assert.True(SamePicture(withoutShield, turnedOff));
            }
        }
    }

    [Fact]
    public void StripsPaintAndTheSplitContainersSplitterMoves()
    {
        using (var form = new Form { Size = new Size(400, 300), StartPosition = FormStartPosition.Manual, Location = new Point(40, 40) })
        {
            var split = new XSplitContainer { Dock = DockStyle.Fill };
            var menu = new MenuStrip { Renderer = new XToolStripRenderer() };
            var file = new XToolStripMenuItem { Text = "File" };
            file.DropDownItems.Add(new XToolStripMenuItem { Text = "Checked", Checked = true });
            menu.Items.Add(file);
            var status = new XStatusStrip();
            status.Items.Add(new ToolStripStatusLabel("Ready"));
            form.Controls.Add(split);
            form.Controls.Add(menu);
            form.Controls.Add(status);
            form.Show();
            ParentSession.Pump();

            foreach (Control strip in new Control[] { menu, status })
            {
                using (var picture = Picture(strip))
                {
                    var dark = Enumerable.Range(0, picture.Width).SelectMany(x => Enumerable.Range(0, picture.Height).Select(y => picture.GetPixel(x, y))).Count(c => c.R < 80 && c.G < 80 && c.B < 80);
                    Assert.True(dark > 10, strip.GetType().Name + " shows no text");
                }
            }

            var before = split.SplitterDistance;
            var from = split.PointToScreen(new Point(before + split.SplitterWidth / 2, split.Height / 2));
            ParentSession.Mouse($"mousemove {from.X} {from.Y} mousedown 1 mousemove {from.X - 60} {from.Y} mouseup 1");
            Assert.InRange(split.SplitterDistance, before - 70, before - 50);
        }
    }
}
}
