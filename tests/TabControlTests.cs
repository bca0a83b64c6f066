using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Obrovio.Tests
{
public class TabControlTests
{
    private static (Form, XTabControl) ShowTabs(int pages)
    {
        var form = new Form { Size = new Size(500, 300), StartPosition = FormStartPosition.Manual, Location = new Point(50, 50) };
        var tabs = new XTabControl { Dock = DockStyle.Fill };
        for (int i = 0; i < pages; i++)
        {
            tabs.TabPages.Add(new XTabPage { Text = "Page " + i });
        }
        form.Controls.Add(tabs);
        form.Show();
        ParentSession.Pump(500);
        return (form, tabs);
    }

    private static Point Center(Rectangle rectangle) => new Point(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);

    [Fact]
    public void ClickingATabSelectsItAndRaisesTheSelectionEvents()
    {
        var (form, tabs) = ShowTabs(3);
        using (form)
        {
            var raised = new List<string>();
            tabs.Selecting += (s, e) => raised.Add("Selecting " + e.TabPage.Text);
            tabs.Selected += (s, e) => raised.Add("Selected " + e.TabPage.Text);
            tabs.SelectedIndexChanged += (s, e) => raised.Add("SelectedIndexChanged " + tabs.SelectedIndex);

            ParentSession.ClickAt(tabs.PointToScreen(Center(tabs.TabPages[2].TabInfo.ClientRectangle)));

            Assert.Equal(2, tabs.SelectedIndex);
            Assert.Equal(new[] { "Selecting Page 2", "Selected Page 2", "SelectedIndexChanged 2" }, raised);

            // A Selecting handler that cancels keeps the selection where it is.
            tabs.Selecting += (s, e) => e.Cancel = true;
            ParentSession.ClickAt(tabs.PointToScreen(Center(tabs.TabPages[0].TabInfo.ClientRectangle)));
            Assert.Equal(2, tabs.SelectedIndex);
        }
    }

    [Theory]
    [InlineData(XTabAppearance.XP)]
    [InlineData(XTabAppearance.VS2008)]
    [InlineData(XTabAppearance.Ribbon)]
    [InlineData(XTabAppearance.IE8)]
    [InlineData(XTabAppearance.FF35)]
    public void EachThemePaintsAndRaisesThemeChanged(XTabAppearance appearance)
    {
        var (form, tabs) = ShowTabs(2);
        using (form)
        {
            var changed = 0;
            tabs.ThemeChanged += (s, e) => changed++;
            tabs.Appearance = appearance;
            ParentSession.Pump();
            using (var before = new Bitmap(tabs.Width, tabs.Height))
            {
                tabs.DrawToBitmap(before, new Rectangle(Point.Empty, tabs.Size));
                var tab = tabs.TabPages[1].TabInfo.ClientRectangle;
                Assert.Equal(1, changed);
                Assert.Equal(appearance, tabs.Appearance);
                // The tab is painted: its border, background and text give it several colors.
                var colors = new HashSet<int>();
                for (int x = tab.Left; x < tab.Right; x++)
                {
                    for (int y = tab.Top; y < tab.Bottom; y++)
                    {
                        colors.Add(before.GetPixel(x, y).ToArgb());
                    }
                }
                Assert.True(colors.Count > 3, colors.Count + " colors");
            }
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CloseButtonRaisesTabCloseButtonClickedAndThePageGoesUnlessCancelled(bool cancel)
    {
        var (form, tabs) = ShowTabs(3);
        using (form)
        {
            tabs.CloseButtonVisibleType = XTabCloseButtonVisibleType.Always;
            ParentSession.Pump();
            var page = tabs.TabPages[1];
            XTabPage clicked = null;
            tabs.TabCloseButtonClicked += (s, e) => { clicked = e.TabPage; e.Cancel = cancel; };

            ParentSession.ClickAt(tabs.PointToScreen(Center(tabs.TabTheme.GetCloseButtonRectangle(page))));

            Assert.Same(page, clicked);
            Assert.Equal(cancel ? 3 : 2, tabs.TabPages.Count);
            Assert.Equal(cancel, tabs.TabPages.Contains(page));
        }
    }

    [Fact]
    public void ScrollButtonsScrollTabsThatDoNotFit()
    {
        var (form, tabs) = ShowTabs(20);
        using (form)
        {
            tabs.Multiline = false;
            ParentSession.Pump();
            var raised = new List<string>();
            tabs.TabScrolling += (s, e) => raised.Add("TabScrolling " + e.ScrollType);
            tabs.TabScrolled += (s, e) => raised.Add("TabScrolled " + e.ScrollType);
            var firstTab = tabs.TabPages[0].TabInfo.ClientRectangle;

            // A press scrolls once at once; the release comes before the repeat starts.
            ParentSession.ClickAt(tabs.PointToScreen(Center(tabs.ScrollButton.ScrollRightButtonBounds)));

            Assert.Equal(new[] { "TabScrolling Right", "TabScrolled Right" }, raised);
            Assert.True(tabs.TabPages[0].TabInfo.ClientRectangle.X < firstTab.X);
        }
    }
}
}
