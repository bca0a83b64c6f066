/*
 * Sealed class declaring four static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞄 {
   internal static 瞄 ale;
   internal static 瞄 alf;
   internal static 瞄 alg;
   internal static 瞄 alh;
}
#pragma warning restore
