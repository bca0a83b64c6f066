/*
 * Sealed class with two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矓 {
   internal static 矓 asx;
   internal static 矓 asy;
}
#pragma warning restore
