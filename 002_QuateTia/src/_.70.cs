/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞼 {
   internal static 瞼 arl;
}
#pragma warning restore
