/*
 * Shows message boxes that follow the owner's right-to-left setting and gray the owner with an
 * XGrayedForm overlay while the box is open. Every overload funnels into the six-argument Show.
 * That method drops an owner that is disposed or hidden and removes the overlay in a finally block
 * once the box closes.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
	public static class XMessageBox
	{
		private static readonly String assemblyName;

		public static string AssemblyName
		{
			get { return assemblyName; }
		}

		public static DialogResult ShowError(Form owner, string text, string caption)
		{
			return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(Form owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(Form owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			MessageBoxOptions messageBoxOptions = 0;

			if (IsRtlLocalizedControl(owner))
			{
				messageBoxOptions = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
			}
			if (owner != null)
			{
				if (owner.IsDisposed || !owner.Visible)
				{
					owner = null;
				}
			}
			if (XGrayedForm.IsRunningOnMono)
			{
				return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, messageBoxOptions);
			}
			// With a null owner the overlay attaches nothing, and disposing it only runs the base
			// disposal.
			XGrayedForm grayedForm = new XGrayedForm(owner);
			try
			{
				return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, messageBoxOptions);
			}
			finally
			{
				if (grayedForm != null)
				{
					grayedForm.Dispose();
				}
			}
		}

		private static bool IsRtlLocalizedControl(IWin32Window owner)
		{
			Control control = owner as Control;
			if (control != null)
			{
				return control.RightToLeft == RightToLeft.Yes;
			}
			// Without an owner control, the right-to-left choice falls back to
			// XForm.RightToLeftDefault.
			return XForm.RightToLeftDefault;
		}

		static XMessageBox()
		{
			assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
		}
	}
}
