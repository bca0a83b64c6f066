/*
 * Sealed class declaring a single static field of its own type.
 */
#pragma warning disable 8981
internal sealed class 瞤 {
   internal static 瞤 apb;
}
#pragma warning restore
