using System;
using System.IO;
using System.Windows.Forms;

namespace Obrovio
{
/// <summary>
/// Message box wrappers that apply right-to-left options and dim the owner while the box is open.
/// </summary>
public static class XMessageBox
{
    private static readonly string AssemblyNameCache = Path.GetFileNameWithoutExtension(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

    public static string AssemblyName => AssemblyNameCache;

    public static DialogResult ShowError(Form owner, string text, string caption)
    {
        return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static DialogResult Show(Form owner, string text, string caption, MessageBoxButtons buttons,
        MessageBoxIcon icon)
    {
        return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
    }

    public static DialogResult Show(Form owner, string text, string caption, MessageBoxButtons buttons,
        MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
        MessageBoxOptions options = 0;
        // Right-to-left is read from the owner before a dead owner is dropped, so a disposed owner
        // still sets the layout.
        if (IsRightToLeft(owner))
        {
            options |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
        }

        if (owner != null)
        {
            // A disposed or uncreated owner is replaced by null so the message box is shown
            // without a parent.
            if (owner.IsDisposed || !owner.Created)
            {
                owner = null;
            }
        }

        if (XGrayedForm.IsRunningOnMono)
        {
            // Avoid XGrayedForm in Mono
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options);
        }

        // The overlay is disposed when the method returns, after the modal box closes, which fades
        // the dimming out.
        using var _ = new XGrayedForm(owner);
        return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options);
    }

    private static bool IsRightToLeft(IWin32Window owner)
    {
        var ctrl = owner as Control;
        if (ctrl != null)
        {
            return ctrl.RightToLeft == RightToLeft.Yes;
        }
        // With no owner control, the form-wide default applies.
        return XForm.RightToLeftDefault;
    }
}
}
