using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// A base class to implementing custom tab scroll buttons.
    /// </summary>
    /// <remarks>New tab scroll buttons can be created by inheriting 
    /// this class and passing an instance of the subclass
    /// through the <see cref="XTabControl.ScrollButtons"/> property.</remarks>
    public class XTabScrollButtonsBase : IDisposable
    {
        /// <summary>
        /// Default width of the shadow.
        /// </summary>
        public readonly int ShadowSize;

        /// <summary>
        /// X offset of the shadow.
        /// </summary>
        public readonly int Offsetx;

        /// <summary>
        /// Y offset of the shadow.
        /// </summary>
        public readonly int Offsety;

        /// <summary>
        /// Gap reserved beside each button, included in the button bounds by the layout subclasses;
        /// never negative.
        /// </summary>
        int scrollButtonPadding;

        /// <summary>
        /// Set by the tab control through the Owner setter; cleared on Dispose, after which
        /// owner-dependent members must not be used.
        /// </summary>
        XTabControl owner;
        /// <summary>
        /// Owned by this object: disposed when replaced through ScrollButtonShadowPen or when this
        /// object is disposed.
        /// </summary>
        Pen scrollButtonShadowPen;

        /// <summary>
        /// Bounds are the full hit-test and invalidation area; client rectangles are the smaller
        /// drawn button faces inside them.
        /// </summary>
        Rectangle scrollLeftButtonBounds;
        Rectangle scrollLeftButtonClientRectangle;
        bool scrollLeftButtonEnabled;

        Rectangle scrollRightButtonBounds;
        Rectangle scrollRightButtonClientRectangle;
        bool scrollRightButtonEnabled;

        /// <summary>
        /// Only one button can be hot or pressed at a time, so a single state covers both buttons.
        /// </summary>
        XScrollButtonState buttonsState;

        /// <summary>
        /// Drives the repeat scroll while a button is held; its Tag records which button to repeat.
        /// </summary>
        Timer timer;

        bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="XTabScrollButtonsBase"/> class.
        /// </summary>
        public XTabScrollButtonsBase()
        {
            ShadowSize = 1;
            Offsetx = 2;
            Offsety = 3;

            scrollButtonPadding = 2;
            // The pen width equals ShadowSize, so the shadow line is as wide as the shadow space
            // the layouts reserve.
            scrollButtonShadowPen = new Pen(XUtility.GetHotTrackColor(70, SystemColors.ControlDark), ShadowSize);
            timer = new Timer();
            // While a button is held, the scroll repeats every 200 ms after the immediate first
            // scroll on mouse down.
            timer.Interval = 200;
            timer.Tick += Timer_Tick;
        }

        /// <devdoc>
        /// Cleans control resources.
        /// </devdoc>
        ~XTabScrollButtonsBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Gets or sets the pen for drawing the shadow below tab scroll buttons.
        /// </summary>
        [
        Category("Appearance"),
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Description("Pen to use for painting button's shadow.")
        ]
        public virtual Pen ScrollButtonShadowPen
        {
            get { return scrollButtonShadowPen; }
            protected set
            {
                // The old pen is disposed, so a caller must not keep using a pen it replaced, and
                // the same instance is never disposed by re-assigning it.
                if (scrollButtonShadowPen != value)
                {
                    if (scrollButtonShadowPen != null)
                        scrollButtonShadowPen.Dispose();
                    scrollButtonShadowPen = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the space between the tabs area of the <see cref="XTabControl"/>.
        /// </summary>
        [
        Category("Appearance"),
        DefaultValue(2),
        Description("Space between the tabs area of the XTabControl.")
        ]
        public virtual int ScrollButtonPadding
        {
            get { return scrollButtonPadding; }
            set
            {
                if (scrollButtonPadding != value)
                {
                    // Checked only after the equality test, so setting the current value never
                    // throws.
                    if (value < 0)
                        throw new ArgumentOutOfRangeException("value");

                    scrollButtonPadding = value;

                    if (owner != null)
                    {
                        // Invalidating before the handle exists or after disposal is skipped; the
                        // new padding shows on the next layout and paint.
                        if (!owner.IsDisposed && owner.Created)
                            owner.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the owner of the scroll buttons.
        /// </summary>
        public virtual XTabControl Owner
        {
            get { return owner; }
            protected internal set { owner = value; }
        }

        /// <summary>
        /// Gets what what sort of tab scroll buttons this 
        /// object represents.
        /// </summary>
        public virtual XTabScrollButtonType ButtonType
        {
            get { return XTabScrollButtonType.Custom; }
        }

        /// <summary>
        /// Gets the bounds of the button for scrolling the tabs to the left.
        /// </summary>
        [Browsable(false)]
        public virtual Rectangle ScrollLeftButtonBounds
        {
            get { return scrollLeftButtonBounds; }
            protected set { scrollLeftButtonBounds = value; }
        }

        /// <summary>
        /// Gets the bounds of the button for scrolling the tabs to the right.
        /// </summary>
        [
        Browsable(false),
        Description("Bounds of the button for scrolling the tabs to the right.")
        ]
        public virtual Rectangle ScrollRightButtonBounds
        {
            get { return scrollRightButtonBounds; }
            protected set { scrollRightButtonBounds = value; }
        }

        /// <summary>
        /// Gets the client rectangle of the button for scrolling the tabs to the left.
        /// </summary>
        [
        Browsable(false),
        Description("Bounds of the button for scrolling the tabs to the left.")
        ]
        public virtual Rectangle ScrollLeftButtonClientRectangle
        {
            get { return scrollLeftButtonClientRectangle; }
            protected set { scrollLeftButtonClientRectangle = value; }
        }

        /// <summary>
        /// Gets the client rectangle of the button for scrolling the tabs to the right.
        /// </summary>
        [
        Browsable(false),
        Description("Client rectangle of the button for scrolling the tabs to the right.")
        ]
        public virtual Rectangle ScrollRightButtonClientRectangle
        {
            get { return scrollRightButtonClientRectangle; }
            protected set { scrollRightButtonClientRectangle = value; }
        }

        /// <summary>
        /// Gets or sets whether the user can scroll tabs to the left.
        /// </summary>
        [
        Browsable(false),
        Description("Indicates whether the user can scroll tabs to the left.")
        ]
        public virtual bool ScrollLeftButtonEnabled
        {
            get { return scrollLeftButtonEnabled; }
            set
            {
                if (scrollLeftButtonEnabled != value)
                {
                    scrollLeftButtonEnabled = value;
                    // A button that turns disabled while hot or pressed drops back to Normal, so
                    // it is never drawn as active while unusable.
                    if (!scrollLeftButtonEnabled)
                    {
                        if (buttonsState == XScrollButtonState.LeftButtonIsHot ||
                            buttonsState == XScrollButtonState.LeftButtonIsPressed)
                        {
                            // The ButtonsState setter already invalidates on change, so returning
                            // here avoids a second invalidation.
                            ButtonsState = XScrollButtonState.Normal;
                            return;
                        }
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the user can scroll tabs to the right.
        /// </summary>
        [
        Browsable(false),
        Description("Indicates whether the user can scroll tabs to the right.")
        ]
        public virtual bool ScrollRightButtonEnabled
        {
            get { return scrollRightButtonEnabled; }
            set
            {
                if (scrollRightButtonEnabled != value)
                {
                    scrollRightButtonEnabled = value;
                    if (!scrollRightButtonEnabled)
                    {
                        if (buttonsState == XScrollButtonState.RightButtonIsHot ||
                            buttonsState == XScrollButtonState.RightButtonIsPressed)
                        {
                            ButtonsState = XScrollButtonState.Normal;
                            return;
                        }
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current scroll buttons' state.
        /// </summary>
        [
        Description("Current scroll buttons' state."),
        Browsable(false)
        ]
        public XScrollButtonState ButtonsState
        {
            get { return buttonsState; }
            protected set
            {
                // Repaints only on a real change, so repeated mouse moves over the same button
                // cause no extra painting.
                if (buttonsState != value)
                {
                    buttonsState = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Gets the tab's hot background color.
        /// </summary>
        protected Color HotTabBackColor
        {
            // These owner-forwarding members require a non-null owner; they fail after Dispose
            // clears it.
            get { return owner.HotTabBackColor; }
        }

        /// <summary>
        /// Gets the pen for drawing bottom border.
        /// </summary>
        protected Pen BorderPen
        {
            get { return owner.BorderPen; }
        }

        /// <summary>
        /// Gets the height of the tabs area.
        /// </summary>
        protected virtual int MaxHeight
        {
            // Tab height plus the selected tab's extra height plus one pixel; for example 20 + 3 +
            // 1 = 24.
            get { return owner.TabHeight + owner.SelectedTabInflate.Height + 1; }
        }

        /// <summary>
        /// Invalidates the area occupied by this object.
        /// </summary>
        public virtual void Invalidate()
        {
            // Safe to call at any time: before an owner is set, after disposal, or before the
            // owner's handle exists it does nothing.
            if (isDisposed)
                return;

            if (owner == null)
                return;

            if (owner.IsDisposed)
                return;

            if (owner.Created)
            {
                // Both buttons are invalidated, because a state change can move the highlight from
                // one button to the other.
                owner.Invalidate(ScrollLeftButtonBounds);
                owner.Invalidate(ScrollRightButtonBounds);
            }
        }

        /// <summary>
        /// Ensures the correct bounds of this object.
        /// </summary>
        public virtual void OnCreateControl()
        {
            // Computes the button layout once the owner control is created, before any size change
            // has occurred.
            OnClientSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Reacts to the owner's client size change event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        public virtual void OnClientSizeChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Reacts to the owner's MouseDown event.
        /// </summary>
        /// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
        /// <returns>Return <b>true</b> if the event has been handled; otherwise <b>false</b>.</returns>
        public virtual bool OnMouseDown(MouseEventArgs e)
        {
            if (isDisposed)
                return false;

            // The first scroll happens immediately on press; the timer then repeats it until mouse
            // up, mouse leave or capture loss.
            switch (GetHitTest(e.Location))
            {
                case XScrollButton.Left:
                    ButtonsState = XScrollButtonState.LeftButtonIsPressed;
                    OnScrollButtonClick(XScrollButton.Left);
                    // Tag must be set before Start, because PerformAutoScroll casts it on every
                    // tick.
                    timer.Tag = XScrollButton.Left;
                    timer.Start();
                    return true;
                case XScrollButton.Right:
                    ButtonsState = XScrollButtonState.RightButtonIsPressed;
                    OnScrollButtonClick(XScrollButton.Right);
                    timer.Tag = XScrollButton.Right;
                    timer.Start();
                    return true;
                // The base hit test never returns Both; it is handled in case a subclass does.
                case XScrollButton.Both:
                case XScrollButton.None:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Reacts to the owner's MouseUp event.
        /// </summary>
        /// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
        public virtual void OnMouseUp(MouseEventArgs e)
        {
            // Stops the repeat and clears any pressed or hot state on release.
            timer.Stop();

            ButtonsState = XScrollButtonState.Normal;
        }

        /// <summary>
        /// Determines if a point is inside the bounds 
        /// of one of the scroll buttons.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>Which scroll button is under the passed point.</returns>
        public virtual XScrollButton GetHitTest(Point point)
        {
            // The left button is tested first, so if the bounds overlap the left button wins.
            Rectangle r = ScrollLeftButtonBounds;
            if (r.Contains(point))
                return XScrollButton.Left;

            r = ScrollRightButtonBounds;
            if (r.Contains(point))
                return XScrollButton.Right;

            return XScrollButton.None;
        }

        /// <summary>
        /// Performs scrolling the tabs to the left.
        /// </summary>
        public virtual void ScrollLeft()
        {
            owner.ScrollLeft();
        }

        /// <summary>
        /// Performs scrolling the tabs to the right.
        /// </summary>
        public virtual void ScrollRight()
        {
            owner.ScrollRight();
        }

        /// <summary>
        /// Reacts to the owner's MouseMove event.
        /// </summary>
        /// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
        /// <returns>Return <b>true</b> if the event has been handled; otherwise <b>false</b>.</returns>
        public virtual bool OnMouseMove(MouseEventArgs e)
        {
            Point point = e.Location;

            bool isOverLeft = ScrollLeftButtonBounds.Contains(point);
            bool isOverRight = ScrollRightButtonClientRectangle.Contains(point);

            // Returns true over a button even when it is disabled, so the owner treats the move as
            // handled and the state stays Normal.
            if (isOverLeft || isOverRight)
            {
                if (isOverLeft && scrollLeftButtonEnabled)
                    ButtonsState = XScrollButtonState.LeftButtonIsHot;
                else if (isOverRight && scrollRightButtonEnabled)
                    ButtonsState = XScrollButtonState.RightButtonIsHot;
                else
                    ButtonsState = XScrollButtonState.Normal;
                return true;
            }

            ButtonsState = XScrollButtonState.Normal;
            return false;
        }

        /// <summary>
        /// Reacts to the owner's MouseLeave event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        public virtual void OnMouseLeave(EventArgs e)
        {
            timer.Stop();

            ButtonsState = XScrollButtonState.Normal;
        }

        /// <summary>
        /// Releases all resources used by this <see cref="XTabScrollButtonsBase"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reacts to the owner's CaptureChanged event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected internal virtual void OnMouseCaptureChanged(EventArgs e)
        {
            // Losing mouse capture ends the press without a MouseUp, so the repeat must be stopped
            // here too.
            timer.Stop();

            ButtonsState = XScrollButtonState.Normal;
        }

        /// <summary>
        /// Performs automatic scrolling.
        /// </summary>
        protected virtual void PerformAutoScroll()
        {
            if (isDisposed)
                return;

            // Only runs after OnMouseDown has set Tag to Left or Right and started the timer.
            OnScrollButtonClick((XScrollButton)timer.Tag);
        }

        /// <summary>
        /// Reacts to one of the scroll buttons click.
        /// </summary>
        /// <param name="button">The scroll button that was just clicked.</param>
        protected virtual void OnScrollButtonClick(XScrollButton button)
        {
            // The event is raised before scrolling so a handler can cancel it; a disabled button
            // never scrolls even when not cancelled.
            XScrollButtonCancelEventArgs e = new XScrollButtonCancelEventArgs(button);
            FireScrollButtonClick(e);
            if (button == XScrollButton.Left)
            {
                if (!e.Cancel && ScrollLeftButtonEnabled)
                    ScrollLeft();
            }
            else if (button == XScrollButton.Right)
            {
                if (!e.Cancel && ScrollRightButtonEnabled)
                    ScrollRight();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:ScrollButtonClick"/> event.
        /// </summary>
        /// <param name="e">The <see cref="XScrollButtonCancelEventArgs"/> instance containing the event data.</param>
        protected virtual void FireScrollButtonClick(XScrollButtonCancelEventArgs e)
        {
            owner.OnScrollButtonClick(e);
        }

        /// <devdoc>
        /// Releases the unmanaged resources used by the
        /// <see cref="XTabScrollButtonsBase"/> control and optionally
        /// releases the managed resources.
        /// </devdoc>
        /// <param name="disposing">
        ///	<c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed resources are released only on explicit Dispose; the finalizer path does
            // nothing. The flag makes repeated calls harmless.
            if (disposing && !isDisposed)
            {
                isDisposed = true;
                if (timer != null)
                {
                    // Unhooked before disposal so no Tick can reach PerformAutoScroll afterwards.
                    timer.Tick -= Timer_Tick;
                    timer.Dispose();
                    timer = null;
                }

                if (scrollButtonShadowPen != null)
                {
                    scrollButtonShadowPen.Dispose();
                    scrollButtonShadowPen = null;
                }

                // Dropping the owner makes Invalidate a no-op from now on.
                owner = null;
            }
        }

        /// <summary>
        /// Performs the tick event of the timer object.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Arguments of the event.</param>
        void Timer_Tick(object sender, EventArgs e)
        {
            PerformAutoScroll();
        }
    }
}
