/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞰 {
   internal static 瞰 aqz;
}
#pragma warning restore
