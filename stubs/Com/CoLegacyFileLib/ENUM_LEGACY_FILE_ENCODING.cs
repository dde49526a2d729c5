// Stands in for CoLegacyFileLib.ENUM_LEGACY_FILE_ENCODING of the legacy file COM library: the text
// encoding a legacy file is written in. The callers spell the members in several schemes; names
// that mean the same encoding share one value.
namespace CoLegacyFileLib
{
    public enum ENUM_LEGACY_FILE_ENCODING
    {
        ASCII = 0,
        ENUM_LEGACY_FILE_ENCODING_ASCII = 0,

        /// <summary>The single-byte Western code page of the older programs.</summary>
        ENCODING_LEGACY = 1,
        ENUM_LEGACY_FILE_ENCODING_LATIN1 = 1,

        LFE_UTF_8 = 2,
        ENUM_LEGACY_FILE_ENCODING_UTF8 = 2,

        /// <summary>UTF-16, little endian, with a byte order mark.</summary>
        eLEGACY_FILE_ENCODING_UNICODE = 3,
        ENUM_LEGACY_FILE_ENCODING_UNICODE = 3
    }
}
