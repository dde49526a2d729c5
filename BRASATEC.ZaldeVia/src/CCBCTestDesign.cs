using System;
using CoCBCDesign2Lib;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Wraps the CBC design tester of the CBC design COM library, a licensed component unlocked
    /// like the CBC designer (CCBCDesigner). Feed it the attributes, the design's parameters, the
    /// test options and the versions of the design file, then run it in the progress window
    /// (Start) and read Report and Warnings.
    /// </summary>
    public class CCBCTestDesign : IAttInfoUser, IComProgressUser
    {
        private CBCTestDesign2 m_oCoCBCTestDesign;
        private string m_strReport = "";
        private string m_strWarnings = "";

        public CCBCTestDesign()
        {
            int[] aKey = null;
            // Unlock primes (placeholders), as for the CBC designer.
            int[,] aPrimes = new int[3, 4];

            BRASATEC.Application.Licensing.UnlockModule oUnlock = new BRASATEC.Application.Licensing.UnlockModule();
            oUnlock.SetPrimes(aPrimes);
            oUnlock.GenerateClientUnlockAKey(ref aKey);

            m_oCoCBCTestDesign = new CBCTestDesign2();
            WellaDex.CoBRASATECUnlockModule oTestDesignUnlock = (WellaDex.CoBRASATECUnlockModule)(object)m_oCoCBCTestDesign;
            if (!oTestDesignUnlock.UnlockA(ref aKey) || !oUnlock.VerifyServerUnlockAKey(aKey))
            {
                throw new Exception("The CBC Test Designer could not be unlocked.");
            }
            oUnlock.GenerateClientUnlockBKey(ref aKey);
            if (!oTestDesignUnlock.UnlockB(ref aKey))
            {
                throw new Exception("The CBC Test Designer could not be unlocked.");
            }
        }

        public string Report { get { return m_strReport; } }

        public string Warnings { get { return m_strWarnings; } }

        /// <summary>
        /// Runs the test. The tester returns its report with bare LF line breaks, which are turned
        /// into CRLF; a null report becomes an empty string.
        /// </summary>
        public void Start(IProgressWindow oProgress)
        {
            m_strReport = "";
            m_strWarnings = "";
            m_strReport = m_oCoCBCTestDesign.TestDesign(oProgress, ref m_strWarnings) ?? "";
            m_strReport = m_strReport.Replace("\n", "\r\n");
            m_strWarnings = m_strWarnings ?? "";
        }

        public void Reset()
        {
            m_oCoCBCTestDesign.Reset();
        }

        /// <summary>
        /// Only the level counts reach the tester; the a priori rankings are not used.
        /// </summary>
        public void SetAttributeInfo(ref int[] alNumLevs, EAprioriRanking.Enum[] aenumAPrioriRanking)
        {
            m_oCoCBCTestDesign.SetAttributeInfo(ref alNumLevs);
        }

        public void SetAttributeLabels(ref string[] astrLabels)
        {
            m_oCoCBCTestDesign.SetAttributeLabels(ref astrLabels);
        }

        public void SetLevelLabels(int lAtt, ref string[] astrLevelLabels)
        {
            m_oCoCBCTestDesign.SetLevelLabels(lAtt, ref astrLevelLabels);
        }

        public void SetDesignParameters(int lNumVersions, int lNumTasks, int lNumConceptsPerTask, ETaskGenerationMethod.Enum enumGenMethod,
            int lDesignSeed, bool bIsImportedDesign)
        {
            ENUM_TASK_GEN_METHOD enumTask = ENUM_TASK_GEN_METHOD.TGM_INVALID;
            if (enumGenMethod == ETaskGenerationMethod.Enum.COMPLETE_ENUMERATION)
            {
                enumTask = ENUM_TASK_GEN_METHOD.TGM_COMPLETE_ENUMERATION;
            }
            else if (enumGenMethod == ETaskGenerationMethod.Enum.SHORTCUT)
            {
                enumTask = ENUM_TASK_GEN_METHOD.TGM_SHORTCUT;
            }
            else if (enumGenMethod == ETaskGenerationMethod.Enum.RANDOM)
            {
                enumTask = ENUM_TASK_GEN_METHOD.TGM_RANDOM;
            }
            else if (enumGenMethod == ETaskGenerationMethod.Enum.BALANCED_OVERLAP)
            {
                enumTask = ENUM_TASK_GEN_METHOD.TGM_BALANCED_OVERLAP;
            }
            m_oCoCBCTestDesign.SetDesignParameters(lNumVersions, lNumTasks, lNumConceptsPerTask, enumTask, lDesignSeed, bIsImportedDesign);
        }

        public void SetShowJointFrequencies(bool bShow)
        {
            m_oCoCBCTestDesign.SetShowJointFrequencies(bShow);
        }

        /// <summary>
        /// The advanced test simulates lNumResps respondents; lPercentNone of them choose the none
        /// option when the exercise has one.
        /// </summary>
        public void ShowAdvancedTest(bool bAdvancedTest, int lNumResps, ENoneAlternative.Enum enumNoneOption, int lPercentNone, bool bTestComputedUtility)
        {
            bool bNoneOption = enumNoneOption != ENoneAlternative.Enum.DO_NOT_INCLUDE && enumNoneOption != ENoneAlternative.Enum.UNDEFINED;
            m_oCoCBCTestDesign.SetAdvancedTest(bAdvancedTest, lNumResps, bNoneOption, bNoneOption ? lPercentNone : 0, bTestComputedUtility);
        }

        /// <summary>
        /// Passes the effects to estimate, leaving out pairs of attributes the design no longer has.
        /// </summary>
        public void SetEffects(int lNumAtts, CEffects oEffects)
        {
            foreach (var oEffect in oEffects)
            {
                if (oEffect.Key < lNumAtts && oEffect.Value < lNumAtts)
                {
                    m_oCoCBCTestDesign.AddEffect(oEffect.Key, oEffect.Value);
                }
            }
        }

        public void AddVersion(ref int[] alVersion)
        {
            m_oCoCBCTestDesign.AddVersion(ref alVersion);
        }
    }
}
