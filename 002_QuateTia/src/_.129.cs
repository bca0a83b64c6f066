/*
 * Sealed class declaring one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 矷 {
   internal static 矷 aux;
}
#pragma warning restore
