/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砤 {
   internal static 砤 axl;
}
#pragma warning restore
