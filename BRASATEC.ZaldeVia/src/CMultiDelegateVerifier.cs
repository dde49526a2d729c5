using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Runs verifiers in order and stops at the first one that returns false. Item1 carries that
    /// verifier's message.
    /// </summary>
    class CMultiDelegateVerifier
    {
        public Tuple<string, bool> LastResult { get; private set; }
        public Func<Tuple<string, bool>>[] Verifiers { get; private set; }
        private int m_iCurrentVerifier;
        public CMultiDelegateVerifier(params Func<Tuple<string, bool>>[] verifiers)
        {
            Verifiers = verifiers;
            Reset();
        }

        /// <summary>
        /// Resets before swapping, so a new set always starts from the first verifier.
        /// </summary>
        public void SetNewVerifiers(params Func<Tuple<string, bool>>[] verifiers)
        {
            Reset();
            Verifiers = verifiers;
        }

        // Executes all verifiers and returns result
        public bool VerifyAll()
        {
            while (VerifyNext()) ;

            // With no verifiers LastResult stays null, so this returns false.
            return LastResult != null && LastResult.Item2;
        }

        // Executes next verifier on queue.  Returns false if there are no verifiers left (no execution)
        public bool VerifyNext()
        {
            if (m_iCurrentVerifier == Verifiers.Length)
            {
                return false;
            }

            // After a failure, no further verifier runs and the stored failure is returned again.
            if (LastResult == null || LastResult.Item2)  // No result yet or last result returned true (verified) so continue
            {
                LastResult = Verifiers[m_iCurrentVerifier++]();
            }

            return LastResult.Item2;
        }

        public void Reset()
        {
            LastResult = null;
            m_iCurrentVerifier = 0;
        }
    }
}
