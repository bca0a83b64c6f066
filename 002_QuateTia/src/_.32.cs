/*
 * Sealed class declaring two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞖 {
   internal static 瞖 aod;
   internal static 瞖 aoe;
}
#pragma warning restore
