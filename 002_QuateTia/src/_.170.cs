/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砠 {
   internal static 砠 axh;
}
#pragma warning restore
