/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砦 {
   internal static 砦 axo;
}
#pragma warning restore
