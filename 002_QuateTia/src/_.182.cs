/*
 * Sealed class declaring a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砬 {
   internal static 砬 axu;
}
#pragma warning restore
