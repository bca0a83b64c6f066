/*
 * Sealed class declaring a single static field of its own type.
 */
#pragma warning disable 8981
internal sealed class 睼 {
   internal static 睼 ajt;
}
#pragma warning restore
