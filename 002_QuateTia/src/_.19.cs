/*
 * Sealed class with four static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞉 {
   internal static 瞉 aml;
   internal static 瞉 amm;
   internal static 瞉 amn;
   internal static 瞉 amo;
}
#pragma warning restore
