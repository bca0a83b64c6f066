/*
 * Sealed class with a single static field of its own type.
 */
#pragma warning disable 8981
internal sealed class 矍 {
   internal static 矍 ask;
}
#pragma warning restore
