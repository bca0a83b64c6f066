/*
 * Carries the kind of scroll that took place to handlers of a scroll event that cannot be
 * cancelled.
 */
using System;

namespace Obrovio
{
    /// <summary>
    /// Provides information about a XTabControl.Scroll event.
    /// </summary>
    [Serializable]
    public class XTabScrollEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// The scroll type is stored once and exposed read-only through ScrollType.
        /// </summary>
        public XTabScrollEventArgs(XTabScrollType scrollType)
        {
            _scrollType = scrollType;
        }

        #endregion

        #region Public Properties

        public XTabScrollType ScrollType => _scrollType;

        #endregion

        #region Private Members

        private readonly XTabScrollType _scrollType;

        #endregion
    }
}
