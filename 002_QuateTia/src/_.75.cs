/*
 * Sealed class with one static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 矁 {
   internal static 矁 arq;
}
#pragma warning restore
