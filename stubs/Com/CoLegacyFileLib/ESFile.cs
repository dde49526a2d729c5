// Stands in for the ESFile constants module of the legacy file COM library (CoLegacyFileLib): the
// numeric file encoding and line feed codes, the same values as ENUM_LEGACY_FILE_ENCODING and
// ENUM_LEGACY_FILE_LINEFEED, which callers cast them to.
namespace CoLegacyFileLib
{
    public static class ESFile
    {
        public const int FILE_ENCODING_ASCII = (int)ENUM_LEGACY_FILE_ENCODING.ASCII;

        public const int LINEFEED_CRLF = (int)ENUM_LEGACY_FILE_LINEFEED.WINDOWS;
    }
}
