/*
 * Sealed class holding twenty-four static fields, each typed as the class itself. Nothing in this
 * file assigns them, so each reads null until code elsewhere sets a value.
 */
#pragma warning disable 8981
internal sealed class 瞦 {
   internal static 瞦 apf;
   internal static 瞦 apg;
   internal static 瞦 aph;
   internal static 瞦 api;
   internal static 瞦 apj;
   internal static 瞦 apk;
   internal static 瞦 apl;
   internal static 瞦 apm;
   internal static 瞦 apn;
   internal static 瞦 apo;
   internal static 瞦 app;
   internal static 瞦 apq;
   internal static 瞦 apr;
   internal static 瞦 aps;
   internal static 瞦 apt;
   internal static 瞦 apu;
   internal static 瞦 apv;
   internal static 瞦 apw;
   internal static 瞦 apx;
   internal static 瞦 apy;
   internal static 瞦 apz;
   internal static 瞦 aqa;
   internal static 瞦 aqb;
   internal static 瞦 aqc;
}
#pragma warning restore
