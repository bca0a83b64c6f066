/*
 * Runs one delegate at a time on a background STA thread and reports its start, progress and end
 * as events posted through an AsyncOperation. The handlers therefore run on the synchronization
 * context that was current when the object was built. A subclass calls BeginOperation with the
 * work delegate and a tag, and may call FireProgressChanged while working. Cancellation only takes
 * effect if the work polls CancellationPending. The thread field is cleared only when the end
 * notice is delivered, so Running stays true until that posted callback has run.
 */
namespace Obrovio;

using System;
using System.ComponentModel;
using System.Threading;

public class XAsync
{
    private readonly AsyncOperation ao;
    private Thread? thread;
    private volatile Boolean cancellationPending;
    private Object? tag;

    public XAsync()
    {
        // CreateOperation(null) captures SynchronizationContext.Current. Building the object off a
        // UI thread captures the default context, which posts to the thread pool.
        this.ao = AsyncOperationManager.CreateOperation(null);
    }

    public event EventHandler<XProgressChanged2EventArgs>? ProgressChanged;
    public event EventHandler<XStatusChangedEventArgs>? StatusChanged;

    public AsyncOperation AO => this.ao;
    public Boolean Running => this.thread is not null;

    public Object? AsyncTag => this.tag;
    protected Boolean CancellationPending => this.cancellationPending;

    public void CancelOperation()
    {
        this.CancelOperation(5000);
    }

    public void ClearTag()
    {
        this.tag = null;
    }

    /// <summary>
    /// Cancellation is cooperative: the flag is set and the caller blocks for up to timeout ms
    /// (5000 through the other overload) while the thread finishes. No abort is issued.
    /// </summary>
    public virtual void CancelOperation(Int32 timeout)
    {
        if (this.thread is null)
            return;

        this.cancellationPending = true;
        this.thread.Join(timeout);
    }

    /// <summary>
    /// Returns true when no run is recorded, otherwise whether the thread ended within timeout. A
    /// true result does not clear Running, which waits for the posted end notice.
    /// </summary>
    public Boolean Join(Int32 timeout)
    {
        if (this.thread is null)
            return true;

        return this.thread.Join(timeout);
    }

    /// <summary>
    /// The value is rounded by Convert.ToInt32, with ties going to even, then clamped by the event
    /// args. For example, 42.6 gives 43, 2.5 gives 2 and 130 gives 100. Nothing is posted if no
    /// handler is attached at call time.
    /// </summary>
    protected void FireProgressChanged(Double progressPercentage)
    {
        if (this.ProgressChanged is null)
            return;

        this.ao.Post(
            delegate(Object? state)
        {
            this
                .ProgressChanged?
                .Invoke(this, new(Convert.ToInt32(state)));
        }, progressPercentage);
    }

    /// <summary>
    /// If an earlier run is still recorded, this waits 400 ms and throws ApplicationException if
    /// that run has not ended. Otherwise the new thread replaces it, and the cancellation flag and
    /// the tag are reset for the new run.
    /// </summary>
    protected void BeginOperation(ThreadStartWithReturnValue threadStart, Object tag)
    {
        if (this.thread is not null)
        {
            if (!this.Join(400))
                throw new ApplicationException();
        }

        this.cancellationPending = false;
        this.tag = tag;

        this.thread = new(this.DoWorkThread!);
        this.thread.IsBackground = true;
        // The apartment state has to be set before Start, which is why it is set here.
        this.thread.SetApartmentState(ApartmentState.STA);
        this.thread.Start(threadStart);
    }

    /// <summary>
    /// Posts a start notice, runs the delegate and posts its return value; if the delegate throws,
    /// the exception is posted instead. A ThreadAbortException that arrives while cancellation is
    /// pending is reported as cancelled with no exception attached.
    /// </summary>
    private void DoWorkThread(Object param)
    {
        try
        {
            this.FireStatusChanged();

            var result = ((ThreadStartWithReturnValue)param).Invoke();
            this.FireStatusChanged(result);
        }
        catch (ThreadAbortException ex)
        {
            if (this.cancellationPending)
                this.FireStatusChanged(null);
            else
                this.FireStatusChanged(ex);
        }
        catch (Exception ex)
        {
            this.FireStatusChanged(ex);
        }
    }

    /// <summary>
    /// The start notice is posted only if a handler exists now. The end notices are always posted,
    /// because their callback also clears the run state.
    /// </summary>
    private void FireStatusChanged()
    {
        if (this.StatusChanged is null)
            return;

        this.ao.Post(
            delegate(Object? state)
            {
                this.StatusChanged?.Invoke(this, (XStatusChangedEventArgs)state!);
            }, new XStatusChangedEventArgs(true, this.tag));
    }

    private void FireStatusChanged(Object? result)
    {
        this.ao.Post(this.EndCallback(),
            new XStatusChangedEventArgs(false, this.cancellationPending, result, this.tag));
    }

    private void FireStatusChanged(Exception ex)
    {
        this.ao.Post(this.EndCallback(),
            new XStatusChangedEventArgs(ex, this.cancellationPending, this.tag));
    }

    /// <summary>
    /// Runs on the worker thread, so owner is that worker. The returned callback later runs on the
    /// captured context and compares owner with the thread field at that moment.
    /// </summary>
    private SendOrPostCallback EndCallback()
    {
        // A notice from a worker that a newer run has replaced only reports; it leaves that run's
        // state alone.
        var owner = Thread.CurrentThread;
        return state =>
        {
            if (this.thread == owner)
                this.FireStatusChangedThreadSafe(state!);
            else
                this.StatusChanged?.Invoke(this, (XStatusChangedEventArgs)state!);
        };
    }

    /// <summary>
    /// Clears the run before raising the event, so a handler can start the next run without
    /// BeginOperation having to wait.
    /// </summary>
    private void FireStatusChangedThreadSafe(Object state)
    {
        this.thread = null;
        this.cancellationPending = false;
        this.StatusChanged?.Invoke(this, (XStatusChangedEventArgs)state);
    }

    [Serializable]
    public class XProgressChanged2EventArgs : EventArgs
    {
        private readonly Int32 percent;

        /// <summary>
        /// Example: -5 becomes 0 and 250 becomes 100.
        /// </summary>
        public XProgressChanged2EventArgs(Int32 percent)
        {
            if (percent < 0)
                percent = 0;
            else if (100 < percent)
                percent = 100;

            this.percent = percent;
        }

        public Int32 Percent => this.percent;
    }

    [Serializable]
    public class XStatusChangedEventArgs : EventArgs
    {
        private readonly Boolean running;
        private readonly Boolean cancelled;
        private readonly Object? result;
        private readonly Exception? exception;
        private readonly Object? tag;

        /// <summary>
        /// Used only for the start notice, with running set to true. The other two constructors
        /// always pass running as false and carry either a result or an exception.
        /// </summary>
        public XStatusChangedEventArgs(Boolean running, Object? tag)
        {
            this.running = running;
            this.tag = tag;
        }

        public XStatusChangedEventArgs(Boolean running, Boolean cancelled, Object? result, Object? tag)
            : this(running, tag)
        {
            this.cancelled = cancelled;
            this.result = result;
        }

        public XStatusChangedEventArgs(Exception? exception, Boolean cancelled, Object? tag)
            : this(false, tag)
        {
            this.cancelled = cancelled;
            this.exception = exception;
        }

        public Boolean Running => this.running;
        public Boolean Cancelled => this.cancelled;
        public Object? Result => this.result;
        public Exception? Exception => this.exception;
        public Object? Tag => this.tag;

        public override String ToString()
        {
            return String.Format("Running: {0}, Cancelled: {1}, Exception: {2}", this.Running, this.Cancelled,
                this.Exception);
        }
    }

    public delegate Object ThreadStartWithReturnValue();
}
