/*
 * Sealed class with one static field of its own type. XWebBrowser.DesignMode compares arj.Invoke()
 * with LicenseUsageMode.Designtime.
 */
#pragma warning disable 8981
internal sealed class 瞺 {
   internal static 瞺 arj;
}
#pragma warning restore
