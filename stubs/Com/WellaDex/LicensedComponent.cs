// Stands in for the licence side of the licensed Co*Lib engines (CBC HB, CBC latent class, CBC
// design and build, CVA OLS and monotone regression, ACA OLS). Like a licence server that knows no
// key, it refuses both steps of the unlock handshake, and a locked engine does no work.
using System;

namespace WellaDex
{
    /// <summary>
    /// Base of every licensed engine stand-in. No key is accepted, so the engine stays locked and
    /// each of its operations throws the error of a locked component.
    /// </summary>
    public abstract class LicensedComponent : CoBRASATECUnlockModule
    {
        /// <summary>
        /// The display name used in the refusal message, e.g. "CBC HB engine".
        /// </summary>
        protected abstract string ComponentName { get; }

        /// <summary>
        /// Step A of the handshake. No licence key is known here, so the key is refused and left
        /// as it was.
        /// </summary>
        public bool UnlockA(ref int[] psalKey)
        {
            return false;
        }

        /// <summary>
        /// Step B is refused as well, so the engine never leaves the locked state.
        /// </summary>
        public bool UnlockB(ref int[] psalKey)
        {
            return false;
        }

        /// <summary>
        /// The error every operation of a locked engine throws.
        /// </summary>
        protected InvalidOperationException Locked()
        {
            return new InvalidOperationException("The " + ComponentName + " is a licensed component and has not been unlocked.");
        }
    }
}
