/*
 * Sealed class declaring two static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 瞬 {
   internal static 瞬 aqn;
   internal static 瞬 aqo;
}
#pragma warning restore
