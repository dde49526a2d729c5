using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Manages the exercise analysis template objects.
    /// </summary>
    public class CAnaManager : IAnaManager
    {
        /// <summary>
        /// The version number written first by Save. Load accepts only this version.
        /// </summary>
        private const Int32 m_lCurrentVersion = 1;

        private IExerciseAna[] m_aoExerciseAnas;

        IExerciseAna IAnaManager.ExerciseAnaById(Int32 lId)
        {
            return ExerciseAnaById(lId);
        }

        void IAnaManager.SetExerciseAnaById(Int32 lId, IExerciseAna oExerciseAna)
        {
            SetExerciseAnaById(lId, oExerciseAna);
        }

        #region Studyfile Methods - Public
        /// <summary>
        /// Load the object from a study file.
        /// </summary>
        /// <param name="oStudyFile"></param>
        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oAction = null;
            bool bAskUser = true;

            switch (lVersion)
            {
                case 1:
                    oAction = ReadStudyFileCurrentVersion;
                    bAskUser = false;
                    break;

                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // bAskUser is always false for the only version accepted, so the conversion prompt
            // never appears here. New older-version cases should leave it true.
            if (bAskUser && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            if (oAction != null)
            {
                oAction(oStudyFile);
            }
        }

        /// <summary>
        /// Save the object to a study file.
        /// </summary>
        /// <param name="oStudyFile"></param>
        public void Save(CStudyFile oStudyFile)
        {
            // The format is the version, then the count, then each template's own Save in order.
            // ReadStudyFileCurrentVersion reads them back in the same order.
            oStudyFile.Stream.WriteLine(m_lCurrentVersion);

            //write count
            oStudyFile.Stream.WriteLine(Count);

            //write objects
            for (int i = 0; i <= Count - 1; i++)
            {
                m_aoExerciseAnas[i].Save(oStudyFile);
            }
        }
        #endregion

        #region Studyfile Methods - Private
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            //read count
            Count = oStudyFile.Stream.ReadLineInt32();

            //resize
            if (Count > 0)
            {
                // The array always has at least one slot, even when Count is 0, matching the
                // constructor and RemoveAll.
                m_aoExerciseAnas = new IExerciseAna[Count];
            }
            else
            {
                m_aoExerciseAnas = new IExerciseAna[1];
            }
            //read objects
            for (int i = 0; i <= Count - 1; i++)
            {
                // The kind of template created depends on AnalysisType, so it must be set before
                // Load. If it matches no case, the factory returns null and Load throws.
                m_aoExerciseAnas[i] = FactoryExerciseAna();
                m_aoExerciseAnas[i].Load(oStudyFile);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The analysis type. (in CAnalysisType)
        /// </summary>
        public EAnalysisType.Enum AnalysisType { get; set; }

        /// <summary>
        /// Number of analysis templates in the manager.
        /// </summary>
        public int Count { get; private set; }
        #endregion

        #region Public Methods
        public IExerciseAna GetExerciseAna(int lIndex)
        {
            return m_aoExerciseAnas[lIndex];
        }
        public void SetExerciseAna(int lIndex, IExerciseAna value)
        {
            m_aoExerciseAnas[lIndex] = value;
        }

        /// <summary>
        /// Add the analysis object to the manager.
        /// </summary>
        /// <param name="oExercise"></param>
        public void Add(IExerciseAna oExercise)
        {
            // Adds the object at the end, at index Count.
            Insert(oExercise, Count);
        }

        /// <summary>
        /// Clone the manager and underlying objects.
        /// </summary>
        /// <returns></returns>
        public CAnaManager Clone()
        {
            var oClone = new CAnaManager();
            oClone.AnalysisType = AnalysisType;
            for (int i = 0; i <= Count - 1; i++)
            {
                oClone.Add(m_aoExerciseAnas[i].Clone());
            }
            return oClone;
        }

        /// <summary>
        /// Change password field names to user list field names.
        /// </summary>
        /// <param name="oStudyFile"></param>
        public void ConvertPwdFieldNames(CStudyFile oStudyFile)
        {
            for (int i = 0; i <= Count - 1; i++)
            {
                m_aoExerciseAnas[i].ConvertPwdFieldNames(oStudyFile);
            }
        }

        /// <summary>
        /// Returns the ExerciseAna object with the specified Id.  If no ExerciseAna object
        /// has the specified Id null is returned.
        /// </summary>
        /// <param name="lId"></param>
        /// <returns></returns>
        public IExerciseAna ExerciseAnaById(Int32 lId)
        {
            // The search is linear by ExerciseId, and the first match wins.
            IExerciseAna oExerciseAna = null;
            for (int i = 0; i <= Count - 1; i++)
            {
                if (m_aoExerciseAnas[i].ExerciseId == lId)
                {
                    return m_aoExerciseAnas[i];
                }
            }
            return oExerciseAna;
        }

        /// <summary>
        /// Insert an object to the specific location in the manager.
        /// </summary>
        /// <param name="oExerciseAna"></param>
        /// <param name="lIndex"></param>
        public void Insert(IExerciseAna oExerciseAna, int lIndex)
        {
            //increment count
            Count = Count + 1;

            //resize
            Array.Resize(ref m_aoExerciseAnas, Count);

            //move objects
            for (int i = Count - 1; i >= lIndex + 1; i--)
            {
                m_aoExerciseAnas[i] = m_aoExerciseAnas[i - 1];
            }

            //store object
            m_aoExerciseAnas[lIndex] = oExerciseAna;
        }

        /// <summary>
        /// Remove the analysis object at the index from the manager.
        /// </summary>
        /// <param name="lIndex"></param>
        public void Remove(int lIndex)
        {
            //move objects so removed one is at the end
            for (int i = lIndex; i <= Count - 2; i++)
            {
                m_aoExerciseAnas[i] = m_aoExerciseAnas[i + 1];
            }

            //decrement count
            Count = Count - 1;

            //resize
            if (Count > 0)
            {
                Array.Resize(ref m_aoExerciseAnas, Count);
            }
            else
            {
                // Keeps the rule that the backing array always has at least one slot.
                m_aoExerciseAnas = new IExerciseAna[1];
            }
        }

        /// <summary>
        /// Removes the ExerciseAna object that has the specified Id.
        /// </summary>
        /// <param name="lId"></param>
        public void RemoveById(Int32 lId)
        {
            for (int i = 0; i <= Count - 1; i++)
            {
                if (m_aoExerciseAnas[i].ExerciseId == lId)
                {
                    Remove(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Remove all analysis objects from the manager.
        /// </summary>
        public void RemoveAll()
        {
            Count = 0;
            m_aoExerciseAnas = new IExerciseAna[1];
        }

        /// <summary>
        /// Changes the ExerciseAna object to the specified Id.  If no ExerciseAna object has
        /// the specified Id the object is added.
        /// </summary>
        /// <param name="lId"></param>
        /// <param name="oExerciseAna"></param>
        public void SetExerciseAnaById(Int32 lId, IExerciseAna oExerciseAna)
        {
            for (int i = 0; i <= Count - 1; i++)
            {
                // Replaces the first template whose ExerciseId matches; if none matches, the
                // object is added at the end.
                if (m_aoExerciseAnas[i].ExerciseId == lId)
                {
                    m_aoExerciseAnas[i] = oExerciseAna;
                    return;
                }
            }
            Add(oExerciseAna);
        }
        #endregion

        #region Private Methods
        private IExerciseAna FactoryExerciseAna()
        {
            IExerciseAna oExerciseAna = null;
            switch (AnalysisType)
            {
                case EAnalysisType.Enum.MAXDIFF:
                    oExerciseAna = new CMaxDiffExerciseAna();
                    break;

                case EAnalysisType.Enum.ACBC:
                    oExerciseAna = new CAcbcExerciseAna();
                    break;

                case EAnalysisType.Enum.ACA:
                    oExerciseAna = new CAcaExerciseAna();
                    break;

                case EAnalysisType.Enum.CVA:
                    oExerciseAna = new CCvaExerciseAna();
                    break;

                case EAnalysisType.Enum.CBC:
                    oExerciseAna = new CCbcExerciseAna();
                    break;
            }

            return oExerciseAna;
        }
        #endregion

        #region Constructors and Destructors
        public CAnaManager()
        {
            AnalysisType = EAnalysisType.Enum.UNDEFINED;
            Count = 0;
            m_aoExerciseAnas = new IExerciseAna[1];
        }

        /// <summary>
        /// The finalizer only resets fields of the object itself and releases nothing outside it.
        /// </summary>
        ~CAnaManager()
        {
            RemoveAll();
        }
        #endregion
    }
}
