/*
 * Extends the designer's shortcut-key editor so that a key already assigned to another control on
 * the root form needs the user's confirmation. EditValue runs the base editor first, then
 * ConfirmShortcut decides whether the new value or the previous one is returned.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Obrovio
{
	class XShortcutKeysEditor : ShortcutKeysEditor
	{
		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			object val = base.EditValue(context, provider, value);

			if (ConfirmShortcut(context, provider, val))
			{
				return val;
			}
			// Declining the prompt returns the original value, which leaves the property
			// unchanged.
			return value;
		}

		private static bool ConfirmShortcut(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			// These cases accept the edit without asking. So do a missing designer host and a root
			// component that is not an XForm.
			if (context == null || provider == null || context.Instance == null || !(value is Keys) || ((Keys)value) == Keys.None)
			{
				return true;
			}
			IDesignerHost designerHost = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (designerHost == null)
			{
				return true;
			}
			XForm xform = designerHost.RootComponent as XForm;
			if (xform == null)
			{
				return true;
			}
			Control control = xform.GetShortcutTarget((Keys)value);
			if (control == null || control == context.Instance)
			{
				return true;
			}
			return MessageBox.Show(string.Format("Shortcut is already associated with control named '{0}'.{1}Do you want to overwrite it?", control.Name, Environment.NewLine), "Confirm shortcut", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
		}
	}
}
