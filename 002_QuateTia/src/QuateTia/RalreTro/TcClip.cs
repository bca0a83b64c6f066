/*
 * Holds a clip's start and end times as plain settable doubles and derives its duration as end
 * minus start, which goes negative when the end precedes the start.
 */
namespace Obrovio;

public sealed class TcClip
{
  private double _clipStart;
  private double _clipEnd;

  public double ClipStart
  {
    get
    {
      return _clipStart;
    }
    set
    {
      _clipStart = value;
    }
  }

  public double ClipEnd
  {
    get
    {
      return _clipEnd;
    }
    set
    {
      _clipEnd = value;
    }
  }

  public double Duration
  {
    get
    {
      return ClipEnd - ClipStart;
    }
  }
}
