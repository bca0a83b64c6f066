/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞻 {
   internal static 瞻 ark;
}
#pragma warning restore
