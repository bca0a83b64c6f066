/*
 * Sealed class with a single static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矙 {
   internal static 矙 atg;
}
#pragma warning restore
