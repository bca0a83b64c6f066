using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Obrovio.Tests
{
public class ShortcutTests
{
    [Fact]
    public void LegacyModeRegistersPressesAndUnregisters()
    {
        using (var session = new ParentSession(true))
        {
            Assert.Equal("answer True", session.Send("register 1 Control, F5"));
            Assert.Equal("answer False", session.Send("register 2 Control, F5"));
            ParentSession.Press("ctrl+F5");
            Assert.Equal("hotkey 1", session.Expect("hotkey "));
            Assert.Equal("answer True", session.Send("unregister 1"));
            ParentSession.Press("ctrl+F5");
            Assert.False(session.Prints("hotkey ", 2000));
        }
    }

    [Fact]
    public void MixerModeFallsBackToTheHookForAKeyHeldElsewhere()
    {
        using (var holder = new Form())
        {
            // This process holds Ctrl+F7, so ObrovioRpc's form can't take it.
            Assert.True(NativeMethods.RegisterHotKey(holder.Handle, 70, (int)NativeMethods.MOD_CONTROL, (int)Keys.F7));
            try
            {
                using (var session = new ParentSession(false))
                {
                    Assert.Equal("answer True", session.Send("register 1 Control, F7"));
                    ParentSession.Press("ctrl+F7");
                    Assert.Equal("hotkey 1", session.Expect("hotkey "));
                }
            }
            finally
            {
                NativeMethods.UnregisterHotKey(holder.Handle, 70);
            }
        }
    }

    [Fact]
    public void MixerModeHookSeesAKeyOfBothIdsFirstAndTheFormGetsItOnceTheHookLetsGo()
    {
        using (var session = new ParentSession(false))
        {
            Assert.Equal("answer True", session.Send("register 1 Control, F6"));
            Assert.Equal("answer True", session.Send("register 2 Control, F6"));
            ParentSession.Press("ctrl+F6");
            ParentSession.Press("ctrl+F6");
            Assert.Equal("hotkey 2", session.Expect("hotkey "));
            Assert.Equal("hotkey 2", session.Expect("hotkey "));
            Assert.False(session.Prints("hotkey ", 1500));
            Assert.Equal("answer True", session.Send("test"));
            Assert.Equal("answer True", session.Send("unregister 2"));
            ParentSession.Press("ctrl+F6");
            Assert.Equal("hotkey 1", session.Expect("hotkey "));
            // With neither id left the key is not grabbed: this press reaches the display's windows,
            // so Mono in this process, which missed Control's release while ObrovioRpc held the
            // keyboard, sees it again (a later test types into a text box).
            Assert.Equal("answer True", session.Send("unregister 1"));
            ParentSession.Press("ctrl+F6");
            Assert.False(session.Prints("hotkey ", 1500));
            Assert.Equal("exited 0", session.Send("dispose", "exited "));
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HookResultIsTheAnswerAndAnUnhandledKeyGoesOnToTheNextHook(bool answer)
    {
        var passedOn = 0;
        NativeMethods.LowLevelProc next = (code, wParam, lParam) =>
        {
            if (wParam == NativeMethods.WM_KEYDOWN && Marshal.ReadInt32(lParam) == (int)Keys.F8)
            {
                Interlocked.Increment(ref passedOn);
            }
            return IntPtr.Zero;
        };
        var nextHook = NativeMethods.SetWindowsHookEx2(NativeMethods.WH_KEYBOARD_LL, next);
        var pressed = new ManualResetEventSlim();
        using (var hook = new XKeyInterceptorViaHook { HotKey = id => { pressed.Set(); return answer; } })
        {
            hook.RegisterHotKey(4, Keys.Control | Keys.F8, false);
            ParentSession.Press("ctrl+F8");
            Assert.True(pressed.Wait(5000));
            Thread.Sleep(500);
        }
        NativeMethods.UnhookWindowsHookEx(nextHook);
        GC.KeepAlive(next);
        Assert.Equal(answer ? 0 : 1, passedOn);
    }

    [Fact]
    public void NoneRegistersWithoutGrabbingAKey()
    {
        using (var session = new ParentSession(true))
        {
            Assert.Equal("answer True", session.Send("register 3 None"));
            Assert.DoesNotContain(ParentSession.LogOf(session.RpcPid, session.LogStart), l => l.Contains("Exception"));
        }
    }

    [Fact]
    public void AutoCloserEndsTheProcessWhenTheParentIsGone()
    {
        var name = "ObrovioAutoClose" + Process.GetCurrentProcess().Id;
        using (var notifications = new XNamedPipeServer(name + "N"))
        {
            var rpc = ParentSession.Start("ObrovioRpc.exe", $"{name}C {name}N NoSuchParentProcess true");
            Assert.True(rpc.WaitForExit(90000));
        }
    }

    [Fact]
    public void MemoryCleanerCollectsMemory()
    {
        // Tracked through its finalization, the object is gone only once its finalizer has run
        // and the heap has been collected again.
        // Made on a thread of its own, so that no stale slot of this thread's stack keeps it alive.
        WeakReference weak = null;
        ParentSession.OffTheTestContext(() => weak = Unreachable());
        NativeMethods.CollectMemory();
        Assert.False(weak.IsAlive);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static WeakReference Unreachable() => new WeakReference(new Finalizable(), true);

    private sealed class Finalizable
    {
        ~Finalizable()
        {
        }
    }

    [Theory]
    [InlineData("All", false)]
    [InlineData("KeyInterceptorRpcClient", false)]
    [InlineData("AutoCloser MemoryCleaner Connect", true)]
    public void DisablesFileTurnsFeaturesOff(string disables, bool keepsRunning)
    {
        var configHome = Path.Combine(Path.GetTempPath(), "ObrovioDisables" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(configHome, "Quatetia", "Obrovio"));
        File.WriteAllText(Path.Combine(configHome, "Quatetia", "Obrovio", "obroviorpc_disables.txt"), disables);
        var logStart = ParentSession.LogEnd();
        var rpc = ParentSession.Start("ObrovioRpc.exe", "NoCommands NoNotifications NoSuchParentProcess true", configHome: configHome);
        Assert.Equal(keepsRunning, !rpc.WaitForExit(15000));
        if (keepsRunning)
        {
            rpc.Kill();
        }
        rpc.WaitForExit();

        var log = ParentSession.LogOf(rpc.Id, logStart);
        var warned = disables.Split(' ').Where(feature => feature != "All").Select(feature => $"|Program|Main2|1|{feature}=False");
        Assert.All(warned, warning => Assert.Contains(log, l => l.EndsWith(warning)));
        Assert.Equal(disables == "All", log.Length == 0);
    }
}
}
