/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砋 {
   internal static 砋 avy;
}
#pragma warning restore
