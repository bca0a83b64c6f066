/*
 * Sealed class declaring a single static field of its own class type.
 */
#pragma warning disable 8981
internal sealed class 砃 {
   internal static 砃 avn;
}
#pragma warning restore
