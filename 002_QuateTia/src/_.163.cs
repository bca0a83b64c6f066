/*
 * Sealed class declaring five static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砙 {
   internal static 砙 awv;
   internal static 砙 aww;
   internal static 砙 awx;
   internal static 砙 awy;
   internal static 砙 awz;
}
#pragma warning restore
