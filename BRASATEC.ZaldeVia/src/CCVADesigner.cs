using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Makes the versions of a CVA exercise's design from its attributes, prohibitions, null
    /// levels and design parameters (number of versions and tasks, task type, throwing out obvious
    /// tasks), drawing the tasks as CCVADesignerPreview does from the design seed, so one seed
    /// always gives the same design.
    /// </summary>
    public class CCVADesigner : CCVADesignerPreview
    {
        /// <summary>The version of this designer, written into the design files it makes.</summary>
        private const int DesignerVersion = 1;

        private readonly List<int[]> m_oVersions = new List<int[]>();

        public CCVADesigner(CCvaExercise oExercise)
            : base(new Random(oExercise.DesignParams.DesignSeed))
        {
            CAttributeManager oAttMgr = oExercise.AttManager;
            oAttMgr.PopulateAttInfoUser(this);
            for (int p = 0; p < oAttMgr.ProhibitionManager.Count; p++)
            {
                CProhibition oProhibition = oAttMgr.ProhibitionManager[p];
                int[] alConceptLevs = oProhibition.ToLongArray().ToArray();
                AddProhibition(oProhibition.GetNumAtts(), oProhibition.GetNumConcepts(), ref alConceptLevs);
            }
            if (oAttMgr.ProhibitionManager.UseNullLevels)
            {
                int[] alNull = oAttMgr.GetNullAttLevs().ToArray();
                AddNullLevelProhibitions(oAttMgr.ProhibitionManager.MinNullLevels, oAttMgr.ProhibitionManager.MaxNullLevels, ref alNull);
            }

            for (int v = 0; v < oExercise.DesignParams.NumVersions; v++)
            {
                var oVersion = new List<int>();
                for (int t = 0; t < oExercise.DesignParams.NumTasks; t++)
                {
                    int[] alTask = null;
                    CreateTask(oExercise.DesignParams.TaskType, oExercise.DesignParams.ThrowOutObviousTasks, ref alTask);
                    oVersion.AddRange(alTask);
                }
                m_oVersions.Add(oVersion.ToArray());
            }
        }

        /// <summary>
        /// The version's level numbers, task by task, concept by concept, attribute by attribute.
        /// </summary>
        public void GetVersion(int lVersion, ref int[] alVersion)
        {
            alVersion = (int[])m_oVersions[lVersion].Clone();
        }

        public int GetDesignerVersion()
        {
            return DesignerVersion;
        }
    }
}
