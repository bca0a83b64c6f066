/*
 * Sealed class holding eleven static fields typed as itself. Of these, only ajw is invoked, in
 * XWebBrowser's constructor, on the result of 睾.ajv.
 */
#pragma warning disable 8981
internal sealed class 睿 {
   internal static 睿 ajw;
   internal static 睿 ajx;
   internal static 睿 ajy;
   internal static 睿 ajz;
   internal static 睿 aka;
   internal static 睿 akb;
   internal static 睿 akc;
   internal static 睿 akd;
   internal static 睿 ake;
   internal static 睿 akf;
   internal static 睿 akg;
}
#pragma warning restore
