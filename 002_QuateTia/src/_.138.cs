/*
 * Sealed class declaring three static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砀 {
   internal static 砀 avh;
   internal static 砀 avj;
   internal static 砀 avk;
}
#pragma warning restore
