/*
 * Sealed class with one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矪 {
   internal static 矪 auc;
}
#pragma warning restore
