/*
 * Sealed class with one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矡 {
   internal static 矡 atp;
}
#pragma warning restore
