/*
 * Sealed class with a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矶 {
   internal static 矶 auw;
}
#pragma warning restore
