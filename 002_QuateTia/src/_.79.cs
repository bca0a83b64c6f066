/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矅 {
   internal static 矅 ary;
}
#pragma warning restore
