/*
 * Sealed class with one static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 瞊 {
   internal static 瞊 amp;
}
#pragma warning restore
