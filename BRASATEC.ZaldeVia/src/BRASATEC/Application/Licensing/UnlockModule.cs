using System;

namespace BRASATEC.Application.Licensing
{
    /// <summary>
    /// The client side of the UnlockA/UnlockB handshake with a licensed COM engine. The client
    /// sends an A key built from a fresh challenge and its primes, checks the engine's answer
    /// against the same primes, and answers with a B key. The licensed engines here refuse the
    /// handshake (shared/PLAN.md, Licences), so the callers end at their "could not be unlocked"
    /// message.
    /// </summary>
    public class UnlockModule
    {
        private const int KeyLength = 4;

        private static readonly Random s_oRandom = new Random();

        private int[,] m_aiPrimes = new int[3, KeyLength];
        private int[] m_aiChallenge;

        /// <summary>
        /// The 3 x 4 primes of the engine to unlock: row 0 builds the A key, row 1 and row 2 the
        /// answer the engine must give, row 2 and row 0 the B key.
        /// </summary>
        public void SetPrimes(int[,] aiPrimes)
        {
            if (aiPrimes == null || aiPrimes.GetLength(0) != 3 || aiPrimes.GetLength(1) != KeyLength)
                throw new ArgumentException("The unlock primes must be a 3 x 4 array.", "aiPrimes");
            m_aiPrimes = (int[,])aiPrimes.Clone();
            m_aiChallenge = null;
        }

        /// <summary>
        /// Replaces aiKey with the A key: the 4 challenge values followed by each challenge
        /// multiplied by its row-0 prime plus its row-1 prime.
        /// </summary>
        public void GenerateClientUnlockAKey(ref int[] aiKey)
        {
            m_aiChallenge = new int[KeyLength];
            lock (s_oRandom)
            {
                for (int i = 0; i < KeyLength; i++)
                    m_aiChallenge[i] = s_oRandom.Next(1, int.MaxValue);
            }

            aiKey = new int[2 * KeyLength];
            for (int i = 0; i < KeyLength; i++)
            {
                aiKey[i] = m_aiChallenge[i];
                aiKey[KeyLength + i] = unchecked(m_aiChallenge[i] * m_aiPrimes[0, i] + m_aiPrimes[1, i]);
            }
        }

        /// <summary>
        /// True when the engine's answer to the last A key holds, for each challenge value, the
        /// challenge multiplied by its row-1 prime plus its row-2 prime.
        /// </summary>
        public bool VerifyServerUnlockAKey(int[] aiKey)
        {
            if (m_aiChallenge == null || aiKey == null || aiKey.Length != KeyLength)
                return false;
            for (int i = 0; i < KeyLength; i++)
            {
                if (aiKey[i] != ExpectedAnswer(i))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces aiKey (the verified answer) with the B key: each answer value multiplied by its
        /// row-2 prime plus its row-0 prime, mixed with the challenge.
        /// </summary>
        public void GenerateClientUnlockBKey(ref int[] aiKey)
        {
            if (m_aiChallenge == null || aiKey == null || aiKey.Length != KeyLength)
                throw new InvalidOperationException("The B key needs a verified answer to an A key.");

            int[] aiB = new int[KeyLength];
            for (int i = 0; i < KeyLength; i++)
                aiB[i] = unchecked(aiKey[i] * m_aiPrimes[2, i] + m_aiPrimes[0, i]) ^ m_aiChallenge[i];
            aiKey = aiB;
        }

        private int ExpectedAnswer(int i)
        {
            return unchecked(m_aiChallenge[i] * m_aiPrimes[1, i] + m_aiPrimes[2, i]);
        }
    }
}
