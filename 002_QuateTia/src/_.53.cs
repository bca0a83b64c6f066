/*
 * Sealed class with four static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞫 {
   internal static 瞫 aqj;
   internal static 瞫 aqk;
   internal static 瞫 aql;
   internal static 瞫 aqm;
}
#pragma warning restore
