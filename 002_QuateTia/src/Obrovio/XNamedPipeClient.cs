/*
 * Wraps a NamedPipeClientStream that opens a named pipe on the local machine ("."), adding logging
 * and connection retries on top of the shared XPipeBase plumbing, which reaches the stream through
 * the PipeStream override. Connect and ConnectAsync each try up to three times and split the
 * timeout evenly across the attempts. ConnectAsync clears a ManualResetEvent while it runs and
 * sets it again in finally. Dispose cancels the base CancellationToken and then waits on that
 * event, so an async connect in progress has ended before the stream is disposed. The log level
 * setter updates both this class's logger and the base.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Obrovio;

public class XNamedPipeClient : XPipeBase
{
    private static readonly XLogger Logger = new XLogger(nameof(XNamedPipeClient), true);

    public XNamedPipeClient(string pipeName, bool bigMessages = false) : base(bigMessages)
    {
        Logger.StartMethod(XLoggerLevel.Debug, "ctor", "pipeName", pipeName, "bigMessages", bigMessages);
        PipeName = pipeName;
        pipeClientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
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

    protected override PipeStream PipeStream => pipeClientStream;

    private readonly NamedPipeClientStream pipeClientStream;
    private readonly ManualResetEvent manualResetEvent = new ManualResetEvent(true);

    public void Connect(int timeout = 1500)
    {
        Logger.StartMethod(nameof(Connect), "timeout", timeout);
        try
        {
            try
            {
                // Three attempts of timeout / 3 milliseconds each, and each retry starts only when
                // the previous attempt throws; with the default 1500 that is 500 ms per try. Only
                // a failure of the third attempt reaches the outer catch, which logs it and
                // rethrows it wrapped with the pipe name.
                pipeClientStream.Connect(timeout / 3);
            }
            catch
            {
                try
                {
                    Logger.Debug(nameof(Connect), 2);
                    pipeClientStream.Connect(timeout / 3);
                }
                catch
                {
                    Logger.Debug(nameof(Connect), 3);
                    pipeClientStream.Connect(timeout / 3);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Exception(nameof(Connect), e);
            throw new Exception($"Error in client pipe (name={PipeName}).", e);
        }
    }

    public async Task ConnectAsync(int timeout = 3000)
    {
        Logger.StartMethod(nameof(ConnectAsync), "timeout", timeout);
        // Kept unset while connecting so that Dispose blocks on it; the finally below sets it
        // again on every exit path.
        manualResetEvent.Reset();
        try
        {
            try
            {
                // Uses the same three-way split as Connect (1000 ms each by default), but each
                // attempt observes the base cancellation token. Cancellation or disposal of the
                // stream ends the method quietly, while any other failure of the last attempt is
                // wrapped and rethrown.
                await pipeClientStream.ConnectAsync(timeout / 3, CancellationToken.Token).ConfigureAwait(false);
            }
            catch
            {
                try
                {
                    Logger.Debug(nameof(ConnectAsync), 2);
                    await pipeClientStream.ConnectAsync(timeout / 3, CancellationToken.Token).ConfigureAwait(false);
                }
                catch
                {
                    Logger.Debug(nameof(ConnectAsync), 3);
                    await pipeClientStream.ConnectAsync(timeout / 3, CancellationToken.Token).ConfigureAwait(false);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Ignore
            Logger.Debug(nameof(ConnectAsync), 4, "endOperationCanceled", true);
        }
        catch (ObjectDisposedException)
        {
            // Ignore
            Logger.Debug(nameof(ConnectAsync), 4, "endDispose", true);
        }
        catch (Exception e)
        {
            Logger.Exception(nameof(ConnectAsync), e);
            throw new Exception($"Error in async client pipe (name={PipeName}).", e);
        }
        finally
        {
            manualResetEvent.Set();
        }
    }

    protected override void Dispose(bool disposing)
    {
        Logger.StartMethod(nameof(Dispose));
        CancellationToken.Cancel();
        // Blocks until a running ConnectAsync has left its finally; the event starts set, so this
        // returns at once if none ever began.
        manualResetEvent.WaitOne();
        pipeClientStream.Dispose();
        manualResetEvent.Dispose();
        base.Dispose(disposing);
    }
}
