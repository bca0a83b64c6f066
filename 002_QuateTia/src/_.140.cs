/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砂 {
   internal static 砂 avm;
}
#pragma warning restore
