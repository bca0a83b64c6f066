/*
 * Sealed class declaring four static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矎 {
   internal static 矎 asl;
   internal static 矎 asm;
   internal static 矎 asn;
   internal static 矎 aso;
}
#pragma warning restore
