/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞧 {
   internal static 瞧 aqd;
}
#pragma warning restore
