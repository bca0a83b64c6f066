/*
 * Wraps a COM IStream as a .NET Stream that only supports writing: all other members throw, and
 * reads or seeks report as unsupported. Write passes bytes straight to the native stream without
 * buffering, so there is nothing for Flush to push out.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace QuateTia.RalreTro;

internal class XStream : Stream
{
    readonly IStream nativeStream;

    public XStream(IStream istream)
    {
        nativeStream = istream;
    }

    public override bool CanRead 
    { 
        get => false; 
    }
    public override bool CanSeek 
    { 
        get => false; 
    }
    public override bool CanWrite 
    { 
        get => true; 
    }

    public override long Length => throw new NotImplementedException();

    public override long Position
    {
        get => throw new NotImplementedException(); 
        set => throw new NotImplementedException(); 
    }

    public override void Flush()
    {
        throw new NotImplementedException();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        throw new NotImplementedException();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotImplementedException();
    }

    public override void SetLength(long value)
    {
        throw new NotImplementedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // A nonzero offset copies the bytes from that offset onward into a new array, because
        // IStream.Write always starts at the beginning of the array. The count written is not
        // reported back.
        if (offset != 0)
        {
            nativeStream.Write(buffer.Skip(offset).ToArray(), count, IntPtr.Zero);
        }
        else
        {
            nativeStream.Write(buffer, count, IntPtr.Zero);
        }
    }
}
