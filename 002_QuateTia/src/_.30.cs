/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞔 {
   internal static 瞔 anx;
}
#pragma warning restore
