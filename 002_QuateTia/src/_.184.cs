/*
 * Sealed class declaring two static fields, both of its own type.
 */
#pragma warning disable 8981
internal sealed class 砮 {
   internal static 砮 axw;
   internal static 砮 axx;
}
#pragma warning restore
