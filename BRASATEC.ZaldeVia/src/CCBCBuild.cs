/*
 * Wraps the CoCBCBuildLib builder component, which the constructor creates and unlocks in a
 * two-stage key exchange before any other member can be used. Each other method forwards to that
 * component, filling in fixed options such as no rank ordering, dummy variable coding and no none
 * option. These methods also convert int counts to Int16 and numeric results to bool. The prep
 * methods turn a false result into an exception carrying the component's error text. AddRespondent
 * instead hands its result back to the caller.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CCBCBuild
    {
        /// <summary>
        /// Assigned only in the constructor, so an instance exists only after the unlock has
        /// succeeded.
        /// </summary>
        private CoCBCBuildLib.CBCBuild m_oCoCBCBuild;

        public void AddAttribute(string strLabel, CoCBCBuildLib.ENUM_CODING_METHOD enumCoding)
        {
            m_oCoCBCBuild.AddAttribute(strLabel, enumCoding, CoCBCBuildLib.ENUM_RANK_ORDERING.RO_NONE);
        }

        public void SetEngineInfo(CoCBCBuildLib.ENUM_ENGINE_SIGNATURE enumSignature, byte[] abytInfo)
        {
            // The task weight is reset to 1 on every call, before the engine info is passed on.
            m_oCoCBCBuild.SetTaskWeight(1);
            m_oCoCBCBuild.SetEngineInfo(enumSignature, abytInfo);
        }

        public void StartBuild(string strBuildFile)
        {
            m_oCoCBCBuild.SetVariableCoding(CoCBCBuildLib.ENUM_VARIABLE_CODING.VC_DUMMY);
            m_oCoCBCBuild.StartBuild(strBuildFile);
        }

        /// <summary>
        /// A false result surfaces the component's error text as an exception; otherwise the
        /// responses are discarded and null is returned.
        /// </summary>
        public object PrepRespondent(int lRespNum, int iNumTasks)
        {
            double[] Responses = null;
            string strError = "";
            // Convert.ToInt16 throws OverflowException for counts outside the Int16 range, e.g.
            // 40000, before the component is called.
            bool bReturn = Convert.ToBoolean(m_oCoCBCBuild.PrepRespondent(lRespNum, ref Responses, Convert.ToInt16(iNumTasks), ref strError));
            if (!bReturn)
            {
                throw new Exception(strError);
            }
            return null;
        }

        public void PrepTask(int iNumConcepts, int iNumAtts, double[] adConcepts, double[] adResponses)
        {
            string strError = "";
            if (!Convert.ToBoolean(m_oCoCBCBuild.PrepTask(Convert.ToInt16(iNumConcepts), Convert.ToInt16(iNumAtts), CoCBCBuildLib.ENUM_NONE_OPTION.NO_NONE, ref adConcepts, ref adResponses, CoCBCBuildLib.ENUM_DUAL_NONE_RESPONSE.DNR_NONE, ref strError)))
            {
                throw new Exception(strError);
            }
        }

        public bool AddRespondent(string strResults)
        {
            return Convert.ToBoolean(m_oCoCBCBuild.AddRespondent(ref strResults));
        }

        public void EndBuild()
        {
            int lValidAdded = 0;
            int lInvalidAdded = 0;
            // The valid and invalid respondent counts reported by the component are not used.
            m_oCoCBCBuild.EndBuild(ref lValidAdded, ref lInvalidAdded);
        }

        public CCBCBuild()
        {
            // *********************************************************************
            // Unlock the CBC Builder
            // *********************************************************************

            // Key array filled by the unlock module
            int[] aiPrimes = null;

            // Arrange primes in a 3x4 array
            int[,] aiPrimes3x4 = new int[3, 4];
            aiPrimes3x4[0, 0] = 0;
            aiPrimes3x4[0, 1] = 0;
            aiPrimes3x4[0, 2] = 0;
            aiPrimes3x4[0, 3] = 0;
            aiPrimes3x4[1, 0] = 0;
            aiPrimes3x4[1, 1] = 0;
            aiPrimes3x4[1, 2] = 0;
            aiPrimes3x4[1, 3] = 0;
            aiPrimes3x4[2, 0] = 0;
            aiPrimes3x4[2, 1] = 0;
            aiPrimes3x4[2, 2] = 0;
            aiPrimes3x4[2, 3] = 0;

            // Generate the client unlock A key
            BRASATEC.Application.Licensing.UnlockModule oUnlockModule = new BRASATEC.Application.Licensing.UnlockModule();
            // The primes must be set before the A key is generated, and the key is returned
            // through the ref array.
            oUnlockModule.SetPrimes(aiPrimes3x4);
            oUnlockModule.GenerateClientUnlockAKey(ref aiPrimes);

            // Create the CBC Builder Object for unlocking
            m_oCoCBCBuild = new CoCBCBuildLib.CBCBuild();

            // Unlock A
            if (((WellaDex.CoBRASATECUnlockModule)m_oCoCBCBuild).UnlockA(ref aiPrimes))
            {
                if (oUnlockModule.VerifyServerUnlockAKey(aiPrimes))
                {
                    // Unlock B
                    oUnlockModule.GenerateClientUnlockBKey(ref aiPrimes);
                    if (!((WellaDex.CoBRASATECUnlockModule)m_oCoCBCBuild).UnlockB(ref aiPrimes))
                    {
                        throw new Exception("The CBC Builder could not be unlocked.");
                    }
                }
                else
                {
                    throw new Exception("The CBC Builder could not be unlocked.");
                }
            }
            else
            {
                throw new Exception("The CBC Builder could not be unlocked.");
            }
        }

        ~CCBCBuild()
        {
            // Only the reference is cleared here; no explicit release call is made on the
            // component.
            m_oCoCBCBuild = null;
        }
    }
}
