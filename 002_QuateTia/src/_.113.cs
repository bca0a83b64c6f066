/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矧 {
   internal static 矧 aty;
}
#pragma warning restore
