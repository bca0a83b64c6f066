/*
 * Sealed class with one static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 矚 {
   internal static 矚 ath;
}
#pragma warning restore
