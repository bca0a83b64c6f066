/*
 * Draws a draggable playhead over a timeline control and converts mouse pixels into a position in
 * seconds. A left press in the time-marker band (or anywhere when the control is read-only), or
 * any right press, first asks CursorStartChange for permission. It then hooks MouseMove and
 * MouseUp, so that dragging flows through ChangeCursorPosition into the Position setter. Each set
 * raises CursorChanging at once and restarts a 200 ms timer. When the drag ends, CursorChanged
 * fires immediately if that timer has stopped, or on its next tick otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace QuateTia.RalreTro.Timeline;
internal class TimelineCursor : Element
{
  /// <summary>
  /// Unscaled pixel width of the cursor bitmap; VisibleWidth scales it by ScaleFactor.Width, so a
  /// factor of 1.5 gives 21 px.
  /// </summary>
  private const int Width = 14;

  private  Pen _pen;
  /// <summary>
  /// Restarted on every Position set, so it ticks only once 200 ms pass with no new position.
  /// </summary>
  private  Timer _updateTimer;
  /// <summary>
  /// Set when a drag ends while the timer is still running, so the pending tick raises
  /// CursorChanged instead.
  /// </summary>
  private  bool _updateRequired;
  /// <summary>
  /// True while the MouseMove and MouseUp handlers are attached; it stops them being added or
  /// removed twice.
  /// </summary>
  private  bool _timerRegistered;
  private  double _position;

  public TimelineCursor(TimelineControl timelineControl, Color defaultColor)
    : base(timelineControl)
  {
    _updateTimer = new Timer();
    _updateTimer.Interval = 200;
    _updateTimer.Tick += new EventHandler(Timer_Tick);

    // Going through the Color setter creates the pen and builds the first bitmap, so _pen exists
    // before the Color getter or RebuildArtwork reads it.
    Color = defaultColor;

    // Dispose checks this same flag before unhooking MouseDown.
    if (!timelineControl.IsStopped)
    {
      TimelineControl.MouseDown += new MouseEventHandler(TimelineControl_MouseDown);
    }
  }

  /// <summary>
  /// Occurs when the cursor position is about to change.
  /// </summary>
  public  event CursorStartChangeDelegate CursorStartChange;

  /// <summary>
  /// Occurs when the cursor is about to change its position.
  /// </summary>
  public  event CursorChangingDelegate CursorChanging;

  /// <summary>
  /// Occurs when the user moves the cursor through the control.
  /// </summary>
  public  event MethodInvoker CursorChanged;


  /// <summary>
  /// Width in pixel of the cursor visible part.
  /// </summary>
  public int VisibleWidth
  {
    get
    {
      return (int)(Width * TimelineControl.ScaleFactor.Width);
    }
  }

  /// <summary>
  /// Gets or sets the cursor position, in seconds.
  /// </summary>
  public double Position
  {
    set
    {
      SetPosition(value);
      // CursorChanging is raised with whatever Position holds after SetPosition, even when
      // SetPosition left the value alone.
      OnPositionChanged();

      // Stop then Start resets the countdown rather than letting an earlier interval finish.
      _updateTimer.Stop();
      _updateTimer.Start();
    }
    get
    {
      return _position;
    }
  }

  /// <summary>
  /// Gets or sets the color of the cursor.
  /// </summary>
  public Color Color
  {
    set
    {
      // The old pen is disposed before being replaced, and the bitmap is rebuilt in the new
      // colour.
      if (_pen != null)
        _pen.Dispose();
      _pen = new Pen(value);

      RebuildArtwork();
      InvalidateCursor();
    }
    get
    {
      return _pen.Color;
    }
  }

  /// <summary>
  /// Horizontal screen position of the cursor, in pixels.
  /// </summary>
  internal int CursorScreenPosition
  {
    get
    {
      // Seconds to pixels: Position 30 s on a 600 px control spanning 120 s gives 150.
      return (int)(Position * TimelineControl.Width / TimelineControl.TotalDuration);
    }
  }

  /// <summary>
  /// Refreshes the timeline cursor.
  /// </summary>
  public void Refresh()
  {
    // Invalidating before and after the rebuild repaints both the old area and the new bounds.
    InvalidateCursor();
    RebuildArtwork();
    InvalidateCursor();
  }

  //--------------------------------------------------------------------------

  /// <summary>
  /// Sets the cursor position and recalculates its screen position, without
  /// rebuilding any artwork.
  /// </summary>
  /// <param name="position">The new position, in seconds.</param>
  public void SetPosition(double position)
  {
    if (this.TimelineControl == null || this.TimelineControl.ReadOnly)
      return;

    // Only the upper end is clamped, to just under the total: 125 s against 120 s becomes 119.9 s.
    if (position > TimelineControl.TotalDuration)
    {
      position = TimelineControl.TotalDuration - 0.1;
    }

    // An unchanged position skips any repaint.
    if (position == _position)
      return;

    _position = position;

    // Left edge that centres the bitmap on the cursor pixel: 150 px with a 14 px bitmap gives 143.
    int posX = (int)(CursorScreenPosition - (PictureBounds.Width / 2.0));
    if (PictureBounds.X == posX)
      return;

    // Invalidating around the move repaints both the old rectangle and the new one.
    InvalidateCursor();
    PictureBounds.X = posX;
    InvalidateCursor();
  }
  //--------------------------------------------------------------------------

  protected override void RebuildArtwork()
  {
    // A bitmap of zero height cannot be created, so the picture is dropped until the control has a
    // height.
    if (TimelineControl.Height == 0)
    {
      Picture?.Dispose();

      Picture = null;
      return;
    }

    var pic = new Bitmap(VisibleWidth, TimelineControl.Height);
    var graph = Graphics.FromImage(pic);

    try
    {
      // Define the drawing qualities
      graph.SmoothingMode = SmoothingMode.AntiAlias;

      var width = pic.Width;
      var height = TimelineControl.Dimensions.BottomPaneHeight;

      Color overColor;

      // Picks a contrasting gradient colour: a bright pen gets a darker shade and a dark pen a
      // lighter one.
      if (_pen.Color.GetBrightness() > 0.5)
        overColor = ControlPaint.Dark(_pen.Color);
      else
        overColor = ControlPaint.Light(_pen.Color);

      var gradientBrush = new LinearGradientBrush(new Rectangle(0, 0, width, height),
        SystemColors.HighlightText, overColor, 45, true);

      try
      {
        // Pentagon handle with a flat top inset by 2 px and shoulders at y = 5, tapering to a tip
        // at the centre at the bottom-pane height.
        var points = new Point[] {
            new Point(2, 2),
            new Point(width - 2, 2),
            new Point(width, 5),
            new Point(width / 2, height),
            new Point(    0, 5)
          };

        graph.FillPolygon(gradientBrush, points);
      }
      finally
      {
        gradientBrush?.Dispose();
      }

      var posX = (int)(width / 2);

      // Vertical line running from below the time markers to the bitmap's last row.
      graph.DrawLine(_pen, posX, TimelineControl.TimeMarkersHeight, posX, pic.Height - 1);
    }
    finally
    {
      graph?.Dispose();
    }

    int x;
    // At position zero the left edge is minus half the width without dividing by TotalDuration;
    // for example, a 14 px bitmap gives -7.
    if (_position == 0)
      x = (int)(0 - pic.Width / 2.0);
    else
      x = (int)(_position * TimelineControl.Width / TimelineControl.TotalDuration - pic.Width / 2.0);

    // The previous bitmap is released before the new one and its bounds take its place.
    Picture?.Dispose();

    Picture = pic;
    PictureBounds = new Rectangle(x, 0, Picture.Width, Picture.Height);
  }

  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);

    if (disposing && !TimelineControl.IsStopped)
    {
      TimelineControl.MouseDown -= new MouseEventHandler(TimelineControl_MouseDown);
    }

    // The timer and pen are released whether or not disposing is true.
    if (_updateTimer != null)
    {
      _updateTimer.Dispose();
      _updateTimer = null;
    }

    if (_pen != null)
    {
      _pen.Dispose();
      _pen = null;
    }
  }

  //--------------------------------------------------------------------------

  private void TimelineControl_MouseDown(object sender, MouseEventArgs e)
  {
    switch (e.Button)
    {
    case MouseButtons.Left:
      // On an editable control, a left press below the time-marker band does not move the cursor.
      if (e.Location.Y > TimelineControl.TimeMarkersHeight && !TimelineControl.ReadOnly)
        return;

      // Returns false when a CursorStartChange handler refuses, and the press is then ignored.
      if (!RegisterMouseEvents(true))
        return;

      // Dont trigger the modified event since it will be set in the mouse up method
      ChangeCursorPosition(e.Location.X);
      break;

    case MouseButtons.Right:
      // A right click jumps straight to the clicked spot and releases at once, so CursorChanged
      // follows right away or on the next tick.
      if (!RegisterMouseEvents(true))
        return;

      ChangeCursorPosition(e.Location.X);
      RegisterMouseEvents(false);
      break;

    default:
      return;
    }
  }

  private void TimelineControl_MouseMove(object sender, MouseEventArgs e)
  {
    // A move without the left button held means the button was released, so the drag ends here.
    if (e.Button != MouseButtons.Left)
    {
      RegisterMouseEvents(false);
      return;
    }

    var location = e.Location;
    // Only pixels from 0 to ClientSize.Width - 1 move the cursor.
    if (location.X < 0)
      return;

    if (location.X < TimelineControl.ClientSize.Width)
    {
      ChangeCursorPosition(location.X);
    }
  }

  private void TimelineControl_MouseUp(object sender, MouseEventArgs e)
  {
    RegisterMouseEvents(false);
  }

  private void Timer_Tick(object sender, EventArgs e)
  {
    try
    {
      // Stopping first makes each restart yield a single tick.
      _updateTimer.Stop();

      if (_updateRequired)
      {
        _updateRequired = false;

        OnCursorChange();
      }
    }
    catch (Exception)
    {
    }
  }

  private void ChangeCursorPosition(int posX)
  {
    // Cheap early exit comparing the raw pixel with the bitmap's left edge; the centred comparison
    // further down is the exact check.
    if (PictureBounds.X == posX)
      return;

    var timelineControl = TimelineControl;
    if (timelineControl == null || timelineControl.ReadOnly)
      return;

    // Pixels to seconds: 300 px on a 600 px control spanning 120 s gives 60 s, which is then
    // clamped to CursorLimits.
    var position = posX * timelineControl.TotalDuration / timelineControl.Width;

    var limits = timelineControl.CursorLimits;
    if (position < limits.Minimum)
      position = limits.Minimum;
    else if (position > limits.Maximum)
      position = limits.Maximum;

    // The clamped time is converted back to a centred left edge, so a drag past a limit stops the
    // cursor without repainting.
    posX = (int)(position * timelineControl.Width / timelineControl.TotalDuration - PictureBounds.Width / 2.0);
    if (PictureBounds.X == posX)
      return;

    Position = position;
  }

  /// <summary>
  /// Raise the <see cref="CursorStartChange"/> event.
  /// </summary>
  private bool OnPositionChanging()
  {
    // With no CursorStartChange handler attached, the change is allowed.
    if ((CursorStartChange != null))
      return CursorStartChange();

    return true;
  }

  /// <summary>
  /// Raise the <see cref="CursorChanging"/> event.
  /// </summary>
  private void OnPositionChanged()
  {
    if ((CursorChanging != null))
      CursorChanging(Position);
  }

  /// <summary>
  /// Raise the <see cref="CursorChanged"/> event.
  /// </summary>
  private void OnCursorChange()
  {
    if ((CursorChanged != null))
      CursorChanged();
  }

  /// <summary>
  /// Attaches or detaches the drag handlers. It returns false only when registration is vetoed by
  /// CursorStartChange; removal always returns true.
  /// </summary>
  private bool RegisterMouseEvents(bool register)
  {
    if (register)
    {
      if (!_timerRegistered)
      {
        // Permission is asked only when a drag starts, not on repeated presses while handlers are
        // attached.
        if (OnPositionChanging())
        {
          _timerRegistered = true;

          TimelineControl.MouseMove += new MouseEventHandler(TimelineControl_MouseMove);
          TimelineControl.MouseUp += new MouseEventHandler(TimelineControl_MouseUp);
        }
        else
        {
          return false;
        }
      }
    }
    else
    {
      if (_timerRegistered)
      {
        _timerRegistered = false;
        TimelineControl.MouseMove -= new MouseEventHandler(TimelineControl_MouseMove);

        TimelineControl.MouseUp -= new MouseEventHandler(TimelineControl_MouseUp);

        // A running timer means a position was set within the last 200 ms, so CursorChanged is
        // deferred to its tick.
        if (_updateTimer.Enabled)
          _updateRequired = true;
        else
          OnCursorChange();
      }
    }

    return true;
  }
}
