/*
 * Writes a message to the parent process's console when one can be attached; otherwise it shows an
 * XMessageBox, unless onlyToConsole is set.
 */
using System;
using System.Windows.Forms;

namespace Obrovio
{
	public static class XConsole
	{
		/// <summary>
		/// Определяет, можно ли вывести информацию в консоль.
		/// </summary>
		public static bool CanConsole()
		{	
			var canconsole = NativeMethods.AttachConsole(-1);
			NativeMethods.FreeConsole(); 
			return canconsole;
		}
		
		public static void DisplayMessage(string message, bool error, bool onlyToConsole = false)
		{
			// AttachConsole(-1) attaches to the parent's console. ENTER is then sent, and
			// FreeConsole detaches again.
			if (NativeMethods.AttachConsole(-1))
			{
				if (error)
				{
					System.Console.Error.WriteLine();
					System.Console.Error.WriteLine(message);
				}
				else
				{
					System.Console.WriteLine();
					System.Console.WriteLine(message);
				}
				SendKeys.SendWait("{ENTER}");
				NativeMethods.FreeConsole();
			}
			else if (!onlyToConsole)
			{
				if (error)
				{
					XMessageBox.ShowError(null, message, XMessageBox.AssemblyName);
				}
				else
				{
					XMessageBox.Show(null, message, XMessageBox.AssemblyName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
	}
}
