/*
 * Sealed class declaring two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞎 {
   internal static 瞎 anp;
   internal static 瞎 anq;
}
#pragma warning restore
