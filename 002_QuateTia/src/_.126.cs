/*
 * Sealed class holding eight static fields, each typed as the class itself, none of them assigned
 * here.
 */
#pragma warning disable 8981
internal sealed class 矴 {
   internal static 矴 aun;
   internal static 矴 auo;
   internal static 矴 aup;
   internal static 矴 auq;
   internal static 矴 aur;
   internal static 矴 aus;
   internal static 矴 aut;
   internal static 矴 auu;
}
#pragma warning restore
