/*
 * Sealed class declaring two static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 砎 {
   internal static 砎 awd;
   internal static 砎 awe;
}
#pragma warning restore
