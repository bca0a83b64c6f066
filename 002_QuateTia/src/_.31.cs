/*
 * Sealed class with five static fields of its own type. XWindowUtils invokes aob before its
 * thread-attach fallback and aoc afterwards.
 */
#pragma warning disable 8981
internal sealed class 瞕 {
   internal static 瞕 any;
   internal static 瞕 anz;
   internal static 瞕 aoa;
   internal static 瞕 aob;
   internal static 瞕 aoc;
}
#pragma warning restore
