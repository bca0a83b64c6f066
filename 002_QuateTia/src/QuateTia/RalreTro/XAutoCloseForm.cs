using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Close automatically a 'WinForm' on mouse Leave<br/>
    /// Fermeture automatique d'une 'WinForm' quand la sorie de la souris
    /// </summary>
    public sealed class XAutoCloseForm : IDisposable
    {
        /// <summary>
        /// The form is never replaced, so after a close the timers keep referring to the same
        /// closed form until Stop or Dispose.
        /// </summary>
        private readonly Form form;              // underlying form
        /// <summary>
        /// This is the lowest opacity the fade reaches. A value of 0 or less hides or closes the
        /// form instead of leaving it faded.
        /// </summary>
        private readonly double opacityTarget;   // opacity target

        private System.Windows.Forms.Timer monitorTimer;// monitor control in form region
        private System.Windows.Forms.Timer closeCheckTimer;// check cloing allowed
        private System.Windows.Forms.Timer fadeTimer;// transparency animation

        /// <summary>
        /// This is set when the mouse is seen inside the bounds and cleared only once a leave is
        /// accepted. It starts false, so the first tick with the mouse inside raises Restoring and
        /// sets full opacity.
        /// </summary>
        private bool mouseInside;
        private bool onlyHide;
        private bool modalSuspended;
        private bool disposed;
        /// <summary>
        /// This makes Leaving fire once per departure rather than on every 100 ms monitor tick.
        /// </summary>
        private bool leavingRaised;

        /// <summary>
        /// Evnemet cancelable - Gestion sortie de la souris<br/>
        /// Controle and event - Management of the mouse leaving
        /// </summary>
        public event CancelEventHandler Leaving;

        /// <summary>
        /// Evnement fenetre restauree | Restore window event
        /// </summary>
        public event EventHandler Restoring;

        /// <summary>
        /// Evnement fenetre fermee | Close window event
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Evenement de fin de fermeture automatique | End of autoclosure event
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Only hide the form, don't close it - Uniquement cacher la fenetre, ne pas la fermer<br/>
        /// - True  : I hide the window only | Je cache seulement la fenetre<br/>
        /// - False : I close the window | Je ferme la fenetre<br/>
        /// </summary>
        public bool OnlyHide
        {
            get
            {
                return onlyHide;
            }
            set
            {
                onlyHide = value;
            }
        }

        /// <summary>
        /// Auto closing form indicator | Indicateur d'auto fermeture<br/>
        /// - True  : Active auto close form | Active l'auto fermeture<br/>
        /// - False : Disable auto close form | Desactive l'auto fermeture
        /// </summary>
        public bool Running
        {
            get
            {
                if (monitorTimer != null)
                {
                    if (monitorTimer.Enabled)
                    {
                        return true;
                    }
                }
                if (closeCheckTimer != null)
                {
                    if (closeCheckTimer.Enabled)
                    {
                        return true;
                    }
                }
                if (fadeTimer != null)
                {
                    return fadeTimer.Enabled;
                }
                return false;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Form (container) | Formulaire (conteneur)</param>
        /// <param name="delayBeforeClosingMs">Delay in ms | Delai avant fermeture en ms</param>
        /// <param name="minOpacity">Oppacity to handle - Opacite a traiter<br/>
        /// - 0.0 : I close the window | Je ferme la fenetre<br/>
        /// &gt; 0.0 : I set the window's transparency | Je regle la transparence
        /// </param>
        public XAutoCloseForm(Form parent, int delayBeforeClosingMs, double minOpacity)
        {
            form = parent;
            opacityTarget = minOpacity;

            // Timer.Interval must be above zero, so a zero or negative delay becomes 1 ms and the
            // close check runs almost at once.
            if (delayBeforeClosingMs <= 0)
            {
                delayBeforeClosingMs = 1;
            }

            // Application raises these events whenever a modal dialog opens or closes on this
            // thread. Dispose unsubscribes them so the static event no longer holds this instance.
            Application.EnterThreadModal += new EventHandler(OnEnterThreadModal);
            Application.LeaveThreadModal += new EventHandler(OnLeaveThreadModal);

            monitorTimer = new System.Windows.Forms.Timer();
            monitorTimer.Enabled = false;
            // The mouse is polled every 100 ms instead of using mouse events, so pointer moves
            // outside the form are still seen.
            monitorTimer.Interval = 100;
            monitorTimer.Tick += new EventHandler(OnMonitorTick);

            closeCheckTimer = new System.Windows.Forms.Timer();
            closeCheckTimer.Enabled = false;
            closeCheckTimer.Interval = delayBeforeClosingMs;
            closeCheckTimer.Tick += new EventHandler(OnCloseCheckTick);

            fadeTimer = new System.Windows.Forms.Timer();
            fadeTimer.Enabled = false;
            // The fade takes 0.05 off every 40 ms. From 1.0 to 0 that is 20 steps, about 800 ms;
            // from 1.0 to 0.3 it is 14 steps, about 560 ms.
            fadeTimer.Interval = 40;
            fadeTimer.Tick += new EventHandler(OnFadeTick);
        }

        /// <summary>
        /// Dispose the instance | Libere l'instance
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (disposed)
                {
                    return;
                }
                // The flag is set first, so a second Dispose returns before touching the timers
                // that were set to null.
                disposed = true;

                Application.EnterThreadModal -= new EventHandler(OnEnterThreadModal);
                Application.LeaveThreadModal -= new EventHandler(OnLeaveThreadModal);

                monitorTimer.Tick -= new EventHandler(OnMonitorTick);
                monitorTimer.Dispose();
                monitorTimer = null;
                closeCheckTimer.Tick -= new EventHandler(OnCloseCheckTick);
                fadeTimer.Dispose();
                fadeTimer = null;
                closeCheckTimer.Tick -= new EventHandler(OnFadeTick);
                closeCheckTimer.Dispose();
                closeCheckTimer = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Start auto close form | Demarrer l'auto fermeture de la fenetre
        /// </summary>
        public void Start()
        {
            try
            {
                monitorTimer.Enabled = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stop auto close form | Arreter l'auto fermeture de la fenetre
        /// </summary>
        public void Stop()
        {
            try
            {
                if (form != null)
                {
                    // Full opacity comes back even if the form was left faded at its target.
                    form.Opacity = 1.0;
                }
                monitorTimer.Enabled = false;
                closeCheckTimer.Enabled = false;
                fadeTimer.Enabled = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Timer 1<br/>
        /// - Check area start fading-out
        /// </summary>
        private void OnMonitorTick(object sender, EventArgs e)
        {
            try
            {
                // Each tick disables the timer and re-enables it only at the end. This keeps a
                // slow Leaving or Restoring handler from overlapping the next tick.
                monitorTimer.Enabled = false;
                if (form == null)
                {
                    return;
                }

                Rectangle area = form.Bounds;
                // The area is 20 px wider on every side. A pointer that is outside the bounds but
                // inside this margin neither restores nor starts leaving, so hovering near the
                // edge does not flicker.
                area.Inflate(20, 20);

                // While the left button is held, for example when dragging or resizing, leaving is
                // never started.
                bool leftButton = (Control.MouseButtons & MouseButtons.Left)
                    == MouseButtons.Left;

                if (form.Visible)
                {
                    // Restoring uses the exact bounds, but leaving uses the inflated area. This
                    // gap is the hysteresis band.
                    if (form.Bounds.Contains(Control.MousePosition))
                    {
                        if (mouseInside == false)
                        {
                            mouseInside = true;
                            form.Opacity = 1.0;
                            closeCheckTimer.Enabled = false;
                            fadeTimer.Enabled = false;
                            leavingRaised = false;

                            if (Restoring != null)
                            {
                                Restoring(this, null);
                            }
                        }
                    }
                    else
                    {
                        if ((leftButton == false) &&
                            (area.Contains
                            (
                                Control.MousePosition)) == false)
                        {
                            // While a fade runs, no new Leaving or close check starts.
                            if (fadeTimer.Enabled == false)
                            {
                                // A form already at its minimum opacity does not raise Leaving
                                // again until the mouse returns and restores it.
                                if (form.Opacity > opacityTarget)
                                {
                                    CancelEventArgs args = new CancelEventArgs();
                                    if (Leaving != null)
                                    {
                                        if (leavingRaised == false)
                                        {
                                            Leaving(this, args);
                                            leavingRaised = true;
                                        }
                                    }

                                    // With no Leaving subscriber, Cancel stays false and leaving
                                    // proceeds. A cancel clears the flag so Leaving is asked again
                                    // on the next tick.
                                    if (args.Cancel)
                                    {
                                        leavingRaised = false;
                                    }
                                    else
                                    {
                                        closeCheckTimer.Enabled = true;
                                        mouseInside = false;
                                    }
                                }
                            }
                        }
                    }
                }

                monitorTimer.Enabled = true;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Timer 2<br/>
        /// - Check if closing is allowed
        /// </summary>
        private void OnCloseCheckTick(object sender, EventArgs e)
        {
            try
            {
                // This is a one-shot check. It is re-armed below only when Closing cancels, so a
                // cancelling listener is asked again after the same delay.
                closeCheckTimer.Enabled = false;

                CancelEventArgs args = new CancelEventArgs();
                // With no Closing subscriber, the fade starts immediately.
                if (Closing == null)
                {
                    closeCheckTimer.Enabled = false;
                    fadeTimer.Enabled = true;
                    return;
                }
                Closing(this, args);
                closeCheckTimer.Enabled = args.Cancel;
                fadeTimer.Enabled = (args.Cancel == false);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Timer 3<br/>
        /// - Transparency animation
        /// </summary>
        private void OnFadeTick(object sender, EventArgs e)
        {
            try
            {
                // Each step re-arms the timer only while above the target, so the fade stops by
                // itself once it is reached.
                fadeTimer.Enabled = false;
                if (form == null)
                {
                    return;
                }

                form.Opacity -= 0.05;
                
                if (form.Opacity <= opacityTarget)
                {
                    // Closed fires before the form is hidden or closed, so listeners still see it
                    // in its last faded state.
                    if (opacityTarget <= 0)
                    {
                        if (Closed != null)
                        {
                            Closed(this, null);
                        }
                        if (onlyHide == true)
                        {
                            form.Visible = false;
                            form.Opacity = 1.0;
                        }
                        else
                        {
                            form.Close();
                        }
                    }
                    else
                    {
                        // The step may overshoot below the target, so the opacity snaps to exactly
                        // the target value.
                        form.Opacity = opacityTarget;
                    }

                    // Once the fade finishes, focus goes back to the parent control, if there is
                    // one.
                    if (form.Parent != null)
                    {
                        form.Parent.Focus();
                    }
                }
                else
                {
                    fadeTimer.Enabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Event - Disable timer on thread modal
        /// </summary>
        private void OnEnterThreadModal(object sender, EventArgs e)
        {
            try
            {
                if (form == null)
                {
                    return;
                }

                // Suspension happens only while monitoring is active. Because of this, the
                // matching LeaveThreadModal never starts an instance that was stopped.
                if (monitorTimer.Enabled)
                {
                    monitorTimer.Enabled = false;
                    modalSuspended = true;

                    // A pending close check is dropped. It is started again only by a new leave
                    // detected after the dialog closes.
                    closeCheckTimer.Enabled = false;

                    if (fadeTimer.Enabled)
                    {
                        fadeTimer.Enabled = false;
                        // A fade in progress is cancelled and the form becomes fully visible while
                        // the dialog is open.
                        form.Opacity = 1.0;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Event - Restore timer on thread modal
        /// </summary>
        private void OnLeaveThreadModal(object sender, EventArgs e)
        {
            try
            {
                // Only an instance that was actually suspended resumes. Its monitor tick then
                // re-evaluates the mouse position from scratch.
                if (modalSuspended)
                {
                    monitorTimer.Enabled = true;
                    modalSuspended = false;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
