using System;
using System.Windows.Forms;

namespace Obrovio
{
    /// <summary>
    /// A form can not be on top of another if it's topmost.\n
    /// This will disable topmost of a form during its usage and re-enable topmost after it ends.\n
    /// Doesn't work with modal forms.\n
    /// Note \n. If you dispose a form, the owned forms are no longer be modal/owned.
    /// </summary>
    public class XDisableTopMost : IDisposable
    {
        /// <summary>
        /// Null when the constructor got a null form; wasTopMost then stays false, so Dispose never
        /// touches it.
        /// </summary>
        private readonly Form form;
        private readonly bool wasTopMost;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="form">Form to temporarily ceases be TopMost</param>
        /// <param name="disable">Required because it has to be conditional sometimes</param>
        public XDisableTopMost(Form form, bool disable)
        {
            if (form == null)
            {
                return;
            }

            this.form = form;
            if (disable && this.form.TopMost)
            {
                // TopMost is restored only if this instance cleared it, so nesting or
                // disable=false leave the form unchanged.
                this.form.TopMost = false;
                wasTopMost = true;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (wasTopMost)
            {
                form.TopMost = true;
            }
        }
    }
}
