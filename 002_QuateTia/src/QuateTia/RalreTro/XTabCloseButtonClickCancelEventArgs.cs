/*
 * Cancelable event data that holds an XTabPage and the MouseEventArgs that came with it. The
 * inherited Cancel flag lets a handler report back to the code that raised the event.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuateTia.RalreTro {
    public class XTabCloseButtonClickCancelEventArgs : CancelEventArgs {
        private readonly XTabPage tabPage;
        private readonly MouseEventArgs eventArgs;
        public XTabCloseButtonClickCancelEventArgs(
            XTabPage tabPage, MouseEventArgs eventArgs) {
            this.tabPage = tabPage;
            this.eventArgs = eventArgs;
        }
        public XTabPage TabPage {
            get { return tabPage; }
        }
        public MouseEventArgs EventArgs {
            get { return eventArgs; }
        }
    }
}
