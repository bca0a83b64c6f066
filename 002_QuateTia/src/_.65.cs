/*
 * Sealed class declaring one static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 瞷 {
   internal static 瞷 arg;
}
#pragma warning restore
