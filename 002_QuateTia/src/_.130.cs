/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矸 {
   internal static 矸 auy;
}
#pragma warning restore
