/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砉 {
   internal static 砉 avt;
}
#pragma warning restore
