/*
 * Sealed class with a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞝 {
   internal static 瞝 aoo;
}
#pragma warning restore
