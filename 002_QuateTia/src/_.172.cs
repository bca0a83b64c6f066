/*
 * Sealed class declaring a single static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 砢 {
   internal static 砢 axj;
}
#pragma warning restore
