using System.Windows.Forms;

namespace Obrovio
{
/// <summary>
/// Key event arguments that also carry the Windows key, which Keys has no modifier flag for.
/// </summary>
public class XKeyEventArgs : KeyEventArgs
{
    private readonly bool winKey;

    public XKeyEventArgs(Keys keyData, bool winKey) : base(keyData)
    {
        this.winKey = winKey;
    }

    public bool Win => winKey;

    /// <summary>
    /// A key counts as a shortcut when any modifier, Windows key included, is held.
    /// </summary>
    public bool Shortcut => winKey || Modifiers != 0;
}
}
