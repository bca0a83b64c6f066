/*
 * Sealed class with a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矯 {
   internal static 矯 auh;
}
#pragma warning restore
