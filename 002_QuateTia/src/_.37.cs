/*
 * Sealed class with one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 瞛 {
   internal static 瞛 aom;
}
#pragma warning restore
