/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞹 {
   internal static 瞹 ari;
}
#pragma warning restore
