/*
 * Sealed class declaring two static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 瞨 {
   internal static 瞨 aqe;
   internal static 瞨 aqf;
}
#pragma warning restore
