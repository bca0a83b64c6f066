/*
 * Sealed class with three static fields, each typed as the class itself.
 */
#pragma warning disable 8981
internal sealed class 砘 {
   internal static 砘 aws;
   internal static 砘 awt;
   internal static 砘 awu;
}
#pragma warning restore
