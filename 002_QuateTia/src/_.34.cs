/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞘 {
   internal static 瞘 aoj;
}
#pragma warning restore
