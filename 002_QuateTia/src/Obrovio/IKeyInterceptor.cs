using System;
using System.Windows.Forms;

namespace Obrovio
{
/// <summary>
/// Called with the id of a pressed shortcut; returns true when the key was handled.
/// </summary>
public delegate bool HotKeyDel(int id);

/// <summary>
/// A source of global shortcuts: registers keys under ids and reports each press through HotKey.
/// </summary>
public interface IKeyInterceptor : IDisposable
{
    HotKeyDel HotKey { get; set; }

    bool RegisterHotKey(int id, Keys key, bool win);

    bool UnregisterHotKey(int id);
}
}
