/*
 * Sealed class declaring a single static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砟 {
   internal static 砟 axg;
}
#pragma warning restore
