/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砝 {
   internal static 砝 axe;
}
#pragma warning restore
