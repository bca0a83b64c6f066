/*
 * Exposes a COM IStream through the .NET Stream API for writing only. Read, Seek, SetLength,
 * Flush, Length and Position all throw NotSupportedException, and Write passes bytes straight to
 * the IStream supplied at construction.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace Obrovio
{
    /// <summary>
    /// Write-only stream writing into a COM <see cref="IStream"/>.
    /// </summary>
    internal class IStreamWrapper : Stream
    {
        private IStream istream;

        public IStreamWrapper(IStream istream)
        {
            this.istream = istream;
        }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // IStream.Write takes no offset, so for a non-zero offset the bytes from offset onward
            // are copied to a new array and count bytes are written from its start. IntPtr.Zero
            // asks for no written-byte count back.
            if (offset == 0)
            {
                istream.Write(buffer, count, IntPtr.Zero);
            }
            else
            {
                var bufferSkipped = buffer.Skip(offset).ToArray();
                istream.Write(bufferSkipped, count, IntPtr.Zero);
            }
        }
    }
}
