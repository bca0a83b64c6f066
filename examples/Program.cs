using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obrovio.Example
{
/// <summary>
/// The library's controls in one window: an XRibbonForm holding an XTabControl, one page per group.
/// </summary>
public static class ExampleProgram
{
    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(CreateMainForm());
    }

    public static XRibbonForm CreateMainForm()
    {
        var form = new XRibbonForm { Text = "Obrovio example", Size = new Size(900, 600) };
        form.TitleBarMenuForm.Content = new XRibbonMenuUserControl("Recent", new[] { "first.txt", "second.txt" });

        var tabs = new XTabControl { Dock = DockStyle.Fill, Appearance = XTabAppearance.VS2008 };
        tabs.TabPages.Add(ButtonsPage(form));
        tabs.TabPages.Add(ValuesPage());
        tabs.TabPages.Add(TimelinePage());
        form.Controls.Add(tabs);
        tabs.BringToFront();
        return form;
    }

    private static XTabPage Page(string text, params Control[] controls)
    {
        var page = new XTabPage { Text = text, Name = text };
        var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(8), ForeColor = Color.Black };
        flow.Controls.AddRange(controls);
        page.Controls.Add(flow);
        return page;
    }

    private static XTabPage ButtonsPage(Form owner)
    {
        var message = new XButton { Text = "Message box", Name = "MessageBox", Size = new Size(120, 32) };
        message.Click += (s, e) => XMessageBox.Show(owner, "Hello from Obrovio", "Obrovio", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
        var popup = new XButton { Text = "Popup", Name = "Popup", Size = new Size(120, 32) };
        popup.Click += (s, e) => new XPopupForm { Content = new Label { Text = "A popup", ForeColor = Color.White }, CloseInsteadOfHide = true, Location = popup.PointToScreen(new Point(0, popup.Height)) }.Show(owner);
        var context = new XButton { Text = "Context form", Name = "Context", Size = new Size(120, 32) };
        context.Click += (s, e) => new XContextForm(context, XContextForm.XLocationStyle.Under, new Control[] { new Label { Text = "Item" } }, true).Show(owner);
        var autoClose = new XButton { Text = "Auto-close form", Name = "AutoClose", Size = new Size(120, 32) };
        autoClose.Click += (s, e) =>
        {
            // Shown by its caller, then watched: away from the cursor it fades down to 0 and closes.
            var closing = new Form { Text = "Closes by itself", Size = new Size(300, 150) };
            closing.Show(owner);
            var watcher = new XAutoCloseForm(closing, 2000, 0);
            closing.FormClosed += (_, _) => watcher.Dispose();
            watcher.Start();
        };
        var color = new XColorPickerButton { Name = "Color", Size = new Size(120, 32) };
        return Page("Buttons", message, popup, context, autoClose, color);
    }

    private static XTabPage ValuesPage()
    {
        var progress = new XProgressBar { Name = "Progress", Value = 40, Size = new Size(200, 20) };
        var slider = new XSlider { Name = "Slider", Size = new Size(200, 30) };
        var track = new XTrackBar { Name = "Track", Size = new Size(240, 30) };
        var text = new XTextBox { Name = "Text", Text = "Type here", Size = new Size(200, 24) };
        var label = new XLabelText { Name = "Label", Text = "A label whose text is longer than its width", Size = new Size(200, 24) };
        var panel = new XPanel { Name = "Panel", Size = new Size(120, 60), BackColor = Color.LightSteelBlue };
        return Page("Panels and values", progress, slider, track, text, label, panel, new XPictureBox { Name = "Picture", Size = new Size(60, 60) });
    }

    private static XTabPage TimelinePage()
    {
        var timeline = new TimelineControl { Name = "Timeline", Size = new Size(600, 120) };
        timeline.SetMedia(120, new TcClip { ClipStart = 20, ClipEnd = 80 });
        return Page("Timeline", timeline);
    }
}
}
