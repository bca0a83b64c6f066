/*
 * Sealed class with one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砣 {
   internal static 砣 axk;
}
#pragma warning restore
