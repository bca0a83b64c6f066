/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矵 {
   internal static 矵 auv;
}
#pragma warning restore
