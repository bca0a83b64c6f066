/*
 * Sealed class with two static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 砥 {
   internal static 砥 axm;
   internal static 砥 axn;
}
#pragma warning restore
