/*
 * Passes left-button presses and releases on the status strip's sizing grip to the owning XForm as
 * mouse down and up in form client coordinates. Those messages are then swallowed. Every other
 * message, and any exception, falls through to the base handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    public class XStatusStrip : StatusStrip
    {
        protected override void WndProc(ref Message m)
        {
            try
            {
                switch (m.Msg)
                {
                    // The press position comes in screen coordinates, so it is converted to client
                    // coordinates before the grip test.
                    case NativeMethods.WM_NCLBUTTONDOWN:
                        if (SizingGrip)
                        {
                            if (FindForm() is XForm form)
                            {
                                Point loc = PointToClient(NativeMethods.GetPoint(m.LParam));
                                if (SizeGripBounds.Contains(loc))
                                {
                                    loc = PointToScreen(loc);
                                    loc = form.FormPointToClient(loc);
                                    // The press is sent with MouseButtons.None and the release
                                    // with Left; returning skips base handling for that message.
                                    form.OnMouseDown(new MouseEventArgs(MouseButtons.None, 0, loc.X, loc.Y, 0));
                                    return;
                                }
                            }
                        }
                        break;
                    case NativeMethods.WM_NCLBUTTONUP:
                        if (SizingGrip)
                        {
                            if (FindForm() is XForm form)
                            {
                                // The release point is tested against the grip bounds without
                                // conversion to client coordinates.
                                Point loc = NativeMethods.GetPoint(m.LParam);
                                if (SizeGripBounds.Contains(loc))
                                {
                                    loc = PointToScreen(loc);
                                    loc = form.FormPointToClient(loc);
                                    form.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 0, loc.X, loc.Y, 0));
                                    return;
                                }
                            }
                        }
                        break;
                }
            }
            catch { }

            // Reached by every message not handled above, including any whose handling threw.
            base.WndProc(ref m);
        }
    }
}
