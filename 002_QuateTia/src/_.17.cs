/*
 * Sealed class with one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞇 {
   internal static 瞇 alm;
}
#pragma warning restore
