/*
 * Sealed class with one static field typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矬 {
   internal static 矬 aue;
}
#pragma warning restore
