/*
 * Buffers formatted log lines in a shared static cache and writes them to a text file, with
 * size-based rotation and per-class levels. Each XLogger instance filters by its effective level
 * and hands a pipe-separated line to Log, which adds it to the cache and either flushes at once or
 * starts a 5-second timer. Every file operation goes through FileLock, which serialises work on a
 * named mutex so processes using the same name share one lock. Init must run first to pick the
 * file path and global level; before that LogFilePath is null and flushes only empty the cache.
 * Shutdown writes what remains and disposes the shared timer and mutex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Obrovio;

public class XLogger
{
    /// <summary>
    /// 3,145,728 bytes is 3 MiB; LogRotateUnsafe rotates once the current file is larger than this.
    /// </summary>
    private const int MaxLogFileSize = 3145728;

    /// <summary>
    /// Cache entry count at which Log flushes immediately; the list is also created with this
    /// capacity.
    /// </summary>
    private const int MaxLogCacheSize = 200;

    /// <summary>
    /// Seconds; matches the 5000 ms interval given to FlushTimer.
    /// </summary>
    private const int MaxLogCacheTime = 5;

    /// <summary>
    /// Size of the rotation set: the current log plus its .1 and .2 copies.
    /// </summary>
    private const int MaxFileToKeep = 3;

    private const string LogConfigFileName = "logconfig.csv";

    private static readonly string AppName;

    private static readonly int ProcessId;

    private static readonly Mutex LoggerMutex;

    private static readonly string[] ConfigLines;

    private static readonly Timer FlushTimer;

    /// <summary>
    /// Shared by all instances and guarded by lock(logCache) in Log and FlushUnsafe; null when
    /// there is no entry assembly, which makes Log return at once.
    /// </summary>
    private static List<string> logCache;

    /// <summary>
    /// Counts rotating flushes so the file size is checked only every 42nd one; see
    /// ControlFileSizeUnsafe.
    /// </summary>
    private static int numFlushes;

    /// <summary>
    /// Set by Shutdown; afterwards Log drops messages and InitPrivate throws, which Init swallows,
    /// so logging cannot be restarted in this process.
    /// </summary>
    private static bool disposed;

    private readonly string className;

    private readonly bool flushOnEveryMessages;

    [DefaultValue(XLoggerLevel.Info)]
    public static XLoggerLevel GlobalLogLevel { get; set; } = XLoggerLevel.Info;

    [DefaultValue(true)]
    public bool Enabled { get; set; } = true;

    static XLogger()
    {
        // Without an entry assembly the static fields stay null: Log then returns at its logCache
        // check and InitPrivate at its AppName check.
        Assembly entryAssembly = Assembly.GetEntryAssembly();
        if (entryAssembly == null)
        {
            return;
        }
        AppName = entryAssembly.GetName().Name;
        try
        {
            ProcessId = Process.GetCurrentProcess().Id;
        }
        catch
        {
        }
        // Named, so every process opening the same name waits on one lock before touching the log
        // files.
        LoggerMutex = new Mutex(false, "QuateTia.XLogger");
        ConfigLines = LoadConfig();
        logCache = new List<string>(200);
        FlushTimer = new Timer(5000.0);
        FlushTimer.Elapsed += delegate
        {
            Flush();
        };
    }

    public XLogger(string className, bool flushOnEveryMessages = false)
    {
        this.className = className;
        this.flushOnEveryMessages = flushOnEveryMessages;
        // A class-specific entry in logconfig.csv overrides GlobalLogLevel for this instance;
        // without one LocalLogLevel stays null and LogLevel falls back to the global value.
        LocalLogLevel = GetLogLevelFromConfig(className);
    }

    public static event EventHandler<ErrorEventArgs> GotException;

    public static string LogFilePath { get; private set; }

    [DefaultValue(false)]
    public static bool OutputToConsole { get; set; }

    [DefaultValue("")]
    public static string Filter { get; set; }

    [DefaultValue(null)]
    public XLoggerLevel? LocalLogLevel { get; set; }

    public string ClassName => className;

    public XLoggerLevel LogLevel => LocalLogLevel ?? GlobalLogLevel;

    public static void Init(XLoggerLevel logLevel = XLoggerLevel.Info, bool newSession = true, bool forcePortableMode = false, bool forceNewFile = false)
    {
        try
        {
            InitPrivate(logLevel, newSession, forcePortableMode, forceNewFile);
        }
        catch
        {
        }
    }

    public static void Shutdown()
    {
        try
        {
            ShutdownPrivate();
        }
        catch
        {
        }
    }

    public static string[] GetAllLogFilesPaths()
    {
        List<string> list = new List<string>(3);
        for (int i = 0; i < 3; i++)
        {
            string logFilePathFromSeqNumber = GetLogFilePathFromSeqNumber(i);
            if (File.Exists(logFilePathFromSeqNumber))
            {
                list.Add(logFilePathFromSeqNumber);
            }
        }
        return list.ToArray();
    }

    public static void DeleteLogFiles()
    {
        FileLock(delegate
        {
            DeleteAllLogFilesUnsafe();
        });
    }

    public static void Flush(bool canRotateFile = true, bool force = false)
    {
        FileLock(delegate
        {
            if (canRotateFile)
            {
                ControlFileSizeUnsafe();
            }
            FlushUnsafe();
        }, force);
    }

    public static string GetLogContent(int limit = 160)
    {
        string logFilePath = LogFilePath;
        if (logFilePath == null)
        {
            return null;
        }
        string text = null;
        FileLock(delegate
        {
            // Pending cache lines are written first so the returned text includes them.
            FlushUnsafe();
            try
            {
                if (File.Exists(logFilePath))
                {
                    // Reversing, taking limit lines and prepending each one rebuilds the newest
                    // lines in file order: for reversed lines L3, L2, L1 the fold yields
                    // newline+L1+newline+L2+newline+L3, and the trims then strip the leading CR
                    // and LF.
                    text = File.ReadAllLines(logFilePath).Reverse().Take(limit)
                        .Aggregate(string.Empty, (string a, string b) => b = Environment.NewLine + b + a)
                        .Trim('\n')
                        .Trim('\r')
                        .Trim('\n');
                }
            }
            catch (Exception)
            {
            }
        });
        return text;
    }

    public void StartMethod(string methodName, params object[] parameters)
    {
        StartMethod(XLoggerLevel.Info, methodName, parameters);
    }

    public void StartMethod(XLoggerLevel traceLevel, string methodName, params object[] parameters)
    {
        // Step 0 marks method entry; parameters must come as name/value pairs for Log, e.g. ("id",
        // 5) gives id=5.
        switch (traceLevel)
        {
            case XLoggerLevel.Error:
                Error(methodName, 0, parameters);
                break;
            case XLoggerLevel.Warning:
                Warn(methodName, 0, parameters);
                break;
            case XLoggerLevel.Info:
                Info(methodName, 0, parameters);
                break;
            case XLoggerLevel.Debug:
                Debug(methodName, 0, parameters);
                break;
            default:
                Verbose(methodName, 0, parameters);
                break;
        }
    }

    public void Exception(string methodName, Exception ex)
    {
        Exception(XLoggerLevel.Error, methodName, ex);
    }

    public void Exception(XLoggerLevel traceLevel, string methodName, Exception ex)
    {
        switch (traceLevel)
        {
            case XLoggerLevel.Error:
                // Step -1 with the single pair Exception=ex; Log turns the exception text's
                // newlines into dashes so it stays on one line.
                Error(methodName, -1, "Exception", ex);
                break;
            case XLoggerLevel.Warning:
                Warn(methodName, -1, "Exception", ex);
                break;
            case XLoggerLevel.Info:
                Info(methodName, -1, "Exception", ex);
                break;
            case XLoggerLevel.Debug:
                Debug(methodName, -1, "Exception", ex);
                break;
            default:
                Verbose(methodName, -1, "Exception", ex);
                break;
        }
        // Subscribers are notified after the line is cached, then Flush(false) writes it without
        // checking rotation.
        XLogger.GotException?.Invoke(this, new ErrorEventArgs(ex));
        Flush(false);
    }

    public void Error(string methodName, int step, params object[] values)
    {
        // Errors ignore LogLevel and are dropped only when Enabled is false.
        if (Enabled)
        {
            Log("ERR", methodName, step, values);
        }
    }

    public void Error(string methodName, string text, params object[] values)
    {
        // Prepending an empty name and the text makes text the first pair's value, e.g.
        // Error("Load", "failed") logs ...|Load|-1|=failed; any further values must still be
        // name/value pairs.
        Error(methodName, -1, (from o in values.Prepend(text).Prepend(string.Empty)
                               select o).ToArray());
    }

    public void Warn(string methodName, int step, params object[] values)
    {
        // Thresholds follow the enum's order: a message is kept when the effective LogLevel
        // compares at or above its level.
        if (LogLevel >= XLoggerLevel.Warning && Enabled)
        {
            Log("WAR", methodName, step, values);
        }
    }

    public void Warn(string methodName, string text, params object[] values)
    {
        Warn(methodName, -1, (from o in values.Prepend(text).Prepend(string.Empty)
                              select o).ToArray());
    }

    public void Info(string methodName, int step, params object[] values)
    {
        if (LogLevel >= XLoggerLevel.Info && Enabled)
        {
            Log("INF", methodName, step, values);
        }
    }

    public void Info(string methodName, string text, params object[] values)
    {
        Info(methodName, -1, (from o in values.Prepend(text).Prepend(string.Empty)
                              select o).ToArray());
    }

    public void Debug(string methodName, int step, params object[] values)
    {
        if (LogLevel >= XLoggerLevel.Debug && Enabled)
        {
            Log("DEB", methodName, step, values);
        }
    }

    public void Debug(string methodName, string text, params object[] values)
    {
        Debug(methodName, -1, (from o in values.Prepend(text).Prepend(string.Empty)
                               select o).ToArray());
    }

    public void Verbose(string methodName, int step, params object[] values)
    {
        if (LogLevel >= XLoggerLevel.Verbose && Enabled)
        {
            Log("VER", methodName, step, values);
        }
    }

    public void Verbose(string methodName, string text, params object[] values)
    {
        Verbose(methodName, -1, (from o in values.Prepend(text).Prepend(string.Empty)
                                 select o).ToArray());
    }

    private static string GetProductName(Assembly assembly)
    {
        object[] customAttributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), inherit: false);
        if (customAttributes.Length == 0)
        {
            return assembly.GetName().Name;
        }
        return ((AssemblyProductAttribute)customAttributes[0]).Product;
    }

    private static void FileLock(Action action, bool force = false)
    {
        try
        {
            bool acquired;
            try
            {
                // Waits at most 100 ms; without force a busy lock skips the action, leaving cached
                // lines for a later flush.
                acquired = LoggerMutex.WaitOne(100);
            }
            catch (AbandonedMutexException)
            {
                // The wait still grants ownership when the previous owner ended without releasing.
                acquired = true;
            }
            if (acquired)
            {
                try
                {
                    action();
                }
                finally
                {
                    LoggerMutex.ReleaseMutex();
                }
            }
            else if (force)
            {
                // Forced calls, as from Shutdown, run without owning the mutex so the final flush
                // still happens.
                action();
            }
        }
        catch (Exception)
        {
        }
    }

    private static bool IsExeStoredOnUsbKey()
    {
        try
        {
            string location = Assembly.GetEntryAssembly().Location;
            // A root such as E:\ loses its trailing backslash to give the drive name E: that
            // DriveInfo takes.
            DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(location).TrimEnd('\\'));
            return driveInfo.DriveType == DriveType.Removable;
        }
        catch
        {
            return false;
        }
    }

    private static bool FolderIsReadOnly(string folder)
    {
        try
        {
            // Probes writability by creating and deleting a file; any failure counts as read-only.
            string path = Path.Combine(folder, "94672.tmp");
            File.Create(path).Dispose();
            File.Delete(path);
            return false;
        }
        catch
        {
            return true;
        }
    }

    private static void InitPrivate(XLoggerLevel logLevel = XLoggerLevel.Info, bool newSession = true, bool forcePortableMode = false, bool forceNewFile = false)
    {
        if (disposed)
        {
            throw new ObjectDisposedException("XLogger");
        }
        if (!(AppName == null))
        {
            // An entry for the application name in logconfig.csv takes precedence over the
            // logLevel argument.
            GlobalLogLevel = GetLogLevelFromConfig(AppName) ?? logLevel;
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
            {
                return;
            }
            string directoryName = Path.GetDirectoryName(entryAssembly.Location);
            // E.g. a product named Foo logs to FooLog.txt, rotated to FooLog.1.txt and
            // FooLog.2.txt.
            string text = GetProductName(entryAssembly) + "Log.txt";
            // Portable mode keeps the log beside the executable, when forced or when it runs from
            // a removable drive whose folder is writable; otherwise the file goes to the temp
            // folder.
            if (forcePortableMode || (IsExeStoredOnUsbKey() && !FolderIsReadOnly(directoryName)))
            {
                LogFilePath = Path.Combine(directoryName, text);
            }
            else
            {
                try
                {
                    LogFilePath = Path.Combine(Path.GetTempPath(), text);
                }
                catch
                {
                }
            }
            // With forceNewFile the existing log is shifted to .1 even when small, so this session
            // starts a new file.
            RotateLogFiles(forceNewFile);
            // This instance flushes on every message, so the session header reaches the file
            // immediately.
            XLogger xLogger = new XLogger("XLogger", flushOnEveryMessages: true);
            Version version = entryAssembly.GetName().Version;
            if (newSession)
            {
                xLogger.Info("Init", $"******************** {AppName} v{version} ********************");
            }
            // Six values take Log's three-pair fast path.
            xLogger.StartMethod(XLoggerLevel.Info, "Init", "AppVersion", version, "GlobalLogLevel", GlobalLogLevel, "SessionId", Process.GetCurrentProcess().SessionId);
        }
    }

    private static void ShutdownPrivate()
    {
        try
        {
            new XLogger("XLogger", flushOnEveryMessages: true).StartMethod(XLoggerLevel.Warning, "Shutdown");
        }
        catch
        {
        }
        // Set only after the shutdown line is logged, since Log ignores everything once disposed
        // is true.
        disposed = true;
        try
        {
            // force runs the flush even if the mutex cannot be taken within 100 ms.
            Flush(canRotateFile: false, force: true);
        }
        catch
        {
        }
        try
        {
            FlushTimer.Dispose();
        }
        catch
        {
        }
        try
        {
            LoggerMutex.Dispose();
        }
        catch
        {
        }
    }

    private static string[] LoadConfig()
    {
        try
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            string[] array = null;
            array = LoadConfigPrivate(Path.GetDirectoryName(entryAssembly.Location));
            if (array != null)
            {
                return array;
            }
            // The executable's folder is searched first, then the application-data folder under
            // Quatetia and the product name; the first logconfig.csv found is used.
            array = LoadConfigPrivate(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Quatetia", GetProductName(entryAssembly)));
            if (array != null)
            {
                return array;
            }
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static string[] LoadConfigPrivate(string folder)
    {
        try
        {
            if (!Directory.Exists(folder))
            {
                return null;
            }
            string path = Path.Combine(folder, "logconfig.csv");
            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllLines(path);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static XLoggerLevel? GetLogLevelFromConfig(string key)
    {
        try
        {
            if (ConfigLines == null || key == null)
            {
                return null;
            }
            // Lines have the form key;Level, e.g. MainForm;Debug; the first line starting with the
            // key, ignoring case, is used, and it must split into exactly two fields whose second
            // Enum.TryParse accepts.
            string text = ConfigLines.FirstOrDefault((string l) => l.StartsWith(key, StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            string[] array = text.Split(';');
            if (array.Length != 2)
            {
                return null;
            }
            if (!Enum.TryParse<XLoggerLevel>(array[1], out var result))
            {
                return null;
            }
            return result;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static void FlushUnsafe()
    {
        // Stopping the timer here means the next buffered message starts a fresh interval.
        lock (FlushTimer)
        {
            FlushTimer.Stop();
        }
        // Holding the cache lock during the file write makes concurrent Log calls wait until the
        // batch is written and cleared.
        lock (logCache)
        {
            if (LogFilePath != null)
            {
                try
                {
                    File.AppendAllLines(LogFilePath, logCache);
                }
                catch (Exception)
                {
                }
            }
            try
            {
                // The cache is cleared even when the write failed or no path is set, so those
                // lines are dropped.
                logCache.Clear();
            }
            catch
            {
                logCache = new List<string>(200);
            }
        }
    }

    private static void DeleteAllLogFilesUnsafe()
    {
        try
        {
            for (int i = 0; i < 3; i++)
            {
                string logFilePathFromSeqNumber = GetLogFilePathFromSeqNumber(i);
                if (File.Exists(logFilePathFromSeqNumber))
                {
                    File.Delete(logFilePathFromSeqNumber);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private static void ControlFileSizeUnsafe()
    {
        // Post-increment makes the check fire when the counter was 41, i.e. on the 42nd rotating
        // flush, after which the count restarts.
        if (numFlushes++ > 40 && LogFilePath != null)
        {
            numFlushes = 0;
            LogRotateUnsafe();
        }
    }

    private static void RotateLogFiles(bool force = false)
    {
        FileLock(delegate
        {
            LogRotateUnsafe(force);
        });
    }

    private static void LogRotateUnsafe(bool force = false)
    {
        FileInfo fileInfo = new FileInfo(LogFilePath);
        // Rotation needs an existing file over the size limit unless forced; it deletes .2, moves
        // .1 to .2 and the current file to .1, and the next append creates a new current file.
        if (fileInfo.Exists && (force || fileInfo.Length > 3145728))
        {
            try
            {
                string logFilePathFromSeqNumber = GetLogFilePathFromSeqNumber(2);
                if (File.Exists(logFilePathFromSeqNumber))
                {
                    File.Delete(logFilePathFromSeqNumber);
                }
                for (int num = 1; num >= 0; num--)
                {
                    logFilePathFromSeqNumber = GetLogFilePathFromSeqNumber(num);
                    string logFilePathFromSeqNumber2 = GetLogFilePathFromSeqNumber(num + 1);
                    if (File.Exists(logFilePathFromSeqNumber))
                    {
                        if (File.Exists(logFilePathFromSeqNumber2))
                        {
                            File.Delete(logFilePathFromSeqNumber2);
                        }
                        File.Move(logFilePathFromSeqNumber, logFilePathFromSeqNumber2);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    private static string GetLogFilePathFromSeqNumber(int seqNumber)
    {
        if (seqNumber > 0)
        {
            // Seq 1 turns AppLog.txt into AppLog.1.txt; seq 0 is the current file itself.
            return Path.ChangeExtension(LogFilePath, $".{seqNumber}.txt") ?? "";
        }
        return LogFilePath;
    }

    private void Log(string level, string methodName, int step, params object[] values)
    {
        // A non-null Filter keeps only loggers whose class name contains it.
        if (disposed || logCache == null || (Filter != null && !ClassName.Contains(Filter)))
        {
            return;
        }
        // Unnamed threads are identified by their managed thread id.
        string name = Thread.CurrentThread.Name;
        if (name == null)
        {
            int environmentCurrentManagedThreadId = Environment.CurrentManagedThreadId;
            name = environmentCurrentManagedThreadId.ToString();
        }
        string name2 = name;
        // Fields: round-trip local timestamp, process id, level tag, thread, class, method and
        // step, followed by name=value pairs.
        string text = $"{DateTime.Now:O}|{ProcessId}|{level}|{name2}|{ClassName}|{methodName}|{step}";
        if (values != null)
        {
            // Two, four and six values are formatted directly; an odd count yields a marker
            // instead of the values, and longer even lists are joined in a loop, e.g.
            // (a,1,b,2,c,3,d,4) gives a=1|b=2|c=3|d=4.
            if (values.Length == 2)
            {
                text = $"{text}|{values[0]}={values[1]}";
            }
            else if (values.Length == 4)
            {
                text = $"{text}|{values[0]}={values[1]}|{values[2]}={values[3]}";
            }
            else if (values.Length == 6)
            {
                text = $"{text}|{values[0]}={values[1]}|{values[2]}={values[3]}|{values[4]}={values[5]}";
            }
            else if (values.Length % 2 != 0)
            {
                text += "|LOGGER ERROR NOT TUPLE";
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < values.Length; i += 2)
                {
                    stringBuilder.Append($"{values[i]}={values[i + 1]}|");
                }
                text = text + "|" + stringBuilder.ToString().TrimEnd('|');
            }
        }
        else
        {
            text = string.Empty;
        }
        // CR is removed and LF becomes a dash so each entry is exactly one line, which
        // GetLogContent's line-based reading relies on.
        text = text.Replace("\r", string.Empty).Replace('\n', '-');
        int num;
        lock (logCache)
        {
            logCache.Add(text);
            num = logCache.Count;
        }
        // Flush, which may rotate, runs at once for flush-every-message loggers or a full cache;
        // otherwise the 5-second timer is started so the lines are written later.
        if (flushOnEveryMessages || num >= 200)
        {
            Flush();
        }
        else
        {
            lock (FlushTimer)
            {
                FlushTimer.Start();
            }
        }
        if (OutputToConsole)
        {
            // Console output goes through Trace, so it reaches whatever trace listeners are
            // attached.
            Trace.WriteLine(text);
        }
    }
}
