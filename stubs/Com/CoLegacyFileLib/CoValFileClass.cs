// Stands in for the CoValFileClass class of the legacy file COM library (CoLegacyFileLib), the
// creatable class behind the CoValFile coclass; the work is done in CoValFile.
namespace CoLegacyFileLib
{
    public class CoValFileClass : CoValFile
    {
    }
}
