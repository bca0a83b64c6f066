/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞜 {
   internal static 瞜 aon;
}
#pragma warning restore
