using System;
using System.ComponentModel;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Represents a method that will handle the <see cref="XTabControl.TabScrolling"/> event.
    /// </summary>
    [Serializable]
    public class XTabScrollCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Cancel, inherited from CancelEventArgs, lets a TabScrolling handler stop the scroll; the
        /// scroll type is fixed at construction.
        /// </summary>
        readonly XTabScrollType scrollType;

        /// <summary>
        /// Initializes a new instance of the <see cref="XTabScrollCancelEventArgs"/> class.
        /// </summary>
        /// <param name="scrollType">Type of the scroll.</param>
        public XTabScrollCancelEventArgs(XTabScrollType scrollType)
        {
            this.scrollType = scrollType;
        }

        /// <summary>
        /// Gets the type of the tab scroll that happend.
        /// </summary>
        public XTabScrollType ScrollType
        {
            get { return scrollType; }
        }
    }

    /// <summary>
    /// Represents a method that will handle the <see cref="XTabControl.TabScrolled"/> event.
    /// </summary>
    [Serializable]
    public class XTabScrollEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the scroll type that was performed; it has no Cancel, since it follows the
        /// scroll.
        /// </summary>
        private readonly XTabScrollType scrollType;

        /// <summary>
        /// Initializes a new instance of the <see cref="XTabScrollEventArgs"/> class.
        /// </summary>
        /// <param name="scrollType">Type of the tab scroll that happend.</param>
        public XTabScrollEventArgs(XTabScrollType scrollType)
        {
            this.scrollType = scrollType;
        }

        /// <summary>
        /// Gets the type of the tab scroll that happend.
        /// </summary>
        public XTabScrollType ScrollType
        {
            get { return scrollType; }
        }
    }
}
