/*
 * Sealed class holding six static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞠 {
   internal static 瞠 aor;
   internal static 瞠 aos;
   internal static 瞠 aot;
   internal static 瞠 aou;
   internal static 瞠 aov;
   internal static 瞠 aow;
}
#pragma warning restore
