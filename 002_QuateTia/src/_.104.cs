/*
 * Sealed class declaring a single static field typed as itself.
 */
#pragma warning disable 8981
internal sealed class 矞 {
   internal static 矞 atm;
}
#pragma warning restore
