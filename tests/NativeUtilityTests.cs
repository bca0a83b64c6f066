using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using ComTypes = System.Runtime.InteropServices.ComTypes;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ClipboardImaging;
using Xunit;

namespace Obrovio.Tests
{
public class NativeUtilityTests
{
    // Reads the clipboard back from the stand-in, as another program would.
    [DllImport("user32.dll")]
    private static extern IntPtr GetClipboardData(uint format);

    [DllImport("user32.dll", EntryPoint = "GlobalSize")]
    private static extern UIntPtr GlobalSize(IntPtr handle);

    private static byte[] ClipboardBytes(uint format)
    {
        var handle = GetClipboardData(format);
        if (handle == IntPtr.Zero)
        {
            return null;
        }
        var bytes = new byte[(int)GlobalSize(handle)];
        Marshal.Copy(NativeMethods.GlobalLock(handle), bytes, 0, bytes.Length);
        NativeMethods.GlobalUnlock(handle);
        return bytes;
    }

    [Fact]
    public void ClipboardKeepsTextImagesAndFileListsUntilCleared()
    {
        // The clipboard is written from STA threads only.
        ParentSession.OffTheTestContext(ClipboardRoundTrip);
    }

    private static void ClipboardRoundTrip()
    {
        using (var owner = new Form())
        using (var image = new Bitmap(4, 3))
        {
            image.SetPixel(1, 1, Color.Red);
            XClipboard.SetText(owner, "clip text", true);
            Assert.Equal("clip text\0", Encoding.Default.GetString(ClipboardBytes((uint)NativeMethods.ClipboardContentType.CF_TEXT)));

            XClipboard.SetImage(owner, image, true);
            Assert.Null(ClipboardBytes((uint)NativeMethods.ClipboardContentType.CF_TEXT));
            using (var png = new Bitmap(new MemoryStream(ClipboardBytes(NativeMethods.RegisterClipboardFormat("PNG")))))
            {
                Assert.Equal(Color.Red.ToArgb(), png.GetPixel(1, 1).ToArgb());
            }

            XClipboard.SetFileDropList(owner, new StringCollection { "/tmp/a.txt", "/tmp/b.txt" }, true);
            var drop = ClipboardBytes((uint)NativeMethods.ClipboardContentType.CF_HDROP);
            var offset = Marshal.SizeOf(typeof(NativeMethods.DropFiles));
            Assert.Equal(offset, BitConverter.ToInt32(drop, 0));
            Assert.Equal("/tmp/a.txt\0/tmp/b.txt\0\0", Encoding.Unicode.GetString(drop, offset, drop.Length - offset).TrimEnd('\0') + "\0\0");

            var data = new DataObject();
            data.SetData(DataFormats.UnicodeText, false, "unicode");
            XClipboard.SetDataObject(owner, data, true);
            Assert.Equal("unicode\0", Encoding.Unicode.GetString(ClipboardBytes((uint)NativeMethods.ClipboardContentType.CF_UNICODETEXT)));

            XClipboard.Clear(owner, true);
            Assert.Null(ClipboardBytes((uint)NativeMethods.ClipboardContentType.CF_UNICODETEXT));
            Assert.Null(XClipboard.GetLockingProcess());
        }
    }

    private static string PastedElsewhere()
    {
        var xclip = Process.Start(new ProcessStartInfo("xclip", "-o -selection clipboard") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        var text = xclip.StandardOutput.ReadToEnd();
        xclip.WaitForExit();
        return text;
    }

    [Fact]
    public void ClipboardTextReachesAnotherProgramUntilClearedOrTakenByIt()
    {
        ParentSession.OffTheTestContext(() =>
        {
            using (var owner = new Form())
            {
                XClipboard.SetText(owner, "pasted elsewhere", true);
                Assert.Equal("pasted elsewhere", PastedElsewhere());
                XClipboard.Clear(owner, true);
                Assert.Equal(string.Empty, PastedElsewhere());

                XClipboard.SetText(owner, "ours", true);
                var other = Process.Start(new ProcessStartInfo("xclip", "-i -selection clipboard") { UseShellExecute = false, RedirectStandardInput = true });
                other.StandardInput.Write("theirs");
                other.StandardInput.Close();
                other.WaitForExit();
                Thread.Sleep(500);
                Assert.Equal("theirs", PastedElsewhere());
                Assert.Null(ClipboardBytes((uint)NativeMethods.ClipboardContentType.CF_TEXT));
                // Taken back, so that xclip, which serves until it loses the selection, ends.
                XClipboard.Clear(owner, true);
            }
        });
    }

    [Fact]
    public void ClipboardHeldOpenNamesTheLockingProcessAndRefusesAWriter()
    {
        using (var owner = new Form())
        {
            Assert.True(NativeMethods.OpenClipboard(owner.Handle));
            try
            {
                Assert.Equal(Process.GetCurrentProcess().ProcessName, XClipboard.GetLockingProcess());
                var refused = Assert.Throws<Win32Exception>(() => XClipboard.Clear(owner, true));
                Assert.Contains("Process that locks the clipboard: " + Process.GetCurrentProcess().ProcessName, refused.Message);
            }
            finally
            {
                NativeMethods.CloseClipboard();
            }
        }
    }

    [Fact]
    public void DibConverterWritesAV5HeaderAndBottomUpRows()
    {
        using (var image = new Bitmap(2, 3, PixelFormat.Format32bppArgb))
        {
            image.SetPixel(0, 0, Color.FromArgb(255, 10, 20, 30));
            var handle = DibConverter.ToDib(image);
            var pointer = NativeMethods.GlobalLock(handle);
            try
            {
                Assert.Equal(124, Marshal.ReadInt32(pointer));
                Assert.Equal(2, Marshal.ReadInt32(pointer, 4));
                Assert.Equal(3, Marshal.ReadInt32(pointer, 8));
                Assert.Equal(32, Marshal.ReadInt16(pointer, 14));
                // BI_BITFIELDS, so that the alpha mask counts.
                Assert.Equal(3, Marshal.ReadInt32(pointer, 16));
                // The image's top row is the DIB's last.
                Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), Marshal.ReadInt32(pointer, 124 + 2 * 2 * 4));
            }
            finally
            {
                NativeMethods.GlobalUnlock(handle);
                NativeMethods.GlobalFree(handle);
            }
        }
    }

    [Fact]
    public void DpiAwareActivatesPerMonitorAwarenessAndRestoresIt()
    {
        Assert.Equal(NativeMethods.DpiAwareness.Unaware, XDpiAware.GetDpiAwareness());
        using (XDpiAware.Activate("test"))
        {
            Assert.Equal(NativeMethods.DpiAwareness.PerMonitorAware, XDpiAware.GetDpiAwareness());
        }
        Assert.Equal(NativeMethods.DpiAwareness.Unaware, XDpiAware.GetDpiAwareness());
    }

    [Fact]
    public void ScreensOfOneDisplayHaveTheSameDpi()
    {
        Assert.True(XScreen.AllScreensHaveSameDpi());
    }

    [Fact]
    public void WindowUtilsBringsAFormToTheForeground()
    {
        using (var form = new Form { Text = "foreground" })
        {
            form.Show();
            Application.DoEvents();
            XWindowUtils.SetForegroundWindow(form);
            for (int i = 0; i < 20 && NativeMethods.GetForegroundWindow() != form.Handle; i++)
            {
                Thread.Sleep(50);
                Application.DoEvents();
            }
            Assert.Equal(form.Handle, NativeMethods.GetForegroundWindow());
        }
    }

    [Fact]
    public void DisableTopMostClearsAndRestoresTopMost()
    {
        using (var form = new Form { TopMost = true })
        {
            using (new XDisableTopMost(form, true))
            {
                Assert.False(form.TopMost);
            }
            Assert.True(form.TopMost);
            using (new XDisableTopMost(form, false))
            {
                Assert.True(form.TopMost);
            }
        }
    }

    [Fact]
    public void InterceptMouseReportsClicksOnTheDisplay()
    {
        var downs = new List<Point>();
        MouseEventHandler down = (s, e) => { lock (downs) downs.Add(e.Location); };
        XInterceptMouse.MouseDown += down;
        try
        {
            using (new XInterceptMouse())
            {
                ParentSession.Xdotool("mousemove 40 50 click 1");
                for (int i = 0; i < 40 && downs.Count == 0; i++)
                {
                    Thread.Sleep(50);
                }
            }
        }
        finally
        {
            XInterceptMouse.MouseDown -= down;
        }
        Assert.Equal(new Point(40, 50), downs[0]);
    }

    private static int Query(ComTypes.IDataObject data, short format, TYMED tymed, int lindex = -1, DVASPECT aspect = DVASPECT.DVASPECT_CONTENT)
    {
        var formatetc = new ComTypes.FORMATETC { cfFormat = format, dwAspect = aspect, lindex = lindex, tymed = tymed };
        return data.QueryGetData(ref formatetc);
    }

    [Fact]
    public void DataObjectOfFilesOffersTheDropListAndEachFilesContents()
    {
        var files = new List<string> { Path.GetTempFileName(), Path.GetTempFileName() };
        using (var thumbnail = new Bitmap(8, 8))
        using (var data = new XDataObject(files, thumbnail, new Point(2, 2)))
        {
            ComTypes.IDataObject com = data;
            Assert.Equal(NativeMethods.S_OK, Query(com, 15, TYMED.TYMED_HGLOBAL));
            Assert.Equal(NativeMethods.S_OK, Query(com, NativeMethods.FILEDESCRIPTORW, TYMED.TYMED_HGLOBAL));
            Assert.Equal(NativeMethods.S_OK, Query(com, NativeMethods.FILECONTENTS, TYMED.TYMED_ISTREAM, 1));
            Assert.NotEqual(NativeMethods.S_OK, Query(com, NativeMethods.FILECONTENTS, TYMED.TYMED_ISTREAM, 2));
            Assert.Equal(NativeMethods.DV_E_FORMATETC, Query(com, 1, TYMED.TYMED_HGLOBAL));
            Assert.Equal(NativeMethods.DV_E_DVASPECT, Query(com, 15, TYMED.TYMED_HGLOBAL, -1, DVASPECT.DVASPECT_ICON));

            var offered = new FORMATETC[8];
            var count = new int[1];
            com.EnumFormatEtc(DATADIR.DATADIR_GET).Next(offered.Length, offered, count);
            Assert.Equal(new[] { "15/-1", NativeMethods.FILEDESCRIPTORW + "/-1", NativeMethods.FILECONTENTS + "/0", NativeMethods.FILECONTENTS + "/1" }, offered.Take(count[0]).Select(f => f.cfFormat + "/" + f.lindex));

            File.WriteAllText(files[1], "the second file");
            var contents = new FORMATETC { cfFormat = NativeMethods.FILECONTENTS, dwAspect = DVASPECT.DVASPECT_CONTENT, lindex = 1, tymed = TYMED.TYMED_ISTREAM };
            com.GetData(ref contents, out var medium);
            var stream = (ComTypes.IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
            stream.Stat(out var status, 0);
            var bytes = new byte[status.cbSize];
            stream.Seek(0, 0, IntPtr.Zero);
            stream.Read(bytes, bytes.Length, IntPtr.Zero);
            Assert.Equal("the second file", Encoding.UTF8.GetString(bytes));
        }
        files.Add("/no/such/file");
        Assert.Throws<FileNotFoundException>(() => new XDataObject(files, null, Point.Empty));
    }

    [Fact]
    public void FileDataObjectNamesItsFileOnTheDropListAndAMissingPathThrows()
    {
        var file = Path.GetTempFileName();
        var data = XDataObject.GetFileDataObject(file, new Bitmap(4, 4));
        var drop = new FORMATETC { cfFormat = 15, dwAspect = DVASPECT.DVASPECT_CONTENT, lindex = -1, tymed = TYMED.TYMED_HGLOBAL };
        data.GetData(ref drop, out var medium);
        var offset = Marshal.ReadInt32(medium.unionmember);
        Assert.Equal(file, Marshal.PtrToStringUni(medium.unionmember + offset));
        NativeMethods.ReleaseStgMedium(ref medium);
        Assert.Throws<FileNotFoundException>(() => XDataObject.GetFileDataObject("/no/such/file", new Bitmap(4, 4)));
    }

    private sealed class RecordingStream : ComTypes.IStream
    {
        public readonly List<byte> Written = new List<byte>();
        public void Write(byte[] pv, int cb, IntPtr pcbWritten) => Written.AddRange(pv.Take(cb));
        public void Read(byte[] pv, int cb, IntPtr pcbRead) => throw new NotSupportedException();
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) => throw new NotSupportedException();
        public void SetSize(long libNewSize) => throw new NotSupportedException();
        public void CopyTo(ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotSupportedException();
        public void Commit(int grfCommitFlags) => throw new NotSupportedException();
        public void Revert() => throw new NotSupportedException();
        public void LockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
        public void UnlockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
        public void Stat(out ComTypes.STATSTG pstatstg, int grfStatFlag) => throw new NotSupportedException();
        public void Clone(out ComTypes.IStream ppstm) => throw new NotSupportedException();
    }

    [Fact]
    public void StreamWrapperWritesFromTheOffsetIntoTheComStream()
    {
        var target = new RecordingStream();
        using (var stream = new IStreamWrapper(target))
        {
            stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
            stream.Write(new byte[] { 9, 4, 5, 9 }, 1, 2);
            Assert.Throws<NotSupportedException>(() => stream.Read(new byte[1], 0, 1));
        }
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, target.Written);
    }

    [Fact]
    public void ConsoleIsUnavailableWithoutAParentConsole()
    {
        Assert.False(XConsole.CanConsole());
    }
}
}
