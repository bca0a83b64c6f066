/*
 * Sealed class with one static field typed as itself, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 砡 {
   internal static 砡 axi;
}
#pragma warning restore
