// Stands in for CoLegacyFileLib.ENUM_LEGACY_FILE_LINEFEED of the legacy file COM library: the line
// end a legacy file is written with. Names that mean the same line end share one value.
namespace CoLegacyFileLib
{
    public enum ENUM_LEGACY_FILE_LINEFEED
    {
        /// <summary>CR LF.</summary>
        WINDOWS = 0,
        LLF_WINDOWS = 0,
        eLEGACY_FILE_LINEFEED_DOS = 0,
        ENUM_LEGACY_FILE_LINEFEED_WINDOWS = 0,
        ENUM_LEGACY_FILE_LINEFEED_CRLF = 0,

        /// <summary>CR alone.</summary>
        CR = 1,
        ENUM_LEGACY_FILE_LINEFEED_CR = 1,

        /// <summary>LF alone.</summary>
        LF = 2,
        ENUM_LEGACY_FILE_LINEFEED_LF = 2
    }
}
