/*
 * Sealed class with two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砏 {
   internal static 砏 awf;
   internal static 砏 awg;
}
#pragma warning restore
