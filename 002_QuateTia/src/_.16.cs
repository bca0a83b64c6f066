/*
 * Sealed class declaring two static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞆 {
   internal static 瞆 alk;
   internal static 瞆 all;
}
#pragma warning restore
