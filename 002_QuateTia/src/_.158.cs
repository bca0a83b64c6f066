/*
 * Sealed class declaring one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 研 {
   internal static 研 awn;
}
#pragma warning restore
