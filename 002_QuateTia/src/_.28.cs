/*
 * Sealed class declaring a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞒 {
   internal static 瞒 anv;
}
#pragma warning restore
