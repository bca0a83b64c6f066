/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砑 {
   internal static 砑 awi;
}
#pragma warning restore
