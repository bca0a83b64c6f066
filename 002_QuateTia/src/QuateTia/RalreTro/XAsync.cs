/*
 * Runs one delegate at a time on a background STA thread and reports its start, progress and end
 * through events posted to the synchronization context captured when the object is constructed, so
 * handlers run on that context's thread. A derived class calls BeginOperation with a delegate that
 * returns a result, checks CancellationPending to stop early, and calls FireProgressChanged while
 * it works. When the worker ends, it posts a callback that clears the running state on the posting
 * side before raising StatusChanged, so Running stays true until that callback has run.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace QuateTia.RalreTro;

public class XAsync {
  public delegate object ThreadStartWithReturnValue();
  private readonly AsyncOperation aop;
  private Thread thread;
  private volatile bool cancelling;
  
  //---start-note---> thread message payload
  private object tag;
  
  public object AsyncTag => tag;
  
  public void ClearTag() => tag = null;
  //---end-note----
  
  public event EventHandler<XProgressChanged2EventArgs> ProgressChanged;
  
  [Serializable]
  public class XProgressChanged2EventArgs : EventArgs {
    private readonly int percent;

    public XProgressChanged2EventArgs(int percent) {
      // Clamps to 0..100, so 150 becomes 100 and -5 becomes 0.
      if(percent < 0) percent = 0;
      else if(percent > 100) percent = 100;
      this.percent = percent;
      }

    public int Percent => percent;
    }

  public event EventHandler<XStatusChangedEventArgs> StatusChanged;

  [Serializable]
  public class XStatusChangedEventArgs : EventArgs {
    private readonly bool running;
    private readonly bool cancelled;
    private readonly object result;
    private readonly Exception exception;
    private readonly object tag;

    public XStatusChangedEventArgs(bool running, object tag) {
      this.running = running;
      this.tag = tag;
      }

    public XStatusChangedEventArgs(
      bool running,
      bool cancelled,
      object result,
      object tag
      ) : this(running,tag) {
      this.cancelled = cancelled;
      this.result = result;
      }

    public XStatusChangedEventArgs(
      Exception exception,
      bool cancelled,
      object tag
      ) : this(false,tag) {
      this.cancelled = cancelled;
      this.exception = exception;
      }

    public bool Running => running;
    public bool Cancelled => cancelled;
    public object Result => result;
    public Exception Exception => exception;
    public object Tag => tag;
    }

  //-------------------------------------------------------------------
  public XAsync() =>  aop = AsyncOperationManager.CreateOperation(null);
  
  public AsyncOperation AO => aop;
  public bool Running => thread != null;
  protected bool CancellationPending => cancelling;
  public void CancelOperation() => CancelOperation(5000);
  
  //---------------------------------------------------------------------
  public virtual void CancelOperation(int timeout) {
    if(thread == null) return;
    // Cancellation is cooperative: this only sets the flag and waits up to timeout milliseconds,
    // so the delegate must check CancellationPending to end sooner.
    cancelling = true;
    thread.Join(timeout);
    }
  
  //---------------------------------------------------------------------
  public bool Join(int timeout) {
    if(thread == null) return true;
    // A true result does not clear thread; only the posted end callback does that.
    return thread.Join(timeout);
    }

  //---------------------------------------------------------------------
  protected void FireProgressChanged(double progressPercentage) {
    if(ProgressChanged == null) return;
    // The double travels as the post state and Convert.ToInt32 rounds it in the callback, so 42.6
    // arrives as 43 before clamping.
    aop.Post(FireProgressChangedOnMainThread,progressPercentage);
    }

  protected void BeginOperation(
    ThreadStartWithReturnValue threadStart,
    object tag
    ) {
    // A previous operation must finish within 400 ms or this throws; its end callback may still be
    // queued after the new thread replaces it, which EndCallback handles.
    if(thread != null)
      if(!Join(400)) throw new ApplicationException();
      
    this.tag = tag;
    cancelling = false;
    thread = new Thread(OperationWrapper);
    thread.IsBackground = true;
    // STA lets the delegate use components that require a single-threaded apartment.
    thread.SetApartmentState(ApartmentState.STA);
    thread.Start(threadStart);
    }

  private void OperationWrapper(object param) {
    try {
      FireStatusChangedOnMainThreadStart();
      object result = ((ThreadStartWithReturnValue)param)();
      FireStatusChangedOnMainThreadEnd(result);
      }
    catch(ThreadAbortException tae) {
      // An abort while cancelling is reported as a cancelled end with a null exception rather than
      // as a failure.
      if(cancelling) FireStatusChangedOnMainThreadEnd((Exception)null);
      else FireStatusChangedOnMainThreadEnd(tae);
      }
    catch(Exception ex) {
      FireStatusChangedOnMainThreadEnd(ex);
      }
    }
  
  //---------------------------------------------------------------------
  private void FireStatusChangedOnMainThreadStart() {
    if(StatusChanged == null) return;
    aop.Post(
      FireStatusChangedOnMainThread,
      new XStatusChangedEventArgs(true,tag)
      );
    }

  private void FireStatusChangedOnMainThreadEnd(object result) {
    // Posted even when StatusChanged has no handlers, because the callback also resets thread and
    // cancelling.
    aop.Post(
      EndCallback(),
      new XStatusChangedEventArgs(false,cancelling,result,tag)
      );
    }

  private void FireStatusChangedOnMainThreadEnd(Exception ex) {
    aop.Post(
      EndCallback(),
      new XStatusChangedEventArgs(ex,cancelling,tag)
      );
    }

  private SendOrPostCallback EndCallback() {
    // Captures the worker thread. On the posting side, the state is reset only if thread still
    // refers to that worker; otherwise a newer operation has started, and the event is just
    // raised.
    Thread owner = Thread.CurrentThread;
    return s => {
      if(thread == owner) StatusChangedEndOnMainThread(s);
      else FireStatusChangedOnMainThread(s);
      };
    }

  //---------------------------------------------------------------------
  private void StatusChangedEndOnMainThread(object state) {
    cancelling = false;
    thread = null;
    //---(1) fire -----
    if(StatusChanged == null) return;
    StatusChanged(this,(XStatusChangedEventArgs)state);
    }

  private void FireProgressChangedOnMainThread(object state) {
    if(ProgressChanged != null)
      ProgressChanged(this,new XProgressChanged2EventArgs(Convert.ToInt32(state)));
    }

  private void FireStatusChangedOnMainThread(object state) {
    if(StatusChanged != null)
      StatusChanged(this,(XStatusChangedEventArgs)state);
    }
  }
