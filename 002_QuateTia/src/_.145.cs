/*
 * Sealed class declaring one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砇 {
   internal static 砇 avr;
}
#pragma warning restore
