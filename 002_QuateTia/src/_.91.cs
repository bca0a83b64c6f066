/*
 * Sealed class with three static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 矑 {
   internal static 矑 ast;
   internal static 矑 asu;
   internal static 矑 asv;
}
#pragma warning restore
