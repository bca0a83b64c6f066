/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 睺 {
   internal static 睺 ajq;
}
#pragma warning restore
