/*
 * Sealed class declaring two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 矖 {
   internal static 矖 atc;
   internal static 矖 atd;
}
#pragma warning restore
