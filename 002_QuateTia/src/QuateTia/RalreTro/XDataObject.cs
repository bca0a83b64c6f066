/*
 * Builds an OLE data object that offers files for a shell drag: a CF_HDROP path list, a file group
 * descriptor with each file's name, and one file-contents entry per file. Each entry pairs a
 * FORMATETC with its STGMEDIUM in a list; SetDataInternal fills it and FindDataObject searches it,
 * checking clipboard format, storage type, aspect and lindex in that order. GetData never hands
 * out a stored medium; it returns a copy, or for a file-contents request a new stream read from
 * the file on disk. The constructor registers every format before passing this object to the drag
 * image helper, and Dispose releases all stored media.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace Obrovio;

public partial class XDataObject : IDataObject, IDisposable
{
    /// <summary>
    /// Each stored format with the medium that backs it; a matching SetData replaces the old entry
    /// and frees its medium.
    /// </summary>
    readonly List<ComDataObject> dataObjects = [];

    /// <summary>
    /// Paths in the order of their file-contents entries, so an entry's lindex is its index into
    /// this list.
    /// </summary>
    readonly List<string> filesPaths;

    public XDataObject(List<string>? filesPaths, Bitmap? thumbnail, Point cursorOffset)
    {
        this.filesPaths = [];

        // The first missing path throws before any memory is allocated or any format is stored.
        foreach (string filePath in filesPaths)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(filePath);
            }
        }

        AddFileDrop(filesPaths);

        AddFileContents(filesPaths);

        SetDragImage(thumbnail, cursorOffset);
    }

    ~XDataObject()
    {
        Dispose(false);
    }

    #region IDataObject

    public void Dispose()
    {
        Dispose(true);
    }

    void IDataObject.SetData(ref FORMATETC formatetc, ref STGMEDIUM medium, bool release)
    {
        SetDataInternal(formatetc, medium, release);
    }

    void IDataObject.GetData(ref FORMATETC format, out STGMEDIUM medium)
    {
        ComDataObject? retrievedObject;

        int hr = FindDataObject(format, out retrievedObject);
        if (0 != hr)
        {
            medium = default;
            Marshal.ThrowExceptionForHR(hr);
        }

        // The caller gets a copy it owns, so releasing it leaves the stored medium intact.
        medium = CopyMedium(retrievedObject!.Format.tymed, retrievedObject.Format.lindex, retrievedObject.Medium);
    }

    int IDataObject.QueryGetData(ref FORMATETC formatetc)
    {
        // Returns 0 when GetData would succeed, or the same error HRESULT that GetData would
        // throw.
        return FindDataObject(formatetc, out _);
    }

    IEnumFORMATETC IDataObject.EnumFormatEtc(DATADIR direction)
    {
        if (DATADIR.DATADIR_GET == direction)
        {
            if (0 == dataObjects.Count)
            {
                throw new InvalidOperationException("We require at least one data object to enumerate.");
            }

            FORMATETC[] formats = dataObjects.Select(d => d.Format).ToArray();

            // Hands the stored FORMATETCs to the shell's standard format enumerator.
            if (NativeMethods.SHCreateStdEnumFmtEtc(dataObjects.Count, formats, out IEnumFORMATETC? retVal) < 0)
            {
                Marshal.ThrowExceptionForHR(unchecked((int)0x80000008));
            }

            return retVal!;
        }
        else
        {
            throw new NotImplementedException();
        }
    }

    int IDataObject.DAdvise(ref FORMATETC formatetc, ADVF advf, IAdviseSink adviseSink, out int connection)
    {
        Marshal.ThrowExceptionForHR(NativeMethods.OLE_E_ADVISENOTSUPPORTED);
        throw new NotImplementedException();
    }

    void IDataObject.DUnadvise(int connection)
    {
        Marshal.ThrowExceptionForHR(NativeMethods.OLE_E_ADVISENOTSUPPORTED);
        throw new NotImplementedException();
    }

    int IDataObject.EnumDAdvise(out IEnumSTATDATA enumAdvise)
    {
        Marshal.ThrowExceptionForHR(NativeMethods.OLE_E_ADVISENOTSUPPORTED);
        throw new NotImplementedException();
    }

    int IDataObject.GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut)
    {
        throw new NotImplementedException();
    }

    void IDataObject.GetDataHere(ref FORMATETC format, ref STGMEDIUM medium)
    {
        throw new NotImplementedException();
    }
    #endregion
    protected virtual void Dispose(bool disposing)
    {
        try
        {
            // Any exception thrown while releasing is ignored so that the list is still cleared; a
            // later Dispose or the finalizer then finds nothing to release.
            foreach (ComDataObject dataObject in dataObjects)
            {
                STGMEDIUM medium = dataObject.Medium;
                NativeMethods.ReleaseStgMedium(ref medium);
            }
        }
        catch (Exception)
        {
        }

        dataObjects.Clear();
    }


    static IntPtr CreateStreamOnFile(string filePath)
    {
        // The stream owns a new HGLOBAL, which is freed when the last reference to the stream is
        // released.
        IStream iStream = NativeMethods.CreateStreamOnHGlobal(IntPtr.Zero, true);

        try
        {
            // The whole file is read into memory at request time, so a consumer gets the file's
            // contents as they are when it asks.
            byte[] bytes = File.ReadAllBytes(filePath);
            iStream.Write(bytes, bytes.Length, IntPtr.Zero);
            // Rewinds to the start so that the consumer reads from the first byte rather than from
            // the end of the written data.
            iStream.Seek(0, 0, IntPtr.Zero); // STREAM_SEEK_SET
            // The returned interface pointer keeps its own reference, so releasing the runtime
            // wrapper below leaves the stream alive for the caller.
            return Marshal.GetComInterfaceForObject(iStream, typeof(IStream));
        }
        finally
        {
            Marshal.ReleaseComObject(iStream);
        }
    }

    /// <summary>
    /// Lays out UTF-16 paths, each ending in a two-byte null, with one more null closing the list;
    /// for "a" and "b" this gives 61 00 00 00 62 00 00 00 00 00, ten bytes in all.
    /// </summary>
    static byte[] GetFileListBuffer(IEnumerable<string> filesPaths)
    {
        List<byte> data = [];

        foreach (string filePath in filesPaths)
        {
            byte[] path = Encoding.Unicode.GetBytes(filePath);
            data.AddRange(path);
            data.Add((byte)0);
            data.Add((byte)0);
        }

        data.Add((byte)0);
        data.Add((byte)0);

        return [.. data];
    }

    /// <summary>
    /// Marshals the structure into unmanaged memory and copies out its exact native byte layout.
    /// </summary>
    static IEnumerable<byte> StructureToBytes(object source)
    {
        int rawsize = Marshal.SizeOf(source);
        IntPtr buffer = Marshal.AllocHGlobal(rawsize);
        byte[] rawdatas = new byte[rawsize];

        try
        {
            Marshal.StructureToPtr(source, buffer, false);
            Marshal.Copy(buffer, rawdatas, 0, rawsize);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }

        return rawdatas;
    }

    void AddFileDrop(List<string> filesPaths)
    {
        byte[] pathsBuffer = GetFileListBuffer(filesPaths);
        // A single block holds the DropFiles header followed directly by the path list.
        IntPtr filePathsHGlobal = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.DropFiles)) + pathsBuffer.Length);

        NativeMethods.DropFiles df = new()
        {
            Files = Marshal.SizeOf<NativeMethods.DropFiles>(),
            X = 0,
            Y = 0,
            NC = false,
            Wide = true
        };

        Marshal.StructureToPtr(df, filePathsHGlobal, true);

        IntPtr pathsPointer = new(filePathsHGlobal.ToInt64() + df.Files);
        Marshal.Copy(pathsBuffer, 0, pathsPointer, pathsBuffer.Length);

        FORMATETC format = new()
        {
            cfFormat = 15, // CF_HDROP
            dwAspect = DVASPECT.DVASPECT_CONTENT,
            lindex = -1,
            tymed = TYMED.TYMED_HGLOBAL,
            ptd = IntPtr.Zero
        };

        STGMEDIUM medium = new()
        {
            tymed = format.tymed,
            unionmember = filePathsHGlobal
        };

        // With release false the stored medium is a copy made by CopyStgMedium rather than this
        // HGLOBAL.
        SetDataInternal(format, medium, false);
    }

    void AddFileContents(List<string> filesPaths)
    {
        List<byte> contentsBuffer = [];
        // The buffer begins with the item count, followed by one descriptor per file that sets
        // only the file name, in the same order as the paths.
        contentsBuffer.AddRange(StructureToBytes(new FileGroupDescriptor()
        {
            cItems = (uint)filesPaths.Count
        }));

        foreach (string filePath in filesPaths)
        {
            FileDescriptor fileDescriptor = new()
            {
                cFileName = Path.GetFileName(filePath)
            };

            contentsBuffer.AddRange(StructureToBytes(fileDescriptor));
        }

        IntPtr contentsHGlobal = Marshal.AllocHGlobal(contentsBuffer.Count);
        Marshal.Copy(contentsBuffer.ToArray(), 0, contentsHGlobal, contentsBuffer.Count);

        {
            FORMATETC format = new()
            {
                cfFormat = NativeMethods.FILEDESCRIPTORW,
                ptd = IntPtr.Zero,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                tymed = TYMED.TYMED_HGLOBAL
            };

            {
                STGMEDIUM medium = new()
                {
                    tymed = format.tymed,
                    unionmember = contentsHGlobal,
                    pUnkForRelease = IntPtr.Zero
                };

                // With release true the data object takes ownership of contentsHGlobal and frees
                // it on replacement or disposal.
                SetDataInternal(format, medium, true);

                this.filesPaths.Clear();

                int index = 0;

                foreach (string filePath in filesPaths)
                {
                    this.filesPaths.Add(filePath);

                    // Each file gets its own entry, keyed by lindex 0, 1, 2 and so on; because
                    // lindex must match exactly, these entries do not replace one another.
                    format = new FORMATETC
                    {
                        cfFormat = NativeMethods.FILECONTENTS,
                        ptd = IntPtr.Zero,
                        dwAspect = DVASPECT.DVASPECT_CONTENT,
                        lindex = index++,
                        tymed = TYMED.TYMED_ISTREAM
                    };

                    // The medium stays empty; CopyMedium builds the stream when GetData requests
                    // this entry.
                    medium = new STGMEDIUM
                    {
                        tymed = format.tymed,
                        unionmember = IntPtr.Zero,
                        pUnkForRelease = IntPtr.Zero
                    };

                    SetDataInternal(format, medium, true);
                }
            }
        }
    }

    /// <summary>
    /// A null bitmap leaves the drag without an image; otherwise the bitmap is always disposed
    /// here, so the caller must not use it afterwards.
    /// </summary>
    void SetDragImage(Bitmap? bitmap, Point cursorOffset)
    {
        if (bitmap == null)
        {
            return;
        }

        try
        {
            NativeMethods.SHDRAGIMAGE dragImage = default;
            dragImage.sizeDragImage.CX = bitmap.Width;
            dragImage.sizeDragImage.CY = bitmap.Height;
            dragImage.ptOffset.X = cursorOffset.X;
            dragImage.ptOffset.Y = cursorOffset.Y;
            // White fills the background behind transparent pixels, and the colour key then makes
            // white show as transparent in the drag image.
            dragImage.hbmpDragImage = bitmap.GetHbitmap(Color.White);
            dragImage.crColorKey = Color.White.ToArgb();

            try
            {
                NativeMethods.IDragSourceHelper dragSourceHelper = (NativeMethods.IDragSourceHelper)new DragDropHelper();

                dragSourceHelper.InitializeFromBitmap(ref dragImage, this);
            }
            catch
            {
                // The HBITMAP is deleted here only on failure; on success it is handed to the
                // helper and not deleted.
                NativeMethods.DeleteObject(dragImage.hbmpDragImage);
                throw;
            }
        }
        finally
        {
            bitmap.Dispose();
        }
    }

    void SetDataInternal(FORMATETC formatetc, STGMEDIUM medium, bool release)
    {
        ComDataObject? existingObject;

        // The lookup result code is ignored; only a complete match leads to replacement.
        FindDataObject(formatetc, out existingObject);
        if (existingObject != null)
        {
            STGMEDIUM releasedMedium = existingObject.Medium;
            NativeMethods.ReleaseStgMedium(ref releasedMedium);
            _ = dataObjects.Remove(existingObject);
        }

        STGMEDIUM stgmedium;

        if (release)
        {
            stgmedium = medium;
        }
        else
        {
            stgmedium = CopyMedium(formatetc.tymed, formatetc.lindex, medium);
        }

        dataObjects.Add(new ComDataObject(formatetc, stgmedium));
    }

    int FindDataObject(FORMATETC formatetc, out ComDataObject? dataObject)
    {
        dataObject = null;

        IEnumerable<ComDataObject> formatFilteredList = dataObjects.Where(d => d.Format.cfFormat == formatetc.cfFormat);
        if (!formatFilteredList.Any())
        {
            return NativeMethods.DV_E_FORMATETC;
        }

        // Storage types are bit flags, so any overlap counts; a request for TYMED_ISTREAM |
        // TYMED_HGLOBAL matches an entry stored as TYMED_ISTREAM.
        IEnumerable<ComDataObject> tymedFilteredList = formatFilteredList.Where(d => 0 != (d.Format.tymed & formatetc.tymed));
        if (!tymedFilteredList.Any())
        {
            return unchecked((int)0x80040069); // DV_E_TYMED
        }

        IEnumerable<ComDataObject> aspectFilteredList = tymedFilteredList.Where(d => d.Format.dwAspect == formatetc.dwAspect);
        if (!aspectFilteredList.Any())
        {
            return NativeMethods.DV_E_DVASPECT;
        }

        // Remaining filter - lindex
        dataObject = aspectFilteredList.FirstOrDefault(d => -1 == formatetc.lindex || d.Format.lindex == formatetc.lindex);
        return dataObject == null ? unchecked((int)0x80000008) : NativeMethods.S_OK;
    }

    STGMEDIUM CopyMedium(TYMED tymed, int index, STGMEDIUM medium)
    {
        STGMEDIUM result = default;

        // File-contents entries hold no data, so a new stream is created on the file whose
        // position in filesPaths equals the lindex.
        if (TYMED.TYMED_ISTREAM == tymed && index >= 0)
        {
            string filePath = filesPaths[index];
            result.tymed = tymed;
            result.unionmember = CreateStreamOnFile(filePath);
        }
        else
        {
            // Every other medium is duplicated by the system, and a failure is thrown as an
            // exception.
            int hr = NativeMethods.CopyStgMedium(ref medium, ref result);
            if (hr != 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }

        return result;
    }

    /// <summary>
    /// Pairs a format with its medium; both are fixed once the entry is created.
    /// </summary>
    class ComDataObject(FORMATETC formatetc, STGMEDIUM medium)
    {
        #region Public Properties

        public FORMATETC Format { get; private set; } = formatetc;
        public STGMEDIUM Medium { get; private set; } = medium;

        #endregion // Public Properties
    }
}
