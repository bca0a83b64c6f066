using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Provides information about paint requests for XButtonBase compatible controls which can be intercepted by the Paint event.
    /// </summary>
    public class XButtonPaintHandledEventArgs : PaintEventArgs
    {
        /// <summary>
        /// Defaults to false, so painting continues unless a BeforePaint handler sets it.
        /// </summary>
        private bool handled;

        /// <summary>
        /// Constructor.
        /// </summary>
        public XButtonPaintHandledEventArgs(PaintEventArgs e) : base(e.Graphics, e.ClipRectangle)
        {
        }

        /// <summary>
        /// Gets or sets if paint event was handled.
        /// </summary>
        public bool Handled
        {
            get { return this.handled; }
            set { this.handled = value; }
        }
    }
}
