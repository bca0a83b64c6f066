/*
 * Sealed class declaring two static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矜 {
   internal static 矜 atj;
   internal static 矜 atk;
}
#pragma warning restore
