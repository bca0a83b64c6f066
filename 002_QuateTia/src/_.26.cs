/*
 * Sealed class declaring one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 瞐 {
   internal static 瞐 ans;
}
#pragma warning restore
