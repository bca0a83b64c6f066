using System;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace Obrovio
{
    /// <summary>The shell's drag image helper (CLSID_DragDropHelper).</summary>
    [ComImport, Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
    public class DragDropHelper
    {
    }

    /// <summary>Shows the shell's drag image over a drop target.</summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("4657278B-411B-11D2-839A-00C04FD918D0")]
    public interface IDropTargetHelper
    {
        void DragEnter(IntPtr hwndTarget, ComDataObject pDataObject, ref NativeMethods.Win32Point ppt, int dwEffect);

        void DragLeave();

        void DragOver(ref NativeMethods.Win32Point ppt, int dwEffect);

        void Drop(ComDataObject pDataObject, ref NativeMethods.Win32Point ppt, int dwEffect);
    }

    /// <summary>The taskbar (CLSID_TaskbarList).</summary>
    [ComImport, Guid("56FDF344-FD6D-11d0-958A-006097C9A090")]
    public class TaskbarList
    {
    }

    public enum TBPFLAG
    {
        TBPF_NOPROGRESS = 0,
        TBPF_INDETERMINATE = 0x1,
        TBPF_NORMAL = 0x2,
        TBPF_ERROR = 0x4,
        TBPF_PAUSED = 0x8,
    }

    /// <summary>
    /// The taskbar button's progress. The methods of ITaskbarList, ITaskbarList2 and ITaskbarList3
    /// that come before the called ones hold their places in the interface.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("c43dc798-95d1-4bea-9030-bb99e2983a1a")]
    public interface ITaskbarList4
    {
        void HrInit();

        void AddTab(IntPtr hwnd);

        void DeleteTab(IntPtr hwnd);

        void ActivateTab(IntPtr hwnd);

        void SetActiveAlt(IntPtr hwnd);

        void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);

        void SetProgressValue(IntPtr hwnd, ulong ullCompleted, ulong ullTotal);

        void SetProgressState(IntPtr hwnd, TBPFLAG tbpFlags);
    }

    /// <summary>The FILEGROUPDESCRIPTORW header: the count of the FileDescriptor entries that follow it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FileGroupDescriptor
    {
        public uint cItems;
    }

    /// <summary>FILEDESCRIPTORW: one virtual file of the FileGroupDescriptorW format.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FileDescriptor
    {
        public uint dwFlags;
        public Guid clsid;
        public NativeMethods.Win32Size sizel;
        public NativeMethods.Win32Point pointl;
        public uint dwFileAttributes;
        public FILETIME ftCreationTime;
        public FILETIME ftLastAccessTime;
        public FILETIME ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cFileName;
    }
}
