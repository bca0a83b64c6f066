/*
 * Acts as a title-bar minimize button. It reports HTMINBUTTON for hit testing, minimizes the
 * owning form on a left or non-mouse click, and draws a single horizontal bar with a pen rebuilt
 * on each client size change.
 */
using System.Drawing.Drawing2D;
using NativeMethods;

namespace QuateTia.RalreTro;

public class XTitleBarMinimizeButton : XButtonBase
{
	private Brush titleBarMinBtnBrush;
	private Pen titleBarMinBtnPen;

	public XTitleBarMinimizeButton()
	{
		HitTestValue = HitTestValues.HTMINBUTTON;
		BorderRadius = 1;
		BorderColor = Colors.White.WithAlpha(140).AsTitleBarForeColor();
		base.SetStyle(ControlStyles.Selectable, false);
		base.Size = new(18, 18);
	}

	protected override void OnCreateControl()
	{
		base.OnCreateControl();
		var form = FindForm();
		// Enabled follows the form's Sizable() result; without a form it keeps its current value.
		if (form is not null) base.Enabled = form.Sizable();
	}


	protected override void OnClientSizeChanged(EventArgs e)
	{
		try {
			titleBarMinBtnBrush = new LinearGradientBrush(
				ClientRectangle, Colors.White100A50, Colors.White.AsTitleBarForeColor(), LinearGradientMode.Vertical
			);
			// The pen is twice the scale width, giving a thicker stroke than the maximize button's
			// glyph.
			titleBarMinBtnPen = new(titleBarMinBtnBrush, 2f * XForm.ScaleFactor.Width);
			base.OnClientSizeChanged(e);
		} catch (Exception) { }
	}

	protected override void OnClick(EventArgs e)
	{
		base.OnClick(e);
		if (e is MouseEventArgs args && args.Button != MouseButtons.Left) return;
		var form = FindForm();
		if (form is null) return;
		form.WindowState = FormWindowState.Minimized;
	}

	protected override void PaintContent(Graphics g)
	{
		const int margin = 5;
		var scaledMargin = (int)(margin * XForm.ScaleFactor.Width);
		var controlWidth = ClientSize.Width - 1;
		var controlHeight = ClientSize.Height - 1;
		// At 18x18 and scale 1 the bar runs from (5, 11) to (12, 11).
		g.DrawLine(titleBarMinBtnPen, new(scaledMargin, controlHeight - scaledMargin - 1), new(controlWidth - scaledMargin, controlHeight - scaledMargin - 1));
		base.PaintContent(g);
	}

	protected override void PaintBordersShadow(Graphics g) { }

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		// The pen and brush are released only on an explicit dispose.
		if (!disposing) return;
		if (titleBarMinBtnPen is not null) {
			titleBarMinBtnPen.Dispose();
			titleBarMinBtnPen = null;
		}
		if (titleBarMinBtnBrush is not null) {
			titleBarMinBtnBrush.Dispose();
			titleBarMinBtnBrush = null;
		}
	}
}
