using System;

namespace QuateTia.RalreTro;

/// <summary>
/// Enables DPI awareness in the scope of a disposable region.
/// Supports reentrance calls, only modifies DPI awareness if the current 
/// awareness does not match the requested.
/// </summary>
public sealed class XDpiAware : IDisposable
{
    /// <summary>
    /// Instance logger for this type; the second constructor argument is kept as it stands.
    /// </summary>
    static readonly XLogger log = new("XDpiAware", false);

    readonly string caller;

    /// <summary>
    /// Null means this scope restores nothing. Dispose also sets it to null after restoring, so a
    /// second Dispose does nothing.
    /// </summary>
    NativeMethods.DpiAwarenessContext? previousContext;

    XDpiAware(string caller, NativeMethods.DpiAwarenessContext? previousContext)
    {
        this.caller = caller;
        this.previousContext = previousContext;
    }

    /// <summary>
    /// Get the per thread DPI awareness value.
    /// </summary>
    [CLSCompliant(false)]
    public static NativeMethods.DpiAwareness GetDpiAwareness()
    {
        // Failures are logged and reported as Invalid instead of thrown, so callers must be ready
        // for Invalid.
        try
        {
            NativeMethods.DpiAwarenessContext currentContext
                = NativeMethods.GetThreadDpiAwarenessContext();

            return NativeMethods.GetAwarenessFromDpiAwarenessContext(currentContext);
        }
        catch (Exception ex)
        {
            log.Exception(XLoggerLevel.Debug, nameof(GetDpiAwareness), ex);
            return NativeMethods.DpiAwareness.Invalid;
        }
    }

    /// <summary>
    /// Activates <see cref="XDpiAware"/>. This method supports reentrant calls, 
    /// that is you can reenter the DPI Aware scope here and it won't push any new 
    /// values.
    /// </summary>
    /// <param name="caller">Caller method name, used in logging messages.</param>
    /// <param name="perMonitorDpiAware">Flag specifying if the desired awareness mode is 
    /// per-monitor (true), or system (false). Defaults to per-monitor because that's the current recommendation.</param>
    /// <returns>The scoped DPI Aware object.</returns>
    public static IDisposable Activate(string caller, bool perMonitorDpiAware = true)
    {
        log.StartMethod(nameof(Activate), nameof(caller), caller);

        try
        {
            NativeMethods.DpiAwarenessContext requestedContext = perMonitorDpiAware ? NativeMethods.DpiAwarenessContext.PerMonitorAware : NativeMethods.DpiAwarenessContext.SystemAware;
            NativeMethods.DpiAwareness requestedAwareness = perMonitorDpiAware ? NativeMethods.DpiAwareness.PerMonitorAware : NativeMethods.DpiAwareness.SystemAware;

            NativeMethods.DpiAwareness actualAwareness = GetDpiAwareness();

            // This makes the scope reentrant. When the thread already has the requested awareness,
            // the scope carries no previous context, and disposing it leaves the awareness as the
            // outer scope set it.
            if (actualAwareness == requestedAwareness)
            {
                log.Info(nameof(Activate), 2, "actualAwarness", actualAwareness, "Nothing to do", true);
                // Nothing to do
                return new XDpiAware(caller, default);
            }

            // Returns the context that was in effect before the call. Dispose restores that
            // context.
            NativeMethods.DpiAwarenessContext previousContext = NativeMethods.SetThreadDpiAwarenessContext(requestedContext);
            // Read right after the set, so the last error belongs to that call and not to a later
            // one.
            string errorMessage = NativeMethods.GetLastErrorMessage();

            NativeMethods.DpiAwareness previousAwareness = NativeMethods.GetAwarenessFromDpiAwarenessContext(requestedContext);
            actualAwareness = GetDpiAwareness();
            // Compares the awareness read back with the awareness of the requested context. A
            // mismatch is only logged, and the scope is still returned.
            if (actualAwareness != previousAwareness)
            {
                log.Warn(nameof(Activate), 1,
                    "errorMessage", errorMessage,
                    "requestedAwarness", previousAwareness,
                    "actualAwarness", actualAwareness);
            }

            log.Info(nameof(Activate), 1, "actualAwarness", actualAwareness, "changed", true);

            return new XDpiAware(caller, previousContext);
        }
        catch (Exception ex)
        {
            log.Exception(XLoggerLevel.Debug, nameof(Activate), ex);
            // Even after a failure a scope is returned, so using blocks still work. It restores
            // nothing.
            return new XDpiAware(caller, default);
        }
    }

    #region IDisposable

    /// <inheritdoc/>
    public void Dispose()
    {
        try
        {
            if (previousContext == null)
            {
                NativeMethods.DpiAwareness actualAwareness = GetDpiAwareness();
                log.StartMethod(
                    nameof(Dispose),
                    "caller", caller,
                    "actualAwarness", actualAwareness,
                    "Nothing to do", true);
                return;
            }

            // Restores the thread context that was replaced in Activate.
            _ = NativeMethods.SetThreadDpiAwarenessContext((NativeMethods.DpiAwarenessContext)previousContext);
            NativeMethods.DpiAwareness actualAwareness2 = GetDpiAwareness();
            log.StartMethod(
                nameof(Dispose),
                "caller", caller,
                "actualAwarness", actualAwareness2,
                "changed", true);
            // Cleared so that repeated Dispose calls do not restore again.
            previousContext = null;
        }
        catch (Exception ex)
        {
            log.Exception(nameof(Dispose), ex);
        }
    }

    #endregion
}
