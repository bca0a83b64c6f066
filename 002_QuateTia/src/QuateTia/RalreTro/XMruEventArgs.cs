using System;
using System.Diagnostics.CodeAnalysis;

namespace QuateTia.RalreTro;

/// <summary>
/// Event data carrying the text of a most recently used entry.
/// </summary>
[Serializable]
public sealed class XMruEventArgs : EventArgs
{
    /// <summary>
    /// Text of the entry.
    /// </summary>
    private readonly string text;

    /// <summary>
    /// Creates a new instance of the <see cref="XMruEventArgs"/> class.
    /// </summary>
    /// <param name="text">Text of the entry.</param>
    public XMruEventArgs(string text) => this.text = text;

    /// <summary>
    /// Text of the entry.
    /// </summary>
    public string Text => text;
}
