using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Obrovio.Tests
{
public class UtilityTests
{
    private static XHttpServer StartServer(int port, List<string> bodies)
    {
        XHttpServer server = null;
        // The server posts its handlers to the context it is built on.
        ParentSession.OffTheTestContext(() => server = new XHttpServer());
        Action<XHttpServer.Request, XHttpServer.Response> answer = (request, response) =>
        {
            lock (bodies)
            {
                bodies.Add(request.GetBody());
            }
            response.Content = request.Method + " " + request.Endpoint;
            response.Send();
        };
        server.Get("/get", answer);
        server.Post("/post", answer);
        server.Put("/put", answer);
        server.Start(port);
        return server;
    }

    private static string Ask(string method, string url, string body = null)
    {
        using (var client = new WebClient())
        {
            return method == "GET" ? client.DownloadString(url) : client.UploadString(url, method, body);
        }
    }

    [Fact]
    public void HttpServerAnswersItsRoutesAndPassesTheBody()
    {
        var bodies = new List<string>();
        using (StartServer(18761, bodies))
        {
            Assert.Equal("GET /get", Ask("GET", "http://localhost:18761/get"));
            Assert.Equal("POST /post", Ask("POST", "http://localhost:18761/post", "posted"));
            Assert.Equal("PUT /put", Ask("PUT", "http://localhost:18761/put", "put body"));
        }
        Assert.Equal(new string[] { null, "posted", "put body" }, bodies);
    }

    [Fact]
    public void HttpServerAnswersAnUnknownRouteWithNotFound()
    {
        using (StartServer(18762, new List<string>()))
        {
            var request = (HttpWebRequest)WebRequest.Create("http://localhost:18762/unknown");
            request.Timeout = 1500;
            var error = Assert.Throws<WebException>(() => request.GetResponse().Dispose());
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
            // The server still answers a known route afterwards.
            Assert.Equal("GET /get", Ask("GET", "http://localhost:18762/get"));
        }
    }

    private sealed class Counting : XAsync
    {
        public void Start(int steps, int delay)
        {
            BeginOperation(() =>
            {
                for (int i = 1; i <= steps; i++)
                {
                    if (CancellationPending)
                    {
                        return -i;
                    }
                    Thread.Sleep(delay);
                    FireProgressChanged(i * 100.0 / steps);
                }
                return steps;
            }, "tag");
        }
    }

    [Fact]
    public void AsyncOperationReportsProgressStatusAndCanBeCancelled()
    {
        Counting operation = null;
        ParentSession.OffTheTestContext(() => operation = new Counting());
        var percents = new List<int>();
        var statuses = new List<XAsync.XStatusChangedEventArgs>();
        var done = new ManualResetEventSlim();
        operation.ProgressChanged += (s, e) => { lock (percents) percents.Add(e.Percent); };
        operation.StatusChanged += (s, e) => { lock (statuses) statuses.Add(e); if (!e.Running) done.Set(); };

        operation.Start(4, 10);
        Assert.True(done.Wait(5000));
        Assert.True(operation.Join(1000));
        Assert.Equal(4, statuses.Last().Result);
        Assert.False(statuses.Last().Cancelled);
        Assert.Equal("tag", statuses.Last().Tag);
        Assert.Contains(100, percents);

        done.Reset();
        operation.Start(1000, 20);
        Thread.Sleep(100);
        operation.CancelOperation();
        Assert.True(done.Wait(5000));
        Assert.True(statuses.Last().Cancelled);
        Assert.True((int)statuses.Last().Result < 0);
    }

    [Fact]
    public void WaitingOnATaskKeepsTheMessageLoopAlive()
    {
        var ticks = 0;
        using (var timer = new System.Windows.Forms.Timer { Interval = 20 })
        {
            timer.Tick += (s, e) => ticks++;
            timer.Start();
            Assert.Equal(7, Task.Delay(600).ContinueWith(t => 7).WaitWinformMode(50));
        }
        Assert.True(ticks > 3);
    }

    [Fact]
    public void FontSerializerRoundTripsAFont()
    {
        using (var font = new Font(FontFamily.GenericSansSerif, 11.5f, FontStyle.Bold | FontStyle.Underline))
        {
            XFontSerializer stored = font;
            using (Font back = stored)
            {
                Assert.Equal(font, back);
            }
        }
        Assert.Null((Font)new XFontSerializer(null));
    }

    [Fact]
    public void LoggerWritesWhatItsLevelAndFilterLetThrough()
    {
        XLogger.Init(XLoggerLevel.Info, true, false, false);
        XLogger.DeleteLogFiles();
        var logger = new XLogger("LevelTest", true);
        var tag = Guid.NewGuid().ToString("N");
        logger.Debug("Hidden", 1, "tag", tag);
        logger.Info("Shown", 1, "tag", tag);
        logger.LocalLogLevel = XLoggerLevel.Verbose;
        logger.Verbose("Local", 1, "tag", tag);
        XLogger.Filter = "OtherClass";
        logger.Error("Filtered", 1, "tag", tag);
        XLogger.Filter = null;
        Exception seen = null;
        EventHandler<ErrorEventArgs> handler = (s, e) => seen = e.GetException();
        XLogger.GotException += handler;
        logger.Exception("Failed", new InvalidOperationException(tag));
        XLogger.GotException -= handler;
        XLogger.Flush();

        var content = XLogger.GetLogContent();
        Assert.DoesNotContain("|Hidden|", content);
        Assert.Contains($"|INF|", content);
        Assert.Contains($"|LevelTest|Shown|1|tag={tag}", content);
        Assert.Contains($"|LevelTest|Local|1|tag={tag}", content);
        Assert.DoesNotContain("|Filtered|", content);
        Assert.Contains("|LevelTest|Failed|-1|Exception=System.InvalidOperationException: " + tag, content);
        Assert.Equal(tag, seen.Message);
        Assert.Equal(new[] { XLogger.LogFilePath }, XLogger.GetAllLogFilesPaths());

        XLogger.DeleteLogFiles();
        Assert.Empty(XLogger.GetAllLogFilesPaths());
    }
}
}
