/*
 * Sealed class declaring a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 知 {
   internal static 知 atu;
}
#pragma warning restore
