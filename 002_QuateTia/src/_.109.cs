/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矣 {
   internal static 矣 ats;
}
#pragma warning restore
