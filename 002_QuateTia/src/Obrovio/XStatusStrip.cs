/*
 * Status strip that, when its sizing grip is shown on an XForm, handles mouse moves and left
 * presses over the grip itself. It passes them to the form's internal mouse handlers in form
 * client coordinates and does not let the strip process them. All other messages, and any case
 * that throws, fall through to the base processing.
 */
using System.Windows.Forms;

namespace Obrovio
{
	public class XStatusStrip : StatusStrip
	{
		protected override void WndProc(ref Message m)
		{
			try
			{
				if (m.Msg == (int)NativeMethods.WMessages.WM_MOUSEMOVE)
				{
					if (SizingGrip)
					{
						if (FindForm() is XForm form)
						{
							// LParam holds the point in strip client coordinates; it is converted
							// to screen and then to form client coordinates.
							var loc = NativeMethods.GetPoint(m.LParam);
							if (SizeGripBounds.Contains(loc))
							{
								loc = PointToScreen(loc);
								loc = form.PointToClient(loc);

								form.OnMouseMoveInternal(new MouseEventArgs(MouseButtons.None, 0, loc.X, loc.Y, 0));
								// Returning skips base.WndProc, so the strip does not handle this
								// message.
								return;
							}
						}
					}
				}
				else if (m.Msg == (int)NativeMethods.WMessages.WM_LBUTTONDOWN)
				{
					if (SizingGrip)
					{
						if (FindForm() is XForm form)
						{
							var loc = NativeMethods.GetPoint(m.LParam);
							if (SizeGripBounds.Contains(loc))
							{
								loc = PointToScreen(loc);
								loc = form.PointToClient(loc);

								form.OnMouseDownInternal(new MouseEventArgs(MouseButtons.Left, 0, loc.X, loc.Y, 0));
								return;
							}
						}
					}
				}
			}
			catch
			{
			}

			base.WndProc(ref m);
		}
	}
}
