/*
 * Sealed class with a single static field of its own type.
 */
#pragma warning disable 8981
internal sealed class 瞙 {
   internal static 瞙 aok;
}
#pragma warning restore
