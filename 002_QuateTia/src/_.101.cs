/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矛 {
   internal static 矛 ati;
}
#pragma warning restore
