/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砫 {
   internal static 砫 axt;
}
#pragma warning restore
