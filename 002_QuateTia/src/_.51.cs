/*
 * Sealed class with one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 瞩 {
   internal static 瞩 aqg;
}
#pragma warning restore
