/*
 * Holds the full definition of one MaxDiff exercise in a study: question texts, layout strings,
 * the item list it draws from, its design parameters, print settings and the optional
 * dual-response anchored scaling question. It writes and reads itself as a versioned line-based
 * study file through Save and Load, and also through .NET serialization, and Clone copies it
 * deeply. StudyVerify checks it against the study and licence, GetQstObject turns it into the
 * object tree the survey runtime consumes, and the language-file methods export and import its
 * texts under ids built from its Name. List-manager event messages come in through
 * DoesMessageInvalidate, HandleQueryMessage and HandleActionMessage, which keep DesignParams and
 * the matching analysis exercise's DirectLogic aligned with the list. Several paths reach shared
 * state through CGlobalVariables.Singleton rather than through parameters, so they depend on the
 * current global study and its registered listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BRASATEC.Analysis.CBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Serializable exercise model; its field set appears in four places (Save,
    /// ReadStudyFileCurrentVersion, GetObjectData with the deserializing constructor, and Clone),
    /// so adding a property means updating each of them in step.
    /// </summary>
    [Serializable]
    public class CMaxDiffExercise : StorableModel<CMaxDiffExercise>, IExercise, ICloneable, IPrintStudy, ITranslatable, IDataOwner, ISerializable
    {
        /// <summary>
        /// Save writes this value as the first line. Load reads a file whose first line equals it
        /// with ReadStudyFileCurrentVersion and no conversion prompt; the older values 1 to 3 go
        /// through their own readers after ShouldConvert, and any other value throws.
        /// </summary>
        private const int CurrentVersion = 4;

        public string Name { get; set; }
        /// <summary>
        /// Backing field for ExerciseId; Load, Initialize, the design-file suffix and the analysis
        /// lookups use it directly, so it and the property always hold the same value.
        /// </summary>
        private int m_lExerciseId;
        public int ExerciseId
        {
            get
            {
                return m_lExerciseId;
            }
            set
            {
                m_lExerciseId = value;
            }
        }

        #region IExercise Members

        /// <summary>
        /// Explicit interface members forward to the public properties so callers typed as
        /// IExercise see the same id and name.
        /// </summary>
        int IExercise.ExerciseId
        {
            get
            {
                return ExerciseId;
            }
        }

        string IExercise.Name
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Key made of the fixed text "MXD" and the id, e.g. an ExerciseId of 5 gives "MXD5".
        /// </summary>
        public string ExerciseKey
        {
            get { return "MXD" + ExerciseId; }
        }

        /// <summary>
        /// Fixed type tag; every instance reports MXD regardless of its settings.
        /// </summary>
        public EExerciseType.Enum AnalysisType
        {
            get { return EExerciseType.Enum.MXD; }
        }
        /// <summary>
        /// Appended to the study path and name to locate the design file, e.g. exercise id 2 with
        /// design id 7 gives "_MXD2_7.cgi". StudyVerify and GetQstObject build the same path from
        /// it, so changing the format changes which file both look for.
        /// </summary>
        public string DesignFileNameSuffix
        {
            get
            {
                return "_MXD" + m_lExerciseId + "_" + DesignParams.DesignId + ".cgi";
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Texts shown on each task; StudyVerify checks their scripts, GetQstObject sends them to
        /// the runtime and the language-file methods translate them.
        /// </summary>
        public CFormattedText Header1Text { get; set; }
        public CFormattedText Header2Text { get; set; }
        public CFormattedText FooterText { get; set; }
        public CFormattedText BestText { get; set; }
        public CFormattedText WorstText { get; set; }
        public CFormattedText ItemsHeaderText { get; set; }

        /// <summary>
        /// MaxDiffStyle picks the task layout number in GetQstObject; MaxDiffResponseType decides
        /// which of BestText and WorstText are verified, exported and printed.
        /// </summary>
        public EMaxdiffStyles.Enum MaxDiffStyle { get; set; }
        public EMaxdiffResponses.Enum MaxDiffResponseType { get; set; }

        /// <summary>
        /// Raw styling strings passed to the runtime; an empty string means the setting is left out
        /// of GetQstObject, except for the alternating colours, which are always sent.
        /// </summary>
        public string AltColor1 { get; set; }
        public string AltColor2 { get; set; }
        public string BestBGColor { get; set; }
        public string WorstBGColor { get; set; }
        public string QuestWidth { get; set; }
        public string ItemsColWidth { get; set; }
        public string TaskBorder { get; set; }
        public string TaskWidth { get; set; }
        public string CellPadding { get; set; }
        public EAlign.Enum TaskAlign { get; set; }
        public CFormattedText ItemFormat { get; set; }
        /// <summary>
        /// Name of the list whose members are the exercise items; empty means no list. The list
        /// handlers match it case-insensitively, and HandleDeleteLists resets it to empty.
        /// </summary>
        public string ListName { get; set; }
        /// <summary>
        /// Design settings; NumItems -1 is printed and reported as undefined, and HandleDeleteLists
        /// sets it back to -1.
        /// </summary>
        public CMaxDiffDesignParams DesignParams { get; set; }
        
        /// <summary>
        /// Checkbox state for the printed study report: ExercisePS gates the whole section and the
        /// other three gate the design settings, item and prohibition parts.
        /// </summary>
        public CPrintSettings DesignSettingsPS { get; set; }
        public string ErrorText { get; set; }
        public CPrintSettings ExercisePS { get; set; }
        public CPrintSettings ItemsPS { get; set; }
        public CPrintSettings ProhibitionsPS { get; set; }

        /// <summary>
        /// When UseIndirectScaling is set, a follow-up question with IndirectQuestionText and the
        /// IndirectResponses is added; response keys 1, 2 and 3 are the All, Some and None answers
        /// in printing and translation.
        /// </summary>
        public bool UseIndirectScaling { get; set; }
        public CFormattedText IndirectQuestionText { get; set; }
        public CFormattedText ResponsesFormatting { get; set; }
        public List<KeyValuePair<int, string>> IndirectResponses { get; set; }

        #endregion

        /// <summary>
        /// Builds a fresh analysis object for this exercise, copying the id and mapping the
        /// response type onto the HB, latent class and logit settings alike.
        /// </summary>
        public IExerciseAna CreateExerciseAna()
        {
            var exerciseAna = new CMaxDiffExerciseAna();

            exerciseAna.ExerciseId = ExerciseId;
            // Reads UseIndirectScaling from the exercise the study's MaxDiffManager returns for
            // this id, not from this instance, so the value comes from the registered exercise
            // with the same id.
            exerciseAna.UseIndirectInAnalysis =
                CGlobalVariables.Singleton.Study.MaxDiffManager.ExerciseById(this.m_lExerciseId).UseIndirectScaling;

            // Only BEST_ONLY maps to BestOnly; every other response type, including
            // BEST_AND_WORST, builds as BestWorst.
            BestWorstBuildOptions buildType = (MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_ONLY) ? BestWorstBuildOptions.BestOnly : BestWorstBuildOptions.BestWorst;
            exerciseAna.HBSettings.BestWorstTaskType = buildType;
            exerciseAna.LatentClassSettings.BestWorstTaskType = buildType;
            exerciseAna.LogitSettings.BestWorstTaskType = buildType;

            return exerciseAna;
        }

        #region IExercise Members
        bool IExercise.IsLicenseExceeded(ref bool bError, ref string strError)
        {
            return IsLicenseExceeded(ref bError, ref strError);
        }
        #endregion

        /// <summary>
        /// Returns true without examining the settings or analysis, so no exercise is refused here.
        /// </summary>
        public bool VerifyForAnalysis(EAnalysisSettings.Enum enumSettings, IExerciseAna oExerciseAna, ref string strError)
        {
            return true;
        }

        /// <summary>
        /// For the TEXT print method only, adds one exercise node with three children in the fixed
        /// order Design Settings, Items, Prohibitions. SetTreeViewNodes reads them back in that
        /// same order, so the two must change together.
        /// </summary>
        public void GetTreeViewNodes(System.Collections.ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                CCheckTreeViewNode oCheckExNode = ExercisePS.GetCheckTreeViewNode();
                oCheckExNode.Name = Name;
                colTreeViewNodes.Add(oCheckExNode);

                CCheckTreeViewNode oCheckDesignSettingsNode = DesignSettingsPS.GetCheckTreeViewNode();
                oCheckDesignSettingsNode.Name = "Design Settings";
                oCheckExNode.Children.Add(oCheckDesignSettingsNode);

                CCheckTreeViewNode oCheckItemsNode = ItemsPS.GetCheckTreeViewNode();
                oCheckItemsNode.Name = "Items";
                oCheckExNode.Children.Add(oCheckItemsNode);

                CCheckTreeViewNode oCheckProhibitionsNode = ProhibitionsPS.GetCheckTreeViewNode();
                oCheckProhibitionsNode.Name = "Prohibitions";
                oCheckExNode.Children.Add(oCheckProhibitionsNode);
            }
        }

        /// <summary>
        /// Writes the exercise section of the printed study report; each of the three parts is
        /// written only when its own print setting is checked.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
        {
            // Filled in only when the list is predefined, so item labels can be printed; it stays
            // null for other list types and labels print empty.
            CPredefinedList cPredefinedList = null;
            int lItem1 = 0;
            int lItem2 = 0;

            // Skips the whole exercise when its checkbox is clear, unless the caller forces
            // output.
            if (ExercisePS.Checked == false && bForce == false)
            {
                return;
            }

            oFile.Header2("" + Name + " Exercise");

            // Looks the list up through the registered CListManager listener; a ListName that
            // matches no list yields null, which prints as "Undefined" below.
            IList cList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetListByName(ListName);

            if (DesignSettingsPS.Checked)
            {
                oFile.Label2("Question Style");
                // Response types other than these two print the label with no value under it.
                switch (MaxDiffResponseType)
                {
                    case EMaxdiffResponses.Enum.BEST_AND_WORST:
                        oFile.WriteLine("Best and Worst");
                        break;
                    case EMaxdiffResponses.Enum.BEST_ONLY:
                        oFile.WriteLine("Best Only");
                        break;
                }

                oFile.Label2("Number of Items");
                // Item count comes from the predefined list itself when there is one; otherwise
                // from DesignParams.NumItems, with -1 printed as "Undefined".
                if (cList == null)
                {
                    oFile.ErrorText("Undefined");
                    oFile.WriteLine("");
                }
                else if (cList.ListType == EListType.Enum.PREDEFINED)
                {
                    cPredefinedList = (CPredefinedList)cList;
                    oFile.WriteLine(cPredefinedList.Count.ToString());
                }
                else if (this.DesignParams.NumItems == -1)
                {
                    oFile.ErrorText("Undefined");
                    oFile.WriteLine("");
                }
                else
                {
                    oFile.WriteLine(this.DesignParams.NumItems.ToString());
                }

                oFile.Label2("Number of Items per Set (Question)");
                oFile.WriteLine(this.DesignParams.NumItemsPerSet.ToString());

                oFile.Label2("Number of Sets (Questions) per Respondent");

                // The set count is not stored on this object; the MaxDiffManager computes it from
                // the exercise id.
                CMaxDiffManager oMDManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
                oFile.WriteLine(oMDManager.GetNumSetsById(this.m_lExerciseId).ToString());

                oFile.Label2("Number of Versions");
                oFile.WriteLine(this.DesignParams.NumVersions.ToString());
                oFile.Label2("Number of Iterations");
                oFile.WriteLine(this.DesignParams.NumIterations.ToString());

                oFile.Label2("Design Seed");
                oFile.WriteLine(this.DesignParams.DesignSeed.ToString());
                oFile.Label2("Allow Individual Designs Lacking Connectivity");
                oFile.WriteLine(this.DesignParams.AllowLackingConnectivity ? "YES" : "NO");

                if (UseIndirectScaling)
                {
                    oFile.Label2("Dual-Response Anchored Scaling Text");
                    oFile.WriteLine(IndirectQuestionText.Text);
                    oFile.WriteLine();
                    oFile.Label2("Dual-Response Anchored Scaling Responses");
                    // Responses print in list order, so the constructor defaults come out None,
                    // Some, All; a key outside 1 to 3 is skipped.
                    foreach (KeyValuePair<int, string> pair in IndirectResponses)
                    {
                        switch (pair.Key)
                        {
                            default:
                                break;
                            case 1:
                                oFile.WriteLine("All Text: " + pair.Value);
                                break;
                            case 2:
                                oFile.WriteLine("Some Text: " + pair.Value);
                                break;
                            case 3:
                                oFile.WriteLine("None Text: " + pair.Value);
                                break;
                        }
                    }
                }
            }

            if (ItemsPS.Checked)
            {
                oFile.Label1("Items");

                if (cList == null)
                {
                    oFile.ErrorText("Undefined");
                    oFile.WriteLine("");
                }
                else
                {

                    // The list prints itself; the PS_LIST_QUESTION_VIEW key is added to the shared
                    // settings only for this call and removed right after so the caller's
                    // dictionary returns to its earlier contents. Hashtable.Add throws if the key
                    // is already present.
                    IPrintStudy print_item = (IPrintStudy)cList;

                    dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
                    print_item.PrintToFile(oFile, dictSettings, true);
                    dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);

                }
            }

            // Prohibitions are read from a copy through ProhibitionsClone; nothing prints when
            // there are none.
            if (ProhibitionsPS.Checked)
            {
                CMaxDiffProhibitions cPs;
                cPs = DesignParams.ProhibitionsClone;

                if (cPs.Count > 0)
                {
                    oFile.Label1("Prohibitions");
                    if (cList.ListType == EListType.Enum.PREDEFINED)
                    {
                        cPredefinedList = (CPredefinedList)cList;
                    }

                    // Each prohibition is a pair of zero-based item indices printed one-based with
                    // their labels, e.g. the pair (0, 4) prints "1", the label of item 0, "5", the
                    // label of item 4.
                    for (int i = 0; i < cPs.Count; i++)
                    {
                        cPs.GetProhibition(i, out lItem1, out lItem2);
                        oFile.WriteText(((int)(lItem1 + 1)).ToString());
                        oFile.TabbedText(cPredefinedList != null ? cPredefinedList[(int)lItem1].Label : "");
                        oFile.WriteText(((int)(lItem2 + 1)).ToString());
                        oFile.TabbedText(cPredefinedList != null ? cPredefinedList[(int)lItem2].Label : "");
                        oFile.WriteLine("");
                    }
                }
            }
        }

        /// <summary>
        /// Restores print checkbox states from the tree built by GetTreeViewNodes, consuming nodes
        /// from the front of the collection and of the exercise node's children. It removes what it
        /// reads, so the next owner finds its own node at index 0; the result is true when any
        /// SetCheckTreeViewNode call returned true.
        /// </summary>
        public bool SetTreeViewNodes(System.Collections.ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bFlag = false;
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                CCheckTreeViewNode oCheckExNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);
                bFlag |= ExercisePS.SetCheckTreeViewNode(oCheckExNode);

                CCheckTreeViewNode oChildCheckNode = (CCheckTreeViewNode)oCheckExNode.Children[0];
                oCheckExNode.Children.RemoveAt(0);
                bFlag |= DesignSettingsPS.SetCheckTreeViewNode(oChildCheckNode);

                oChildCheckNode = (CCheckTreeViewNode)oCheckExNode.Children[0];
                oCheckExNode.Children.RemoveAt(0);
                bFlag |= ItemsPS.SetCheckTreeViewNode(oChildCheckNode);

                oChildCheckNode = (CCheckTreeViewNode)oCheckExNode.Children[0];
                oCheckExNode.Children.RemoveAt(0);
                bFlag |= ProhibitionsPS.SetCheckTreeViewNode(oChildCheckNode);
            }

            return bFlag;
        }

        #region StorableModel methods

        /// <summary>
        /// Loads an exercise from a file.
        /// </summary>
        /// <param name="oStudyFile"></param>
        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of the exercise block is its format version; it picks which reader
            // consumes the rest of the block.
            int nVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loadDelegate;
            var promptForConvert = true;

            switch (nVersion)
            {
                case CurrentVersion:
                    loadDelegate = ReadStudyFileCurrentVersion;
                    promptForConvert = false;
                    break;
                case 3:
                    loadDelegate = ReadStudyFileVersion3;
                    break;
                case 2:
                    loadDelegate = ReadStudyFileVersion2;
                    break;
                case 1:
                    loadDelegate = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Older versions are read only after the study file agrees to convert; refusing throws
            // StudyConversionCancelException and the fields stay untouched.
            if (promptForConvert && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");
            
            loadDelegate(oStudyFile);
        }

        /// <summary>
        /// Saves an exercise to a file.
        /// </summary>
        /// <param name="oStudyFile"></param>
        public override void Save(CStudyFile oStudyFile)
        {
            // Field order here defines the current format and must match
            // ReadStudyFileCurrentVersion line for line, since the reader has no field names to
            // resync on.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Name);
            oStudyFile.Stream.WriteLine(m_lExerciseId);

            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            FooterText.Save(oStudyFile);
            BestText.Save(oStudyFile);
            WorstText.Save(oStudyFile);
            ItemsHeaderText.Save(oStudyFile);
            oStudyFile.Stream.WriteLine((int)MaxDiffStyle);
            oStudyFile.Stream.WriteLine(AltColor1);
            oStudyFile.Stream.WriteLine(AltColor2);
            oStudyFile.Stream.WriteLine(BestBGColor);
            oStudyFile.Stream.WriteLine(WorstBGColor);
            oStudyFile.Stream.WriteLine(QuestWidth);
            oStudyFile.Stream.WriteLine(TaskWidth);
            oStudyFile.Stream.WriteLine(ItemsColWidth);
            oStudyFile.Stream.WriteLine(TaskBorder);
            oStudyFile.Stream.WriteLine(CellPadding);
            oStudyFile.Stream.WriteLine((int)TaskAlign);
            ItemFormat.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(ListName);
            DesignParams.Save(oStudyFile);
            oStudyFile.Stream.WriteLine((int)MaxDiffResponseType);
            oStudyFile.Stream.WriteLine(ErrorText);
            ExercisePS.Save(oStudyFile);
            DesignSettingsPS.Save(oStudyFile);
            ItemsPS.Save(oStudyFile);
            ProhibitionsPS.Save(oStudyFile);
            IndirectQuestionText.Save(oStudyFile);
            // The responses are written as a count followed by key and value lines per pair, so
            // the reader knows how many pairs to read.
            oStudyFile.Stream.WriteLine(IndirectResponses.Count);

            foreach (KeyValuePair<int, string> pair in IndirectResponses)
            {
                oStudyFile.Stream.WriteLine(pair.Key);
                oStudyFile.Stream.WriteLine(pair.Value);
            }
            oStudyFile.Stream.WriteLine(UseIndirectScaling);
            ResponsesFormatting.Save(oStudyFile);
        }

        /// <summary>
        /// Reads the format Save writes, in the same order; a mismatch shifts every later field.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Name = oStudyFile.Stream.ReadLine();
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            BestText.Load(oStudyFile);
            WorstText.Load(oStudyFile);
            ItemsHeaderText.Load(oStudyFile);
            MaxDiffStyle = (EMaxdiffStyles.Enum)oStudyFile.Stream.ReadLineInt32();
            AltColor1 = oStudyFile.Stream.ReadLine();
            AltColor2 = oStudyFile.Stream.ReadLine();
            BestBGColor = oStudyFile.Stream.ReadLine();
            WorstBGColor = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            TaskWidth = oStudyFile.Stream.ReadLine();
            ItemsColWidth = oStudyFile.Stream.ReadLine();
            TaskBorder = oStudyFile.Stream.ReadLine();
            CellPadding = oStudyFile.Stream.ReadLine();
            TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            ItemFormat.Load(oStudyFile);
            ListName = oStudyFile.Stream.ReadLine();
            DesignParams.Load(oStudyFile);
            MaxDiffResponseType = (EMaxdiffResponses.Enum)oStudyFile.Stream.ReadLineInt32();
            ErrorText = oStudyFile.Stream.ReadLine();
            ExercisePS.Load(oStudyFile);
            DesignSettingsPS.Load(oStudyFile);
            ItemsPS.Load(oStudyFile);
            ProhibitionsPS.Load(oStudyFile);
            IndirectQuestionText.Load(oStudyFile);
            // Cleared first so the constructor's default responses do not stay alongside the ones
            // read from the file.
            IndirectResponses.Clear();
            int lSize = oStudyFile.Stream.ReadLineInt32();
            for (int n = 0; n < lSize; n++)
            {
                IndirectResponses.Add(new KeyValuePair<int, string>(oStudyFile.Stream.ReadLineInt32(), oStudyFile.Stream.ReadLine()));
            }
            UseIndirectScaling = oStudyFile.Stream.ReadLineBoolean();
            ResponsesFormatting.Load(oStudyFile);
        }

        /// <summary>
        /// Version 3 matches the current format up to the print settings; the indirect scaling
        /// fields are not read and keep whatever values the object already held.
        /// </summary>
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            Name = oStudyFile.Stream.ReadLine();
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            BestText.Load(oStudyFile);
            WorstText.Load(oStudyFile);
            ItemsHeaderText.Load(oStudyFile);
            MaxDiffStyle = (EMaxdiffStyles.Enum)oStudyFile.Stream.ReadLineInt32();
            AltColor1 = oStudyFile.Stream.ReadLine();
            AltColor2 = oStudyFile.Stream.ReadLine();
            BestBGColor = oStudyFile.Stream.ReadLine();
            WorstBGColor = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            TaskWidth = oStudyFile.Stream.ReadLine();
            ItemsColWidth = oStudyFile.Stream.ReadLine();
            TaskBorder = oStudyFile.Stream.ReadLine();
            CellPadding = oStudyFile.Stream.ReadLine();
            TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            ItemFormat.Load(oStudyFile);
            ListName = oStudyFile.Stream.ReadLine();
            DesignParams.Load(oStudyFile);
            MaxDiffResponseType = (EMaxdiffResponses.Enum)oStudyFile.Stream.ReadLineInt32();
            ErrorText = oStudyFile.Stream.ReadLine();
            ExercisePS.Load(oStudyFile);
            DesignSettingsPS.Load(oStudyFile);
            ItemsPS.Load(oStudyFile);
            ProhibitionsPS.Load(oStudyFile);
        }

        /// <summary>
        /// Loads a version 1 exercise from a file.
        /// </summary>
        /// <param name="oStudyFile"></param>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Version 1 has no print settings. The nine values after MaxDiffStyle are read only to
            // advance the stream, so the styling and alignment properties keep their existing
            // values.
            Name = oStudyFile.Stream.ReadLine();
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            BestText.Load(oStudyFile);
            WorstText.Load(oStudyFile);
            ItemsHeaderText.Load(oStudyFile);
            MaxDiffStyle = (EMaxdiffStyles.Enum)oStudyFile.Stream.ReadLineInt32();
            // Eight string lines, eight integer lines and one boolean line are discarded here, in
            // that exact order.
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineBoolean();
            ItemFormat.Load(oStudyFile);
            ListName = oStudyFile.Stream.ReadLine();
            DesignParams.Load(oStudyFile);
            MaxDiffResponseType = (EMaxdiffResponses.Enum)oStudyFile.Stream.ReadLineInt32();
            ErrorText = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Version 2 is version 1 plus the four print settings at the end; the indirect scaling
        /// fields are not read.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            Name = oStudyFile.Stream.ReadLine();
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            BestText.Load(oStudyFile);
            WorstText.Load(oStudyFile);
            ItemsHeaderText.Load(oStudyFile);
            MaxDiffStyle = (EMaxdiffStyles.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineBoolean();
            ItemFormat.Load(oStudyFile);
            ListName = oStudyFile.Stream.ReadLine();
            DesignParams.Load(oStudyFile);
            MaxDiffResponseType = (EMaxdiffResponses.Enum)oStudyFile.Stream.ReadLineInt32();
            ErrorText = oStudyFile.Stream.ReadLine();
            ExercisePS.Load(oStudyFile);
            DesignSettingsPS.Load(oStudyFile);
            ItemsPS.Load(oStudyFile);
            ProhibitionsPS.Load(oStudyFile);
        }

        #endregion

        /// <summary>
        /// Adds warnings and errors for this exercise to oResults, each prefixed with the exercise
        /// name. The list must exist and have a parent list before the licence and constructed-list
        /// checks run; the first-page, random-block and loop checks run in every case.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            bool bIsConstructed = false;
            bool bIsLicenseExceeded = false;
            string strLicenseError = "";
            string strPrefix = "MaxDiff Exercise '" + Name + "' - ";
            bool bSuccessfulValidation = true;

            // In a licensed study, a design file that exists and that CMaxDiffDesignFile flags
            // with IsDemoPreviewDesignFile produces a regeneration warning; a missing file
            // produces nothing here.
            if (oStudy.IsLicensed())
            {
                string designFile = (oStudy.Path + "\\" + oStudy.Name + this.DesignFileNameSuffix);
                if (System.IO.File.Exists(designFile) && new CMaxDiffDesignFile().IsDemoPreviewDesignFile(designFile))
                {
                    oResults.Add(new CVerifyResult
                    {
                        ErrorLevel = (int)ECVerifyResult.Enum.WARNING,
                        ErrorMessage = strPrefix + "The design file was generated with a demo version of BRASATEC Web MaxDiff and should be regenerated."
                    });
                }
            }

            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
            BestText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Best Text - ");

            // WorstText is checked only for BEST_AND_WORST, so the worst text of a best-only
            // exercise is never reported.
            if (MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST)
                WorstText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Worst Text - ");
            ItemsHeaderText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Items Header Text - ");
            ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strPrefix + "Error Text - ");

            CListManager cListManager = oStudy.ListManager;

            // A missing list adds an error; a list whose parent cannot be found only turns off the
            // later checks and adds no result here.
            IList cList = cListManager.GetListByName(ListName);
            if (cList != null)
            {
                CPredefinedList parentList = cListManager.GetParentListByName(cList.Name);

                CListManager.CheckEmptyQuestionList(cList, Name, oResults);

                if (parentList == null)
                    bSuccessfulValidation = false;
            }
            else
            {
                bSuccessfulValidation = false;
                oResults.Add(new CVerifyResult { ErrorLevel = (int)ECVerifyResult.Enum.ERROR, ErrorMessage = strPrefix + "A list must be specified." });
            }
            
            if (bSuccessfulValidation)
            {
                // Licence errors are reported through strLicenseError; the bError flag filled in
                // by the call is not consulted here.
                if (IsLicenseExceeded(ref bIsLicenseExceeded, ref strLicenseError))
                {
                    var oVerifyResult = new CVerifyResult
                                            {
                                                ErrorLevel = (int)ECVerifyResult.Enum.ERROR,
                                                ErrorMessage = strLicenseError
                                            };
                    oResults.Add(oVerifyResult);
                }

                // A constructed list must end with SetListLength(N) where N equals NumItems. E.g.
                // a script ending SetListLength(12) passes with NumItems 12, and with NumItems 10
                // gives an error quoting 10; with NumItems -1 it quotes "currently undefined". If
                // tokenizing fails, neither error is added.
                if (cList.ListType == EListType.Enum.CONSTRUCTED)
                {
                    oResults.Add(new CVerifyResult
                                     {
                                         ErrorLevel = (int)ECVerifyResult.Enum.WARNING,
                                         ErrorMessage = strPrefix + "This exercise uses a constructed list, an advanced feature that can lead to erroneous results if not used properly.  Please read the documentation and ensure you fully understand the implications from design to analysis."
                                     });

                    var oConstructedList = cList as CConstructedList;
                    var oTokenizer = new CTokenizer();

                    if (oTokenizer.Tokenize(oConstructedList.Script, oSymbolTables).Succeeded)
                    {
                        if (oTokenizer.Tokens.Count > 0)
                        {
                            // Tokens holds one ArrayList of tokens per statement; only the last
                            // statement is examined, and it must have exactly four tokens.
                            System.Collections.ArrayList atComp = (System.Collections.ArrayList)oTokenizer.Tokens[oTokenizer.Tokens.Count - 1];

                            if (atComp.Count == 4)
                            {
                                var oFirst = (CToken)atComp[0];
                                var oSecond = (CToken)atComp[1];
                                var oThird = (CToken)atComp[2];
                                var oFourth = (CToken)atComp[3];

                                // The command name matches case-insensitively, but the brackets
                                // and the number must appear as their own tokens.
                                if (String.Compare(oFirst.Value, "SetListLength", StringComparison.OrdinalIgnoreCase) == 0 &&
                                    oSecond.Value == "(" &&
                                    oThird.TokenType == ETokenType.Enum.NUMBER &&
                                    oFourth.Value == ")")
                                {
                                    bIsConstructed = true;

                                    // The number token's text is compared with NumItems as decimal
                                    // text, so the value must be written exactly as NumItems
                                    // prints.
                                    if (oThird.Value != DesignParams.NumItems.ToString())
                                    {
                                        string strMsg = (DesignParams.NumItems != -1) ? DesignParams.NumItems.ToString() : "currently undefined";
                                        oResults.Add(new CVerifyResult
                                                         {
                                                             ErrorLevel = (int)ECVerifyResult.Enum.ERROR,
                                                             ErrorMessage = strPrefix + string.Format("The last {0} command in the constructed list '{1}' and the number of items in the exercise ({2}) must be equal.", 
                                                             oFirst.Value + oSecond.Value + oThird.Value + oFourth.Value, ListName, strMsg)
                                                         });
                                    }
                                }
                            }
                        }

                        // Reached when the last statement is missing, has another shape or another
                        // command; a mismatched number has already been reported above and is not
                        // reported again.
                        if (bIsConstructed == false)
                        {
                            string sMessage = DesignParams.NumItems != -1 ? DesignParams.NumItems.ToString() : "NUMBER OF ITEMS IN EXERCISE";
                            oResults.Add(new CVerifyResult
                                             {
                                                 ErrorLevel = (int)ECVerifyResult.Enum.ERROR,
                                                 ErrorMessage = strPrefix + string.Format("The last command in the constructed list '{0}' must be SetListLength({1}).", ListName, sMessage)
                                             });
                        }
                    }
                }

            }

            // Outside preview mode, the first question whose name starts with the exercise name
            // plus an underscore must not be on page 1; only that first match is checked.
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
            {
                int iIndex = oStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_");
                if (iIndex >= 0 && oStudy.QuestionManager.GetPageNum(iIndex) == 1)
                    oResults.Add(new CVerifyResult
                    {
                        ErrorLevel = (int)ECVerifyResult.Enum.ERROR,
                        ErrorMessage = strPrefix + "Question '" + oStudy.QuestionManager[iIndex].Name + "' - " + string.Format("{0} questions are not allowed on the first page.", EQuestionType.EnumToString(EQuestionType.Enum.MAXDIFF))
                    });
            }

            VerifyBlockRandomization(oStudy, oResults, strPrefix);
            VerifyNoLoop(oStudy, oResults, strPrefix);
        }

        /// <summary>
        /// Adds an error when the exercise's questions are split across a random block; the block
        /// set index comes back zero-based and is shown one-based, e.g. index 0 reads "Set 1".
        /// </summary>
        private void VerifyBlockRandomization(CStudy oStudy, CVerifyResultCollection oResults, string strPrefix)
        {
            int iBlockIndex = 0;
            if (oStudy.QuestionManager.IsPrefixPartiallyInRandomBlock(Name + "_", ref iBlockIndex))
            {
                oResults.Add(new CVerifyResult
                 {
                     ErrorLevel = (int)ECVerifyResult.Enum.ERROR,
                     ErrorMessage = strPrefix + string.Format("The exercise is partially in a random block of Randomized Blocks Set {0}.  The entire exercise must be contained in a single block.", iBlockIndex + 1)
                 });
            }
        }

        /// <summary>
        /// Checks every MAXDIFF question in the study, not only this exercise's, and prefixes each
        /// loop error with this exercise's name.
        /// </summary>
        private static void VerifyNoLoop(CStudy oStudy, CVerifyResultCollection oResults, string strPrefix)
        {
            foreach (IQuestion t in oStudy.QuestionManager.Where(t => t.QuestionType == EQuestionType.Enum.MAXDIFF))
            {
                CVerifyResult oVerifyResult;
                if (!GlobalMethods.VerifyQuestionNotInLoop(oStudy, t, "The {0} question '{1}' is involved in a loop.  {0} questions may not be included in a loop.", out oVerifyResult))
                {
                    oVerifyResult.ErrorMessage = strPrefix + oVerifyResult.ErrorMessage;
                    oResults.Add(oVerifyResult);
                }
            }
        }

        /// <summary>
        /// Deep copy: formatted texts, design parameters and print settings are cloned through
        /// their own Clone methods, and IndirectResponses gets a new list, so editing the copy's
        /// collections leaves this instance's lists unchanged.
        /// </summary>
        public override CMaxDiffExercise Clone()
        {
            return new CMaxDiffExercise
                    {
                        Name = Name,
                        ExerciseId = m_lExerciseId,
                        Header1Text = Header1Text.Clone(),
                        Header2Text = Header2Text.Clone(),
                        FooterText = FooterText.Clone(),
                        BestText = BestText.Clone(),
                        WorstText = WorstText.Clone(),
                        ItemsHeaderText = ItemsHeaderText.Clone(),
                        MaxDiffStyle = MaxDiffStyle,
                        AltColor1 = AltColor1,
                        AltColor2 = AltColor2,
                        BestBGColor = BestBGColor,
                        WorstBGColor = WorstBGColor,
                        QuestWidth = QuestWidth,
                        ItemsColWidth = ItemsColWidth,
                        TaskBorder = TaskBorder,
                        TaskWidth = TaskWidth,
                        CellPadding = CellPadding,
                        TaskAlign = TaskAlign,
                        ItemFormat = ItemFormat.Clone(),
                        ListName = ListName,
                        DesignParams = DesignParams.Clone(),
                        MaxDiffResponseType = MaxDiffResponseType,
                        ErrorText = ErrorText,
                        ExercisePS = ExercisePS.Clone(),
                        DesignSettingsPS = DesignSettingsPS.Clone(),
                        ItemsPS = ItemsPS.Clone(),
                        ProhibitionsPS = ProhibitionsPS.Clone(),
                        UseIndirectScaling = UseIndirectScaling,
                        IndirectQuestionText = IndirectQuestionText.Clone(),
                        IndirectResponses = new List<KeyValuePair<int, string>>(IndirectResponses),
                        ResponsesFormatting = ResponsesFormatting.Clone()
                    };
        }

        /// <summary>
        /// Tells whether a list message makes this exercise's data stale. For item add, delete and
        /// move messages the first argument is compared with this exercise's Name, and a match
        /// returns false; otherwise the second argument must be this exercise's list or its parent.
        /// Delete-lists checks each name in the first argument; change-parent checks the first
        /// argument.
        /// </summary>
        public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            bool bInvalidate = false;

            switch (enumMsg)
            {
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                    if (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 &&
                        IsListUsed(Convert.ToString(varArgs[1])))
                    {
                        bInvalidate = true;
                    }

                    break;
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                    if (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 &&
                        IsListUsed(Convert.ToString(varArgs[1])))
                    {
                        bInvalidate = true;
                    }

                    break;                
                case EEventMessage.Enum.DELETE_LISTS:
                    var oListNames = (IList<string>)varArgs[0];
                    if (oListNames.Any(IsListUsed))
                    {
                        bInvalidate = true;
                    }
                    break;                
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                    if (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 &&
                        IsListUsed(Convert.ToString(varArgs[1])))
                    {
                        bInvalidate = true;
                    }

                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                    if (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 &&
                        IsListUsed(Convert.ToString(varArgs[1])))
                    {
                        bInvalidate = true;
                    }

                    break;
                case EEventMessage.Enum.CHANGE_PARENT_LIST:
                    if (IsListUsed(Convert.ToString(varArgs[0])))
                    {
                        bInvalidate = true;
                    }
                    break;
            }

            return bInvalidate;
        }

        /// <summary>
        /// Same list checks as DoesMessageInvalidate but without the Name comparison, so any item
        /// change, list deletion or parent change touching this exercise's list or its parent
        /// invalidates the design.
        /// </summary>
        public bool DoesMessageInvalidateDesign(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            bool bInvalidate = false;

            switch (enumMsg)
            {
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                    // if this exercise's list name is being added to
                    if (IsListUsed(Convert.ToString(varArgs[1])))
                    {
                        bInvalidate = true;
                    }

                    break;
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                    if (IsListUsed(Convert.ToString(varArgs[1])))
                    {
                        bInvalidate = true;
                    }

                    break;
                case EEventMessage.Enum.DELETE_LISTS:
                    var oListNames = (IList<string>)varArgs[0];
                    if (oListNames.Any(IsListUsed))
                    {
                        bInvalidate = true;
                    }
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                    if (IsListUsed(Convert.ToString(varArgs[1])))
                    {
                        bInvalidate = true;
                    }

                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                    if (IsListUsed(Convert.ToString(varArgs[1])))
                    {
                        bInvalidate = true;
                    }

                    break;
                case EEventMessage.Enum.CHANGE_PARENT_LIST:
                    if (IsListUsed(Convert.ToString(varArgs[0])))
                    {
                        bInvalidate = true;
                    }
                    break;                
            }

            return bInvalidate;
        }

        /// <summary>
        /// Returns this object as a CQstObject.
        /// </summary>
        /// <returns></returns>
        public IQstItem GetQstObject(CStudy oStudy, CSymbolTables oSymbolTables)
        {
            // Builds the runtime object tree: ids, design file size, list name, layout number, set
            // count, styling, texts and the optional anchored scaling child. Optional string
            // settings are added only when non-empty, and script texts are evaluated against
            // oSymbolTables.
            var oFactory = new CQstItemFactory();

            var oExercise = new CQstObject { QstType = "MaxDiff" };

            oExercise.AddItem("exercise_id", oFactory.GetNewLong(m_lExerciseId));
            oExercise.AddItem("design_id", oFactory.GetNewString(DesignParams.DesignId.ToString()));

            // In NORMAL and TEST modes the size is the design file's length in bytes, or 0 when
            // the file is missing; preview and other modes send 0. Convert.ToInt32 throws
            // OverflowException for a file larger than Int32.MaxValue bytes.
            int size;
            switch (oStudy.StudyMode)
            {
                case EStudyMode.Enum.NORMAL:
                case EStudyMode.Enum.TEST:
                    string strFilename = oStudy.Path + "\\" + oStudy.Name + DesignFileNameSuffix;
                    if (System.IO.File.Exists(strFilename))
                    {
                        var fileInfo = new System.IO.FileInfo(strFilename);
                        size = Convert.ToInt32(fileInfo.Length);
                    }
                    else
                    {
                        size = 0;
                    }
                    break;
                case EStudyMode.Enum.PREVIEW:
                    size = 0;
                    break;
                default:
                    size = 0;
                    break;
            }
            oExercise.AddItem("design_bytes", oFactory.GetNewLong(size));

            oExercise.AddItem("list_name", oFactory.GetNewString(ListName));

            // Maps the style to a layout number: SPLIT 1, LEFT 2, RIGHT 3, BOTTOM 4, then the
            // worst-first variants 5 to 8 in the same order; any other style falls back to 1.
            int lLayout;
            switch (MaxDiffStyle)
            {
                case EMaxdiffStyles.Enum.SPLIT:
                    lLayout = 1;
                    break;
                case EMaxdiffStyles.Enum.LEFT:
                    lLayout = 2;
                    break;
                case EMaxdiffStyles.Enum.RIGHT:
                    lLayout = 3;
                    break;
                case EMaxdiffStyles.Enum.BOTTOM:
                    lLayout = 4;
                    break;
                case EMaxdiffStyles.Enum.SPLIT_WORST_FIRST:
                    lLayout = 5;
                    break;
                case EMaxdiffStyles.Enum.LEFT_WORST_FIRST:
                    lLayout = 6;
                    break;
                case EMaxdiffStyles.Enum.RIGHT_WORST_FIRST:
                    lLayout = 7;
                    break;
                case EMaxdiffStyles.Enum.BOTTOM_WORST_FIRST:
                    lLayout = 8;
                    break;
                default:
                    lLayout = 1;
                    break;
            }
            oExercise.AddItem("layout", oFactory.GetNewLong(lLayout));

            var oMaxDiffManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
            // The total set count comes from the MaxDiffManager by id, as in PrintToFile.
            oExercise.AddItem("total_sets", oFactory.GetNewLong(oMaxDiffManager.GetNumSetsById(ExerciseId)));

            if (QuestWidth != "")
                oExercise.AddItem("quest_width", oFactory.GetNewString(QuestWidth));

            if (ItemsColWidth != "")
                oExercise.AddItem("label_width", oFactory.GetNewString(ItemsColWidth));

            if (TaskWidth != "")
                oExercise.AddItem("task_width", oFactory.GetNewString(TaskWidth));

            // Alignment is sent as the lower-cased name of the enum value, and not at all for
            // DEFAULT.
            if (TaskAlign != EAlign.Enum.DEFAULT)
                oExercise.AddItem("task_align", oFactory.GetNewString(EAlign.EnumToString(TaskAlign).ToLower()));

            if (TaskBorder != "")
                oExercise.AddItem("border", oFactory.GetNewString(TaskBorder));

            if (CellPadding != "")
                oExercise.AddItem("cellpadding", oFactory.GetNewString(CellPadding));

            // Alternating colours are always added, even when both strings are empty.
            oExercise.AddItem("alt_colors", oFactory.GetNewAltColors(AltColor1, AltColor2));

            if (BestBGColor != "")
                oExercise.AddItem("best_bgcolor", oFactory.GetNewString(BestBGColor));

            if (WorstBGColor != "")
                oExercise.AddItem("worst_bgcolor", oFactory.GetNewString(WorstBGColor));

            // The error text is evaluated through ESTEP with the symbol tables before it is sent.
            if (ErrorText != "")
                oExercise.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorText, oSymbolTables)));

            // Only the best-only case adds a flag; every other response type sends no flag here.
            if (MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_ONLY)
                oExercise.AddItem("best_only", oFactory.GetNewLong(1));

            // All seven text items are sent for every response type, including the worst header
            // for best-only exercises.
            oExercise.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oExercise.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            oExercise.AddItem("best_header", BestText.GetQstObjectTextFormat(oSymbolTables));
            oExercise.AddItem("worst_header", WorstText.GetQstObjectTextFormat(oSymbolTables));
            oExercise.AddItem("items_header", ItemsHeaderText.GetQstObjectTextFormat(oSymbolTables));
            oExercise.AddItem("items_format", ItemFormat.GetQstObjectPostFormat(oSymbolTables));
            oExercise.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));

            // The anchored scaling question becomes a nested object; responses go out in list
            // order, each with its evaluated text and its key as the value.
            if (UseIndirectScaling)
            {
                var indirect = new CQstObject { QstType = "dual_response_anchor" };
                indirect.AddItem("header_text", IndirectQuestionText.GetQstObjectTextFormat(oSymbolTables));
                indirect.AddItem("response_formatting", ResponsesFormatting.GetQstObjectPostFormat(oSymbolTables));

                var responses = new CQstItemList();
                foreach (KeyValuePair<int, string> pair in IndirectResponses)
                {
                    var response = new CQstObject();
                    response.AddItem("text", oFactory.GetNewString(ScriptMethods.ESTEP(pair.Value, oSymbolTables)));
                    response.AddItem("value", oFactory.GetNewLong(pair.Key));
                    responses.AddItem(response);
                }

                indirect.AddItem("response_items", responses);
                oExercise.AddItem("dual_response_anchor", indirect);
            }

            return oExercise;
        }

        /// <summary>
        /// Applies a list change to this exercise. ADD_LIST_ITEMS carries the list name, insert
        /// index and item count in arguments 1 to 3; the delete and move handlers read the list
        /// name from argument 1 and the item indices from argument 2.
        /// </summary>
        public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            switch (enumMsg)
            {
                case EEventMessage.Enum.DELETE_LISTS:
                    HandleDeleteLists((IList<string>)varArgs[0]);
                    break;
                case EEventMessage.Enum.RENAME_LIST:
                    HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
                    break;
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                    HandleAddListItems(Convert.ToString(varArgs[1]), Convert.ToInt32(varArgs[2]), Convert.ToInt32(varArgs[3]));
                    break;
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                    HandleDeleteListItems(varArgs);
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                    HandleMoveListItemsDown(varArgs);
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                    HandleMoveListItemsUp(varArgs);
                    break;
            }
        }

        /// <summary>
        /// Runs before a list change is made; the handlers may set bCancel to true to stop it and
        /// never set it back to false.
        /// </summary>
        public void HandleQueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, string strError, object[] varArgs)
        {
            switch (enumMessage)
            {
                case EEventMessage.Enum.DELETE_LISTS:
                    HandleQueryDeleteLists(ref bCancel, (IList<string>)varArgs[0]);
                    break;
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                    HandleQueryDeleteListItems(ref bCancel, varArgs);
                    break;
            }
        }

        /// <summary>
        /// Sets only the id; every other field keeps its constructor default.
        /// </summary>
        public void Initialize(int lExerciseId)
        {
            m_lExerciseId = lExerciseId;
        }

        /// <summary>
        /// Clears ErrorText on this exercise and, when the preview study lacks this exercise's
        /// list, adds a clone of the original study's list; a list already present in the preview
        /// is kept as is.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            ErrorText = "";

            if (oPreviewStudy.ListManager.GetListByName(ListName) == null)
            {
                IList oCoreList = oOrigStudy.ListManager.GetListByName(ListName);
                if (oCoreList != null)
                {
                    oPreviewStudy.ListManager.Add(oCoreList.Clone());
                }
            }
        }

        /// <summary>
        /// Key names must match those read by the deserializing constructor exactly; a key added
        /// here without a reader there is ignored.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("m_lExerciseId", m_lExerciseId);
            info.AddValue("Header1Text", Header1Text);
            info.AddValue("Header2Text", Header2Text);
            info.AddValue("FooterText", FooterText);
            info.AddValue("BestText", BestText);
            info.AddValue("WorstText", WorstText);
            info.AddValue("ItemsHeaderText", ItemsHeaderText);
            info.AddValue("MaxDiffStyle", MaxDiffStyle);
            info.AddValue("AltColor1", AltColor1);
            info.AddValue("AltColor2", AltColor2);
            info.AddValue("BestBGColor", BestBGColor);
            info.AddValue("WorstBGColor", WorstBGColor);
            info.AddValue("QuestWidth", QuestWidth);
            info.AddValue("ItemsColWidth", ItemsColWidth);
            info.AddValue("TaskBorder", TaskBorder);
            info.AddValue("TaskWidth", TaskWidth);
            info.AddValue("CellPadding", CellPadding);
            info.AddValue("TaskAlign", TaskAlign);
            info.AddValue("ItemFormat", ItemFormat);
            info.AddValue("ListName", ListName);
            info.AddValue("DesignParams", DesignParams);
            info.AddValue("MaxDiffResponseType", MaxDiffResponseType);
            info.AddValue("ErrorText", ErrorText);
            info.AddValue("ExercisePS", ExercisePS);
            info.AddValue("DesignSettingsPS", DesignSettingsPS);
            info.AddValue("ItemsPS", ItemsPS);
            info.AddValue("ProhibitionsPS", ProhibitionsPS);
            info.AddValue("UseIndirectScaling", UseIndirectScaling);
            info.AddValue("IndirectQuestionText", IndirectQuestionText);
            info.AddValue("IndirectResponses", IndirectResponses);
            info.AddValue("ResponsesFormatting", ResponsesFormatting);
        }

        /// <summary>
        /// Defaults for a new exercise: best-and-worst split layout, empty styling, no list, new
        /// design parameters and print settings, and scaling off. Header2 contains script calls the
        /// runtime evaluates, so they are left as text here.
        /// </summary>
        public CMaxDiffExercise()
        {
            Name = "";
            m_lExerciseId = 0;
            Header1Text = new CFormattedText { Text = "Please consider how important different features are when selecting a XXXXXXX to purchase.<br>Considering only these X features, which is the <u>Most Important</u> and which is the <u>Least Important</u>?" };
            Header2Text = new CFormattedText { Text = "([% MaxDiffCurrentSet() %] of [% MaxDiffTotalSets() %])" };
            FooterText = new CFormattedText { Text = "Click the 'Next' button to continue..." };
            BestText = new CFormattedText { Text = "Most<br>Important" };
            WorstText = new CFormattedText { Text = "Least<br>Important" };
            ItemsHeaderText = new CFormattedText();

            MaxDiffStyle = EMaxdiffStyles.Enum.SPLIT;
            AltColor1 = "";
            AltColor2 = "";
            BestBGColor = "";
            WorstBGColor = "";
            QuestWidth = "";
            ItemsColWidth = "";
            TaskBorder = "";
            TaskWidth = "";
            CellPadding = "";
            TaskAlign = EAlign.Enum.DEFAULT;
            ItemFormat = new CFormattedText();
            ListName = "";
            DesignParams = new CMaxDiffDesignParams();
            MaxDiffResponseType = EMaxdiffResponses.Enum.BEST_AND_WORST;
            ErrorText = "";
            ExercisePS = new CPrintSettings();
            DesignSettingsPS = new CPrintSettings();
            ItemsPS = new CPrintSettings();
            ProhibitionsPS = new CPrintSettings();
            UseIndirectScaling = false;
            IndirectQuestionText = new CFormattedText { Text = "Considering only the items above..." };
            // Default anchored responses are stored with keys 3, 2, 1 in that order; printing and
            // GetQstObject follow list order.
            IndirectResponses = new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(3, "None of these are important to me"),
                new KeyValuePair<int, string>(2, "Some of these are important to me"),
                new KeyValuePair<int, string>(1, "All of these are important to me")
            };
            ResponsesFormatting = new CFormattedText { Text = "" };
        }

        /// <summary>
        /// For deserialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public CMaxDiffExercise(SerializationInfo info, StreamingContext context)
        {
            // SerializationInfo throws SerializationException when a key is missing, so data
            // lacking any of these keys cannot be deserialized by this constructor.
            Name = info.GetString("Name");
            m_lExerciseId = info.GetInt32("m_lExerciseId");
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            BestText = (CFormattedText)info.GetValue("BestText", typeof(CFormattedText));
            WorstText = (CFormattedText)info.GetValue("WorstText", typeof(CFormattedText));
            ItemsHeaderText = (CFormattedText)info.GetValue("ItemsHeaderText", typeof(CFormattedText));
            MaxDiffStyle = (EMaxdiffStyles.Enum)info.GetValue("MaxDiffStyle", typeof(EMaxdiffStyles.Enum));
            AltColor1 = info.GetString("AltColor1");
            AltColor2 = info.GetString("AltColor2");
            BestBGColor = info.GetString("BestBGColor");
            WorstBGColor = info.GetString("WorstBGColor");
            QuestWidth = info.GetString("QuestWidth");
            ItemsColWidth = info.GetString("ItemsColWidth");
            TaskBorder = info.GetString("TaskBorder");
            TaskWidth = info.GetString("TaskWidth");
            CellPadding = info.GetString("CellPadding");
            TaskAlign = (EAlign.Enum)info.GetValue("TaskAlign", typeof(EAlign.Enum));
            ItemFormat = (CFormattedText)info.GetValue("ItemFormat", typeof(CFormattedText));
            ListName = info.GetString("ListName");
            DesignParams = (CMaxDiffDesignParams)info.GetValue("DesignParams", typeof(CMaxDiffDesignParams));
            MaxDiffResponseType = (EMaxdiffResponses.Enum)info.GetValue("MaxDiffResponseType", typeof(EMaxdiffResponses.Enum));
            ErrorText = info.GetString("ErrorText");
            ExercisePS = (CPrintSettings)info.GetValue("ExercisePS", typeof(CPrintSettings));
            DesignSettingsPS = (CPrintSettings)info.GetValue("DesignSettingsPS", typeof(CPrintSettings));
            ItemsPS = (CPrintSettings)info.GetValue("ItemsPS", typeof(CPrintSettings));
            ProhibitionsPS = (CPrintSettings)info.GetValue("ProhibitionsPS", typeof(CPrintSettings));
            UseIndirectScaling = info.GetBoolean("UseIndirectScaling");
            IndirectQuestionText = (CFormattedText)info.GetValue("IndirectQuestionText", typeof(CFormattedText));
            IndirectResponses = (List<KeyValuePair<int, string>>)info.GetValue("IndirectResponses", typeof(List<KeyValuePair<int, string>>));
            ResponsesFormatting = (CFormattedText)info.GetValue("ResponsesFormatting", typeof(CFormattedText));
        }

        /// <summary>
        /// Reacts only when the named list is this exercise's own list, matched case-insensitively;
        /// additions to its parent list do not reach here. DesignParams is updated first, then the
        /// analysis DirectLogic.
        /// </summary>
        private void HandleAddListItems(string strListName, int lInsertIdx, int lNumItems)
        {
            // If this exercise's list had items added...
            if (String.Compare(strListName, ListName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            DesignParams.HandleAddItems(lInsertIdx, lNumItems);

            var oAnalysis = (CMaxDiffExerciseAna)CGlobalVariables.Singleton.Study.MaxDiffAnaManager.ExerciseAnaById(m_lExerciseId);
            // DirectLogic holds one entry per list item, indexed like the list. An empty
            // DirectLogic means none has been defined, so it is left empty rather than padded.
            // Otherwise one blank entry per added item is inserted at the same index to keep the two aligned.
            if (oAnalysis != null && oAnalysis.DirectLogic.Count > 0)
            {
                // E.g. DirectLogic [a, b, c] with two items inserted at index 1: each Insert at
                // the same index pushes the earlier blank right, giving [a, "", "", b, c].
                for (int n = 0; n < lNumItems; n++)
                {
                    oAnalysis.DirectLogic.Insert(lInsertIdx, "");
                }
            }
        }

        /// <summary>
        /// Deletes the items from DesignParams and DirectLogic from the last index back to the
        /// first. With ascending indices this keeps earlier positions valid: deleting [1, 3] from
        /// [a, b, c, d] removes d then b, giving [a, c].
        /// </summary>
        private void HandleDeleteListItems(IList<object> varArgs)
        {
            if (String.Compare(Convert.ToString(varArgs[1]), ListName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            var oAnalysis = (CMaxDiffExerciseAna)CGlobalVariables.Singleton.Study.MaxDiffAnaManager.ExerciseAnaById(m_lExerciseId);

            var lItemsToDelete = (IList<int>)varArgs[2];
            // Each index goes to DesignParams before DirectLogic is touched, so both see the same
            // index sequence.
            for (int i = lItemsToDelete.Count - 1; i >= 0; i--)
            {
                DesignParams.HandleDeleteItem(lItemsToDelete[i]);
                if (oAnalysis != null && oAnalysis.DirectLogic.Count > 0)
                {
                    oAnalysis.DirectLogic.RemoveAt(lItemsToDelete[i]);
                }
            }
        }

        /// <summary>
        /// Deleting this exercise's list clears its prohibitions, empties ListName, assigns a new
        /// design id, marks NumItems undefined with -1 and resets the analysis DirectLogic to an
        /// empty list.
        /// </summary>
        private void HandleDeleteLists(IEnumerable<string> oListNames)
        {
            if (oListNames.Any(strListName => String.Compare(strListName, ListName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                // The cleared prohibitions are assigned back through Prohibitions, so the change
                // reaches DesignParams.
                var oNew = DesignParams.ProhibitionsClone;
                oNew.RemoveAll();
                DesignParams.Prohibitions = oNew;
                ListName = "";
                DesignParams.NewDesignID();
                DesignParams.NumItems = -1;
                var oAnalysis = (CMaxDiffExerciseAna)CGlobalVariables.Singleton.Study.MaxDiffAnaManager.ExerciseAnaById(m_lExerciseId);
                if (oAnalysis != null)
                {
                    oAnalysis.DirectLogic = new List<string>();
                }
            }
        }

        /// <summary>
        /// Moves each item down one place, working from the last index back. With ascending
        /// indices, moving [1, 2] in [a, b, c, d] swaps 2 and 3 then 1 and 2, giving [a, d, b, c],
        /// so the selected items move down together.
        /// </summary>
        private void HandleMoveListItemsDown(IList<object> varArgs)
        {
            if (String.Compare(Convert.ToString(varArgs[1]), ListName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            var oAnalysis = (CMaxDiffExerciseAna)CGlobalVariables.Singleton.Study.MaxDiffAnaManager.ExerciseAnaById(m_lExerciseId);

            var lItemsToMove = (IList<int>)varArgs[2];
            for (int i = lItemsToMove.Count - 1; i >= 0; i--)
            {
                DesignParams.HandleMoveItemDown(lItemsToMove[i]);
                if (oAnalysis != null && oAnalysis.DirectLogic.Count > 0)
                {
                    oAnalysis.DirectLogic.Swap(lItemsToMove[i], lItemsToMove[i] + 1);
                }
            }
        }

        /// <summary>
        /// Moves each item up one place, working from the first index forward. With ascending
        /// indices, moving [1, 2] in [a, b, c, d] swaps 1 and 0 then 2 and 1, giving [b, c, a, d],
        /// so the selected items move up together.
        /// </summary>
        private void HandleMoveListItemsUp(object[] varArgs)
        {
            if (String.Compare(Convert.ToString(varArgs[1]), ListName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            var oAnalysis = (CMaxDiffExerciseAna)CGlobalVariables.Singleton.Study.MaxDiffAnaManager.ExerciseAnaById(m_lExerciseId);

            foreach (int item in (IList<int>)varArgs[2])
            {
                DesignParams.HandleMoveItemUp(item);
                if (oAnalysis != null && oAnalysis.DirectLogic.Count > 0)
                {
                    oAnalysis.DirectLogic.Swap(item, item - 1);
                }
            }
        }

        /// <summary>
        /// If this exercise's list name has been changed, updates the list name.
        /// </summary>
        /// <param name="strOldName"></param>
        /// <param name="strNewName"></param>
        private void HandleRenameList(string strOldName, string strNewName)
        {
            // Only a rename of this exercise's own list changes ListName; the old name is matched
            // case-insensitively and the new name is stored as given.
            if (String.Compare(strOldName, ListName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                ListName = strNewName;
            }
        }

        /// <summary>
        /// If the user tries to delete list items used in a prohibition,
        /// we warn them and request permission to continue.
        /// </summary>
        /// <param name="bCancel"></param>
        /// <param name="varArgs"></param>
        private void HandleQueryDeleteListItems(ref bool bCancel, object[] varArgs)
        {
            // Asks the user only when this exercise's list is affected, prohibitions exist and one
            // of the indices being deleted appears in a prohibition; answering No sets bCancel,
            // and Yes leaves it as it was.
            if (String.Compare(Convert.ToString(varArgs[1]), ListName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            CMaxDiffProhibitions oProhibitions = DesignParams.ProhibitionsClone;

            if (oProhibitions.Count > 0 && ((IList<int>)varArgs[2]).Any(oProhibitions.HasProhibitedItems))
            {
                if (MessageBox.Show("The MaxDiff exercise '" + Name + "' contains " + 
                    "prohibitions using one or more of the list members that are " +
                    "about to be deleted." + Environment.NewLine + "The related prohibitions" + 
                    " will also be deleted."
                    + "\n\n" + "Are you sure you want to delete the specified list members?", 
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    bCancel = true;
                }
            }
        }

        /// <summary>
        /// If the user attempts to delete the list name we warn them 
        /// that the prohibitions will be deleted, too.
        /// </summary>
        /// <param name="bCancel"></param>
        /// <param name="oListNames"></param>
        private void HandleQueryDeleteLists(ref bool bCancel, IEnumerable<string> oListNames)
        {
            // The conditions short-circuit left to right, so the dialog appears only when
            // prohibitions exist and this exercise's list is among those being deleted.
            if (DesignParams.ProhibitionsClone.Count > 0 &&
                oListNames.Any(t => String.Compare(t, ListName, StringComparison.OrdinalIgnoreCase) == 0) &&
                MessageBox.Show("The MaxDiff exercise '" + Name + "' is using the list '" + ListName + "'." +
                Environment.NewLine + "The exercise contains prohibitions" +
                " that will also be deleted."
                + "\n\n" + "Are you sure you want to delete the specified lists?", 
                "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                bCancel = true;
            }
        }

        /// <summary>
        /// Compares the parent list's item count with the licensed MaxDiff size. A missing parent
        /// sets bError and a message but returns false; a count over the limit sets bError and
        /// returns true, e.g. licence 30 with 40 parent items. The message wording depends on the
        /// list type, and other list types leave strError empty.
        /// </summary>
        public bool IsLicenseExceeded(ref bool bError, ref string strError)
        {
            bError = false;
            strError = "";

            string strPrefix = "MaxDiff Exercise '" + Name + "' - ";

            int licenseSize = CGlobalVariables.Singleton.LicenseManager.MaxDiffSize;

            var oList = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

            IList oCoreList = oList.GetListByName(ListName);
            CPredefinedList oParent = oList.GetParentListByName(ListName);
            if (oParent == null)
            {
                bError = true;
                strError = strPrefix + "The list (or parent list) that was associated with this MaxDiff exercise no longer exists.";
                return false;
            }

            if (oParent.Count > licenseSize)
            {
                bError = true;

                switch (oCoreList.ListType)
                {
                    case EListType.Enum.PREDEFINED:
                        strError = strPrefix + string.Format("The number of items in the exercise ({0}) exceeds the licensed number of MaxDiff items ({1}).  Please reduce the number of items or contact Contoso Labs to upgrade the MaxDiff size.", oParent.Count, licenseSize);
                        break;                    
                    case EListType.Enum.CONSTRUCTED:
                        strError = strPrefix + string.Format("The number of parent list items in the exercise ({0}) exceeds the licensed number of MaxDiff items ({1}).  Please reduce the number of items or contact Contoso Labs to upgrade the MaxDiff size.", oParent.Count, licenseSize);
                        break;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the list is used in this exercise.
        /// </summary>
        /// <param name="strListName"></param>
        /// <returns></returns>
        private bool IsListUsed(string strListName)
        {
            // True when the given name is this exercise's list, compared case-insensitively, or
            // the name of that list's parent, compared with exact case. An empty ListName always
            // gives false.
            var oList = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

            bool bIsUsed = false;

            if (ListName != "")
            {
                if (String.Compare(strListName, ListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bIsUsed = true;
                }
                else
                {
                    // Check the parent list.
                    CPredefinedList oParent = oList.GetParentListByName(ListName);
                    if (oParent != null && oParent.Name == strListName)
                    {
                        bIsUsed = true;
                    }
                }
            }

            return bIsUsed;
        }

        #region ITranslatable Members

        /// <summary>
        /// Loads MaxDiff text from a language file.
        /// </summary>
        /// <param name="oLangFile"></param>
        /// <param name="dictUnusedTransIds"></param>
        /// <param name="oCallback"></param>
        /// <param name="strPrefix"></param>
        /// <param name="strHrPrefix"></param>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // Translation ids are strPrefix, the exercise Name, an underscore and a fixed key,
            // e.g. prefix "S1_" and Name "MX" give "S1_MX_Header1"; SaveToLangFile builds the same
            // ids, so the keys must stay identical in both methods.
            strPrefix = strPrefix + Name + "_";
            strHrPrefix = strHrPrefix + "MaxDiff Exercise '" + Name + "' - ";

            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix + " Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix + " Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix + " Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorText = GlobalMethods.ImportLanguage(strPrefix + "Error", ErrorText, strHrPrefix + " Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            ItemsHeaderText.Text = GlobalMethods.ImportLanguage(strPrefix + "ItemsHeader", ItemsHeaderText.Text, strHrPrefix + " Items Header Text - ", oLangFile, dictUnusedTransIds, oCallback);

            // Best text is translated for BEST_AND_WORST and BEST_ONLY, worst text for
            // BEST_AND_WORST and WORST_ONLY, matching which ones SaveToLangFile exports.
            if (MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST || MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_ONLY)
            {
                BestText.Text = GlobalMethods.ImportLanguage(strPrefix + "Best", BestText.Text, strHrPrefix + " Best Text - ", oLangFile, dictUnusedTransIds, oCallback);
            }

            if (MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST || MaxDiffResponseType == EMaxdiffResponses.Enum.WORST_ONLY)
            {
                WorstText.Text = GlobalMethods.ImportLanguage(strPrefix + "Worst", WorstText.Text, strHrPrefix + " Worst Text - ", oLangFile, dictUnusedTransIds, oCallback);
            }

            if (UseIndirectScaling)
            {
                IndirectQuestionText.Text = GlobalMethods.ImportLanguage(strPrefix + "IndirectScaling", IndirectQuestionText.Text, strHrPrefix + " IndirectScaling Text - ", oLangFile, dictUnusedTransIds, oCallback);
                // KeyValuePair cannot be changed in place, so each response is replaced by a new
                // pair at the position found for its key, keeping the list order.
                int index = IndirectResponses.FindIndex(pair => pair.Key == 1);
                IndirectResponses[index] = new KeyValuePair<int, string>(1, GlobalMethods.ImportLanguage(strPrefix + "AllText", IndirectResponses[index].Value, strHrPrefix + " AllText Text - ", oLangFile, dictUnusedTransIds, oCallback));
                index = IndirectResponses.FindIndex(pair => pair.Key == 2);
                IndirectResponses[index] = new KeyValuePair<int, string>(2, GlobalMethods.ImportLanguage(strPrefix + "SomeText", IndirectResponses[index].Value, strHrPrefix + " SomeText Text - ", oLangFile, dictUnusedTransIds, oCallback));
                index = IndirectResponses.FindIndex(pair => pair.Key == 3);
                IndirectResponses[index] = new KeyValuePair<int, string>(3, GlobalMethods.ImportLanguage(strPrefix + "NoneText", IndirectResponses[index].Value, strHrPrefix + " NoneText Text - ", oLangFile, dictUnusedTransIds, oCallback));
            }
        }

        /// <summary>
        /// Exports MaxDiff task text.
        /// </summary>
        /// <param name="oLangFile"></param>
        /// <param name="oCallback"></param>
        /// <param name="strPrefix"></param>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // Exports the same texts and ids that LoadFromLangFile imports, with the same
            // response-type and scaling conditions.
            strPrefix = strPrefix + Name + "_";

            oCallback.SendMessage("Exporting exercise " + Name + " task text");
            oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "Error", ErrorText);
            oLangFile.AddTransUnit(strPrefix + "ItemsHeader", ItemsHeaderText.Text);
            if (MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST || MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_ONLY)
            {
                oLangFile.AddTransUnit(strPrefix + "Best", BestText.Text);
            }

            if (MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST || MaxDiffResponseType == EMaxdiffResponses.Enum.WORST_ONLY)
            {
                oLangFile.AddTransUnit(strPrefix + "Worst", WorstText.Text);
            }

            if (UseIndirectScaling)
            {
                oLangFile.AddTransUnit(strPrefix + "IndirectScaling", IndirectQuestionText.Text);
                oLangFile.AddTransUnit(strPrefix + "AllText", IndirectResponses.Find(pair => pair.Key == 1).Value);
                oLangFile.AddTransUnit(strPrefix + "SomeText", IndirectResponses.Find(pair => pair.Key == 2).Value);
                oLangFile.AddTransUnit(strPrefix + "NoneText", IndirectResponses.Find(pair => pair.Key == 3).Value);
            }
        }

        #endregion

        #region IStudyObject Members

        /// <summary>
        /// Adds nothing to oItems.
        /// </summary>
        public void GetFriendlyItems(List<string> oItems)
        {
        }

        #endregion

        #region IDataOwner Members

        /// <summary>
        /// Returns a collection of the exercise's upload symbols.
        /// </summary>
        /// <param name="oSymbolTable"></param>
        /// <param name="oCallback"></param>
        /// <param name="enumType"></param>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {

                // sys_MXDVersion
                var oSymbol = new CUploadSymbol
                                  {
                                      SymbolUse = enumType,
                                      Name = "sys_MXDVersion_" + Name,
                                      UploadType = "int",
                                      Owner = this
                                  };

                // Registers two upload symbols per exercise, named from its Name: sys_MXDVersion_
                // plus Name as an int and sys_MXDDesignID_ plus Name as text, e.g.
                // "sys_MXDVersion_MX1". Each symbol carries a delegate that builds its single
                // export column.
                oCallback.SendMessage("Loading upload symbols " + oSymbol.Name);

                // The symbol's name travels as the first delegate argument, which the delegate
                // reads back as oValues[0] for the column name and data tag.
                oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name };

                oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    var strName = (string)oValues[0];

                    var oExportSymbol = new CExportSymbol
                    {
                        Name = strName,
                        ExportType = EExportType.Enum.NUMERIC,
                        VariableLabel = Name + " MaxDiff Version seen"
                    };

                    if (oJob.FixedWidths)
                    {
                        // Fixed width is the length of the text "999", i.e. 3 characters.
                        oExportSymbol.Width = (999).ToString().Length;
                    }

                    oExportSymbol.DataTags.Add(strName);

                    return new List<CExportSymbol> { oExportSymbol };
                };

                oSymbolTable.Add(oSymbol);

                // sys_MXDDesignId
                oSymbol = new CUploadSymbol
                {
                    SymbolUse = enumType,
                    Name = "sys_MXDDesignID_" + Name,
                    UploadType = "text",
                    Owner = this
                };

                oCallback.SendMessage("Loading upload symbols " + oSymbol.Name);

                // Same argument passing as the version symbol; the column is a string rather than
                // numeric.
                oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name };

                oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    var strName = (string)oValues[0];

                    var oExportSymbol = new CExportSymbol
                    {
                        Name = strName,
                        ExportType = EExportType.Enum.STRING,
                        VariableLabel = Name + " MaxDiff Design Id"
                    };

                    if (oJob.FixedWidths)
                    {
                        // Fixed width is 24 plus the 16 characters of "sys_MXDDesignID_", i.e. 40.
                        oExportSymbol.Width = 24 + "sys_MXDDesignID_".Length;
                    }

                    oExportSymbol.DataTags.Add(strName);

                    return new List<CExportSymbol> { oExportSymbol };
                };

                oSymbolTable.Add(oSymbol);
        }

        /// <summary>
        /// Adds nothing to oNames.
        /// </summary>
        public void GetAllSymbolNames(List<string> oNames)
        {
        }

        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.MAXDIFF_SYSTEM; }
        }

        /// <summary>
        /// Returns null for every name, so these columns export without value labels.
        /// </summary>
        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return null;
        }

        /// <summary>
        /// The export column of one of the exercise's data columns, its version seen or its
        /// design id, built as the upload symbols of LoadUploadSymbols build it.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
        {
            // Names starting with sys_MXDVersion_ (case-insensitive) get the numeric version
            // column; any other name is built as the design id string column, with the same labels
            // and widths the upload delegates use.
            bool bVersion = strSymbolName.StartsWith("sys_MXDVersion_", StringComparison.OrdinalIgnoreCase);
            var oExportSymbol = new CExportSymbol
            {
                Name = strSymbolName,
                ExportType = bVersion ? EExportType.Enum.NUMERIC : EExportType.Enum.STRING,
                VariableLabel = Name + (bVersion ? " MaxDiff Version seen" : " MaxDiff Design Id")
            };
            if (oExportType.FixedWidths)
                oExportSymbol.Width = bVersion ? (999).ToString().Length : 24 + "sys_MXDDesignID_".Length;
            oExportSymbol.DataTags.Add(strSymbolName);
            return oExportSymbol;
        }
        
        #endregion

    }
}
