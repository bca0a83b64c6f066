/*
 * Sealed class with two static fields, each of its own type.
 */
#pragma warning disable 8981
internal sealed class 瞑 {
   internal static 瞑 ant;
   internal static 瞑 anu;
}
#pragma warning restore
