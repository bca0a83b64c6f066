/*
 * Immutable, serializable event data that records a form's window state before and after a change.
 * Both values are fixed in the constructor and only exposed for reading.
 */
namespace QuateTia.RalreTro {
   using System;
   using System.Windows.Forms;
   [Serializable]
   public sealed class XWindowsStateChangedEventArgs : EventArgs {
      readonly FormWindowState oldWindowState;
      readonly FormWindowState newWindowState;
      public XWindowsStateChangedEventArgs (FormWindowState oldWindowState, FormWindowState newWindowState) {
         this.oldWindowState = oldWindowState;
         this.newWindowState = newWindowState;
      }
      public FormWindowState OldWindowState => oldWindowState;
      public FormWindowState NewWindowState => newWindowState;
   }
}
