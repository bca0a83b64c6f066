/*
 * Sealed class declaring five static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞮 {
   internal static 瞮 aqq;
   internal static 瞮 aqr;
   internal static 瞮 aqs;
   internal static 瞮 aqt;
   internal static 瞮 aqu;
}
#pragma warning restore
