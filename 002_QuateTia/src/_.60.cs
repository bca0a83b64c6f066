/*
 * Sealed class with one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞲 {
   internal static 瞲 arb;
}
#pragma warning restore
