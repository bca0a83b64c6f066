/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矌 {
   internal static 矌 asj;
}
#pragma warning restore
