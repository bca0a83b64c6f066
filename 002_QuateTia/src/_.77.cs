/*
 * Sealed class with three static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矃 {
   internal static 矃 ars;
   internal static 矃 art;
   internal static 矃 aru;
}
#pragma warning restore
