/*
 * Sealed class with four static fields of its own type. aoi is invoked in XWindowUtils to obtain a
 * WPF window's handle.
 */
#pragma warning disable 8981
internal sealed class 瞗 {
   internal static 瞗 aof;
   internal static 瞗 aog;
   internal static 瞗 aoh;
   internal static 瞗 aoi;
}
#pragma warning restore
