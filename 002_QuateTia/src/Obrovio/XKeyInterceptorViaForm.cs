using System;
using System.Windows.Forms;

namespace Obrovio
{
/// <summary>
/// Hotkey source that uses RegisterHotKey with a hidden form whose handle receives WM_HOTKEY
/// messages.
/// </summary>
public sealed class XKeyInterceptorViaForm : IKeyInterceptor
{
    private static readonly XLogger Logger = new XLogger("XKeyInterceptorViaForm", false);
    private readonly KeyInterceptorForm form;

    public XKeyInterceptorViaForm()
    {
        Logger.StartMethod("ctor");
        form = new KeyInterceptorForm(this);
    }

    public HotKeyDel HotKey { get; set; }
    public Form Form => form;

    public bool RegisterHotKey(int id, Keys key, bool win)
    {
        // Always reports success; nothing is registered for Keys.None.
        if (key == Keys.None) // Valid, e.g. allow Win key alone
        {
            return true;
        }

        uint modifierValue = 0;
        var args = new XKeyEventArgs(key, win);
        if (args.Alt)
        {
            modifierValue |= NativeMethods.MOD_ALT;
        }
        if (args.Control)
        {
            modifierValue |= NativeMethods.MOD_CONTROL;
        }
        if (args.Shift)
        {
            modifierValue |= NativeMethods.MOD_SHIFT;
        }
        if (args.Win)
        {
            modifierValue |= NativeMethods.MOD_WIN;
        }

        Keys keyCode = args.KeyCode;
        // KeyCode already has the modifier flags removed, so this masking does not change the
        // value.
        keyCode &= ~(Keys.Shift | Keys.Control | Keys.Alt);  // Clear flags Shift, Control, Alt specific modifiers
        int virtualKeyValue = (int)keyCode;
        bool ret = false;
        // RegisterHotKey binds the hotkey to the calling thread, so the call is marshaled to the
        // form's thread.
        if (form != null && !form.IsDisposed && form.InvokeRequired)
        {
            form.Invoke(new MethodInvoker(()
                => ret = NativeMethods.RegisterHotKey(form.Handle, id, (int)modifierValue, virtualKeyValue)));
        }
        else
        {
            // Reading Handle here creates the window on the current thread if it does not exist
            // yet.
            ret = NativeMethods.RegisterHotKey(form.Handle, id, (int)modifierValue, virtualKeyValue);
        }
        return ret;
    }

    public bool UnregisterHotKey(int id)
    {
        try
        {
            bool ret = false;
            if (form.InvokeRequired)
            {
                form.Invoke(new MethodInvoker(()
                    => ret = NativeMethods.UnregisterHotKey(form.Handle, id)));
            }
            else
            {
                ret = NativeMethods.UnregisterHotKey(form.Handle, id);
            }
            return ret;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void Dispose()
    {
        form.Dispose();
    }

    private void OnHotKey(int id)
    {
        HotKey?.Invoke(id);
    }

    private sealed class KeyInterceptorForm : Form
    {
        private const int WM_HOTKEY = 0x0312;
        private readonly XKeyInterceptorViaForm keyInterceptor;

        public KeyInterceptorForm(XKeyInterceptorViaForm owner)
        {
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            Visible = false;
            WindowState = FormWindowState.Minimized;
            keyInterceptor = owner;
        }

        // Prevent that form is initially displayed
        protected override void OnShown(EventArgs e)
        {
            try
            {
                base.OnShown(e);
                // Showing the form creates its handle, and hiding it right away keeps it off
                // screen.
                Hide();
            }
            catch
            {
            }
        }

        protected override void WndProc(ref Message m)
        {
            try
            {
                if (m.Msg == WM_HOTKEY)
                {
                    // WParam carries the id that was passed to RegisterHotKey.
                    keyInterceptor.OnHotKey(m.WParam.ToInt32()); // ID
                }
            }
            catch (Exception)
            {
            }
            base.WndProc(ref m);
        }
    }
}
}
