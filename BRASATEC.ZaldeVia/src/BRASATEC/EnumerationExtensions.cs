using System;
using BRASATEC.ZaldeVia;

namespace BRASATEC
{
    /// <summary>
    /// Display texts of enum values, for callers that name the enum type explicitly.
    /// </summary>
    public static class EnumerationExtensions
    {
        /// <summary>
        /// The text of the value's [Description] attribute; the member name when it has none.
        /// </summary>
        public static string ToDescription<T>(T enumValue) where T : struct
        {
            return ((Enum)(object)enumValue).ToDescription();
        }
    }
}
