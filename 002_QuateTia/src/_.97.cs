/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矗 {
   internal static 矗 ate;
}
#pragma warning restore
