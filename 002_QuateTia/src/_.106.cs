/*
 * Sealed class declaring one static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 矠 {
   internal static 矠 ato;
}
#pragma warning restore
