/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矀 {
   internal static 矀 arp;
}
#pragma warning restore
