/*
 * Sealed class with a single static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞌 {
   internal static 瞌 ams;
}
#pragma warning restore
