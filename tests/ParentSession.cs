using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obrovio.Tests
{
/// <summary>
/// Runs the README's start: the parent stand-in, which starts ObrovioRpc, under the test's display.
/// </summary>
internal sealed class ParentSession : IDisposable
{
    public static readonly string BinFolder = Path.GetDirectoryName(typeof(ParentSession).Assembly.Location);
    private readonly Process parent;
    private readonly BlockingCollection<string> lines = new BlockingCollection<string>();

    public ParentSession(bool legacyMode = true)
    {
        LogStart = LogEnd();
        parent = Start("ObrovioParent.exe", "ObrovioRpc.exe " + legacyMode, redirect: true);
        parent.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
        parent.BeginOutputReadLine();
        RpcPid = int.Parse(Expect("started ").Substring(8));
        Expect("connected");
    }

    public int RpcPid { get; }

    public long LogStart { get; }

    public Process Rpc => Process.GetProcessById(RpcPid);

    public static Process Start(string exe, string args, bool redirect = false, string configHome = null)
    {
        var startInfo = new ProcessStartInfo("mono", $"\"{Path.Combine(BinFolder, exe)}\" {args}")
        {
            UseShellExecute = false,
            RedirectStandardInput = redirect,
            RedirectStandardOutput = redirect,
            WorkingDirectory = BinFolder,
        };
        if (configHome != null)
        {
            // Mono's application data folder.
            startInfo.EnvironmentVariables["XDG_CONFIG_HOME"] = configHome;
        }
        return Process.Start(startInfo);
    }

    private static readonly string LogPath = Path.Combine(Path.GetTempPath(), "ObrovioRpcLog.txt");

    /// <summary>
    /// Where ObrovioRpc's log ends now: a later process id may be an earlier one's again.
    /// </summary>
    public static long LogEnd() => File.Exists(LogPath) ? new FileInfo(LogPath).Length : 0;

    /// <summary>
    /// The lines of ObrovioRpc's log written after the position given by the process with this id.
    /// </summary>
    public static string[] LogOf(int processId, long from)
    {
        using (var stream = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            // A log that was rotated since is read from its start.
            stream.Position = from <= stream.Length ? from : 0;
            return new StreamReader(stream).ReadToEnd().Split('\n').Where(l => l.Contains("|" + processId + "|")).Select(l => l.TrimEnd('\r')).ToArray();
        }
    }

    /// <summary>
    /// Presses keys on the display, such as "ctrl+F5".
    /// </summary>
    public static void Press(string keys)
    {
        Xdotool("key " + keys);
    }

    /// <summary>
    /// Runs xdotool's commands on the display, such as "mousemove 10 20 click 1".
    /// </summary>
    public static void Xdotool(string commands)
    {
        Process.Start(new ProcessStartInfo("xdotool", commands) { UseShellExecute = false }).WaitForExit();
    }

    /// <summary>
    /// Runs xdotool's mouse commands, then lets this thread's windows handle what they caused.
    /// </summary>
    public static void Mouse(string commands)
    {
        Xdotool(commands);
        Pump();
    }

    public static void ClickAt(Point screen)
    {
        Mouse($"mousemove {screen.X} {screen.Y} click 1");
    }

    /// <summary>
    /// Handles this thread's window messages for a while.
    /// </summary>
    public static void Pump(int milliseconds = 400)
    {
        var watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Runs a call on an STA thread of its own, away from the test's synchronization context
    /// (xunit waits at the end of a test for every operation started on that context).
    /// </summary>
    public static void OffTheTestContext(Action action)
    {
        Exception failure = null;
        var thread = new Thread(() =>
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                failure = ex;
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (failure != null)
        {
            throw new AggregateException(failure);
        }
    }

    /// <summary>
    /// Runs a call while Debian's openbox manages the display: minimizing, maximizing and
    /// activating a window are a window manager's work on X.
    /// </summary>
    public static void WithWindowManager(Action action)
    {
        using (var openbox = Process.Start(new ProcessStartInfo("openbox", "--sm-disable") { UseShellExecute = false }))
        {
            try
            {
                Thread.Sleep(1500);
                action();
            }
            finally
            {
                openbox.Kill();
                openbox.WaitForExit();
            }
        }
    }

    /// <summary>
    /// The ids of the windows mapped on the display now.
    /// </summary>
    public static string[] VisibleWindows()
    {
        var xdotool = Process.Start(new ProcessStartInfo("xdotool", "search --onlyvisible --name .*") { UseShellExecute = false, RedirectStandardOutput = true });
        var output = xdotool.StandardOutput.ReadToEnd();
        xdotool.WaitForExit();
        return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    public string Send(string line, string expected = "answer ")
    {
        parent.StandardInput.WriteLine(line);
        return Expect(expected);
    }

    /// <summary>
    /// The next line the parent prints that starts with prefix; earlier lines are skipped.
    /// </summary>
    public string Expect(string prefix, int timeout = 20000)
    {
        var watch = Stopwatch.StartNew();
        while (lines.TryTake(out var line, Math.Max(0, timeout - (int)watch.ElapsedMilliseconds)))
        {
            if (line.StartsWith(prefix))
            {
                return line;
            }
        }
        throw new TimeoutException("The parent printed no line starting with " + prefix);
    }

    /// <summary>
    /// True when a line starting with prefix comes within the time given.
    /// </summary>
    public bool Prints(string prefix, int timeout)
    {
        try
        {
            Expect(prefix, timeout);
            return true;
        }
        catch (TimeoutException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        foreach (var process in new[] { parent }.Concat(Process.GetProcesses().Where(p => p.Id == RpcPid)))
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
        }
    }
}
}
