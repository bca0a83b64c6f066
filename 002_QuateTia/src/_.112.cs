/*
 * Sealed class with three static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矦 {
   internal static 矦 atv;
   internal static 矦 atw;
   internal static 矦 atx;
}
#pragma warning restore
