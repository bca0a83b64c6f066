/*
 * Sealed class with a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞿 {
   internal static 瞿 aro;
}
#pragma warning restore
