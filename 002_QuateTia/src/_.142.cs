/*
 * Sealed class with one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砄 {
   internal static 砄 avo;
}
#pragma warning restore
