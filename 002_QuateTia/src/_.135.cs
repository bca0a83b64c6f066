/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矽 {
   internal static 矽 ave;
}
#pragma warning restore
