/*
 * Sealed class with three static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砍 {
   internal static 砍 awa;
   internal static 砍 awb;
   internal static 砍 awc;
}
#pragma warning restore
