/*
 * Acts as a title-bar maximize/restore button. It reports HTMAXBUTTON for hit testing, toggles the
 * owning form between Maximized and Normal on click, and draws a glyph that matches the form's
 * current state. The brush and pen used for drawing are rebuilt whenever the client size changes,
 * because the gradient spans the client rectangle. The form found at creation is cached and reused
 * on click and paint.
 */
using System.Drawing.Drawing2D;
using NativeMethods;

namespace QuateTia.RalreTro;

public class XTitleBarMaximizeButton : XButtonBase
{
	private Brush titleBarMaxBtnBrush;
	private Pen titleBarMaxBtnPen;
	/// <summary>
	/// Cached owning form. It hides the base member of the same name and stays null until
	/// OnCreateControl or OnClick finds a form.
	/// </summary>
	private new Form? form;

	public XTitleBarMaximizeButton()
	{
		HitTestValue = HitTestValues.HTMAXBUTTON;
		BorderRadius = 1;
		BorderColor = Colors.White.WithAlpha(140).AsTitleBarForeColor();
		base.SetStyle(ControlStyles.Selectable, false);
		base.Size = new(18, 18);
	}

	protected override void OnCreateControl()
	{
		base.OnCreateControl();
		form = FindForm();
		// Enabled only when the form shows a maximize box and, for an XForm, is also sizable.
		if (form is not null) base.Enabled = form.MaximizeBox;
		if (form is XForm xForm) base.Enabled = base.Enabled && xForm.Sizable;
	}

	protected override void OnClientSizeChanged(EventArgs e)
	{
		// If building the brush throws, for instance on an empty client rectangle, the previous
		// brush and pen stay and the base handler is not called.
		try {
			titleBarMaxBtnBrush = new LinearGradientBrush(
				ClientRectangle, Colors.White100A50, Colors.White.AsTitleBarForeColor(), LinearGradientMode.Vertical
			);
			titleBarMaxBtnPen = new(titleBarMaxBtnBrush, XForm.ScaleFactor.Width);
			base.OnClientSizeChanged(e);
		} catch (Exception) { }
	}

	protected override void OnClick(EventArgs e)
	{
		base.OnClick(e);
		form ??= FindForm();
		if (form is null) return;
		// Clicks not raised from the mouse, such as PerformClick, still toggle the state.
		if (e is MouseEventArgs args && args.Button != MouseButtons.Left) return;
		if (form.WindowState == FormWindowState.Maximized)
			form.WindowState = FormWindowState.Normal;
		else
			form.WindowState = FormWindowState.Maximized;
	}

	protected override void PaintContent(Graphics g)
	{
		const int margin = 5;
		var scaledMargin = (int)(margin * XForm.ScaleFactor.Width);
		var controlWidth = ClientSize.Width - 1;
		var controlHeight = ClientSize.Height - 1;
		// Without a form the normal-state glyph is drawn; states other than Maximized and Normal
		// draw no glyph.
		switch (form?.WindowState ?? FormWindowState.Normal) {
			case FormWindowState.Maximized:
				// At 18x18 and scale 1, scaledMargin is 5 and width and height are 17, so this
				// front window is (5, 9, 5, 5) and the back window below is (7, 6, 5, 6).
				var form2Rect = new Rectangle(scaledMargin, scaledMargin + 4,
									controlWidth - 2 - scaledMargin * 2,
									controlHeight - scaledMargin * 2 - 2);
				g.DrawWindowFrame(titleBarMaxBtnPen, form2Rect);
				g.DrawLine(titleBarMaxBtnPen,
					new((int)(form2Rect.X + XForm.ScaleFactor.Width), (int)(form2Rect.Y + XForm.ScaleFactor.Height)),
					new(form2Rect.X + form2Rect.Width - 1, form2Rect.Y + 1));
				// The container scopes the clip exclusion so the back window is hidden behind the
				// front one, and the clip is restored afterwards.
				var container = g.BeginContainer();
				g.ExcludeClip(form2Rect);
				var form1Rect = new Rectangle(scaledMargin + 2, scaledMargin + 1,
									controlWidth - 2 - scaledMargin * 2,
									controlHeight - scaledMargin * 2 - 1);
				g.DrawWindowFrame(titleBarMaxBtnPen, form1Rect);
				g.DrawLine(titleBarMaxBtnPen, new(form1Rect.X + 1, form1Rect.Y + 1), new(form1Rect.X + form1Rect.Width - 1, form1Rect.Y + 1));
				g.EndContainer(container);
				break;
			case FormWindowState.Normal:
				// At 18x18 and scale 1 this frame is (5, 6, 7, 6), with title lines at y 7 and 8;
				// a third line at y 9 is drawn only above scale 1.
				g.DrawRectangle(titleBarMaxBtnPen, scaledMargin, scaledMargin + XForm.ScaleFactor.Height, controlWidth - scaledMargin * 2, controlHeight - scaledMargin * 2 - 1);
				g.DrawLine(titleBarMaxBtnPen, new(scaledMargin + 1, scaledMargin + 2), new(controlWidth - scaledMargin - 1, scaledMargin + 2));
				g.DrawLine(titleBarMaxBtnPen, new(scaledMargin + 1, scaledMargin + 3), new(controlWidth - scaledMargin - 1, scaledMargin + 3));
				if(XForm.ScaleFactor.Height > 1) g.DrawLine(titleBarMaxBtnPen, new(scaledMargin + 1, scaledMargin + 4), new(controlWidth - scaledMargin - 1, scaledMargin + 4));
				break;
		}
		base.PaintContent(g);
	}

	protected override void PaintBordersShadow(Graphics g) { }

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		// The pen and brush are released only on an explicit dispose.
		if (!disposing) return;
		if (titleBarMaxBtnPen is not null) {
			titleBarMaxBtnPen.Dispose();
			titleBarMaxBtnPen = null;
		}
		if (titleBarMaxBtnBrush is not null) {
			titleBarMaxBtnBrush.Dispose();
			titleBarMaxBtnBrush = null;
		}
	}
}
