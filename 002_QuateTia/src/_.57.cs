/*
 * Sealed class with four static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 瞯 {
   internal static 瞯 aqv;
   internal static 瞯 aqw;
   internal static 瞯 aqx;
   internal static 瞯 aqy;
}
#pragma warning restore
