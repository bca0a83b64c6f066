/*
 * Sealed class with two static fields, both of its own type.
 */
#pragma warning disable 8981
internal sealed class 砖 {
   internal static 砖 awp;
   internal static 砖 awq;
}
#pragma warning restore
