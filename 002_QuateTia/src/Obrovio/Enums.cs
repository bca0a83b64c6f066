/*
 * Defines why a value changed and two immutable event-argument types: one carries that cause, the
 * other carries a form's window state before and after a change. XTrackBar re-raises its slider's
 * XValueChangedEventArgs unchanged and, in zoom mode, snaps only MouseDrag changes.
 */
using System;
using System.Windows.Forms;

namespace Obrovio
{
    [Serializable]
    public enum XValueChangedCause
    {
        MouseDrag,
        MouseClick,
        ValueUpdatedOnPaint,
        ValueChangedByCode,
        MinimumReached,
        MaximumReached,
        MouseWheel,
        Key
    }

    [Serializable]
    public class XValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor; receivers branch on it, as the zoom-mode snap in XTrackBar
        /// does.
        /// </summary>
        readonly XValueChangedCause cause;

        public XValueChangedEventArgs(XValueChangedCause cause)
        {
            this.cause = cause;
        }

        public XValueChangedCause Cause
        {
            get
            {
                return cause;
            }
        }
    }

    [Serializable]
    public sealed class XWindowsStateChangedEventArgs : EventArgs
    {
        readonly FormWindowState oldWindowState;
        readonly FormWindowState newWindowState;

        public XWindowsStateChangedEventArgs(FormWindowState oldWindowState, FormWindowState newWindowState)
        {
            this.oldWindowState = oldWindowState;
            this.newWindowState = newWindowState;
        }

        public FormWindowState OldWindowState
        {
            get
            {
                return this.oldWindowState;
            }
        }

        public FormWindowState NewWindowState
        {
            get
            {
                return this.newWindowState;
            }
        }
    }
}
