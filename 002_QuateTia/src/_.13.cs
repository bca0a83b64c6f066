/*
 * Sealed class with two static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞃 {
   internal static 瞃 alc;
   internal static 瞃 ald;
}
#pragma warning restore
