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
}
}
