/*
 * Sealed class with two static fields of its own type. ajj is invoked first in XWebBrowser's
 * constructor chain.
 */
#pragma warning disable 8981
internal sealed class 睷 {
   internal static 睷 ajj;
   internal static 睷 ajk;
}
#pragma warning restore
