using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Obrovio.Tests
{
public class ObrovioRpcTests
{
    [Fact]
    public void StartConnectsBothPipesShowsNoWindowAndKeepsRunning()
    {
        var before = ParentSession.VisibleWindows();
        using (var session = new ParentSession())
        {
            Thread.Sleep(3000);
            Assert.False(session.Rpc.HasExited);
            Assert.Empty(ParentSession.VisibleWindows().Except(before));
        }
    }

    [Fact]
    public void TestCommandAnswersTrue()
    {
        using (var session = new ParentSession())
        {
            Assert.Equal("answer True", session.Send("test"));
        }
    }

    [Fact]
    public void DisposeCommandEndsTheProcess()
    {
        using (var session = new ParentSession())
        {
            var rpc = session.Rpc;
            Assert.Equal("exited 0", session.Send("dispose", "exited "));
            Assert.True(rpc.HasExited);
        }
    }

    [Fact]
    public void LogFileHoldsTheStartWithItsArgumentsAndTheShutdown()
    {
        string[] log;
        using (var session = new ParentSession())
        {
            session.Send("dispose", "exited ");
            log = ParentSession.LogOf(session.RpcPid, session.LogStart);
        }
        Assert.Contains(log, l => l.Contains("|Program|Main2|0|args=ObrovioRpcCommands") && l.EndsWith(",ObrovioParent,True"));
        Assert.Contains(log, l => l.EndsWith("|Program|Main2|-1|=Shutdown"));
        Assert.Contains(log, l => l.Contains("|XLogger|Shutdown|0|"));
    }

    [Fact]
    public void FewerThanFourArgumentsShowsTheCountThenTheStartupError()
    {
        var boxes = new List<string>();
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                // Mono's message box keeps its text in this field.
                boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.Close();
            }
        };
        timer.Start();
        Program.Main(new[] { "commands", "notifications" });
        timer.Dispose();

        Assert.Equal(2, boxes.Count);
        Assert.Equal("Missing command line arguments. args=2", boxes[0]);
        Assert.Contains(nameof(IndexOutOfRangeException), boxes[1]);
    }

    [Fact]
    public void UnknownCommandValueAnswersFalse()
    {
        var name = "ObrovioRpcTest" + Process.GetCurrentProcess().Id;
        using (var notifications = new XNamedPipeServer(name + "N"))
        {
            ParentSession.OffTheTestContext(() => notifications.Listen(true, (byte[] data, out byte[] answer) => { answer = null; return true; }, null));
            var rpc = ParentSession.Start("ObrovioRpc.exe", $"{name}C {name}N ObrovioParent true");
            try
            {
                using (var commands = new XNamedPipeClient(name + "C"))
                {
                    commands.Connect(15000);
                    var answer = commands.Write(Encoding.UTF8.GetBytes("{\"Command\":9}"));
                    Assert.False(KeyInterceptorResponse.Deserialize(answer).BoolValue);
                }
            }
            finally
            {
                rpc.Kill();
            }
        }
    }

    [Fact]
    public void MessageLongerThanThePipeBufferArrivesWhole()
    {
        var name = "ObrovioPipeTest" + Process.GetCurrentProcess().Id;
        var message = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
        using (var server = new XNamedPipeServer(name))
        using (var client = new XNamedPipeClient(name))
        {
            // Listening off the test's context posts the handler to the pool, not to this blocked thread.
            ParentSession.OffTheTestContext(() => server.Listen(true, (byte[] data, out byte[] answer) => { answer = Enumerable.Reverse(data).ToArray(); return true; }, null));
            client.Connect(3000);
            Assert.Equal(Enumerable.Reverse(message), client.Write(message));
        }
    }
}
}
