/*
 * Sealed class with one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 砭 {
   internal static 砭 axv;
}
#pragma warning restore
