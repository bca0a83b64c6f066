/*
 * Sealed class with two static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矋 {
   internal static 矋 ash;
   internal static 矋 asi;
}
#pragma warning restore
