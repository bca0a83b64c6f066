using System;
using System.Windows.Forms;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace Obrovio
{
    /// <summary>
    /// Helper class to handle Drag and Drop
    /// </summary>
    public static class XDropHelper
    {
        /// <summary>
        /// A WeakReference lets the COM helper be collected between drags; the getter recreates it
        /// if it is gone.
        /// </summary>
        private static readonly WeakReference weakReference = new WeakReference((IDropTargetHelper)new DragDropHelper());

        private static IDropTargetHelper DropHelper
        {
            get
            {
                // IsAlive and Target are read separately, so the object could be collected in
                // between and Target could return null.
                if (!weakReference.IsAlive)
                {
                    weakReference.Target = (IDropTargetHelper)new DragDropHelper();
                }

                return (IDropTargetHelper)weakReference.Target;
            }
        }

        /// <summary>
        /// Indicates that something has entered this control
        /// </summary>
        /// <param name="control">Control</param>
        /// <param name="e">Drag event</param>
        public static void DragEnter(Control control, DragEventArgs e)
        {
            // A null control passes a zero window handle to the helper.
            var hWnd = control?.Handle ?? IntPtr.Zero;
            var pt = new NativeMethods.Win32Point { X = e.X, Y = e.Y };
            // The helper expects screen coordinates, which DragEventArgs X and Y already are. Each
            // event is forwarded so the drag image follows the cursor and is cleaned up on leave
            // or drop.
            DropHelper.DragEnter(hWnd, (ComDataObject)e.Data, ref pt, (int)e.Effect);
        }

        /// <summary>
        /// Indicates that something is dragged over this control
        /// </summary>
        /// <param name="e">Drag event</param>
        public static void DragOver(DragEventArgs e)
        {
            var pt = new NativeMethods.Win32Point { X = e.X, Y = e.Y };
            DropHelper.DragOver(ref pt, (int)e.Effect);
        }

        /// <summary>
        /// Indicates that something has left this control
        /// </summary>
        public static void DragLeave()
        {
            DropHelper.DragLeave();
        }

        /// <summary>
        /// Indicates that something is dropped on to this control
        /// </summary>
        /// <param name="e">Drag Event</param>
        public static void DragDrop(DragEventArgs e)
        {
            var pt = new NativeMethods.Win32Point { X = e.X, Y = e.Y };
            DropHelper.Drop((ComDataObject)e.Data, ref pt, (int)e.Effect);
        }
    }
}
