/*
 * Sealed class declaring a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞵 {
   internal static 瞵 are;
}
#pragma warning restore
