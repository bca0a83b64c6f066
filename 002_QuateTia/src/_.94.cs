/*
 * Sealed class declaring two static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 矔 {
   internal static 矔 asz;
   internal static 矔 ata;
}
#pragma warning restore
