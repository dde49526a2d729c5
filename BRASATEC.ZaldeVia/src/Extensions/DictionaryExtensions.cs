/*
 * Gets a dictionary value by key and casts it to TValue; a missing key or wrong type throws.
 */
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia.Extensions
{
    public static class DictionaryExtensions
    {
        public static TValue Field<TValue>(this Dictionary<string, object> dictionary, string key)
        {
            return (TValue)dictionary[key];
        }
    }
}
