using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace QuateTia.RalreTro;

/// <summary>
/// Class representing the client side of a named pipe instance between one or more pipe clients and the server.
/// </summary>
/// <remarks>
/// The instance is instanced by a pipe name, correpsonding pipe server instance.
/// </remarks>
/// <param name="pipeName">
/// Name of the pipe to connect to - corresponding two instances <see cref="XNamedPipeClient"> and <see cref="XNamedPipeServer">
/// should use the same name. To avoid some other apps connects to the pipe intended for <see cref="XNamedPipeClient">,
/// it is recommended to use the same name as the owner application name.
/// </param>
/// <param name="bigMessages">
/// Specify <c>true</c> if the other side will send messages larger than 65Kb (even if compressed). Note that this setting
/// has impact on memory consumption and speed. The default is <c>false</c>.
/// </param>
public class XNamedPipeClient : XPipeBase
{
    #region Private Data

    /// <summary>
    /// Instance of <see cref="XLogger">.
    /// </summary>
    static readonly XLogger logger = new("XNamedPipeClient", true);

    /// <summary>
    /// Stores the named pipe of the instance.
    /// </summary>
    readonly NamedPipeClientStream pipeClientStream;

    /// <summary>
    /// Stores the name of the pipe assigned specified by the constructor parameter.
    /// </summary>
    readonly string pipeName;

    /// <summary>
    /// Synchronization object used for ensuring <see cref="XNamedPipeClient"/> is
    /// finished with asynchronous operations before disposing.
    /// </summary>
    readonly ManualResetEvent syncAsyncOperation = new(true);

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes an instance of <see cref="XNamedPipeClient"/> class.
    /// </summary>
    public XNamedPipeClient(string pipeName, bool bigMessages = false) : base(bigMessages)
    {
        logger.StartMethod(XLoggerLevel.Debug, "ctor", "pipeName", pipeName, "bigMessages", bigMessages);

        this.pipeName = pipeName;

        pipeClientStream = new NamedPipeClientStream(
            // Server name is current computer.
            ".",

            // Pipe name.
            pipeName,

            // Communication direction.
            PipeDirection.InOut,

            // Use asynchronous connection.
            PipeOptions.Asynchronous
        );
    }

    /// <summary>
    /// Gets the pipe name the instance is using.
    /// </summary>
    public string PipeName => pipeName;

    /// <summary>
    /// Local log level.
    /// </summary>
    public override XLoggerLevel? LocalLogLevel
    {
        get => logger.LocalLogLevel;
        set
        {
            logger.LocalLogLevel = value;
            base.LocalLogLevel = value;
        }
    }

    /// <summary>
    /// Access to <see cref="NamedPipeClientStream"/>.
    /// </summary>
    protected override PipeStream PipeStream => pipeClientStream;

    #endregion

    #region Public Methods

    /// <summary>
    /// Attempts to connect to the existing named pipe server instance. The instance
    /// has to be already started to avoid connection error.
    /// </summary>
    /// <param name="timeout">
    /// Timeout in ms given for <see cref="Connect(NamedPipeClientStream)"/> operation. The actual timeout will be a third of the timeout.
    /// </param>
    public void Connect(int timeout = 1500)
    {
        // The overall timeout is split over three attempts of a third each; the default 1500 ms
        // gives three 500 ms attempts.
        logger.StartMethod(nameof(Connect), "timeout", timeout);

        try
        {
            try
            {
                pipeClientStream.Connect(timeout / 3);
            }
            catch
            {
                try
                {
                    logger.Debug(nameof(Connect), XLoggerLevel.Change);

                    // Each retry logs at a different level so the log shows how many attempts were
                    // needed.
                    pipeClientStream.Connect(timeout / 3);
                }
                catch
                {
                    logger.Debug(nameof(Connect), XLoggerLevel.Fine);

                    // Only a failure of this third attempt reaches the outer handler, which wraps
                    // it with the pipe name.
                    pipeClientStream.Connect(timeout / 3);
                }
            }
        }
        catch (Exception ex)
        {
            logger.Exception(nameof(Connect), ex);
            throw new Exception($"Error in client pipe (name={PipeName}).", ex);
        }
    }

    /// <summary>
    /// Asynchronously connects to existing named pipe server instance. The instance
    /// needs to be already started to avoid failure.
    /// </summary>
    /// <param name="timeout">
    /// Timeout in ms given for <see cref="ConnectAsync(NamedPipeClientStream)"/> operation. The actual timeout will be a third of the timeout.
    /// </param>
    /// <returns>Task.</returns>
    public async Task ConnectAsync(int timeout = 3000)
    {
        logger.StartMethod(nameof(ConnectAsync), "timeout", timeout);

        // The event is reset while connecting so Dispose waits until this method finishes before
        // disposing the stream.
        _ = syncAsyncOperation.Reset();

        try
        {
            try
            {
                // The default 3000 ms gives three attempts of 1000 ms each, all cancelled through
                // the shared token.
                await pipeClientStream
                    .ConnectAsync(timeout / 3, CancellationToken.Token)
                    .ConfigureAwait(false);

                return;
            }
            catch { /* Retried below. */ }

            try
            {
                try
                {
                    logger.Debug(nameof(ConnectAsync), XLoggerLevel.Change);

                    await pipeClientStream
                        .ConnectAsync(timeout / 3, CancellationToken.Token)
                        .ConfigureAwait(false);

                    return;
                }
                catch { /* Retried below. */ }

                logger.Debug(nameof(ConnectAsync), XLoggerLevel.Fine);

                // Cancellation or disposal during the final attempt ends the method silently; any
                // other failure is logged and rethrown with the pipe name.
                await pipeClientStream
                    .ConnectAsync(timeout / 3, CancellationToken.Token)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException) { logger.Debug(nameof(ConnectAsync), XLoggerLevel.AlwaysLog, "endOperationCanceled", true); }
            catch (ObjectDisposedException) { logger.Debug(nameof(ConnectAsync), XLoggerLevel.AlwaysLog, "endDispose", true); }
            catch (Exception ex)
            {
                logger.Exception(nameof(ConnectAsync), ex);
                throw new Exception($"Error in async client pipe (name={PipeName}).", ex);
            }
        }
        finally
        {
            // Signalling in finally releases Dispose on every exit path, including the early
            // returns after a successful connect.
            _ = syncAsyncOperation.Set();
        }
    }

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="XNamedPipeClient"/> and
    /// optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">
    /// If set to <c>true</c>, set managed to resources. If set to <c>false</c>
    /// only this method is called from finalizer.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        // Cancelling first makes a pending ConnectAsync stop, so the wait that follows does not
        // block for the full timeout.
        CancellationToken.Cancel();
        // Waiting here keeps the stream and the event alive until a running asynchronous connect
        // has released them.
        syncAsyncOperation.WaitOne();

        logger.StartMethod(nameof(Dispose));

        pipeClientStream.Dispose();
        syncAsyncOperation.Dispose();

        base.Dispose(disposing);
    }

    #endregion
}
