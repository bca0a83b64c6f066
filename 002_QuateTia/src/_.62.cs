/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞴 {
   internal static 瞴 ard;
}
#pragma warning restore
