// Stands in for the CoUtilityFileClass class of the legacy file COM library (CoLegacyFileLib), the
// creatable class behind the CoUtilityFile coclass; the work is done in CoUtilityFile.
namespace CoLegacyFileLib
{
    public class CoUtilityFileClass : CoUtilityFile
    {
    }
}
