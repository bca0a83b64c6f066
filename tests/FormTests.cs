using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Obrovio.Tests
{
public class FormTests
{
    /// <summary>
    /// Posts to this thread's message loop, as Application.Run's context does: the popup hides
    /// itself through a post. Mono's WindowsFormsSynchronizationContext posts to the thread that
    /// used it first.
    /// </summary>
    private sealed class ThreadContext : SynchronizationContext
    {
        private readonly Control control = new Control();

        public ThreadContext()
        {
            control.CreateControl();
        }

        public override void Post(SendOrPostCallback callback, object state) => control.BeginInvoke(callback, state);
    }

    private static void Drag(Point from, Point to)
    {
        ParentSession.Mouse($"mousemove {from.X} {from.Y} mousedown 1");
        ParentSession.Mouse($"mousemove {(from.X + to.X) / 2} {(from.Y + to.Y) / 2}");
        ParentSession.Mouse($"mousemove {to.X} {to.Y} mouseup 1");
    }

    private static void Press<T>(Form form) where T : Control
    {
        var button = form.Controls.OfType<T>().Single();
        ParentSession.ClickAt(button.PointToScreen(new Point(button.Width / 2, button.Height / 2)));
    }

    [Fact]
    public void FormResizesFromItsCornerWithinItsMinimumMovesFromAnywhereAndClosesFromItsTitleBar()
    {
        var form = new XForm { Text = "Resized", Size = new Size(500, 300), MinimumSize = new Size(300, 200), StartPosition = FormStartPosition.Manual, Location = new Point(50, 50) };
        var closed = false;
        form.FormClosed += (s, e) => closed = true;
        form.Show();
        ParentSession.Pump();

        Drag(form.PointToScreen(new Point(494, 294)), form.PointToScreen(new Point(594, 354)));
        Assert.Equal(new Size(600, 360), form.Size);
        Drag(form.PointToScreen(new Point(594, 354)), form.PointToScreen(new Point(100, 100)));
        Assert.Equal(form.MinimumSize, form.Size);

        // Without MovableFromAnywhere a press in the client area moves nothing.
        Drag(form.PointToScreen(new Point(150, 100)), form.PointToScreen(new Point(210, 140)));
        Assert.Equal(new Point(50, 50), form.Location);
        form.MovableFromAnywhere = true;
        Drag(form.PointToScreen(new Point(150, 100)), form.PointToScreen(new Point(210, 140)));
        Assert.InRange(form.Location.X, 105, 110);
        Assert.InRange(form.Location.Y, 85, 90);

        Press<XTitleBarCloseButton>(form);
        Assert.True(closed);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void TitleBarMinimizesAndMaximizesTheFormAndRaisesWindowStateChanged()
    {
        ParentSession.WithWindowManager(() =>
        {
            using (var form = new XForm { Text = "States", Size = new Size(500, 300), StartPosition = FormStartPosition.Manual, Location = new Point(50, 50) })
            {
                var changes = new List<string>();
                form.WindowStateChanged += (s, e) => changes.Add(e.OldWindowState + ">" + e.NewWindowState);
                form.Show();
                ParentSession.Pump(800);

                Press<XTitleBarMinimizeButton>(form);
                ParentSession.Pump(800);
                Assert.Equal(FormWindowState.Minimized, form.WindowState);
                Assert.Equal(new[] { "Normal>Minimized" }, changes);

                form.WindowState = FormWindowState.Normal;
                ParentSession.Pump(800);
                Press<XTitleBarMaximizeButton>(form);
                ParentSession.Pump(800);
                Assert.True(form.Bounds.Contains(Screen.PrimaryScreen.Bounds), form.Bounds.ToString());
            }
        });
    }

    [Fact]
    public void ShortcutClicksItsControlButAKeyWithoutControlOrAltNotWhileATextBoxHasFocus()
    {
        ParentSession.WithWindowManager(() =>
        {
            // Shortcut keys come through the message loop's preprocessing, which DoEvents skips.
            var form = new XForm { Text = "Shortcuts", Size = new Size(400, 300), StartPosition = FormStartPosition.Manual, Location = new Point(50, 50) };
            var text = new TextBox { Location = new Point(20, 120) };
            var clicks = 0;
            var renames = 0;
            var shown = new ManualResetEventSlim();
            var loop = new Thread(() =>
            {
                var button = new XButton { Text = "Save", Location = new Point(20, 60), Size = new Size(100, 30) };
                var rename = new XButton { Text = "Rename", Location = new Point(140, 60), Size = new Size(100, 30) };
                form.Controls.Add(button);
                form.Controls.Add(rename);
                form.Controls.Add(text);
                form.SetShortcut(button, Keys.Control | Keys.S);
                form.SetShortcut(rename, Keys.F2);
                button.Click += (s, e) => Interlocked.Increment(ref clicks);
                rename.Click += (s, e) => Interlocked.Increment(ref renames);
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            loop.SetApartmentState(ApartmentState.STA);
            loop.Start();
            Assert.True(shown.Wait(10000));
            Thread.Sleep(800);

            ParentSession.Press("ctrl+s");
            ParentSession.Press("F2");
            Thread.Sleep(400);
            Assert.Equal(1, Volatile.Read(ref clicks));
            Assert.Equal(1, Volatile.Read(ref renames));

            form.Invoke((Action)(() => text.Focus()));
            Thread.Sleep(300);
            ParentSession.Press("ctrl+s");
            ParentSession.Press("F2");
            Thread.Sleep(400);
            Assert.Equal(2, Volatile.Read(ref clicks));
            Assert.Equal(1, Volatile.Read(ref renames));
            form.Invoke((Action)form.Close);
            loop.Join();
        });
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PopupFormOpensAtItsPlaceAndHidesOnEscapeOrClosesWhenDeactivated(bool closeInsteadOfHide)
    {
        ParentSession.WithWindowManager(() => ParentSession.OffTheTestContext(() =>
        {
            using (var owner = new Form { Text = "Owner", Size = new Size(400, 300), StartPosition = FormStartPosition.Manual, Location = new Point(50, 50) })
            {
                owner.Show();
                ParentSession.Pump();
                var popup = new XPopupForm { Content = new Label { Text = "A popup", Size = new Size(120, 40) }, Location = new Point(300, 200), CloseInsteadOfHide = closeInsteadOfHide };
                // Set after the controls are made: Mono's Control installs its own context.
                SynchronizationContext.SetSynchronizationContext(new ThreadContext());
                popup.Show(owner);
                popup.Activate();
                ParentSession.Pump(800);
                Assert.Equal(new Rectangle(300, 200, 120, 40), popup.Bounds);
                Assert.Equal(1, popup.Opacity);

                if (!closeInsteadOfHide)
                {
                    ParentSession.Press("Escape");
                    ParentSession.Pump();
                    Assert.False(popup.Visible);
                    Assert.False(popup.IsDisposed);
                    popup.Show(owner);
                    popup.Activate();
                    ParentSession.Pump(800);
                }
                ParentSession.ClickAt(owner.PointToScreen(new Point(30, 150)));
                ParentSession.Pump();
                Assert.False(popup.Visible);
                Assert.Equal(closeInsteadOfHide, popup.IsDisposed);
                popup.Dispose();
            }
        }));
    }
}
}
