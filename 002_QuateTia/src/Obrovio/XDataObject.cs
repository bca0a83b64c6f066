using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Obrovio
{
    /// <summary>
    /// Creates data objects of files to be used in drag and drop operations.
    /// </summary>
    public partial class XDataObject
    {
        /// <summary>
        /// Creates an object that can be used on a drop operation
        /// </summary>
        /// <param name="filePath">Must correspond to a file or folder path Cannot be a Virtual search-folder (https://www.howtogeek.com/277709/how-to-create-virtual-folders-search-folders-in-windows-7/#:~:text=How%20to%20Create%20a%20Search%20Folder%20in%20Windows&text=Click%20the%20%E2%80%9CSearches%E2%80%9D%20folder%20under,shown%20here%2C%20give%20it%20a%20name.)</param>
        /// <param name="thumbnail">The dragged thumbnail image</param>
        /// <returns>Returns a data object</returns>
        [CLSCompliant(false)]
        public static IDataObject GetFileDataObject(string filePath, Bitmap thumbnail)
        {
            // Each HRESULT is turned into an exception, so a bad path fails here before any drag
            // image is created.
            Marshal.ThrowExceptionForHR(NativeMethods.SHCreateItemFromParsingName(filePath, null, typeof(NativeMethods.IShellItem).GUID, out NativeMethods.IShellItem shellItem));
            Marshal.ThrowExceptionForHR(shellItem.BindToHandler(null, NativeMethods.BHID_DataObject, typeof(IDataObject).GUID, out object pDataObj));
            var iDataObj = (IDataObject)pDataObj;

            var shdi = new NativeMethods.SHDRAGIMAGE
            {
                sizeDragImage = new NativeMethods.Win32Size { CX = thumbnail.Width, CY = thumbnail.Height },
                hbmpDragImage = thumbnail.GetHbitmap()
            };

            // The helper attaches the thumbnail to the data object so the shell shows it while
            // dragging.
            var shell = (NativeMethods.IDragSourceHelper)new DragDropHelper();
            var hr = shell.InitializeFromBitmap(ref shdi, iDataObj);
            Marshal.ThrowExceptionForHR(hr);
            return iDataObj;
        }
    }
}
