/*
 * Brings a WinForms Form or a WPF Window to the foreground. Each public overload reduces its
 * argument to a window handle and calls the private handle overload. That overload tries
 * SetForegroundWindow directly first. If the call is refused, it temporarily joins the foreground
 * window's input thread to the target's thread and retries. Every failure is swallowed, so callers
 * get no result either way.
 */
namespace QuateTia.RalreTro {
   using System;
   using System.Windows;
   using System.Windows.Interop;
   public static class XWindowUtils {
      public static void SetForegroundWindow (System.Windows.Forms.Form form) {
         try {
            // form.Handle is read inside the MethodInvoker handed to 硬.baj, not before the call.
            硬.baj.Invoke(form, new System.Windows.Forms.MethodInvoker(() => SetForegroundWindow(form.Handle)));
         } catch (Exception) {
         }
      }
      public static void SetForegroundWindow (Window window) {
         try {
            SetForegroundWindow(瞗.aoi.Invoke(new WindowInteropHelper(window)));
         } catch (Exception) {
         }
      }
      static void SetForegroundWindow (IntPtr handle) {
         try {
            // A true return means the window became foreground, and the thread-attach fallback is
            // skipped.
            if (NativeMethods.SetForegroundWindow(handle)) return;
            瞕.aob.Invoke();
            try {
               // Passing 0 as the second argument asks only for the thread id, not the process id.
               // Attach is paired with a detach after the retry, so the two threads' input queues
               // stay joined only for that one call.
               var foregroundThreadId = NativeMethods.GetWindowThreadProcessId(NativeMethods.GetForegroundWindow(), 0);
               var appThreadId = NativeMethods.GetWindowThreadProcessId(handle, 0);
               NativeMethods.AttachThreadInput(foregroundThreadId, appThreadId, true);
               NativeMethods.SetForegroundWindow(handle);
               NativeMethods.AttachThreadInput(foregroundThreadId, appThreadId, false);
            } catch {
            } finally {
               // The finally block runs 瞕.aoc even when the attach sequence throws, pairing it
               // with the 瞕.aob call made before the try.
               瞕.aoc.Invoke();
            }
         } catch (Exception) {
         }
      }
   }
}
