/*
 * Sealed class holding twenty-one static fields, each typed as the class itself. No field is
 * assigned in this file, so each stays null until it is set elsewhere.
 */
#pragma warning disable 8981
internal sealed class 瞍 {
   internal static 瞍 amt;
   internal static 瞍 amu;
   internal static 瞍 amv;
   internal static 瞍 amw;
   internal static 瞍 amx;
   internal static 瞍 amy;
   internal static 瞍 amz;
   internal static 瞍 ana;
   internal static 瞍 anb;
   internal static 瞍 anc;
   internal static 瞍 ane;
   internal static 瞍 anf;
   internal static 瞍 ang;
   internal static 瞍 anh;
   internal static 瞍 ani;
   internal static 瞍 anj;
   internal static 瞍 ank;
   internal static 瞍 anl;
   internal static 瞍 anm;
   internal static 瞍 ann;
   internal static 瞍 ano;
}
#pragma warning restore
