/*
 * Sealed class declaring two static fields, both of its own type.
 */
#pragma warning disable 8981
internal sealed class 矊 {
   internal static 矊 asf;
   internal static 矊 asg;
}
#pragma warning restore
