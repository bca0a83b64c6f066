/*
 * Keeps the two scroll buttons drawn on an XTabControl's tab strip: their bounds, enabled flags
 * and one shared hot or pressed state, where each change repaints only the button areas of the
 * owner. The owner forwards mouse and size notifications; a press on a button fires one click at
 * once and starts a 200 ms timer that repeats the click until mouse up, mouse leave or a capture
 * change stops it. Each click goes through the owner's FireScrollButtonClick with cancellable
 * arguments and scrolls only if not cancelled and the button is enabled. The base class computes
 * no layout; the two subclasses set all four rectangles in OnClientSizeChanged, with both buttons
 * at the right end or one at each end. Owner must be assigned before any click, layout or color
 * lookup, since those read it without a null check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obrovio
{
    public class XTabScrollButtonsBase : IDisposable
    {
        #region Constants

        /// <summary>
        /// ShadowSize is the width of the shadow pen and is added to the button widths in the
        /// subclass layouts.
        /// </summary>
        public readonly int ShadowSize = 1;
        public readonly int Offsetx = 2;
        public readonly int Offsety = 3;

        #endregion

        #region Constructor 

        /// <summary>
        /// Padding starts at 2 to match the DefaultValue on ScrollButtonPadding, and the shadow pen
        /// is white at alpha 70. The Windows Forms timer ticks on the UI thread every 200 ms and
        /// drives the auto-repeat while a button is held.
        /// </summary>
        public XTabScrollButtonsBase()
        {
            _padding = 2;
            _scrollButtonShadowPen = new Pen(Color.FromArgb(70, Color.White), ShadowSize);
            _timer = new Timer();
            _timer.Interval = 200;
            _timer.Tick += Timer_Tick;
        }

        #endregion

        #region Public Members

        [Category("Appearance")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Pen to use for painting button's shadow.")]
        public virtual Pen ScrollButtonShadowPen
        {
            get
            {
                return _scrollButtonShadowPen;
            }
            // The instance owns the pen: the one being replaced is disposed here and the current
            // one in Dispose, so a pen passed in must not be disposed or reused elsewhere
            // afterwards. Assigning the same pen again does nothing.
            protected set
            {
                if (_scrollButtonShadowPen == value)
                    return;

                if (_scrollButtonShadowPen != null)
                    _scrollButtonShadowPen.Dispose();

                _scrollButtonShadowPen = value;

                Invalidate();
            }
        }

        [Category("Appearance")]
        [DefaultValue(2)]
        [Description("Space between the tabs area of the XTabControl.")]
        public virtual int ScrollButtonPadding
        {
            get
            {
                return _padding;
            }
            // Repeating the current value returns before the range check; a negative value throws.
            // Only a created, undisposed owner is repainted, and the button rectangles keep the
            // old padding until the next OnClientSizeChanged recomputes them.
            set
            {
                if (_padding == value)
                    return;

                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");

                _padding = value;

                if (_owner == null) return;
                if (_owner.IsDisposed) return;
                if (_owner.Created == false) return;

                _owner.Invalidate();
            }
        }
        public virtual XTabControl Owner
        {
            get => _owner;
            // Only this assembly and subclasses can assign the owner; Dispose sets it back to
            // null.
            protected internal set => _owner = value;
        }
        /// <summary>
        /// The base reports Custom; each subclass overrides this with its own layout kind.
        /// </summary>
        public virtual XTabScrollButtonType ButtonType => XTabScrollButtonType.Custom;

        [Browsable(false)]
        public virtual Rectangle ScrollLeftButtonBounds
        {
            get
            {
                return _leftButtonBounds;
            }
            protected set
            {
                _leftButtonBounds = value;
            }
        }

        [Browsable(false)]
        [Description("Bounds of the button for scrolling the tabs to the right.")]
        public virtual Rectangle ScrollRightButtonBounds
        {
            get
            {
                return _rightButtonBounds;
            }
            protected set
            {
                _rightButtonBounds = value;
            }
        }

        [Browsable(false)]
        [Description("Bounds of the button for scrolling the tabs to the left.")]
        public virtual Rectangle ScrollLeftButtonClientRectangle
        {
            get
            {
                return _leftButtonClientRectangle;
            }
            protected set
            {
                _leftButtonClientRectangle = value;
            }
        }

        [Browsable(false)]
        [Description("Client rectangle of the button for scrolling the tabs to the right.")]
        public virtual Rectangle ScrollRightButtonClientRectangle
        {
            get
            {
                return _rightButtonClientRectangle;
            }
            protected set
            {
                _rightButtonClientRectangle = value;
            }
        }

        [Browsable(false)]
        [Description("Indicates whether the user can scroll tabs to the left.")]
        public virtual bool ScrollLeftButtonEnabled
        {
            get
            {
                return _leftButtonEnabled;
            }
            // Disabling the left button while it is hot or pressed drops the state to Normal,
            // whose setter repaints, so the Invalidate below is skipped in that case; any other
            // change repaints directly.
            set
            {
                if (_leftButtonEnabled == value)
                    return;

                _leftButtonEnabled = value;

                if (_leftButtonEnabled == false)
                if ((_buttonState == XScrollButtonState.LeftButtonIsHot) ||
                    (_buttonState == XScrollButtonState.LeftButtonIsPressed))
                {
                    ButtonsState = XScrollButtonState.Normal;
                    return;
                }

                Invalidate();
            }
        }
        
        [Browsable(false)]
        [Description("Indicates whether the user can scroll tabs to the right.")]
        public virtual bool ScrollRightButtonEnabled
        {
            get
            {
                return _rightButtonEnabled;
            }
            // Mirrors ScrollLeftButtonEnabled for the right button.
            set
            {
                if (_rightButtonEnabled == value)
                    return;

                _rightButtonEnabled = value;

                if (_rightButtonEnabled == false)
                    if ((_buttonState == XScrollButtonState.RightButtonIsHot) ||
                        (_buttonState == XScrollButtonState.RightButtonIsPressed))
                    {
                        ButtonsState = XScrollButtonState.Normal;
                        return;
                    }

                Invalidate();
            }
        }
        
        [Browsable(false)]
        [Description("Current scroll buttons' state.")]
        public XScrollButtonState ButtonsState
        {
            get
            {
                return _buttonState;
            }
            // Both buttons share this single state, so at most one is hot or pressed at a time; a
            // change repaints both buttons.
            protected set
            {
                if (_buttonState == value)
                    return;

                _buttonState = value;

                Invalidate();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>        
        public bool IsDisposed => _disposed;

        /// <summary>
        /// These read the owner directly and throw NullReferenceException when no owner is set.
        /// </summary>
        protected Color HotTabBackColor => _owner.HotTabBackColor;

        protected Pen BorderPen => _owner.BorderPen;

        /// <summary>
        /// Buttons span the height of a selected tab: tab height plus the selected-tab inflation
        /// plus 1, so TabHeight 20 with an inflate height of 2 gives 23.
        /// </summary>
        protected virtual int MaxHeight => (_owner.TabHeight + _owner.SelectedTabInflate.Height + 1);

        /// <summary>
        /// Invalidates the buttons.
        /// </summary>        
        public virtual void Invalidate()
        {
            // Does nothing after disposal, without an owner, or before the owner is created;
            // otherwise only the two bound rectangles are repainted, not the whole owner.
            if (_disposed) return;
            if (_owner == null) return;
            if (_owner.IsDisposed == true) return;
            if (_owner.Created == false) return;

            _owner.Invalidate(this.ScrollLeftButtonBounds);
            _owner.Invalidate(this.ScrollRightButtonBounds);
        }

        /// <summary>
        /// Notifies the instance that the handle for its owner is created.
        /// </summary>        
        public virtual void OnCreateControl()
        {
            // Runs the subclass layout when the owner is created, so the rectangles are set then
            // and not only after the owner's first resize.
            OnClientSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Notifies the instance that the client size of the its owner has changed.
        /// </summary>        
        public virtual void OnClientSizeChanged(EventArgs e)
        {

        }

        /// <summary>
        /// Notifies the instance that the mouse button has been pressed over the its owner control.
        /// </summary>        
        public virtual bool OnMouseDown(MouseEventArgs e)
        {
            if (_disposed)
                return false;

            // A press on either button sets the pressed state and fires one click at once, then
            // records the button in the timer's Tag and starts the timer so PerformAutoScroll
            // repeats it. This happens for a disabled button too: the click is still raised, but
            // OnScrollButtonClick does not scroll. Returning true tells the caller the press
            // landed on a scroll button.
            XScrollButton buttonHit = GetHitTest(e.Location);

            switch (buttonHit)
            {
                case XScrollButton.Left:

                    this.ButtonsState = XScrollButtonState.LeftButtonIsPressed;
                    OnScrollButtonClick(XScrollButton.Left);

                    _timer.Tag = XScrollButton.Left;
                    _timer.Start();

                    return true;

                case XScrollButton.Right:

                    this.ButtonsState = XScrollButtonState.RightButtonIsPressed;
                    OnScrollButtonClick(XScrollButton.Right);

                    _timer.Tag = XScrollButton.Right;
                    _timer.Start();

                    return true;

                // GetHitTest in this class never returns Both; None and any other value report
                // that no button was hit.
                case XScrollButton.Both:
                    return false;

                case XScrollButton.None:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Notifies the instance that the mouse button has been released over the its owner control.
        /// </summary>
        public virtual void OnMouseUp(MouseEventArgs e)
        {
            // Stopping the timer ends the auto-repeat wherever the mouse is released.
            _timer.Stop();
            this.ButtonsState = XScrollButtonState.Normal;
        }

        /// <summary>
        /// Performs hit test for the specified point.
        /// </summary>        
        public virtual XScrollButton GetHitTest(Point point)
        {
            // Left is tested first, so a point inside both bounds counts as the left button.
            if (this.ScrollLeftButtonBounds.Contains(point))
                return XScrollButton.Left;

            if (this.ScrollRightButtonBounds.Contains(point))
                return XScrollButton.Right;

            return XScrollButton.None;
        }

        /// <summary>
        /// Scrolls the tabs to the left.
        /// </summary>
        public virtual void ScrollLeft()
        {
            // Delegates the scrolling itself to the owner; there must be an owner.
            _owner.ScrollLeft();
        }

        /// <summary>
        /// Scrolls the tabs to the right.
        /// </summary>
        public virtual void ScrollRight()
        {
            _owner.ScrollRight();
        }

        /// <summary>
        /// Notifies the instance that the mouse pointer has been moved over the its owner control.
        /// </summary>
        public virtual bool OnMouseMove(MouseEventArgs e)
        {
            // Hot state is set only for an enabled button; over a disabled one the state stays
            // Normal, but the method still returns true to say the pointer is over a button area.
            // Moving while a button is held replaces its pressed state with hot, and the timer
            // keeps repeating until mouse up.
            Point location = e.Location;
            bool isInsideLeft = ScrollLeftButtonBounds.Contains(location);
            bool isInsideRight = ScrollRightButtonClientRectangle.Contains(location);

            if (isInsideLeft | isInsideRight)
            {
                if (isInsideLeft && _leftButtonEnabled)
                    ButtonsState = XScrollButtonState.LeftButtonIsHot;
                else if (isInsideRight && _rightButtonEnabled)
                    ButtonsState = XScrollButtonState.RightButtonIsHot;
                else
                    ButtonsState = XScrollButtonState.Normal;

                return true;
            }

            ButtonsState = XScrollButtonState.Normal;
            return false;
        }

        /// <summary>
        /// Notifies the instance that the mouse pointer has left the its owner control.
        /// </summary>
        public virtual void OnMouseLeave(EventArgs e)
        {
            _timer.Stop();

            this.ButtonsState = XScrollButtonState.Normal;
        }
        
        /// <summary>
        /// Runs the managed cleanup once and takes the instance off the finalizer queue.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Losing mouse capture counts as a release: the auto-repeat stops and both buttons return
        /// to Normal.
        /// </summary>
        protected internal virtual void OnMouseCaptureChanged(EventArgs e)
        {
            _timer.Stop();
            this.ButtonsState = XScrollButtonState.Normal;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Performs auto-scrolling.
        /// </summary>        
        protected virtual void PerformAutoScroll()
        {
            // A tick after disposal does nothing. Otherwise _timer.Tag is unboxed back to the
            // button OnMouseDown stored, so the timer must be started only after Tag is assigned.
            if (_disposed)
                return;

            OnScrollButtonClick((XScrollButton)_timer.Tag);
        }

        /// <summary>
        /// Raises the click event for the appropriate button.
        /// </summary>        
        protected virtual void OnScrollButtonClick(XScrollButton button)
        {
            // The owner's handlers see the event before any scrolling and can set Cancel to stop
            // it. The event is raised even for a disabled button and for None or Both, but only an
            // enabled Left or Right button scrolls.
            XScrollButtonCancelEventArgs e = new XScrollButtonCancelEventArgs(button);

            FireScrollButtonClick(e);

            if (button == XScrollButton.Left)
            {
                if (!e.Cancel && this.ScrollLeftButtonEnabled)
                    ScrollLeft();
            }
            else if (button == XScrollButton.Right)
            {
                if (!e.Cancel && this.ScrollRightButtonEnabled)
                    ScrollRight();
            }
        }

        /// <summary>
        /// Raises the scroll button clicked event.
        /// </summary>        
        protected virtual void FireScrollButtonClick(XScrollButtonCancelEventArgs e)
        {
            // Passes the arguments on to the owner; there must be an owner.
            _owner.FireScrollButtonClick(e);
        }
        
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="XTabScrollButtonsBase"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // All cleanup runs only on the disposing path and only once, so the finalizer's
            // Dispose(false) releases nothing. Tick is unhooked before the timer is disposed so no
            // further PerformAutoScroll call reaches this instance, and the owner reference is
            // dropped.
            if (disposing)
            {
                if (_disposed == false)
                {
                    _disposed = true;

                    if (_timer != null)
                    {
                        _timer.Tick -= Timer_Tick;
                        _timer.Dispose();
                        _timer = null;
                    }

                    if (_scrollButtonShadowPen != null)
                    {
                        _scrollButtonShadowPen.Dispose();
                        _scrollButtonShadowPen = null;
                    }

                    _owner = null;
                }
            }
        }

        #endregion

        #region Finalizer

        /// <summary>
        /// Calls Dispose(false), which in this class does no work; a subclass overriding
        /// Dispose(bool) can act on this path.
        /// </summary>
        ~XTabScrollButtonsBase()
        {
            Dispose(false);
        }
        
        #endregion

        #region Event Handlers

        private void Timer_Tick(object sender, EventArgs e)
        {
            PerformAutoScroll();
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Validated as non-negative by ScrollButtonPadding.
        /// </summary>
        private int _padding;
        private XTabControl _owner;

        // Scroll buttons shadow
        private Pen _scrollButtonShadowPen;

        // Bounds of the scroll buttons
        private Rectangle _leftButtonBounds;
        private Rectangle _leftButtonClientRectangle;
        /// <summary>
        /// The enabled flags start false, so neither button can turn hot or scroll until the owner
        /// enables it.
        /// </summary>
        private bool _leftButtonEnabled;
        private Rectangle _rightButtonBounds;
        private Rectangle _rightButtonClientRectangle;
        private bool _rightButtonEnabled;
        private XScrollButtonState _buttonState;

        /// <summary>
        /// Provides auto-scrolling functionality.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Set once by Dispose(true) and checked by Invalidate, OnMouseDown and PerformAutoScroll.
        /// </summary>
        private bool _disposed;

        #endregion
    }
    
    /// <summary>
    /// Places both buttons side by side at the right end of the tab area, with the right button
    /// outermost.
    /// </summary>
    public class XTabScrollButtonsBothOnTheRight : XTabScrollButtonsBase
    {
        public override XTabScrollButtonType ButtonType => XTabScrollButtonType.BothOnTheRight;

        public override void OnClientSizeChanged(EventArgs e)
        {
            // Needs an owner whose FirstVisibleTab is not null. A button is as wide as the letter
            // A in the owner's font plus 4 and as tall as that tab's text rectangle; PlatformID
            // values below Unix are the Windows family, which gets one extra pixel of height.
            Rectangle tabsArea = this.Owner.TabsBounds;
            int buttonHeight = this.MaxHeight;

            Size buttonSize;

            using (Graphics g = this.Owner.CreateGraphics())
            {
                int textHeight;

                if (Environment.OSVersion.Platform < PlatformID.Unix)
                {
                    textHeight = this.Owner.FirstVisibleTab.TabInfo.TextRectangle.Height + 1;
                }
                else
                {
                    textHeight = this.Owner.FirstVisibleTab.TabInfo.TextRectangle.Height;
                }                

                SizeF aSize = g.MeasureString("A", this.Owner.Font);             

                buttonSize = new Size((int)aSize.Width + 4, textHeight);
            }

            // Example with tabsArea.Right 400, padding 2, shadow 1 and a 15-pixel button: the
            // right bounds start at 400 - 2 - 15 - 1 + 1 = 383 and are 18 wide, at the top of the
            // tab area and MaxHeight tall.
            Rectangle rightButtonBounds = new Rectangle(
                tabsArea.Right - this.ScrollButtonPadding - buttonSize.Width - this.ShadowSize + 1,
                tabsArea.Top,
                buttonSize.Width + this.ShadowSize + this.ScrollButtonPadding,
                buttonHeight);

            this.ScrollRightButtonBounds = rightButtonBounds;

            // The client rectangle shares the bounds' left edge and ends 4 pixels above their
            // bottom; in the example it is at x 383 and 15 wide.
            Rectangle rightButtonClientRectangle = new Rectangle(rightButtonBounds.Left, 
                   rightButtonBounds.Bottom - 4 - buttonSize.Height,
                   buttonSize.Width,
                   buttonSize.Height);

            this.ScrollRightButtonClientRectangle = rightButtonClientRectangle;

            // The left client rectangle sits just left of the right one with the same size, at x
            // 368 in the example; its bounds add one pixel on the left, giving x 367 and width 16,
            // with the right bounds' top and height.
            Rectangle leftButtonClientRectangle = new Rectangle(rightButtonClientRectangle.X - rightButtonClientRectangle.Width, 
                rightButtonClientRectangle.Y,
                rightButtonClientRectangle.Width,
                rightButtonClientRectangle.Height);

            this.ScrollLeftButtonClientRectangle = leftButtonClientRectangle;

            Rectangle leftButtonBounds = new Rectangle(leftButtonClientRectangle.X - 1,
                rightButtonBounds.Y,
                leftButtonClientRectangle.Width + 1,
                rightButtonBounds.Height);

            this.ScrollLeftButtonBounds = leftButtonBounds;
        }
    }        
    
    /// <summary>
    /// Places the right button at the right end of the tab area and the left button at its start.
    /// </summary>
    public class XTabScrollButtonsLeftAndRight : XTabScrollButtonsBase
    {
        public override XTabScrollButtonType ButtonType => XTabScrollButtonType.LeftAndRight;

        public override void OnClientSizeChanged(EventArgs e)
        {
            // Button size comes from the same measurement as in XTabScrollButtonsBothOnTheRight,
            // with the same owner and FirstVisibleTab requirement.
            Rectangle tabsArea = this.Owner.TabsBounds;
            int buttonHeight = this.MaxHeight;

            Size buttonSize;

            using (Graphics g = this.Owner.CreateGraphics())
            {
                int textHeight;

                if (Environment.OSVersion.Platform < PlatformID.Unix)
                {
                    textHeight = this.Owner.FirstVisibleTab.TabInfo.TextRectangle.Height + 1;
                }
                else
                {
                    textHeight = this.Owner.FirstVisibleTab.TabInfo.TextRectangle.Height;
                }                

                SizeF aSize = g.MeasureString("A", this.Owner.Font);

                buttonSize = new Size((int)aSize.Width + 4, textHeight);
            }
            // With tabsArea.Right 400, padding 2, shadow 1 and a 15-pixel button, the right bounds
            // start at 400 - 2 - 15 - 1 - 1 = 381 and are 19 wide, ending at the tab area's right
            // edge; the client rectangle starts 2 pixels in, at 383.
            Rectangle rightButtonBounds = new Rectangle(
                tabsArea.Right - this.ScrollButtonPadding - buttonSize.Width - this.ShadowSize - 1,
                tabsArea.Top,
                buttonSize.Width + this.ShadowSize + this.ScrollButtonPadding + 1,
                buttonHeight);

            this.ScrollRightButtonBounds = rightButtonBounds;

            Rectangle rightButtonClientRectangle = new Rectangle(rightButtonBounds.Left + 2,
                   rightButtonBounds.Bottom - 4 - buttonSize.Height,
                   buttonSize.Width,
                   buttonSize.Height);

            this.ScrollRightButtonClientRectangle = rightButtonClientRectangle;

            // The left bounds start at the tab area's left edge and are the button width plus
            // shadow plus padding wide, 18 in the example; the left client rectangle is offset by
            // the shadow size and copies the right client rectangle's top and size.
            Rectangle leftButtonBounds = new Rectangle(tabsArea.X,
                tabsArea.Top,
                buttonSize.Width + this.ShadowSize + this.ScrollButtonPadding,
                buttonHeight);

            this.ScrollLeftButtonBounds = leftButtonBounds;

            Rectangle leftButtonClientRectangle = new Rectangle(leftButtonBounds.X + this.ShadowSize,
                rightButtonClientRectangle.Y,
                rightButtonClientRectangle.Width,
                rightButtonClientRectangle.Height);

            this.ScrollLeftButtonClientRectangle = leftButtonClientRectangle;
        }
    }
}
