/*
 * Wraps SplitContainer layout so that an ExternalException is logged instead of thrown, after
 * which both panels resume layout and a repaint is requested.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrovio
{
    [System.ComponentModel.DesignerCategory("QuateTia.RalreTro")]
    [ToolboxItem(true)]
    public class XSplitContainer : SplitContainer
    {
        private static readonly XLogger xlog = new XLogger("XSplitContainer", false);

        protected override void OnLayout(LayoutEventArgs e)
        {
            try
            {
                base.OnLayout(e);
            }
            catch (System.Runtime.InteropServices.ExternalException argEx)
            {
                xlog.Exception("OnLayout", argEx);

                // Other exception types still propagate to the caller.
                this.Panel1.ResumeLayout();
                this.Panel2.ResumeLayout();
                Invalidate();
            }
        }
    }
}
