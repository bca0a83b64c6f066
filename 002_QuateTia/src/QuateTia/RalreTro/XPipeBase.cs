/*
 * Gives derived classes message-based request and reply exchange over a pipe stream that each
 * subclass supplies through PipeStream. Read and ReadAsync switch the stream to message mode and
 * gather chunks of BufferSize bytes into a memory stream until the current message is complete,
 * then return it as one array. WriteOneWay and WriteOneWayAsync send one buffer, and Write and
 * WriteAsync pair such a send with the next incoming message. The async calls share one
 * CancellationTokenSource, which Dispose releases.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace QuateTia.RalreTro
{
	public abstract class XPipeBase : IDisposable
	{
		protected XPipeBase(bool bigMessages)
		{
			// The flag only sets the chunk size, 128 bytes or 1 MiB (1048576 = 1024 * 1024), not a
			// limit on message length: a 300-byte message read with 128-byte chunks takes three
			// reads of 128, 128 and 44 bytes.
			if (!bigMessages)
			{
				this.bufferSize = 128;
				return;
			}
			this.bufferSize = 1048576;
		}

		/// <summary>
		/// The logger is static, so setting this level changes logging for every pipe instance, not
		/// just this one.
		/// </summary>
		public virtual XLoggerLevel? LocalLogLevel
		{
			get
			{
				return sLogger.LocalLogLevel;
			}
			set
			{
				sLogger.LocalLogLevel = value;
			}
		}
		protected abstract PipeStream PipeStream { get; }

		protected int BufferSize
		{
			get
			{
				return this.bufferSize;
			}
		}

		protected CancellationTokenSource CancellationToken
		{
			get
			{
				return this.cancellationToken;
			}
		}

		#region Implementation of IDisposable

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Implementation

		public byte[] Read()
		{
			if (!this.PipeStream.IsConnected)
			{
				throw new InvalidOperationException("XPipeBase.ReadAsync. Pipe is not connected");
			}
			if (!this.PipeStream.CanRead)
			{
				throw new InvalidOperationException("XPipeBase.ReadAsync. Pipe is not readable");
			}

			// Message mode is needed because the loop below stops on IsMessageComplete, which
			// marks the end of one message sent by the peer.
			this.PipeStream.ReadMode = PipeTransmissionMode.Message;

			using (MemoryStream dstBuffer = new MemoryStream(this.BufferSize))
			{
				int readLength;
				byte[] tmpbuffer = new byte[this.BufferSize];
				do
				{
					sLogger.Debug(nameof(this.Read), 1, "readBegin", true);
					readLength = this.PipeStream.Read(tmpbuffer, 0, tmpbuffer.Length);
					sLogger.Debug(nameof(this.Read), 1, "readEnd", true, "len", readLength);
					// Only readLength bytes are copied, since the last chunk of a message is
					// usually shorter than the buffer.
					dstBuffer.Write(tmpbuffer, 0, readLength);
					Thread.Sleep(60);
				} while (!this.PipeStream.IsMessageComplete);

				dstBuffer.Seek(0, SeekOrigin.Begin);
				return dstBuffer.ToArray();
			}
		}

		public async Task<byte[]> ReadAsync()
		{
			if (!this.PipeStream.IsConnected)
			{
				throw new InvalidOperationException("XPipeBase.ReadAsync. Pipe is not connected");
			}
			if (!this.PipeStream.CanRead)
			{
				throw new InvalidOperationException("XPipeBase.ReadAsync. Pipe is not readable");
			}

			this.PipeStream.ReadMode = PipeTransmissionMode.Message;

			using (MemoryStream dstBuffer = new MemoryStream())
			{
				byte[] tmpbuffer = new byte[this.BufferSize];
				int readLength;
				do
				{
					sLogger.Debug(nameof(this.ReadAsync), 1, "readBegin", true);
					// The read observes the shared token, so it ends early only if that source is
					// cancelled.
					readLength = await this.PipeStream.ReadAsync(tmpbuffer, 0, tmpbuffer.Length, this.cancellationToken.Token).ConfigureAwait(continueOnCapturedContext: false);
					sLogger.Debug(nameof(this.ReadAsync), 1, "readEnd", true, "len", readLength);
					dstBuffer.Write(tmpbuffer, 0, readLength);
					Thread.Sleep(60);
				} while (!this.PipeStream.IsMessageComplete);

				dstBuffer.Seek(0, SeekOrigin.Begin);
				return dstBuffer.ToArray();
			}
		}

		public void WriteOneWay(byte[] data)
		{
			if (!this.PipeStream.IsConnected)
			{
				throw new InvalidOperationException("XPipeBase.WriteOneWay. Pipe is not connected");
			}
			if (!this.PipeStream.CanWrite)
			{
				throw new InvalidOperationException("XPipeBase.WriteOneWay. Pipe is not writable");
			}

			this.PipeStream.Write(data, 0, data.Length);
		}

		public async Task WriteOneWayAsync(byte[] data)
		{
			if (!this.PipeStream.IsConnected)
			{
				throw new InvalidOperationException("XPipeBase.WriteOneWayAsync. Pipe is not connected");
			}
			if (!this.PipeStream.CanWrite)
			{
				throw new InvalidOperationException("XPipeBase.WriteOneWayAsync. Pipe is not writable");
			}

			sLogger.Debug(nameof(this.WriteOneWayAsync), 1, "writeBegin", true, "data.Length", data?.Length);
			await this.PipeStream.WriteAsync(data, 0, data.Length, this.cancellationToken.Token).ConfigureAwait(continueOnCapturedContext: false);
			sLogger.Debug(nameof(this.WriteOneWayAsync), 1, "writeEnd", true);

			// Waiting for drain blocks until the peer has read the written bytes; any exception
			// here is logged and not rethrown, so the write still counts as done.
			try
			{
				sLogger.Debug(nameof(this.WriteOneWayAsync), 2, "pipeDrainBegin", true);
				this.PipeStream.WaitForPipeDrain();
				sLogger.Debug(nameof(this.WriteOneWayAsync), 2, "pipeDrainEnd", true);
			}
			catch (Exception ex)
			{
				sLogger.Exception(nameof(this.WriteOneWayAsync), ex);
			}
			data = null;
		}

		/// <summary>
		/// Blocks until the peer replies with a message, so the peer must answer every request with
		/// exactly one message.
		/// </summary>
		public byte[] Write(byte[] data)
		{
			this.WriteOneWay(data);
			return this.Read();
		}


		public async Task<byte[]> WriteAsync(byte[] data)
		{
			sLogger.Debug(nameof(this.WriteAsync), 1, "writeBegin", true);
			await this.WriteOneWayAsync(data).ConfigureAwait(false);
			sLogger.Debug(nameof(this.WriteAsync), 1, "writeEnd", true);

			sLogger.Debug(nameof(this.WriteAsync), 2, "readBegin", true);
			var dst = await this.ReadAsync().ConfigureAwait(false);
			sLogger.Debug(nameof(this.WriteAsync), 2, "readEnd", true);

			return dst;
		}

		protected virtual void Dispose(bool disposing)
		{
			// The token source is released whether or not disposing is true, so an override should
			// call this base method.
			this.cancellationToken.Dispose();
		}
		#endregion

		static readonly XLogger sLogger = new XLogger(nameof(XPipeBase), true);

		readonly int bufferSize;

		private readonly CancellationTokenSource cancellationToken = new CancellationTokenSource();
	}
}
