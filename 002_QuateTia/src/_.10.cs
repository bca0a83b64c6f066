/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞀 {
   internal static 瞀 akh;
}
#pragma warning restore
