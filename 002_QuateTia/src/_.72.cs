/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞾 {
   internal static 瞾 arn;
}
#pragma warning restore
