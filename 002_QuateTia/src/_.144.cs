/*
 * Sealed class with a single static field of its own type.
 */
#pragma warning disable 8981
internal sealed class 砆 {
   internal static 砆 avq;
}
#pragma warning restore
