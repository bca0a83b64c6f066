/*
 * Sealed class holding sixteen static fields, each typed as the class itself. None is assigned in
 * this file, so each reads null until it is set elsewhere.
 */
#pragma warning disable 8981
internal sealed class 瞁 {
   internal static 瞁 aki;
   internal static 瞁 akj;
   internal static 瞁 akk;
   internal static 瞁 akl;
   internal static 瞁 akm;
   internal static 瞁 akn;
   internal static 瞁 ako;
   internal static 瞁 akp;
   internal static 瞁 akq;
   internal static 瞁 akr;
   internal static 瞁 aks;
   internal static 瞁 akt;
   internal static 瞁 aku;
   internal static 瞁 akv;
   internal static 瞁 akw;
   internal static 瞁 akx;
}
#pragma warning restore
