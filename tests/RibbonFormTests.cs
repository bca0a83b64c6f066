using System;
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
    private static void Pump(int milliseconds = 400)
    {
        var watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    private static void ClickAt(Point screen)
    {
        Process.Start(new ProcessStartInfo("xdotool", $"mousemove {screen.X} {screen.Y} click 1") { UseShellExecute = false }).WaitForExit();
        Pump();
    }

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
            Pump();

            var button = form.Controls.Find("TitleBarMenuButton", true)[0];
            ClickAt(button.PointToScreen(new Point(button.Width / 2, button.Height / 2)));
            Assert.True(form.TitleBarMenuForm.Visible);

            var strip = menu.MostRecentUseToolStrip;
            var item = strip.Items.Cast<ToolStripItem>().First(i => i.Text == "second.txt");
            ClickAt(strip.PointToScreen(new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2)));
            Assert.Equal("second.txt", clicked);
        }
    }
}
}
