/*
 * Carries the kind of scroll about to happen to handlers of a cancellable scroll event, next to
 * the Cancel flag inherited from CancelEventArgs.
 */
using System;
using System.ComponentModel;

namespace Obrovio
{
    /// <summary>
    /// Provides information about a XTabControl.Scroll event that can be canceled.
    /// </summary>
    [Serializable]
    public class XTabScrollCancelEventArgs : CancelEventArgs
    {
        #region Constructor

        /// <summary>
        /// Cancel starts false from the parameterless base constructor; the scroll type cannot
        /// change once set.
        /// </summary>
        public XTabScrollCancelEventArgs(XTabScrollType scrollType)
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
