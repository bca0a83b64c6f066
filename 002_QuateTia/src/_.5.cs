/*
 * Sealed class with two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 睻 {
   internal static 睻 ajr;
   internal static 睻 ajs;
}
#pragma warning restore
