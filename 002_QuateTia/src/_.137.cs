/*
 * Sealed class with one static field typed as the class itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矿 {
   internal static 矿 avg;
}
#pragma warning restore
