/*
 * Contract for starting work against a progress window from CoCBCDesign2Lib.
 */
using CoCBCDesign2Lib;

namespace BRASATEC.ZaldeVia
{
    public interface IComProgressUser
    {
        void Start(IProgressWindow oProgress);
    }
}
