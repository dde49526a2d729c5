// Stands in for the WellaDex unlock interface (coclass interface CoBRASATECUnlockModule) through which
// the program unlocks the licensed Co*Lib engines with the UnlockA/UnlockB key handshake.
namespace WellaDex
{
    /// <summary>
    /// The key handshake of a licensed engine. Each step takes the key array by reference and
    /// returns true when the engine accepts it.
    /// </summary>
    public interface CoBRASATECUnlockModule
    {
        bool UnlockA(ref int[] psalKey);

        bool UnlockB(ref int[] psalKey);
    }
}
