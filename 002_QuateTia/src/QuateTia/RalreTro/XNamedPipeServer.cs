/*
 * Runs a one-client, message-mode named pipe server that waits for a client, reads one request at
 * a time, hands it to a caller-supplied handler and writes back any reply. Listen stores the
 * handler, the keep-alive flag and an AsyncOperation taken from the current synchronization
 * context, then starts the loop. BeginProcessIncomingRequest starts ProcessIncomingRequestAsync,
 * which connects if needed, reads a message and posts ProcessData to that context. ProcessData
 * calls the handler, writes the reply and restarts the loop when allowed. Errors reach the
 * optional exception callback through the same context.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace QuateTia.RalreTro;

public class XNamedPipeServer : XPipeBase
{
    private static readonly XLogger sq = new("XNamedPipeServer", true);
    private readonly NamedPipeServerStream sr;
    /// <summary>
    /// Starts signaled so Dispose does not block when no wait is pending; each async wait resets it
    /// and sets it again in its finally.
    /// </summary>
    private readonly ManualResetEvent ss = new(initialState: true);
    /// <summary>
    /// Keep-alive flag: when false, a still-connected client is disconnected before the next read,
    /// so each connection serves one request.
    /// </summary>
    private bool st;
    /// <summary>
    /// Created in Listen; ProcessData and the exception callback are posted through it, so the loop
    /// and sw rely on Listen having run first.
    /// </summary>
    private System.ComponentModel.AsyncOperation? su;
    private DataReceivedDel? dataReceived;
    private ExceptionDel? exception;
    private readonly string sv;

    public XNamedPipeServer(string pipeName, bool bigMessages = false)
        : base(bigMessages)
    {
        sq.StartMethod(XLoggerLevel.Debug, "ctor",
            nameof(pipeName), pipeName, nameof(bigMessages), bigMessages);
        sv = pipeName;
        // Allowing one server instance means only one client can be connected at a time; message
        // mode makes each read return one whole message.
        sr = new NamedPipeServerStream(pipeName,
            PipeDirection.InOut, 1,
            PipeTransmissionMode.Message, PipeOptions.Asynchronous);
    }

    public string? PipeName => sv;

    public override XLoggerLevel? LocalLogLevel
    {
        get => sq.LocalLogLevel;
        set
        {
            sq.LocalLogLevel = value;
            // Keeps this class's logger and the base class's logger at the same level.
            base.LocalLogLevel = value;
        }
    }

    protected override PipeStream PipeStream => sr;

    public void WaitForConnection()
    {
        sq.StartMethod("WaitForConnection");
        sr.WaitForConnection();
    }

    public async Task WaitForConnectionAsync()
    {
        sq.StartMethod("WaitForConnectionAsync");
        // Reset so that Dispose blocks until this wait finishes or is canceled.
        ss.Reset();
        try
        {
            sq.Debug("WaitForConnectionAsync", 2, "begin", true);
            await sr.WaitForConnectionAsync(CancellationToken.Token).ConfigureAwait(false);
            sq.Debug("WaitForConnectionAsync", 2, "end", true);
        }
        finally
        {
            ss.Set();
        }
    }

    public void Listen(bool keepAlive, DataReceivedDel dataReceived, ExceptionDel? exception)
    {
        su = System.ComponentModel.AsyncOperationManager.CreateOperation(null);
        // A null handler throws here, before the loop starts, though su has already been created.
        this.dataReceived = dataReceived ?? throw new ArgumentNullException(nameof(dataReceived));
        st = keepAlive;
        this.exception = exception;

        BeginProcessIncomingRequest();
    }

    protected void Disconnect()
    {
        sq.StartMethod("Disconnect");
        sr.Disconnect();
    }

    protected override void Dispose(bool disposing)
    {
        // Cancel first so a pending connection wait or read ends. WaitOne then blocks until that
        // operation's finally sets ss, and only after that are the stream and event disposed.
        CancellationToken.Cancel();
        ss.WaitOne();

        sq.StartMethod("Dispose");
        sr.Dispose();
        ss.Dispose();

        base.Dispose(disposing);
    }

    private void BeginProcessIncomingRequest()
    {
        sq.StartMethod(XLoggerLevel.Debug, nameof(BeginProcessIncomingRequest));
        // Blocks the calling thread for 60 ms. The returned task is discarded, so every exception
        // must be handled inside ProcessIncomingRequestAsync.
        Thread.Sleep(60);
        _ = ProcessIncomingRequestAsync();
    }

    private async Task ProcessIncomingRequestAsync()
    {
        sq.StartMethod(XLoggerLevel.Debug, nameof(ProcessIncomingRequestAsync));
        ss.Reset();
        try
        {
            // Without keep-alive, the previous client is dropped here so the next iteration waits
            // for a new connection.
            if (!st && sr.IsConnected)
            {
                Disconnect();
                GC.Collect();
            }

            if (!sr.IsConnected)
            {
                sq.Debug(nameof(ProcessIncomingRequestAsync), 1,
                    "WaitForConnectionAsyncBegin", true);
                await sr.WaitForConnectionAsync(CancellationToken.Token).ConfigureAwait(false);
                sq.Debug(nameof(ProcessIncomingRequestAsync), 1,
                    "WaitForConnectionAsyncEnd", true);
                // Ends the loop without restarting it.
                if (!sr.IsConnected)
                {
                    sq.Debug(nameof(ProcessIncomingRequestAsync), 2,
                        nameof(sr.IsConnected), sr.IsConnected);
                    return;
                }
            }

            try
            {
                byte[] requestData;
                sq.Debug(nameof(ProcessIncomingRequestAsync), 3,
                    "ReadAsyncBegin", true);
                requestData = await ReadAsync().ConfigureAwait(false);
                sq.Debug(nameof(ProcessIncomingRequestAsync), 3,
                    "ReadAsyncEnd", true);

                // The client left during the read, so reset the pipe and start waiting for the
                // next client.
                if (!sr.IsConnected)
                {
                    sq.Debug(nameof(ProcessIncomingRequestAsync), 4,
                        nameof(sr.IsConnected), sr.IsConnected);
                    Disconnect();
                    BeginProcessIncomingRequest();
                    return;
                }

                if (CancellationToken.IsCancellationRequested)
                    return;

                // The handler runs later on the captured context. This task then ends and sets ss,
                // so Dispose does not wait for ProcessData.
                su!.Post(_ => _ = ProcessData(requestData), null);
            }
            catch (InvalidOperationException iox)
            {
                // InvalidOperationException is reported as critical and does not restart the loop.
                // Other exceptions below disconnect, are reported as non-critical and restart it.
                sq.Exception(nameof(ProcessIncomingRequestAsync) + "1", iox);
                sw(PipeName!, "XPipeBase.ProcessIncomingRequestAsync2", iox, true);
            }
            catch (Exception eox)
            {
                sq.Exception(nameof(ProcessIncomingRequestAsync) + "2", eox);
                Disconnect();
                sw(PipeName!, "XPipeBase.ProcessIncomingRequestAsync3",
                    eox, false);

                BeginProcessIncomingRequest();
            }
        }
        catch (OperationCanceledException)
        {
            // A canceled wait ends the loop quietly. This is the normal exit after Dispose.
            sq.Debug(nameof(ProcessIncomingRequestAsync) + "3", 5,
                "OperationCancelled", true);
        }
        catch (ObjectDisposedException)
        {
            sq.Debug(nameof(ProcessIncomingRequestAsync) + "3", 5,
                "ObjectDisposed", true);
        }
        catch (Exception x)
        {
            sq.Exception(nameof(ProcessIncomingRequestAsync) + "3", x);
            sw(PipeName!, "XPipeBase.ProcessIncomingRequestAsync1", x, true);
        }
        finally
        {
            ss.Set();
        }
    }

    private async Task ProcessData(byte[] requestData)
    {
        sq.StartMethod(XLoggerLevel.Debug, nameof(ProcessData),
            nameof(requestData) + ".Length", requestData?.Length);
        // Records the step reached for the error location. For example, a failing reply write is
        // reported as "XPipeBase.ProcessData3".
        string cx = "1";
        bool canContinue = true;
        try
        {
            // An empty message is treated as a lost connection. canContinue is still true, so the
            // finally restarts the loop to wait for a new client.
            if (requestData!.Length == 0 || CancellationToken.IsCancellationRequested)
            {
                sq.Debug(nameof(ProcessData), 1, "connectionlost", true);

                if (sr.IsConnected)
                    Disconnect();

                return;
            }

            cx = "2";
            sq.Debug(nameof(ProcessData), 2,
                "dataReceivedBegin", true);
            // The handler's return value decides whether the loop continues; a null response means
            // no reply is written.
            canContinue = dataReceived!(requestData, out byte[]? responseData);
            sq.Debug(nameof(ProcessData), 2,
                "dataReceivedEnd", true,
                nameof(responseData) + ".Length", responseData?.Length,
                nameof(canContinue), canContinue);

            if (responseData != null)
            {
                cx = "3";
                sq.Verbose(nameof(ProcessData), 3,
                    "WriteOneWayAsyncBegin", true);
                await WriteOneWayAsync(responseData).ConfigureAwait(false);
                sq.Verbose(nameof(ProcessData), 3,
                    "WriteOneWayAsyncEnd", true);
            }
        }
        catch (InvalidOperationException iox)
        {
            sq.Exception(nameof(ProcessData) + "1", iox);
            sw(PipeName!, "XPipeBase.ProcessData0", iox, true);
            // Stops the loop. Other exceptions disconnect but leave canContinue as the handler
            // returned it, which is true if the failure came before the handler.
            canContinue = false;
        }
        catch (Exception eox)
        {
            sq.Exception(nameof(ProcessData) + "2", eox);
            Disconnect();
            sw(PipeName!, "XPipeBase.ProcessData" + cx, eox, false);
        }
        finally
        {
            sq.Debug(nameof(ProcessData), 4, nameof(canContinue), canContinue);
            if (canContinue)
                BeginProcessIncomingRequest();
        }
    }

    /// <summary>
    /// Does nothing when no callback was given; otherwise it posts the callback through su so it
    /// runs on the captured context.
    /// </summary>
    private void sw(string pipeName, string location, Exception ex, bool critical)
    {
        if (exception == null)
            return;
        su!.Post(_ => exception(pipeName, location, ex, critical), null);
    }
}
