/*
 * Sealed class declaring three static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 矄 {
   internal static 矄 arv;
   internal static 矄 arw;
   internal static 矄 arx;
}
#pragma warning restore
