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
public class ValueControlTests
{
    private static Form Show(Control control)
    {
        var form = new Form { Size = new Size(500, 200), StartPosition = FormStartPosition.Manual, Location = new Point(60, 60) };
        control.Location = new Point(10, 10);
        form.Controls.Add(control);
        form.Show();
        ParentSession.Pump(500);
        return form;
    }

    [Fact]
    public void SliderClickAndDragChangeTheValueWithTheirCause()
    {
        var slider = new XSlider { Size = new Size(202, 30), Minimum = 0, Maximum = 100, Value = 0 };
        using (Show(slider))
        {
            var causes = new List<XValueChangedCause>();
            slider.ValueChanged += (s, e) => causes.Add(e.Cause);

            var at = slider.PointToScreen(new Point(150, 15));
            ParentSession.Mouse($"mousemove {at.X} {at.Y} click 1");
            Assert.InRange(slider.Value, 70, 80);
            Assert.Equal(XValueChangedCause.MouseClick, causes[causes.Count - 1]);

            var thumb = slider.PointToScreen(new Point(slider.Value * 2, 15));
            var end = slider.PointToScreen(new Point(30, 15));
            ParentSession.Mouse($"mousemove {thumb.X} {thumb.Y} mousedown 1 mousemove {end.X} {end.Y} mouseup 1");
            Assert.InRange(slider.Value, 10, 20);
            Assert.Contains(XValueChangedCause.MouseDrag, causes);

            var past = slider.PointToScreen(new Point(-40, 15));
            ParentSession.Mouse($"mousemove {end.X} {end.Y} mousedown 1 mousemove {past.X} {past.Y} mouseup 1");
            Assert.Equal(0, slider.Value);

            var start = slider.PointToScreen(new Point(3, 15));
            var beyond = slider.PointToScreen(new Point(slider.Width + 40, 15));
            ParentSession.Mouse($"mousemove {start.X} {start.Y} mousedown 1 mousemove {beyond.X} {beyond.Y} mouseup 1");
            Assert.Equal(100, slider.Value);
        }
    }

    [Fact]
    public void TimelineCursorAndClipEdgeDragsRaiseTheirEvents()
    {
        var timeline = new TimelineControl { Size = new Size(602, 120) };
        using (Show(timeline))
        {
            timeline.SetMedia(120, new TcClip { ClipStart = 20, ClipEnd = 80 });
            ParentSession.Pump();
            using (var picture = new Bitmap(timeline.Width, timeline.Height))
            {
                // The clip (20 s to 80 s of 120 s) shows on the track below the rule.
                timeline.DrawToBitmap(picture, new Rectangle(Point.Empty, timeline.Size));
                Assert.NotEqual(picture.GetPixel(50, 80), picture.GetPixel(300, 80));
            }
            // With no CursorStartChange handler a press on the rule moves the cursor.
            var press = timeline.PointToScreen(new Point(200, 5));
            ParentSession.Mouse($"mousemove {press.X} {press.Y} mousedown 1 mouseup 1");
            ParentSession.Pump(600);
            Assert.InRange(timeline.CursorPosition, 35, 45);

            var raised = new List<string>();
            timeline.CursorStartChange += () => { raised.Add("CursorStartChange"); return true; };
            timeline.CursorChanging += position => raised.Add("CursorChanging");
            timeline.CursorEndChange += () => raised.Add("CursorEndChange");
            timeline.ClipChanging += (type, position) => { raised.Add("ClipChanging " + type); return position; };
            timeline.MediaResize += (type, position) => { raised.Add($"MediaResize {type} {position:0}"); return true; };

            var from = timeline.PointToScreen(new Point(300, 5));
            var to = timeline.PointToScreen(new Point(250, 5));
            ParentSession.Mouse($"mousemove {from.X} {from.Y} mousedown 1 mousemove {to.X} {to.Y} mouseup 1");
            ParentSession.Pump(600);
            Assert.Equal("CursorStartChange", raised[0]);
            Assert.Contains("CursorChanging", raised);
            Assert.Equal("CursorEndChange", raised[raised.Count - 1]);
            Assert.InRange(timeline.CursorPosition, 45, 55);

            raised.Clear();
            var edge = timeline.PointToScreen(new Point(101, 80));
            var moved = timeline.PointToScreen(new Point(151, 80));
            ParentSession.Mouse($"mousemove {edge.X} {edge.Y} mousedown 1 mousemove {moved.X} {moved.Y} mouseup 1");
            Assert.Contains("ClipChanging Left", raised);
            Assert.Contains(raised, r => r.StartsWith("MediaResize Left "));
        }
    }

    [Fact]
    public void TrackBarButtonsStepTheValueAndItsEventComesFromTheTrackBar()
    {
        var track = new XTrackBar { Size = new Size(260, 30), Minimum = 0, Maximum = 200, Value = 50, SmallChange = 10 };
        using (Show(track))
        {
            var senders = new List<object>();
            track.ValueChanged += (s, e) => senders.Add(s);

            var plus = track.PlusButton.PointToScreen(new Point(track.PlusButton.Width / 2, track.PlusButton.Height / 2));
            ParentSession.Mouse($"mousemove {plus.X} {plus.Y} click 1");
            Assert.Equal(60, track.Value);
            ParentSession.Pump(800);
            var minus = track.MinusButton.PointToScreen(new Point(track.MinusButton.Width / 2, track.MinusButton.Height / 2));
            ParentSession.Mouse($"mousemove {minus.X} {minus.Y} click 1");
            Assert.Equal(50, track.Value);
            Assert.NotEmpty(senders);
            Assert.All(senders, sender => Assert.Same(track, sender));
        }
    }

    [Fact]
    public void FlasherTogglesItsItemsUntilTheLastIsRemoved()
    {
        using (var flasher = new XFlasher<string> { Frequency = 50 })
        {
            var states = new List<bool>();
            flasher.ColorsChanged += (s, e) => states.Add(flasher.IsFlashed("tab"));
            flasher.Add("tab");
            ParentSession.Pump(400);
            Assert.Contains(true, states);
            Assert.Contains(false, states);
            Assert.False(flasher.IsFlashed("other"));

            flasher.Remove("tab");
            var count = states.Count;
            ParentSession.Pump(300);
            Assert.Equal(count, states.Count);
            Assert.False(flasher.Enabled);
        }
    }

    [Fact]
    public void ProgressBarPaintsItsValueWithinItsRange()
    {
        var bar = new XProgressBar { Size = new Size(200, 20), Minimum = 0, Maximum = 100, Value = 50 };
        using (Show(bar))
        {
            using (var picture = new Bitmap(bar.Width, bar.Height))
            {
                bar.DrawToBitmap(picture, new Rectangle(Point.Empty, bar.Size));
                // The filled half differs from the empty half.
                Assert.NotEqual(picture.GetPixel(40, 10), picture.GetPixel(160, 10));
            }
            Assert.Throws<ArgumentOutOfRangeException>(() => bar.Value = 101);
        }
    }

    [Fact]
    public void TextBoxTakesTypedText()
    {
        var box = new XTextBox { Size = new Size(200, 24) };
        using (var form = Show(box))
        {
            var at = box.PointToScreen(new Point(20, 10));
            ParentSession.Mouse($"mousemove {at.X} {at.Y} click 1");
            ParentSession.Mouse("type --delay 20 typed");
            Assert.Equal("typed", box.Text);
        }
    }

    /// <summary>A 1x1 GIF of two frames: a black pixel, then a white one.</summary>
    private static readonly byte[] TwoFrameGif =
    {
        0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0x80, 0, 0, 0, 0, 0, 0xFF, 0xFF, 0xFF,
        0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 1, 0,
        0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x4C, 1, 0,
        0x3B,
    };

    [Fact]
    public void ImagesAnimatorAdvancesTheFramesOfAnAnimatedImage()
    {
        using (var image = new Bitmap(new System.IO.MemoryStream(TwoFrameGif)))
        {
            XImagesAnimator animator = null;
            // The animator raises FrameChanged on the context it was built on.
            ParentSession.OffTheTestContext(() => animator = new XImagesAnimator { Frequency = 30 });
            var pixels = new HashSet<int>();
            animator.FrameChanged += (s, e) => { lock (animator.Sync) pixels.Add(image.GetPixel(0, 0).ToArgb()); };
            animator.Add(image);
            ParentSession.Pump(500);
            // Adds from two threads at once all count: the image leaves with the last Remove only.
            var start = new Barrier(2);
            var adders = Enumerable.Range(0, 2).Select(_ => new Thread(() => { start.SignalAndWait(); for (var i = 0; i < 1000000; i++) animator.Add(image); })).ToList();
            adders.ForEach(t => t.Start());
            adders.ForEach(t => t.Join());
            Assert.Equal(2000001, Enumerable.Range(1, 2000001).First(_ => animator.Remove(image)));
            animator.Dispose();

            Assert.True(XImagesAnimator.CanAnimate(image));
            Assert.Equal(new[] { Color.Black.ToArgb(), Color.White.ToArgb() }.OrderBy(c => c), pixels.OrderBy(c => c));
            Assert.Throws<ArgumentException>(() => animator.Add(new Bitmap(1, 1)));
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PanelPaintsItsTitleBarOnlyWhenShown(bool showTitleBar)
    {
        var panel = new XPanel { Size = new Size(120, 60), Text = "Panel", ShowTitleBar = showTitleBar, TitleBarBackColor = Color.DarkBlue };
        using (var form = Show(panel))
        {
            form.BackColor = Color.White;
            ParentSession.Pump();
            using (var picture = new Bitmap(panel.Width, panel.Height))
            {
                panel.DrawToBitmap(picture, new Rectangle(Point.Empty, panel.Size));
                var bottom = picture.GetPixel(5, panel.Height - 8);
                var top = picture.GetPixel(60, 20);
                Assert.Equal(showTitleBar, bottom.B > bottom.R + 40);
                Assert.Equal(showTitleBar ? 17 : 0, panel.Padding.Bottom);
                Assert.True(top.R > 200 && top.G > 200, top.ToString());
            }
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LabelTextWidensForLongTextOnlyWhenAlwaysAutoSized(bool autoSizeAlways)
    {
        var label = new XLabelText { Size = new Size(60, 24), AutoSizeAlways = autoSizeAlways };
        using (Show(label))
        {
            const string text = "A label whose text is much longer than sixty pixels";
            label.Text = text;
            ParentSession.Pump();
            int measured;
            using (var graphics = label.CreateGraphics())
            {
                measured = (int)Math.Ceiling(graphics.MeasureString(text, label.Font).Width + 1f);
            }
            Assert.Equal(autoSizeAlways ? measured : 60, label.Width);
        }
    }

    [Fact]
    public void PictureBoxKeepsItsImageWithoutXamlAndImageListAddsTheBitmapUnderItsKey()
    {
        using (var picture = new Bitmap(20, 20))
        {
            using (var graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.Red);
            }
            var box = new XPictureBox { Size = new Size(20, 20), Image = picture, ImageKey = "NoSuchKey" };
            using (Show(box))
            using (var drawn = new Bitmap(20, 20))
            {
                box.DrawToBitmap(drawn, new Rectangle(0, 0, 20, 20));
                Assert.Equal(Color.Red.ToArgb(), drawn.GetPixel(10, 10).ToArgb());
            }

            using (var list = new ImageList { ImageSize = new Size(20, 20) })
            {
                list.AddImage(picture, "Logo");
                Assert.True(list.Images.ContainsKey("Logo"));
            }
        }
    }
}
}
