/*
 * Sealed class with a single static field typed as itself.
 */
#pragma warning disable 8981
internal sealed class 砜 {
   internal static 砜 axd;
}
#pragma warning restore
