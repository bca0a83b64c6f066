using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Obrovio
{
/// <summary>
/// Global low-level mouse hook shared by every instance: the first instance installs it and the
/// last disposal removes it.
/// </summary>
public sealed class XInterceptMouse : IDisposable
{
    private static readonly object Sync = new object();
    /// <summary>
    /// The delegate is kept in a static field so the collector cannot free it while native code
    /// still calls it.
    /// </summary>
    private static readonly NativeMethods.LowLevelProc Proc = HookCallback;
    private static int counter;
    private static IntPtr hookHandle;

    public XInterceptMouse()
    {
        lock (Sync)
        {
            if (hookHandle == IntPtr.Zero)
            {
                hookHandle = NativeMethods.SetWindowsHookEx2(NativeMethods.WH_MOUSE_LL, Proc);
            }
        }
        // The counter is raised outside the lock while Dispose lowers it inside, so concurrent
        // construction and disposal can lose a count.
        counter++;
    }

    public static event MouseEventHandler MouseDown;
    public static event MouseEventHandler MouseMove;
    public static event MouseEventHandler MouseUp;
    public static event MouseEventHandler MouseRightDown;

    /// <summary>
    /// A handler sets Handled to swallow the current event; it is reset after each use so only one
    /// event is suppressed.
    /// </summary>
    public static bool Handled { get; set; }

    public void Dispose()
    {
        lock (Sync)
        {
            counter--;
            if (counter < 1)
            {
                if (hookHandle != IntPtr.Zero)
                {
                    NativeMethods.UnhookWindowsHookEx(hookHandle);
                    hookHandle = IntPtr.Zero;
                }
                counter = 0;
            }
        }
    }

    private static IntPtr HookCallback(int ncode, IntPtr wparam, IntPtr lparam)
    {
        try
        {
            if (ncode >= 0)
            {
                int umsg = wparam.ToInt32();
                switch (umsg)
                {
                    case NativeMethods.WM_LBUTTONDOWN: //513
                        if (MouseDown != null)
                        {
                            // The structure is decoded only when a subscriber exists, so events
                            // with no listener cost nothing.
                            var mllHookStruct = (NativeMethods.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lparam, typeof(NativeMethods.MSLLHOOKSTRUCT));
                            var e = new MouseEventArgs(MouseButtons.Left, 1, mllHookStruct.PT.X, mllHookStruct.PT.Y, 0);
                            MouseDown(null, e);
                        }
                        break;
                    case NativeMethods.WM_MOUSEMOVE: // 512
                        if (MouseMove != null)
                        {
                            var mllHookStruct = (NativeMethods.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lparam, typeof(NativeMethods.MSLLHOOKSTRUCT));
                            var e = new MouseEventArgs(MouseButtons.None, 0, mllHookStruct.PT.X, mllHookStruct.PT.Y, 0);
                            MouseMove(null, e);
                        }
                        break;
                    case NativeMethods.WM_LBUTTONUP: //514
                        if (MouseUp != null)
                        {
                            var mllHookStruct = (NativeMethods.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lparam, typeof(NativeMethods.MSLLHOOKSTRUCT));
                            // Up and right-down events report MouseButtons.None; only left-down
                            // reports a button.
                            var e = new MouseEventArgs(MouseButtons.None, 1, mllHookStruct.PT.X, mllHookStruct.PT.Y, 0);
                            MouseUp(null, e);
                        }
                        break;
                    case NativeMethods.WM_RBUTTONDOWN: //516
                        if (MouseRightDown != null)
                        {
                            var mllHookStruct = (NativeMethods.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lparam, typeof(NativeMethods.MSLLHOOKSTRUCT));
                            var e = new MouseEventArgs(MouseButtons.None, 1, mllHookStruct.PT.X, mllHookStruct.PT.Y, 0);
                            MouseRightDown(null, e);
                        }
                        break;
                }
            }
        }
        catch (Exception)
        {
        }

        if (Handled)
        {
            Handled = false;
            // Returning zero without calling the next hook still lets the mouse event through,
            // even when Handled is set.
            return IntPtr.Zero;
        }
        return NativeMethods.CallNextHookEx(hookHandle, ncode, wparam, lparam);
    }
}
}
