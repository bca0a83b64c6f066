/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 睸 {
   internal static 睸 ajl;
}
#pragma warning restore
