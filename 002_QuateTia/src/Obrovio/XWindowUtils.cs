using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

// Base:
// https://stackoverflow.com/questions/4005678/how-to-bring-window-to-front-with-focus
// https://stackoverflow.com/questions/917510/bringing-a-wpf-window-to-the-front/34358466#34358466

namespace Obrovio
{
    public static class XWindowUtils
    {
        #region "STATIC METHODS"

        /// <summary>
        /// Bring the given Windows Forms form to the front.
        /// </summary>
        /// <param name="form">Windows Forms form</param>
        public static void SetForegroundWindow(Form form)
        {
            try
            {
                // Posts the call to the form's UI thread. If the form has no handle yet,
                // BeginInvoke throws, the error is swallowed and nothing happens.
                form.BeginInvoke((MethodInvoker)delegate
                {
                    SetForegroundWindow(form.Handle);
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Bring the given WPF window to the front.
        /// </summary>
        /// <param name="window">WPF window</param>
        public static void SetForegroundWindow(Window window)
        {
            try
            {
                // No handle exists before the WPF window has one.
                SetForegroundWindow(new WindowInteropHelper(window).Handle);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Brings the window with the given handle to the foreground.
        /// This method should preferrably be called through a method that takes a <see cref="Form"/> as a parameter.
        /// </summary>
        /// <param name="handle">Window handle</param>
        static void SetForegroundWindow(IntPtr handle)
        {
            try
            {
                // The plain call comes first. Windows can refuse a foreground change and report
                // false, and only then does the input-attach path run.
                if (!NativeMethods.SetForegroundWindow(handle))
                {
                    // AttachThreadInput works on OS threads, so the managed thread is pinned to
                    // its OS thread while attached.
                    System.Threading.Thread.BeginThreadAffinity();
                    try
                    {
                        uint foreThread = NativeMethods.GetWindowThreadProcessId(NativeMethods.GetForegroundWindow(), 0);
                        uint appThread = NativeMethods.GetWindowThreadProcessId(handle, 0);
                        // Joining the foreground window's input queue with the target window's
                        // lets the second SetForegroundWindow take effect. The queues are detached
                        // right after.
                        NativeMethods.AttachThreadInput(foreThread, appThread, true);
                        NativeMethods.SetForegroundWindow(handle);
                        NativeMethods.AttachThreadInput(foreThread, appThread, false);
                    }
                    catch
                    {
                        // Intentionally swallow exceptions.
                    }
                    finally
                    {
                        System.Threading.Thread.EndThreadAffinity();
                    }
                }
            }
            catch (Exception) { }
        }

        #endregion
    }
}
