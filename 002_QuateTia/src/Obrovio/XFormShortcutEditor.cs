using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Obrovio
{
/// <summary>
/// Design-time editor for shortcut properties that asks before taking a shortcut already bound to
/// another control on the same form.
/// </summary>
internal class XFormShortcutEditor : ShortcutKeysEditor
{
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // The base editor shows the picker; if the user declines the overwrite prompt the original
        // value is returned, so the property stays unchanged.
        object ret = base.EditValue(context, provider, value);
        if (CheckValue(context, provider, ret))
        {
            return ret;
        }
        return value;
    }

    private static bool CheckValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Clearing a shortcut never conflicts, so it is accepted without a prompt.
        if (Keys.None.Equals(value))
        {
            return true;
        }
        // Without a designer context there is nothing to compare against, so the new value is
        // accepted.
        if (provider == null || context == null || context.Instance == null || value == null ||
            !(value is Keys))
        {
            return true;
        }

        var host = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
        if (host == null)
        {
            return true;
        }

        var form = host.RootComponent as XForm;
        if (form == null)
        {
            return true;
        }

        var shortcut = form.GetShortcutTarget((Keys)value);
        // A control that already owns this shortcut is not treated as a conflict.
        if (shortcut == null || (object)shortcut == context.Instance)
        {
            return true;
        }

        // The default button is No, so pressing Enter keeps the old shortcut.
        return MessageBox.Show($"Shortcut is already associated with control named '{shortcut.Name}'." +
            $"{Environment.NewLine}" + "Do you want to overwrite it?",
            "Confirm shortcut", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
            MessageBoxDefaultButton.Button2) == DialogResult.Yes;
    }
}
}
