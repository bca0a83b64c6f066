/*
 * Sealed class declaring two static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 矩 {
   internal static 矩 aua;
   internal static 矩 aub;
}
#pragma warning restore
