using System;
using System.Windows.Forms;

namespace QuateTia.RalreTro;

/// <summary>
/// Helper class to perform drag and drop tasks using OLE.
/// </summary>
public static class XDropHelper
{
    /// <summary>
    /// A weak reference lets the helper be collected; Helper recreates it when needed.
    /// </summary>
    static readonly WeakReference<IDropTargetHelper> helper = new((IDropTargetHelper)new DragDropHelper());

    static IDropTargetHelper Helper
    {
        get
        {
            if (!helper.TryGetTarget(out IDropTargetHelper? ret))
            {
                helper.SetTarget(ret = (IDropTargetHelper)new DragDropHelper());
            }
            return ret;
        }
    }

    /// <summary>
    /// Notifies the helper that the control is being dragged over a valid drop target.
    /// </summary>
    /// <param name="control">The Control being dragged.</param>
    /// <param name="e">The DragEventArgs associated with the drag event.</param>
    public static void DragEnter(Control? control, DragEventArgs e)
    {
        // A null control passes a zero window handle.
        IntPtr handle = control?.Handle ?? IntPtr.Zero;
        NativeMethods.Win32Point point = new()
        {
            X = e.X,
            Y = e.Y
        };

        // e.Data must be a COM IDataObject, or the cast throws. Effect is passed as its integer
        // drop effect value.
        Helper.DragEnter(handle, (System.Runtime.InteropServices.ComTypes.IDataObject)e.Data!, ref point, (int)e.Effect);
    }

    /// <summary>
    /// Notifies the helper that the control is has been dragged over a valid drop target.
    /// </summary>
    /// <param name="e">The DragEventArgs associated with the drag event.</param>
    public static void DragOver(DragEventArgs e)
    {
        NativeMethods.Win32Point point = new()
        {
            X = e.X,
            Y = e.Y
        };

        // Only the position and effect are passed; the data object was given on DragEnter.
        Helper.DragOver(ref point, (int)e.Effect);
    }

    /// <summary>
    /// Notifies the helper that the control is no longer being dragged.
    /// </summary>
    public static void DragLeave() => Helper.DragLeave();

    /// <summary>
    /// Notifies the helper that the control has been dropped on a valid drop target.
    /// </summary>
    /// <param name="e">The DragEventArgs associated with the drag event.</param>
    public static void DragDrop(DragEventArgs e)
    {
        NativeMethods.Win32Point point = new()
        {
            X = e.X,
            Y = e.Y
        };

        // Drop receives the data object again along with the final point and effect.
        Helper.Drop((System.Runtime.InteropServices.ComTypes.IDataObject)e.Data!, ref point, (int)e.Effect);
    }
}
