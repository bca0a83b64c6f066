/*
 * Clears a form's TopMost flag for the life of the object and sets it again on Dispose, but only
 * if this instance cleared it; a null form, disable false or a form not on top changes nothing.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    public class XDisableTopMost : IDisposable
    {
        private readonly Form form;
        private readonly bool disabled;

        public XDisableTopMost(Form form, bool disable)
        {
            if (form == null)
            {
                return;
            }
            this.form = form;

            if (!disable || !this.form.TopMost)
            {
                return;
            }

            form.TopMost = false;
            disabled = true;
        }

        [DebuggerStepThrough]
        public void Dispose()
        {
            if (disabled)
            {
                form.TopMost = true;
            }
        }
    }

}
