/*
 * Sealed class with a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞸 {
   internal static 瞸 arh;
}
#pragma warning restore
