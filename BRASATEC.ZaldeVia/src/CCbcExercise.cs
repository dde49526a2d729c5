/*
 * Holds every setting of one CBC exercise: layout strings and flags, the none option, constant-sum
 * inputs, and owned objects for design parameters, task template, fixed task designs, attributes,
 * print settings and an optional analysis. The state is carried three ways: by a line-based study
 * file whose layout is chosen by a leading version number, by ISerializable data, and by Clone.
 * Attribute and level edits arrive first as query messages, where license limits and file-deletion
 * prompts may cancel them. They then arrive as action messages that update each dependent object
 * and issue a new design id. Verification, printing, translation and export read the same state,
 * and task questions are found by the exercise name prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    //---------------------------------------------------------------------------
    [Serializable()]
    public class CCbcExercise : IAttributesUIUser, IExercise, System.ICloneable, ICondRelUIUser, IPrintStudy,
        ITranslatable, IManageExportSymbols, IDataOwner,
        System.Runtime.Serialization.ISerializable,
        IPersistant,
        ICloneable<CCbcExercise>
    {
        //-----------------
        //  IAttributesUIUser Interface
        //---------
        public string HelpIdEditAttribute
        {
            get
            {
                // All three help ids are constant strings, the same for every instance, so help
                // lookups do not depend on the exercise's settings.
                return "HID_WEB_CBC_ATTRIBUTE_TEXT";
            }
        }
        //---------
        public string HelpIdEditLevel
        {
            get
            {
                return "HID_WEB_CBC_LEVEL_TEXT";
            }
        }

        public string HelpId
        {
            get
            {
                return "HID_WEB_CBC_CR";
            }
        }


        //-----------------
        //  IExerciseUser Interface
        //---------
        int IExercise.ExerciseId
        {
            get
            {
                // The explicit IExercise members forward to the public ExerciseId and Name, so the
                // interface view and the class view always read the same values; ExerciseId is
                // backed by m_lExerciseId.
                return ExerciseId;
            }
        }
        //---------
        string IExercise.Name
        {
            get
            {
                return Name;
            }
        }
        //---------
        public int AttributeLabelEnabled
        {
            get
            {
                // Returns -1 for enabled and 0 for disabled, the numeric true/false form; labels
                // are enabled only when differential shelf facing is off and the task template
                // asks for attribute labels.
                if (!UseDifferentialShelfFacing && CBCTaskTemplate.IncludeAttLabels)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        //--------
        private const int CurrentVersion = 4;			// The version of the study file
        public EExerciseType.Enum AnalysisType
        {
            get
            {
                // Always CBC, whatever the design type, response type or none option, so callers
                // that switch on the analysis type see every exercise of this class alike.
                return EExerciseType.Enum.CBC;
            }
        }
        /// <summary>
        /// Alignment of common attributes for alternative-specific designs. It is printed only
        /// under that design type. StudyVerify compares it with the template's attribute-label flag
        /// and with the null-level alignment setting of the prohibition manager.
        /// </summary>
        public bool AlternativeSpecificAlign { get; set; }
        /// <summary>
        /// Null until an analysis exists. Save writes a boolean before it, and the version 3 and
        /// current readers create a new object only when that boolean is true. Each attribute or
        /// level handler below updates it only when it is not null.
        /// </summary>
        public CCbcExerciseAna Analysis { get; set; }

        /// <summary>
        /// Owns the attributes and, through them, the prohibition and condition-relationship
        /// managers that printing, verification and the edit handlers reach. The constructor
        /// creates an empty one; loading in place, cloning or deserialization replace or fill it.
        /// </summary>
        public CAttributeManager AttManager { get; set; }

        public CPrintSettings AttributesPS { get; set; }

        /// <summary>
        /// Backing object for ConceptsPerTask, DesignSeed, DesignType, EnforceNoOverlap,
        /// NumDesigns, the partial-profile settings, TaskGenerationMethod and DesignId, which all
        /// read and write it directly. Assigning a new object changes all of those at once, and it
        /// must be set before any of them is used.
        /// </summary>
        public CCBCDesignParams CBCDesignParams { get; set; }

        public CPrintSettings ExercisePS { get; set; }

        /// <summary>
        /// Supplies the headers, footer, corner and concept labels, the error text and
        /// IncludeAttLabels. AttributeLabelEnabled, PrintToFile, StudyVerify and the translation
        /// methods all read it.
        /// </summary>
        public CCBCTaskTemplate CBCTaskTemplate { get; set; }

        /// <summary>
        /// Layout values such as padding, widths, columns, colors and borders are plain strings
        /// that the study file stores line for line. The constructor sets each to an empty string,
        /// and no code here parses them.
        /// </summary>
        public string CellPadding { get; set; }

        public string Color1 { get; set; }

        public string Color2 { get; set; }

        public string ColumnsPerTask { get; set; }

        /// <summary>
        /// Sorting mode for concepts within a task. With SORT_NONE, verification ignores the sort
        /// attribute, while the printout shows SORT_RANDOM and SORT_FIXED together with the
        /// attribute number.
        /// </summary>
        public EConceptSortType.Enum ConceptSort { get; set; }

        /// <summary>
        /// Zero-based attribute index, or -1 for none. The add, delete and move handlers shift it
        /// so it keeps pointing at the same attribute, and the printout and the verification
        /// message show it one-based.
        /// </summary>
        public int ConceptSortAttribute { get; set; }

        public bool ConceptSpacing { get; set; }

        public string ConceptSpacingValue { get; set; }

        /// <summary>
        /// Reads and writes CBCDesignParams directly and has no separate field, so the constructor
        /// can only size the concept label list after CBCDesignParams exists.
        /// </summary>
        public int ConceptsPerTask
        {
            get
            {
                return CBCDesignParams.ConceptsPerTask;
            }
            set
            {
                CBCDesignParams.ConceptsPerTask = value;
            }
        }
        /// <summary>
        /// Defaults to true while ConceptSpacing defaults to false. The version 3 reader copies
        /// ConceptSpacing into it, and the version 1 and 2 readers leave it as it was.
        /// </summary>
        public bool RowSpacing { get; set; }

        public string RowSpacingValue { get; set; }

        public bool ConstSumAllowDecimals { get; set; }

        /// <summary>
        /// Constant-sum amounts are text, not numbers: StudyVerify checks ConstSumTotal and both
        /// margins as numeric expressions against the symbol tables, so a script expression is
        /// accepted as well as a literal. Both margins default to "0".
        /// </summary>
        public string ConstSumErrorOver { get; set; }

        public string ConstSumErrorUnder { get; set; }

        public bool ConstSumIncludeTotal { get; set; }

        public string ConstSumInputBoxWidth { get; set; }

        public string ConstSumInputLabel { get; set; }

        public EInputLabelPosition.Enum ConstSumInputLabelPosition { get; set; }

        public bool ConstSumRequireSubResponse { get; set; }

        public string ConstSumTotal { get; set; }

        public string ConstSumTotalLabel { get; set; }

        /// <summary>
        /// The version 2 reader reads a value for this field and drops it, so after a version 2
        /// load it keeps its prior value, LEFT for a new exercise. The version 3 and current
        /// readers restore it.
        /// </summary>
        public EInputLabelPosition.Enum ConstSumTotalLabelPosition { get; set; }

        /// <summary>
        /// Only the version 3 and current readers set this; the version 1 and 2 readers leave it at
        /// its prior value, DEFAULT for a new exercise.
        /// </summary>
        public EAlign.Enum ConstSumTotalAlignment { get; set; }

        /// <summary>
        /// Appended to the study folder and study name to form the design file path in StudyVerify,
        /// AllowInvalidateDesignFile and WarnInvalidateData, so all three test the same file for a
        /// given exercise id and design id.
        /// </summary>
        public string DesignFileNameSuffix
        {
            get
            {
                // The design file name ties the exercise id and the current design id together, so
                // for exercise 2 with design id 17 it ends in "_CBC2_17.cgi"; calling NewDesignID
                // therefore makes any existing design file no longer match.
                return "_CBC" + m_lExerciseId + "_" + CBCDesignParams.DesignId + ".cgi";
            }
        }

        /// <summary>
        /// Read-only here. The design id changes through CBCDesignParams.NewDesignID after edits,
        /// and is set directly on CBCDesignParams when a version 1 file is read.
        /// </summary>
        public long DesignId
        {
            get
            {
                return CBCDesignParams.DesignId;
            }
        }
        public int DesignSeed
        {
            get
            {
                return CBCDesignParams.DesignSeed;
            }
            set
            {
                CBCDesignParams.DesignSeed = value;
            }
        }

        public CPrintSettings DesignSettingsPS { get; set; }

        /// <summary>
        /// Pass-through to CBCDesignParams. Any value other than TRADITIONAL needs the IsCbcAdm
        /// license flag in StudyVerify, and ALT_SPECIFIC and PARTIAL_PROFILE add their own printout
        /// text, verification checks and print settings keys.
        /// </summary>
        public ECbcDesignType.Enum DesignType
        {
            get
            {
                return CBCDesignParams.DesignType;
            }
            set
            {
                CBCDesignParams.DesignType = value;
            }
        }

        public string DSFRemainingRowsColor { get; set; }

        /// <summary>
        /// Kept only in memory. Clone and serialization carry it, but Save writes no line for it
        /// and no reader sets it, so a study file load leaves it as it was, true for a newly
        /// constructed exercise.
        /// </summary>
        public bool DSFSeparationBetweenShelves { get; set; }

        public string DSFShelfBottomSeparator { get; set; }

        public string DSFShelfTopSeparator { get; set; }
        public string DSFTopRowColor { get; set; }

        /// <summary>
        /// Pass-through to CBCDesignParams. StudyVerify checks it only when random tasks and
        /// prohibitions exist and the task generation method is complete enumeration or shortcut.
        /// </summary>
        public bool EnforceNoOverlap
        {
            get
            {
                return CBCDesignParams.EnforceNoOverlap;
            }
            set
            {
                CBCDesignParams.EnforceNoOverlap = value;
            }
        }

        /// <summary>
        /// Part of ExerciseKey and of DesignFileNameSuffix, so changing it makes the exercise
        /// ignore messages sent for the old key and look for a different design file.
        /// </summary>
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

        public string ExerciseKey
        {
            get
            {
                // Event messages carry this key as their first argument; handlers below act only
                // when it equals "CBC" plus this exercise's id, so other exercises ignore each
                // other's attribute edits.
                return "CBC" + ExerciseId;
            }
        }

        /// <summary>
        /// The five import and export flags all default to true. Every layout that carries them,
        /// from version 2 on, stores them in the same order: export fixed, export random, ignore
        /// first row, import fixed, import random.
        /// </summary>
        public bool ExportFixedTasks { get; set; }

        public bool ExportRandomTasks { get; set; }

        /// <summary>
        /// A zero-based range, used only when RandomizeAttributes is RANGE. The printout adds one
        /// to each end, so 0 and 3 print as "1 to 4".
        /// </summary>
        public int FirstRandomAttribute { get; set; }

        /// <summary>
        /// Receives every attribute and level insert, remove and move alongside AttManager, keeping
        /// its stored task designs in line with the attribute indices. StudyVerify checks it only
        /// when fixed tasks exist.
        /// </summary>
        public CFixedTaskDesignManager FixedTaskDesignManager { get; set; }

        public bool ImportFixedTasks { get; set; }

        public bool ImportIgnoreFirstRow { get; set; }

        public bool ImportRandomTasks { get; set; }

        public int LastRandomAttribute { get; set; }

        public string LevelBorder { get; set; }

        public string ConceptBorder { get; set; }

        /// <summary>
        /// The name feeds the task question prefixes, the upload symbol names, the translation ids
        /// and every verification message. HandleRenameQuestion changes it when a rename message
        /// names this exercise, then renames its task questions to match.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Defaults to TRADITIONAL. Printing, verification and translation switch on it to decide
        /// which none texts apply. Version 1 files only distinguish TRADITIONAL from
        /// DO_NOT_INCLUDE.
        /// </summary>
        public ENoneAlternative.Enum NoneOption { get; set; }

        public string NoneOptDualErrorString { get; set; }

        public string NoneOptDualNoText { get; set; }

        /// <summary>
        /// Formatted text with its own Save, Load, Clone and StudyVerify; the translation methods
        /// read and write only its Text.
        /// </summary>
        public CFormattedText NoneOptDualText { get; set; }

        public CFormattedText NoneOptDualYesNoFormat { get; set; }
        public string NoneOptDualYesText { get; set; }

        /// <summary>
        /// True only for the TRADITIONAL none option; the constructor uses it to add the extra
        /// concept label slot.
        /// </summary>
        public bool NoneOptTrad
        {
            get
            {
                return NoneOption == ENoneAlternative.Enum.TRADITIONAL;
            }
        }
        public EAlign.Enum NoneOptTradAlign { get; set; }

        /// <summary>
        /// Where a traditional none option goes under differential shelf facing. With
        /// CUSTOM_NONE_POSITION, StudyVerify requires the CBCNone script in a header or the footer
        /// of the task template.
        /// </summary>
        public ENoneOptionPositionType.Enum DSFNoneOptTradPosition { get; set; }
        public string NoneOptTradText { get; set; }

        public CPrintSettings NoneOptionPS { get; set; }
        // The number of concepts to display in a row for a given row index
        public int GetNumConceptsPerRow(int lRowIndex)
        {
            // There is no range check here. An index of NumRows or more throws
            // IndexOutOfRangeException, except index 0 when NumRows is zero or negative: that
            // index hits the spare slot and returns 0 unless it was set.
            return m_alNumConceptsPerRow[lRowIndex];
        }
        // Set the number of concepts to display in a row for a given row index
        public void SetNumConceptsPerRow(int lRowIndex, int value)
        {
            // Same bounds as the getter. Values set here are lost the next time NumRows changes,
            // because the setter allocates a fresh array.
            m_alNumConceptsPerRow[lRowIndex] = value;
        }

        public int NumDesigns
        {
            get
            {
                return CBCDesignParams.NumDesigns;
            }
            set
            {
                CBCDesignParams.NumDesigns = value;
            }
        }

        public int NumRows
        {
            get
            {
                return m_lNumRows;
            }
            set
            {
                if (value != m_lNumRows)
                {
                    m_lNumRows = value;
                    // Resizing discards all per-row concept counts; setting the same value again
                    // keeps them. A count of zero or less still allocates one slot.
                    m_alNumConceptsPerRow = (m_lNumRows > 0 ? new int[m_lNumRows] : new int[1]);
                }
            }
        }

        /// <summary>
        /// Zero-based bounds of the attribute range rotated by a partial-profile design. The
        /// printout adds one to each, and StudyVerify uses the range width to work out the fewest
        /// attributes a concept may show.
        /// </summary>
        public int PartialProfileFirstAtt
        {
            get
            {
                return CBCDesignParams.PartialProfileFirstAtt;
            }
            set
            {
                CBCDesignParams.PartialProfileFirstAtt = value;
            }
        }

        public int PartialProfileLastAtt
        {
            get
            {
                return CBCDesignParams.PartialProfileLastAtt;
            }
            set
            {
                CBCDesignParams.PartialProfileLastAtt = value;
            }
        }

        public int PartialProfileNumAtts
        {
            get
            {
                return CBCDesignParams.PartialProfileNumAtts;
            }
            set
            {
                CBCDesignParams.PartialProfileNumAtts = value;
            }
        }
        public CPrintSettings ProhibitionsPS { get; set; }

        public string QuestWidth { get; set; }

        public ERandType.Enum RandomizeAttributes { get; set; }

        /// <summary>
        /// Selects which extra sections apply. Constant sum adds the constant-sum fields to the
        /// printout, verification and translation, and best-worst together with a traditional none
        /// option draws a warning.
        /// </summary>
        public ECbcResponseType.Enum ResponseType { get; set; }

        public EAlign.Enum TaskAlignment { get; set; }

        public ETaskGenerationMethod.Enum TaskGenerationMethod
        {
            get
            {
                return CBCDesignParams.TaskGenerationMethod;
            }
            set
            {
                CBCDesignParams.TaskGenerationMethod = value;
            }
        }
        public string TaskWidth { get; set; }

        /// <summary>
        /// Its Effects object is shifted by the attribute insert, remove and move handlers. The
        /// version 1 reader sets its TwoWayFrequencies flag directly, while the later readers call
        /// its Load.
        /// </summary>
        public CCbcTestDesignSettings TestDesignSettings { get; set; }
        /// <summary>
        /// Turning this on disables attribute labels through AttributeLabelEnabled and needs the
        /// IsCbcAdm license flag in StudyVerify. With a custom none position, it also requires the
        /// CBCNone script.
        /// </summary>
        public bool UseDifferentialShelfFacing { get; set; }
        //-----------------------
        //  ICondRelUIUser Interface
        //------------
        public bool WarnCondRelInvalidateData()
        {
            // Condition-relationship edits only ask about data already collected; unlike attribute
            // edits, they delete no files and issue no new design id here.
            return WarnInvalidateData();
        }
        //-----------------------
        //  IExerciseUser Interface
        //------------
        public IExerciseAna CreateExerciseAna()
        {
            // The new analysis is initialized from this exercise and returned. It is not assigned
            // to Analysis, so the caller decides whether to keep it.
            CCbcExerciseAna oExerciseAna = new CCbcExerciseAna();

            oExerciseAna.Initialize(this);

            return oExerciseAna;
        }
        //------------
        bool IExercise.IsLicenseExceeded(ref bool bError, ref string strError)
        {
            // Forwards to the public IsLicenseExceeded, which only counts attributes; strError
            // comes back empty unless the count is above the licensed maximum.
            return IsLicenseExceeded(bError, ref strError);
        }
        //------------
        public bool VerifyForAnalysis(EAnalysisSettings.Enum enumSettings, IExerciseAna oExerciseAna, ref string strError)
        {
            // Every settings value is accepted: the arguments are not examined and strError is
            // left unchanged.
            return true;
        }
        //------------------
        //  IPrintStudy Interface
        //--------
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Only the TEXT method adds nodes; for any other method the collection is left
            // unchanged. The node order built here is exactly the order SetTreeViewNodes consumes,
            // so both methods must change together.
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                CCheckTreeViewNode oNode = ExercisePS.GetCheckTreeViewNode();
                oNode.Name = Name;
                colTreeViewNodes.Add(oNode);
                // Design settings
                CCheckTreeViewNode oChildNode = DesignSettingsPS.GetCheckTreeViewNode();
                oChildNode.Name = "Design Settings";
                oNode.Children.Add(oChildNode);
                // Attributes
                oChildNode = AttributesPS.GetCheckTreeViewNode();
                oChildNode.Name = "Attributes and Levels";
                oNode.Children.Add(oChildNode);
                // None Option
                oChildNode = NoneOptionPS.GetCheckTreeViewNode();
                oChildNode.Name = "None Option";
                oNode.Children.Add(oChildNode);
                //Prohibitions
                oChildNode = ProhibitionsPS.GetCheckTreeViewNode();
                oChildNode.Name = "Prohibitions";
                oNode.Children.Add(oChildNode);
                // Load the print settings for the child CondRel objects
                ((IPrintStudy)AttManager.CondRelManager).GetTreeViewNodes(oNode.Children, enumMethod);	// Let the CondRel manager load it's own print settings (he manages them)
            }
        }
        //--------
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // Sections print only when checked, unless bForce is set, which prints everything.
            if (!ExercisePS.Checked && !bForce) return;
            // dictSettings is a channel to the nested printers. Each temporary key added below is
            // removed after its nested call, so when no nested call throws, the table leaves this
            // method with the keys it came in with.
            oFile.Header1(Name + " Exercise");
            // Design
            if (DesignSettingsPS.Checked || bForce)
            {
                oFile.Header2("Design Settings");
                // Task counts come from question names, counting those that start with this
                // exercise's random and fixed prefixes, so they reflect the questionnaire rather
                // than a stored setting.
                CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                oFile.Label2("Number of Random Choice Tasks");
                oFile.WriteLine(
                    oQuestMgr.GetNumQuestionsWithPrefix(GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK)).ToString());
                oFile.Label2("Number of Fixed Choice Tasks");
                oFile.WriteLine(oQuestMgr.GetNumQuestionsWithPrefix(
                    GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK)).ToString());
                oFile.Label2("Number of Concepts per Choice Task");
                oFile.WriteLine(CBCDesignParams.ConceptsPerTask.ToString());
                oFile.WriteLine();
                oFile.Label2("Response Method");
                // No default branch: a response type outside these three prints the label with
                // nothing written after it.
                switch (ResponseType)
                {
                    case ECbcResponseType.Enum.CONSTANT_SUM:
                        oFile.WriteLine("Constant Sum / Allocation");
                        break;
                    case ECbcResponseType.Enum.DISCRETE_CHOICE:
                        oFile.WriteLine("Discrete Choice");
                        break;
                    case ECbcResponseType.Enum.BEST_WORST:
                        oFile.WriteLine("Best - Worst");
                        break;
                }
                if (ResponseType == ECbcResponseType.Enum.CONSTANT_SUM)
                {
                    oFile.WriteLine();
                    oFile.Label2("Response Method");
                    oFile.WriteLine("Constant Sum / Allocation");

                    oFile.Label2("Require Response to Each Concept");
                    oFile.WriteLine(ConstSumRequireSubResponse ? "YES" : "NO");

                    oFile.Label2("Total");
                    oFile.WriteLine(ConstSumTotal);

                    oFile.Label2("Amount below the Total Value Allowable");
                    oFile.WriteLine(ConstSumErrorUnder);

                    oFile.Label2("Amount above the Total Value Allowable");
                    oFile.WriteLine(ConstSumErrorOver);

                    oFile.Label2("Total Label");
                    oFile.WriteLine(ConstSumTotalLabel);

                    oFile.Label2("Input Label");
                    oFile.WriteLine(ConstSumInputLabel);
                }
                // Corner labels print only when their text is not empty. Concept labels print only
                // when they are shown and the list has at least one entry; an empty concept label
                // still prints as a tab and an empty line.
                oFile.Label2("Task Labels");
                if (CBCTaskTemplate.TopCornerLabel.Text != "")
                {
                    oFile.Label1("Top Corner Label");
                    oFile.WriteLine(CBCTaskTemplate.TopCornerLabel.Text);
                }
                if (CBCTaskTemplate.BottomCornerLabel.Text != "")
                {
                    oFile.Label1("Bottom Corner Label");
                    oFile.WriteLine(CBCTaskTemplate.BottomCornerLabel.Text);
                }
                if (CBCTaskTemplate.ShowConceptLabelsChecked && CBCTaskTemplate.ConceptLabels.Count > 0)
                {
                    oFile.Label1("Concept Labels");
                    foreach (string sTemp in CBCTaskTemplate.ConceptLabels)
                    {
                        oFile.WriteTab();
                        oFile.WriteLine(sTemp);
                    }
                }
                oFile.WriteLine();
                oFile.Label2("Random Task Generation Method");
                oFile.WriteLine(ETaskGenerationMethod.EnumToString(CBCDesignParams.TaskGenerationMethod));
                oFile.Label2("Number of Questionnaire Versions");
                oFile.WriteLine(CBCDesignParams.NumDesigns.ToString());
                oFile.Label2("Design Seed");
                oFile.WriteLine(CBCDesignParams.DesignSeed.ToString());
                oFile.WriteLine();
                oFile.Label2("Attribute Randomization");
                // RANGE prints the one-based range; for example, FirstRandomAttribute 1 and
                // LastRandomAttribute 4 print "2 to 5".
                switch (RandomizeAttributes)
                {
                    case ERandType.Enum.NONE:
                        oFile.WriteLine("Not Randomized");
                        break;
                    case ERandType.Enum.ALL:
                        oFile.WriteLine("All Randomized");
                        break;
                    case ERandType.Enum.RANGE:
                        oFile.WriteLine((FirstRandomAttribute + 1) + " to " + (LastRandomAttribute + 1));
                        break;
                }
                oFile.Label2("Concept Sorting");
                // Both sorting modes print the attribute one-based, so ConceptSortAttribute 0
                // prints as attribute #1.
                switch (ConceptSort)
                {
                    case EConceptSortType.Enum.SORT_NONE:
                        oFile.WriteLine("No Sorting");
                        break;
                    case EConceptSortType.Enum.SORT_RANDOM:
                        oFile.WriteLine("Sort Using Randomized Levels for Attribute #" + (ConceptSortAttribute + 1));
                        break;
                    case EConceptSortType.Enum.SORT_FIXED:
                        oFile.WriteLine("Sort Concepts Using the Natural Level Order for Attribute #" + (ConceptSortAttribute + 1));
                        break;
                }
                oFile.WriteLine();
                oFile.Label2("Show Levels of First Attribute no More than Once per Task");
                oFile.WriteLine(CBCDesignParams.EnforceNoOverlap ? "YES" : "NO");
                oFile.WriteLine();
                oFile.Label2("Advanced Design Module");
                // Partial-profile output shows the rotated range one-based on one line. For
                // example, first 2, last 5 and 3 attributes print "Partial-Profile - Rotate
                // Attributes 3 to 6 - Show 3 in Each Concept".
                switch (CBCDesignParams.DesignType)
                {
                    case ECbcDesignType.Enum.TRADITIONAL:
                        oFile.WriteLine("Traditional Full-Profile");
                        break;
                    case ECbcDesignType.Enum.ALT_SPECIFIC:
                        oFile.WriteText("Alternative-Specific");
                        if (AlternativeSpecificAlign)
                        {
                            oFile.WriteText(" - Align Common Attributes");
                        }
                        oFile.WriteLine();
                        break;
                    case ECbcDesignType.Enum.PARTIAL_PROFILE:
                        oFile.WriteText("Partial-Profile");
                        oFile.WriteText(" - Rotate Attributes " + (CBCDesignParams.PartialProfileFirstAtt + 1)
                            + " to " + (CBCDesignParams.PartialProfileLastAtt + 1));
                        oFile.WriteLine(" - Show " + CBCDesignParams.PartialProfileNumAtts + " in Each Concept");
                        break;
                }
            }

            // None option print settings
            if (NoneOptionPS.Checked || bForce)
            {
                oFile.Header2("None Option");
                // Each none option kind prints only its own texts: the dual-response texts are not
                // printed for a traditional none option, and the traditional text is not printed
                // for a dual-response one.
                switch (NoneOption)
                {
                    case ENoneAlternative.Enum.DO_NOT_INCLUDE:
                        oFile.Label1("None Option");
                        oFile.WriteLine("Do not include a None Option");
                        break;
                    case ENoneAlternative.Enum.TRADITIONAL:
                        oFile.Label1("None Option");
                        oFile.WriteLine("Traditional None Option");
                        oFile.Label1("Text");
                        oFile.WriteLine(NoneOptTradText);
                        break;
                    case ENoneAlternative.Enum.DUAL_RESPONSE:
                        oFile.Label1("None Option");
                        oFile.WriteLine("Dual-Response None");
                        oFile.Label1("Text");
                        oFile.WriteLine(NoneOptDualText.Text);
                        oFile.Label1("\"Would Buy\" Text");
                        oFile.WriteLine(NoneOptDualYesText);
                        oFile.Label1("\"Would Not Buy\" Text");
                        oFile.WriteLine(NoneOptDualNoText);
                        // Unlike the other dual-response texts, the error text is skipped when it
                        // is empty.
                        if (NoneOptDualErrorString != "")
                        {
                            oFile.Label1("Error Text");
                            oFile.WriteLine(NoneOptDualErrorString);
                        }
                        break;
                }
            }
            // Attributes and Levels print settings
            if (AttributesPS.Checked || bForce)
            {
                oFile.Header2("Attributes and Levels");
                oFile.Header3("Display Text");
                AttManager.PrintToFile(oFile, dictSettings, bForce);

                oFile.Header3("Internal Labels");
                // The attributes are printed twice; the temporary key switches the second pass to
                // internal labels and is removed afterwards so it does not reach later sections.
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTES_AND_LEVELS_LABELS, null);
                AttManager.PrintToFile(oFile, dictSettings, bForce);
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTES_AND_LEVELS_LABELS);
            }
            // Prohibitions print settings
            if (ProhibitionsPS.Checked || bForce)
            {
                // Keys added for a nested printer are removed right after, because Hashtable.Add
                // throws on a key that is already present.
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_PROHIBITIONS_HEADER_SIZE, 2);
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER, AttManager);
                AttManager.ProhibitionManager.PrintToFile(oFile, dictSettings, bForce);
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER);
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_PROHIBITIONS_HEADER_SIZE);
            }
            // Conditional rules print settings
            CCondRelManager oCondRelManager = AttManager.CondRelManager;
            // The condition-relationship section always prints through its manager, which reads
            // these keys to know the design type and the partial-profile range.
            dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE, 2);
            dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER, AttManager);
            // These four keys are plain strings rather than members of the key enum, so any reader
            // has to use the same spelling. The partial-profile bounds are passed zero-based.
            dictSettings.Add("IsCBCAltSpec", DesignType == ECbcDesignType.Enum.ALT_SPECIFIC);
            dictSettings.Add("IsCBCPartialProfile", DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE);
            dictSettings.Add("CBCPartialProfileStartIdx", CBCDesignParams.PartialProfileFirstAtt);
            dictSettings.Add("CBCPartialProfileEndIdx", CBCDesignParams.PartialProfileLastAtt);
            ((IPrintStudy)oCondRelManager).PrintToFile(oFile, dictSettings, bForce);
            dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER);
            dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE);
            dictSettings.Remove("IsCBCAltSpec");
            dictSettings.Remove("IsCBCPartialProfile");
            dictSettings.Remove("CBCPartialProfileStartIdx");
            dictSettings.Remove("CBCPartialProfileEndIdx");
        }
        //--------
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Returns true when any SetCheckTreeViewNode call, or the condition-relationship
            // manager, reports a change. For any method other than TEXT, nothing is read and false
            // is returned.
            bool bChanged = false;
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                // Nodes are taken in the order GetTreeViewNodes built them: exercise, design,
                // attributes, none option and prohibitions; each is removed as it is consumed so
                // the leftovers go to the condition-relationship manager.
                CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                // Removing the consumed top-level node leaves the list starting at whatever node
                // follows this exercise's.
                colTreeViewNodes.RemoveAt(0);
                if (ExercisePS.SetCheckTreeViewNode(oNode))
                {
                    bChanged = true;
                }
                CCheckTreeViewNode oDesignNode = (CCheckTreeViewNode)oNode.Children[0];
                oNode.Children.RemoveAt(0);
                if (DesignSettingsPS.SetCheckTreeViewNode(oDesignNode))
                {
                    bChanged = true;
                }

                CCheckTreeViewNode oAttributeNode = (CCheckTreeViewNode)oNode.Children[0];
                oNode.Children.RemoveAt(0);
                if (AttributesPS.SetCheckTreeViewNode(oAttributeNode))
                {
                    bChanged = true;
                }

                CCheckTreeViewNode oNoneOptionNode = (CCheckTreeViewNode)oNode.Children[0];
                oNode.Children.RemoveAt(0);
                if (NoneOptionPS.SetCheckTreeViewNode(oNoneOptionNode))
                {
                    bChanged = true;
                }

                CCheckTreeViewNode oProhibitionNode = (CCheckTreeViewNode)oNode.Children[0];
                oNode.Children.RemoveAt(0);
                if (ProhibitionsPS.SetCheckTreeViewNode(oProhibitionNode))
                {
                    bChanged = true;
                }

                // Let the attribute-manager's cond-rel manager load its own print settings
                if (((IPrintStudy)AttManager.CondRelManager).SetTreeViewNodes(oNode.Children, enumMethod))
                {
                    bChanged = true;
                }
            }
            return bChanged;
        }
        //-----------------
        //  IPersistant Interface
        //--------
        public void Load(CStudyFile oStudyFile)
        {
            int lLoadFileVersion = oStudyFile.Stream.ReadLineInt32();
            // The reader is only chosen here, before any field beyond the version line is read, so
            // a declined conversion leaves the stream just after that line.
            System.Action<CStudyFile> loadFunc = null;
            bool bVersionConversion = true;
            switch (lLoadFileVersion)
            {
                // Only the current version skips the conversion prompt; raising CurrentVersion
                // without adding a case for the old number makes older files fail with the
                // "Invalid study file version" exception.
                case CurrentVersion:
                    loadFunc = this.ReadStudyFileCurrentVersion;
                    bVersionConversion = false;
                    break;
                case 3:
                    loadFunc = this.ReadStudyFileVersion3;
                    break;
                case 1:
                    loadFunc = this.ReadStudyFileVersion1;
                    break;
                case 2:
                    loadFunc = this.ReadStudyFileVersion2;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            // Any version other than the current one needs the user's consent through
            // ShouldConvert; declining throws StudyConversionCancelException so the caller can
            // abandon the whole study load.
            if (bVersionConversion)
            {
                if (!oStudyFile.ShouldConvert())
                {
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
            }
            // Only after the version is accepted and, for older layouts, the user agrees, does the
            // chosen reader consume the rest of the exercise block.
            loadFunc(oStudyFile);
        }
        //--------
        public void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            // Lines marked with a name in a trailing comment are fields of the old layout that are
            // read and dropped only to keep the stream position right.
            oStudyFile.Stream.ReadLineInt32();	// lVersion
            ConceptSpacing = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();	// lCellPadding
            oStudyFile.Stream.ReadLineInt32();	// lCellSpacing
            ColumnsPerTask = oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();	// m_strColorCorner,
            oStudyFile.Stream.ReadLine();	// m_strColorHeader
            oStudyFile.Stream.ReadLine();	// m_strLevelColor

            oStudyFile.Stream.ReadLineInt32();	// lTextSize
            // This layout has no name line and the stored id is dropped, so Name and ExerciseId
            // keep what the object held before loading, "" and 0 for a new exercise.
            oStudyFile.Stream.ReadLineInt32();	// lExerciseId
            UseDifferentialShelfFacing = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();	// lQuestionFormat
            oStudyFile.Stream.ReadLineBoolean();	// m_bQuestionsOneLine

            m_lNumRows = oStudyFile.Stream.ReadLineInt32();
            m_alNumConceptsPerRow = (m_lNumRows > 0 ? new int[m_lNumRows] : new int[1]);

            // Exactly m_lNumRows counts are read. A stored count of 0 or less reads none and
            // leaves the single spare slot at 0.
            for (int i = 0; i < m_lNumRows; i++)
            {
                m_alNumConceptsPerRow[i] = oStudyFile.Stream.ReadLineInt32();
            }
            // The stored integer is cast without a range check, so the file's numbering must match
            // the enum's; values outside the enum load as they are.
            NoneOption = (ENoneAlternative.Enum)(oStudyFile.Stream.ReadLineInt32());
            NoneOptTradText = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLineBoolean();	// bNoneInRow
            DSFNoneOptTradPosition = (ENoneOptionPositionType.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();	// lSpaceRowsScreensNumFrames
            oStudyFile.Stream.ReadLineInt32(); // m_bDynamicScreenFrame
            oStudyFile.Stream.ReadLine();	// m_strStaticCBCFrame
            oStudyFile.Stream.ReadLine();	// m_strResizingCBCFrame

            RandomizeAttributes = (ERandType.Enum)(oStudyFile.Stream.ReadLineInt32());
            FirstRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            LastRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            AlternativeSpecificAlign = oStudyFile.Stream.ReadLineBoolean();
            ConceptSort = (EConceptSortType.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConceptSortAttribute = oStudyFile.Stream.ReadLineInt32();

            // Each nested Load continues from the current stream position. The design parameters,
            // task template and fixed task designs must therefore be read in this order, the same
            // order Save writes them.
            CBCDesignParams.Load(oStudyFile);

            CBCTaskTemplate.Load(oStudyFile);

            FixedTaskDesignManager.Load(oStudyFile);

            // Add this in here because (when updating) we need to store it somewhere
            // To be used in ReadFrom2
            CCondRelManager oTempCondRelManager = new CCondRelManager(null);
            // The temporary manager is created with a null argument and loaded against the current
            // AttManager. Only the conversion cache keeps it, and this reader never calls
            // AttManager.Load.
            oTempCondRelManager.Load(oStudyFile, AttManager);
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_COND_REL_MGR, oTempCondRelManager);

            ExportFixedTasks = oStudyFile.Stream.ReadLineBoolean();
            ExportRandomTasks = oStudyFile.Stream.ReadLineBoolean();
            ImportIgnoreFirstRow = oStudyFile.Stream.ReadLineBoolean();
            ImportFixedTasks = oStudyFile.Stream.ReadLineBoolean();
            ImportRandomTasks = oStudyFile.Stream.ReadLineBoolean();
            ResponseType = (ECbcResponseType.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumTotal = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputLabel = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputLabelPosition = (EInputLabelPosition.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumAllowDecimals = oStudyFile.Stream.ReadLineBoolean();
            ConstSumRequireSubResponse = oStudyFile.Stream.ReadLineBoolean();
            ConstSumIncludeTotal = oStudyFile.Stream.ReadLineBoolean();
            ConstSumTotalLabel = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLineInt32();	// ConstSumTotalLabelPosition
            ConstSumErrorOver = oStudyFile.Stream.ReadTextBlock();
            ConstSumErrorUnder = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputBoxWidth = oStudyFile.Stream.ReadTextBlock();
            NoneOptDualText.Load(oStudyFile);
            NoneOptDualYesNoFormat.Load(oStudyFile);
            NoneOptDualErrorString = oStudyFile.Stream.ReadLine();
            NoneOptDualNoText = oStudyFile.Stream.ReadLine();
            NoneOptDualYesText = oStudyFile.Stream.ReadLine();

            // This layout has no analysis flag, so Analysis keeps whatever it held before loading,
            // null for a new exercise.
            TestDesignSettings.Load(oStudyFile);

            // Print settings
            ExercisePS.Load(oStudyFile);
            DesignSettingsPS.Load(oStudyFile);
            AttributesPS.Load(oStudyFile);
            NoneOptionPS.Load(oStudyFile);
            ProhibitionsPS.Load(oStudyFile);
        }
        //-------------
        public void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Versions 1 and 2 match field for field up to the per-row concept counts. They part
            // at the none option, which version 1 stores as a yes/no flag.
            oStudyFile.Stream.ReadLineInt32();	// lVersion
            ConceptSpacing = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();	// lCellPadding
            oStudyFile.Stream.ReadLineInt32();	// lCellSpacing
            ColumnsPerTask = oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();	// m_strColorCorner,
            oStudyFile.Stream.ReadLine();	// m_strColorHeader
            oStudyFile.Stream.ReadLine();	// m_strLevelColor

            oStudyFile.Stream.ReadLineInt32();	// lTextSize
            oStudyFile.Stream.ReadLineInt32();	// lExerciseId
            UseDifferentialShelfFacing = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();	// lQuestionFormat
            oStudyFile.Stream.ReadLineBoolean();	// m_bQuestionsOneLine

            m_lNumRows = oStudyFile.Stream.ReadLineInt32();
            m_alNumConceptsPerRow = (m_lNumRows > 0 ? new int[m_lNumRows] : new int[1]);
            for (int i = 0; i < m_lNumRows; i++)
            {
                m_alNumConceptsPerRow[i] = oStudyFile.Stream.ReadLineInt32();
            }

            // Version 1 stored the none option as a yes/no flag; true maps to the traditional none
            // option and false to no none option.
            bool bNoneOption = oStudyFile.Stream.ReadLineBoolean();
            NoneOption = (bNoneOption ? ENoneAlternative.Enum.TRADITIONAL : ENoneAlternative.Enum.DO_NOT_INCLUDE);
            NoneOptTradText = oStudyFile.Stream.ReadTextBlock();
            // Version 1 stores the test design's two-way frequency flag here, between the none
            // text and the shelf fields; the later readers call TestDesignSettings.Load instead.
            TestDesignSettings.TwoWayFrequencies = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineBoolean();	// bNoneInRow
            DSFNoneOptTradPosition = (ENoneOptionPositionType.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();	// lSpaceRowsScreensNumFrames
            oStudyFile.Stream.ReadLineInt32(); // m_bDynamicScreenFrame
            oStudyFile.Stream.ReadLine();	// m_strStaticCBCFrame
            oStudyFile.Stream.ReadLine();	// m_strResizingCBCFrame

            // Version 1 reads its design parameters field by field. This block also holds the
            // randomization, alternative-specific and concept-sort settings that later layouts
            // store before CBCDesignParams.Load.
            ReadCBCDesignParamsStudyFileVersion1(oStudyFile);

            // A version 1 block ends after the condition relationships. The import and export
            // flags, the constant-sum fields, the dual none texts, the test design settings other
            // than two-way frequencies, the analysis and the print settings all keep their prior
            // values.
            CBCTaskTemplate.Load(oStudyFile);

            FixedTaskDesignManager.Load(oStudyFile);

            // Add this in here because (when updating) we need to store it somewhere
            // To be used in ReadFrom2
            CCondRelManager oTempCondRelManager = new CCondRelManager(null);
            // Same cache key as the version 2 reader, so later conversion code finds the manager
            // the same way whichever old layout was read.
            oTempCondRelManager.Load(oStudyFile, AttManager);
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_COND_REL_MGR, oTempCondRelManager);
            // Set this to a default value, which would have been implied prior to this field being introduced.
            ResponseType = ECbcResponseType.Enum.DISCRETE_CHOICE;
        }

        //--------
        public void Save(CStudyFile oStudyFile)
        {
            // The version number must come first; Load reads it before anything else to choose the
            // field layout.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            // Every field written from here on must be read back in the same order, and with the
            // same kind of read call, by ReadStudyFileCurrentVersion. A new field needs a matching
            // read there. It also needs a new CurrentVersion, with the old reader kept as a case
            // in Load, so existing files still load.
            oStudyFile.Stream.WriteLine(Name);
            oStudyFile.Stream.WriteLine(m_lExerciseId);
            // Enums are written as their integer values, so saved files depend on the enum
            // numbering staying fixed.
            oStudyFile.Stream.WriteLine((int)(TaskAlignment));
            oStudyFile.Stream.WriteLine(ConceptSpacing);
            oStudyFile.Stream.WriteLine(ConceptSpacingValue);

            oStudyFile.Stream.WriteLine(RowSpacing);
            oStudyFile.Stream.WriteLine(RowSpacingValue);

            oStudyFile.Stream.WriteLine(CellPadding);
            oStudyFile.Stream.WriteLine(QuestWidth);
            oStudyFile.Stream.WriteLine(TaskWidth);
            oStudyFile.Stream.WriteLine(ColumnsPerTask);
            oStudyFile.Stream.WriteLine(Color1);
            oStudyFile.Stream.WriteLine(Color2);
            oStudyFile.Stream.WriteLine(LevelBorder);
            oStudyFile.Stream.WriteLine(ConceptBorder);
            oStudyFile.Stream.WriteLine((int)(NoneOptTradAlign));
            oStudyFile.Stream.WriteLine(UseDifferentialShelfFacing);

            // The row count is written before the per-row values so the reader knows how many
            // concept counts follow; with zero rows no values are written.
            oStudyFile.Stream.WriteLine(m_lNumRows);
            for (int i = 0; i < m_lNumRows; i++)
            {
                oStudyFile.Stream.WriteLine(m_alNumConceptsPerRow[i]);
            }

            oStudyFile.Stream.WriteLine((int)(NoneOption));
            // Fields written with WriteTextBlock are read back with ReadTextBlock, and plain lines
            // with ReadLine. Keeping that pairing for each field is what keeps reader and writer
            // in step.
            oStudyFile.Stream.WriteTextBlock(NoneOptTradText);
            oStudyFile.Stream.WriteLine((int)(DSFNoneOptTradPosition));
            oStudyFile.Stream.WriteLine(DSFShelfTopSeparator);
            oStudyFile.Stream.WriteLine(DSFShelfBottomSeparator);
            oStudyFile.Stream.WriteLine(DSFRemainingRowsColor);
            oStudyFile.Stream.WriteLine(DSFTopRowColor);
            oStudyFile.Stream.WriteLine((int)(RandomizeAttributes));
            oStudyFile.Stream.WriteLine(FirstRandomAttribute);
            oStudyFile.Stream.WriteLine(LastRandomAttribute);
            oStudyFile.Stream.WriteLine(AlternativeSpecificAlign);
            oStudyFile.Stream.WriteLine((int)(ConceptSort));
            oStudyFile.Stream.WriteLine(ConceptSortAttribute);

            // The nested objects write their own blocks in the order design parameters, task
            // template, fixed task designs, attributes; the version 3 and current readers call
            // their Load methods in the same order.
            CBCDesignParams.Save(oStudyFile);

            CBCTaskTemplate.Save(oStudyFile);

            FixedTaskDesignManager.Save(oStudyFile);

            AttManager.Save(oStudyFile);

            oStudyFile.Stream.WriteLine(ExportFixedTasks);
            oStudyFile.Stream.WriteLine(ExportRandomTasks);
            oStudyFile.Stream.WriteLine(ImportIgnoreFirstRow);
            oStudyFile.Stream.WriteLine(ImportFixedTasks);
            oStudyFile.Stream.WriteLine(ImportRandomTasks);
            oStudyFile.Stream.WriteLine((int)(ResponseType));
            oStudyFile.Stream.WriteTextBlock(ConstSumTotal);
            oStudyFile.Stream.WriteTextBlock(ConstSumInputLabel);
            oStudyFile.Stream.WriteLine((int)(ConstSumInputLabelPosition));
            oStudyFile.Stream.WriteLine(ConstSumAllowDecimals);
            oStudyFile.Stream.WriteLine(ConstSumRequireSubResponse);
            oStudyFile.Stream.WriteLine(ConstSumIncludeTotal);
            oStudyFile.Stream.WriteTextBlock(ConstSumTotalLabel);

            // The version 2 reader drops this value. The version 3 and current readers restore it,
            // followed by ConstSumTotalAlignment, which version 2 files do not hold.
            oStudyFile.Stream.WriteLine((int)(ConstSumTotalLabelPosition));

            oStudyFile.Stream.WriteLine((int)(ConstSumTotalAlignment));
            oStudyFile.Stream.WriteTextBlock(ConstSumErrorOver);
            oStudyFile.Stream.WriteTextBlock(ConstSumErrorUnder);
            oStudyFile.Stream.WriteTextBlock(ConstSumInputBoxWidth);
            // The dual-response text and its yes/no format write their own blocks; the three plain
            // dual strings follow as single lines.
            NoneOptDualText.Save(oStudyFile);
            NoneOptDualYesNoFormat.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(NoneOptDualErrorString);
            oStudyFile.Stream.WriteLine(NoneOptDualNoText);
            oStudyFile.Stream.WriteLine(NoneOptDualYesText);

            TestDesignSettings.Save(oStudyFile);

            // A flag line records whether an analysis block follows, so the reader can tell "no
            // analysis" apart from the start of the print settings.
            if (Analysis == null)
            {
                oStudyFile.Stream.WriteLine(false);
            }
            else
            {
                oStudyFile.Stream.WriteLine(true);
                Analysis.Save(oStudyFile);
            }

            // Print settings
            ExercisePS.Save(oStudyFile);
            DesignSettingsPS.Save(oStudyFile);
            AttributesPS.Save(oStudyFile);
            NoneOptionPS.Save(oStudyFile);
            ProhibitionsPS.Save(oStudyFile);

        }
        //--------
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Reads the fields in exactly the order Save writes them, starting after the version
            // line that Load has already consumed.
            Name = oStudyFile.Stream.ReadLine();
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            // Integer values are cast back to enums without range checks, so renumbering any of
            // these enums changes how saved files load.
            TaskAlignment = (EAlign.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConceptSpacing = oStudyFile.Stream.ReadLineBoolean();
            ConceptSpacingValue = oStudyFile.Stream.ReadLine();
            RowSpacing = oStudyFile.Stream.ReadLineBoolean();
            RowSpacingValue = oStudyFile.Stream.ReadLine();
            CellPadding = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            TaskWidth = oStudyFile.Stream.ReadLine();
            ColumnsPerTask = oStudyFile.Stream.ReadLine();
            Color1 = oStudyFile.Stream.ReadLine();
            Color2 = oStudyFile.Stream.ReadLine();
            LevelBorder = oStudyFile.Stream.ReadLine();
            ConceptBorder = oStudyFile.Stream.ReadLine();
            NoneOptTradAlign = (EAlign.Enum)(oStudyFile.Stream.ReadLineInt32());
            UseDifferentialShelfFacing = oStudyFile.Stream.ReadLineBoolean();

            // The array is never zero length, so a file with no rows still leaves one slot; for
            // example a stored count of 0 gives new int[1] and the loop reads nothing.
            m_lNumRows = oStudyFile.Stream.ReadLineInt32();
            m_alNumConceptsPerRow = (m_lNumRows > 0 ? new int[m_lNumRows] : new int[1]);
            for (int i = 0; i < m_lNumRows; i++)
            {
                m_alNumConceptsPerRow[i] = oStudyFile.Stream.ReadLineInt32();
            }

            NoneOption = (ENoneAlternative.Enum)(oStudyFile.Stream.ReadLineInt32());
            NoneOptTradText = oStudyFile.Stream.ReadTextBlock();
            DSFNoneOptTradPosition = (ENoneOptionPositionType.Enum)(oStudyFile.Stream.ReadLineInt32());
            DSFShelfTopSeparator = oStudyFile.Stream.ReadLine();
            DSFShelfBottomSeparator = oStudyFile.Stream.ReadLine();
            DSFRemainingRowsColor = oStudyFile.Stream.ReadLine();
            DSFTopRowColor = oStudyFile.Stream.ReadLine();
            RandomizeAttributes = (ERandType.Enum)(oStudyFile.Stream.ReadLineInt32());
            FirstRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            LastRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            AlternativeSpecificAlign = oStudyFile.Stream.ReadLineBoolean();
            ConceptSort = (EConceptSortType.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConceptSortAttribute = oStudyFile.Stream.ReadLineInt32();

            CBCDesignParams.Load(oStudyFile);

            CBCTaskTemplate.Load(oStudyFile);

            FixedTaskDesignManager.Load(oStudyFile);

            // Attributes load in place here, as in version 3. The version 1 and 2 readers instead
            // load condition relationships into a separate manager kept in the conversion cache.
            AttManager.Load(oStudyFile);

            ExportFixedTasks = oStudyFile.Stream.ReadLineBoolean();
            ExportRandomTasks = oStudyFile.Stream.ReadLineBoolean();
            ImportIgnoreFirstRow = oStudyFile.Stream.ReadLineBoolean();
            ImportFixedTasks = oStudyFile.Stream.ReadLineBoolean();
            ImportRandomTasks = oStudyFile.Stream.ReadLineBoolean();
            ResponseType = (ECbcResponseType.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumTotal = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputLabel = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputLabelPosition = (EInputLabelPosition.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumAllowDecimals = oStudyFile.Stream.ReadLineBoolean();
            ConstSumRequireSubResponse = oStudyFile.Stream.ReadLineBoolean();
            ConstSumIncludeTotal = oStudyFile.Stream.ReadLineBoolean();
            ConstSumTotalLabel = oStudyFile.Stream.ReadTextBlock();
            ConstSumTotalLabelPosition = (EInputLabelPosition.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumTotalAlignment = (EAlign.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumErrorOver = oStudyFile.Stream.ReadTextBlock();
            ConstSumErrorUnder = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputBoxWidth = oStudyFile.Stream.ReadTextBlock();
            NoneOptDualText.Load(oStudyFile);
            NoneOptDualYesNoFormat.Load(oStudyFile);
            NoneOptDualErrorString = oStudyFile.Stream.ReadLine();
            NoneOptDualNoText = oStudyFile.Stream.ReadLine();
            NoneOptDualYesText = oStudyFile.Stream.ReadLine();

            TestDesignSettings.Load(oStudyFile);

            // Mirrors the flag written by Save: true means an analysis block follows and is loaded
            // into a fresh CCbcExerciseAna, false leaves Analysis null.
            if (oStudyFile.Stream.ReadLineBoolean())
            {
                Analysis = new CCbcExerciseAna();
                Analysis.Load(oStudyFile);
            }
            else
            {
                Analysis = null;
            }

            // Print settings
            ExercisePS.Load(oStudyFile);
            DesignSettingsPS.Load(oStudyFile);
            AttributesPS.Load(oStudyFile);
            NoneOptionPS.Load(oStudyFile);
            ProhibitionsPS.Load(oStudyFile);
        }
        //--------
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            // Same order as the current layout, with three differences: the spacing fields
            // described below, a missing ConceptBorder line (which keeps its prior value), and an
            // extra boolean after UseDifferentialShelfFacing.
            Name = oStudyFile.Stream.ReadLine();
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            TaskAlignment = (EAlign.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConceptSpacing = oStudyFile.Stream.ReadLineBoolean();
            // Version 3 files have one spacing flag, so it seeds both concept and row spacing; the
            // spacing value strings are not in this layout and keep their constructor defaults.
            RowSpacing = ConceptSpacing;
            CellPadding = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            TaskWidth = oStudyFile.Stream.ReadLine();
            ColumnsPerTask = oStudyFile.Stream.ReadLine();
            Color1 = oStudyFile.Stream.ReadLine();
            Color2 = oStudyFile.Stream.ReadLine();
            LevelBorder = oStudyFile.Stream.ReadLine();
            NoneOptTradAlign = (EAlign.Enum)(oStudyFile.Stream.ReadLineInt32());
            UseDifferentialShelfFacing = oStudyFile.Stream.ReadLineBoolean();
            // This version 3 boolean is read only to keep the stream in step; its value is
            // discarded.
            oStudyFile.Stream.ReadLineBoolean();

            m_lNumRows = oStudyFile.Stream.ReadLineInt32();
            m_alNumConceptsPerRow = (m_lNumRows > 0 ? new int[m_lNumRows] : new int[1]);
            for (int i = 0; i < m_lNumRows; i++)
            {
                m_alNumConceptsPerRow[i] = oStudyFile.Stream.ReadLineInt32();
            }

            NoneOption = (ENoneAlternative.Enum)(oStudyFile.Stream.ReadLineInt32());
            NoneOptTradText = oStudyFile.Stream.ReadTextBlock();
            DSFNoneOptTradPosition = (ENoneOptionPositionType.Enum)(oStudyFile.Stream.ReadLineInt32());
            DSFShelfTopSeparator = oStudyFile.Stream.ReadLine();
            DSFShelfBottomSeparator = oStudyFile.Stream.ReadLine();
            DSFRemainingRowsColor = oStudyFile.Stream.ReadLine();
            DSFTopRowColor = oStudyFile.Stream.ReadLine();
            RandomizeAttributes = (ERandType.Enum)(oStudyFile.Stream.ReadLineInt32());
            FirstRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            LastRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            AlternativeSpecificAlign = oStudyFile.Stream.ReadLineBoolean();
            ConceptSort = (EConceptSortType.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConceptSortAttribute = oStudyFile.Stream.ReadLineInt32();

            CBCDesignParams.Load(oStudyFile);

            CBCTaskTemplate.Load(oStudyFile);

            FixedTaskDesignManager.Load(oStudyFile);

            AttManager.Load(oStudyFile);

            ExportFixedTasks = oStudyFile.Stream.ReadLineBoolean();
            ExportRandomTasks = oStudyFile.Stream.ReadLineBoolean();
            ImportIgnoreFirstRow = oStudyFile.Stream.ReadLineBoolean();
            ImportFixedTasks = oStudyFile.Stream.ReadLineBoolean();
            ImportRandomTasks = oStudyFile.Stream.ReadLineBoolean();
            ResponseType = (ECbcResponseType.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumTotal = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputLabel = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputLabelPosition = (EInputLabelPosition.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumAllowDecimals = oStudyFile.Stream.ReadLineBoolean();
            ConstSumRequireSubResponse = oStudyFile.Stream.ReadLineBoolean();
            ConstSumIncludeTotal = oStudyFile.Stream.ReadLineBoolean();
            ConstSumTotalLabel = oStudyFile.Stream.ReadTextBlock();
            ConstSumTotalLabelPosition = (EInputLabelPosition.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumTotalAlignment = (EAlign.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConstSumErrorOver = oStudyFile.Stream.ReadTextBlock();
            ConstSumErrorUnder = oStudyFile.Stream.ReadTextBlock();
            ConstSumInputBoxWidth = oStudyFile.Stream.ReadTextBlock();
            NoneOptDualText.Load(oStudyFile);
            NoneOptDualYesNoFormat.Load(oStudyFile);
            NoneOptDualErrorString = oStudyFile.Stream.ReadLine();
            NoneOptDualNoText = oStudyFile.Stream.ReadLine();
            NoneOptDualYesText = oStudyFile.Stream.ReadLine();

            TestDesignSettings.Load(oStudyFile);

            // Of the layouts read here, only version 3 and the current one carry this analysis
            // flag.
            if (oStudyFile.Stream.ReadLineBoolean())
            {
                Analysis = new CCbcExerciseAna();
                Analysis.Load(oStudyFile);
            }
            else
            {
                Analysis = null;
            }

            // Print settings
            ExercisePS.Load(oStudyFile);
            DesignSettingsPS.Load(oStudyFile);
            AttributesPS.Load(oStudyFile);
            NoneOptionPS.Load(oStudyFile);
            ProhibitionsPS.Load(oStudyFile);
        }
        //--------
        private void ReadCBCDesignParamsStudyFileVersion1(CStudyFile oStudyFile)
        {
            // The design-parameter block in a version 1 file carries its own version number, and
            // only 1 is accepted.
            if (oStudyFile.Stream.ReadLineInt32() != 1)
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            // ConceptsPerTask is written straight to CBCDesignParams, which the exercise's
            // ConceptsPerTask property also reads, so both show the value at once.
            CBCDesignParams.ConceptsPerTask = oStudyFile.Stream.ReadLineInt32();
            // The design id is held in a local and applied last, after the other design parameters
            // have been set.
            int lDesignId = oStudyFile.Stream.ReadLineInt32();
            RandomizeAttributes = (ERandType.Enum)(oStudyFile.Stream.ReadLineInt32());
            FirstRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            LastRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            AlternativeSpecificAlign = oStudyFile.Stream.ReadLineBoolean();
            // The block's field order differs from the property order: the design id follows
            // concepts per task, and the design type sits between the alternative-specific flag
            // and the concept sort.
            CBCDesignParams.DesignType = (ECbcDesignType.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConceptSort = (EConceptSortType.Enum)(oStudyFile.Stream.ReadLineInt32());
            CBCDesignParams.TaskGenerationMethod = (ETaskGenerationMethod.Enum)(oStudyFile.Stream.ReadLineInt32());
            ConceptSortAttribute = oStudyFile.Stream.ReadLineInt32();
            CBCDesignParams.DesignSeed = oStudyFile.Stream.ReadLineInt32();
            CBCDesignParams.NumDesigns = oStudyFile.Stream.ReadLineInt32();
            CBCDesignParams.PartialProfileFirstAtt = oStudyFile.Stream.ReadLineInt32();
            CBCDesignParams.PartialProfileLastAtt = oStudyFile.Stream.ReadLineInt32();
            CBCDesignParams.PartialProfileNumAtts = oStudyFile.Stream.ReadLineInt32();
            CBCDesignParams.DesignId = lDesignId;
        }
        //-----------------

        //--------
        public CCbcExercise()
        {
            // Defaults for a new exercise; a study file load overwrites them, except fields that a
            // given file version does not carry.
            NoneOptDualErrorString = "";
            Name = "";
            m_lExerciseId = 0;
            m_lNumRows = 0;
            // One slot even with no rows, matching the NumRows setter and the readers, so index 0
            // is always valid.
            m_alNumConceptsPerRow = new int[1];
            AlternativeSpecificAlign = false;

            ConceptSpacing = false;
            ConceptSpacingValue = "";
            RowSpacing = true;
            RowSpacingValue = "";
            ConstSumAllowDecimals = false;
            ConstSumIncludeTotal = true;
            ConstSumRequireSubResponse = false;
            DSFSeparationBetweenShelves = true;
            UseDifferentialShelfFacing = false;
            ExportFixedTasks = true;
            ExportRandomTasks = true;
            ImportIgnoreFirstRow = true;
            ImportFixedTasks = true;
            ImportRandomTasks = true;
            ConceptSort = EConceptSortType.Enum.SORT_NONE;
            ConstSumInputLabelPosition = EInputLabelPosition.Enum.RIGHT;
            ConstSumTotalLabelPosition = EInputLabelPosition.Enum.LEFT;
            ConstSumTotalAlignment = EAlign.Enum.DEFAULT;

            NoneOption = ENoneAlternative.Enum.TRADITIONAL;
            NoneOptTradAlign = EAlign.Enum.DEFAULT;
            DSFNoneOptTradPosition = ENoneOptionPositionType.Enum.LAST_CONCEPT_NONE_POSITION;
            TaskAlignment = EAlign.Enum.DEFAULT;
            RandomizeAttributes = ERandType.Enum.NONE;
            ResponseType = ECbcResponseType.Enum.DISCRETE_CHOICE;
            // -1 means no attribute is chosen for concept sorting; the attribute-edit handlers
            // below keep that value unchanged.
            ConceptSortAttribute = -1;
            DSFShelfTopSeparator = "";
            DSFShelfBottomSeparator = "";
            FirstRandomAttribute = 0;
            LastRandomAttribute = 0;
            ColumnsPerTask = "";

            AttManager = new CAttributeManager();
            this.Analysis = null;
            CBCDesignParams = new CCBCDesignParams();
            // CBCDesignParams must be created before this line because ConceptsPerTask reads
            // through it.
            CBCTaskTemplate = new CCBCTaskTemplate();	// Must have a template so it can be updated via it's Load method
            // The label list gets one entry per concept plus one for the traditional none option,
            // all empty; with the defaults here NoneOptTrad is true, so for 3 concepts per task
            // that is 4 labels.
            CBCTaskTemplate.ConceptLabels = new List<string>(ConceptsPerTask + (NoneOptTrad ? 1 : 0));
            CBCTaskTemplate.ConceptLabels.Fill("");
            FixedTaskDesignManager = new CFixedTaskDesignManager();
            NoneOptDualText = new CFormattedText();
            NoneOptDualYesNoFormat = new CFormattedText();
            TestDesignSettings = new CCbcTestDesignSettings();

            // One print settings object per printable section. GetTreeViewNodes, SetTreeViewNodes,
            // Save and the readers handle them in the order exercise, design, attributes, none
            // option, prohibitions.
            ExercisePS = new CPrintSettings();
            DesignSettingsPS = new CPrintSettings();
            AttributesPS = new CPrintSettings();
            NoneOptionPS = new CPrintSettings();
            ProhibitionsPS = new CPrintSettings();

            Color1 = "";
            Color2 = "";
            CellPadding = "";
            ConstSumErrorOver = "0";
            ConstSumErrorUnder = "0";
            ConstSumInputBoxWidth = "";
            ConstSumInputLabel = "";
            // Constant-sum defaults: answers must total 100 with no allowance over or under.
            ConstSumTotal = "100";
            ConstSumTotalLabel = "Total:";
            DSFRemainingRowsColor = "";
            DSFTopRowColor = "";
            LevelBorder = "";
            ConceptBorder = "";
            NoneOptDualText.Text = "Given what you know about the market, would you really buy the XXXXXXXXX you chose above?";
            NoneOptDualNoText = "No";
            NoneOptDualYesText = "Yes";
            NoneOptTradText = "NONE: I wouldn't choose any of these.";
            QuestWidth = "";
            TaskWidth = "";

        }
        //--------
        public CCbcExercise(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Deserialization
            NoneOptDualErrorString = info.GetString("NoneOptDualErrorString");
            // Reads the keys GetObjectData writes. SerializationInfo throws when a key is missing,
            // so data written without one of these keys cannot be deserialized.
            Name = info.GetString("Name");
            m_lExerciseId = info.GetInt32("m_lExerciseId");
            m_lNumRows = info.GetInt32("m_lNumRows");
            // The array comes back with the length it was written with, spare slot included,
            // whatever m_lNumRows says.
            m_alNumConceptsPerRow = (int[])info.GetValue("m_alNumConceptsPerRow", typeof(int[]));
            AlternativeSpecificAlign = info.GetBoolean("AlternativeSpecificAlign");

            ConceptSpacing = info.GetBoolean("ConceptSpacing");
            ConceptSpacingValue = info.GetString("ConceptSpacingValue");
            RowSpacing = info.GetBoolean("RowSpacing");
            RowSpacingValue = info.GetString("RowSpacingValue");
            ConstSumAllowDecimals = info.GetBoolean("ConstSumAllowDecimals");
            ConstSumIncludeTotal = info.GetBoolean("ConstSumIncludeTotal");
            ConstSumRequireSubResponse = info.GetBoolean("ConstSumRequireSubResponse");
            DSFSeparationBetweenShelves = info.GetBoolean("DSFSeparationBetweenShelves");
            UseDifferentialShelfFacing = info.GetBoolean("UseDifferentialShelfFacing");
            ExportFixedTasks = info.GetBoolean("ExportFixedTasks");
            ExportRandomTasks = info.GetBoolean("ExportRandomTasks");
            ImportIgnoreFirstRow = info.GetBoolean("ImportIgnoreFirstRow");
            ImportFixedTasks = info.GetBoolean("ImportFixedTasks");
            ImportRandomTasks = info.GetBoolean("ImportRandomTasks");
            ConceptSort = (EConceptSortType.Enum)info.GetValue("ConceptSort", typeof(EConceptSortType.Enum));
            ConstSumInputLabelPosition = (EInputLabelPosition.Enum)info.GetValue("ConstSumInputLabelPosition", typeof(EInputLabelPosition.Enum));
            ConstSumTotalLabelPosition = (EInputLabelPosition.Enum)info.GetValue("ConstSumTotalLabelPosition", typeof(EInputLabelPosition.Enum));
            ConstSumTotalAlignment = (EAlign.Enum)info.GetValue("ConstSumTotalAlignment", typeof(EAlign.Enum));

            NoneOption = (ENoneAlternative.Enum)info.GetValue("NoneOption", typeof(ENoneAlternative.Enum));
            NoneOptTradAlign = (EAlign.Enum)info.GetValue("NoneOptTradAlign", typeof(EAlign.Enum));
            DSFNoneOptTradPosition = (ENoneOptionPositionType.Enum)info.GetValue("DSFNoneOptTradPosition", typeof(ENoneOptionPositionType.Enum));
            TaskAlignment = (EAlign.Enum)info.GetValue("TaskAlignment", typeof(EAlign.Enum));
            RandomizeAttributes = (ERandType.Enum)info.GetValue("RandomizeAttributes", typeof(ERandType.Enum));
            ResponseType = (ECbcResponseType.Enum)info.GetValue("ResponseType", typeof(ECbcResponseType.Enum));

            ConceptSortAttribute = info.GetInt32("ConceptSortAttribute");
            DSFShelfTopSeparator = info.GetString("DSFShelfTopSeparator");
            DSFShelfBottomSeparator = info.GetString("DSFShelfBottomSeparator");
            FirstRandomAttribute = info.GetInt32("FirstRandomAttribute");
            LastRandomAttribute = info.GetInt32("LastRandomAttribute");
            ColumnsPerTask = info.GetString("ColumnsPerTask");

            AttManager = (CAttributeManager)info.GetValue("AttManager", typeof(CAttributeManager));
            // Analysis may come back null, just as it was stored; the edit handlers check for
            // that.
            this.Analysis = (CCbcExerciseAna)info.GetValue("Analysis", typeof(CCbcExerciseAna));
            CBCDesignParams = (CCBCDesignParams)info.GetValue("CBCDesignParams", typeof(CCBCDesignParams));

            CBCTaskTemplate = (CCBCTaskTemplate)info.GetValue("CBCTaskTemplate", typeof(CCBCTaskTemplate));
            FixedTaskDesignManager = (CFixedTaskDesignManager)info.GetValue("FixedTaskDesignManager", typeof(CFixedTaskDesignManager));
            NoneOptDualText = (CFormattedText)info.GetValue("NoneOptDualText", typeof(CFormattedText));
            NoneOptDualYesNoFormat = (CFormattedText)info.GetValue("NoneOptDualYesNoFormat", typeof(CFormattedText));
            TestDesignSettings = (CCbcTestDesignSettings)info.GetValue("TestDesignSettings", typeof(CCbcTestDesignSettings));

            ExercisePS = (CPrintSettings)info.GetValue("ExercisePS", typeof(CPrintSettings));
            DesignSettingsPS = (CPrintSettings)info.GetValue("DesignSettingsPS", typeof(CPrintSettings));
            AttributesPS = (CPrintSettings)info.GetValue("AttributesPS", typeof(CPrintSettings));
            NoneOptionPS = (CPrintSettings)info.GetValue("NoneOptionPS", typeof(CPrintSettings));
            ProhibitionsPS = (CPrintSettings)info.GetValue("ProhibitionsPS", typeof(CPrintSettings));

            Color1 = info.GetString("Color1");
            Color2 = info.GetString("Color2");
            CellPadding = info.GetString("CellPadding");
            ConstSumErrorOver = info.GetString("ConstSumErrorOver");
            ConstSumErrorUnder = info.GetString("ConstSumErrorUnder");
            ConstSumInputBoxWidth = info.GetString("ConstSumInputBoxWidth");
            ConstSumInputLabel = info.GetString("ConstSumInputLabel");
            ConstSumTotal = info.GetString("ConstSumTotal");
            ConstSumTotalLabel = info.GetString("ConstSumTotalLabel");
            DSFRemainingRowsColor = info.GetString("DSFRemainingRowsColor");
            DSFTopRowColor = info.GetString("DSFTopRowColor");
            LevelBorder = info.GetString("LevelBorder");
            ConceptBorder = info.GetString("ConceptBorder");
            NoneOptDualText = (CFormattedText)info.GetValue("NoneOptDualText", typeof(CFormattedText));
            NoneOptDualNoText = info.GetString("NoneOptDualNoText");
            NoneOptDualYesText = info.GetString("NoneOptDualYesText");
            NoneOptTradText = info.GetString("NoneOptTradText");
            QuestWidth = info.GetString("QuestWidth");
            TaskWidth = info.GetString("TaskWidth");

        }
        //-------------------
        public void GetFriendlyItems(List<string> oItems) { }
        /// <summary>
        /// Registers two upload symbols per exercise, a numeric version-seen column and a text
        /// design id column. Both are named from the exercise name and owned by this exercise, and
        /// each carries a lambda that builds its export column when an export job asks for it.
        /// </summary>
        public void LoadUploadSymbols(
            IList<CUploadSymbol> oSymbolTable,
            IReportProgress oCallback,
            ESymbolUse.Enum enumType)
        {
            oCallback.SendMessage("Loading upload symbols CBC Version Seen " + this.Name);
            CUploadSymbol oTmp = new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_CBCVersion_" + this.Name,
                UploadType = "int",
                Owner = this,
            };
            oCallback.SendMessage("Loading upload symbols " + oTmp.Name);
            // The symbol name is passed as an argument so the export lambda uses the name fixed at
            // load time.
            oTmp.ToExportSymbolArgs = new object[] { oTmp.Name };
            // The lambda ignores the recode map, reads its name from the stored arguments, and
            // returns a one-element list whose symbol is tagged with that same name.
            oTmp.ToExportSymbol = (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
            {
                string strExportName = (string)oValues[0];
                CExportSymbol oExportSymbol = new CExportSymbol
                {
                    Name = strExportName,
                    ExportType = EExportType.Enum.NUMERIC,
                    VariableLabel = this.Name + " CBC Version seen",
                };
                // With fixed widths the version column is three characters wide, the length of
                // "999".
                if (oJob.FixedWidths)
                {
                    oExportSymbol.Width = 999.ToString().Length;
                }
                oExportSymbol.DataTags.Add(strExportName);
                return new CExportSymbol[] { oExportSymbol }.ToList();
            };
            oSymbolTable.Add(oTmp);
            // The design id symbol follows the same pattern as the version symbol but exports as
            // text.
            oTmp = new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_CBCDesignID_" + this.Name,
                UploadType = "text",
                Owner = this,
            };
            oCallback.SendMessage("Loading upload symbols " + oTmp.Name);
            oTmp.ToExportSymbolArgs = new object[] { oTmp.Name };
            oTmp.ToExportSymbol = (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
            {
                string strExportName = (string)oValues[0];
                CExportSymbol oExportSymbol = new CExportSymbol
                {
                    Name = strExportName,
                    ExportType = EExportType.Enum.STRING,
                    VariableLabel = this.Name + " CBC Design Id",
                };
                if (oJob.FixedWidths)
                {
                    // With fixed widths the design id column is 24 characters plus the length of
                    // the "sys_CBCDesignID_" prefix, 40 in all.
                    oExportSymbol.Width = (24 + "sys_CBCDesignID_".Length);
                }
                oExportSymbol.DataTags.Add(strExportName);
                return new CExportSymbol[] { oExportSymbol }.ToList();
            };
            oSymbolTable.Add(oTmp);
        }

        /// <summary>
        /// Adds nothing; this exercise's symbol names come only from LoadUploadSymbols.
        /// </summary>
        public void GetAllSymbolNames(List<string> oNames) { }

        private int m_lExerciseId;
        /// <summary>
        /// Concept count per row, indexed from 0. It is never zero length, and it is reallocated
        /// whenever NumRows changes or a reader loads the row count.
        /// </summary>
        private int[] m_alNumConceptsPerRow;
        /// <summary>
        /// The number of meaningful entries in m_alNumConceptsPerRow; Save writes this many values
        /// and Clone copies this many.
        /// </summary>
        private int m_lNumRows;

        /// <summary>
        /// CBC_SYSTEM for every instance, covering both system columns this class defines.
        /// </summary>
        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.CBC_SYSTEM; }
        }

        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            // No value labels for either column; callers get null, not an empty list.
            return null;
        }

        /// <summary>
        /// The export column of one of the exercise's data columns, its version seen or its
        /// design id, built as the upload symbols of LoadUploadSymbols build it.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
        {
            // Only the version prefix is tested, ignoring case, and any other name is treated as a
            // design id column. So "SYS_CBCVERSION_Shoes" becomes a numeric column, and every
            // other name becomes a text column labelled Design Id.
            bool bVersion = strSymbolName.StartsWith("sys_CBCVersion_", StringComparison.OrdinalIgnoreCase);
            var oExportSymbol = new CExportSymbol
            {
                Name = strSymbolName,
                ExportType = bVersion ? EExportType.Enum.NUMERIC : EExportType.Enum.STRING,
                VariableLabel = Name + (bVersion ? " CBC Version seen" : " CBC Design Id")
            };
            if (oExportType.FixedWidths)
                oExportSymbol.Width = bVersion ? (999).ToString().Length : 24 + "sys_CBCDesignID_".Length;
            oExportSymbol.DataTags.Add(strSymbolName);
            return oExportSymbol;
        }
        #region ISerializable Members

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The keys written here are the contract with the deserializing constructor; renaming
            // one on only one side breaks round-tripping.
            info.AddValue("NoneOptDualErrorString", NoneOptDualErrorString);
            info.AddValue("Name", Name);
            info.AddValue("m_lExerciseId", m_lExerciseId);
            info.AddValue("m_lNumRows", m_lNumRows);
            // The whole array is stored, including the spare slot when there are no rows.
            info.AddValue("m_alNumConceptsPerRow", m_alNumConceptsPerRow);
            info.AddValue("AlternativeSpecificAlign", AlternativeSpecificAlign);

            info.AddValue("ConceptSpacing", ConceptSpacing);
            info.AddValue("ConceptSpacingValue", ConceptSpacingValue);
            info.AddValue("RowSpacing", RowSpacing);
            info.AddValue("RowSpacingValue", RowSpacingValue);
            info.AddValue("ConstSumAllowDecimals", ConstSumAllowDecimals);
            info.AddValue("ConstSumIncludeTotal", ConstSumIncludeTotal);
            info.AddValue("ConstSumRequireSubResponse", ConstSumRequireSubResponse);
            info.AddValue("DSFSeparationBetweenShelves", DSFSeparationBetweenShelves);
            info.AddValue("UseDifferentialShelfFacing", UseDifferentialShelfFacing);
            info.AddValue("ExportFixedTasks", ExportFixedTasks);
            info.AddValue("ExportRandomTasks", ExportRandomTasks);
            info.AddValue("ImportIgnoreFirstRow", ImportIgnoreFirstRow);
            info.AddValue("ImportFixedTasks", ImportFixedTasks);
            info.AddValue("ImportRandomTasks", ImportRandomTasks);
            info.AddValue("ConceptSort", ConceptSort);
            info.AddValue("ConstSumInputLabelPosition", ConstSumInputLabelPosition);
            info.AddValue("ConstSumTotalLabelPosition", ConstSumTotalLabelPosition);
            info.AddValue("ConstSumTotalAlignment", ConstSumTotalAlignment);

            info.AddValue("NoneOption", NoneOption);
            info.AddValue("NoneOptTradAlign", NoneOptTradAlign);
            info.AddValue("DSFNoneOptTradPosition", DSFNoneOptTradPosition);
            info.AddValue("TaskAlignment", TaskAlignment);
            info.AddValue("RandomizeAttributes", RandomizeAttributes);
            info.AddValue("ResponseType", ResponseType);

            info.AddValue("ConceptSortAttribute", ConceptSortAttribute);
            info.AddValue("DSFShelfTopSeparator", DSFShelfTopSeparator);
            info.AddValue("DSFShelfBottomSeparator", DSFShelfBottomSeparator);
            info.AddValue("FirstRandomAttribute", FirstRandomAttribute);
            info.AddValue("LastRandomAttribute", LastRandomAttribute);
            info.AddValue("ColumnsPerTask", ColumnsPerTask);

            info.AddValue("AttManager", AttManager);
            // A null analysis is stored as null and read back as null by the deserializing
            // constructor.
            info.AddValue("Analysis", this.Analysis);
            info.AddValue("CBCDesignParams", CBCDesignParams);

            info.AddValue("CBCTaskTemplate", CBCTaskTemplate);
            info.AddValue("FixedTaskDesignManager", FixedTaskDesignManager);
            info.AddValue("NoneOptDualText", NoneOptDualText);
            info.AddValue("NoneOptDualYesNoFormat", NoneOptDualYesNoFormat);
            info.AddValue("TestDesignSettings", TestDesignSettings);

            info.AddValue("ExercisePS", ExercisePS);
            info.AddValue("DesignSettingsPS", DesignSettingsPS);
            info.AddValue("AttributesPS", AttributesPS);
            info.AddValue("NoneOptionPS", NoneOptionPS);
            info.AddValue("ProhibitionsPS", ProhibitionsPS);

            info.AddValue("Color1", Color1);
            info.AddValue("Color2", Color2);
            info.AddValue("CellPadding", CellPadding);
            info.AddValue("ConstSumErrorOver", ConstSumErrorOver);
            info.AddValue("ConstSumErrorUnder", ConstSumErrorUnder);
            info.AddValue("ConstSumInputBoxWidth", ConstSumInputBoxWidth);
            info.AddValue("ConstSumInputLabel", ConstSumInputLabel);
            info.AddValue("ConstSumTotal", ConstSumTotal);
            info.AddValue("ConstSumTotalLabel", ConstSumTotalLabel);
            info.AddValue("DSFRemainingRowsColor", DSFRemainingRowsColor);
            info.AddValue("DSFTopRowColor", DSFTopRowColor);
            info.AddValue("LevelBorder", LevelBorder);
            info.AddValue("ConceptBorder", ConceptBorder);
            info.AddValue("NoneOptDualNoText", NoneOptDualNoText);
            info.AddValue("NoneOptDualYesText", NoneOptDualYesText);
            info.AddValue("NoneOptTradText", NoneOptTradText);
            info.AddValue("QuestWidth", QuestWidth);
            info.AddValue("TaskWidth", TaskWidth);
        }

        #endregion

        #region ICloneable Members
        object ICloneable.Clone()
        {
            return Clone();
        }

        public CCbcExercise Clone()
        {
            // The new exercise starts from constructor defaults, so any property not copied below
            // keeps its default rather than this instance's value.
            CCbcExercise oNewExercise = new CCbcExercise();
            oNewExercise.Name = Name;
            // Set through the ExerciseId property, which writes the same field, so the copy gets
            // the same ExerciseKey and design file name as the original.
            oNewExercise.ExerciseId = m_lExerciseId;
            oNewExercise.AlternativeSpecificAlign = AlternativeSpecificAlign;

            // Nested objects are copied through their own Clone methods rather than assigned;
            // strings and enums are assigned directly.
            oNewExercise.AttManager = AttManager.Clone();
            oNewExercise.CBCDesignParams = CBCDesignParams.Clone();
            oNewExercise.CBCTaskTemplate = CBCTaskTemplate.Clone();
            oNewExercise.CellPadding = CellPadding;
            oNewExercise.Color1 = Color1;
            oNewExercise.Color2 = Color2;
            oNewExercise.ColumnsPerTask = ColumnsPerTask;
            oNewExercise.ConceptSort = ConceptSort;
            oNewExercise.ConceptSortAttribute = ConceptSortAttribute;

            oNewExercise.ConceptSpacing = ConceptSpacing;
            oNewExercise.ConceptSpacingValue = ConceptSpacingValue;
            oNewExercise.RowSpacing = RowSpacing;
            oNewExercise.RowSpacingValue = RowSpacingValue;
            oNewExercise.ConstSumAllowDecimals = ConstSumAllowDecimals;
            oNewExercise.ConstSumErrorOver = ConstSumErrorOver;
            oNewExercise.ConstSumErrorUnder = ConstSumErrorUnder;
            oNewExercise.ConstSumIncludeTotal = ConstSumIncludeTotal;
            oNewExercise.ConstSumInputBoxWidth = ConstSumInputBoxWidth;
            oNewExercise.ConstSumInputLabel = ConstSumInputLabel;
            oNewExercise.ConstSumInputLabelPosition = ConstSumInputLabelPosition;
            oNewExercise.ConstSumRequireSubResponse = ConstSumRequireSubResponse;
            oNewExercise.ConstSumTotal = ConstSumTotal;
            oNewExercise.ConstSumTotalLabel = ConstSumTotalLabel;
            oNewExercise.ConstSumTotalLabelPosition = ConstSumTotalLabelPosition;
            oNewExercise.ConstSumTotalAlignment = ConstSumTotalAlignment;
            oNewExercise.DSFRemainingRowsColor = DSFRemainingRowsColor;
            oNewExercise.DSFSeparationBetweenShelves = DSFSeparationBetweenShelves;
            oNewExercise.DSFShelfBottomSeparator = DSFShelfBottomSeparator;
            oNewExercise.DSFShelfTopSeparator = DSFShelfTopSeparator;
            oNewExercise.DSFTopRowColor = DSFTopRowColor;
            oNewExercise.ExportFixedTasks = ExportFixedTasks;
            oNewExercise.ExportRandomTasks = ExportRandomTasks;
            oNewExercise.FirstRandomAttribute = FirstRandomAttribute;
            oNewExercise.FixedTaskDesignManager = FixedTaskDesignManager.Clone();
            oNewExercise.ImportIgnoreFirstRow = ImportIgnoreFirstRow;
            oNewExercise.ImportFixedTasks = ImportFixedTasks;
            oNewExercise.ImportRandomTasks = ImportRandomTasks;
            oNewExercise.LastRandomAttribute = LastRandomAttribute;
            oNewExercise.LevelBorder = LevelBorder;
            oNewExercise.ConceptBorder = ConceptBorder;
            oNewExercise.NoneOption = NoneOption;
            oNewExercise.NoneOptDualErrorString = NoneOptDualErrorString;
            oNewExercise.NoneOptDualNoText = NoneOptDualNoText;
            oNewExercise.NoneOptDualText = NoneOptDualText.Clone();
            oNewExercise.NoneOptDualYesNoFormat = NoneOptDualYesNoFormat.Clone();
            oNewExercise.NoneOptDualYesText = NoneOptDualYesText;
            oNewExercise.NoneOptTradAlign = NoneOptTradAlign;
            oNewExercise.DSFNoneOptTradPosition = DSFNoneOptTradPosition;
            oNewExercise.NoneOptTradText = NoneOptTradText;
            // NumRows is set before copying the per-row counts because the setter reallocates the
            // array, which would wipe any values copied earlier.
            oNewExercise.NumRows = m_lNumRows;
            oNewExercise.TaskAlignment = TaskAlignment;
            oNewExercise.QuestWidth = QuestWidth;
            oNewExercise.ResponseType = ResponseType;
            oNewExercise.RandomizeAttributes = RandomizeAttributes;
            oNewExercise.TaskWidth = TaskWidth;
            oNewExercise.TestDesignSettings = TestDesignSettings.Clone();
            oNewExercise.UseDifferentialShelfFacing = UseDifferentialShelfFacing;
            // Copies exactly m_lNumRows entries; the spare slot kept when there are no rows is not
            // copied.
            for (int n = 0; n <= m_lNumRows - 1; n++)
            {
                oNewExercise.SetNumConceptsPerRow(n, m_alNumConceptsPerRow[n]);
            }

            oNewExercise.ExercisePS = ExercisePS.Clone();
            oNewExercise.DesignSettingsPS = DesignSettingsPS.Clone();
            oNewExercise.AttributesPS = AttributesPS.Clone();
            oNewExercise.NoneOptionPS = NoneOptionPS.Clone();
            oNewExercise.ProhibitionsPS = ProhibitionsPS.Clone();
            oNewExercise.Analysis = (this.Analysis == null ? null : this.Analysis.Clone());

            return oNewExercise;
        }
        #endregion

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            // Adds every problem found to oResults and keeps going; nothing is returned. Level 2
            // is used for conditions the messages call errors or impossible, and level 1 for
            // warnings.
            int[] alHiddenAtts = null;
            int lNumLevels;
            int lFirstIdx;
            int lNumHiddenAtts = 0;
            CVerifyResult oResult;
            string strPrefix = "CBC Exercise '" + Name + "' - ";
            // Task counts come from question name prefixes; several checks below run only when
            // random or fixed tasks exist.
            int lNumRandomTasks = oStudy.QuestionManager.GetNumQuestionsWithPrefix(GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK));
            int lNumFixedTasks = oStudy.QuestionManager.GetNumQuestionsWithPrefix(GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK));

            // Template texts are verified with labelled prefixes so each message names its field,
            // for example "CBC Exercise 'Shoes' - Header 1 - ".
            CBCTaskTemplate.Header1.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            CBCTaskTemplate.Header2.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            CBCTaskTemplate.Footer.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
            // Attribute and level limits come from the license, so verification fails on a smaller
            // license even when the study itself is unchanged.
            AttManager.StudyVerify(oStudy, oSymbolTables, CGlobalVariables.Singleton.LicenseManager.MaxCbcAtts,
                CGlobalVariables.Singleton.LicenseManager.MaxCbcLevs, oResults, strPrefix);
            // Fixed task designs are checked only when fixed tasks exist.
            if (lNumFixedTasks > 0)
            {
                FixedTaskDesignManager.StudyVerify(oStudy, oResults, this, strPrefix + "CBC Fixed Task Designs - ");
            }

            // Constant sum settings
            if (ResponseType == ECbcResponseType.Enum.CONSTANT_SUM)
            {
                // Constant-sum fields are checked only for that response type, and the input box
                // width only when it is not empty.
                ScriptMethods.VerifyNumericExpression(ConstSumTotal, oSymbolTables, oResults, strPrefix + "Constant Sum Total - ");
                ScriptMethods.VerifyNumericExpression(ConstSumErrorUnder, oSymbolTables, oResults, strPrefix + "Constant Sum Advanced - Amount below the Total Value Allowable - ");
                ScriptMethods.VerifyNumericExpression(ConstSumErrorOver, oSymbolTables, oResults, strPrefix + "Constant Sum Advanced - Amount above the Total Value Allowable - ");
                if (ConstSumInputBoxWidth != "")
                {
                    ScriptMethods.VerifyNumericExpression(ConstSumInputBoxWidth, oSymbolTables, oResults, strPrefix + "Constant Sum Advanced - Input Box Width - ");
                }
                ScriptMethods.VerifyScriptInText(ConstSumInputLabel, oSymbolTables, oResults, strPrefix + "Constant Sum Input Label - ");
                ScriptMethods.VerifyScriptInText(ConstSumTotalLabel, oSymbolTables, oResults, strPrefix + "Constant Sum Total Label - ");
            }

            // None option texts
            if (NoneOption == ENoneAlternative.Enum.TRADITIONAL)
            {
                // Only the texts of the selected none option are checked; texts kept for the other
                // kind are not.
                ScriptMethods.VerifyScriptInText(NoneOptTradText, oSymbolTables, oResults, strPrefix + "Traditional None Option Text - ");
            }
            else if (NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
            {
                NoneOptDualText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Dual-Response None Option Text - ");
                ScriptMethods.VerifyScriptInText(NoneOptDualYesText, oSymbolTables, oResults, strPrefix + "Dual-Response None Option \"Would Buy\" Text - ");
                ScriptMethods.VerifyScriptInText(NoneOptDualNoText, oSymbolTables, oResults, strPrefix + "Dual-Response None Option \"Would Not Buy\" Text - ");
                ScriptMethods.VerifyScriptInText(NoneOptDualErrorString, oSymbolTables, oResults, strPrefix + "Dual-Response None Option Error Text - ");
            }

            int lNumConcepts;
            // With differential shelf facing and a custom none position, the none option is placed
            // by script, so the script must appear in the first header, the second header or the
            // footer; these are searched in that order.
            if (UseDifferentialShelfFacing && NoneOption == ENoneAlternative.Enum.TRADITIONAL &&
                DSFNoneOptTradPosition == ENoneOptionPositionType.Enum.CUSTOM_NONE_POSITION)
            {
                // The search stops at the first field that contains the script; -1 after all three
                // means none of them does.
                int lPos = ScriptMethods.FindTextInScriptInText("CBCNone", CBCTaskTemplate.Header1.Text);
                if (lPos == -1)
                {
                    lPos = ScriptMethods.FindTextInScriptInText("CBCNone", CBCTaskTemplate.Header2.Text);
                    if (lPos == -1)
                    {
                        lPos = ScriptMethods.FindTextInScriptInText("CBCNone", CBCTaskTemplate.Footer.Text);
                    }
                }
                if (lPos == -1)
                {
                    oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strPrefix + "The CBC settings specify that the none option will be in one of the header or footer fields of the CBC Choice Task.  Please include the BRASATEC Script '[%CBCNone( )%]' in one of the header or footer fields, or change the none position setting to be the last concept in the task."
                    };
                    oResults.Add(oResult);
                }
            }

            if (ConceptSort != EConceptSortType.Enum.SORT_NONE && ConceptSortAttribute != -1)
            {
                // Concept sorting assumes the sort attribute has one level per concept; a mismatch
                // is only a warning.
                lNumLevels = AttManager[ConceptSortAttribute].LevelCount;
                // A mismatch in either direction warns: for example, 3 levels with 4 concepts per
                // task, or 5 levels with 4.
                if (lNumLevels != CBCDesignParams.ConceptsPerTask)
                {
                    oResult = new CVerifyResult
                    {
                        ErrorLevel = 1,
                        ErrorMessage = strPrefix + "The number of levels in the attribute used to sort the concept order is not equal to the number of concepts shown in the tasks (not including the 'None').  This will NOT result in each level always being shown in the same concept position across tasks, which is usually the desired effect if choosing this option."
                    };
                    oResults.Add(oResult);
                }
            }

            if (lNumRandomTasks > 0)
            {
                // The design parameter enum is cast to the design library's enum, so their numeric
                // values must line up.
                CoCBCDesign2Lib.ENUM_TASK_GEN_METHOD enumMethod = (CoCBCDesign2Lib.ENUM_TASK_GEN_METHOD)CBCDesignParams.TaskGenerationMethod;
                if (enumMethod == CoCBCDesign2Lib.ENUM_TASK_GEN_METHOD.TGM_COMPLETE_ENUMERATION ||
                    enumMethod == CoCBCDesign2Lib.ENUM_TASK_GEN_METHOD.TGM_SHORTCUT)
                {
                    // The first-attribute no-overlap rule can only work if attribute 1 has at
                    // least as many levels as there are concepts, for example 4 levels for 4
                    // concepts; it is checked only for the two listed generation methods with
                    // prohibitions present.
                    if (AttManager.ProhibitionManager.Count > 0 && CBCDesignParams.EnforceNoOverlap)
                    {
                        // Index 0 is the attribute the message calls #1. Under these conditions,
                        // for example, 3 levels with 4 concepts per task is an error.
                        lNumLevels = AttManager[0].LevelCount;
                        if (CBCDesignParams.ConceptsPerTask > lNumLevels)
                        {
                            oResult = new CVerifyResult
                            {
                                ErrorLevel = 2,
                                ErrorMessage = strPrefix + string.Format("Your study settings indicate that the levels of attribute #1 should only be shown once per task.  In order for this setting to have effect, the number of levels in attribute 1 ({0}) must be greater than or equal to the number of concepts per task ({1}).  Please fix this error by adding more levels, reducing the number of concepts per task, or by unchecking the \"Show Levels of First Attribute no More than Once per Task\" check box on the \"Design\" tab of the \"CBC Settings\" dialog.", lNumLevels, CBCDesignParams.ConceptsPerTask)
                            };
                            oResults.Add(oResult);
                        }
                    }
                }
            }

            if (lNumRandomTasks > 0 && CBCDesignParams.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE)
            {
                // With N attributes and a rotated range from First to Last, every attribute
                // outside the range is always shown, plus at least one from the range; for example
                // 8 attributes and a range of 3 to 6 gives 8 - 4 + 1 = 5.
                int lMinAtts = AttManager.Count - (CBCDesignParams.PartialProfileLastAtt - CBCDesignParams.PartialProfileFirstAtt + 1) + 1;
                // For example, 8 attributes, a range of 3 to 6 and 4 attributes shown per concept
                // fails, since 4 is below 5.
                if (CBCDesignParams.PartialProfileNumAtts < lMinAtts)
                {
                    oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strPrefix + "Partial-Profile Design - " + string.Format("The number of attributes shown in each concept must be greater than or equal to {0}.", lMinAtts)
                    };
                    oResults.Add(oResult);
                }
            }

            // Warns when random tasks times versions is under 80; for example 10 tasks and 5
            // versions gives 50.
            if (lNumRandomTasks > 0 && lNumRandomTasks * CBCDesignParams.NumDesigns < 80)
            {
                // This is only a warning, and the message reports NumDesigns. For example, 20
                // random tasks and 4 versions gives 80 and passes.
                oResult = new CVerifyResult
                {
                    ErrorLevel = 1,
                    ErrorMessage = strPrefix + string.Format("The number of questionnaire versions you have selected ({0}) is potentially too low.  If using standard computer interviewing, you may want to generate many more versions.  If you plan to use paper-and-pencil interviewing, you should carefully consider the tradeoff between the benefits of more questionnaire versions and the extra work of managing many versions in the field.  Depending on your study design, few versions may actually be needed to estimate main effects efficiently.  In any case, we recommend you test the design to ensure at a minimum that you can estimate main effect part worths efficiently.  To test the ability of the design to estimate interaction effects, you may want to use the advanced test procedure to generate \"dummy\" data, run logit, and examine the standard errors of the interaction effects.  (Please look in the help documentation for more guidance on testing designs and paper-and-pencil design strategies.)", CBCDesignParams.NumDesigns)
                };
                oResults.Add(oResult);
            }

            // Advanced Design Module license checks
            if (CBCDesignParams.DesignType != ECbcDesignType.Enum.TRADITIONAL || UseDifferentialShelfFacing)
            {
                // Any non-traditional design, or differential shelf facing, needs the IsCbcAdm
                // license flag.
                if (!CGlobalVariables.Singleton.LicenseManager.IsCbcAdm)
                {
                    oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strPrefix + "This design requires the Advanced Design Module.  Please contact Bluefield Analytics for more information."
                    };
                    oResults.Add(oResult);
                }
            }

            // Null levels or any non-pairwise prohibition count as advanced prohibitions and need
            // the same license flag; this can add a second result alongside the design check
            // above.
            if (AttManager.ProhibitionManager.UseNullLevels || AttManager.ProhibitionManager.HasNonPairwiseProhibition())
            {
                if (!CGlobalVariables.Singleton.LicenseManager.IsCbcAdm)
                {
                    oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strPrefix + "Advanced Prohibitions require the Advanced Design Module.    Please contact Bluefield Analytics for more information."
                    };
                    oResults.Add(oResult);
                }
            }

            if (CBCDesignParams.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC)
            {
                // Both alternative-specific checks are warnings, and both can be added.
                if (AttManager.ProhibitionManager.HasNonPairwiseProhibition())
                {
                    oResult = new CVerifyResult
                    {
                        ErrorLevel = 1,
                        ErrorMessage = strPrefix + "You have chosen to use an Alternative-Specific Design while having advanced prohibitions (between-concept or involving three or more attributes).  Although this is allowed, such prohibitions may make it difficult for the designer to find proper alternative-specific designs.  Alternative-specific designs are typically specified by using a series of standard, within-concept prohibitions, for attributes taken just two at a time.  (Please look in the help documentation for more guidance on implementing alternative-specific designs.)"
                    };
                    oResults.Add(oResult);
                }
                if (AttManager.ProhibitionManager.UsesIndividualProhibitions())
                {
                    oResult = new CVerifyResult
                    {
                        ErrorLevel = 1,
                        ErrorMessage = strPrefix + "Warning: It may be dangerous to use individual prohibitions in alternative-specific designs. Please review your prohibitions."
                    };
                    oResults.Add(oResult);
                }
            }

            // Alternative-specific designs without alignment cannot show attribute labels. This is
            // an error, as is the matching null-level case below.
            if (CBCDesignParams.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC && !AlternativeSpecificAlign && CBCTaskTemplate.IncludeAttLabels)
            {
                oResult = new CVerifyResult
                {
                    ErrorLevel = 2,
                    ErrorMessage = strPrefix + "The CBC question template indicates attribute labels should be shown, yet the CBC Settings indicate common attributes will not be aligned on the same row.  This is not possible to display.  To prevent attribute labels from being shown, edit a CBC question, select the \"Format\" tab, and uncheck \"Include Attribute Labels in Tasks\".  Alternatively, common attributes may be aligned on the same row by editing the CBC Settings, select the \"Advanced Design Module\" tab, and check \"Align Common Attributes on the Same Row.\""
                };
                oResults.Add(oResult);
            }

            if (AttManager.ProhibitionManager.UseNullLevels && !AttManager.ProhibitionManager.NullLevelsAlignCommonAttribs && CBCTaskTemplate.IncludeAttLabels)
            {
                oResult = new CVerifyResult
                {
                    ErrorLevel = 2,
                    ErrorMessage = strPrefix + "The CBC question template indicates attribute labels should be shown, yet the Null Level Prohibition Settings indicate common attributes will not be aligned on the same row.  This is not possible to display.  To prevent attribute labels from being shown, edit a CBC question, select the \"Format\" tab, and uncheck \"Include Attribute Labels in Tasks\".  Alternatively, common attributes may be aligned on the same row.  To do this, edit the Prohibitions, select the \"Null Levels\" tab, and check \"Align Common Attributes on the Same Row.\""
                };
                oResults.Add(oResult);
            }

            // When an alternative-specific design and null levels are both used, the two alignment
            // settings must agree; a mismatch in either direction is an error.
            if (CBCDesignParams.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC && AttManager.ProhibitionManager.UseNullLevels &&
                AlternativeSpecificAlign != AttManager.ProhibitionManager.NullLevelsAlignCommonAttribs)
            {
                oResult = new CVerifyResult
                {
                    ErrorLevel = 2,
                    ErrorMessage = strPrefix + "\"Align Common Attributes on the Same Row\" differs between the CBC Settings dialog (Advanced Design Module tab) and the Prohibitions dialog (Null Levels tab).  The setting must be the same on both dialogs."
                };
                oResults.Add(oResult);
            }

            // A between-concept prohibition that involves more concepts than the task has is an
            // error, for example one spanning 4 concepts in a 3-concept task.
            if (AttManager.ProhibitionManager.GetMaxConcepts() > CBCDesignParams.ConceptsPerTask)
            {
                oResult = new CVerifyResult
                {
                    ErrorLevel = 2,
                    ErrorMessage = strPrefix + "Prohibitions - A between-concept prohibition exists with more concepts than exist in this exercise.  Please modify or delete this prohibition."
                };
                oResults.Add(oResult);
            }

            // Hidden attributes are read from the design file only for alternative-specific and
            // partial-profile designs with condition relationships, and only when that file
            // exists.
            if (AttManager.CondRelManager.Count > 0)
            {
                if (CBCDesignParams.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC || CBCDesignParams.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE)
                {
                    CCBCDesignFile oDesignFile = new CCBCDesignFile();
                    string strDesignFile = oStudy.Path + "\\" + oStudy.Name + DesignFileNameSuffix;
                    // This is the same path the deletion prompt uses. When the file is absent, the
                    // hidden-attribute count stays 0 and the array stays null.
                    if (File.Exists(strDesignFile))
                    {
                        oDesignFile.ReadDesignFile(strDesignFile);
                        oDesignFile.GetHiddenAtts(out lNumHiddenAtts, out alHiddenAtts);
                    }
                }
            }

            // More than 16 design concepts only warns; the none option is not counted here, unlike
            // in the next check.
            if (CBCDesignParams.ConceptsPerTask > 16)
            {
                oResult = new CVerifyResult
                {
                    ErrorLevel = 1,
                    ErrorMessage = strPrefix + string.Format("Your study settings indicate that you have more than {0} concepts in your choice tasks.  Evaluating a large number of concepts can be problematic in some situations.", 16)
                };
                oResults.Add(oResult);
            }

            // The traditional none option counts as a concept for the 101-concept limit; 101
            // design concepts plus a none gives 102 and a warning.
            lNumConcepts = CBCDesignParams.ConceptsPerTask;
            if (NoneOption == ENoneAlternative.Enum.TRADITIONAL)
            {
                lNumConcepts++;
            }
            if (lNumConcepts > 101)
            {
                oResult = new CVerifyResult
                {
                    ErrorLevel = 1,
                    ErrorMessage = strPrefix + string.Format("Use of more than {0} concepts per task (including the none option) is not supported in SMRT .cho import, SMRT count analysis, SMRT aggregate logit, or SMRT Latent Class.", 101)
                };
                oResults.Add(oResult);
            }

            // The template error text is checked for every exercise, whatever the response type.
            ScriptMethods.VerifyScriptInText(CBCTaskTemplate.ErrorString, oSymbolTables, oResults, strPrefix + "Error Text - ");

            // Random tasks may not be on the first page; this check is skipped in preview mode.
            if (lNumRandomTasks > 0 && oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
            {
                // The earliest random task decides: if it is on page 1, the result names that
                // question.
                lFirstIdx = oStudy.QuestionManager.GetFirstIdxOfPrefix(GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK));
                if (oStudy.QuestionManager.GetPageNum(lFirstIdx) == 1)
                {
                    oResult = new CVerifyResult();
                    oResult.ErrorLevel = 2;
                    oResult.ErrorMessage = strPrefix + "Question '" + oStudy.QuestionManager[lFirstIdx].Name + "' - " +
                        string.Format("{0} questions are not allowed on the first page.", EQuestionType.EnumToString(EQuestionType.Enum.CBC_RANDOM_TASK));
                    oResults.Add(oResult);
                }
            }

            // Only a warning: the combination is allowed.
            if (ResponseType == ECbcResponseType.Enum.BEST_WORST && NoneOption == ENoneAlternative.Enum.TRADITIONAL)
            {
                oResult = new CVerifyResult
                {
                    ErrorLevel = 1,
                    ErrorMessage = strPrefix + "It is not advised to choose best-worst response type with a traditional none option."
                };
                oResults.Add(oResult);
            }

            // The block-randomization check looks only at this exercise's questions, while the
            // loop check looks at every task question in the study.
            VerifyBlockRandomization(oStudy, oResults, strPrefix);
            VerifyNoLoop(oStudy, oResults, strPrefix);
        }

        private void VerifyBlockRandomization(CStudy oStudy, ICollection<CVerifyResult> oResults, string strPrefix)
        {
            // Receives the zero-based block set index from the question manager through the ref
            // argument.
            int lBlockSetIdx = 0;
            // All questions of the exercise share the Name + "_" prefix, so a random block may
            // hold the whole exercise or none of it. The set index is reported one-based.
            if (oStudy.QuestionManager.IsPrefixPartiallyInRandomBlock(Name + "_", ref lBlockSetIdx))
            {
                oResults.Add(new CVerifyResult
                {
                    ErrorLevel = 2,
                    ErrorMessage = strPrefix + string.Format("The exercise is partially in a random block of Randomized Blocks Set {0}.  The entire exercise must be contained in a single block.", lBlockSetIdx + 1)
                });
            }
        }

        /// <summary>
        /// Every random and fixed task question in the study is checked, not just this exercise's,
        /// since the check depends on the question type only.
        /// </summary>
        private static void VerifyNoLoop(CStudy oStudy, ICollection<CVerifyResult> oResults, string strPrefix)
        {
            foreach (IQuestion oQuestion in oStudy.QuestionManager)
            {
                EQuestionType.Enum enumType = oQuestion.QuestionType;
                if (enumType == EQuestionType.Enum.CBC_RANDOM_TASK || enumType == EQuestionType.Enum.CBC_FIXED_TASK)
                {
                    CVerifyResult oResult;
                    // On failure the helper supplies the result, and only then is the exercise
                    // prefix put in front of its message.
                    if (!GlobalMethods.VerifyQuestionNotInLoop(oStudy, oQuestion, "The {0} question '{1}' is involved in a loop.  {0} questions may not be included in a loop.", out oResult))
                    {
                        oResult.ErrorMessage = strPrefix + oResult.ErrorMessage;
                        oResults.Add(oResult);
                    }
                }
            }
        }

        /// <summary>
        /// Asks before each destructive step and stops at the first "No", so files already deleted
        /// by an earlier "Yes" stay deleted. Returns true when nothing exists to delete.
        /// </summary>
        public bool AllowInvalidateDesignFile()
        {
            bool bDesignFileDeleted = false;
            // The path comes from the global study, not from an argument, so the prompt refers to
            // the study that is open.
            string strDesignFile = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + DesignFileNameSuffix;
            if (File.Exists(strDesignFile))
            {
                if (System.Windows.Forms.MessageBox.Show("Making this change will invalidate the current CBC design file for the CBC exercise named '" + Name + "'.  If you are currently fielding your survey or have already collected data using this design, we recommend that you NOT make this change.\n\nWould you like to continue and delete the design file for the CBC exercise named '" + Name + "'?",
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                {
                    return false;
                }
                File.Delete(strDesignFile);
                bDesignFileDeleted = true;
            }
            // Paper-and-pencil files are found by exercise name. The CAPI package check below is
            // not tied to any exercise, so an edit in any exercise can delete those files.
            if (GlobalMethods.PaperAndPencilFilesExist(Name))
            {
                if (System.Windows.Forms.MessageBox.Show("Making this change will invalidate your current CBC Paper-and-Pencil files for the exercise '" + Name + "'.  If you are currently fielding your survey, we recommend that you NOT make this change.  If you proceed with this change your current Paper-and-Pencil files will be deleted and any data that may have been collected with the current Paper-and-Pencil files will not be valid!\n\nWould you like to continue and delete all Paper-and-Pencil files for the exercise '" + Name + "'?",
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                {
                    return false;
                }
                GlobalMethods.DeletePaperAndPencilFiles(Name);
            }
            if (GlobalMethods.CapiPackageFilesExist())
            {
                if (System.Windows.Forms.MessageBox.Show("Making this change will invalidate your current CAPI Package Files.  If you are currently fielding your survey, we recommend that you NOT make this change.  If you proceed with this change your current CAPI Package Files will be deleted and any data that may have been collected with the current CAPI Package Files will not be valid!\n\nWould you like to continue and delete all CAPI Package Files?",
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                {
                    return false;
                }
                GlobalMethods.DeleteCapiPackageFiles();
            }
            // A new design id is issued only when a design file was actually deleted, so the next
            // design file gets a fresh name.
            if (bDesignFileDeleted)
            {
                CBCDesignParams.NewDesignID();
            }
            return true;
        }

        /// <summary>
        /// Task questions are found purely by name prefix, so renaming the exercise must rename
        /// every task question too; see HandleRenameQuestion.
        /// </summary>
        public string GetCbcQTypePrefix(EQuestionType.Enum enumType)
        {
            switch (enumType)
            {
                case EQuestionType.Enum.CBC_RANDOM_TASK:
                    // Both prefixes start with Name + "_", which is what the block-randomization
                    // check and the insertion code search for.
                    return Name + "_Random";
                case EQuestionType.Enum.CBC_FIXED_TASK:
                    return Name + "_Fixed";
                default:
                    return "";
            }
        }

        /// <summary>
        /// A null question manager is replaced by the one registered with the event manager under
        /// "CQuestionManager".
        /// </summary>
        public int GetNumChoiceTasks(EQuestionType.Enum enumType, CQuestionManager oQuestMgr)
        {
            if (oQuestMgr == null)
            {
                oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            }
            // Counts question names that start with the random or fixed prefix; any other type
            // counts with an empty prefix.
            return oQuestMgr.GetNumQuestionsWithPrefix(GetCbcQTypePrefix(enumType));
        }

        public int GetNumChoiceTasksTotal(CQuestionManager oQuestMgr)
        {
            // Passing null lets each call fetch the registered manager itself.
            return GetNumChoiceTasks(EQuestionType.Enum.CBC_FIXED_TASK, oQuestMgr) +
                GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, oQuestMgr);
        }

        /// <summary>
        /// Every attribute and level message carries the exercise key in varArgs[0]. The other
        /// slots are: for add attributes, [1] start index and [2] CAttribute[]; for add levels, [1]
        /// attribute, [2] insert index and [3] CLevel[]; for delete or move attributes, [1] index
        /// list; for delete or move levels, [1] attribute and [2] level index list.
        /// </summary>
        public void HandleActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
            // AttributeManager
            switch (enumMessage)
            {
                case EEventMessage.Enum.ADD_ATTRIBUTES:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleAddAttributes(varArgs);
                    }
                    break;
                case EEventMessage.Enum.ADD_LEVELS:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        CLevel[] aoLevels = (CLevel[])varArgs[3];
                        HandleAddLevels(Convert.ToInt32(varArgs[1]), Convert.ToInt32(varArgs[2]), aoLevels);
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
                        HandleDeleteLevels(Convert.ToInt32(varArgs[1]), (IList<int>)varArgs[2]);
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
                        HandleMoveLevsDown(Convert.ToInt32(varArgs[1]), (IList<int>)varArgs[2]);
                    }
                    break;
                case EEventMessage.Enum.MOVE_LEVELS_UP:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        HandleMoveLevsUp(Convert.ToInt32(varArgs[1]), (IList<int>)varArgs[2]);
                    }
                    break;
                case EEventMessage.Enum.RENAME_QUESTION:
                    // Rename messages carry no exercise key: [0] is the old name and [1] the new
                    // one, and the handler itself checks whether the old name is this exercise's.
                    HandleRenameQuestion(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
                    break;
            }
        }

        /// <summary>
        /// Query handlers can only veto, by setting bCancel, with strError explaining a license
        /// refusal. The add-attributes query reads only the array in varArgs[2], and all four move
        /// queries share one path that only asks about deleting files.
        /// </summary>
        public void HandleQueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {
            switch (enumMessage)
            {
                case EEventMessage.Enum.ADD_ATTRIBUTES:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        QueryAddAttributes((CAttribute[])varArgs[2], ref bCancel, ref strError);
                    }
                    break;
                case EEventMessage.Enum.ADD_LEVELS:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        CLevel[] aoLevels = (CLevel[])varArgs[3];
                        QueryAddLevels(Convert.ToInt32(varArgs[1]), aoLevels, ref bCancel, ref strError);
                    }
                    break;
                case EEventMessage.Enum.DELETE_ATTRIBUTES:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        QueryDeleteAttributes((IList<int>)varArgs[1], ref bCancel, ref strError);
                    }
                    break;
                case EEventMessage.Enum.DELETE_LEVELS:
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        QueryDeleteLevels(Convert.ToInt32(varArgs[1]), (IList<int>)varArgs[2], ref bCancel, ref strError);
                    }
                    break;
                case EEventMessage.Enum.MOVE_ATTRIBUTES_DOWN:
                case EEventMessage.Enum.MOVE_ATTRIBUTES_UP:
                case EEventMessage.Enum.MOVE_LEVELS_DOWN:
                case EEventMessage.Enum.MOVE_LEVELS_UP:
                    // Moves need no license or attribute manager check, only the file-deletion
                    // prompts.
                    if (Convert.ToString(varArgs[0]) == ExerciseKey)
                    {
                        if (!AllowInvalidateDesignFile())
                        {
                            bCancel = true;
                        }
                    }
                    break;
                case EEventMessage.Enum.DELETE_QUESTIONS:
                    // DELETE_QUESTIONS has no exercise key; QueryDeleteQuestions finds this
                    // exercise's tasks in the list itself.
                    QueryDeleteQuestions((ArrayList)varArgs[0], ref bCancel);
                    break;
            }
        }
        public void Initialize(int lExerciseId)
        {
            // Only the id is set and nothing is renamed or reloaded, so the design file name and
            // ExerciseKey change along with it.
            m_lExerciseId = lExerciseId;
        }
        public bool IsLicenseExceeded(bool bError, ref string strError)
        {
            int lEnteredNumAttributes = AttManager.Count;
            int lAllowedNumAttributes = CGlobalVariables.Singleton.LicenseManager.MaxCbcAtts;
            bool bExceedsLicense = false;
            strError = "";
            // For example, 9 attributes with a license maximum of 8 returns true; equal counts
            // pass.
            if (lEnteredNumAttributes > lAllowedNumAttributes)
            {
                bExceedsLicense = true;
                strError = "CBC excercise '" + Name + "' - " +
                    "The number of attributes (" + lEnteredNumAttributes + ") in the exercise exceeds the licensed number of attributes (" + lAllowedNumAttributes + ").  Please reduce the number of attributes or contact Bluefield Analytics to upgrade the system size.";
            }
            return bExceedsLicense;
        }
        /// <summary>
        /// Neither study argument is read; the change is made on this exercise's own task template.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            // The preview copy has its error text cleared.
            CBCTaskTemplate.ErrorString = "";
        }
        public bool QuerySetDesignParams(CCBCDesignParams oParams)
        {
            // Dialogs appear only when the parameters differ; setting identical parameters never
            // touches files.
            if (!CBCDesignParams.Equals(oParams) && !AllowInvalidateDesignFile())
            {
                // Only asks: oParams is never assigned here, so applying it after a true result is
                // left to the caller.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Grows or shrinks this exercise's random or fixed task questions to lCount, placing new
        /// ones with page breaks and removing the highest-numbered ones first. Any change to random
        /// tasks issues a new design id.
        /// </summary>
        public void SetChoiceTasks(EQuestionType.Enum enumType, int lCount, int lPreferredIdx)
        {
            int lLastQNum;
            List<IQuestion> colNewQuestions = new List<IQuestion>();

            string strCurrPage = "";
            string strNewPageNameMangled = "";

            CQuestion oQuestion;
            // Both managers are found through the event manager under their class names.
            CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            // Adding and removing are driven by comparing the requested count with the tasks that
            // exist now; an equal count changes nothing.
            if (lCount > GetNumChoiceTasks(enumType, oQuestMgr))
            {
                // Add
                lLastQNum = oQuestMgr.GetMaxQuestionNumFromPrefix(GetCbcQTypePrefix(enumType));
                // New names continue after the highest existing number; for example, with
                // Shoes_Random1 and Shoes_Random3 the next is Shoes_Random4.
                lLastQNum++;
                for (int n = GetNumChoiceTasks(enumType, oQuestMgr); n < lCount; n++)
                {
                    // Each new task is only collected here; one of the two placement paths below
                    // inserts it.
                    CQuestion oNewQuestion = new CCBCQuestion();
                    oNewQuestion.Name = GetCbcQTypePrefix(enumType) + lLastQNum;
                    lLastQNum++;
                    oNewQuestion.QuestionType = enumType;
                    colNewQuestions.Add(oNewQuestion);
                }

                // Add page breaks between them
                if (enumType == EQuestionType.Enum.CBC_FIXED_TASK &&
                    GetNumChoiceTasks(EQuestionType.Enum.CBC_FIXED_TASK, oQuestMgr) == 0 &&
                    GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, oQuestMgr) > 0)
                {

                    // Spacing is random-task pages divided by new tasks plus one, floored and at
                    // least one; for example 10 pages and 4 new fixed tasks gives 2, so a fixed
                    // task goes in after every second random-task page.
                    int lMaxRandPerPage = (int)Math.Floor((double)oQuestMgr.GetNumPagesWithPrefix(GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK)) / (lCount + 1));
                    // The quotient drops to 0 when there are fewer random-task pages than new
                    // tasks plus one. For example, 3 pages and 5 new tasks give floor(3 / 6) = 0,
                    // so a fixed task follows every random-task page until the pages run out.
                    if (lMaxRandPerPage < 1) lMaxRandPerPage = 1;

                    // We have to add some pages breaks in between the random tasks
                    int lIdxNewQuestions = 0;
                    int lIdx;
                    // Starting at 1 means the first random-task page counts toward the spacing, so
                    // no fixed task lands before the first random task.
                    int lNewQRemainder = 1;	// Starts at 1 because we don't want a page break at the beginning
                    // This interleaving path runs only when the first fixed tasks are added to an
                    // exercise that already has random tasks. It walks the list, and at each page
                    // break whose page holds a random task it either counts the page or, when the
                    // count reaches lMaxRandPerPage, inserts a page break and the next fixed task
                    // just before the following page break.
                    for (lIdx = 0; lIdx < oQuestMgr.Count && lIdxNewQuestions < colNewQuestions.Count; lIdx++)
                    {
                        if (oQuestMgr[lIdx].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                        {

                            // lIdxLast is the next page break, or -1 on the last page, where the
                            // end of the list ends the page instead.
                            int lIdxLast = oQuestMgr.GetNextQuestionOfType(EQuestionType.Enum.PAGE_BREAK, lIdx);
                            bool bFoundBetween;
                            if (lIdxLast != -1)
                            {
                                bFoundBetween = oQuestMgr.HasPrefixBetween(GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK), lIdx, lIdxLast);
                            }
                            else
                            {
                                // On the last page the test is whether any random task follows
                                // lIdx at all.
                                lIdxLast = oQuestMgr.Count;
                                bFoundBetween = (-1 != oQuestMgr.GetNextQuestionWithPrefix(GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK), lIdx));
                            }

                            // If page break has a CBC task between it and the next page break...
                            if (bFoundBetween)
                            {
                                if (lNewQRemainder == lMaxRandPerPage)
                                {

                                    // Then put in a new CBC Task in between this page break and the next page break
                                    oNameMgr.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strNewPageNameMangled, ref strCurrPage);
                                    oQuestion = new CQuestion();
                                    oQuestion.Name = strCurrPage;
                                    oQuestion.QuestionType = EQuestionType.Enum.PAGE_BREAK;
                                    // Inserting the page break at lIdxLast and the task after it
                                    // gives the new fixed task its own page, which ends at the old
                                    // next page break.
                                    oQuestMgr.Insert(oQuestion, lIdxLast);
                                    // Two inserts ahead of the scan position move the loop index
                                    // forward by two so the inserted page break and task are not
                                    // revisited.
                                    lIdx++;
                                    oQuestMgr.Insert(colNewQuestions[lIdxNewQuestions], lIdxLast + 1);
                                    lIdx++;
                                    lIdxNewQuestions++;
                                    // Resetting to 1 starts a new count of random-task pages
                                    // before the next fixed task.
                                    lNewQRemainder = 1;
                                }
                                else
                                {
                                    lNewQRemainder++;
                                }
                            }
                        }
                    }

                    // Throw any leftovers in after the last choice task
                    lIdx = oQuestMgr.GetLastIdxOfPrefix(GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK)) + 1;
                    for (; lIdxNewQuestions < colNewQuestions.Count; lIdxNewQuestions++)
                    {

                        // Then put in a new CBC Task in between this page break and the next page break
                        oNameMgr.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strNewPageNameMangled, ref strCurrPage);
                        oQuestion = new CQuestion();
                        oQuestion.Name = strCurrPage;
                        oQuestion.QuestionType = EQuestionType.Enum.PAGE_BREAK;
                        oQuestMgr.Insert(oQuestion, lIdx);
                        lIdx++;
                        oQuestMgr.Insert(colNewQuestions[lIdxNewQuestions], lIdx);
                        lIdx++;
                    }

                    // A page break is added after the last inserted task unless one already
                    // follows or the list ends there.
                    if (lIdx < oQuestMgr.Count && oQuestMgr[lIdx].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                    {

                        // Then put in a page break after the last inserted task
                        oNameMgr.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strNewPageNameMangled, ref strCurrPage);
                        oQuestion = new CQuestion();
                        oQuestion.Name = strCurrPage;
                        oQuestion.QuestionType = EQuestionType.Enum.PAGE_BREAK;
                        oQuestMgr.Insert(oQuestion, lIdx);
                        lIdx++;
                    }
                }
                else
                {
                    // Put them at the end of the existing list, starting right after the last new question of this type
                    int lStart;
                    int lLastNew;
                    // A preferred index above zero overrides placement; otherwise tasks go after
                    // this exercise's last question, or at the end when it has none.
                    if (lPreferredIdx > 0)
                    {
                        // A preferred index above zero is used as given, with no range check.
                        lStart = lPreferredIdx;
                    }
                    else
                    {
                        // Name + "_" matches both random and fixed tasks of this exercise, so new
                        // tasks go after the last of either kind.
                        lLastNew = oQuestMgr.GetLastIdxOfPrefix((Name + "_"));
                        if (lLastNew != -1)
                        {
                            lStart = lLastNew + 1;
                        }
                        else
                        {
                            lStart = oQuestMgr.Count;
                        }
                    }

                    for (int n = 0; n < colNewQuestions.Count; n++)
                    {
                        // If we're not at the beginning of the questions (or this new question isn't the first one,
                        // anyway), then put in a page break first (unless one exists at this insert point)
                        if (lStart != 0 && oQuestMgr[lStart - 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                        {
                            oNameMgr.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strNewPageNameMangled, ref strCurrPage);
                            oQuestion = new CQuestion();
                            oQuestion.Name = strCurrPage;
                            oQuestion.QuestionType = EQuestionType.Enum.PAGE_BREAK;
                            // Each new task gets a page break before it, unless the insert point
                            // is the start of the list or already follows a page break.
                            oQuestMgr.Insert(oQuestion, lStart);
                            lStart++;
                        }
                        oQuestMgr.Insert((IQuestion)colNewQuestions[n], lStart);
                        lStart++;
                    }

                    // If there was not a page break after the last inserted question, then insert one, even if this isn't the very last
                    // question
                    if (lStart < oQuestMgr.Count && oQuestMgr[lStart].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                    {
                        oNameMgr.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strNewPageNameMangled, ref strCurrPage);
                        oQuestion = new CQuestion();
                        oQuestion.Name = strCurrPage;
                        oQuestion.QuestionType = EQuestionType.Enum.PAGE_BREAK;
                        oQuestMgr.Insert(oQuestion, lStart);
                    }
                }

                // Update the CBC design ID if we added/removed a random task
                if (enumType == EQuestionType.Enum.CBC_RANDOM_TASK)
                {
                    CBCDesignParams.NewDesignID();
                }
            }
            else if (lCount < GetNumChoiceTasks(enumType, oQuestMgr))
            {
                // Remove
                while (GetNumChoiceTasks(enumType, oQuestMgr) > lCount)
                {
                    // Highest-numbered tasks go first; for example, with tasks numbered 1 to 5 and
                    // lCount 3, number 5 is removed and then number 4.
                    lLastQNum = oQuestMgr.GetMaxQuestionNumFromPrefix(GetCbcQTypePrefix(enumType));
                    string strQuestionName = GetCbcQTypePrefix(enumType) + lLastQNum;
                    oQuestMgr.RemoveIncludingPageBreak(oQuestMgr.GetQuestionIndex(strQuestionName));

                    // We MUST call this now, because we no longer have a cleaner block between
                    // CBC exercise tasks to notify the AttributeManager (since it doesn't listen
                    // for changes in CBC exercise tasks anymore)
                    ((IEventListener)oQuestMgr).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS,
                        new object[] { new ArrayList(new object[] { enumType, strQuestionName }) });
                }

                // Update the CBC design ID if we added/removed a random task
                if (enumType == EQuestionType.Enum.CBC_RANDOM_TASK)
                {
                    CBCDesignParams.NewDesignID();
                }
            }
        }

        /// <summary>
        /// Returns false only when a design file exists and the user answers "No"; with no design
        /// file no dialog is shown.
        /// </summary>
        public bool WarnInvalidateData()
        {
            // Unlike AllowInvalidateDesignFile, this deletes nothing and keeps the design id; it
            // only warns.
            if (File.Exists((CGlobalVariables.Singleton.Study.Path +
                "\\" + CGlobalVariables.Singleton.Study.Name + DesignFileNameSuffix))
                && (DialogResult.No == System.Windows.Forms.MessageBox.Show("Although making this change does not require you to generate a new CBC Design, it may invalidate data already collected prior to the change.  If you are currently fielding your survey, we recommend that you NOT make this change.  If you must make this change, press the Help button for more instructions.  If you proceed with this change you will still need to update your survey files in the field (web-based, CAPI, and/or paper-and-pencil).\n\nWould you like to continue and make this change that may invalidate data already collected?",
                                "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning)))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Attributes arrive as a contiguous block starting at varArgs[1]; each one shifts later
        /// indices, so the target index grows by one per attribute.
        /// </summary>
        private void HandleAddAttributes(object[] varArgs)
        {
            int lIdxStart = Convert.ToInt32(varArgs[1]);
            CAttribute[] aoAttributes = (CAttribute[])varArgs[2];

            // Insert any attributes where necessary (since there is no need to perform a "rename" the attributes affected schema
            for (int i = 0; i < aoAttributes.Length; i++)
            {
                int lTargetIdx = lIdxStart + i;
                // Target indices grow by one per attribute; for example, two attributes with start
                // index 3 go to 3 and 4.
                AttManager.HandleInsertAtt(aoAttributes[i], lTargetIdx);
                if (this.Analysis != null)
                {
                    // Runs after the attribute manager insert so AttManager[lTargetIdx] is already
                    // the new attribute and its a-priori ranking can be passed on.
                    this.Analysis.HandleInsertAtt(aoAttributes[i], lTargetIdx, AttManager[lTargetIdx].APrioriRanking);
                }
                // An insert at or before the sort attribute pushes it down one; for example sort
                // attribute 2 and an insert at 1 gives 3.
                if (ConceptSortAttribute != -1 && lTargetIdx <= ConceptSortAttribute)
                {
                    ConceptSortAttribute++;
                }
                // The test design effects and the fixed task designs receive only the index, not
                // the attribute.
                TestDesignSettings.Effects.HandleInsertAtt(lTargetIdx);
                FixedTaskDesignManager.HandleInsertAtt(lTargetIdx);
            }

            // Every structural attribute or level change issues a new design id, so the stored
            // design file no longer matches.
            CBCDesignParams.NewDesignID();
        }
        private void HandleAddLevels(int lAttributeIdx, int lInsertIdx, CLevel[] aoLevels)
        {
            // Insert any levels where necessary (since there is no need to perform a "rename" the attributes affected schema
            for (int i = 0; i < aoLevels.Length; i++)
            {
                // Levels go to consecutive positions; for example, two levels at insert index 1 go
                // to positions 1 and 2 of that attribute. The fixed task designs and the analysis
                // are updated for each level in turn.
                AttManager.HandleInsertLev(aoLevels[i], lAttributeIdx, lInsertIdx + i);
                FixedTaskDesignManager.HandleInsertLev(lAttributeIdx, lInsertIdx + i);
                if (this.Analysis != null)
                {
                    this.Analysis.HandleInsertLev(lAttributeIdx, aoLevels[i], lInsertIdx + i);
                }
            }
            CBCDesignParams.NewDesignID();
        }
        private void HandleDeleteAttributes(IList<int> oAttIndices)
        {
            int lAttIdx;

            // Go in reverse order
            for (int i = oAttIndices.Count - 1; i >= 0; i--)
            {
                // Reverse order keeps the remaining indices valid when the list is ascending:
                // removing 5 before 2 leaves index 2 pointing at the same attribute.
                lAttIdx = oAttIndices[i];
                AttManager.HandleRemoveAtt(lAttIdx);
                TestDesignSettings.Effects.HandleRemoveAtt(lAttIdx);
                FixedTaskDesignManager.HandleRemoveAtt(lAttIdx);
                if (this.Analysis != null)
                {
                    (this.Analysis.AttributeInfo).RemoveAttribute(lAttIdx);
                    // Interactions are scanned from the end so RemoveInteraction does not shift
                    // entries still to be checked.
                    for (int j = this.Analysis.AttributeInfo.InteractionCount - 1; j >= 0; j--)
                    {
                        int lAttID1 = 0;
                        int lAttID2 = 0;
                        this.Analysis.AttributeInfo.GetInteraction(j, ref lAttID1, ref lAttID2);
                        // Any interaction involving the attribute removed on this pass is dropped.
                        if (lAttID1 == lAttIdx || lAttID2 == lAttIdx)
                        {
                            this.Analysis.AttributeInfo.RemoveInteraction(j);
                        }
                    }
                }
            }

            // Adjusts the sort attribute for the deleted set: deleting it resets it to -1; each
            // deleted attribute below it moves it up one. For example sort attribute 4 with
            // attributes 1 and 2 deleted gives 2.
            if (ConceptSortAttribute != -1)
            {
                for (int i = oAttIndices.Count - 1; i >= 0; i--)
                {
                    lAttIdx = oAttIndices[i];
                    if (lAttIdx == ConceptSortAttribute)
                    {
                        ConceptSortAttribute = -1;
                        break;
                    }
                    else if (lAttIdx < ConceptSortAttribute)
                    {
                        ConceptSortAttribute--;
                    }
                }
            }
            CBCDesignParams.NewDesignID();
        }
        private void HandleDeleteLevels(int lAttIdx, IList<int> oLevIndices)
        {
            // Go in reverse order
            for (int i = oLevIndices.Count - 1; i >= 0; i--)
            {
                int lIdx = oLevIndices[i];
                // Levels are removed from the highest listed index down, for the same reason as
                // attributes, and the analysis removes the same level index.
                AttManager.HandleRemoveLev(lAttIdx, lIdx);
                FixedTaskDesignManager.HandleRemoveLev(lAttIdx, lIdx);
                if (this.Analysis != null)
                {
                    (this.Analysis.AttributeInfo).Attributes[lAttIdx].RemoveLevel(lIdx);
                }
            }
            CBCDesignParams.NewDesignID();
        }
        private void HandleMoveAttsDown(IList<int> oAttIndices)
        {
            int lIdx;

            // Go in reverse order
            for (int i = oAttIndices.Count - 1; i >= 0; i--)
            {
                // With 2 and 3 selected, 3 moves down first and then 2, so the pair moves as a
                // block. In forward order, 2 would swap into 3's place and then be moved again.
                lIdx = oAttIndices[i];
                AttManager.HandleMoveAttDown(lIdx);
                TestDesignSettings.Effects.HandleMoveAttDown(lIdx);
                FixedTaskDesignManager.HandleMoveAttDown(lIdx);
                if (this.Analysis != null)
                {
                    var attributes = this.Analysis.AttributeInfo.Attributes;
                    attributes.MoveDown(lIdx);
                    // The list is fetched, reordered and assigned back, so the attribute info
                    // setter receives the new order.
                    this.Analysis.AttributeInfo.Attributes = attributes;
                }
            }
            // Tracks the sort attribute through each swap: the moved attribute goes to lIdx + 1
            // and the one below takes lIdx.
            if (ConceptSortAttribute != -1)
            {
                // For example, with sort attribute 3 and attributes 2 and 3 moved down, the pass
                // for 3 sets it to 4 and the pass for 2 leaves 4 alone.
                for (int i = oAttIndices.Count - 1; i >= 0; i--)
                {
                    lIdx = oAttIndices[i];
                    if (ConceptSortAttribute == lIdx)
                    {
                        ConceptSortAttribute = lIdx + 1;
                    }
                    else if (ConceptSortAttribute == (lIdx + 1))
                    {
                        ConceptSortAttribute = lIdx;
                    }
                }
            }
            CBCDesignParams.NewDesignID();
        }
        private void HandleMoveAttsUp(IList<int> oAttIndices)
        {
            // Moving up is processed in list order, the mirror of moving down, so adjacent
            // selections shift as a block.
            foreach (int lIdx in oAttIndices)
            {
                AttManager.HandleMoveAttUp(lIdx);
                TestDesignSettings.Effects.HandleMoveAttUp(lIdx);
                FixedTaskDesignManager.HandleMoveAttUp(lIdx);
                if (this.Analysis != null)
                {
                    var attributes = this.Analysis.AttributeInfo.Attributes;
                    attributes.MoveUp(lIdx);
                    this.Analysis.AttributeInfo.Attributes = attributes;
                }
            }
            // The moved attribute goes to lIdx - 1 and the one above takes lIdx.
            if (ConceptSortAttribute != -1)
            {
                // For example, with sort attribute 2 and attributes 2 and 3 moved up, the pass for
                // 2 sets it to 1 and the pass for 3 leaves 1 alone.
                foreach (int lIdx in oAttIndices)
                {
                    if (ConceptSortAttribute == lIdx)
                    {
                        ConceptSortAttribute = lIdx - 1;
                    }
                    else if (ConceptSortAttribute == (lIdx - 1))
                    {
                        ConceptSortAttribute = lIdx;
                    }
                }
            }
            CBCDesignParams.NewDesignID();

        }
        private void HandleMoveLevsDown(int lAttIdx, IList<int> oLevIndices)
        {
            int lLevIdx;

            // Go in reverse order
            for (int i = oLevIndices.Count - 1; i >= 0; i--)
            {
                lLevIdx = oLevIndices[i];
                AttManager.HandleMoveLevDown(lAttIdx, lLevIdx);
                FixedTaskDesignManager.HandleMoveLevDown(lAttIdx, lLevIdx);
                if (this.Analysis != null)
                {
                    // The level values are swapped first and then the levels are moved, so after
                    // the move each value stays at its original index position.
                    var levels = this.Analysis.AttributeInfo.Attributes[lAttIdx].Levels;
                    double Dummy = levels[lLevIdx].Value;
                    // For example, take values 10 and 20 at levels 0 and 1 and move level 0 down.
                    // The swap gives 20 and 10, the move then swaps the objects, and position 0
                    // again holds 10.
                    levels[lLevIdx].Value = levels[lLevIdx + 1].Value;
                    levels[lLevIdx + 1].Value = Dummy;
                    levels.MoveDown(lLevIdx);
                    this.Analysis.AttributeInfo.Attributes[lAttIdx].Levels = levels;
                }
            }
            CBCDesignParams.NewDesignID();
        }
        private void HandleMoveLevsUp(int lAttIdx, IEnumerable<int> oLevIndices)
        {
            // Forward order, so adjacent selected levels move up as a block; this mirrors the
            // reverse loop used for moving down.
            foreach (int lLevIdx in oLevIndices)
            {
                AttManager.HandleMoveLevUp(lAttIdx, lLevIdx);
                FixedTaskDesignManager.HandleMoveLevUp(lAttIdx, lLevIdx);
                if (this.Analysis != null)
                {
                    // The values are swapped before MoveUp for the same reason as moving down:
                    // values stay tied to positions, not to level objects.
                    var levels = this.Analysis.AttributeInfo.Attributes[lAttIdx].Levels;
                    double Dummy = levels[lLevIdx].Value;
                    levels[lLevIdx].Value = levels[lLevIdx - 1].Value;
                    levels[lLevIdx - 1].Value = Dummy;
                    levels.MoveUp(lLevIdx);
                    this.Analysis.AttributeInfo.Attributes[lAttIdx].Levels = levels;
                }
            }
            CBCDesignParams.NewDesignID();
        }
        private void HandleRenameQuestion(string strOldQuestionName, string strNewQuestionName)
        {
            // Rename CBC design files, etc
            if (Name == strOldQuestionName)
            {
                // An exact-case match on the exercise name gates the whole rename. Name changes
                // first, so GetCbcQTypePrefix already yields the new prefixes while the task
                // renames are sent.
                Name = strNewQuestionName;

                CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                string strOldPrefix = strOldQuestionName + "_";
                // For example, renaming Shoes to Boots turns Shoes_Random1 into Boots_Random1: the
                // old prefix's length is cut off and the new name plus "_" is put in front.
                int lOldPrefixLenth = strOldPrefix.Length;
                for (int i = 0; i <= oQuestMgr.Count - 1; i++)
                {
                    // Names shorter than the prefix are skipped before Substring, which would
                    // throw on them.
                    if (oQuestMgr[i].Name.Length >= strOldPrefix.Length)
                    {
                        // The prefix match ignores case, so "Cbc1_Random1" also matches an old
                        // name of "CBC1".
                        if (string.Compare(oQuestMgr[i].Name.Substring(0, lOldPrefixLenth),
                            strOldPrefix, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Each task rename goes back through the event manager, so listeners,
                            // including this exercise, receive RENAME_QUESTION; the name check
                            // above only matches exercise names, so the task renames do not
                            // recurse into it.
                            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION,
                                new object[] { oQuestMgr[i].Name, strNewQuestionName + "_" + oQuestMgr[i].Name.Substring(lOldPrefixLenth) });
                        }
                    }
                }
            }
        }
        private void QueryAddAttributes(CAttribute[] aoAttributes, ref bool bCancel, ref string strError)
        {
            // GetUpperBound(0) + 1 is the array length, so adding 2 attributes to 8 under a limit
            // of 9 is refused.
            int lNumAttToAdd = aoAttributes.GetUpperBound(0) + 1;
            // The license limit is checked before any dialog, so an over-limit request never
            // deletes files.
            if (AttManager.Count + lNumAttToAdd > CGlobalVariables.Singleton.LicenseManager.MaxCbcAtts)
            {
                // The error text goes back with bCancel; a license refusal shows no dialog and
                // deletes nothing.
                bCancel = true;
                strError = "The number of attributes would exceed the maximum number of attributes.  (The maximum number of attributes permitted by the CBC license size is " + CGlobalVariables.Singleton.LicenseManager.MaxCbcAtts + ".)";
            }
            else
            {
                if (!AllowInvalidateDesignFile())
                {
                    bCancel = true;
                }
            }
        }
        private void QueryAddLevels(int lAttIdx, CLevel[] aoLevels, ref bool bCancel, ref string strError)
        {
            int lNumLevToAdd = aoLevels.Length;
            // For example, 5 levels plus 3 under a limit of 7 is refused; a total of exactly 7
            // passes.
            if (AttManager[lAttIdx].LevelCount + lNumLevToAdd > CGlobalVariables.Singleton.LicenseManager.MaxCbcLevs)
            {
                bCancel = true;
                strError = "The number of levels would exceed the maximum number of levels per attribute.  (The maximum number of levels permitted per attribute by the CBC license size is " + CGlobalVariables.Singleton.LicenseManager.MaxCbcLevs + ".)";
            }
            else
            {
                // The attribute manager may cancel here; the error text is cleared so that cancel
                // is not shown as an error.
                AttManager.QueryAddLevels(lAttIdx, ref bCancel);
                if (bCancel)
                {
                    strError = "";	// Don't give the impression here that keeping in numeric code will cause an error - not-in-numeric is also a "cancel" sort of event (since the user can choose not-in-numeric)
                }
                else
                {
                    // The deletion prompts come last, only after both the license limit and the
                    // attribute manager allow the add.
                    if (!AllowInvalidateDesignFile())
                    {
                        bCancel = true;
                    }
                }
            }
        }
        private void QueryDeleteAttributes(IList<int> oAttIdxs, ref bool bCancel, ref string strError)
        {
            // The attribute manager vetoes first; the file-invalidation dialogs appear only if it
            // allows the delete.
            AttManager.QueryDeleteAttributes(oAttIdxs, ref bCancel, ref strError);
            if (bCancel)
            {
                return;
            }
            if (!AllowInvalidateDesignFile())
            {
                bCancel = true;
            }
        }
        private void QueryDeleteLevels(int lAttIdx, IList<int> oLevIdxs, ref bool bCancel, ref string strError)
        {
            // Same order as attribute deletion: the attribute manager vetoes first, then the file
            // prompts appear.
            AttManager.QueryDeleteLevels(lAttIdx, oLevIdxs, ref bCancel, ref strError);
            if (bCancel)
            {
                return;
            }
            if (!AllowInvalidateDesignFile())
            {
                bCancel = true;
            }
        }

        private void QueryDeleteQuestions(ArrayList colQuestTypeName, ref bool bCancel)
        {
            // The list holds pairs: a question type name followed by the question name, hence the
            // step of two.
            for (int i = 0; i < colQuestTypeName.Count; i += 2)
            {
                // The type name is parsed with Enum.Parse, which throws when it names no member of
                // the enum.
                EQuestionType.Enum enumType = (EQuestionType.Enum)Enum.Parse(typeof(EQuestionType.Enum),
                    colQuestTypeName[i].ToString());
                // Question types that CCBCManager.IsCBC rejects are skipped.
                if (CCBCManager.IsCBC(enumType))
                {
                    // The exercise name is taken from the question name, and only tasks of this
                    // exercise lead to the prompts.
                    string strExerciseName =
                        GlobalMethods.ExerciseNameFromQName(Convert.ToString(colQuestTypeName[i + 1]));
                    // Deleting any one task of this exercise means deleting the whole exercise, so
                    // the user confirms that before the design-file dialogs; the loop stops at the
                    // first task that belongs to this exercise.
                    if (Name == strExerciseName)
                    {
                        string strQuestionName = EQuestionType.EnumToString(enumType);
                        if (System.Windows.Forms.MessageBox.Show(strQuestionName + " questions should be removed individually by editing the " +
                          strQuestionName + " question and modifying the design settings.  If you delete one " +
                          strQuestionName + " question in a CBC exercise you must delete the entire exercise, including ALL associated " +
                          strQuestionName + " questions.\n\n" +
                          "Are you sure you want to continue and delete the " + strExerciseName + " exercise?",
                          "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            bCancel = true;
                            return;
                        }
                        if (!AllowInvalidateDesignFile())
                        {
                            bCancel = true;
                            return;
                        }
                        // Returning after the first matching task means one confirmation per
                        // request, however many of this exercise's tasks are listed.
                        return;
                    }
                }
            }
        }
        #region ITranslatable Members
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds,
            IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // Translation ids are scoped by the exercise name, so renaming the exercise changes
            // every id and older language files no longer match.
            strPrefix = strPrefix + this.Name + "_";
            // The readable prefix is passed separately from the id prefix, so the ids stay the
            // same when the readable text changes.
            strHrPrefix = strHrPrefix + "CBC Exercise '" + Name + "' - ";

            // Import Attributes and Levels
            AttManager.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);

            // Import task text
            CBCTaskTemplate.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);

            // Constant Sum Labels
            if (ResponseType == ECbcResponseType.Enum.CONSTANT_SUM)
            {
                // Constant-sum labels are imported only for that response type, and the total
                // label only when the total is included; SaveToLangFile uses the same conditions
                // when exporting them.
                ConstSumInputLabel = GlobalMethods.ImportLanguage(
                    strPrefix + "ConstSumInputLabel",
                    ConstSumInputLabel,
                    strHrPrefix + " Constant Sum Input Label - ",
                    oLangFile, dictUnusedTransIds, oCallback);
                if (ConstSumIncludeTotal)
                {
                    ConstSumTotalLabel = GlobalMethods.ImportLanguage(
                        strPrefix + "ConstSumTotalLabel",
                        ConstSumTotalLabel,
                        strHrPrefix + " Constant Sum Total Label - ",
                        oLangFile, dictUnusedTransIds, oCallback);
                }
            }

            // None options labels
            if (NoneOption == ENoneAlternative.Enum.TRADITIONAL)
            {
                NoneOptTradText = GlobalMethods.ImportLanguage(
                    strPrefix + "NoneOptTrad",
                    NoneOptTradText,
                    strHrPrefix + " None Traditional Text - ",
                    oLangFile, dictUnusedTransIds, oCallback);
            }
            else if (NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
            {
                // The dual-response texts are imported under the same four ids SaveToLangFile
                // writes; the traditional text uses its own id.
                NoneOptDualText.Text = GlobalMethods.ImportLanguage(
                    strPrefix + "NoneOptDual",
                    NoneOptDualText.Text,
                    strHrPrefix + " None Dual Text - ",
                    oLangFile, dictUnusedTransIds, oCallback);
                NoneOptDualYesText = GlobalMethods.ImportLanguage(
                    strPrefix + "NoneOptDualYes",
                    NoneOptDualYesText,
                    strHrPrefix + " None Dual Yes Text - ",
                    oLangFile, dictUnusedTransIds, oCallback);
                NoneOptDualNoText = GlobalMethods.ImportLanguage(
                    strPrefix + "NoneOptDualNo",
                    NoneOptDualNoText,
                    strHrPrefix + " None Dual No Text - ",
                    oLangFile, dictUnusedTransIds, oCallback);
                NoneOptDualErrorString = GlobalMethods.ImportLanguage(
                    strPrefix + "NoneOptDualError",
                    NoneOptDualErrorString,
                    strHrPrefix + " None Dual Error Text - ",
                    oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // Ids take the form prefix + exercise name + "_" + field. With an empty prefix and
            // exercise Shoes, the traditional none text is "Shoes_NoneOptTrad", the same id
            // LoadFromLangFile looks up.
            strPrefix = strPrefix + this.Name + "_";
            oCallback.SendMessage("Exporting exercise " + Name + " attributes");
            // Export Attributes and Levels
            AttManager.SaveToLangFile(oLangFile, oCallback, strPrefix);

            oCallback.SendMessage("Exporting exercise " + Name + " task text");
            // Export task text
            CBCTaskTemplate.SaveToLangFile(oLangFile, oCallback, strPrefix);

            // Constant Sum Labels
            if (ResponseType == ECbcResponseType.Enum.CONSTANT_SUM)
            {
                // Only the labels in use are exported, under the same conditions as the import.
                oLangFile.AddTransUnit(strPrefix + "ConstSumInputLabel", ConstSumInputLabel);
                if (ConstSumIncludeTotal)
                {
                    oLangFile.AddTransUnit(strPrefix + "ConstSumTotalLabel", ConstSumTotalLabel);
                }
            }

            // None options labels
            if (NoneOption == ENoneAlternative.Enum.TRADITIONAL)
            {
                oLangFile.AddTransUnit(strPrefix + "NoneOptTrad", NoneOptTradText);
            }
            else if (NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
            {
                // Only the Text of the dual-response formatted text is exported.
                oLangFile.AddTransUnit(strPrefix + "NoneOptDual", NoneOptDualText.Text);
                oLangFile.AddTransUnit(strPrefix + "NoneOptDualYes", NoneOptDualYesText);
                oLangFile.AddTransUnit(strPrefix + "NoneOptDualNo", NoneOptDualNoText);
                oLangFile.AddTransUnit(strPrefix + "NoneOptDualError", NoneOptDualErrorString);
            }
        }
        #endregion
    }
}
