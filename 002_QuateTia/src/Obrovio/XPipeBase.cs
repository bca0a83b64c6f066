/*
 * Sends and receives byte messages over a message-mode pipe whose stream a derived class supplies.
 * A write puts one byte array on the pipe; a read pulls chunks of BufferSize bytes until the pipe
 * reports the message complete, then returns them joined as one array. Write and WriteAsync pair
 * these into request and reply, so the other end must answer each message. Every operation first
 * checks that the stream is connected and readable or writable, and throws
 * InvalidOperationException if not. The async methods share one cancellation source, which Dispose
 * releases.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Obrovio;

public abstract class XPipeBase: IDisposable {

    static readonly XLogger       Logger                = new XLogger("XPipeBase", true);
    protected                     int BufferSize        { get; }
    protected                     CancellationTokenSource CancellationToken { get { return cancellationToken; } }
    protected abstract            PipeStream                PipeStream { get ;}
    private readonly              CancellationTokenSource cancellationToken = new CancellationTokenSource();
    /// <summary>
    /// Sets the level on the static logger, so the change applies to every XPipeBase instance at
    /// once.
    /// </summary>
    public virtual XLoggerLevel? LocalLogLevel {
          get {
              return Logger.LocalLogLevel;
          }
          set {
              Logger.LocalLogLevel = value;
          }
      }

    protected                     XPipeBase(bool bigMessages) {
        // Chunk size for each read call is 1048576 bytes for big messages and 128 otherwise. With
        // the small size, a 300-byte message is read in three passes of 128, 128 and 44 bytes.
        BufferSize                = bigMessages ? 1048576 : 128;
    }
    public                        void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public                        Byte[] Read() {
        if(!PipeStream.IsConnected) {
            throw new InvalidOperationException("XPipeBase.ReadAsync. Pipe is not connected");
        }
        if(!PipeStream.CanRead) {
            throw new InvalidOperationException("XPipeBase.ReadAsync. Pipe is not readable");
        }
        // Message mode is what lets IsMessageComplete in the loop below report the end of one
        // written message.
        PipeStream.ReadMode       = PipeTransmissionMode.Message;
        using(var ms              = new MemoryStream(BufferSize)) {
            Byte[] responseBytes  = new Byte[BufferSize];
// Each pass appends only the b bytes actually read, then repeats until the message is fully
// consumed, so a message longer than the buffer is joined in order.
do
{            Logger.Debug("Read", 1, "readBegin", true);
            int b                 = PipeStream.Read(responseBytes, 0, responseBytes.Length);
            Logger.Debug("Read", 1, "readEnd", true, "len", b);
            ms.Write(responseBytes, 0, b);
            Thread.Sleep(60);
}while(!PipeStream.IsMessageComplete)
;
            ms.Seek(0, SeekOrigin.Begin);
            return ms.ToArray();
        }
    }
    public async Task<Byte[]>     ReadAsync() {
        if(!PipeStream.IsConnected) {
            throw new InvalidOperationException("XPipeBase.ReadAsync. Pipe is not connected");
        }
        if(!PipeStream.CanRead) {
            throw new InvalidOperationException("XPipeBase.ReadAsync. Pipe is not readable");
        }
        PipeStream.ReadMode       = PipeTransmissionMode.Message;
        using(var ms              = new MemoryStream()) {
            Byte[] responseBytes  = new Byte[BufferSize];
do
{            Logger.Debug("ReadAsync", 1, "readBegin", true);
            // Uses the shared token, so cancelling the source through CancellationToken ends a
            // pending read with an OperationCanceledException.
            int b                 = await PipeStream.ReadAsync(responseBytes, 0, responseBytes.Length, cancellationToken.Token).ConfigureAwait(false);
            Logger.Debug("ReadAsync", 1, "readEnd", true, "len", b);
            ms.Write(responseBytes, 0, b);
            Thread.Sleep(60);
}while(!PipeStream.IsMessageComplete)
;
            ms.Seek(0, SeekOrigin.Begin);
            return ms.ToArray();
        }
    }
    public                        void WriteOneWay(Byte[] data)
    {
        if(!PipeStream.IsConnected) {
            throw new InvalidOperationException("XPipeBase.WriteOneWay. Pipe is not connected");
        }
        if(!PipeStream.CanWrite) {
            throw new InvalidOperationException("XPipeBase.WriteOneWay. Pipe is not writable");
        }
        PipeStream.Write            (data, 0, data.Length);
    }
    public async Task             WriteOneWayAsync(Byte[] data)
    {
        if(!PipeStream.IsConnected) {
            throw new InvalidOperationException("XPipeBase.WriteOneWayAsync. Pipe is not connected");
        }
        if(!PipeStream.CanWrite) {
            throw new InvalidOperationException("XPipeBase.WriteOneWayAsync. Pipe is not writable");
        }
        Logger.Debug("WriteOneWayAsync", 1, "writeBegin", true, "data.Length", data?.Length);
        await PipeStream.WriteAsync (data, 0, data.Length, cancellationToken.Token).ConfigureAwait(false);
        Logger.Debug("WriteOneWayAsync", 1, "writeEnd", true);
        // WaitForPipeDrain blocks until the other end has read everything written. A failure here
        // is only logged, so the write still counts as done.
        try {
            Logger.Debug("WriteOneWayAsync", 2, "pipeDrainBegin", true);
            PipeStream.WaitForPipeDrain();
            Logger.Debug("WriteOneWayAsync", 2, "pipeDrainEnd", true);
        } catch(Exception u) {
             Logger.Exception("WriteOneWayAsync", u);
        }
        data                      = null;
    }
    /// <summary>
    /// This is a blocking round trip: the reply is read only after the whole request has been
    /// written on the same stream.
    /// </summary>
    public                        Byte[] Write (byte[] data) {
        WriteOneWay               (data);
        return                    Read ();
    }
    public async Task<Byte[]>     WriteAsync(byte[] data) {
        Logger.Debug("WriteAsync", 1, "writeBegin", true);
        await WriteOneWayAsync(data).ConfigureAwait(false);
        Logger.Debug("WriteAsync", 1, "writeEnd", true);
        Logger.Debug("WriteAsync", 2, "readBegin", true);
        Byte[] b                  = await ReadAsync().ConfigureAwait(false);
        Logger.Debug("WriteAsync", 2, "readEnd", true);
        return b;
    }
    protected virtual             void Dispose(bool disposing) {
        // Only the cancellation source is released here. Async calls made afterwards throw
        // ObjectDisposedException when they touch its token.
        CancellationToken.Dispose ();
    }
}
