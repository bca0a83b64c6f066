/*
 * Sealed class declaring a single static field typed as itself.
 */
#pragma warning disable 8981
internal sealed class 矾 {
   internal static 矾 avf;
}
#pragma warning restore
