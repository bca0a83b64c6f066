/*
 * Sealed class with a single static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞭 {
   internal static 瞭 aqp;
}
#pragma warning restore
