/*
 * Sealed class with two static fields, both of its own type.
 */
#pragma warning disable 8981
internal sealed class 矻 {
   internal static 矻 avb;
   internal static 矻 avc;
}
#pragma warning restore
