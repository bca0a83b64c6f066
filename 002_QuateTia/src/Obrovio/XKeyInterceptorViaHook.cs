using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Obrovio
{
/// <summary>
/// Hotkey source built on a low-level keyboard hook that matches the registered keys itself and can
/// swallow them.
/// </summary>
public sealed class XKeyInterceptorViaHook : IKeyInterceptor
{
    private readonly NativeMethods.LowLevelProc proc;
    private readonly Timer timer;
    private IntPtr hookHandle;
    private readonly Dictionary<int, XKeyEventArgs> registeredKeys = new Dictionary<int, XKeyEventArgs>();

    public XKeyInterceptorViaHook()
    {
        // Keep ref since WH_KEYBOARD_LL is being monitored
        proc = LowLevelKeyboardProc;
        hookHandle = NativeMethods.SetWindowsHookEx2(NativeMethods.WH_KEYBOARD_LL, proc);
        timer = new Timer();
        timer.Interval = 30 * 1000; // 30 seconds
        timer.Tick += Timer_Tick;
        // Every 30 seconds the hook is removed and installed again, in case the system has dropped
        // it.
        timer.Start(); // Sync hook if lost
    }

    public HotKeyDel HotKey { get; set; }

    public bool RegisterHotKey(int id, Keys key, bool win)
    {
        if (key == Keys.None) // Valid, e.g. allow Win key alone
        {
            return true;
        }
        // Registering the same id again replaces the earlier key.
        registeredKeys[id] = new XKeyEventArgs(key, win);
        return true;
    }

    public bool UnregisterHotKey(int id)
    {
        try
        {
            registeredKeys.Remove(id);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void Dispose()
    {
        if (hookHandle == IntPtr.Zero)
        {
            return;
        }

        timer.Dispose();
        if (!NativeMethods.UnhookWindowsHookEx(hookHandle))
        {
            // Do not throw
            NativeMethods.GetLastErrorMessage();
        }
        hookHandle = IntPtr.Zero;
        registeredKeys.Clear();
        GC.SuppressFinalize(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization | MethodImplOptions.PreserveSig)]
    public IntPtr LowLevelKeyboardProc(int code, IntPtr wparam, IntPtr lparam)
    {
        try
        {
            if (code >= 0 && (wparam == NativeMethods.WM_KEYDOWN || wparam == NativeMethods.WM_SYSKEYDOWN))
            {
                // Virtual key code only (first field of KBDLLHOOKSTRUCT)
                int kbdInput = Marshal.ReadInt32(lparam);
        #pragma warning disable CA2000
                // Handlers are called inside this loop; if one registers or unregisters a key, the
                // enumeration throws and the exception is swallowed below.
                foreach (KeyValuePair<int, XKeyEventArgs> kvp in registeredKeys)
                {
                    // Modifier state is not in the hook data, so it is read from the current key
                    // state.
                    if ((int)kvp.Value.KeyCode == kbdInput)
                    {
                        Keys key = GetModifierKey();
                        bool win = GetModifierWinKey();
                        if (kvp.Value.Modifiers == key && kvp.Value.Win == win)
                        {
                            // HotKey must be set before any matching key is pressed; a null
                            // delegate throws here and the key is passed on with zero.
                            bool handled = HotKey(kvp.Key);
                            ReRegisterHook(); // OS will unregister hook if takes too much to process
                            if (handled)
                            {
                                // A nonzero return stops the key from reaching other applications.
                                return new IntPtr(1); // E.g. PrintScreen
                            }
                        }
                    }
                }
        #pragma warning restore CA2000
            }
            return NativeMethods.CallNextHookEx(IntPtr.Zero, code, wparam, lparam);
        }
        catch (Exception)
        {
            return IntPtr.Zero;
        }
    }

    private static Keys GetModifierKey()
    {
        Keys modifier = Keys.None;
        // GetAsyncKeyState is negative while the key is held down.
        if (NativeMethods.GetAsyncKeyState((int)Keys.ShiftKey) < 0)
        {
            modifier |= Keys.Shift;
        }
        if (NativeMethods.GetAsyncKeyState((int)Keys.ControlKey) < 0)
        {
            modifier |= Keys.Control;
        }
        if (NativeMethods.GetAsyncKeyState((int)Keys.Menu) < 0)
        {
            modifier |= Keys.Alt;
        }
        return modifier;
    }

    private static bool GetModifierWinKey()
    {
        if (NativeMethods.GetAsyncKeyState((int)Keys.LWin) < 0)
        {
            return true;
        }
        if (NativeMethods.GetAsyncKeyState((int)Keys.RWin) < 0)
        {
            return true;
        }
        return false;
    }

    // Detect hook via outside changes and register again
    private void Timer_Tick(object sender, EventArgs e)
    {
        try
        {
            ReRegisterHook();
        }
        catch (Exception)
        {
        }
    }

    private void ReRegisterHook()
    {
        lock (this)
        {
            // The hook is replaced unconditionally; for a short moment no hook is installed at
            // all.
            NativeMethods.UnhookWindowsHookEx(hookHandle);
            hookHandle = NativeMethods.SetWindowsHookEx2(NativeMethods.WH_KEYBOARD_LL, proc);
        }
    }
}
}
