/*
 * Sealed class declaring a single static field typed as itself.
 */
#pragma warning disable 8981
internal sealed class 矈 {
   internal static 矈 asc;
}
#pragma warning restore
