// Stand-in for Windows' message-mode named pipes, built into the library on Linux only (Mono there
// refuses PipeTransmissionMode.Message). The pipe classes of the library find these streams under
// the names they call; each carries whole messages over a byte-mode pipe, every message sent as
// its length (4 bytes) and then its bytes, so that IsMessageComplete and a read of a long message
// in several chunks behave as on Windows.
using System;
using System.Threading;
using System.Threading.Tasks;
using Pipes = System.IO.Pipes;

namespace Obrovio
{
public abstract class PipeStream : IDisposable
{
    private readonly byte[] header = new byte[4];
    private int remaining;

    protected abstract Pipes.PipeStream Inner { get; }

    public bool IsConnected => Inner.IsConnected;

    public bool CanRead => Inner.CanRead;

    public bool CanWrite => Inner.CanWrite;

    public Pipes.PipeTransmissionMode ReadMode { get; set; } = Pipes.PipeTransmissionMode.Message;

    /// <summary>
    /// True once every byte of the current message has been read.
    /// </summary>
    public bool IsMessageComplete => remaining == 0;

    public int Read(byte[] buffer, int offset, int count)
    {
        if (remaining == 0 && !BeginMessage(ReadHeader(CancellationToken.None).GetAwaiter().GetResult()))
        {
            return 0;
        }
        return EndRead(Inner.Read(buffer, offset, Math.Min(count, remaining)));
    }

    public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
        if (remaining == 0 && !BeginMessage(await ReadHeader(cancellationToken).ConfigureAwait(false)))
        {
            return 0;
        }
        return EndRead(await Cancellable(() => Inner.ReadAsync(buffer, offset, Math.Min(count, remaining), cancellationToken), cancellationToken).ConfigureAwait(false));
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        var message = Frame(buffer, offset, count);
        Inner.Write(message, 0, message.Length);
    }

    public Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
        var message = Frame(buffer, offset, count);
        return Inner.WriteAsync(message, 0, message.Length, cancellationToken);
    }

    /// <summary>
    /// A written message is handed to the socket whole, so there is nothing left to wait for.
    /// </summary>
    public void WaitForPipeDrain()
    {
        Inner.Flush();
    }

    public void Dispose()
    {
        Inner.Dispose();
    }

    /// <summary>
    /// Mono's pipes on Linux let a pending wait or read run on when its token is cancelled; the
    /// stream is closed instead, and the operation ends as cancelled, as on Windows.
    /// </summary>
    protected async Task<T> Cancellable<T>(Func<Task<T>> operation, CancellationToken cancellationToken)
    {
        using (cancellationToken.Register(Inner.Dispose))
        {
            try
            {
                return await operation().ConfigureAwait(false);
            }
            catch (Exception) when (cancellationToken.IsCancellationRequested)
            {
                throw new OperationCanceledException(cancellationToken);
            }
        }
    }

    private static byte[] Frame(byte[] buffer, int offset, int count)
    {
        var message = new byte[count + 4];
        BitConverter.GetBytes(count).CopyTo(message, 0);
        Array.Copy(buffer, offset, message, 4, count);
        return message;
    }

    /// <summary>
    /// Reads the length of the next message; false when the other end closed the pipe first.
    /// </summary>
    private async Task<bool> ReadHeader(CancellationToken cancellationToken)
    {
        for (int read = 0; read < header.Length;)
        {
            int n = await Cancellable(() => Inner.ReadAsync(header, read, header.Length - read, cancellationToken), cancellationToken).ConfigureAwait(false);
            if (n == 0)
            {
                return false;
            }
            read += n;
        }
        return true;
    }

    private bool BeginMessage(bool gotHeader)
    {
        remaining = gotHeader ? BitConverter.ToInt32(header, 0) : 0;
        return remaining > 0;
    }

    private int EndRead(int read)
    {
        // A pipe closed in the middle of a message ends that message.
        remaining = read == 0 ? 0 : remaining - read;
        return read;
    }
}

public sealed class NamedPipeServerStream : PipeStream
{
    private readonly Pipes.NamedPipeServerStream inner;

    public NamedPipeServerStream(string pipeName, Pipes.PipeDirection direction, int maxNumberOfServerInstances, Pipes.PipeTransmissionMode transmissionMode, Pipes.PipeOptions options)
    {
        inner = new Pipes.NamedPipeServerStream(pipeName, direction, maxNumberOfServerInstances, Pipes.PipeTransmissionMode.Byte, options);
    }

    protected override Pipes.PipeStream Inner => inner;

    public void WaitForConnection()
    {
        inner.WaitForConnection();
    }

    public Task WaitForConnectionAsync(CancellationToken cancellationToken)
    {
        return Cancellable(async () => { await inner.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false); return true; }, cancellationToken);
    }

    public void Disconnect()
    {
        inner.Disconnect();
    }
}

public sealed class NamedPipeClientStream : PipeStream
{
    private readonly Pipes.NamedPipeClientStream inner;

    public NamedPipeClientStream(string serverName, string pipeName, Pipes.PipeDirection direction, Pipes.PipeOptions options)
    {
        inner = new Pipes.NamedPipeClientStream(serverName, pipeName, direction, options);
    }

    protected override Pipes.PipeStream Inner => inner;

    public void Connect(int timeout)
    {
        inner.Connect(timeout);
    }

    public Task ConnectAsync(int timeout, CancellationToken cancellationToken)
    {
        return Cancellable(async () => { await inner.ConnectAsync(timeout, cancellationToken).ConfigureAwait(false); return true; }, cancellationToken);
    }
}
}
