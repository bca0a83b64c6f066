/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砅 {
   internal static 砅 avp;
}
#pragma warning restore
