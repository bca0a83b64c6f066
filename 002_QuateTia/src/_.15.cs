/*
 * Sealed class with two static fields, both typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 瞅 {
   internal static 瞅 ali;
   internal static 瞅 alj;
}
#pragma warning restore
