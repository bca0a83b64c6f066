/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞱 {
   internal static 瞱 ara;
}
#pragma warning restore
