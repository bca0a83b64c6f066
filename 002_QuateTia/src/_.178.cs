/*
 * Sealed class declaring one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 砨 {
   internal static 砨 axq;
}
#pragma warning restore
