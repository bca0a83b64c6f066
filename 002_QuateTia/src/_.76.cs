/*
 * Sealed class declaring a single static field typed as itself.
 */
#pragma warning disable 8981
internal sealed class 矂 {
   internal static 矂 arr;
}
#pragma warning restore
