/*
 * Starts a helper process that hosts the hotkey RPC client on a WinForms message loop until it is
 * told to exit. A text file under the user's application data folder can switch parts off: its
 * whole content is kept in Disables, and each feature checks whether its name occurs in that text.
 * Two thread-pool timers run beside the loop. One closes the process once no process with the
 * given parent name remains in the current session; the other periodically asks for memory to be
 * collected.
 */
using System.Diagnostics;
using Timer = System.Threading.Timer;

namespace Obrovio
{
    public static class Program
    {
        private static XLogger? Logger;

        /// <summary>
        /// Loaded once by the static initializer, before Main runs.
        /// </summary>
        private static readonly string Disables = LoadDisables();

        [STAThread]
        public static void Main(string[] args)
        {
            // When "All" occurs in the file's text, the process waits ten seconds and ends without
            // creating a logger or a window.
            if (Disables.Contains("All"))
            {
                Thread.Sleep(10000);
                return;
            }

            Logger = new XLogger(nameof(Program), true);

            try
            {
                Main2(args);
            }
            catch (Exception ex)
            {
                MessageBox.Show(null, ex.ToString(), "ObrovioRpc", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns the file's full text, or an empty string when the file is missing or cannot be
        /// read, which leaves every feature enabled.
        /// </summary>
        private static string LoadDisables()
        {
            try
            {
                var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var path = Path.Combine(appData, "Quatetia", "Obrovio", "obroviorpc_disables.txt");
                if (File.Exists(path))
                {
                    return File.ReadAllText(path);
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private static void Main2(string[] args)
        {
            XLogger.Init(XLoggerLevel.Info, true, false, false);
            Logger.StartMethod(nameof(Main2), nameof(args), args.ToStringLogger());

            if (args.Length < 4)
            {
                MessageBox.Show(null, "Missing command line arguments. args=" + args.Length, "ObrovioRpc", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The arguments are the commands pipe name, the notifications pipe name, the parent
            // process name and the legacy flag. bool.Parse accepts the flag only as true or false,
            // in any letter case.
            var commandsPipeName = args[0];
            var notificationPipeName = args[1];
            var parentProcessName = args[2];
            var shortcutLegacyMode = bool.Parse(args[3]);

            Timer? timerAutoCloser = null;
            if (!Disables.Contains(nameof(AutoCloser)))
            {
                // The first check runs after 60,000 ms and then every 60,000 ms; the parent name
                // is passed along as the timer state.
                timerAutoCloser = new Timer(AutoCloser, parentProcessName, 60000, 60000);
            }
            else
            {
                Logger.Warn(nameof(Main2), 1, nameof(AutoCloser), false);
            }

            Timer? timerMemCleaner = null;
            if (!Disables.Contains(nameof(MemoryCleaner)))
            {
                // Runs hourly: 3,600,000 ms is 60 minutes.
                timerMemCleaner = new Timer(MemoryCleaner, null, 3600000, 3600000);
            }
            else
            {
                Logger.Warn(nameof(Main2), 1, nameof(MemoryCleaner), false);
            }

            try
            {
                if (!Disables.Contains(nameof(KeyInterceptorRpcClient)))
                {

                    using (var kirc = new KeyInterceptorRpcClient(shortcutLegacyMode))
                    {
                        if (!Disables.Contains(nameof(kirc.Connect)))
                        {
                            kirc.Connect(commandsPipeName, notificationPipeName);
                        }
                        else
                        {
                            Logger.Warn(nameof(Main2), 1, nameof(kirc.Connect), false);
                        }

                        // Blocks until Application.Exit is called, by the Dispose command or by
                        // AutoCloser. Leaving the using block then disposes the client.
                        Application.Run(kirc.Form!);
                    }
                }
                else
                {
                    Logger.Warn(nameof(Main2), 1, nameof(KeyInterceptorRpcClient), false);
                    Thread.Sleep(5000);
                }
            }
            finally
            {
                // This block runs on normal exit and on exceptions; Main then shows any exception
                // in a message box.
                Logger.Info(nameof(Main2), "Shutdown");

                timerAutoCloser?.Dispose();
                timerMemCleaner?.Dispose();
                XLogger.Shutdown();
            }
        }

        /// <summary>
        /// Runs on a timer thread. It exits the application when none of the processes with the
        /// parent name are in this process's session. For example, if parent processes exist only
        /// in session 2 while this one is in session 1, the application exits. Errors are logged,
        /// and the next tick tries again.
        /// </summary>
        private static void AutoCloser(object? state)
        {
            Logger.StartMethod(XLoggerLevel.Debug, nameof(AutoCloser));

            try
            {
                var parentProcessName = (string?)state;

                var currentUserSessionId = GetUserSessionId();
                var atLeastOneInUserSession = Process.GetProcessesByName(parentProcessName!).Any(p => p.SessionId == currentUserSessionId);
                if (!atLeastOneInUserSession)
                {
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(nameof(AutoCloser), ex);
                return;
            }
        }

        private static void MemoryCleaner(object? state)
        {
            Logger.StartMethod(nameof(MemoryCleaner));

            try
            {
                NativeMethods.CollectMemory();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Falling back to 0 makes AutoCloser look for the parent in session 0 instead.
        /// </summary>
        private static int GetUserSessionId()
        {
            Logger.StartMethod(XLoggerLevel.Debug, nameof(GetUserSessionId));

            try
            {
                return Process.GetCurrentProcess().SessionId;
            }
            catch (Exception)
            {
                try
                {
                    // Retry once after a short wait, falling back to session 0.
                    Thread.Sleep(500);
                    return Process.GetCurrentProcess().SessionId;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// With this handler attached, an unhandled exception on the UI thread is logged and shown
        /// instead of ending the message loop.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Logger.Exception(nameof(Application_ThreadException), e.Exception);
            MessageBox.Show(null, e.Exception.ToString(), "ObrovioRpc", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
