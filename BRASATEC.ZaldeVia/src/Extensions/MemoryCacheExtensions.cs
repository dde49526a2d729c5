/*
 * Empties a MemoryCache by copying all of its keys into an array first and then removing each one,
 * so removal never runs while the cache itself is being enumerated.
 */
using System.Linq;
using System.Runtime.Caching;

namespace BRASATEC.ZaldeVia.Extensions
{
    public static class MemoryCacheExtensions
    {
        public static void Clear(this MemoryCache cache)
        {
            var cacheKeys = cache.Select(kvp => kvp.Key).ToArray();
            foreach (var cacheKey in cacheKeys) cache.Remove(cacheKey);
        }
    }
}
