/*
 * Carries the cause of a value change, so handlers such as zoom-mode snapping can react only to
 * some causes.
 */
using System;
using System.Windows.Forms;
namespace QuateTia.RalreTro
{
    [Serializable]
    public class XValueChangedEventArgs : EventArgs
    {
        private readonly XValueChangedCause cause;
        public XValueChangedEventArgs(XValueChangedCause cause)
        {
            this.cause = cause;
        }
        public XValueChangedCause Cause { get { return cause; } }
    }
}
