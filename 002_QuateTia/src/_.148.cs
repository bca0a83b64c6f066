/*
 * Sealed class with four static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砊 {
   internal static 砊 avu;
   internal static 砊 avv;
   internal static 砊 avw;
   internal static 砊 avx;
}
#pragma warning restore
