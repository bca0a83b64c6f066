/*
 * Watches a WinForms form with three WinForms timers and fades it out or closes it after the
 * cursor leaves. A 100 ms poll tracks whether the cursor is in or out. Leaving raises Leaving once
 * and, unless that is cancelled, arms a delay timer whose tick raises Closing. If Closing is not
 * cancelled, a 40 ms timer lowers opacity by 0.05 per tick down to minOpacity, where the form is
 * closed, hidden or held at that opacity. Coming back inside stops both timers, restores full
 * opacity and raises Restoring. Modal dialogs on the thread pause the poll until they close, and
 * nothing runs before Start.
 */
namespace Obrovio;

using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
///     Shows a form that remains up as long as the cursor stays on it.
/// </summary>
public sealed class XAutoCloseForm : IDisposable
{
    /// <summary>
    /// Lowest opacity of the fade. At 0 or below, the form is closed or hidden at the end instead
    /// of being left translucent.
    /// </summary>
    private readonly Double minOpacity;
    private readonly Form? parent;
    private Timer? inoutTimer;
    private Timer? autoCloseTimer;
    private Timer? autoClosingTimer;
    private Boolean cursorIn;
    private Boolean onlyHide;
    /// <summary>
    /// Set only when a modal dialog paused a running poll, so LeaveThreadModal resumes only what it
    /// stopped.
    /// </summary>
    private Boolean inoutTimerWasEnabled;
    private Boolean disposed;
    /// <summary>
    /// Makes Leaving fire once per departure. It is cleared on re-entry, or when a handler cancels.
    /// </summary>
    private Boolean leavingSent;

    /// <summary>
    ///     Constructor.
    /// </summary>
    public XAutoCloseForm(Form? parent, Int32 delayBeforeClosingMs, Double minOpacity)
    {
        this.parent = parent;
        this.minOpacity = minOpacity;

        // Timer.Interval rejects zero and negative values, so the delay is at least 1 ms.
        if (delayBeforeClosingMs <= 0)
            delayBeforeClosingMs = 1;

        // These static events keep this object reachable until Dispose removes the handlers.
        Application.EnterThreadModal += this.Application_EnterThreadModal;
        Application.LeaveThreadModal += this.Application_LeaveThreadModal;

        this.inoutTimer = new()
        {
            Enabled = false,
            Interval = 100,
        };
        this.inoutTimer.Tick += this.InOutTimer_Tick;

        // Create timer for auto close delay
        this.autoCloseTimer = new()
        {
            Enabled = false,
            Interval = delayBeforeClosingMs,
        };
        this.autoCloseTimer.Tick += this.AutoCloseTimer_Tick;

        // Create timer for auto close
        this.autoClosingTimer = new()
        {
            Enabled = false,
            Interval = 40,
        };
        this.autoClosingTimer.Tick += this.AutoClosingTimer_Tick;
    }

    public event CancelEventHandler? Leaving;
    public event EventHandler? Restoring;
    public event CancelEventHandler? Closing;
    public event EventHandler? Closed;

    /// <summary>
    ///     Gets or sets a value indicating whether to hide the form instead of calling <see cref="Form.Close"/>
    ///     when closing the form.
    /// </summary>
    public Boolean OnlyHide
    {
        get => this.onlyHide;
        set => this.onlyHide = value;
    }

    /// <summary>
    /// True while polling, waiting out the delay or fading.
    /// </summary>
    public Boolean Running => this.inoutTimer?.Enabled == true ||
                              this.autoCloseTimer?.Enabled == true ||
                              this.autoClosingTimer?.Enabled == true;

    /// <summary>
    ///     Disposes the object.
    /// </summary>
    public void Dispose()
    {
        try
        {
            // A second call returns at once.
            if (this.disposed)
                return;

            this.disposed = true;

            Application.EnterThreadModal -= this.Application_EnterThreadModal;
            Application.LeaveThreadModal -= this.Application_LeaveThreadModal;

            this.inoutTimer!.Tick -= this.InOutTimer_Tick;
            this.inoutTimer.Dispose();
            this.inoutTimer = null;

            this.autoCloseTimer!.Tick -= this.AutoCloseTimer_Tick;
            this.autoClosingTimer!.Dispose();
            this.autoClosingTimer = null;

            this.autoCloseTimer.Tick -= this.AutoClosingTimer_Tick;
            this.autoCloseTimer.Dispose();
            this.autoCloseTimer = null;
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    /// <summary>
    ///     Starts operation.
    /// </summary>
    public void Start()
    {
        try
        {
            // Start timer for in out operations
            this.inoutTimer!.Enabled = true;
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    /// <summary>
    ///     Stops operation.
    /// </summary>
    public void Stop()
    {
        try
        {
            // Opacity is restored first, so a form stopped in the middle of a fade is left fully
            // visible. cursorIn and leavingSent keep their values.
            if (this.parent is not null)
                this.parent.Opacity = 1;

            this.inoutTimer!.Enabled = false;
            this.autoCloseTimer!.Enabled = false;
            this.autoClosingTimer!.Enabled = false;
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    /// <summary>
    /// The poll is switched off while a tick runs, so handlers of Leaving or Restoring that show
    /// dialogs and pump messages cannot cause a nested tick. It is switched back on at the end.
    /// </summary>
    private void InOutTimer_Tick(Object? sender, EventArgs e)
    {
        try
        {
            // Disable timer
            this.inoutTimer!.Enabled = false;
            // A null parent returns before the restart below, so polling stops after a single
            // tick.
            if (this.parent is null)
                return;

            var activeWindowRect = this.parent.Bounds;
            // Entry is judged on the exact bounds and departure on bounds grown by 20 px on each
            // side, so a cursor inside that 20 px band changes neither state. For bounds at
            // 100,100 sized 300 by 200, the outer rectangle is 80,80 sized 340 by 240, and a
            // cursor at 90,150 passes neither test.
            activeWindowRect.Inflate(20, 20);
            // While the left button is held, no departure starts, so dragging outside the form
            // does not begin a close.
            var leftButtonDown = (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left;

            if (this.parent.Visible)
            {
                if (this.parent.Bounds.Contains(Cursor.Position))
                {
                    if (!this.cursorIn)
                    {
                        // Runs once per entry. It restores opacity, stops a pending delay or fade,
                        // and raises Restoring with null event args.
                        this.cursorIn = true;

                        // Set opacity to max
                        this.parent.Opacity = 1;

                        // Stop auto close timers
                        this.autoCloseTimer!.Enabled = false;
                        this.autoClosingTimer!.Enabled = false;
                        this.leavingSent = false;

                        // Send restoring event
                        this.Restoring?.Invoke(this, null!);
                    }
                }
                else if (!leftButtonDown &&
                         !activeWindowRect.Contains(Cursor.Position) && // Avoid mouse click translation
                         !this.autoClosingTimer!.Enabled &&
                         this.parent.Opacity > this.minOpacity)
                {
                    // Reached only outside the outer rectangle, with no fade running and opacity
                    // still above the floor. A form already held at minOpacity therefore stays
                    // there until the cursor re-enters.
                    CancelEventArgs args = new();

                    // When Leaving was already sent, or has no handler, args stays uncancelled and
                    // the delay timer is armed.
                    if (this.Leaving is not null && !this.leavingSent)
                    {
                        this.Leaving(this, args);
                        this.leavingSent = true;
                    }

                    // A cancelled Leaving is raised again on the next 100 ms poll.
                    if (args.Cancel)
                    {
                        // Keep settings for next round
                        this.leavingSent = false;
                    }
                    else
                    {
                        // Clearing cursorIn lets the next entry run the restore branch again.
                        this.autoCloseTimer!.Enabled = true;
                        this.cursorIn = false;
                    }
                }
            }

            // Restart timer
            this.inoutTimer!.Enabled = true;
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    /// <summary>
    /// Runs when the delay expires. A cancelled Closing re-arms the delay, so Closing is asked
    /// again after the same interval; otherwise the fade starts.
    /// </summary>
    private void AutoCloseTimer_Tick(Object? sender, EventArgs e)
    {
        try
        {
            // Stop timer
            this.autoCloseTimer!.Enabled = false;

            CancelEventArgs args = new();

            // Fire auto closing event
            this.Closing?.Invoke(this, args);

            // Stop and leave if cancel
            this.autoCloseTimer.Enabled = args.Cancel;
            this.autoClosingTimer!.Enabled = !args.Cancel;
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    /// <summary>
    /// Each tick re-arms until the floor is reached. From 1 down to minOpacity 0 this takes about
    /// 20 ticks of 40 ms, roughly 800 ms. With minOpacity 0.5 it takes about 10 ticks, and then
    /// opacity is set to exactly 0.5.
    /// </summary>
    private void AutoClosingTimer_Tick(Object? sender, EventArgs e)
    {
        try
        {
            // Stop timer
            this.autoClosingTimer!.Enabled = false;

            if (this.parent is null)
                return; // Stop all timers

            // Decrement opacity
            this.parent.Opacity -= 0.05;

            if (this.parent.Opacity <= this.minOpacity)
            {
                // Minimum is reached close form
                if (this.minOpacity <= 0)
                {
                    this.Closed?.Invoke(this, null!);

                    // Closed is raised with null args before the hide or the close. Hiding resets
                    // opacity to 1, so the form reappears opaque.
                    if (this.onlyHide)
                    {
                        this.parent.Visible = false;
                        this.parent.Opacity = 1;
                    }
                    else
                        this.parent.Close();
                }
                else
                    this.parent.Opacity = this.minOpacity;

                // The form's Parent control, if it has one, takes focus in both outcomes.
                this.parent.Parent?.Focus();
            }
            else
            {
                // Continue process
                this.autoClosingTimer.Enabled = true;
            }
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    /// <summary>
    /// Pauses only if the poll is running. The delay timer is stopped, and a fade in progress is
    /// stopped with opacity restored. leavingSent is kept, so a Leaving already raised is not
    /// raised again after the modal closes.
    /// </summary>
    private void Application_EnterThreadModal(Object? sender, EventArgs e)
    {
        try
        {
            if (this.parent is null)
                return;

            // Pause timer whe modal window is opened
            if (this.inoutTimer!.Enabled)
            {
                this.inoutTimer.Enabled = false;
                this.inoutTimerWasEnabled = true;

                this.autoCloseTimer!.Enabled = false;

                if (this.autoClosingTimer!.Enabled)
                {
                    this.autoClosingTimer.Enabled = false;
                    this.parent.Opacity = 1;
                }
            }
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }

    /// <summary>
    /// Only the poll resumes; any delay or fade restarts from it.
    /// </summary>
    private void Application_LeaveThreadModal(Object? sender, EventArgs e)
    {
        try
        {
            // Restart timer when modal window is closed
            if (this.inoutTimerWasEnabled)
            {
                this.inoutTimer!.Enabled = true;
                this.inoutTimerWasEnabled = false;
            }
        }
        catch (Exception) { /* SWALLOW ALL */ }
    }
}
