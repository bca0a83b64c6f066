/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞣 {
   internal static 瞣 apa;
}
#pragma warning restore
