/*
 * Sealed class with three static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞥 {
   internal static 瞥 apc;
   internal static 瞥 apd;
   internal static 瞥 ape;
}
#pragma warning restore
