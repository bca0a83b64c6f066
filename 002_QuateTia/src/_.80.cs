/*
 * Sealed class declaring two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矆 {
   internal static 矆 arz;
   internal static 矆 asa;
}
#pragma warning restore
