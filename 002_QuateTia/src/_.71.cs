/*
 * Sealed class with one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 瞽 {
   internal static 瞽 arm;
}
#pragma warning restore
