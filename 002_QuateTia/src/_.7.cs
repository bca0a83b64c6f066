/*
 * Sealed class with a single static field of its own type.
 */
#pragma warning disable 8981
internal sealed class 睽 {
   internal static 睽 aju;
}
#pragma warning restore
