using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obrovio;

/// <summary>The side of a clip that a resize moves.</summary>
public enum TcResizeType
{
    None,
    Left,
    Right
}

/// <summary>Raised when a cursor drag starts; false cancels the drag.</summary>
public delegate bool CursorStartChangeDelegate();

/// <summary>Raised while the cursor moves, with its position.</summary>
public delegate void CursorChangingDelegate(double position);

/// <summary>Raised when a clip edge is dropped; false refuses the new bounds.</summary>
public delegate bool MediaResizeDelegate(TcResizeType resizeType, double position);

/// <summary>Raised while a clip edge moves; returns the position to use.</summary>
public delegate double MediaClipDelegate(TcResizeType resizeType, double position);

/// <summary>
/// A part of the timeline (rule, media, cursor, resize marks) drawn from a buffer of its own at
/// BufferCoordinates in the owning control.
/// </summary>
internal abstract class TcBase : IDisposable
{
    protected TcBase(TimelineControl timelineControl)
    {
        TimelineControl = timelineControl;
    }

    /// <summary>The control the part is drawn in.</summary>
    public TimelineControl TimelineControl { get; }

    /// <summary>The picture of the part, rebuilt by ConstructBuffer.</summary>
    protected Bitmap? Buffer { get; set; }

    /// <summary>Where the buffer is drawn in the control.</summary>
    protected Rectangle BufferCoordinates;

    /// <summary>Draws the buffer; true when something was drawn.</summary>
    internal virtual bool OnPaint(PaintEventArgs e)
    {
        if (Buffer == null)
        {
            return false;
        }

        e.Graphics.DrawImage(Buffer, BufferCoordinates);
        return true;
    }

    /// <summary>True when the rectangle touches the part's area.</summary>
    protected bool IsInRect(Rectangle rectangle)
    {
        return BufferCoordinates.IntersectsWith(rectangle);
    }

    /// <summary>Repaints the part's area of the control.</summary>
    public void Invalidate()
    {
        TimelineControl.Invalidate(BufferCoordinates);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>Rebuilds Buffer and BufferCoordinates.</summary>
    protected abstract void ConstructBuffer();

    protected virtual void Dispose(bool disposing)
    {
        if (disposing && Buffer != null)
        {
            Buffer.Dispose();
            Buffer = null;
        }
    }
}
