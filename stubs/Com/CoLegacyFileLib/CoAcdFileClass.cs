// Stands in for the CoAcdFileClass class of the legacy file COM library (CoLegacyFileLib), the
// creatable class behind the CoAcdFile coclass; the work is done in CoAcdFile.
namespace CoLegacyFileLib
{
    public class CoAcdFileClass : CoAcdFile
    {
    }
}
