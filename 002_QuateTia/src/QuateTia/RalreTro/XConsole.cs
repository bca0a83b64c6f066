#region using

using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

#endregion

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Static helper functions for parts of the library dealing with console windows.
    /// </summary>
    public static class XConsole
    {
        /// <summary>
        /// Returns if stdout can be written to.
        /// </summary>
        public static bool CanConsole()
        {
            // AttachConsole succeeds only when the parent process has a console to attach to.
            // Freeing it at once means this check leaves no attachment behind.
            var success = NativeMethods.AttachConsole(NativeMethods.ATTACH_PARENT_PROCESS);
            NativeMethods.FreeConsole();
            return success;
        }

        /// <summary>
        /// Displays message in the parent console if there is one, otherwise in a message box.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="error">If true, writes to stderr or uses an error message box (e.g. for displaying an error that occured).
        /// If false, it behaves like a normal message box (e.g. for displaying additional help).</param>
        /// <param name="onlyToConsole">If true, displays no message box when there is no console</param>
        public static void DisplayMessage(string message, bool error, bool onlyToConsole = false)
        {
            // Console output reaches the parent console only while attached. Without one, the
            // message box branch below runs.
            if (NativeMethods.AttachConsole(NativeMethods.ATTACH_PARENT_PROCESS))
            {
                if (error)
                {
                    Console.Error.WriteLine();
                    Console.Error.WriteLine(message);
                }
                else
                {
                    Console.WriteLine();
                    Console.WriteLine(message);
                }
                // The Enter keystroke goes to the foreground window, which is typically the
                // console, so its prompt appears again below the message.
                SendKeys.SendWait("{ENTER}");
                // Detaching lets later calls attach again.
                NativeMethods.FreeConsole();
                return;
            }
            if (onlyToConsole)
            {
                return;
            }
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
