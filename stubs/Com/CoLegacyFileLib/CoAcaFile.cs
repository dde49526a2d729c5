// Stands in for the CoAcaFile coclass of the legacy file COM library (CoLegacyFileLib). The program
// only creates it in its install probe (the .aca attribute file is written by
// CAttributeManager.CreateACAFile), so it has no members.
namespace CoLegacyFileLib
{
    public class CoAcaFile
    {
    }
}
