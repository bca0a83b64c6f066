namespace Obrovio
{
    /// <summary>The mouse state a button or panel is painted in.</summary>
    public enum XButtonState
    {
        Normal,
        Hot,
        Pressed
    }

    /// <summary>Where the image and text of a button stand.</summary>
    public enum XContentAlignment
    {
        Center,
        TopOrLeft
    }

    /// <summary>When borders are drawn.</summary>
    public enum XBorderVisibility
    {
        Never,
        HotOrPressed,
        Always
    }
}
