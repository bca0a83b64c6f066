/*
 * Sealed class declaring two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞪 {
   internal static 瞪 aqh;
   internal static 瞪 aqi;
}
#pragma warning restore
