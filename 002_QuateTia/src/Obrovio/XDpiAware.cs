/*
 * Switches the calling thread's DPI awareness for the length of a using block and restores it on
 * Dispose. Activate reads the thread's current awareness. If it already matches the request, or
 * any step throws, Activate returns an instance with no saved context, whose Dispose only logs.
 * Otherwise it sets the new thread context and keeps the old one, and Dispose restores it once,
 * then clears it so a repeat Dispose only logs.
 */
using System;

namespace Obrovio
{
    /// <summary>
    /// Allows performing a code in a per-monitor aware dpi or not.
    /// </summary>
    public sealed class XDpiAware : IDisposable
    {
        private static readonly XLogger Logger = new XLogger(nameof(XDpiAware), false);
        private readonly string caller;
        /// <summary>
        /// Context to restore on Dispose; null means nothing to restore.
        /// </summary>
        private NativeMethods.DpiAwarenessContext? previousContext;

        private XDpiAware(string caller, NativeMethods.DpiAwarenessContext? previousContext)
        {
            this.caller = caller;
            this.previousContext = previousContext;
        }

        /// <summary>
        /// Gets the awareness of the current process and thread
        /// </summary>
        /// <returns>Returns the awareness</returns>
        [CLSCompliant(false)]
        public static NativeMethods.DpiAwareness GetDpiAwareness()
        {
            try
            {
                // Any exception is logged at debug level and turned into DpiAwareness.Invalid
                // instead of being thrown.
                var context = NativeMethods.GetThreadDpiAwarenessContext();
                var currentAwareness = NativeMethods.GetAwarenessFromDpiAwarenessContext(context);
                return currentAwareness;
            }
            catch (Exception ex)
            {
                Logger.Exception(XLoggerLevel.Debug, nameof(GetDpiAwareness), ex);
                return NativeMethods.DpiAwareness.Invalid;
            }
        }

        /// <summary>
        /// Activates the per-monitor awareness versus (WinXp) System or PerMonitor
        /// </summary>
        /// <param name="caller">Name of the caller</param>
        /// <param name="perMonitorDpiAware">Indicates true to set per-monitor aware, false if not</param>
        /// <returns>Returns a IDispose that should be used in a using block</returns>
        public static IDisposable Activate(string caller, bool perMonitorDpiAware = true)
        {
            Logger.StartMethod(nameof(Activate), new object[] { nameof(caller), caller });
            try
            {
                // expectedContext is the context that gets set, while expectedAwareness is only
                // compared with the current awareness for the early return.
                var expectedContext = perMonitorDpiAware ? NativeMethods.DpiAwarenessContext.DpiAwarenessContextPerMonitorAware : NativeMethods.DpiAwarenessContext.DpiAwarenessContextSystemAware;
                var expectedAwareness = perMonitorDpiAware ? NativeMethods.DpiAwareness.PerMonitorAware : NativeMethods.DpiAwareness.Unaware;
                var actualAwareness = GetDpiAwareness();

                // Nothing to change
                if (actualAwareness == expectedAwareness)
                {
                    Logger.Info(nameof(Activate), 2, new object[] { "actualAwarness", actualAwareness, "Nothing to do", true });
                    return new XDpiAware(caller, null);
                }

                // SetThreadDpiAwarenessContext returns the thread's previous context, which the
                // returned instance restores. The error text is read straight after, so it belongs
                // to this call.
                var oldContext = NativeMethods.SetThreadDpiAwarenessContext(expectedContext);
                var errorMessage = NativeMethods.GetLastErrorMessage();
                var requestedAwareness = NativeMethods.GetAwarenessFromDpiAwarenessContext(expectedContext);

                actualAwareness = GetDpiAwareness();

                // A switch that did not take effect is only logged as a warning; the old context
                // is still kept for Dispose.
                if (actualAwareness != requestedAwareness)
                {
                    Logger.Warn(nameof(Activate), 1, new object[] { "errorMessage", errorMessage, "requestedAwarness", requestedAwareness, "actualAwarness", actualAwareness });
                }

                Logger.Info(nameof(Activate), 1, new object[] { "actualAwarness", actualAwareness, "changed", true });
                return new XDpiAware(caller, oldContext);
            }
            catch (Exception ex)
            {
                // PerMonitorDpiAware Requires 1703 and above but at runtime should meant nothing, something else should be wrong
                Logger.Exception(XLoggerLevel.Debug, nameof(Activate), ex);
                // The caller still gets a disposable for its using block, holding no context, so
                // Dispose changes nothing.
                return new XDpiAware(caller, null);
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            try
            {
                if (!previousContext.HasValue)
                {
                    var actualAwareness = GetDpiAwareness();
                    Logger.StartMethod(nameof(Dispose), new object[] { nameof(caller), caller, "actualAwarness", actualAwareness, "Nothing to do", true });

                    return;
                }

                // Restores the context saved by Activate, then clears it below so it is not
                // applied twice.
                NativeMethods.SetThreadDpiAwarenessContext(previousContext.Value);

                var awareness = GetDpiAwareness();
                Logger.StartMethod(nameof(Dispose), new object[] { nameof(caller), caller, "actualAwarness", awareness, "changed", true });

                previousContext = null;
            }
            catch (Exception ex)
            {
                Logger.Exception(nameof(Dispose), ex);
            }
        }
    }
}
