/*
 * Sealed class with one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 砕 {
   internal static 砕 awo;
}
#pragma warning restore
