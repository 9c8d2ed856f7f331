/*
 * Counts the true flags in a sequence, so {true, false, true} gives 2.
 */
namespace PeldaNia.Client.Extensions
{
    public static class CollectionExtensions
    {
        public static int CountTrue(this IEnumerable<bool> flags) => flags.Count(c => c);
    }
}
