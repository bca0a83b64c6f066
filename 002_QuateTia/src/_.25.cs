/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞏 {
   internal static 瞏 anr;
}
#pragma warning restore
