/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矇 {
   internal static 矇 asb;
}
#pragma warning restore
