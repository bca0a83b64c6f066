/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矼 {
   internal static 矼 avd;
}
#pragma warning restore
