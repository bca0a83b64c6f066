/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矤 {
   internal static 矤 att;
}
#pragma warning restore
