/*
 * Sealed class declaring one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 短 {
   internal static 短 auf;
}
#pragma warning restore
