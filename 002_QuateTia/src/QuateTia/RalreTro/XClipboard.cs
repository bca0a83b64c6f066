/*
 * Writes text, images, file lists and a few other formats to the Windows clipboard through direct
 * Win32 calls. The public setters check their input, wrap the value in a WinForms DataObject and
 * pass it to SetDataObject. SetDataObject opens and empties the clipboard, turns each recognised
 * format into a global memory block or GDI bitmap, hands it to SetClipboardData and closes the
 * clipboard in a finally block. Every clipboard open happens while the shared Sync lock is held,
 * so threads in this process never interleave their open-write-close sequences. Registered format
 * ids are cached in static fields after first use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Obrovio
{

public static class XClipboard
{
    #region Methods

    /// <summary>
    /// Clears the clipboard by opening and closing it: OpenClipboard below calls EmptyClipboard
    /// once it gets access, so nothing else is needed. Failures, including the Win32Exception
    /// raised after every open attempt fails, are dropped unless raiseException is set.
    /// </summary>
    public static void              Clear(Form owner, bool raiseException = false)
                                    {
                                        try
                                        {
                                            // Held so the open and close cannot interleave with
                                            // SetDataObject running on another thread of this
                                            // process.
                                            lock (Sync)
                                            {
                                                OpenClipboard(owner);
                                                CloseClipboard();
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            if (raiseException)
                                            {
                                                throw;
                                            }
                                        }
                                    }

    /// <summary>
    /// Picks the text format from the OS: ANSI CF_TEXT for non-NT platforms or NT versions below
    /// 5.0, UTF-16 CF_UNICODETEXT otherwise. Null or empty text makes the private overload throw,
    /// which is swallowed here unless raiseException is true.
    /// </summary>
    public static void              SetText(Form owner, String text, Boolean raiseException = false)
                                    {
                                        try
                                        {
                                            if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version < new Version(5, 0))
                                            {
                                                SetText(owner, TextDataFormat.Text, text);
                                            }
                                            else
                                            {
                                                SetText(owner, TextDataFormat.UnicodeText, text);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            if (raiseException)
                                            {
                                                throw;
                                            }
                                        }
                                    }
	
    /// <summary>
    /// The image must be a Bitmap at run time, because SetDataObject casts the stored value to
    /// Bitmap. Any other Image subtype ends in an InvalidCastException that, like the null check,
    /// surfaces only when raiseException is true.
    /// </summary>
    public static void              SetImage(Form owner, Image image, Boolean raiseException = false)
                                    {
                                        try
                                        {
                                            if (image == null)
                                            {
                                                throw new ArgumentNullException(nameof(image));
                                            }
                                            var data = new DataObject();
                                            // With autoConvert true the DataObject can report
                                            // convertible formats as well. SetDataObject acts only
                                            // on the names it knows and skips the rest.
                                            data.SetData(DataFormats.Bitmap, true, image);
                                            SetDataObject(owner, data, true);
                                        }
                                        catch (Exception)
                                        {
                                            if (raiseException)
                                            {
                                                throw;
                                            }
                                        }
                                    }

    /// <summary>
    /// Rejects a null or empty collection, and any path Path.GetFullPath cannot resolve, before
    /// touching the clipboard, so a bad entry leaves the clipboard unchanged. The paths are written
    /// as given, not in their resolved full form.
    /// </summary>
    public static void              SetFileDropList(Form owner, StringCollection filePaths, Boolean raiseException = false)
                                    {
                                        try
                                        {
                                            if (filePaths == null)
                                            {
                                                throw new ArgumentNullException(nameof(filePaths));
                                            }
                                            if (filePaths.Count == 0)
                                            {
                                                throw new ArgumentException("Collection is empty");
                                            }
                                            foreach (String filePath in filePaths)
                                            {
                                                try
                                                {
                                                    Path.GetFullPath(filePath);
                                                }
                                                catch (Exception e)
                                                {
                                                    // The original exception is kept as the inner
                                                    // exception, so the caller sees both which path
                                                    // failed and why.
                                                    throw new ArgumentException("Invalid path " + filePath, e);
                                                }
                                            }
                                            if (filePaths.Count > 0)
                                            {
                                                var data = new DataObject();
                                                var buf = new String[filePaths.Count];
                                                // Copied into a String[] because the FileDrop branch
                                                // of SetDataObject casts the stored value to that
                                                // array type.
                                                filePaths.CopyTo(buf, 0);
                                                data.SetData(DataFormats.FileDrop, true, buf);
                                                SetDataObject(owner, data, true);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            if (raiseException)
                                            {
                                                throw;
                                            }
                                        }
                                    }

    /// <summary>
    /// Both the STA thread and the IDataObject are checked before the clipboard is opened, so those
    /// failures throw without emptying it. Nothing is caught here, so open failures and
    /// SetClipboardData failures reach the caller, which for the public setters means their
    /// raiseException handling.
    /// </summary>
    public static void              SetDataObject(Form owner, Object data, Boolean copy)
                                    {
                                        // copy reaches only this lb call; the method behaves the
                                        // same for either value.
                                        lb.StartMethod(nameof(SetDataObject), "copy", copy);
                                        lock (Sync)
                                        {
			                                if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                                            {
				                                throw new ThreadStateException("Thread must be STA");
                                            }
			                                if (data == null)
                                            {
				                                throw new ArgumentNullException(nameof(data));
                                            }
			                                var idataObject = data as IDataObject;
                                            if (idataObject == null)
                                            {
				                                throw new ArgumentException(nameof(data));
                                            }
                                            // Opening also empties the clipboard. Every format set
                                            // below therefore replaces all earlier content, and
                                            // formats absent from data are gone afterwards.
                                            OpenClipboard(owner);
			                                try {
                                                // Each recognised format has its own if block; a
                                                // format matching none of them is read but not
                                                // written. If one format throws, formats set in
                                                // earlier iterations stay on the clipboard, since
                                                // the finally block only closes it.
                                                foreach (String format in idataObject.GetFormats()) {
                                                    lb.Info(nameof(SetDataObject), 1, "format", format);
					                                Object value = idataObject.GetData(format);
					                                if (format.Equals(DataFormats.Bitmap))
					                                {
						                                Bitmap bitmap = (Bitmap)value;
						                                using (MemoryStream stream = new MemoryStream())
						                                {
							                                bitmap.Save(stream, ImageFormat.Png);
							                                // The bitmap is first stored as PNG bytes under the
							                                // registered format name "PNG", in a block sized
							                                // exactly to the encoded stream.
							                                IntPtr hGlobal = NativeMethods.GlobalAlloc(NativeMethods.GlobalAllocFlags.GHND, (UInt32)stream.Length);
							                                IntPtr target = NativeMethods.GlobalLock(hGlobal);
							                                Marshal.Copy(stream.ToArray(), 0, target, (Int32)stream.Length);
							                                NativeMethods.GlobalUnlock(hGlobal);
							                                // On success the system takes ownership of the
							                                // global block; only on failure is it freed here,
							                                // before the exception is thrown.
							                                if (NativeMethods.SetClipboardData((NativeMethods.ClipboardContentType)NativeMethods.RegisterClipboardFormat("PNG"), hGlobal) == IntPtr.Zero)
							                                {
								                                NativeMethods.GlobalFree(hGlobal);
								                                var e = new ApplicationException("Error in SetDataObject1. " + NativeMethods.GetLastErrorMessage());
								                                lb.Exception(nameof(SetDataObject) + "2z", e);
								                                throw e;
							                                }
						                                }
                                                        // A GDI bitmap is added as CF_BITMAP as well.
                                                        // GetHbitmap(Color.White) uses white as the
                                                        // background for any transparency in the bitmap.
                                                        IntPtr image = bitmap.GetHbitmap(Color.White);
						                                IntPtr copyFromImage = NativeMethods.CopyImage(image, 0, 0, 0, NativeMethods.CopyImageFlags.CopyReturnNoOrg | NativeMethods.CopyImageFlags.CopyDeleteOrg);
						                                NativeMethods.DeleteObject(image);
						                                // For CF_BITMAP a failure is only reported through
						                                // lb and not thrown, so the PNG entry set above
						                                // stays on the clipboard.
						                                if (NativeMethods.SetClipboardData(NativeMethods.ClipboardContentType.CF_BITMAP, copyFromImage) == IntPtr.Zero)
						                                {
							                                NativeMethods.DeleteObject(copyFromImage);
							                                var ex = new ApplicationException("Error in SetDataObject2. " + NativeMethods.GetLastErrorMessage());
							                                lb.Exception(nameof(SetDataObject) + "2b", ex);
						                                }
					                                }

					                                if (format == DataFormats.FileDrop)
					                                {
                                                        // The CF_HDROP block is a DropFiles header, then
                                                        // each path as UTF-16 with a two-byte null, then one
                                                        // more two-byte null ending the list. For paths "a"
                                                        // and "bc" the buffers are 2+2 and 4+2 bytes, so
                                                        // size becomes offset + 4 + 6 + 2 = offset + 12.
                                                        Int32 offset = Marshal.SizeOf(typeof(NativeMethods.DropFiles));
						                                Int32 size = offset;
						                                var fileNameBuffers = new List<Byte[]>(((String[])value).Length);
						                                foreach (String fileName in (String[])value)
						                                {
							                                Byte[] buffer0 = Encoding.Unicode.GetBytes(fileName);
							                                // The two extra bytes are never written and stay
							                                // zero, forming the path's terminator.
							                                Byte[] buffer1 = new Byte[buffer0.Length + 2];
							                                Array.Copy(buffer0, buffer1, buffer0.Length);
							                                fileNameBuffers.Add(buffer1);
                                                            size += buffer1.Length;
						                                }
						                                // final \0
						                                size += 2;
						                                {
							                                // GHND zero-fills the block, so the final list
							                                // terminator counted above needs no explicit write.
							                                IntPtr hGlobal = NativeMethods.GlobalAlloc(NativeMethods.GlobalAllocFlags.GHND, (UInt32)size);
							                                IntPtr target = NativeMethods.GlobalLock(hGlobal);
							                                // Files holds the byte offset from the header start
							                                // to the first path, and Wide marks the paths as
							                                // UTF-16, matching the Encoding.Unicode buffers.
							                                Marshal.StructureToPtr(new NativeMethods.DropFiles() { Files = offset, Wide = true }, target, false);
									                        Int64 ptr = target.ToInt64() + offset;
									                        foreach (Byte[] fileNameBuffer in fileNameBuffers)
									                        {
										                        Marshal.Copy(fileNameBuffer, 0, new IntPtr(ptr), fileNameBuffer.Length);
										                        ptr += fileNameBuffer.Length;
									                        }
									                        NativeMethods.GlobalUnlock(hGlobal);
                                                            if (NativeMethods.SetClipboardData(NativeMethods.ClipboardContentType.CF_HDROP, hGlobal) == IntPtr.Zero)
                                                            {
                                                                NativeMethods.GlobalFree(hGlobal);
                                                                var e = new ApplicationException("Error in SetDataObject3. " + NativeMethods.GetLastErrorMessage());
                                                                lb.Exception(nameof(SetDataObject) + "3", e);
                                                                throw e;
                                                            }
						                                }
					                                }

                                                    if (format == DataFormats.Text)
                                                    {
                                                        // Encoding.ASCII replaces every character above 127
                                                        // with '?'. The one extra byte in the allocation
                                                        // stays zero from GHND and ends the string.
                                                        Byte[] buf = Encoding.ASCII.GetBytes((String)value);
                                                        IntPtr hGlobal = NativeMethods.GlobalAlloc(NativeMethods.GlobalAllocFlags.GHND, new UIntPtr((UInt32)(buf.Length + 1)));
                                                        IntPtr target = NativeMethods.GlobalLock(hGlobal);
                                                        Marshal.Copy(buf, 0, target, buf.Length);
                                                        NativeMethods.GlobalUnlock(hGlobal);
                                                        if (NativeMethods.SetClipboardData(NativeMethods.ClipboardContentType.CF_TEXT, hGlobal) == IntPtr.Zero)
                                                        {
                                                            NativeMethods.GlobalFree(hGlobal);
                                                            var e = new ApplicationException("Error in SetDataObject4. " + NativeMethods.GetLastErrorMessage());
                                                            lb.Exception(nameof(SetDataObject) + "4", e);
                                                            throw e;
                                                        }
                                                    }

                                                    if (format == DataFormats.UnicodeText)
                                                    {
                                                        Byte[] buf = Encoding.Unicode.GetBytes((String)value);
                                                        // The two extra zero bytes form one UTF-16 null
                                                        // character ending the string.
                                                        IntPtr hGlobal = NativeMethods.GlobalAlloc(NativeMethods.GlobalAllocFlags.GHND, new UIntPtr((UInt32)(buf.Length + 2)));
                                                        IntPtr target = NativeMethods.GlobalLock(hGlobal);
                                                        Marshal.Copy(buf, 0, target, buf.Length);
                                                        NativeMethods.GlobalUnlock(hGlobal);
                                                        if (NativeMethods.SetClipboardData(NativeMethods.ClipboardContentType.CF_UNICODETEXT, hGlobal) == IntPtr.Zero)
                                                        {
                                                            NativeMethods.GlobalFree(hGlobal);
                                                            var e = new ApplicationException("Error in SetDataObject5. " + NativeMethods.GetLastErrorMessage());
                                                            lb.Exception(nameof(SetDataObject) + "5", e);
                                                            throw e;
                                                        }
                                                    }

                                                    if (format == DataFormats.Html)
                                                    {
                                                        Byte[] buf;
                                                        // HTML data must arrive as a MemoryStream or a
                                                        // Byte[]; any other value type, including String,
                                                        // fails the cast. The bytes are copied as given,
                                                        // followed by one zero byte from the zero-filled
                                                        // allocation.
                                                        if (value is MemoryStream stream)
                                                        {
                                                            buf = stream.ToArray();
                                                        }
                                                        else
                                                        {
                                                            buf = (Byte[])value;
                                                        }
                                                        // The format is registered on first use only, and
                                                        // later calls reuse the cached id; both the read and
                                                        // the write happen under Sync.
                                                        if (!cf_html.HasValue)
                                                        {
                                                            cf_html = NativeMethods.RegisterClipboardFormat(DataFormats.Html);
                                                        }
                                                        IntPtr hGlobal = NativeMethods.GlobalAlloc(NativeMethods.GlobalAllocFlags.GHND, new UIntPtr((UInt32)(buf.Length + 1)));
                                                        IntPtr target = NativeMethods.GlobalLock(hGlobal);
                                                        Marshal.Copy(buf, 0, target, buf.Length);
                                                        NativeMethods.GlobalUnlock(hGlobal);
                                                        if (NativeMethods.SetClipboardData((NativeMethods.ClipboardContentType)(UInt32)cf_html, hGlobal) == IntPtr.Zero)
                                                        {
                                                            NativeMethods.GlobalFree(hGlobal);
                                                            var e = new ApplicationException("Error in SetDataObject6. " + NativeMethods.GetLastErrorMessage());
                                                            lb.Exception(nameof(SetDataObject) + "6", e);
                                                            throw e;
                                                        }
                                                    }

                                                    // Writes the string as ASCII under a format
                                                    // registered by the name "custom1", cached in cf_pt
                                                    // the same way cf_html is.
                                                    if (format == "custom1")
                                                    {
                                                        if (!cf_pt.HasValue)
                                                        {
                                                            cf_pt = NativeMethods.RegisterClipboardFormat(format);
                                                        }
                                                        Byte[] buf = Encoding.ASCII.GetBytes((String)value);
                                                        IntPtr hGlobal = NativeMethods.GlobalAlloc(NativeMethods.GlobalAllocFlags.GHND, new UIntPtr((UInt32)(buf.Length + 1)));
                                                        IntPtr target = NativeMethods.GlobalLock(hGlobal);
                                                        Marshal.Copy(buf, 0, target, buf.Length);
                                                        NativeMethods.GlobalUnlock(hGlobal);
                                                        if (NativeMethods.SetClipboardData((NativeMethods.ClipboardContentType)(UInt32)cf_pt, hGlobal) == IntPtr.Zero)
                                                        {
                                                            NativeMethods.GlobalFree(hGlobal);
                                                            var e = new ApplicationException("Error in SetDataObject7. " + NativeMethods.GetLastErrorMessage());
                                                            lb.Exception(nameof(SetDataObject) + "7", e);
                                                            throw e;
                                                        }
                                                    }
                                                }
			                                } finally {
                                                // Closes the clipboard even when a format throws, so
                                                // other programs are not locked out. A close failure
                                                // is only reported, so it never replaces the
                                                // original exception.
                                                CloseClipboard();
                                            }
                                        }
                                    }

    /// <summary>
    /// Returns the name of the process whose window currently has the clipboard open, or null when
    /// no window has it open. OpenClipboard uses it to extend its error message after giving up.
    /// </summary>
    public static String?           GetLockingProcess()
                                    {
                                        IntPtr hwnd = NativeMethods.GetOpenClipboardWindow();
                                        if (hwnd == IntPtr.Zero)
                                        {
                                            return null;
                                        }
                                        // The window handle is turned into its owning process id,
                                        // and that id into a process name.
                                        NativeMethods.GetWindowThreadProcessId(hwnd, out UInt32 pid);
                                        return System.Diagnostics.Process.GetProcessById((Int32)pid).ProcessName;
                                    }

    /// <summary>
    /// Rejects empty text as well as null, both with ArgumentNullException.
    /// </summary>
    private static void             SetText(Form owner, TextDataFormat format, String text)
                                    {
                                        if (String.IsNullOrEmpty(text))
                                        {
                                            throw new ArgumentNullException(nameof(text));
                                        }
                                        var data = new DataObject();
                                        // autoConvert false stores the string only under the
                                        // single chosen format name.
                                        data.SetData(GetFormat(format), false, text);
                                        SetDataObject(owner, data, true);
                                    }

    /// <summary>
    /// Maps a TextDataFormat to the WinForms format name, with UnicodeText for any value outside
    /// the listed cases. Of these names, only Text, UnicodeText and Html have matching branches in
    /// SetDataObject.
    /// </summary>
    private static String           GetFormat(TextDataFormat format)
                                    {
                                        switch (format)
                                        {
                                            case TextDataFormat.Text:
                                                return DataFormats.Text;
                                            case TextDataFormat.UnicodeText:
                                                return DataFormats.UnicodeText;
                                            case TextDataFormat.Rtf:
                                                return DataFormats.Rtf;
                                            case TextDataFormat.Html:
                                                return DataFormats.Html;
                                            case TextDataFormat.CommaSeparatedValue:
                                                return DataFormats.CommaSeparatedValue;
                                            default:
                                                return DataFormats.UnicodeText;
                                        }
                                    }

    /// <summary>
    /// Tries up to five times to open the clipboard and, on success, empties it, returning with the
    /// clipboard still open for the caller to close. With an owner the form's window handle becomes
    /// the opener; with null, no window is passed.
    /// </summary>
    private static void             OpenClipboard(Form? owner)
                                    {
                                        const int maxTimes = 5;
                                        lb.StartMethod(nameof(OpenClipboard), "owner", owner);
                                        Int32 times;
                                        for (times = 0; times < maxTimes; times++)
                                        {
                                            if (owner != null)
                                            {
                                                lb.Info(nameof(OpenClipboard), 21);
                                                if (NativeMethods.OpenClipboard(owner.Handle))
                                                {
                                                    lb.Info(nameof(OpenClipboard), 22);
                                                    // https://msdn.microsoft.com/en-us/library/windows/desktop/ms649039%28v=vs.85%29.aspx
                                                    if (!NativeMethods.EmptyClipboard())
                                                    {
                                                        // The clipboard is closed before throwing, so a
                                                        // failed empty never leaves it open.
                                                        var e = new System.ComponentModel.Win32Exception("Failed to empty the clipboard2. " + NativeMethods.GetLastErrorMessage());
                                                        lb.Exception(nameof(OpenClipboard) + "2", e);
                                                        CloseClipboard();
                                                        throw e;
                                                    }
                                                    lb.Info(nameof(OpenClipboard), 23);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                lb.Info(nameof(OpenClipboard), 11);
                                                if (NativeMethods.OpenClipboard(IntPtr.Zero))
                                                {
                                                    lb.Info(nameof(OpenClipboard), 12);
                                                    if (!NativeMethods.EmptyClipboard())
                                                    {
                                                        var e = new System.ComponentModel.Win32Exception("Failed to empty the clipboard2. " + NativeMethods.GetLastErrorMessage());
                                                        lb.Exception(nameof(OpenClipboard) + "1", e);
                                                        CloseClipboard();
                                                        throw e;
                                                    }
                                                    lb.Info(nameof(OpenClipboard), 13);
                                                    break;
                                                }
                                            }
                                            // Reached only after a failed attempt. The worst case
                                            // is five failed attempts and five 190 ms sleeps,
                                            // about 950 ms, before giving up.
                                            Thread.Sleep(190);
                                        }
                                        // times equals maxTimes only when no attempt succeeded,
                                        // because each success leaves the loop by break before the
                                        // counter advances.
                                        if (times == maxTimes)
                                        {
                                            String text = String.Concat("Failed to open the clipboard.", Environment.NewLine, "ErrorMessage: ", NativeMethods.GetLastErrorMessage());
                                            String? processLockingProcess = GetLockingProcess();
                                            if (!String.IsNullOrEmpty(processLockingProcess))
                                            {
                                                text = String.Concat(text, Environment.NewLine, "Process that locks the clipboard: ", processLockingProcess);
                                            }
                                            var e = new System.ComponentModel.Win32Exception(text);
                                            lb.Exception(nameof(OpenClipboard) + "3", e);
                                            throw e;
                                        }
                                    }

    /// <summary>
    /// A failure to close is reported through lb but not thrown, so callers using it in finally
    /// blocks get no second exception.
    /// </summary>
    private static void             CloseClipboard()
                                    {
                                        lb.StartMethod(nameof(CloseClipboard));
                                        if (!NativeMethods.CloseClipboard())
                                        {
                                            String message = "Failed to close the clipboard. " + NativeMethods.GetLastErrorMessage();
                                            lb.Error(nameof(CloseClipboard), 1, "message", message);
                                        }
                                    }

    #endregion

    #region Data

    /// <summary>
    /// Created once for the type with the name "XClipboard" and shared by every method here.
    /// </summary>
    private static readonly XLogger lb = new XLogger("XClipboard", false);

    /// <summary>
    /// Serialises clipboard access between threads of this process only; it does not coordinate
    /// with other processes.
    /// </summary>
    private static readonly Object Sync = new();
    /// <summary>
    /// Null until the HTML format is first registered; afterwards it holds the id
    /// RegisterClipboardFormat returned.
    /// </summary>
    private static UInt32? cf_html;
    private static UInt32? cf_pt;

    #endregion
}
}
