/*
 * Sealed class declaring a single static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矺 {
   internal static 矺 ava;
}
#pragma warning restore
