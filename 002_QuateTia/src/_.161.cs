/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砗 {
   internal static 砗 awr;
}
#pragma warning restore
