/*
 * Sealed class declaring four static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 睹 {
   internal static 睹 ajm;
   internal static 睹 ajn;
   internal static 睹 ajo;
   internal static 睹 ajp;
}
#pragma warning restore
