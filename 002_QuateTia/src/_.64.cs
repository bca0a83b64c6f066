/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞶 {
   internal static 瞶 arf;
}
#pragma warning restore
