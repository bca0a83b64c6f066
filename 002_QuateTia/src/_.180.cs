/*
 * Sealed class declaring one static field typed as itself, unassigned here.
 */
#pragma warning disable 8981
internal sealed class 砪 {
   internal static 砪 axs;
}
#pragma warning restore
