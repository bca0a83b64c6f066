/*
 * Sealed class with two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砚 {
   internal static 砚 axa;
   internal static 砚 axb;
}
#pragma warning restore
