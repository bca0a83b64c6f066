/*
 * Sealed class declaring one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 矘 {
   internal static 矘 atf;
}
#pragma warning restore
