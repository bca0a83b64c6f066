/*
 * Sealed class with one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矹 {
   internal static 矹 auz;
}
#pragma warning restore
