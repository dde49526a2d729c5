/*
 * Wraps a CoCVATestDesigner object that tests a CVA design. The caller supplies attribute levels,
 * labels, design versions and design parameters through the pass-through methods, then calls
 * Start. Start runs the test and keeps the report text and the warnings for the Report and
 * Warnings properties.
 */
namespace BRASATEC.ZaldeVia
{
    using CoCBCDesign2Lib;
    using CoCVADesignLib;
    using System;

    public class CCVATestDesign : IAttInfoUser, IComProgressUser
    {
        private CoCVATestDesigner m_oCoCVATestDesign;
        private string m_strReport = "";
        private string m_strWarnings = "";

        public CCVATestDesign()
        {
            this.m_oCoCVATestDesign = new CoCVATestDesigner();
        }
        /// <summary>
        /// The finalizer only drops the reference to the designer object and releases nothing
        /// explicitly.
        /// </summary>
        ~CCVATestDesign()
        {
            this.m_oCoCVATestDesign = null;
        }


        public void Start(CoCBCDesign2Lib.IProgressWindow oProgress)
        {
            this.m_strReport = "";
            this.m_strWarnings = "";
            // The progress window is cast through object to the design library's IProgressWindow
            // interface. This cast works only if the runtime object implements that interface too.
            // Warnings are filled through the ref argument.
            this.m_strReport = this.m_oCoCVATestDesign.TestDesign((CoCVADesignLib.IProgressWindow)(object)oProgress, ref this.m_strWarnings);
            if (null != this.m_strReport)
            {
                // Each "\n" in the report becomes "\r\n", and a null report becomes an empty
                // string.
                this.m_strReport = this.m_strReport.Replace("\n", "\r\n");
            }
            else
            {
                this.m_strReport = "";
            }

        }


        /// <summary>
        /// Only the level counts reach the designer. The a-priori ranking argument is not passed
        /// on.
        /// </summary>
        public void SetAttributeInfo(ref int[] alNumLevs, EAprioriRanking.Enum[] aenumAPrioriRanking)
        {
            this.m_oCoCVATestDesign.SetAttributeInfo(ref alNumLevs);
        }

        public void SetAttributeLabels(ref string[] astrLabels)
        {
            this.m_oCoCVATestDesign.SetAttributeLabels(ref astrLabels);
        }

        public void SetLevelLabels(int lAtt, ref string[] astrLevelLabels)
        {
            this.m_oCoCVATestDesign.SetLevelLabels(lAtt, ref astrLevelLabels);
        }

        public string Report { get { return m_strReport; } }
        public string Warnings { get { return m_strWarnings; } }

        public void AddVersion(ref int[] alVersion)
        {
            this.m_oCoCVATestDesign.AddVersion(ref alVersion);
        }

        public void Reset()
        {
            this.m_oCoCVATestDesign.Reset();
        }

        /// <summary>
        /// Any task type other than pairwise or single is sent as pairwise, so the initial
        /// CTT_INVALID value never reaches the designer.
        /// </summary>
        public void SetDesignParameters(CCVADesignParams oParams, bool bIsImportedDesign)
        {
            ENUM_CVA_TASK_TYPE cvaTaskType = ENUM_CVA_TASK_TYPE.CTT_INVALID;

            if (oParams.TaskType == ECvaWebTaskType.Enum.PAIRWISE)
            {
                cvaTaskType = ENUM_CVA_TASK_TYPE.CTT_PAIRWISE;
            }
            else if (oParams.TaskType == ECvaWebTaskType.Enum.SINGLE)
            {
                cvaTaskType = ENUM_CVA_TASK_TYPE.CTT_SINGLE_CONCEPT;
            }
            else
            {
                cvaTaskType = ENUM_CVA_TASK_TYPE.CTT_PAIRWISE;
            }

            this.m_oCoCVATestDesign.SetDesignParameters(oParams.NumVersions, oParams.NumTasks, cvaTaskType, oParams.DesignSeed, bIsImportedDesign);
        }

        public void SetShowTwoWayFrequencies(bool bShow)
        {
            this.m_oCoCVATestDesign.SetShowTwoWayFrequencies(bShow);
        }
    }
}
