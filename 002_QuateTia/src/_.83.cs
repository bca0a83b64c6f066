/*
 * Sealed class with two static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矉 {
   internal static 矉 asd;
   internal static 矉 ase;
}
#pragma warning restore
