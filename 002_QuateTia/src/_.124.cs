/*
 * Sealed class declaring two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矲 {
   internal static 矲 auk;
   internal static 矲 aul;
}
#pragma warning restore
