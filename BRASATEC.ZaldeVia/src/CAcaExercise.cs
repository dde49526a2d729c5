/*
 * Holds one ACA exercise's design (attributes and levels, four question templates, pairs,
 * calibration and prior-importance settings, print settings) and keeps the study's question list
 * in step with it. Attribute and level edits first reach HandleQueryMessage, which may cancel
 * them. They then reach HandleActionMessage, which applies them to AttManager, regenerates rating
 * and importance questions, realigns AttImportancesScript and drops Analysis. Questions belong to
 * the exercise by name (Name, a type suffix, a number), so GetAcaQTypePrefix links the exercise to
 * the question manager. Save and ReadStudyFileCurrentVersion share one field order, and
 * StudyVerify checks ordering, paging and randomization rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public partial class CAcaExercise : IAttributesUIUser, IExercise, ICloneable, IPrintStudy, IProhibitionsUIUser, ITranslatable, IManageExportSymbols, IDataOwner, ISerializable, IPersistant, ICloneable<CAcaExercise>
    {
        /// <summary>
        /// Save writes this as the first line of the exercise and Load uses it as a case label.
        /// Changing the field order in Save without raising it would make
        /// ReadStudyFileCurrentVersion misread files already written with this number.
        /// </summary>
        private const int CurrentVersion = 3;

        #region IAttributesUIUser Members

        public string HelpIdEditAttribute
        {
            get { return "HID_WEB_ATTRIBUTE_TEXT"; }
        }

        public string HelpIdEditLevel
        {
            get { return "HID_WEB_LEVEL_TEXT"; }
        }

        #endregion

        #region IExercise Members

        /// <summary>
        /// The explicit interface members forward to the public properties, so IExercise callers
        /// and direct callers see the same values.
        /// </summary>
        int IExercise.ExerciseId
        {
            get { return ExerciseId; }
        }

        string IExercise.Name
        {
            get { return Name; }
        }

        #endregion

        #region IProhibitionsUIUser Members

        /// <summary>
        /// Every IProhibitionsUIUser member in this region returns a constant, so each ACA exercise
        /// offers the same prohibition options whatever its data.
        /// </summary>
        public EExerciseType.Enum AnalysisType
        {
            get { return EExerciseType.Enum.ACA; }
        }

        public bool AdvancedTab
        {
            get { return false; }
        }

        public bool AllowProhibitAllLevels
        {
            get { return false; }
        }

        public bool NullLevelsTab
        {
            get { return false; }
        }

        public string PairsTabHelpId
        {
            get { return "HID_WEB_SPECIFY_PROHIBITED_2"; }
        }

        public int MaxConceptsPerTask
        {
            get { return 0; }
        }

        #endregion

        /// <summary>
        /// Analysis results for the exercise, or null when there are none. Every attribute and
        /// level handler sets it to null. Save writes a presence flag in front of it, and Clone
        /// does not copy it.
        /// </summary>
        public CAcaExerciseAna Analysis { get; set; }
        /// <summary>
        /// Attributes, levels and prohibitions. Its Count is the attribute count used throughout:
        /// rating question numbers, importance symbols, script indices and license checks all
        /// follow it.
        /// </summary>
        public CAttributeManager AttManager { get; set; }
        /// <summary>
        /// The four question templates. Each is saved, loaded, cloned and verified with the
        /// exercise, and each is translated only when the study holds questions of its type.
        /// </summary>
        public CACACalTemplate ACACalTemplate { get; set; }
        public CACAImpTemplate ACAImpTemplate { get; set; }
        public CACAParTemplate ACAParTemplate { get; set; }
        public CACARatTemplate ACARatTemplate { get; set; }
        /// <summary>
        /// Print selections: ExercisePS gates the whole exercise in PrintToFile, and the other
        /// three gate their own sections. All four round-trip through the tree nodes built by
        /// GetTreeViewNodes.
        /// </summary>
        public CPrintSettings ExercisePS { get; set; }
        /// <summary>
        /// One importance script per attribute, keyed by zero-based attribute index. It is used
        /// only when UseDefaultImportances is false and ImportancesSource is SCRIPT. The attribute
        /// handlers shift its indices so entry i keeps following attribute i, and
        /// VerifyImportancesScript requires its Count to equal AttManager.Count.
        /// </summary>
        public CIndexStringDictionary AttImportancesScript { get; set; }
        public CPrintSettings AttributesPS { get; set; }
        /// <summary>
        /// The pairs and calibration design numbers are printed, saved and emitted as plain
        /// integers, and the constructor starts each at -1. GetRecommendedACAPairSettings and
        /// GetRecommendedACACalSettings compute suggestions through out parameters but never assign
        /// these properties themselves.
        /// </summary>
        public int CalMaxAtts { get; set; }
        public CPrintSettings DesignSettingsPS { get; set; }
        public int ExerciseId { get; set; }
        /// <summary>
        /// Key that attribute and level event messages carry in varArgs[0]. For ExerciseId 7 it is
        /// "ACA7", and both message handlers ignore attribute and level messages whose key differs.
        /// </summary>
        public string ExerciseKey { get { return "ACA" + ExerciseId; } }
        /// <summary>
        /// Respondent count printed, and emitted as "group_means", when ImportancesSource is
        /// GROUP_MEANS. The constructor starts it at 12.
        /// </summary>
        public int ImpGroupMeansPrelimResps { get; set; }
        /// <summary>
        /// Read only when UseDefaultImportances is false. It then selects which priors text
        /// PrintToFile writes and what GetQstObject puts under "remove_importances".
        /// </summary>
        public EAcaImportancesSource.Enum ImportancesSource { get; set; }
        public string Name { get; set; }
        public int ParMaxAtts { get; set; }
        public int ParNumAttsAtFirstStage { get; set; }
        public int ParNumAttsAtLastStage { get; set; }
        public int ParNumPairsPerStage { get; set; }
        public CPrintSettings ProhibitionsPS { get; set; }
        public int QstOffset { get; set; }
        /// <summary>
        /// When true, PrintToFile reports it and GetQstObject adds "randomize_priors" = 1. In
        /// NORMAL and TEST modes, StudyVerify then rejects rating or importance questions on the
        /// first page.
        /// </summary>
        public bool RandomizePriors { get; set; }
        /// <summary>
        /// When true, SetNumACAQuestions keeps one importance question per attribute; when false it
        /// keeps none. The importances then come from ImportancesSource, and LoadUploadSymbols
        /// publishes one importance symbol per attribute.
        /// </summary>
        public bool UseDefaultImportances { get; set; }

        /// <summary>
        /// Returns a new analysis object carrying this ExerciseId. It is not stored in Analysis, so
        /// a caller that wants it kept must assign it.
        /// </summary>
        public IExerciseAna CreateExerciseAna()
        {
            return new CAcaExerciseAna { ExerciseId = ExerciseId };
        }

        bool IExercise.IsLicenseExceeded(ref bool bError, ref string strError)
        {
            return IsLicenseExceeded(bError, ref strError);
        }

        public bool VerifyForAnalysis(EAnalysisSettings.Enum enumSettings, IExerciseAna oExerciseAna, ref string strError)
        {
            return true;
        }

        /// <summary>
        /// Builds the print-selection tree for text printing: one exercise node labelled with Name,
        /// with three children in a fixed order (design settings, attributes and levels,
        /// prohibitions). SetTreeViewNodes reads the nodes back in exactly this order, so the two
        /// methods must change together. Other print methods add nothing.
        /// </summary>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                CCheckTreeViewNode tnE = ExercisePS.GetCheckTreeViewNode();
                tnE.Name = Name;
                colTreeViewNodes.Add(tnE);

                CCheckTreeViewNode tnDs = DesignSettingsPS.GetCheckTreeViewNode();
                tnDs.Name = "Design Settings";
                tnE.Children.Add(tnDs);

                CCheckTreeViewNode tnA = AttributesPS.GetCheckTreeViewNode();
                tnA.Name = "Attributes and Levels";
                tnE.Children.Add(tnA);

                CCheckTreeViewNode tnP = ProhibitionsPS.GetCheckTreeViewNode();
                tnP.Name = "Prohibitions";
                tnE.Children.Add(tnP);
            }
        }

        /// <summary>
        /// Writes the exercise's settings as text. bForce prints every section regardless of its
        /// check state. Without it, an unchecked ExercisePS skips the whole exercise, and each
        /// unchecked sub-section is skipped on its own.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // i and strScript receive each attribute index and script from the iterator in the
            // SCRIPT branch below.
            int i = 0;
            string strScript = "";

            if (!ExercisePS.Checked && !bForce)
            {
                return;
            }

            oFile.Header2(Name + " Exercise");

            if (DesignSettingsPS.Checked || bForce)
            {
                oFile.Header2("Design Settings");

                if (RandomizePriors)
                {
                    oFile.WriteLine("Randomize Attribute Order in Rating and " + "Importance Questions");
                }

                if (ACARatTemplate.RandomizeLevelOrder)
                {
                    oFile.WriteLine("Randomize Level Order in Rating Questions");
                }

                oFile.WriteLine("");

                // Priors block: either the default importance questions, or one description per
                // ImportancesSource. The if/else-if chain has no final else, so UNDEFINED or any
                // other value prints nothing here.
                if (UseDefaultImportances)
                {
                    oFile.WriteLine("Use Default ACA Importance Questions");
                }
                else
                {
                    if (ImportancesSource == EAcaImportancesSource.Enum.GROUP_MEANS)
                    {
                        oFile.WriteLine("Use Group Means for Prior Importances");

                        oFile.Label2("Number of Preliminary Respondents before " + "Using Group Means");
                        oFile.WriteLine(ImpGroupMeansPrelimResps.ToString());
                    }
                    else if (ImportancesSource == EAcaImportancesSource.Enum.EQUAL)
                    {
                        oFile.WriteLine("Set Prior Importances Equal for All " + "Attributes");
                    }
                    else if (ImportancesSource == EAcaImportancesSource.Enum.SCRIPT)
                    {
                        oFile.WriteLine("Set Prior Importances Based on other Questions");

                        // Walks the scripts in ascending index order. The iterator yields
                        // zero-based indices, which are printed one-based, so index 0 appears as
                        // "Attribute 1".
                        AttImportancesScript.InitializeIterator(ESortOrder.Enum.ASCENDING);
                        while (AttImportancesScript.GetNext(ref i, ref strScript))
                        {
                            oFile.Label2("Attribute " + (i + 1));
                            oFile.BRASATECScript(strScript);
                            oFile.WriteLine("");
                        }
                    }
                }

                oFile.WriteLine("");
                oFile.Label2("Maximum Attributes for Pairs Section");
                oFile.WriteLine(ParMaxAtts.ToString());

                // The printed question counts come from the question manager registered with the
                // event manager, by counting names with each type's prefix. They are not taken
                // from the stored design numbers.
                CQuestionManager oQMgr =
                    (CQuestionManager) CGlobalVariables.Singleton.EventManager                        .GetListener("CQuestionManager");

                // The pairs and calibration lines mix live question counts with the stored Par and
                // Cal settings, so the two can disagree if the questionnaire was edited by hand.
                oFile.Label2("Number of Pairs Questions");
                oFile.WriteLine(oQMgr.GetNumQuestionsWithPrefix(
                    GetAcaQTypePrefix(EQuestionType.Enum.ACA_PAIR)).ToString());
                oFile.Label2("Number of Pairs Questions at Each Stage");
                oFile.WriteLine(ParNumPairsPerStage.ToString());
                oFile.Label2("Number of Attributes in Each Pairs Question in " +
                    "the First Stage");
                oFile.WriteLine(ParNumAttsAtFirstStage.ToString());
                oFile.Label2("Number of Attributes in Each Pairs Question in " +
                    "the Last Stage");
                oFile.WriteLine(ParNumAttsAtLastStage.ToString());

                oFile.WriteLine("");
                oFile.Label2("Number of Calibration Concepts");
                oFile.WriteLine(oQMgr.GetNumQuestionsWithPrefix(
                    GetAcaQTypePrefix(EQuestionType.Enum.ACA_CALIBRATION)).ToString());
                oFile.Label2("Number of Attributes in Each Calibration Concept");
                oFile.WriteLine(CalMaxAtts.ToString());
                oFile.Label2("Minimum Concept Response");
                oFile.WriteLine(ACACalTemplate.CalAnchorMin.ToString());
                oFile.Label2("Maximum Concept Response");
                oFile.WriteLine(ACACalTemplate.CalAnchorMax.ToString());
            }

            if (AttributesPS.Checked || bForce)
            {
                oFile.Header2("Attributes and Levels");

                // AttManager.PrintToFile runs twice with identical arguments. The temporary labels
                // key added to dictSettings between the calls is the only difference between the
                // two passes.
                oFile.Header3("Display Text");
                AttManager.PrintToFile(oFile, dictSettings, bForce);

                oFile.Header3("Internal Labels");
                // Hashtable.Add throws when the key is already present, so the key is removed
                // right after the second pass, leaving the shared table reusable for the next
                // exercise.
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS                    .PS_ATTRIBUTES_AND_LEVELS_LABELS,
                    null);
                AttManager.PrintToFile(oFile, dictSettings, bForce);
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS                    .PS_ATTRIBUTES_AND_LEVELS_LABELS);
            }

            if (ProhibitionsPS.Checked || bForce)
            {
                // The prohibitions printer receives the header size and the attribute manager
                // through dictSettings. Both keys are removed afterwards, so the shared table is
                // left as it was and a later Add of the same keys does not throw.
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS                    .PS_PROHIBITIONS_HEADER_SIZE, 2);
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS                    .PS_ATTRIBUTE_MANAGER, AttManager);
                AttManager.ProhibitionManager.PrintToFile(oFile, dictSettings,
                    bForce);
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS                    .PS_ATTRIBUTE_MANAGER);
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS                    .PS_PROHIBITIONS_HEADER_SIZE);
            }
        }

        /// <summary>
        /// Reads the user's check state back from the tree built by GetTreeViewNodes. It consumes
        /// nodes from the front: the exercise node at index 0 of colTreeViewNodes is removed so the
        /// next print owner finds its own node there, then the three children are removed in build
        /// order. Returns true if any SetCheckTreeViewNode call returned true.
        /// </summary>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bCheck = false;

            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                // The cast and the fixed child indices assume the tree still has the shape
                // GetTreeViewNodes produced. An exercise node with fewer than three children makes
                // the Children[0] reads below throw.
                CCheckTreeViewNode tnE = (CCheckTreeViewNode) colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);
                if (ExercisePS.SetCheckTreeViewNode(tnE))
                {
                    bCheck = true;
                }

                CCheckTreeViewNode tnTemp = (CCheckTreeViewNode) tnE.Children[0];
                tnE.Children.RemoveAt(0);
                if (DesignSettingsPS.SetCheckTreeViewNode(tnTemp))
                {
                    bCheck = true;
                }

                tnTemp = (CCheckTreeViewNode) tnE.Children[0];
                tnE.Children.RemoveAt(0);
                if (AttributesPS.SetCheckTreeViewNode(tnTemp))
                {
                    bCheck = true;
                }

                tnTemp = (CCheckTreeViewNode) tnE.Children[0];
                tnE.Children.RemoveAt(0);
                if (ProhibitionsPS.SetCheckTreeViewNode(tnTemp))
                {
                    bCheck = true;
                }
            }

            return bCheck;
        }

        /// <summary>
        /// Loads translated text for the attributes and the templates. strPrefix and strHrPrefix
        /// are extended with the exercise name, and because they are value parameters the extension
        /// stays local. For exercise "Cars" and empty inputs, keys start with "Cars_" and readable
        /// labels with "ACA Exercise 'Cars' - ".
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile,
            Dictionary<string, string> dictUnusedTransIds,
            IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            strPrefix += Name + "_";
            strHrPrefix += "ACA Exercise '" + Name + "' - ";

            ((ITranslatable)AttManager).LoadFromLangFile(oLangFile, dictUnusedTransIds,
                oCallback, strPrefix, strHrPrefix);

            // A template is read only when the study has at least one question of its type.
            // SaveToLangFile applies the same test when writing, so for an unchanged study the
            // templates written and the templates read are the same set.
            if (CGlobalVariables.Singleton.Study.QuestionManager
                .GetFirstIdxOfPrefix(
                GetAcaQTypePrefix(EQuestionType.Enum.ACA_CALIBRATION)) != -1)
            {
                ((ITranslatable)ACACalTemplate).LoadFromLangFile(oLangFile, dictUnusedTransIds,
                    oCallback, strPrefix, strHrPrefix);
            }
            if (CGlobalVariables.Singleton.Study.QuestionManager
                .GetFirstIdxOfPrefix(
                GetAcaQTypePrefix(EQuestionType.Enum.ACA_IMPORTANCE)) != -1)
            {
                ((ITranslatable)ACAImpTemplate).LoadFromLangFile(oLangFile, dictUnusedTransIds,
                    oCallback, strPrefix, strHrPrefix);
            }
            if (CGlobalVariables.Singleton.Study.QuestionManager
                .GetFirstIdxOfPrefix(
                GetAcaQTypePrefix(EQuestionType.Enum.ACA_PAIR)) != -1)
            {
                ((ITranslatable)ACAParTemplate).LoadFromLangFile(oLangFile, dictUnusedTransIds,
                    oCallback, strPrefix, strHrPrefix);
            }
            if (CGlobalVariables.Singleton.Study.QuestionManager
                .GetFirstIdxOfPrefix(
                GetAcaQTypePrefix(EQuestionType.Enum.ACA_RATING)) != -1)
            {
                ((ITranslatable)ACARatTemplate).LoadFromLangFile(oLangFile, dictUnusedTransIds,
                    oCallback, strPrefix, strHrPrefix);
            }
        }

        /// <summary>
        /// Writes the attribute text, then the template text of each question type present in the
        /// study, reporting progress per section. Keys get Name and "_" in front, matching
        /// LoadFromLangFile.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile,
            IReportProgress oCallback, string strPrefix)
        {
            strPrefix += Name + "_";

            CAttributeManager oAttMgr = AttManager;

            //Attributes and Levels
            oCallback.SendMessage("Exporting exercise " + Name +
                " attribute text");
            ((ITranslatable)oAttMgr).SaveToLangFile(oLangFile, oCallback, strPrefix);

            // Same presence test as LoadFromLangFile: a template with no questions of its type in
            // the study is not exported.
            if (CGlobalVariables.Singleton.Study.QuestionManager
                .GetFirstIdxOfPrefix(
                GetAcaQTypePrefix(EQuestionType.Enum.ACA_CALIBRATION)) != -1)
            {
                oCallback.SendMessage("Exporting exercise " + Name
                    + " " + EQuestionType.EnumToString(
                    EQuestionType.Enum.ACA_CALIBRATION));
                ((ITranslatable)ACACalTemplate).SaveToLangFile(oLangFile, oCallback,
                    strPrefix);
            }
            if (CGlobalVariables.Singleton.Study.QuestionManager
                .GetFirstIdxOfPrefix(
                GetAcaQTypePrefix(EQuestionType.Enum.ACA_IMPORTANCE)) != -1)
            {
                oCallback.SendMessage("Exporting exercise " + Name
                    + " " + EQuestionType.EnumToString(
                    EQuestionType.Enum.ACA_IMPORTANCE));
                ((ITranslatable)ACAImpTemplate).SaveToLangFile(oLangFile, oCallback,
                    strPrefix);
            }
            if (CGlobalVariables.Singleton.Study.QuestionManager
                .GetFirstIdxOfPrefix(
                GetAcaQTypePrefix(EQuestionType.Enum.ACA_PAIR)) != -1)
            {
                oCallback.SendMessage("Exporting exercise " + Name
                    + " " + EQuestionType.EnumToString(
                    EQuestionType.Enum.ACA_PAIR));
                ((ITranslatable)ACAParTemplate).SaveToLangFile(oLangFile, oCallback,
                    strPrefix);
            }
            if (CGlobalVariables.Singleton.Study.QuestionManager
                .GetFirstIdxOfPrefix(
                GetAcaQTypePrefix(EQuestionType.Enum.ACA_RATING)) != -1)
            {
                oCallback.SendMessage("Exporting exercise " + Name
                    + " " + EQuestionType.EnumToString(
                    EQuestionType.Enum.ACA_RATING));
                ((ITranslatable)ACARatTemplate).SaveToLangFile(oLangFile, oCallback,
                    strPrefix);
            }
        }

        #region IProhibitionsUIUser Members

        public bool AllowProhibitionsInvalidateDesignFile()
        {
            return true;
        }

        #endregion

        #region IQstWriter Members

        /// <summary>
        /// Builds the structured "ACA" item for the question writer. Attributes are always included
        /// and prohibitions only when at least one exists. A "remove_importances" block appears
        /// only when default importances are off, and "randomize_priors" = 1 only when
        /// RandomizePriors is set.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFactory = new CQstItemFactory();

            CQstObject oQstOb = new CQstObject { QstType = "ACA" };
            oQstOb.AddItem("attributes",                AttManager.GetQstObject(oSymbolTables));

            if (AttManager.ProhibitionManager.Count > 0)
            {
                oQstOb.AddItem("prohibitions",
                    AttManager.ProhibitionManager.GetQstObject(oSymbolTables));
            }

            // With EQUAL, or any source other than GROUP_MEANS and SCRIPT, "remove_importances" is
            // still added but carries no settings. Its presence alone marks that default
            // importance questions are off.
            if (!UseDefaultImportances)
            {
                CQstObject oNoDefImp = new CQstObject
                                           {
                                               QstType = "NO_IMP"
                                           };

                if (ImportancesSource == EAcaImportancesSource.Enum.GROUP_MEANS)
                {
                    oNoDefImp.AddItem(
                        "group_means",
                        oFactory.GetNewLong(ImpGroupMeansPrelimResps));
                }
                else if (ImportancesSource == EAcaImportancesSource.Enum.SCRIPT)
                {
                    // One string per attribute, in attribute order, produced by running each
                    // importance script through ScriptMethods.STEP with the symbol tables.
                    // Indexing by 0 to AttManager.Count - 1 relies on the alignment that
                    // VerifyImportancesScript checks.
                    CQstItemList oImps = new CQstItemList();

                    for (int i = 0; i <= AttManager.Count - 1; i++)
                    {
                        oImps.AddItem(
                            oFactory.GetNewString(
                                ScriptMethods.STEP(
                                    AttImportancesScript[i],
                                    oSymbolTables)));
                    }
                    oNoDefImp.AddItem(
                        "set_scores", oImps);
                }
                oQstOb.AddItem("remove_importances",
                    oNoDefImp);
            }

            if (RandomizePriors)
                oQstOb.AddItem("randomize_priors",
                    oFactory.GetNewLong(1));

            return oQstOb;
        }

        #endregion

        #region IPersistant Members

        /// <summary>
        /// Reads the version line and dispatches. Version 3 sets the current reader, clears
        /// conversionNeeded and jumps into case 2 only to share the call and return. Versions 1 and
        /// 2 first ask oStudyFile.ShouldConvert and throw StudyConversionCancelException when it
        /// declines, then pick their own reader. Any other version throws, reporting the stream's
        /// current line.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            int iVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> fnRead = null;
            bool conversionNeeded = true;
            switch (iVersion)
            {
                case CurrentVersion:
                    fnRead = ReadStudyFileCurrentVersion;
                    conversionNeeded = false;
                    goto case 2;
                case 1:
                case 2:
                    if (conversionNeeded && !oStudyFile.ShouldConvert())
                        throw new StudyConversionCancelException(
                            "The study load has been canceled.");
                    // fnRead is still null here only for versions 1 and 2, because the version-3
                    // path set it before its goto.
                    if (fnRead == null)
                        fnRead = (iVersion == 1)
                            ? (Action<CStudyFile>)ReadStudyFileVersion1
                            : ReadStudyFileVersion2;
                    fnRead(oStudyFile);
                    return;
                default:
                    throw new Exception(
                        String.Format(
                            "Invalid study file version on line {0}.",
                            oStudyFile.Stream.Line));
            }
        }

        /// <summary>
        /// Writes every persisted field in a fixed order that ReadStudyFileCurrentVersion reads
        /// back line for line. Any field added, removed or moved here must change there too, or
        /// every later field is read from the wrong lines. Analysis is preceded by a true/false
        /// flag so the reader knows whether analysis data follows.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);

            oStudyFile.Stream.WriteLine(Name);
            oStudyFile.Stream.WriteLine(ExerciseId);

            if (Analysis == null)
            {
                oStudyFile.Stream.WriteLine(false);
            }
            else
            {
                oStudyFile.Stream.WriteLine(true);
                ((IExerciseAna)Analysis).Save(oStudyFile);
            }

            AttManager.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(RandomizePriors);
            oStudyFile.Stream.WriteLine(UseDefaultImportances);
            // The enum is written as its integer and read back by a cast, so the numeric values of
            // EAcaImportancesSource must stay stable for saved files to load correctly.
            oStudyFile.Stream.WriteLine((int) ImportancesSource);
            oStudyFile.Stream.WriteLine(ImpGroupMeansPrelimResps);
            // The scripts are written as text blocks, which LoadAsTextBlocks reads back at the
            // same point in the stream.
            AttImportancesScript.SaveAsTextBlocks(oStudyFile);
            oStudyFile.Stream.WriteLine(CalMaxAtts);
            oStudyFile.Stream.WriteLine(ParMaxAtts);
            oStudyFile.Stream.WriteLine(ParNumAttsAtFirstStage);
            oStudyFile.Stream.WriteLine(ParNumAttsAtLastStage);
            oStudyFile.Stream.WriteLine(ParNumPairsPerStage);
            ACACalTemplate.Save(oStudyFile);
            ACAImpTemplate.Save(oStudyFile);
            ACAParTemplate.Save(oStudyFile);
            ACARatTemplate.Save(oStudyFile);
            ExercisePS.Save(oStudyFile);
            DesignSettingsPS.Save(oStudyFile);
            AttributesPS.Save(oStudyFile);
            ProhibitionsPS.Save(oStudyFile);
        }

        /// <summary>
        /// Reader for version 1 files, which hold only the design numbers and the templates. Name,
        /// id, analysis, attributes, priors settings and print settings are not read and keep
        /// whatever values the object already has. The calibration anchors are read before the
        /// template data but applied after ACACalTemplate.Load, so these values override whatever
        /// that load sets.
        /// </summary>
        public void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            int iCalAnchorMax = oStudyFile.Stream.ReadLineInt32();
            int iCalAnchorMin = oStudyFile.Stream.ReadLineInt32();
            CalMaxAtts = oStudyFile.Stream.ReadLineInt32();
            ParMaxAtts = oStudyFile.Stream.ReadLineInt32();
            ParNumAttsAtFirstStage = oStudyFile.Stream.ReadLineInt32();
            ParNumAttsAtLastStage = oStudyFile.Stream.ReadLineInt32();
            ParNumPairsPerStage = oStudyFile.Stream.ReadLineInt32();

            // Two lines at this position are read and discarded, keeping the stream aligned with
            // the template data that follows.
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();

            ACACalTemplate.Load(oStudyFile);
            ACAImpTemplate.Load(oStudyFile);
            ACAParTemplate.Load(oStudyFile);
            ACARatTemplate.Load(oStudyFile);

            ACACalTemplate.CalAnchorMax = iCalAnchorMax;
            ACACalTemplate.CalAnchorMin = iCalAnchorMin;
        }


        /// <summary>
        /// Reader for version 2 files. It adds the priors settings before the design numbers and
        /// the four print settings after the templates, and handles the anchors and the two
        /// discarded lines the same way as version 1.
        /// </summary>
        public void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            RandomizePriors = oStudyFile.Stream.ReadLineBoolean();
            UseDefaultImportances = oStudyFile.Stream.ReadLineBoolean();
            ImportancesSource = (EAcaImportancesSource.Enum)
                oStudyFile.Stream.ReadLineInt32();
            ImpGroupMeansPrelimResps = oStudyFile.Stream.ReadLineInt32();
            AttImportancesScript.LoadAsTextBlocks(oStudyFile);

            int iCalAnchorMax = oStudyFile.Stream.ReadLineInt32();
            int iCalAnchorMin = oStudyFile.Stream.ReadLineInt32();
            CalMaxAtts = oStudyFile.Stream.ReadLineInt32();
            ParMaxAtts = oStudyFile.Stream.ReadLineInt32();
            ParNumAttsAtFirstStage = oStudyFile.Stream.ReadLineInt32();
            ParNumAttsAtLastStage = oStudyFile.Stream.ReadLineInt32();
            ParNumPairsPerStage = oStudyFile.Stream.ReadLineInt32();

            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();

            ACACalTemplate.Load(oStudyFile);
            ACAImpTemplate.Load(oStudyFile);
            ACAParTemplate.Load(oStudyFile);
            ACARatTemplate.Load(oStudyFile);

            ACACalTemplate.CalAnchorMax = iCalAnchorMax;
            ACACalTemplate.CalAnchorMin = iCalAnchorMin;

            ExercisePS.Load(oStudyFile);
            DesignSettingsPS.Load(oStudyFile);
            AttributesPS.Load(oStudyFile);
            ProhibitionsPS.Load(oStudyFile);
        }

        /// <summary>
        /// Current-format reader, mirroring Save field for field. When the analysis flag is false,
        /// Analysis is set to null, so an analysis held before the load does not survive it.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Name = oStudyFile.Stream.ReadLine();
            ExerciseId = oStudyFile.Stream.ReadLineInt32();

            if (oStudyFile.Stream.ReadLineBoolean())
            {
                // A new analysis object is created before loading, so file data never lands in an
                // instance that existed before.
                Analysis = new CAcaExerciseAna();
                ((IExerciseAna)Analysis).Load(oStudyFile);
            }
            else
            {
                Analysis = null;
            }
            AttManager.Load(oStudyFile);
            RandomizePriors = oStudyFile.Stream.ReadLineBoolean();
            UseDefaultImportances = oStudyFile.Stream.ReadLineBoolean();
            ImportancesSource = (EAcaImportancesSource.Enum)
                oStudyFile.Stream.ReadLineInt32();
            ImpGroupMeansPrelimResps = oStudyFile.Stream.ReadLineInt32();
            AttImportancesScript.LoadAsTextBlocks(oStudyFile);
            CalMaxAtts = oStudyFile.Stream.ReadLineInt32();
            ParMaxAtts = oStudyFile.Stream.ReadLineInt32();
            ParNumAttsAtFirstStage = oStudyFile.Stream.ReadLineInt32();
            ParNumAttsAtLastStage = oStudyFile.Stream.ReadLineInt32();
            ParNumPairsPerStage = oStudyFile.Stream.ReadLineInt32();
            ACACalTemplate.Load(oStudyFile);
            ACAImpTemplate.Load(oStudyFile);
            ACAParTemplate.Load(oStudyFile);
            ACARatTemplate.Load(oStudyFile);
            ExercisePS.Load(oStudyFile);
            DesignSettingsPS.Load(oStudyFile);
            AttributesPS.Load(oStudyFile);
            ProhibitionsPS.Load(oStudyFile);
        }



        #endregion

        #region IEventListener Members

        /// <summary>
        /// Adds the exercise's study errors to oResults, each message prefixed with "ACA Exercise
        /// 'Name' - ". Attribute and level counts are checked against the licensed maximums, each
        /// template checks itself, and the question placement rules follow.
        /// </summary>
        public void StudyVerify(CStudy oStudy,
            CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            string strPrefix = "ACA Exercise '" + Name + "' - ";

            AttManager.StudyVerify(oStudy, oSymbolTables,
                CGlobalVariables.Singleton.LicenseManager.MaxAcaAtts,
                CGlobalVariables.Singleton.LicenseManager.MaxAcaLevs,
                oResults, strPrefix);

            ACARatTemplate.StudyVerify(oStudy, oSymbolTables, oResults,
                strPrefix);
            ACAImpTemplate.StudyVerify(oStudy, oSymbolTables, oResults,
                strPrefix);
            ACAParTemplate.StudyVerify(oStudy, oSymbolTables, oResults,
                strPrefix);
            ACACalTemplate.StudyVerify(oStudy, oSymbolTables,
                oResults, strPrefix);

            // The six dependency checks enforce the sequence rating, importance, pair,
            // calibration. Each earlier type must end before each later type begins, and must not
            // share a page with it.
            VerifyQuestionDependencies(oStudy, oResults,
                EQuestionType.Enum.ACA_RATING, EQuestionType.Enum.ACA_IMPORTANCE,
                strPrefix);
            VerifyQuestionDependencies(oStudy, oResults,
                EQuestionType.Enum.ACA_RATING, EQuestionType.Enum.ACA_PAIR,
                strPrefix);
            VerifyQuestionDependencies(oStudy, oResults,
                EQuestionType.Enum.ACA_RATING,
                EQuestionType.Enum.ACA_CALIBRATION, strPrefix);
            VerifyQuestionDependencies(oStudy, oResults,
                EQuestionType.Enum.ACA_IMPORTANCE,
                EQuestionType.Enum.ACA_PAIR, strPrefix);
            VerifyQuestionDependencies(oStudy, oResults,
                EQuestionType.Enum.ACA_IMPORTANCE,
                EQuestionType.Enum.ACA_CALIBRATION, strPrefix);
            VerifyQuestionDependencies(oStudy, oResults,
                EQuestionType.Enum.ACA_PAIR,
                EQuestionType.Enum.ACA_CALIBRATION, strPrefix);
            // Pair and calibration questions must also appear in numeric order among themselves.
            VerifyQuestionOrder(oStudy, oResults, EQuestionType.Enum.ACA_PAIR,
                strPrefix);
            VerifyQuestionOrder(oStudy, oResults,
                EQuestionType.Enum.ACA_CALIBRATION, strPrefix);
            VerifyCalibrationHorizontalAlignment(oStudy, oResults,
                strPrefix);
            VerifyImportancesScript(oSymbolTables, oResults, strPrefix);

            // The first-page rules apply only in NORMAL and TEST study modes.
            if (oStudy.StudyMode==EStudyMode.Enum.NORMAL || oStudy.StudyMode==EStudyMode.Enum.TEST)
            {
                if (RandomizePriors)
                {
                    VerifyQuestionNotOnFirstPage(oStudy, oResults,
                        "{0} questions are not allowed on the first page " +
                        "when involved in an ACA Priors randomization.",
                        EQuestionType.Enum.ACA_RATING, strPrefix);
                    VerifyQuestionNotOnFirstPage(oStudy, oResults,
                        "{0} questions are not allowed on the first page " +
                        "when involved in an ACA Priors randomization.",
                        EQuestionType.Enum.ACA_IMPORTANCE, strPrefix);
                }
                // Randomized rating level order, even with RandomizePriors off, also triggers the
                // rating first-page check.
                if (ACARatTemplate.RandomizeLevelOrder)
                {
                    VerifyQuestionNotOnFirstPage(oStudy, oResults,
                        "{0} questions are not allowed on the first page " +
                        "when involved in an ACA Priors randomization.",
                        EQuestionType.Enum.ACA_RATING, strPrefix);
                }
                // In these modes the first pair question may never be on the first page.
                VerifyQuestionNotOnFirstPage(oStudy, oResults,
                    "{0} questions are not allowed on the first page.",
                    EQuestionType.Enum.ACA_PAIR, strPrefix);
            }

            // The randomization and loop checks below run in every study mode, including PREVIEW.
            VerifyNoQuestionRandomization(oStudy, oResults,
                EQuestionType.Enum.ACA_PAIR);
            VerifyNoQuestionRandomization(oStudy, oResults,
                EQuestionType.Enum.ACA_CALIBRATION);

            VerifyNoPageRandomization(oStudy, oResults);
            VerifyBlockRandomization(oStudy, oResults, strPrefix);
            VerifyNoLoop(oStudy, oResults, strPrefix);
        }

        /// <summary>
        /// Reports an error when some, but not all, questions named with this exercise's Name and
        /// "_" sit in a random block. iBlkIdx comes back zero-based and is shown one-based.
        /// </summary>
        private void VerifyBlockRandomization(CStudy oStudy,
            CVerifyResultCollection oResults, string strPrefix)
        {
            int iBlkIdx = 0;

            if (oStudy.QuestionManager.IsPrefixPartiallyInRandomBlock(
                Name + "_", ref iBlkIdx))
            {
                oResults.Add(new CVerifyResult
                                 {
                                     ErrorLevel =
                                         2,
                                     ErrorMessage =
                                         strPrefix +
                                         string.
                                             Format(
                                                 "The exercise is " +
                                                 "partially in a random " +
                                                 "block of " +
                                                 "Randomized Blocks Set {0}" +
                                                 ".  The entire exercise " +
                                                 "must be contained in a " +
                                                 "single block.",
                                                 iBlkIdx + 1)
                                 });
            }
        }

        /// <summary>
        /// With a horizontal calibration layout, the iNumQ entries starting at the first
        /// calibration question must all be calibration questions. Page breaks are entries in the
        /// list too, so Cal1, PageBreak, Cal2 fails at the second entry. When iNumQ is 0 the loop
        /// does not run and nothing is reported.
        /// </summary>
        private void VerifyCalibrationHorizontalAlignment(CStudy oStudy,
            CVerifyResultCollection oResults, string strPrefix)
        {
            if (ACACalTemplate.Layout == EQuestionLayout.Enum.HORIZONTAL)
            {
                int iNumQ =
                    oStudy.QuestionManager.GetNumQuestionsWithPrefix(
                        GetAcaQTypePrefix(
                            EQuestionType.Enum.ACA_CALIBRATION));
                int iFirstQIdx =
                    oStudy.QuestionManager.GetFirstIdxOfPrefix(
                        GetAcaQTypePrefix(
                            EQuestionType.Enum.ACA_CALIBRATION));
                bool bAllACACal = true;

                for (int i = 0; i < iNumQ; i++)
                {
                    if (oStudy.QuestionManager[iFirstQIdx + i].QuestionType
                        != EQuestionType.Enum.ACA_CALIBRATION)
                    {
                        bAllACACal = false;
                        break;
                    }
                }
                if (!bAllACACal)
                {
                    oResults.Add(new CVerifyResult
                                     {
                                         ErrorLevel = 2,
                                         ErrorMessage =
                                             strPrefix +
                                             "Calibration Questions - " +
                                             "Format - With the ACA Calibration"
                                             +
                                             " question layout set to horizo" +
                                             "ntal, all ACA Calibration " +
                                             "questions must be consecutive " +
                                             "and on the same page.  Please " +
                                             "reposition the ACA Calibration" +
                                             " questions or change the layou" +
                                             "t to vertical."
                                     });
                }
            }
        }

        /// <summary>
        /// Checked only when scripts are the importance source. A count mismatch is reported once,
        /// as blank importances. Otherwise each script is checked as a numeric expression under a
        /// one-based "Attribute n Importance Script - " prefix.
        /// </summary>
        private void VerifyImportancesScript(CSymbolTables oSymbolTables,
            CVerifyResultCollection oResults,
            string strPrefix)
        {
            if (!UseDefaultImportances &&
                ImportancesSource == EAcaImportancesSource.Enum.SCRIPT)
            {
                strPrefix += "Design - Importance Format - ";
                if (AttManager.Count != AttImportancesScript.Count)
                {
                    oResults.Add(new CVerifyResult
                                     {
                                         ErrorLevel = 2,
                                         ErrorMessage =
                                             strPrefix +
                                             "One or more of the " +
                                             "attribute importances " +
                                             "have been left blank.  " +
                                             "Please specify an importance" +
                                             " for each attribute " +
                                             "by opening the ACA Settings" +
                                             " dialog and clicking on the" +
                                             " \"Specify Questions...\" " +
                                             "button on the " +
                                             "\"Priors\" tab."
                                     });
                }
                else
                {
                    for (int i = 0; i <= AttManager.Count - 1; i++)
                    {
                        ScriptMethods.VerifyNumericExpression(
                            AttImportancesScript[i], oSymbolTables, oResults,
                            strPrefix + "Attribute " + (i + 1) +
                            " Importance Script - ");
                    }
                }
            }

        }

        /// <summary>
        /// Scans every question in the study, not only this exercise's. The switch breaks out for
        /// the four ACA types and continue skips all other types, so only ACA questions reach the
        /// page-randomization test. Its messages carry no exercise prefix.
        /// </summary>
        private static void VerifyNoPageRandomization(CStudy oStudy,
            CVerifyResultCollection oResults)
        {
            for (int i = 0; i < oStudy.QuestionManager.Count; i++)
            {
                switch (oStudy.QuestionManager[i].QuestionType)
                {
                    case EQuestionType.Enum.ACA_CALIBRATION:
                    case EQuestionType.Enum.ACA_IMPORTANCE:
                    case EQuestionType.Enum.ACA_PAIR:
                    case EQuestionType.Enum.ACA_RATING:
                        break;
                    default:
                        continue;
                }

                if (oStudy.QuestionManager.IsQuestionInvolvedInPageRandomizationByIdx(
                        i))
                {
                    oResults.Add(new CVerifyResult
                                     {
                                         ErrorLevel = 2,
                                         ErrorMessage =
                                             "Randomize Pages - " +
                                             string.Format(
                                                 "The question '{0}' is" +
                                                 " involved in a page" +
                                                 " randomization sequence" +
                                                 ".  {1} questions may not" +
                                                 " be randomized in a " +
                                                 "page randomization.",
                                                 oStudy.QuestionManager[i]
                                                     .Name,
                                                 EQuestionType.EnumToString(
                                                     oStudy.QuestionManager[i]
                                                         .QuestionType))
                                     });
                }

            }
        }

        /// <summary>
        /// Like VerifyNoPageRandomization, checks every ACA-type question in the study. When
        /// GlobalMethods.VerifyQuestionNotInLoop returns false it has filled oResult, and the
        /// exercise prefix is added to that message before it is stored.
        /// </summary>
        private static void VerifyNoLoop(CStudy oStudy,
            CVerifyResultCollection oResults,
            string strPrefix)
        {
            foreach (IQuestion oQst in oStudy.QuestionManager.Where(
                q => CACAManager.IsACAType(q.QuestionType)))
            {
                CVerifyResult oResult;

                if (!GlobalMethods.VerifyQuestionNotInLoop(oStudy, oQst,
                        "The {0} question '{1}' is involved in a loop.  {0} q"
                        + "uestions may not be included in a loop.",
                        out oResult))
                {
                    oResult.ErrorMessage = strPrefix + oResult.ErrorMessage;
                    oResults.Add(oResult);
                }
            }
        }

        /// <summary>
        /// Checks the names prefix + 1 through prefix + N, where N is the number of questions
        /// carrying the prefix. Because it looks questions up by number, it assumes the type's
        /// questions are numbered 1 to N.
        /// </summary>
        private void VerifyNoQuestionRandomization(CStudy oStudy,
            CVerifyResultCollection oResults, EQuestionType.Enum enumType)
        {
            string str = GetAcaQTypePrefix(enumType);
            int iNumQ = oStudy.QuestionManager.GetNumQuestionsWithPrefix(str);
            for (int i = 0; i <= iNumQ - 1; i++)
            {
                string strQName = str + (i + 1);
                if (oStudy.QuestionManager
                    .IsQuestionInvolvedInQuestionRandomization(strQName))
                {
                    oResults.Add(new CVerifyResult
                                     {
                                         ErrorLevel = 2,
                                         ErrorMessage =
                                             "Randomize Questions on a Page - " +
                                             string.Format(
                                                 "The question '{0}' is " +
                                                 "involved in a question " +
                                                 "randomization sequence.  " +
                                                 "{1} questions may not be " +
                                                 "randomized in a question " +
                                                 "randomization.",
                                                 strQName,
                                                 EQuestionType.EnumToString
                                                     (enumType))
                                     });
                }
            }
        }

        /// <summary>
        /// Skipped in PREVIEW mode. Compares the last question of enumBefore with the first
        /// question of enumAfter; if either type has no questions, nothing is checked. Example:
        /// ratings at indices 3 and 4 with the first importance at 2 give 4 &gt; 2, an order error.
        /// An importance at 5 on the same page as index 4 gives the same-page error instead.
        /// </summary>
        private void VerifyQuestionDependencies(CStudy oStudy,
            CVerifyResultCollection oResults, EQuestionType.Enum enumBefore,
            EQuestionType.Enum enumAfter, string strPrefix)
        {
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
            {
                int iLastIdxBefore =
                    oStudy.QuestionManager.GetLastIdxOfPrefix(
                        GetAcaQTypePrefix(enumBefore));
                if (iLastIdxBefore >= 0)
                {
                    int iFirstIdxAfter =
                        oStudy.QuestionManager.GetFirstIdxOfPrefix(
                            GetAcaQTypePrefix(enumAfter));
                    if (iFirstIdxAfter >= 0)
                    {
                        if (iLastIdxBefore > iFirstIdxAfter)
                        {
                            oResults.Add(new CVerifyResult
                                             {
                                                 ErrorLevel =
                                                     2,
                                                 ErrorMessage =
                                                     strPrefix +
                                                     string.
                                                         Format(
                                                             "All " +
                                                             "{0} " +
                                                             "questions " +
                                                             "must " +
                                                             "come " +
                                                             "before " +
                                                             "all " +
                                                             "{1} " +
                                                             "questions " +
                                                             "in " +
                                                             "the " +
                                                             "questionnaire" +
                                                             ".",
                                                             EQuestionType.
                                                                 EnumToString(
                                                                     enumBefore),
                                                             EQuestionType.
                                                                 EnumToString(
                                                                     enumAfter))
                                             });
                        }
                        else if (oStudy.QuestionManager.OnSamePage(
                            iLastIdxBefore, iFirstIdxAfter))
                        {
                            oResults.Add(new CVerifyResult
                                             {
                                                 ErrorLevel =
                                                     2,
                                                 ErrorMessage =
                                                     strPrefix +
                                                     string.
                                                         Format(
                                                             "{0} " +
                                                             "questions " +
                                                             "and " +
                                                             "{1} " +
                                                             "questions " +
                                                             "may not be " +
                                                             "on the " +
                                                             "same " +
                                                             "page.",
                                                             EQuestionType.
                                                                 EnumToString(
                                                                     enumBefore),
                                                             EQuestionType.
                                                                 EnumToString(
                                                                     enumAfter))
                                             });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// strErrorMessage holds a {0} that receives the question type's display name. Only the
        /// first question of the type is examined, and page number 1 counts as the first page.
        /// </summary>
        private void VerifyQuestionNotOnFirstPage(CStudy oStudy,
            CVerifyResultCollection oResults,
            string strErrorMessage, EQuestionType.Enum enumQType,
            string strPrefix)
        {
            int iFirstIdx =
                oStudy.QuestionManager.GetFirstIdxOfPrefix(
                    GetAcaQTypePrefix(enumQType));
            if ((iFirstIdx >= 0) &&
                (oStudy.QuestionManager.GetPageNum(iFirstIdx) == 1))
            {
                oResults.Add(new CVerifyResult
                                 {
                                     ErrorLevel = 2,
                                     ErrorMessage =
                                         (strPrefix + "Question '" +
                                          oStudy.QuestionManager[iFirstIdx]
                                              .Name + "' - " +
                                          string.Format(
                                              strErrorMessage,
                                              EQuestionType.EnumToString(
                                                  enumQType)))
                                 });
            }
        }

        /// <summary>
        /// Skipped in PREVIEW mode. Walks numbers 1 to N and requires each question's index to be
        /// at least the previous one's; the first violation adds one error and returns. Example:
        /// Pair1 at index 10 and Pair2 at index 8 report that Pair1 comes after Pair2, since prefix
        /// + i names the previous question and strQName the current one.
        /// </summary>
        private void VerifyQuestionOrder(CStudy oStudy,
            CVerifyResultCollection oResults,
            EQuestionType.Enum enumType, string strPrefix)
        {
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
            {
                int i;
                int iLastIdx = -1;
                string strQName;
                int iNumQ =
                    oStudy.QuestionManager.GetNumQuestionsWithPrefix(
                        GetAcaQTypePrefix(enumType));
                for (i = 0; i < iNumQ; i++)
                {
                    strQName = GetAcaQTypePrefix(enumType) + (i + 1);
                    int iIdx = oStudy.QuestionManager.GetQuestionIndex(strQName);
                    if (iIdx < iLastIdx)
                    {
                        oResults.Add(new CVerifyResult
                                         {
                                             ErrorLevel = 2,
                                             ErrorMessage =
                                                 strPrefix +
                                                 string.Format(
                                                     "{0} questions " +
                                                     "must be in the " +
                                                     "correct numeric" +
                                                     " order.  " +
                                                     "Currently " +
                                                     "question '{1}'" +
                                                     " comes after " +
                                                     "question '{2}'.",
                                                     EQuestionType.
                                                         EnumToString(enumType),
                                                     GetAcaQTypePrefix(enumType)
                                                         + i, strQName)
                                         });
                        return;
                    }
                    iLastIdx = iIdx;
                }
            }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Deep-copies the sub-objects through their own Clone methods and copies the value
        /// settings. Analysis is not assigned, so the copy keeps the constructor's null and has no
        /// analysis.
        /// </summary>
        public CAcaExercise Clone()
        {
            return new CAcaExercise
                       {
                           Name = Name,
                           ExerciseId = ExerciseId,
                           AttManager = AttManager.Clone(),
                           ACACalTemplate = ACACalTemplate.Clone(),
                           ACAImpTemplate = ACAImpTemplate.Clone(),
                           ACAParTemplate = ACAParTemplate.Clone(),
                           ACARatTemplate = ACARatTemplate.Clone(),
                           AttImportancesScript = AttImportancesScript.Clone(),
                           CalMaxAtts = CalMaxAtts,
                           ImpGroupMeansPrelimResps = ImpGroupMeansPrelimResps,
                           ImportancesSource = ImportancesSource,
                           ParMaxAtts = ParMaxAtts,
                           ParNumAttsAtFirstStage = ParNumAttsAtFirstStage,
                           ParNumAttsAtLastStage = ParNumAttsAtLastStage,
                           ParNumPairsPerStage = ParNumPairsPerStage,
                           RandomizePriors = RandomizePriors,
                           UseDefaultImportances = UseDefaultImportances,
                           ExercisePS = ExercisePS.Clone(),
                           DesignSettingsPS = DesignSettingsPS.Clone(),
                           AttributesPS = AttributesPS.Clone(),
                           ProhibitionsPS = ProhibitionsPS.Clone()
                       };
        }

        #endregion

        #region CAcaExercise Members

        /// <summary>
        /// Builds the name prefix shared by all questions of one type in this exercise. For Name
        /// "Cars", ACA_PAIR gives "Cars_Pair", and the questions are "Cars_Pair1", "Cars_Pair2" and
        /// so on. Non-ACA types give an empty string.
        /// </summary>
        public string GetAcaQTypePrefix(EQuestionType.Enum enumType)
        {
            switch (enumType)
            {
                case EQuestionType.Enum.ACA_CALIBRATION:
                    return Name + "_Calibration";
                case EQuestionType.Enum.ACA_PAIR:
                    return Name + "_Pair";
                case EQuestionType.Enum.ACA_IMPORTANCE:
                    return Name + "_Importance";
                case EQuestionType.Enum.ACA_RATING:
                    return Name + "_Rating";
                default:
                    return "";
            }
        }

        /// <summary>
        /// A null oQuestMgr falls back to the question manager registered with the event manager
        /// under "CQuestionManager". HasACAQuestions and GetNumACAQuestionsTotal use the same
        /// fallback.
        /// </summary>
        public int GetNumACAQuestions(EQuestionType.Enum enumType, CQuestionManager oQuestMgr)
        {
            if (oQuestMgr == null)
            {
                oQuestMgr =
                    (CQuestionManager)
                    CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            }

            string strprefix = GetAcaQTypePrefix(enumType);
            int iCount = oQuestMgr.GetNumQuestionsWithPrefix(strprefix);
            return iCount;
        }

        public int GetNumACAQuestionsTotal(CQuestionManager oQuestMgr)
        {
            if (oQuestMgr == null)
            {
                oQuestMgr =
                    (CQuestionManager)
                    CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            }

            // Counts ACA-type questions whose name starts with the exercise name and "_", ignoring case.
            return oQuestMgr.Count(
                q =>
                q != null && CACAManager.IsACAType(q.QuestionType) &&
                q.Name.StartsWith(Name + "_", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Strips the type prefix and parses the rest: for Name "Cars", "Cars_Pair12" with ACA_PAIR
        /// gives 12. int.Parse throws when the remainder is not an integer, so strQName must start
        /// with the prefix of the given type.
        /// </summary>
        public int GetQuestionNum(string strQName, EQuestionType.Enum enumQType)
        {
            string strPrefix = GetAcaQTypePrefix(enumQType);
            return (int.Parse(strQName.Substring(strPrefix.Length)));
        }

        ///<summary>
        ///If #atts is more than 20, 20 is allowed.  Otherwise #atts.
        ///</summary>
        public int GetMaxPairMaxAtts()
        {
            // Caps the pairs attribute maximum at 20. With 25 attributes this returns 20; with 8
            // it returns 8.
            if (AttManager.Count <= 20)
            {
                return (AttManager.Count);
            }
            else
            {
                return 20;
            }
        }

        /// <summary>
        /// Suggests pair settings from the attribute data. Questions = 3 × (LevelCount − Count − 1)
        /// − LevelCount, clamped to the range 10 to 30. With Count 5 and LevelCount 20 that is 3 ×
        /// 14 − 20 = 22, giving 10 pairs per stage. With Count 4 and LevelCount 12 it is 21 − 12 =
        /// 9, raised to 10, giving 4 per stage.
        /// </summary>
        public void GetRecommendedACAPairSettings(out int iParMaxAtts,
                                                  out int iParNumAttsAtFirstStage,
                                                  out int iParNumAttsAtLastStage,
                                                  out int iParNumPairsPerStage,
                                                  out int iParNumQuestions)
        {
            iParMaxAtts = GetMaxPairMaxAtts();

            iParNumAttsAtFirstStage = 2;
            iParNumAttsAtLastStage = 2;

            // The first stage always suggests 2 attributes per question. The last stage suggests 3
            // once there are more than 2 attributes.
            if (AttManager.Count > 2)
            {
                iParNumAttsAtLastStage = 3;
            }

            iParNumQuestions = (3 *
                                (AttManager.LevelCount - AttManager.Count - 1)) -
                               AttManager.LevelCount;

            if (iParNumQuestions < 10)
            {
                iParNumQuestions = 10;
            }
            else if (iParNumQuestions > 30)
            {
                iParNumQuestions = 30;
            }
            // Pairs per stage follow the clamped question count: exactly 10 questions give 4, 11
            // to 15 give 6, and 16 to 30 give 10.
            if (iParNumQuestions <= 10)
            {
                iParNumPairsPerStage = 4;
            }
            else if (iParNumQuestions < 16)
            {
                iParNumPairsPerStage = 6;
            }
            else
            {
                iParNumPairsPerStage = 10;
            }
        }

        /// <summary>
        /// Suggests min(Count, 6) attributes per calibration concept, with 3 concepts when that
        /// number is 2 or 3 and 5 concepts otherwise. So 1 attribute, or 4 to 6 attributes, give 5
        /// concepts.
        /// </summary>
        public void GetRecommendedACACalSettings(out int iCalMaxAtts, out int iCalNumQuestions)
        {
            iCalMaxAtts = AttManager.Count;

            if (iCalMaxAtts > 6)
            {
                iCalMaxAtts = 6;
            }

            if ((iCalMaxAtts == 2) || (iCalMaxAtts == 3))
            {
                iCalNumQuestions = 3;
            }
            else
            {
                iCalNumQuestions = 5;
            }
        }

        /// <summary>
        /// Applies committed changes. Attribute and level messages carry the exercise key in
        /// varArgs[0] and are ignored for other exercises. The remaining arguments are: for
        /// ADD_LEVELS, attribute index, insert index and CLevel[]; for DELETE_LEVELS and the level
        /// moves, attribute index and level indices; for attribute deletes and moves, the attribute
        /// indices.
        /// </summary>
        public void HandleActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
            CLevel[] aoLevels;

            switch (enumMessage)
            {
                    #region Attribute and Level handling

                case EEventMessage.Enum.ADD_ATTRIBUTES:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleAddAttributes(varArgs);
                    }
                    break;
                case EEventMessage.Enum.ADD_LEVELS:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        aoLevels = (CLevel[]) varArgs[3];
                        HandleAddLevels(Convert.ToInt32(varArgs[1]),
                                        Convert.ToInt32(varArgs[2]),
                                        aoLevels);
                    }
                    break;
                case EEventMessage.Enum.DELETE_ATTRIBUTES:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleDeleteAttributes((IList<int>)varArgs[1]);
                    }
                    break;
                case EEventMessage.Enum.DELETE_LEVELS:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleDeleteLevels(Convert.ToInt32(varArgs[1]),
                                           (IList<int>)varArgs[2]);
                    }
                    break;
                case EEventMessage.Enum.MOVE_ATTRIBUTES_DOWN:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleMoveAttsDown((IList<int>)varArgs[1]);
                    }
                    break;
                case EEventMessage.Enum.MOVE_ATTRIBUTES_UP:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleMoveAttsUp((IList<int>)varArgs[1]);
                    }
                    break;
                case EEventMessage.Enum.MOVE_LEVELS_DOWN:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleMoveLevsDown(Convert.ToInt32(varArgs[1]),
                                                   (IList<int>)varArgs[2]);
                    }
                    break;
                case EEventMessage.Enum.MOVE_LEVELS_UP:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleMoveLevsUp(Convert.ToInt32(varArgs[1]),
                                                 (IList<int>)varArgs[2]);
                    }
                    break;
                case EEventMessage.Enum.APRIORI_ATTRIBUTES:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleAprioriAttributes();
                    }
                    break;
                #endregion

                // RENAME_QUESTION carries no exercise key. Every exercise receives it, and
                // HandleRenameQuestion compares the old name with Name itself.
                case EEventMessage.Enum.RENAME_QUESTION:
                    HandleRenameQuestion(Convert.ToString(varArgs[0]),
                        Convert.ToString(varArgs[1]));
                    break;
            }
        }

        /// <summary>
        /// Asked before a change is committed: setting bCancel vetoes it, and strError explains
        /// why. Only additions and deletions are examined here; moves and a priori changes are not.
        /// </summary>
        public void HandleQueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {
            CAttribute[] aoAttributes;              //Add Atts
            CLevel[] aoLevels;                      //Add Levels
            IList<int> oAttIdxs;                   //Delete Atts
            ArrayList oOldQuestionTypeAndName;  //Delete Questions

            switch (enumMessage)
            {
                    #region Attribute and Level handling

                case EEventMessage.Enum.ADD_ATTRIBUTES:
                    if (varArgs[0].ToString() == ExerciseKey)
                    {
                        // For ADD_ATTRIBUTES, varArgs[2] holds the attributes to add; only their
                        // number matters to the license check.
                        aoAttributes = (CAttribute[])varArgs[2];
                        QueryAddAttributes(aoAttributes, ref bCancel, ref strError);
                    }
                    break;
                case EEventMessage.Enum.ADD_LEVELS:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        aoLevels = (CLevel[])varArgs[3];
                        QueryAddLevels(Convert.ToInt32(varArgs[1]), aoLevels,
                            ref bCancel, ref strError);
                    }
                    break;
                case EEventMessage.Enum.DELETE_ATTRIBUTES:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        oAttIdxs = (IList<int>)varArgs[1];
                        QueryDeleteAttributes(oAttIdxs, ref bCancel, ref strError);
                    }
                    break;
                case EEventMessage.Enum.DELETE_LEVELS:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        oAttIdxs = (IList<int>)varArgs[2];
                        QueryDeleteLevels(Convert.ToInt32(varArgs[1]), oAttIdxs,
                            ref bCancel, ref strError);
                    }
                    break;
                #endregion

                // DELETE_QUESTIONS carries a flat ArrayList of type and name pairs with no
                // exercise key, so QueryDeleteQuestions matches names to this exercise itself.
                case EEventMessage.Enum.DELETE_QUESTIONS:
                    oOldQuestionTypeAndName = (ArrayList)varArgs[0];
                    QueryDeleteQuestions(oOldQuestionTypeAndName, ref bCancel);
                    break;
            }
        }

        public bool HasACAQuestions(CQuestionManager oQuestMgr)
        {
            if (oQuestMgr == null)
            {
                oQuestMgr =
                    (CQuestionManager)
                    CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            }

            // Matches ACA-type questions whose name starts with the exercise name and "_". This
            // is true as soon as one matching question exists.
            return oQuestMgr.Any(q =>
                q != null && CACAManager.IsACAType(q.QuestionType) &&
                q.Name.StartsWith(Name + "_", StringComparison.OrdinalIgnoreCase));
        }

        public void Initialize(int lExerciseId)
        {
            ExerciseId = lExerciseId;
        }

        /// <summary>
        /// Compares the attribute count with the licensed ACA maximum. strError is cleared first
        /// and filled only when the limit is exceeded.
        /// </summary>
        public bool IsLicenseExceeded(bool bError, ref string strError)
        {
            int iAtts = AttManager.Count;
            int iLicenseAtts = CGlobalVariables.Singleton.LicenseManager.MaxAcaAtts;
            bool bExceeded = false;

            strError = "";

            if (iAtts > iLicenseAtts)
            {
                bExceeded = true;
                strError = "ACA excercise '" + Name + "' - " +
                    String.Format("The number of attributes ({0}) in the exercise exceeds the licensed number of attributes ({1}).  " +
                                  "Please reduce the number of attributes or contact Contoso Labs to upgrade the system size.", iAtts,
                                  iLicenseAtts);
            }
            return bExceeded;
        }

        /// <summary>
        /// Clears the four templates' error strings before a preview.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy,
                                        CStudy oPreviewStudy)
        {
            ACARatTemplate.ErrorString = "";
            ACAImpTemplate.ErrorString = "";
            ACAParTemplate.ErrorString = "";
            ACACalTemplate.ErrorString = "";
        }

        /// <summary>
        /// DeleteQuestionsAbove with a limit of 0 removes every question of each type, each
        /// together with its page break, notifying listeners for each one.
        /// </summary>
        public void RemoveAllAcaQuestions()
        {
            CQuestionManager oQuestMgr =
                (CQuestionManager)
                CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            DeleteQuestionsAbove(EQuestionType.Enum.ACA_RATING, 0, oQuestMgr);
            DeleteQuestionsAbove(EQuestionType.Enum.ACA_IMPORTANCE, 0, oQuestMgr);
            DeleteQuestionsAbove(EQuestionType.Enum.ACA_PAIR, 0, oQuestMgr);
            DeleteQuestionsAbove(EQuestionType.Enum.ACA_CALIBRATION, 0, oQuestMgr);
        }

        /// <summary>
        /// Brings the number of questions of one type to lCount, inserting or deleting at the
        /// high-numbered end. The question and name managers are looked up from the event manager
        /// on every call.
        /// </summary>
        public void SetNumACAQuestions(EQuestionType.Enum enumType, int lCount, int lPreferredQIdx)
        {
            List<IQuestion> aoQuestions = new List<IQuestion>();
            string strName = "";
            string strExisting = "";

            CQuestionManager oQuestMgr =
                (CQuestionManager)
                CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            CNameManager oNameMgr =
                (CNameManager)
                CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

            // For rating and importance the count is set by the design, whatever lCount says:
            // AttManager.Count when default importances are on, 0 otherwise. Callers therefore
            // pass -1 for importance.
            if (IsPriorType(enumType))
            {
                lCount = ((UseDefaultImportances) ? (AttManager.Count) : (0));
            }
            else
            {
                // For pair and calibration, the priors are prepared first. Rating questions are
                // created only if none exist, while importance questions are always resynchronized
                // through the recursive call, which takes the prior branch.
                if (GetNumACAQuestions(EQuestionType.Enum.ACA_RATING, oQuestMgr) == 0)
                {
                    SetNumACARatQuestions(lPreferredQIdx);
                }
                SetNumACAQuestions(EQuestionType.Enum.ACA_IMPORTANCE, -1, lPreferredQIdx);
            }

            // Growing case. Prior types go 3 per page and the others 1 per page, and new numbers
            // continue from the highest existing number rather than from the count. Example: a
            // pair type with none existing and lCount 3 builds Cars_Pair1, PageBreak, Cars_Pair2,
            // PageBreak, Cars_Pair3. Importance with 5 builds Importance1 to 3, a page break, then
            // Importance4 and 5.
            if (lCount > GetNumACAQuestions(enumType, oQuestMgr))
            {
                int lAQPerPage = (IsPriorType(enumType) ? (3) : (1));
                int lQIdx = oQuestMgr.GetMaxQuestionNumFromPrefix(GetAcaQTypePrefix(enumType));
                int lPerPageCount = 0;

                for (int i = GetNumACAQuestions(enumType, oQuestMgr); i < lCount; i++)
                {
                    if (lPerPageCount == lAQPerPage)
                    {
                        lPerPageCount = 0;
                        // AddMangleIfVerified fills strName with a page-break name for each break;
                        // the same strExisting and strName variables are reused for every break.
                        oNameMgr.AddMangleIfVerified("PageBreak",
                            ENameType.Enum.PAGE_BREAK, ref strExisting, ref strName);
                        aoQuestions.Add(new CQuestion
                                            {
                                                Name = strName,
                                                QuestionType = EQuestionType.Enum.PAGE_BREAK
                                            });
                    }
                    lQIdx++;
                    lPerPageCount++;
                    aoQuestions.Add(new CAcaQuestion
                                        {
                                            Name = GetAcaQTypePrefix(enumType) + lQIdx,
                                            QuestionType = enumType
                                        });
                }
                if (aoQuestions.Count > 0)
                {
                    //Determine where the questions should be put.
                    int lInsertQIdx = DetermineQuestionIndexAtEnd(enumType, lPreferredQIdx, oQuestMgr);

                    //Insert a new page if necessary
                    if ((lInsertQIdx > 0) &&
                        (oQuestMgr[lInsertQIdx - 1].QuestionType != EQuestionType.Enum.PAGE_BREAK) &&
                        ((lAQPerPage == 1) ||
                         (oQuestMgr[lInsertQIdx - 1].QuestionType != enumType)))
                    {
                        // A page break goes in front of the new block unless the insert point is
                        // the list start or already follows a page break. For the 3-per-page prior
                        // types, following a question of the same type also skips it, so new
                        // priors can share the existing last page.
                        oNameMgr.AddMangleIfVerified("PageBreak",
                            ENameType.Enum.PAGE_BREAK, ref strExisting, ref strName);
                        oQuestMgr.Insert(new CQuestion
                                             {
                                                 Name = strName,
                                                 QuestionType = EQuestionType.Enum.PAGE_BREAK
                                             }, lInsertQIdx);
                        lInsertQIdx++;
                    }

                    //Insert new questions
                    int i;
                    // Each item goes at lInsertQIdx + i, so the block keeps the order built above,
                    // and i ends just past the block.
                    for (i = 0; i < aoQuestions.Count; i++)
                    {
                        oQuestMgr.Insert(aoQuestions[i], lInsertQIdx + i);
                    }

                    //Insert a page break on the end if the next question is not a PAGE_BREAK
                    if (lInsertQIdx + i < oQuestMgr.Count)
                    {
                        // The trailing page break separates the new block from whatever follows
                        // it. At the end of the list none is added.
                        if (oQuestMgr[lInsertQIdx + i].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                        {
                            oNameMgr.AddMangleIfVerified("PageBreak",
                                ENameType.Enum.PAGE_BREAK, ref strExisting, ref strName);
                            oQuestMgr.Insert(new CQuestion
                                                 {
                                                     Name = strName,
                                                     QuestionType = EQuestionType.Enum.PAGE_BREAK
                                                 }, lInsertQIdx + i);
                        }
                    }
                }
            }
            else if (lCount < GetNumACAQuestions(enumType, oQuestMgr))
            {
                // Shrinking case: the highest-numbered questions are removed until none is
                // numbered above lCount.
                DeleteQuestionsAbove(enumType, lCount, oQuestMgr);
            }
        }

        /// <summary>
        /// Keeps one rating question per attribute whose APrioriRanking is 0, numbered by attribute
        /// position (index + 1), so the numbers can have gaps. With attributes 1 and 3 unranked and
        /// attribute 2 ranked, the questions are Rating1 and Rating3.
        /// </summary>
        public void SetNumACARatQuestions(int lPreferredQIdx)
        {
            List<IQuestion> aoQuestions = new List<IQuestion>();
            int lInsertQIdx;
            string strName = "";
            string strExisting = "";
            string strQNamePrefix = GetAcaQTypePrefix(EQuestionType.Enum.ACA_RATING);

            CQuestionManager oQuestMgr =
                (CQuestionManager)
                CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            CNameManager oNameMgr =
                (CNameManager)
                CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

            // First creation: all rating questions are built 3 per page and inserted as one block,
            // with page breaks before and after as in SetNumACAQuestions.
            if (GetNumACAQuestions(EQuestionType.Enum.ACA_RATING, oQuestMgr) == 0)
            {
                //Create all new questions
                int lAQPerPage = 0;
                for (int i = 0; i <= AttManager.Count - 1; i++)
                {
                    // Attributes with a nonzero a priori ranking get no rating question, and they
                    // do not count toward the three questions per page.
                    if (AttManager[i].APrioriRanking == 0)
                    {
                        if (lAQPerPage == 3)
                        {
                            lAQPerPage = 0;
                            oNameMgr.AddMangleIfVerified("PageBreak",
                                ENameType.Enum.PAGE_BREAK, ref strExisting, ref strName);
                            aoQuestions.Add(new CQuestion
                                                {
                                                    Name = strName,
                                                    QuestionType = EQuestionType.Enum.PAGE_BREAK
                                                });
                        }
                        lAQPerPage++;
                        aoQuestions.Add(new CAcaQuestion
                                            {
                                                Name = strQNamePrefix + (i + 1),
                                                QuestionType = EQuestionType.Enum.ACA_RATING
                                            });
                    }
                }
                if (aoQuestions.Count > 0)
                {
                    //Determine where the questions should be put.
                    lInsertQIdx = DetermineQuestionIndexAtEnd(EQuestionType.Enum.ACA_RATING,
                        lPreferredQIdx, oQuestMgr);

                    //Insert a new page if necessary
                    if ((lInsertQIdx > 0) &&
                        (oQuestMgr[lInsertQIdx - 1].QuestionType != EQuestionType.Enum.PAGE_BREAK))
                    {
                        oNameMgr.AddMangleIfVerified("PageBreak",
                            ENameType.Enum.PAGE_BREAK, ref strExisting, ref strName);
                        CQuestion oQ = new CQuestion
                                           {
                                               Name = strName,
                                               QuestionType = EQuestionType.Enum.PAGE_BREAK
                                           };
                        oQuestMgr.Insert(oQ, lInsertQIdx);
                        lInsertQIdx++;
                    }

                    //Insert new questions
                    int i;
                    for (i = 0; i < aoQuestions.Count; i++)
                    {
                        oQuestMgr.Insert(aoQuestions[i], lInsertQIdx + i);
                    }

                    //Insert a page break on the end if the next question is not a PAGE_BREAK
                    if (lInsertQIdx + i < oQuestMgr.Count)
                    {
                        if (oQuestMgr[lInsertQIdx + i].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                        {
                            oNameMgr.AddMangleIfVerified("PageBreak",
                                ENameType.Enum.PAGE_BREAK, ref strExisting, ref strName);
                            CQuestion oQ = new CQuestion
                                               {
                                                   Name = strName,
                                                   QuestionType = EQuestionType.Enum.PAGE_BREAK
                                               };
                            oQuestMgr.Insert(oQ, lInsertQIdx + i);
                        }
                    }
                }
            }
            else
            {
                //Add or remove single questions based on apriori ranks
                int i;
                string strQName;
                // Update path, reconciling each attribute on its own. An existing question whose
                // attribute now has a nonzero APrioriRanking is removed with its page break, and
                // listeners are told through DELETE_QUESTIONS. A missing question for an unranked
                // attribute is inserted next to its numeric neighbours by
                // DetermineQuestionIndexInOrder, without page breaks.
                for (i = 0; i < AttManager.Count; i++)
                {
                    strQName = strQNamePrefix + (i + 1);
                    lInsertQIdx = oQuestMgr.GetQuestionIndex(strQName);
                    if ((lInsertQIdx > -1) && (AttManager[i].APrioriRanking != 0))
                    {
                        //Delete questions
                        var oOldQuestionTypeAndName = new ArrayList
                                                          {
                                                              EQuestionType.Enum.ACA_RATING,
                                                              strQName
                                                          };

                        oQuestMgr.RemoveIncludingPageBreak(lInsertQIdx);
                        ((IEventListener)oQuestMgr).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { oOldQuestionTypeAndName });
                    }
                    else if ((lInsertQIdx == -1) && (AttManager[i].APrioriRanking == 0))
                    {
                        //Insert Questions
                        lInsertQIdx = DetermineQuestionIndexInOrder(EQuestionType.Enum.ACA_RATING, i + 1,
                            lPreferredQIdx, oQuestMgr);
                        CQuestion oQ = new CAcaQuestion()
                                           {
                                               Name = strQName,
                                               QuestionType = EQuestionType.Enum.ACA_RATING
                                           };
                        oQuestMgr.Insert(oQ, lInsertQIdx);
                    }
                }

                //Delete any questions at the end
                DeleteQuestionsAbove(EQuestionType.Enum.ACA_RATING, AttManager.Count, oQuestMgr);
            }
        }

        /// <summary>
        /// Removes questions of the type from the highest number downward while that number exceeds
        /// lMaxQuestionNum. The maximum is reread after each removal, so gaps in the numbering are
        /// skipped. Each removal takes its page break too and sends DELETE_QUESTIONS with the type
        /// and old name. With Pair1 to Pair5 and a limit of 2, Pair5, Pair4 and Pair3 are removed.
        /// </summary>
        private void DeleteQuestionsAbove(EQuestionType.Enum enumType, int lMaxQuestionNum, CQuestionManager oQuestMgr)
        {
            string strQPrefix = GetAcaQTypePrefix(enumType);
            int lMax = oQuestMgr.GetMaxQuestionNumFromPrefix(strQPrefix);
            while (lMax > lMaxQuestionNum)
            {
                string strQName = strQPrefix + lMax;
                int iIdx = oQuestMgr.GetQuestionIndex(strQName);
                oQuestMgr.RemoveIncludingPageBreak(iIdx);
                var oOldQuestionTypeAndName = new ArrayList { enumType, strQName };
                ((IEventListener)oQuestMgr).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { oOldQuestionTypeAndName });
                lMax = oQuestMgr.GetMaxQuestionNumFromPrefix(strQPrefix);
            }
        }

        /// <summary>
        /// Finds an insert point for question number lACANum within its own type, so single inserts
        /// land among their numeric neighbours instead of at the end of the block.
        /// </summary>
        private int DetermineQuestionIndexInOrder(EQuestionType.Enum enumType, int lACANum, int lPreferredQIdx,
                                                  CQuestionManager oQuestMgr)
        {
            string strQName = "";
            int lInsertIdx = -1;

            //Try to Insert after the previous number of this question's type
            for (int i = 1; i <= (lACANum - 1); i++)
            {
                strQName = GetAcaQTypePrefix(enumType) + i;
                lInsertIdx = oQuestMgr.GetQuestionIndex(strQName);
                if (lInsertIdx != -1)
                {
                    lInsertIdx++;
                }
            }

            //Try to Insert before the following number of this question's type
            if (lInsertIdx == -1)
            {
                // When the earlier search leaves -1, the question goes before the first existing
                // higher-numbered question of its type, searching up to the attribute count.
                int lAttNum = AttManager.Count;
                for (int i = (lACANum + 1); i <= lAttNum; i++)
                {
                    strQName = GetAcaQTypePrefix(enumType) + i;
                    lInsertIdx = oQuestMgr.GetQuestionIndex(strQName);
                    if (lInsertIdx != -1)
                    {
                        break;
                    }
                }
            }

            //Determine where the questions should be put.
            if (lInsertIdx == -1)
            {
                // With no neighbour of the same type found, placement falls back to the same rules
                // used for whole new blocks.
                lInsertIdx = DetermineQuestionIndexAtEnd(enumType, lPreferredQIdx, oQuestMgr);
            }

            return lInsertIdx;
        }

        /// <summary>
        /// Chooses where a new block of enumType questions goes. When the exercise already has ACA
        /// questions, the block goes right after the last question of its own type. Failing that,
        /// it goes after the last question of the nearest earlier type, walking calibration, pair,
        /// importance, rating; failing that, before the first question of a later type. With no ACA
        /// questions yet, it goes at lPreferredQIdx, or at the end when that is -1.
        /// </summary>
        private int DetermineQuestionIndexAtEnd(EQuestionType.Enum enumType, int lPreferredQIdx,
                                                CQuestionManager oQuestMgr)
        {
            int lInsertIdx = 0;
            EQuestionType.Enum enumCheckType;

            if (HasACAQuestions(oQuestMgr))
            {
                //Find last index with this question type
                lInsertIdx = oQuestMgr.GetLastIdxOfPrefix(GetAcaQTypePrefix(enumType)) + 1;
                if (lInsertIdx == 0)
                {
                    //Look for last index with previous question types
                    enumCheckType = enumType;
                    while (GetPreviousACAQType(ref enumCheckType))
                    {
                        lInsertIdx = oQuestMgr.GetLastIdxOfPrefix(GetAcaQTypePrefix(enumCheckType)) + 1;
                        if (lInsertIdx != 0)
                        {
                            break;
                        }
                    }
                    // By this point enumCheckType has walked back to ACA_RATING, so this loop
                    // tries importance, pair and calibration in that order.
                    if (lInsertIdx == 0)
                    {
                        //Look for first index with next question types
                        while (GetNextACAQType(ref enumCheckType))
                        {
                            lInsertIdx = oQuestMgr.GetFirstIdxOfPrefix(GetAcaQTypePrefix(enumCheckType));
                            if (lInsertIdx != -1)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // lPreferredQIdx is honoured only for the exercise's first questions. Once any
                // exist, placement follows the existing questions.
                lInsertIdx = ((lPreferredQIdx != -1) ? (lPreferredQIdx) : (oQuestMgr.Count));
            }
            return lInsertIdx;
        }

        /// <summary>
        /// GetNextACAQType and GetPreviousACAQType step through the fixed sequence rating,
        /// importance, pair, calibration. At either end, or for a non-ACA type, they return false
        /// and leave enumType unchanged, which ends the walks in DetermineQuestionIndexAtEnd.
        /// </summary>
        private bool GetNextACAQType(ref EQuestionType.Enum enumType)
        {
            bool bResult = false;
            switch (enumType)
            {
                case EQuestionType.Enum.ACA_RATING:
                    enumType = EQuestionType.Enum.ACA_IMPORTANCE;
                    bResult = true;
                    break;
                case EQuestionType.Enum.ACA_IMPORTANCE:
                    enumType = EQuestionType.Enum.ACA_PAIR;
                    bResult = true;
                    break;
                case EQuestionType.Enum.ACA_PAIR:
                    enumType = EQuestionType.Enum.ACA_CALIBRATION;
                    bResult = true;
                    break;
            }
            return bResult;
        }

        private bool GetPreviousACAQType(ref EQuestionType.Enum enumType)
        {
            bool bResult = false;
            switch (enumType)
            {
                case EQuestionType.Enum.ACA_CALIBRATION:
                    enumType = EQuestionType.Enum.ACA_PAIR;
                    bResult = true;
                    break;
                case EQuestionType.Enum.ACA_PAIR:
                    enumType = EQuestionType.Enum.ACA_IMPORTANCE;
                    bResult = true;
                    break;
                case EQuestionType.Enum.ACA_IMPORTANCE:
                    enumType = EQuestionType.Enum.ACA_RATING;
                    bResult = true;
                    break;
            }
            return bResult;
        }

        /// <summary>
        /// varArgs[1] is the insert index and varArgs[2] the new attributes, inserted at
        /// consecutive positions so their order is kept. Rating and importance questions are
        /// regenerated only if the exercise already has ACA questions. The importance scripts are
        /// shifted by the number added, so each stays with its attribute.
        /// </summary>
        private void HandleAddAttributes(object[] varArgs)
        {
            int lAddIdx = Convert.ToInt32(varArgs[1]);
            CAttribute[] aoAttributes = (CAttribute[])varArgs[2];

            for (int i = 0; i <= aoAttributes.GetUpperBound(0); i++)
            {
                AttManager.HandleInsertAtt(aoAttributes[i], lAddIdx + i);
            }
            if (HasACAQuestions(null))
            {
                SetNumACARatQuestions(0);
                SetNumACAQuestions(EQuestionType.Enum.ACA_IMPORTANCE, -1, 0);
            }
            AttImportancesScript.HandleAddIndices(lAddIdx, aoAttributes.GetUpperBound(0) + 1);
            Analysis = null;
        }

        /// <summary>
        /// Level changes touch only the attribute manager and discard Analysis. Questions and
        /// importance scripts are indexed by attribute, not by level, so they are not changed.
        /// </summary>
        private void HandleAddLevels(int lAttributeIdx, int lInsertIdx, CLevel[] aoLevels)
        {
            for (int i = 0; i < aoLevels.Length; i++)
            {
                AttManager.HandleInsertLev(aoLevels[i], lAttributeIdx, lInsertIdx + i);
            }
            Analysis = null;
        }

        /// <summary>
        /// Handles a change of a priori rankings. Only rating questions depend on the rankings, so
        /// only those are resynchronized.
        /// </summary>
        private void HandleAprioriAttributes()
        {
            if (HasACAQuestions(null))
            {
                SetNumACARatQuestions(0);
            }
            Analysis = null;
        }

        /// <summary>
        /// Attributes are removed from last to first. For ascending indices, each removal then
        /// leaves the positions still to be removed unchanged: removing {1, 3} removes 3, then 1.
        /// Questions and scripts follow afterwards, as in HandleAddAttributes.
        /// </summary>
        private void HandleDeleteAttributes(IList<int> oAttIndices)
        {
            for (int i = oAttIndices.Count - 1; i >= 0; i--)
            {
                AttManager.HandleRemoveAtt(oAttIndices[i]);
            }
            if (HasACAQuestions(null))
            {
                SetNumACARatQuestions(0);
                SetNumACAQuestions(EQuestionType.Enum.ACA_IMPORTANCE, -1, 0);
            }
            // The scripts receive the same index list, so their entries are removed in step with
            // the attributes.
            AttImportancesScript.HandleDeleteIndices(oAttIndices);
            Analysis = null;
        }

        /// <summary>
        /// Levels are removed last to first for the same reason as attributes in
        /// HandleDeleteAttributes.
        /// </summary>
        private void HandleDeleteLevels(int lAttIdx, IList<int> oLevIndices)
        {
            for (int i = oLevIndices.Count - 1; i >= 0; i--)
            {
                AttManager.HandleRemoveLev(lAttIdx, oLevIndices[i]);
            }
            Analysis = null;
        }

        /// <summary>
        /// Moves attributes down from the last selected index to the first. The question renames
        /// and the script shift then run with the same index list.
        /// </summary>
        private void HandleMoveAttsDown(IList<int> oAttIndices)
        {
            for (int i = oAttIndices.Count - 1; i >= 0; i--)
            {
                AttManager.HandleMoveAttDown(oAttIndices[i]);
            }
            HandleMoveAttsDown_QList(oAttIndices);
            AttImportancesScript.HandleMoveIndicesDown(oAttIndices);
            Analysis = null;
        }

        /// <summary>
        /// Rating question numbers follow attribute positions, and an attribute with a nonzero
        /// ranking has no question. After attribute n (one-based) moves to n + 1: if only
        /// Rating(n+1) exists it is renamed Rating(n), and if only Rating(n) exists it becomes
        /// Rating(n+1). When both or neither exist no rename is needed. The old name is announced
        /// through DELETE_QUESTIONS.
        /// </summary>
        private void HandleMoveAttsDown_QList(IList<int> oAttIndices)
        {
            CQuestionManager oQMgr = (CQuestionManager)
                CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

            if (HasACAQuestions(oQMgr))
            {
                string strQName;
                string strNextQName;
                for (int i = oAttIndices.Count - 1; i >= 0; i--)
                {
                    int iNum = oAttIndices[i] + 1;
                    // The last attribute cannot move down, so only numbers below Count are
                    // handled.
                    if (iNum < AttManager.Count)
                    {
                        strQName = GetAcaQTypePrefix(
                            EQuestionType.Enum.ACA_RATING) + iNum;
                        int iIdx = oQMgr.GetQuestionIndex(strQName);
                        strNextQName = GetAcaQTypePrefix(
                            EQuestionType.Enum.ACA_RATING) + (iNum + 1);
                        int iIdxAfter = oQMgr.GetQuestionIndex(strNextQName);
                        if ((iIdx == -1) && (iIdxAfter != -1))
                        {
                            //The question was renamed
                            oQMgr[iIdxAfter].Name = strQName;
                            var oOldQuestionTypeAndName = new ArrayList
                                                              {
                                                                  EQuestionType.Enum.ACA_RATING,
                                                                  strNextQName
                                                              };
                            ((IEventListener)oQMgr).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { oOldQuestionTypeAndName });
                        }
                        else if ((iIdx != -1) && (iIdxAfter == -1))
                        {
                            //The question was deleted & need to add the question after
                            oQMgr[iIdx].Name = strNextQName;
                            var oOldQuestionTypeAndName = new ArrayList { EQuestionType.Enum.ACA_RATING, strQName };
                            ((IEventListener)oQMgr).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { oOldQuestionTypeAndName });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of HandleMoveAttsDown, walking the selected indices from first to last.
        /// </summary>
        private void HandleMoveAttsUp(IList<int> oAttIndices)
        {
            for (int i = 0; i < oAttIndices.Count; i++)
            {
                AttManager.HandleMoveAttUp(oAttIndices[i]);
            }
            HandleMoveAttsUp_QList(oAttIndices);
            AttImportancesScript.HandleMoveIndicesUp(oAttIndices);
            Analysis = null;
        }

        /// <summary>
        /// Mirror of HandleMoveAttsDown_QList for an upward move: attribute n goes to n − 1. The
        /// first attribute cannot move up, so only numbers above 1 are handled.
        /// </summary>
        private void HandleMoveAttsUp_QList(IList<int> oAttIndices)
        {
            CQuestionManager oQMgr = 
                (CQuestionManager) 
                CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

            if (HasACAQuestions(oQMgr))
            {
                string strQName;
                string strPrevQName;
                for (int i = 0; i < oAttIndices.Count; i++)
                {
                    int iNum = oAttIndices[i] + 1;
                    if (iNum > 1)
                    {
                        strQName = GetAcaQTypePrefix(
                            EQuestionType.Enum.ACA_RATING) + iNum;
                        int iIdx = oQMgr.GetQuestionIndex(strQName);
                        strPrevQName = GetAcaQTypePrefix(
                            EQuestionType.Enum.ACA_RATING) + (iNum - 1);
                        int iIdxPrev = oQMgr.GetQuestionIndex(strPrevQName);
                        if ((iIdx == -1) && (iIdxPrev != -1))
                        {
                            //The question was renamed
                            oQMgr[iIdxPrev].Name = strQName;
                            var oOldQuestionTypeAndName = new ArrayList
                                                              {
                                                                  EQuestionType.Enum.ACA_RATING,
                                                                  strPrevQName
                                                              };
                            ((IEventListener)oQMgr).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { oOldQuestionTypeAndName });
                        }
                        else if ((iIdx != -1) && (iIdxPrev == -1))
                        {
                            //The question was deleted & need to add the question after
                            oQMgr[iIdx].Name = strPrevQName;
                            var oOldQuestionTypeAndName = new ArrayList { EQuestionType.Enum.ACA_RATING, strQName };
                            ((IEventListener)oQMgr).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { oOldQuestionTypeAndName });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Level moves use the same direction-dependent order as attribute moves but touch only the
        /// attribute manager.
        /// </summary>
        private void HandleMoveLevsDown(int lAttIdx, IList<int> oLevIndices)
        {
            for (int i = oLevIndices.Count - 1; i >= 0; i--)
            {
                AttManager.HandleMoveLevDown(lAttIdx, oLevIndices[i]);
            }
            Analysis = null;
        }

        private void HandleMoveLevsUp(int lAttIdx, IList<int> oLevIndices)
        {
            for (int i = 0; i < oLevIndices.Count; i++)
            {
                AttManager.HandleMoveLevUp(lAttIdx, oLevIndices[i]);
            }
            Analysis = null;
        }

        /// <summary>
        /// Runs whenever any question is renamed, and acts only when the old name equals this
        /// exercise's Name. Name is updated first. Then each question whose name starts with the
        /// old name and "_", compared without case, gets its own RENAME_QUESTION with the new name
        /// in front: renaming "Cars" to "Autos" turns "Cars_Pair2" into "Autos_Pair2".
        /// </summary>
        private void HandleRenameQuestion(string strOldQuestionName, string strNewQuestionName)
        {
            int iPreLen;

            if (Name == strOldQuestionName)
            {
                Name = strNewQuestionName;
                CQuestionManager oQuestMgr =
                    (CQuestionManager ) 
                    CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                string strQPrefix = strOldQuestionName + "_";
                iPreLen = strQPrefix.Length;
                foreach (IQuestion oQ in oQuestMgr)
                {
                    // The length test comes first, so Substring is never asked for more characters
                    // than the name holds.
                    if ((oQ.Name.Length >= strQPrefix.Length) &&
                        (string.Compare(oQ.Name.Substring(0, iPreLen), strQPrefix, true) == 0))
                    {
                        CGlobalVariables.Singleton.EventManager.InitiateActionMessage(
                            EEventMessage.Enum.RENAME_QUESTION, oQ.Name,
                            strNewQuestionName + "_" + oQ.Name.Substring(iPreLen));
                    }
                }
            }
        }

        /// <summary>
        /// Rating and importance questions are the priors. Their counts follow the attributes, they
        /// are placed 3 per page, and SetNumACAQuestions treats them differently from pairs and
        /// calibration.
        /// </summary>
        private bool IsPriorType(EQuestionType.Enum enumType)
        {
            return (enumType == EQuestionType.Enum.ACA_RATING ||
                    enumType == EQuestionType.Enum.ACA_IMPORTANCE);
        }

        /// <summary>
        /// Cancels when the total after adding would pass the licensed ACA attribute maximum. With
        /// 28 attributes, a maximum of 30 and 3 new ones, 31 &gt; 30 cancels; exactly reaching the
        /// maximum is allowed.
        /// </summary>
        private void QueryAddAttributes(CAttribute[] aoAttributes, ref bool bCancel, ref string strError)
        {
            int iAdd = aoAttributes.Length;
            if (AttManager.Count + iAdd > CGlobalVariables.Singleton.LicenseManager.MaxAcaAtts)
            {
                bCancel = true;
                strError ="The number of attributes would exceed the maximum number of attributes.  (The maximum number of attributes permitted by the ACA license size is " +
                    CGlobalVariables.Singleton.LicenseManager.MaxAcaAtts  + ".)";
            }
        }

        /// <summary>
        /// Checks the per-attribute level maximum for attribute lAttIdx, then asks the attribute
        /// manager. A cancel from the attribute manager clears strError, so that veto carries no
        /// text from here.
        /// </summary>
        private void QueryAddLevels(int lAttIdx, CLevel[] aoLevels, ref bool bCancel, ref string strError)
        {
            int iAdd = aoLevels.GetUpperBound(0) + 1;
            if (AttManager[lAttIdx].LevelCount + iAdd > CGlobalVariables.Singleton.LicenseManager.MaxAcaLevs)
            {
                bCancel = true;
                strError = "The number of levels would exceed the maximum number of levels per attribute.  " +
                    "(The maximum number of levels permitted per attribute by the ACA license size is " +
                    CGlobalVariables.Singleton.LicenseManager.MaxAcaLevs + ".)";
            }
            else
            {
                AttManager.QueryAddLevels(lAttIdx, ref bCancel);
                if (bCancel)
                {
                    strError = "";
                }
            }
        }

        /// <summary>
        /// Attribute and level deletions are judged entirely by the attribute manager, which sets
        /// bCancel and strError itself.
        /// </summary>
        private void QueryDeleteAttributes(IList<int> oAttIdxs, ref bool bCancel, ref string strError)
        {
            AttManager.QueryDeleteAttributes(oAttIdxs, ref bCancel, ref strError);
        }

        private void QueryDeleteLevels(int lAttIdx, IList<int> oLevIdxs, ref bool bCancel, ref string strError)
        {
            AttManager.QueryDeleteLevels(lAttIdx, oLevIdxs, ref bCancel, ref strError);
        }

        /// <summary>
        /// oQuestTypeName holds type and name pairs, hence the step of 2; each type entry is parsed
        /// from its string form. At the first ACA question belonging to this exercise, the user is
        /// asked to confirm deleting the whole exercise. No cancels and Yes accepts; either answer
        /// ends the loop, so the dialog appears at most once.
        /// </summary>
        private void QueryDeleteQuestions(ArrayList oQuestTypeName, ref bool bCancel)
        {
            // Let the user know that deleting an individual question will delete all questions in the exercise...
            for (int i = 0; i < oQuestTypeName.Count; i += 2)
            {
                var enumQType = (EQuestionType.Enum)Enum.Parse(typeof(EQuestionType.Enum), oQuestTypeName[i].ToString());
                if (CACAManager.IsACAType(enumQType))
                {
                    string strExName = GlobalMethods.ExerciseNameFromQName(oQuestTypeName[i + 1].ToString());
                    if (Name == strExName)
                    {
                        string strQType = EQuestionType.EnumToString(enumQType);
                        if (DialogResult.No ==
                            MessageBox.Show(
                                strQType +
                                " questions should be removed individually by editing the " +
                                strQType + " question and modifying the design settings.  If you delete one " +
                                strQType + " question in a ACA exercise you must delete the entire exercise, including ALL associated " +
                                strQType + " questions.\n\nAre you sure you want to continue and delete the " +
                                strExName + " exercise?",
                                "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            bCancel = true;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty exercise with every sub-object allocated, so the other methods can use
        /// them without null checks; only Analysis starts as null. The design numbers start at -1,
        /// importances start as the default questions with an UNDEFINED source, and group means
        /// start at 12 respondents.
        /// </summary>
        public CAcaExercise()
        {
            Name = "";
            ExerciseId = 0;
            Analysis = null;
            AttManager = new CAttributeManager();
            ACACalTemplate = new CACACalTemplate();
            ACAImpTemplate = new CACAImpTemplate();
            ACAParTemplate = new CACAParTemplate();
            ACARatTemplate = new CACARatTemplate();
            CalMaxAtts = -1;
            ParMaxAtts = -1;
            ParNumAttsAtFirstStage = -1;
            ParNumAttsAtLastStage = -1;
            ParNumPairsPerStage = -1;
            ImpGroupMeansPrelimResps = 12;
            RandomizePriors = false;
            UseDefaultImportances = true;
            ImportancesSource = EAcaImportancesSource.Enum.UNDEFINED;
            AttImportancesScript = new CIndexStringDictionary();
            ExercisePS = new CPrintSettings();
            DesignSettingsPS = new CPrintSettings();
            AttributesPS = new CPrintSettings();
            ProhibitionsPS = new CPrintSettings();
        }

        #endregion

        #region IPrintStudy Members

        public void GetFriendlyItems(List<string> oItems)
        {
           return;
        }

        #endregion

        #region CAcaExercise(SerializationInfo info, StreamingContext context) and GetObjectData(...)

        /// <summary>
        /// Serialization constructor. It reads every value under the same key GetObjectData writes,
        /// so a key must be renamed in both places together. A missing key makes SerializationInfo
        /// throw.
        /// </summary>
        public CAcaExercise(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            ExerciseId = info.GetInt32("ExerciseId");
            Analysis = (CAcaExerciseAna)info.GetValue("Analysis", typeof(CAcaExerciseAna));
            AttManager = (CAttributeManager)info.GetValue("AttManager", typeof(CAttributeManager));
            ACACalTemplate = (CACACalTemplate)info.GetValue("ACACalTemplate", typeof(CACACalTemplate));
            ACAImpTemplate = (CACAImpTemplate)info.GetValue("ACAImpTemplate", typeof(CACAImpTemplate));
            ACAParTemplate = (CACAParTemplate)info.GetValue("ACAParTemplate", typeof(CACAParTemplate));
            ACARatTemplate = (CACARatTemplate)info.GetValue("ACARatTemplate", typeof(CACARatTemplate));
            CalMaxAtts = info.GetInt32("CalMaxAtts");
            ParMaxAtts = info.GetInt32("ParMaxAtts");
            ParNumAttsAtFirstStage = info.GetInt32("ParNumAttsAtFirstStage");
            ParNumAttsAtLastStage = info.GetInt32("ParNumAttsAtLastStage");
            ParNumPairsPerStage = info.GetInt32("ParNumPairsPerStage");
            ImpGroupMeansPrelimResps = info.GetInt32("ImpGroupMeansPrelimResps");
            RandomizePriors = info.GetBoolean("RandomizePriors");
            UseDefaultImportances = info.GetBoolean("UseDefaultImportances");
            ImportancesSource = (EAcaImportancesSource.Enum)info.GetValue("ImportancesSource", typeof(EAcaImportancesSource.Enum));
            AttImportancesScript = (CIndexStringDictionary)info.GetValue("AttImportancesScript", typeof(CIndexStringDictionary));
            ExercisePS = (CPrintSettings)info.GetValue("ExercisePS", typeof(CPrintSettings));
            DesignSettingsPS = (CPrintSettings)info.GetValue("DesignSettingsPS", typeof(CPrintSettings));
            AttributesPS = (CPrintSettings)info.GetValue("AttributesPS", typeof(CPrintSettings));
            ProhibitionsPS = (CPrintSettings)info.GetValue("ProhibitionsPS", typeof(CPrintSettings));
        }

        /// <summary>
        /// Writes the same fields as Save under fixed keys, Analysis included even when it is null.
        /// ReadStudyFileCurrentVersion's field order does not apply here, only the key names.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("ExerciseId", ExerciseId);
            info.AddValue("Analysis", Analysis);
            info.AddValue("AttManager", AttManager);
            info.AddValue("ACACalTemplate", ACACalTemplate);
            info.AddValue("ACAImpTemplate", ACAImpTemplate);
            info.AddValue("ACAParTemplate", ACAParTemplate);
            info.AddValue("ACARatTemplate", ACARatTemplate);
            info.AddValue("CalMaxAtts", CalMaxAtts);
            info.AddValue("ParMaxAtts", ParMaxAtts);
            info.AddValue("ParNumAttsAtFirstStage", ParNumAttsAtFirstStage);
            info.AddValue("ParNumAttsAtLastStage", ParNumAttsAtLastStage);
            info.AddValue("ParNumPairsPerStage", ParNumPairsPerStage);
            info.AddValue("ImpGroupMeansPrelimResps", ImpGroupMeansPrelimResps);
            info.AddValue("RandomizePriors", RandomizePriors);
            info.AddValue("UseDefaultImportances", UseDefaultImportances);
            info.AddValue("ImportancesSource", ImportancesSource);
            info.AddValue("AttImportancesScript", AttImportancesScript);
            info.AddValue("ExercisePS", ExercisePS);
            info.AddValue("DesignSettingsPS", DesignSettingsPS);
            info.AddValue("AttributesPS", AttributesPS);
            info.AddValue("ProhibitionsPS", ProhibitionsPS);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Non-generic ICloneable entry point, returning the same deep copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region IManageExportSymbols Members

        /// <summary>
        /// With default importances off, publishes one importance symbol per attribute, named with
        /// the importance prefix and a one-based number, such as "Cars_Importance1". The argument
        /// array passes the name, this exercise and the zero-based attribute index. With default
        /// importances on, nothing is added.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable,
                                      IReportProgress oCallback,
                                      ESymbolUse.Enum enumType)
        {
            if (!UseDefaultImportances)
            {
                for (int i = 1; i <= AttManager.Count; i++)
                {
                    string strName = GetAcaQTypePrefix(EQuestionType.Enum.ACA_IMPORTANCE) + i;
                    oCallback.SendMessage("Loading upload symbol " + strName);

                    CUploadSymbol oSymbol = CAcaQuestion.CreateAcaImportanceSymbol(strName, this, enumType,
                                                                                   this,
                                                                                   new object[] { strName, this, i - 1 });
                    oSymbolTable.Add(oSymbol);
                }
            }
        }

        #endregion

        #region IManageExportSymbols Members

        public void GetAllSymbolNames(List<string> oNames)
        {
           return;
        }

        /// <summary>
        /// Matches the importance symbols that LoadUploadSymbols creates.
        /// </summary>
        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.ACA_IMPORTANCE; }
        }

        /// <summary>
        /// Creates the export symbol of one of this owner's upload symbols, the same one its
        /// ToExportSymbol delegate creates.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
        {
            // The symbols are rebuilt on each call with a fresh progress reporter, and the match
            // ignores case. Find returns null when nothing matches, so strSymbolName must be one
            // of the importance names, which exist only while UseDefaultImportances is false.
            var oSymbols = new List<CUploadSymbol>();
            LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.EXPORT);
            CUploadSymbol oSymbol = oSymbols.Find(s => string.Equals(s.Name, strSymbolName, StringComparison.OrdinalIgnoreCase));
            return oSymbol.ToExportSymbol(oExportType, oRecodeMap, oSymbol.ToExportSymbolArgs)[0];
        }

        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return null;
        }

        #endregion
    }
}
