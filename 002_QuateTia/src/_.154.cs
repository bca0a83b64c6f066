/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砐 {
   internal static 砐 awh;
}
#pragma warning restore
