/*
 * Sealed class with two static fields, both of its own type.
 */
#pragma warning disable 8981
internal sealed class 矏 {
   internal static 矏 asp;
   internal static 矏 asq;
}
#pragma warning restore
