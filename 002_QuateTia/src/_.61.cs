/*
 * Sealed class declaring one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 瞳 {
   internal static 瞳 arc;
}
#pragma warning restore
