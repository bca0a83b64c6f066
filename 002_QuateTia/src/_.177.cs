/*
 * Sealed class with a single static field of its own type, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砧 {
   internal static 砧 axp;
}
#pragma warning restore
