/*
 * Sealed class with one static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 矨 {
   internal static 矨 atz;
}
#pragma warning restore
