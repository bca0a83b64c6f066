/*
 * Sealed class declaring a single static field of its own type.
 */
#pragma warning disable 8981
internal sealed class 矫 {
   internal static 矫 aud;
}
#pragma warning restore
