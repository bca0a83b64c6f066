/*
 * Sealed class declaring a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砒 {
   internal static 砒 awj;
}
#pragma warning restore
