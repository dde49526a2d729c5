// Stands in for CoLegacyFileLib.ENUM_LEGACY_FILE_ATT_CODING of the legacy file COM library: how an
// attribute is coded in a utility file. The callers spell the members in three schemes; names that
// mean the same coding share one value.
namespace CoLegacyFileLib
{
    public enum ENUM_LEGACY_FILE_ATT_CODING
    {
        /// <summary>Part-worth (effects coded) levels, one parameter a level.</summary>
        EFAC_SIMPLE = 0,
        enumEFFECTS = 0,
        ENUM_LEGACY_FILE_ATT_CODING_CATEGORICAL = 0,

        /// <summary>One linear parameter for the attribute.</summary>
        EFAC_LINEAR = 1,
        enumLINEAR = 1,
        ENUM_LEGACY_FILE_ATT_CODING_LINEAR = 1,

        /// <summary>Piecewise (price) function.</summary>
        EFAC_PIECEWISE = 2,
        ENUM_LEGACY_FILE_ATT_CODING_PIECEWISE_PRICE = 2,

        /// <summary>Left out of the estimation.</summary>
        EFAC_EXCLUDED = 3,

        /// <summary>One quadratic parameter for the attribute.</summary>
        ENUM_LEGACY_FILE_ATT_CODING_QUADRATIC = 4,

        /// <summary>One linear parameter whose levels do not include zero.</summary>
        enumLINEAR_NONZERO = 5
    }
}
