/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砛 {
   internal static 砛 axc;
}
#pragma warning restore
