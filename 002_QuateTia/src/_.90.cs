/*
 * Sealed class declaring two static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矐 {
   internal static 矐 asr;
   internal static 矐 ass;
}
#pragma warning restore
