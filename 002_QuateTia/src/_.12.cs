/*
 * Sealed class with four static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞂 {
   internal static 瞂 aky;
   internal static 瞂 akz;
   internal static 瞂 ala;
   internal static 瞂 alb;
}
#pragma warning restore
