/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞢 {
   internal static 瞢 aoz;
}
#pragma warning restore
