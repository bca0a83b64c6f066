/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 瞓 {
   internal static 瞓 anw;
}
#pragma warning restore
