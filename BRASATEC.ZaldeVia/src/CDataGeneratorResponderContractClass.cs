/*
 * Declares an empty internal abstract subclass of CDataGeneratorResponder with no members.
 */
namespace BRASATEC.ZaldeVia {
internal abstract class CDataGeneratorResponderContractClass : CDataGeneratorResponder {
}
}
