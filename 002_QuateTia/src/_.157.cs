/*
 * Sealed class with three static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砓 {
   internal static 砓 awk;
   internal static 砓 awl;
   internal static 砓 awm;
}
#pragma warning restore
