/*
 * Sealed class with one static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 矱 {
   internal static 矱 auj;
}
#pragma warning restore
