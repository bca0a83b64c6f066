/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矮 {
   internal static 矮 aug;
}
#pragma warning restore
