/*
 * Hosts a single-instance, message-mode named pipe server and runs a request loop on it. Listen
 * stores the callbacks and captures an AsyncOperation. Each cycle then waits for a client, reads
 * one message through the base ReadAsync, and posts the handling to the captured context.
 * ProcessData passes the bytes to the dataReceived callback and writes back any response. It
 * starts the next cycle unless the callback returned false or an InvalidOperationException
 * occurred. Errors go to the optional exception callback, also on the captured context. A
 * ManualResetEvent stays cleared while a wait or read is pending, and Dispose cancels the token
 * and waits on it before disposing the stream.
 */
using System;
using System.ComponentModel;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Obrovio;

public class XNamedPipeServer : XPipeBase
{
    private static readonly XLogger Logger = new XLogger(nameof(XNamedPipeServer), true);

    public XNamedPipeServer(string pipeName, bool bigMessages = false) : base(bigMessages)
    {
        Logger.StartMethod(XLoggerLevel.Debug, "ctor", "pipeName", pipeName, "bigMessages", bigMessages);
        PipeName = pipeName;
        // A maxNumberOfServerInstances of 1 allows one server instance for this name; Message mode
        // keeps each write a separate message for the reader.
        pipeServerStream = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
    }

    public string PipeName { get; }

    public override XLoggerLevel? LocalLogLevel
    {
        get => Logger.LocalLogLevel;
        set
        {
            Logger.LocalLogLevel = value;
            base.LocalLogLevel = value;
        }
    }

    protected override PipeStream PipeStream => pipeServerStream;

    private readonly NamedPipeServerStream pipeServerStream;
    /// <summary>
    /// When false, the connection is dropped at the start of each new cycle, so a client gets one
    /// request per connection.
    /// </summary>
    private bool keepAlive;
    private AsyncOperation ao;
    /// <summary>
    /// Callback that returns whether the loop keeps running and may output response bytes; a null
    /// response sends nothing.
    /// </summary>
    private DataReceivedDel dataReceived;
    private ExceptionDel exception;
    private readonly ManualResetEvent manualResetEvent = new ManualResetEvent(true);

    public void WaitForConnection()
    {
        Logger.StartMethod(nameof(WaitForConnection));
        pipeServerStream.WaitForConnection();
    }

    public async Task WaitForConnectionAsync()
    {
        Logger.StartMethod(nameof(WaitForConnectionAsync));
        manualResetEvent.Reset();
        try
        {
            Logger.Debug(nameof(WaitForConnectionAsync), 2, "begin", true);
            await pipeServerStream.WaitForConnectionAsync(CancellationToken.Token).ConfigureAwait(false);
            Logger.Debug(nameof(WaitForConnectionAsync), 2, "end", true);
        }
        finally
        {
            manualResetEvent.Set();
        }
    }

    public void Listen(bool keepAlive, DataReceivedDel dataReceived, ExceptionDel exception)
    {
        this.keepAlive = keepAlive;
        // Captures the synchronization context of the calling thread; callbacks and ProcessData
        // are posted back to it, so when Listen is called on a UI thread they run on that thread.
        ao = AsyncOperationManager.CreateOperation(null);
        // dataReceived is required. The exception callback may be null, in which case
        // PostException drops errors after they are logged.
        this.dataReceived = dataReceived ?? throw new ArgumentNullException(nameof(dataReceived));
        this.exception = exception;
        BeginProcessIncomingRequest();
    }

    protected void Disconnect()
    {
        Logger.StartMethod(nameof(Disconnect));
        pipeServerStream.Disconnect();
    }

    protected override void Dispose(bool disposing)
    {
        Logger.StartMethod(nameof(Dispose));
        CancellationToken.Cancel();
        // Waits after the cancellation above until a pending WaitForConnectionAsync or request
        // cycle has left its finally.
        manualResetEvent.WaitOne();
        pipeServerStream.Dispose();
        manualResetEvent.Dispose();
        base.Dispose(disposing);
    }

    private void BeginProcessIncomingRequest()
    {
        Logger.StartMethod(XLoggerLevel.Debug, nameof(BeginProcessIncomingRequest));
        // Blocks the calling thread for 60 ms before each cycle; when called from ProcessData,
        // that is the captured context's thread. The returned task is not awaited, so the new
        // cycle runs on its own and reports its failures through PostException.
        Thread.Sleep(60);
        _ = ProcessIncomingRequestAsync();
    }

    private async Task ProcessIncomingRequestAsync()
    {
        Logger.StartMethod(XLoggerLevel.Debug, nameof(ProcessIncomingRequestAsync));
        // Stays cleared until this cycle reaches its finally, which happens once the connection
        // wait and the read have completed or been cancelled; the posted ProcessData runs outside
        // this window.
        manualResetEvent.Reset();
        try
        {
            // With keepAlive off, a client still connected from the previous request is
            // disconnected here before waiting for a new one.
            if (!keepAlive && pipeServerStream.IsConnected)
            {
                Disconnect();
                GC.Collect();
            }
            if (!pipeServerStream.IsConnected)
            {
                Logger.Debug(nameof(ProcessIncomingRequestAsync), 1, "WaitForConnectionAsyncBegin", true);
                await pipeServerStream.WaitForConnectionAsync(CancellationToken.Token).ConfigureAwait(false);
                Logger.Debug(nameof(ProcessIncomingRequestAsync), 1, "WaitForConnectionAsyncEnd", true);
                if (!PipeStream.IsConnected)
                {
                    Logger.Debug(nameof(ProcessIncomingRequestAsync), 2, "IsConnected", PipeStream.IsConnected);
                    return;
                }
            }
            try
            {
                Logger.Debug(nameof(ProcessIncomingRequestAsync), 3, "ReadAsyncBegin", true);
                var requestData = await ReadAsync().ConfigureAwait(false);
                Logger.Debug(nameof(ProcessIncomingRequestAsync), 3, "ReadAsyncEnd", true);
                // A read that finished because the client went away: the server side is reset and
                // a fresh cycle begins instead of handing data to the callback.
                if (!PipeStream.IsConnected)
                {
                    Logger.Debug(nameof(ProcessIncomingRequestAsync), 4, "IsConnected", PipeStream.IsConnected);
                    Disconnect();
                    BeginProcessIncomingRequest();
                    return;
                }
                // After cancellation the loop stops without posting, so no new cycle starts.
                if (CancellationToken.IsCancellationRequested) return;
                ao.Post(_ =>
                {
                    _ = ProcessData(requestData);
                }, null);
            }
            catch (InvalidOperationException ioe)
            {
                // An InvalidOperationException from the read is reported as critical and no new
                // cycle is started, which ends the loop.
                Logger.Exception(nameof(ProcessIncomingRequestAsync) + "1", ioe);
                PostException(PipeName, "XPipeBase." + nameof(ProcessIncomingRequestAsync) + "2", ioe, true);
            }
            catch (Exception e)
            {
                // Any other read failure is handled as a broken connection: disconnect, report it
                // as non-critical, and restart the loop.
                Logger.Exception(nameof(ProcessIncomingRequestAsync) + "2", e);
                Disconnect();
                PostException(PipeName, "XPipeBase." + nameof(ProcessIncomingRequestAsync) + "3", e, false);
                BeginProcessIncomingRequest();
            }
        }
        catch (OperationCanceledException)
        {
            // ignore
            Logger.Debug(nameof(ProcessIncomingRequestAsync) + "3", 5, "OperationCancelled", true);
        }
        catch (ObjectDisposedException)
        {
            // ignore
            Logger.Debug(nameof(ProcessIncomingRequestAsync) + "3", 5, "ObjectDisposed", true);
        }
        catch (Exception e)
        {
            // Failures outside the read, such as in the connection wait, are critical and the loop
            // is not restarted; cancellation and disposal, caught above, end it silently.
            Logger.Exception(nameof(ProcessIncomingRequestAsync) + "3", e);
            PostException(PipeName, "XPipeBase." + nameof(ProcessIncomingRequestAsync) + "1", e, true);
        }
        finally
        {
            manualResetEvent.Set();
        }
    }

    private async Task ProcessData(byte[] requestData)
    {
        Logger.StartMethod(XLoggerLevel.Debug, nameof(ProcessData), "requestData.Length", requestData?.Length);
        string step = "1";
        var canContinue = true;
        try
        {
            // An empty message or a pending cancellation drops the client. canContinue stays true,
            // so the finally still starts a new cycle that waits for the next connection; under
            // cancellation that cycle ends at its cancelled wait.
            if (requestData.Length == 0 || CancellationToken.IsCancellationRequested)
            {
                Logger.Debug(nameof(ProcessData), 1, "connectionlost", true);
                if (pipeServerStream.IsConnected)
                    Disconnect();
            }
            else
            {
                step = "2";
                Logger.Debug(nameof(ProcessData), 2, "dataReceivedBegin", true);
                // The callback runs on the captured context. Its return value decides whether
                // another cycle follows, and responseData is written back only when it is
                // non-null.
                canContinue = dataReceived(requestData, out var responseData);
                Logger.Debug(nameof(ProcessData), 2, "dataReceivedEnd", true, "responseData.Length", responseData?.Length, "canContinue", canContinue);
                if (responseData != null)
                {
                    step = "3";
                    Logger.Verbose(nameof(ProcessData), 3, "WriteOneWayAsyncBegin", true);
                    await WriteOneWayAsync(responseData).ConfigureAwait(false);
                    Logger.Verbose(nameof(ProcessData), 3, "WriteOneWayAsyncEnd", true);
                }
            }
        }
        catch (InvalidOperationException ioe)
        {
            Logger.Exception(nameof(ProcessData) + "1", ioe);
            PostException(PipeName, "XPipeBase." + nameof(ProcessData) + "0", ioe, true);
            // An InvalidOperationException from the callback or the write stops the loop after a
            // critical report. Other exceptions disconnect and report a non-critical error tagged
            // with the step reached (2 for the callback, 3 for the write), and canContinue keeps
            // its value.
            canContinue = false;
        }
        catch (Exception e)
        {
            Logger.Exception(nameof(ProcessData) + "2", e);
            Disconnect();
            PostException(PipeName, "XPipeBase." + nameof(ProcessData) + step, e, false);
        }
        finally
        {
            Logger.Debug(nameof(ProcessData), 4, "canContinue", canContinue);
            if (canContinue)
                BeginProcessIncomingRequest();
        }
    }

    private void PostException(string pipeName, string location, Exception ex, bool critical)
    {
        // With a handler, the call is posted to the captured context rather than invoked directly.
        if (exception == null) return;
        ao.Post(_ => exception(pipeName, location, ex, critical), null);
    }
}
