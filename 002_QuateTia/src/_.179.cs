/*
 * Sealed class with one static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 砩 {
   internal static 砩 axr;
}
#pragma warning restore
