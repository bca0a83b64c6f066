/*
 * Cancelable event data that carries an XScrollButton alongside the Cancel flag that handlers can
 * set.
 */
using System;
using System.ComponentModel;

namespace QuateTia.RalreTro {
    [Serializable]
    public class XScrollButtonCancelEventArgs : CancelEventArgs {
        private readonly XScrollButton button;

        public XScrollButtonCancelEventArgs(XScrollButton button) {
            this.button = button;
        }

        public XScrollButton Button {
            get { return button; }
        }
    }
}
