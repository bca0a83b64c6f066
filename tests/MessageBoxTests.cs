using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Obrovio.Tests
{
public class MessageBoxTests
{
    [Fact]
    public void MessageBoxShowsItsTextAndReturnsTheButtonPressed()
    {
        using (var owner = new Form { Size = new Size(300, 200) })
        {
            owner.Show();
            string text = null, caption = null;
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null || text != null)
                {
                    return;
                }
                // Mono's message box keeps its text in this field.
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                caption = box.Text;
                var no = box.Controls.Cast<Control>().First(c => c is Button && c.Text.Contains("No"));
                var at = no.PointToScreen(new Point(no.Width / 2, no.Height / 2));
                ParentSession.Xdotool($"mousemove {at.X} {at.Y} click 1");
            };
            timer.Start();
            var result = XMessageBox.Show(owner, "Keep the file?", "Obrovio", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            timer.Dispose();

            Assert.Equal("Keep the file?", text);
            Assert.Equal("Obrovio", caption);
            Assert.Equal(DialogResult.No, result);
        }
    }
}
}
