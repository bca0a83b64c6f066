/*
 * Sealed class with one static field of its own type, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 码 {
   internal static 码 avl;
}
#pragma warning restore
