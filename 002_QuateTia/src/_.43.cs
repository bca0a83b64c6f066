/*
 * Sealed class with two static fields, both of its own type.
 */
#pragma warning disable 8981
internal sealed class 瞡 {
   internal static 瞡 aox;
   internal static 瞡 aoy;
}
#pragma warning restore
