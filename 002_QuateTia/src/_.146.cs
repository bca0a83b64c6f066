/*
 * Sealed class with one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 砈 {
   internal static 砈 avs;
}
#pragma warning restore
