/*
 * Sealed class with one static field of its own type, not assigned here.
 */
#pragma warning disable 8981
internal sealed class 砞 {
   internal static 砞 axf;
}
#pragma warning restore
