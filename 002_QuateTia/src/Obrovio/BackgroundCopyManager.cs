/*
 * Declares priority and error-source enums and two sequentially laid-out structs for native
 * marshalling: byte-count progress with an int completion flag, and a remote/local file name pair
 * passed as wide-string pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrovio
{
    public enum BgjobPriority
    {
        Foreground, High, Normal, Low
    }

    public enum BgerrorContext
    {
        None, Unknown, QueueManager, QueueManagerNotification, LocalFile, RemoteFile, GeneralTransport
    }

    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct BgfileProgress
    {
        public ulong BytesTotal;
        public ulong BytesTransferred;
        public int Completed;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BgfileInfo
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string RemoteName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string LocalName;
    }
}
