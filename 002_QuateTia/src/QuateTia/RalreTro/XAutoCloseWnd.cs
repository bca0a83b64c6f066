using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Close automatically a WPF 'Window' on mouse Leave<br/>
    /// Fermeture automatique d'une 'Window' WPF quand la sorie de la souris
    /// </summary>
    public sealed class XAutoCloseWnd : IDisposable
    {
        /// <summary>
        /// The window is never replaced, so after a close the timers keep referring to the same
        /// closed window until Stop or Dispose.
        /// </summary>
        private readonly Window window;          // underlying window (parent wrapee)
        /// <summary>
        /// This is the lowest opacity the fade reaches. A value of 0 or less hides or closes the
        /// window instead of leaving it faded.
        /// </summary>
        private readonly double opacityTarget;   // opacity target

        private System.Windows.Forms.Timer monitorTimer;// monitor control in form region
        private System.Windows.Forms.Timer closeCheckTimer;// check cloing allowed
        private System.Windows.Forms.Timer fadeTimer;// transparency animation

        /// <summary>
        /// This is set when the mouse is seen inside the area and cleared only once a leave is
        /// accepted. It starts false, so the first tick with the mouse inside raises Restoring.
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
        public XAutoCloseWnd(Window parent, int delayBeforeClosingMs, double minOpacity)
        {
            window = parent;
            opacityTarget = minOpacity;

            // Timer.Interval must be above zero, so a zero or negative delay becomes 1 ms.
            if (delayBeforeClosingMs <= 0)
            {
                delayBeforeClosingMs = 1;
            }

            // The WinForms modal events are used here as well, so WinForms dialogs opened on this
            // thread pause monitoring. Dispose unsubscribes them.
            System.Windows.Forms.Application.EnterThreadModal += new EventHandler(OnEnterThreadModal);
            System.Windows.Forms.Application.LeaveThreadModal += new EventHandler(OnLeaveThreadModal);

            monitorTimer = new System.Windows.Forms.Timer();
            monitorTimer.Enabled = false;
            // The mouse is polled every 100 ms, so pointer moves outside the window are still
            // seen.
            monitorTimer.Interval = 100;
            monitorTimer.Tick += new EventHandler(OnMonitorTick);

            closeCheckTimer = new System.Windows.Forms.Timer();
            closeCheckTimer.Enabled = false;
            closeCheckTimer.Interval = delayBeforeClosingMs;
            closeCheckTimer.Tick += new EventHandler(OnCloseCheckTick);

            fadeTimer = new System.Windows.Forms.Timer();
            fadeTimer.Enabled = false;
            // The opacity drops by 0.05 every 40 ms. From 1.0 to 0 that is 20 steps, about 800 ms.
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
                // The flag is set first, so repeated Dispose calls return before touching the
                // nulled timers.
                disposed = true;

                System.Windows.Forms.Application.EnterThreadModal -= new EventHandler(OnEnterThreadModal);
                System.Windows.Forms.Application.LeaveThreadModal -= new EventHandler(OnLeaveThreadModal);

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
                if (window != null)
                {
                    // Full opacity comes back even if the window was left faded at its target.
                    window.Opacity = 1.0;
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
                // The timer stays off during the handler and is re-enabled at the end, so ticks
                // never overlap listener calls.
                monitorTimer.Enabled = false;
                if (window == null)
                {
                    return;
                }

                // The WPF double coordinates are truncated to int. The same area, inflated by 20
                // px, serves for both the inside test and the leave test.
                double scaleX = 1.0;
                double scaleY = 1.0;
                PresentationSource source = PresentationSource.FromVisual(window);
                if (source != null && source.CompositionTarget != null)
                {
                    scaleX = source.CompositionTarget.TransformToDevice.M11;
                    scaleY = source.CompositionTarget.TransformToDevice.M22;
                }
                Rectangle area = new Rectangle((int)(window.Left * scaleX), (int)(window.Top * scaleY),
                    (int)(window.Width * scaleX), (int)(window.Height * scaleY));
                area.Inflate(20, 20);

                // While the left button is held, leaving is never started.
                bool leftButton = (Control.MouseButtons & MouseButtons.Left)
                    == MouseButtons.Left;

                if (window.IsVisible)
                {
                    if (area.Contains(Control.MousePosition))
                    {
                        if (mouseInside == false)
                        {
                            mouseInside = true;
                            window.Opacity = 1.0;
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
                                // A window already at its minimum opacity does not raise Leaving
                                // again until the mouse returns.
                                if (window.Opacity > opacityTarget)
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
                // This is a one-shot check. With no Closing subscriber, Cancel stays false and the
                // fade starts. A cancel re-arms the check for another full delay.
                closeCheckTimer.Enabled = false;

                CancelEventArgs args = new CancelEventArgs();
                if (Closing != null)
                {
                    Closing(this, args);
                }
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
                // The timer is re-armed only while above the target, so the fade ends by itself.
                fadeTimer.Enabled = false;
                if (window == null)
                {
                    return;
                }

                window.Opacity -= 0.05;

                if (window.Opacity <= opacityTarget)
                {
                    // Closed fires before Hide or Close. Hide keeps the window so it can be shown
                    // again, while Close ends it.
                    if (opacityTarget <= 0)
                    {
                        if (Closed != null)
                        {
                            Closed(this, null);
                        }
                        if (onlyHide == true)
                        {
                            window.Hide();
                        }
                        else
                        {
                            window.Close();
                        }
                    }
                    else
                    {
                        // The last step may go below the target, so the opacity snaps to exactly
                        // the target value.
                        window.Opacity = opacityTarget;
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
                if (window == null)
                {
                    return;
                }

                // Suspension happens only while monitoring is active, so leaving the modal state
                // never starts a stopped instance.
                if (monitorTimer.Enabled)
                {
                    monitorTimer.Enabled = false;
                    modalSuspended = true;

                    closeCheckTimer.Enabled = false;

                    if (fadeTimer.Enabled)
                    {
                        fadeTimer.Enabled = false;
                        // A fade in progress is cancelled and the window becomes fully visible
                        // during the dialog.
                        window.Opacity = 1.0;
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
                // Only a suspended instance resumes. Its next tick re-evaluates the mouse position
                // from scratch.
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
