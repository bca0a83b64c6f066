/*
 * Sealed class with a single static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矕 {
   internal static 矕 atb;
}
#pragma warning restore
