/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矒 {
   internal static 矒 asw;
}
#pragma warning restore
