using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;
using Timer = System.Timers.Timer;

namespace QuateTia;

/// <summary>
/// Simple logging utility.
/// </summary>
/// <param name="className">The name of the class being logged, which is prepended to the log output.</param>
/// <param name="flushOnEveryMessages">If true, the log output is immediately flushed to disk after each message. Otherwise, messages are buffered and written to disk periodically.</param>
public class XLogger(string className, bool flushOnEveryMessages = false)
{
    // Each log file can be up to 1 MB before it gets rotated.
    const int _maxOutputFileBytes = 1024 * 1_024; // 1 MB.

    // Maximum number of items in _output buffer. If more items than this are added to the buffer it gets flushed to disk.
    const int _outputBufferLimit = 200;

    const int _maxDefaultFilesBytes = 5;

    // Number of log files kept, including the current one.
    const int _maxLogFiles = 3;
    const string _logConfigFileName = "logconfig.csv";

    /// <summary>
    /// Stays null when there is no entry assembly; InitCore then returns early and no log file path
    /// is ever set.
    /// </summary>
    private static readonly string? _appName;
    private static readonly int _processId;
    private static readonly Mutex _writeMutex;
    private static readonly string[]? _logConfig; // Null if no file found

    // Milliseconds
    private static readonly Timer _writeBufferTimer;
    private static List<string> _output;

    private static int _logConfigCounter;

    private static bool _shutDown;

    /// <summary>
    /// Every static field is assigned only after the entry assembly check, so without an entry
    /// assembly the mutex, timer and buffer stay null: logging then does nothing, and other calls
    /// that touch them throw.
    /// </summary>
    static XLogger()
    {
        var assembly = Assembly.GetEntryAssembly();
        if (assembly is null) return;

        _appName = assembly.GetName().Name;

        try
        {
            _processId = Environment.ProcessId;
        }
        catch { }

        // A named mutex is shared by every process that uses this type name, so several processes
        // writing the same log file take turns.
        _writeMutex = new(false, typeof(XLogger).FullName);
        _logConfig = LoadLogConfig();
        _output = new(_outputBufferLimit);
        _writeBufferTimer = new(5000);
        // Timer-driven flushes never rotate and never force, so a busy mutex just leaves the lines
        // buffered for the next flush.
        _writeBufferTimer.Elapsed += (_, _) => Flush(true, false);
    }


    /// <summary>
    /// Triggered when the logger encounters an exception.
    /// </summary>
    public static event EventHandler<ErrorEventArgs>? GotException;

    // Fully qualified path of log file. Might be null.
    public static string? LogFilePath { get; private set; }

    // Enable info-level logging to the console.
    [DefaultValue(false)]
    public static bool OutputToConsole { get; set; }

    // Minimum logging level for the entire program.
    [DefaultValue(typeof(XLoggerLevel), "Info")]
    public static XLoggerLevel GlobalLogLevel { get; set; } = XLoggerLevel.Info;

    // Optional, local logging level for an instance of this class.
    [DefaultValue(null)]
    public XLoggerLevel? LocalLogLevel { get; set; } = LoadLogLevel(className);

    /// <summary>
    /// Effective log level: the local level if set, otherwise GlobalLogLevel.
    /// </summary>
    public XLoggerLevel LogLevel => LocalLogLevel ?? GlobalLogLevel;

    [DefaultValue(true)]
    public bool Enabled { get; set; } = true;




    /// <summary>
    /// Initialize the logger and log file.
    /// </summary>
    /// <param name="logLevel">The default lo glevel if no log config file is found.</param>
    /// <param name="newSession">Triggers the logging of a log separator!</param>
    /// <param name="forcePortableMode">Forces the log file to be in the assets folder next to the exe.</param>
    /// <param name="forceNewFile">Rotate the existing log file and start a new one.</param>
    public static void Init(XLoggerLevel logLevel = XLoggerLevel.Info, bool newSession = true, bool forcePortableMode = false, bool forceNewFile = false)
    {
        // Init swallows every failure, including the exception thrown after Shutdown, so a failed
        // init only leaves LogFilePath null.
        try
        {
            InitCore(logLevel, newSession, forcePortableMode, forceNewFile);
        }
        catch { }
    }

    public static void Shutdown()
    {
        try
        {
            ShutdownCore();
        }
        catch { }
    }

    public static string[] GetAllLogFilesPaths()
    {
        List<string> logFiles = new(_maxLogFiles);

        for (int i = 0; i < _maxLogFiles; i++)
        {
            var path = LogPathSeq(i);

            if (File.Exists(path))
            {
                logFiles.Add(path);
            }
        }

        return logFiles.ToArray();
    }

    public static void DeleteLogFiles()
    {
        // If the mutex is not acquired within 100 ms, the files are left in place.
        LockFile(DeleteLogFilesDelegate);
    }

    public static void Flush(bool canRotateFile = true, bool force = false)
    {
        // When force is false and the mutex is busy, nothing is written and the buffer keeps its
        // lines.
        LockFile(() =>
        {
            if (canRotateFile)
            {
                RotateLogFiles();
            }

            FlushOutput();
        }, force);
    }

    /// <summary>
    /// Thread safely returns content of log file.
    /// </summary>
    /// <param name="limit">Number of lines to read, from end.</param>
    public static string? GetLogContent(int limit = 160)
    {
        string? path;

        // The loop body always returns on its first pass.
        while (true)
        {
            path = LogFilePath;
            if (path is null) return null;

            string? txt = null;

            // Flushing first makes the read include lines still held in memory.
            LockFile(() =>
            {
                FlushOutput();

                try
                {
                    if (!File.Exists(path))
                    {
                        return;
                    }
                    // Takes the last limit lines in file order, for example limit 3 on lines
                    // a,b,c,d gives "b\nc\nd".
                    txt = File.ReadLines(path)
                        .Reverse()
                        .Take(limit)
                        .Aggregate(string.Empty, (a, b) => (b + '\n' + a))
                        .Trim('\n')
                        .Trim('\r')
                        .Trim('\n');
                }
                catch (Exception) { }
            });

            // Null when the path is missing, reading failed, or the mutex could not be taken
            // within 100 ms.
            return txt;
        }
    }

    public void StartMethod(string methodName, params object[] parameters)
    {
        StartMethod(XLoggerLevel.Info, methodName, parameters);
    }

    public void StartMethod(XLoggerLevel traceLevel, string methodName, params object[] parameters)
    {
        switch (traceLevel)
        {
            case XLoggerLevel.Error:
                // Step 0 marks the start of a method; text overloads use -1.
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

    public void Exception(string methodName, Exception ex) =>
        Exception(XLoggerLevel.Error, methodName, ex);

    public void Exception(XLoggerLevel traceLevel, string methodName, Exception ex)
    {
        switch (traceLevel)
        {
            case XLoggerLevel.Error:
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

        // Handlers run on the logging thread before the flush, so an exception thrown by a handler
        // stops the flush.
        GotException?.Invoke(this, new ErrorEventArgs(ex));
        // Flushes without a rotation check so the exception reaches disk promptly.
        Flush(false);
    }

    /// <summary>
    /// Always log.
    /// </summary>
    /// <param name="methodName"></param>
    /// <param name="step"></param>
    /// <param name="values"></param>
    public void Error(string methodName, int step, params object[] values)
    {
        // Error ignores LogLevel and is filtered only by Enabled.
        if (Enabled == false) return;
        LogToBuffer("ERR", methodName, step, values);
    }

    /// <summary>
    /// Always log.
    /// </summary>
    /// <param name="methodName"></param>
    public void Error(string methodName, string text, params object[] values)
    {
        // The empty first value pairs with text, so the line shows "=text" before the other pairs.
        Error(methodName, -1, [string.Empty, text, .. values]);
    }

    /// <summary>
    /// Log when >= Warning.
    /// </summary>
    /// <param name="methodName"></param>
    /// <param name="step"></param>
    /// <param name="values"></param>
    public void Warn(string methodName, int step, params object[] values)
    {
        // A higher enum value means more detail; Warning passes only when the effective level is
        // Warning or more detailed.
        if (LogLevel < XLoggerLevel.Warning || Enabled == false) return;
        LogToBuffer("WAR", methodName, step, values);
    }

    /// <summary>
    /// Warning
    /// </summary>
    public void Warn(string methodName, string text, params object[] values)
    {
        Warn(methodName, -1, [string.Empty, text, .. values]);
    }

    /// <summary>
    /// Log when >= Info.
    /// </summary>
    /// <param name="methodName"></param>
    /// <param name="step"></param>
    /// <param name="values"></param>
    public void Info(string methodName, int step, params object[] values)
    {
        if (LogLevel < XLoggerLevel.Info || Enabled == false) return;
        LogToBuffer("INF", methodName, step, values);
    }

    /// <summary>
    /// Info
    /// </summary>
    public void Info(string methodName, string text, params object[] values)
    {
        Info(methodName, -1, [string.Empty, text, .. values]);
    }

    /// <summary>
    /// Log when >= Debug.
    /// </summary>
    /// <param name="methodName"></param>
    /// <param name="step"></param>
    /// <param name="values"></param>
    public void Debug(string methodName, int step, params object[] values)
    {
        if (LogLevel < XLoggerLevel.Debug || Enabled == false) return;
        LogToBuffer("DEB", methodName, step, values);
    }

    /// <summary>
    /// Debug
    /// </summary>
    public void Debug(string methodName, string text, params object[] values)
    {
        Debug(methodName, -1, [string.Empty, text, .. values]);
    }

    /// <summary>
    /// Log when >= Verbose.
    /// </summary>
    /// <param name="methodName"></param>
    /// <param name="step"></param>
    /// <param name="values"></param>
    public void Verbose(string methodName, int step, params object[] values)
    {
        if (LogLevel < XLoggerLevel.Verbose || Enabled == false) return;
        LogToBuffer("VER", methodName, step, values);
    }

    /// <summary>
    /// Verbose
    /// </summary>
    public void Verbose(string methodName, string text, params object[] values)
    {
        Verbose(methodName, -1, [string.Empty, text, .. values]);
    }




    private static string GetNameFromAssembly(Assembly assembly)
    {
        var attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);

        if (attributes.Length == 0)
        {
            return Path.GetFileNameWithoutExtension(assembly.Location);
        }

        return ((AssemblyProductAttribute)attributes[0]).Product;
    }

    private static void LockFile(Action action, bool force = false)
    {
        try
        {
            // The 100 ms wait keeps callers, including the timer thread, from blocking for long on
            // another process.
            bool acquired;
            try
            {
                acquired = _writeMutex.WaitOne(100);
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
                    _writeMutex.ReleaseMutex();
                }
            }
            else
            {
                if (force)
                {
                    // With force set, the action runs without the mutex, so another process may be
                    // writing at the same time.
                    action(); // PowerLoss!
                }
            }
        }
        catch (Exception) { }
    }

    private static bool IsMountedRemotableDrive()
    {
        try
        {
            string driveLetter = Path.GetPathRoot(Assembly.GetEntryAssembly()!.Location)!.TrimEnd('\\');
            var drive = new DriveInfo(driveLetter);

            // Only removable drives count; network and fixed drives use the profile folder.
            return drive.DriveType == DriveType.Removable;
        }
        catch
        {
            return false;
        }
    }

    private static bool IsAccessAllowed(string folder)
    {
        try
        {
            // A random name keeps the probe from hitting an existing file; it is created and
            // deleted at once.
            var temporaryFilePath = Path.Combine(folder, new Random().Next(10000, 99999) + ".tmp");
            File.Create(temporaryFilePath).Dispose();
            File.Delete(temporaryFilePath);
            return true;
        }
        catch
        {
            return false;
        }
    }

    // Created only once in app lifetime.
    private static void InitCore(XLoggerLevel logLevel = XLoggerLevel.Info, bool newSession = true, bool forcePortableMode = false, bool forceNewFile = false)
    {
        if (_shutDown)
        {
            throw new ObjectDisposedException(nameof(XLogger));
        }

        if (_appName is null)
        {
            return;
        }

        // A config line keyed by the application name overrides the level passed in.
        GlobalLogLevel = LoadLogLevel(_appName) ?? logLevel;

        var assembly = Assembly.GetEntryAssembly();
        if (assembly is null) return; // Eg.: Unit tests seem to not give an assembly.

        string outputDirectory = Path.GetDirectoryName(assembly.Location)!;
        string fileName = GetNameFromAssembly(assembly) + ".log";

        // Open path where to read or write log
        if (forcePortableMode || (IsMountedRemotableDrive() && IsAccessAllowed(outputDirectory)))
        {
            LogFilePath = Path.Combine(outputDirectory, fileName);
        }
        else
        {
            string profileFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            LogFilePath = Path.Combine(profileFolder, "Quatetia");

            try
            {
                Directory.CreateDirectory(LogFilePath);
                LogFilePath = Path.Combine(LogFilePath, fileName);
            }
            catch
            {
                // Keep LogFilePath at portable mode.
                LogFilePath = Path.Combine(outputDirectory, fileName);
            }
        }

        // Rotation runs before the session banner so a forced new file begins with it.
        RotateLogFile(forceNewFile);

        // This instance flushes every message, so the init lines reach disk immediately.
        var x = new XLogger(nameof(XLogger), true);
        var appVersion = assembly.GetName().Version!;

        if (newSession)
        {
            x.Info(nameof(Init), $"******************** {_appName} v{appVersion} ********************");
        }

        x.StartMethod(XLoggerLevel.Info, nameof(Init), "AppVersion", appVersion, "GlobalLogLevel", GlobalLogLevel, "SessionId", _processId);
    }

    private static void ShutdownCore()
    {
        try
        {
            var x = new XLogger(nameof(XLogger), true);
            x.StartMethod(XLoggerLevel.Warning, nameof(Shutdown));
        }
        catch { }

        // Set after the shutdown line is logged, because LogToBuffer drops everything once this is
        // true.
        _shutDown = true;
        // force writes the last buffered lines even if another process holds the mutex.
        try { Flush(canRotateFile: false, force: true); } catch { }
        try { _writeBufferTimer.Dispose(); } catch { }
        try { _writeMutex.Dispose(); } catch { }
    }

    private static string[]? LoadLogConfig()
    {
        try
        {
            string assemblyLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!;
            string productName = GetNameFromAssembly(Assembly.GetEntryAssembly()!);

            // Primary path: Same folder as executable
            var config = LoadLogConfig(assemblyLocation);
            if (config != null) return config;

            // Fallback: Try in %AppData%\Quatetia\{productName} (assuming it is installed there)
            string appDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Quatetia",
                productName);

            config = LoadLogConfig(appDataFolder);
            if (config != null) return config;

            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static string[]? LoadLogConfig(string folder)
    {
        try
        {
            if (!Directory.Exists(folder)) return null;

            string configPath = Path.Combine(folder, _logConfigFileName);
            if (!File.Exists(configPath)) return null;

            return File.ReadAllLines(configPath);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static XLoggerLevel? LoadLogLevel(string key)
    {
        try
        {
            if (_logConfig is null || key is null) return null;

            // Prefix match ignoring case: the first line starting with the key wins, so key "App"
            // also matches a line for "AppHelper".
            string? line = _logConfig.FirstOrDefault(l => l.ToLower().StartsWith(key.ToLower()));
            if (string.IsNullOrEmpty(line)) return null;

            var split = line.Split(';');
            // Lines must be exactly "key;Level"; any extra field makes the whole line ignored.
            if (split.Length != 2) return null;

            // Enum.TryParse is case-sensitive here and also accepts numeric text.
            var status = Enum.TryParse<XLoggerLevel>(split[1], out var level);
            return status ? level : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static void FlushOutput()
    {
        // Stopping the timer here means it only restarts on the next buffered message.
        lock (_writeBufferTimer) // Stop Timer disable to Timer (and enable again) while triggered.
        {
            _writeBufferTimer.Stop();
        }

        // Lines are removed after the write even when appending failed, so a failed write loses
        // them.
        lock (_output)
        {
            if (LogFilePath is not null)
            {
                try
                {
                    File.AppendAllLines(LogFilePath, _output);
                }
                catch (Exception) { }
            }

            try
            {
                _output.Clear();
            }
            catch
            {
                _output = new(_outputBufferLimit);
            }
        }
    }

    private static void DeleteLogFilesDelegate()
    {
        try
        {
            for (int i = 0; i < _maxLogFiles; i++)
            {
                var path = LogPathSeq(i);

                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
        catch (Exception) { }
    }

    // Checks the log file size only every few flushes.
    private static void RotateLogFiles()
    {
        // Counts flush calls with rotation allowed; the size is checked only on the 42nd call and
        // every 42nd after, which keeps file-system calls rare.
        if (_logConfigCounter++ <= 40) return;
        if (LogFilePath is null) return; // No where to log.

        _logConfigCounter = 0;
        RotateLogFileCore();
    }

    private static void RotateLogFile(bool force = false)
    {
        LockFile(() => RotateLogFileCore(force));
    }

    private static void RotateLogFileCore(bool force = false)
    {
        var fi = new FileInfo(LogFilePath!);

        if (fi.Exists)
        {
            // The file is rotated only after it passes 1 MB, so one flush can push it well beyond
            // that.
            if (force || fi.Length > _maxOutputFileBytes)
            {
                try
                {
                    // With 3 files: .2 is deleted, .1 moves to .2, then the current file moves to
                    // .1.
                    string path = LogPathSeq(_maxLogFiles - 1);

                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    for (int i = _maxLogFiles - 2; i >= 0; i--)
                    {
                        path = LogPathSeq(i);
                        string newPath = LogPathSeq(i + 1);

                        if (File.Exists(path))
                        {
                            if (File.Exists(newPath)) File.Delete(newPath);
                            File.Move(path, newPath);
                        }
                    }
                }
                catch (Exception) { }
            }
        }
    }

    private static string LogPathSeq(int seqNumber)
    {
        // Index 0 and negatives map to the current file with no suffix.
        if (seqNumber <= 0) return LogFilePath!; // Initial log file had number 0

        return $"{LogFilePath}.{seqNumber}";
    }

    // Will store output in memory until buffer is full
    private void LogToBuffer(string level, string methodName, int step, params object[] values)
    {
        if (_shutDown || _output is null) return;

        var threadName = Thread.CurrentThread.Name is null
            ? Environment.CurrentManagedThreadId.ToString()
            : Thread.CurrentThread.Name;

        // Example: "2024-...T10:00:00.0000000+01:00|1234|INF|7|Foo|Bar|0"; the O format keeps
        // time-zone offset and ticks.
        var line = $"{DateTime.Now:O}|{_processId}|{level}|{threadName}|{className}|{methodName}|{step}";

        if (values is null)
        {
            // Null values drop the whole line, header included, and an empty line is still
            // buffered.
            line = string.Empty;
        }
        else if (values.Length == 2)
        {
            line = $"{line}|{values[0]}={values[1]}";
        }
        else if (values.Length == 4)
        {
            line = $"{line}|{values[0]}={values[1]}|{values[2]}={values[3]}";
        }
        else if (values.Length == 6)
        {
            line = $"{line}|{values[0]}={values[1]}|{values[2]}={values[3]}|{values[4]}={values[5]}";
        }
        else if (values.Length % 2 != 0)
        {
            line = $"{line}|LOGGER ERROR NOT TUPLE";
        }
        else
        {
            var sb = new StringBuilder();
            for (var i = 0; i < values.Length; i += 2)
            {
                sb.Append($"{values[i]}={values[i + 1]}|");
            }
            line = (line + '|' + sb.ToString().TrimEnd('|'));
        }

        // Newlines are flattened so each entry stays one physical line, which the reader relies on
        // when taking the last lines.
        line = line.Replace("\r", string.Empty).Replace('\n', '-');

        int outputCount;
        lock (_output)
        {
            _output.Add(line);
            outputCount = _output.Count;
        }

        // Flushing here happens outside the buffer lock, so other threads may add lines meanwhile;
        // they are written too.
        if (flushOnEveryMessages || outputCount >= _outputBufferLimit)
        {
            Flush(true);
        }
        else
        {
            // If application hasn't flushed buffered output in the last 5 secs, do it now.
            lock (_writeBufferTimer)
                _writeBufferTimer.Start();
        }

        // Log to console
        if (OutputToConsole)
        {
            // Console output is written for every level that passed the filter, not only Info.
            Console.WriteLine(line);
        }
    }
}

public static class XLoggerExtensions
{
    /// <summary>
    /// Convert all values in an object array to a string, comma delimited.
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public static string? ToStringLogger(this object[]? source)
    {
        if (source is null) return null;

        return source
            .Aggregate(string.Empty, (a, b) => $"{a}{b}" + ",")
            .TrimEnd(',');
    }

    /// <summary>
    /// Convert all properties of an object to a string comma delimited.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static string? ToString(object obj)
    {
        // Properties that are null, equal to their default or print as blank are left out; if none
        // remain the result is null rather than "{}".
        var defaultProperties = obj.GetType().GetProperties()
            .Where(p => p.GetIndexParameters().Length == 0)
            .Aggregate(string.Empty, (agg, propertyInfo) =>
            {
                var value = propertyInfo.GetValue(obj, BindingFlags.Instance, null, null, null);
                if (value is null) return agg;

                var def = GetDefaultValueForProperty(propertyInfo);
                if (Equals(value, def)) return agg;

                if (value is byte[] bytes)
                {
                    // Byte arrays log only their length, for example Data=512.
                    return agg + $"{propertyInfo.Name}={bytes.Length},";
                }
                else
                {
                    var str = value.ToString();
                    if (string.IsNullOrWhiteSpace(str)) return agg;

                    return agg + propertyInfo.Name + "=" + str + ",";
                }
            })
            .TrimEnd(',');

        if (string.IsNullOrWhiteSpace(defaultProperties))
        {
            return null;
        }
        return $"{{{defaultProperties}}}";
    }

    // Retrieve the default value from DefaultValueAttribute, or Activator.CreateInstance for value types. Otherwise null.
    public static object? GetDefaultValueForProperty(PropertyInfo property)
    {
        var defaultValueAttribute = property.GetCustomAttribute(typeof(DefaultValueAttribute));

        if (defaultValueAttribute is not null)
        {
            // DefaultValueAttribute comparison uses Equals, so the attribute value must have the
            // property's exact type to match.
            return (defaultValueAttribute as DefaultValueAttribute)!.Value;
        }

        var propertyType = property.PropertyType;
        if (propertyType.IsValueType)
        {
            return Activator.CreateInstance(propertyType);
        }

        return null;
    }
}
