/*
 * Sealed class declaring two static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞋 {
   internal static 瞋 amq;
   internal static 瞋 amr;
}
#pragma warning restore
