/*
 * Sealed class with one static field of its own type, invoked in XWebBrowser's constructor chain.
 */
#pragma warning disable 8981
internal sealed class 睾 {
   internal static 睾 ajv;
}
#pragma warning restore
