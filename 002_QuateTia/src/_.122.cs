/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矰 {
   internal static 矰 aui;
}
#pragma warning restore
