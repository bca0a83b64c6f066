/*
 * Sealed class with one static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 瞞 {
   internal static 瞞 aop;
}
#pragma warning restore
