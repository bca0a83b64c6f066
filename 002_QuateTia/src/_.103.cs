/*
 * Sealed class with one static field of its own type, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 矝 {
   internal static 矝 atl;
}
#pragma warning restore
