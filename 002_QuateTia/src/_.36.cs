/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞚 {
   internal static 瞚 aol;
}
#pragma warning restore
