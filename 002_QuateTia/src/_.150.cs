/*
 * Sealed class declaring a single static field of its own type.
 */
#pragma warning disable 8981
internal sealed class 砌 {
   internal static 砌 avz;
}
#pragma warning restore
