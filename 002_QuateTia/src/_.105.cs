/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矟 {
   internal static 矟 atn;
}
#pragma warning restore
