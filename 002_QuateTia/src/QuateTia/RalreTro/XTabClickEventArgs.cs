/*
 * Event data that pairs an XTabPage with the MouseEventArgs of a mouse action. Both are fixed at
 * construction and exposed read-only.
 */
using System;
using System.Windows.Forms;

namespace QuateTia.RalreTro {
    public class XTabClickEventArgs : EventArgs {
        private readonly XTabPage tabPage;
        private readonly MouseEventArgs eventArgs;
        public XTabClickEventArgs(XTabPage tabPage,
            MouseEventArgs eventArgs) {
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
