/*
 * Serializable event data carrying one read-only string exposed as Text.
 */
using System;

namespace Obrovio;

[Serializable]
public sealed class XMruEventArgs : EventArgs
{
    private readonly string text;

    public string Text => text;

    public XMruEventArgs(string text)
    {
        this.text = text;
    }
}
