/*
 * Sealed class declaring a single static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞟 {
   internal static 瞟 aoq;
}
#pragma warning restore
