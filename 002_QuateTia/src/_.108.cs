/*
 * Sealed class with two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矢 {
   internal static 矢 atq;
   internal static 矢 atr;
}
#pragma warning restore
