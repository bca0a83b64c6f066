/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 石 {
   internal static 石 aum;
}
#pragma warning restore
