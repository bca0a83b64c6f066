/*
 * Sealed class holding twenty-four static fields, each typed as the class itself. None is assigned
 * in this file, so every one reads null until code elsewhere sets it.
 */
#pragma warning disable 8981
internal sealed class 瞈 {
   internal static 瞈 aln;
   internal static 瞈 alo;
   internal static 瞈 alp;
   internal static 瞈 alq;
   internal static 瞈 alr;
   internal static 瞈 als;
   internal static 瞈 alt;
   internal static 瞈 alu;
   internal static 瞈 alv;
   internal static 瞈 alw;
   internal static 瞈 alx;
   internal static 瞈 aly;
   internal static 瞈 alz;
   internal static 瞈 ama;
   internal static 瞈 amb;
   internal static 瞈 amc;
   internal static 瞈 amd;
   internal static 瞈 ame;
   internal static 瞈 amf;
   internal static 瞈 amg;
   internal static 瞈 amh;
   internal static 瞈 ami;
   internal static 瞈 amj;
   internal static 瞈 amk;
}
#pragma warning restore
