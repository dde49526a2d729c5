/*
 * Models one grid question whose rows and columns come from two named lists. The list along
 * VariableDir supplies one entry in Variables per item, and the opposite list supplies the cells
 * inside each variable. The same state is written and read in four forms: the line-based study
 * file (Load and Save, with readers for older layouts), binary serialization (GetObjectData and
 * the matching constructor), clipboard XML (GetElement and SetElement) and translation files. From
 * that state the class derives symbol names and symbol-table entries, Qst script objects, upload
 * and export symbols, printed output and verification results. Most of these look up the list
 * manager through the global event manager each time, so their results follow the current lists.
 * List events arrive through DoesMessageInvalidate and then HandleActionMessage, which keep
 * Variables and the stored list names in step with list edits made elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A grid question whose rows and columns are taken from lists.
    /// </summary>
    [Serializable]
    public class CGridQuestion
        : DataClipboardModel<CGridQuestion> ,IListQuestion, IPrintStudy, IQuestion, IClipboardXml, ITranslatable, IDataOwner, ISerializable
    {
        #region m_oSkips Member Variable
        /// <summary>
        /// Written as the first line by Save and compared in Load to pick the reader. Any change to
        /// the field order in Save needs this number raised and the old layout kept readable.
        /// </summary>
        private const int CurrentVersion = 3;
        /// <summary>
        /// Skip rules attached to this question. Outside callers reach them through Skips, whose
        /// getter rewrites their "from" question, while the internal methods here use the field
        /// directly.
        /// </summary>
        private CSkipArray m_oSkips;
        #endregion

        #region Constructor
        /// <summary>
        /// Sets every property so that a new grid has non-null formatted texts, skips, print
        /// settings and variables. SetElement and the study file readers fill those objects in
        /// place instead of replacing them, so they must already exist. Clone also starts from this
        /// constructor and then overwrites each copied value.
        /// </summary>
        public CGridQuestion()
        {
            // Set the properties to their default values
            this.CallJavaScript = false;
            this.IncludeTotals = false;
            this.RandomizeCols = false;
            this.RandomizeRows = false;
            this.RepeatColLabels = false;
            this.RepeatRowLabels = false;
            this.ShowColLabels = true;
            this.ShowRowLabels = true;
            this.UseAltColorsInColLabels = true;
            this.UseAltColorsInRowLabels = true;
            this.AltColorDir = EGridDirection.Enum.ROWS;
            this.BodyAlign = EAlign.Enum.DEFAULT;
            this.ColLabelPos = EAlign.Enum.TOP;
            this.ColLabelVAlign = EAlign.Enum.DEFAULT;
            this.JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
            this.RowLabelPos = EAlign.Enum.LEFT;
            this.RowLabelVAlign = EAlign.Enum.DEFAULT;
            this.VariableDir = EGridDirection.Enum.ROWS;
            // Empty layout strings mean "not set": GetQstObject leaves out the matching entry, so
            // the script's own default applies.
            this.CellPadding = "";
            this.ColRepeatFrequency = 0;
            this.QstOffset = 0;
            this.LabelsColWidth = "";
            this.BodyBorder = "";
            this.QuestWidth = "";
            this.RowRepeatFrequency = 0;
            this.ColLabelText = new CFormattedText();
            this.ColLabelText.Alignment = EAlign.Enum.DEFAULT;
            this.DiagLabelText = new CFormattedText();
            this.FooterText = new CFormattedText();
            this.GridFooterText = new CFormattedText();
            this.GridHeaderText = new CFormattedText();
            this.Header1Text = new CFormattedText();
            this.Header2Text = new CFormattedText();
            this.QuestionPS = new CPrintSettings();
            this.RowLabelText = new CFormattedText();
            this.m_oSkips = new CSkipArray();
            this.Variables = new CGridVariableCollection();

            // Colours, list names and script texts start empty rather than null, so the
            // comparisons with "" and the Trim call in GetQstObject work on a new grid.
            this.AltColor1 = "";
            this.AltColor2 = "";
            this.BodyWidth = "";
            this.ColListName = "";
            this.HtmlHead = "";
            this.JavaScript = "";
            this.Name = "";
            this.RowListName = "";
            // Default label shown for the totals line when totals are turned on.
            this.TotalsLabel = "Total";
        }
        #endregion

        #region Deserialization Constructor
        /// <summary>
        /// Reads the same keys that GetObjectData writes. A missing key throws
        /// SerializationException, so keys cannot be renamed without handling older data.
        /// </summary>
        public CGridQuestion(SerializationInfo info, StreamingContext context)
        {
            // This constructor does not chain to the parameterless one, so any property not read
            // here would keep its type default (null or zero) instead of the constructor default.
            this.CallJavaScript = info.GetBoolean("CallJavaScript");
            this.IncludeTotals = info.GetBoolean("IncludeTotals");
            this.RandomizeCols = info.GetBoolean("RandomizeCols");
            this.RandomizeRows = info.GetBoolean("RandomizeRows");
            this.RepeatColLabels = info.GetBoolean("RepeatColLabels");
            this.RepeatRowLabels = info.GetBoolean("RepeatRowLabels");
            this.ShowColLabels = info.GetBoolean("ShowColLabels");
            this.ShowRowLabels = info.GetBoolean("ShowRowLabels");
            this.UseAltColorsInColLabels = info.GetBoolean("UseAltColorsInColLabels");
            this.UseAltColorsInRowLabels = info.GetBoolean("UseAltColorsInRowLabels");
            // Enum values are read back as the boxed enum type that GetObjectData stored, then
            // cast to the property type.
            this.AltColorDir = (EGridDirection.Enum)info.GetValue("AltColorDir", typeof(EGridDirection.Enum));
            this.BodyAlign = (EAlign.Enum)info.GetValue("BodyAlign", typeof(EAlign.Enum));
            this.ColLabelPos = (EAlign.Enum)info.GetValue("ColLabelPos", typeof(EAlign.Enum));
            this.ColLabelVAlign = (EAlign.Enum)info.GetValue("ColLabelVAlign", typeof(EAlign.Enum));
            this.JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)info.GetValue("JavaScriptCallOrder", typeof(EJavaScriptCallOrder.Enum));
            this.RowLabelPos = (EAlign.Enum)info.GetValue("RowLabelPos", typeof(EAlign.Enum));
            this.RowLabelVAlign = (EAlign.Enum)info.GetValue("RowLabelVAlign", typeof(EAlign.Enum));
            this.VariableDir = (EGridDirection.Enum)info.GetValue("VariableDir", typeof(EGridDirection.Enum));
            // Integer and string keys must match the names written in GetObjectData exactly,
            // including case.
            this.CellPadding = info.GetString("CellPadding");
            this.ColRepeatFrequency = info.GetInt32("ColRepeatFrequency");
            this.QstOffset = info.GetInt32("QstOffset");
            this.LabelsColWidth = info.GetString("LabelsColWidth");
            this.BodyBorder = info.GetString("BodyBorder");
            this.QuestWidth = info.GetString("QuestWidth");
            this.RowRepeatFrequency = info.GetInt32("RowRepeatFrequency");
            // Formatted texts, print settings, skips and variables are read as whole objects, so
            // each of those types must itself be serializable.
            this.ColLabelText = (CFormattedText)info.GetValue("ColLabelText", typeof(CFormattedText));
            this.DiagLabelText = (CFormattedText)info.GetValue("DiagLabelText", typeof(CFormattedText));
            this.FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            this.GridFooterText = (CFormattedText)info.GetValue("GridFooterText", typeof(CFormattedText));
            this.GridHeaderText = (CFormattedText)info.GetValue("GridHeaderText", typeof(CFormattedText));
            this.Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            this.Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            this.QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
            this.RowLabelText = (CFormattedText)info.GetValue("RowLabelText", typeof(CFormattedText));
            // The skip array is stored under the field name, not the property name, and is
            // assigned straight to the field, so SetSkipsFrom does not run here.
            this.m_oSkips = (CSkipArray)info.GetValue("m_oSkips", typeof(CSkipArray));
            this.Variables = (CGridVariableCollection)info.GetValue("Variables", typeof(CGridVariableCollection));
            this.AltColor1 = info.GetString("AltColor1");
            this.AltColor2 = info.GetString("AltColor2");
            this.BodyWidth = info.GetString("BodyWidth");
            this.ColListName = info.GetString("ColListName");
            this.HtmlHead = info.GetString("HtmlHead");
            this.JavaScript = info.GetString("JavaScript");
            this.Name = info.GetString("Name");
            this.RowListName = info.GetString("RowListName");
            this.TotalsLabel = info.GetString("TotalsLabel");
        }
        #endregion

        #region Properties
        #region IClipboardXml Properties

        #endregion

        #region CiW Properties
        #region CiWSize Property
        /// <summary>
        /// Computed on every read from the current lists, with no caching, so the size changes as
        /// soon as a list changes.
        /// </summary>
        public int CiWSize
        {
            get
            {
                return this.NumCiWQuests;
            }
        }
        #endregion

        #region IsClipboardable Property
        /// <summary>
        /// A grid can always be copied to the clipboard; the XML form comes from GetElement.
        /// </summary>
        public bool IsClipboardable
        {
            get
            {
                return true;
            }
        }
        #endregion
        #endregion

        #region CSQuestionManager Properties
        #region Name
        /// <summary>
        /// Explicit interface member that forwards to the public Name, so both routes read and
        /// write the same value.
        /// </summary>
        string IQuestion.Name
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }
        #endregion

        #region QuestionType Property
        /// <summary>
        /// Fixed to GRID; the same value is used for printing, export labels and the Qst type
        /// number.
        /// </summary>
        public EQuestionType.Enum QuestionType
        {
            get
            {
                return EQuestionType.Enum.GRID;
            }
        }
        #endregion
        #endregion

        #region ESkipArrayContainer Properties
        /// <summary>
        /// Goes through the public Skips property, so reads via the interface also refresh the
        /// skips' "from" question.
        /// </summary>
        CSkipArray IQuestion.Skips
        {
            get
            {
                return this.Skips;
            }
            set
            {
                this.Skips = value;
            }
        }
        #endregion
        #endregion

        #region QstOffset Property
        /// <summary>
        /// Passed as the "offset" entry of the page list section object. It is part of binary
        /// serialization only, and is not written by Save or GetElement.
        /// </summary>
        public int QstOffset { get; set; }
        #endregion

        #region AltColor1 Property
        /// <summary>
        /// First of the two alternating colours. Together with AltColor2 it is always passed to
        /// GetNewAltColors, even when both are empty.
        /// </summary>
        public string AltColor1
        {
            get;
            set;
        }
        #endregion

        #region AltColor2 Property
        public string AltColor2
        {
            get;
            set;
        }
        #endregion

        #region AltColorDir Property
        /// <summary>
        /// Emitted as "rows" for ROWS and "cols" for any other value.
        /// </summary>
        public EGridDirection.Enum AltColorDir
        {
            get;
            set;
        }
        #endregion

        #region BodyAlign Property
        /// <summary>
        /// Left out of the Qst object when DEFAULT; otherwise written as the lower-case enum text.
        /// </summary>
        public EAlign.Enum BodyAlign
        {
            get;
            set;
        }
        #endregion

        #region BodyWidth Property
        public string BodyWidth
        {
            get;
            set;
        }
        #endregion

        #region CallJavaScript Property
        /// <summary>
        /// Controls the "js_custom" script block, JavaScript verification and the JavaScript
        /// section of the printout. PreparePreviewStudy turns it off.
        /// </summary>
        public bool CallJavaScript
        {
            get;
            set;
        }
        #endregion

        #region CellPadding Property
        /// <summary>
        /// Free text emitted as "cellpadding" only when not empty; nothing here checks that it is a
        /// number.
        /// </summary>
        public string CellPadding
        {
            get;
            set;
        }
        #endregion

        #region ColLabelPos Property
        /// <summary>
        /// Only TOP allows the column label repeat frequency to be emitted.
        /// </summary>
        public EAlign.Enum ColLabelPos
        {
            get;
            set;
        }
        #endregion

        #region ColLabelText Property
        /// <summary>
        /// Supplies the "formatting" of the column label line settings. It is exported for
        /// translation only while ShowColLabels is set.
        /// </summary>
        public CFormattedText ColLabelText
        {
            get;
            set;
        }
        #endregion

        #region ColLabelVAlign Property
        public EAlign.Enum ColLabelVAlign
        {
            get;
            set;
        }
        #endregion

        #region ColListName Property
        /// <summary>
        /// Name of the column list. With ROWS its parent list size gives the number of cells in
        /// each variable; with COLS its items are the variables themselves. List rename and delete
        /// events rewrite this name.
        /// </summary>
        public string ColListName
        {
            get;
            set;
        }
        #endregion

        #region ColRepeatFrequency Property
        /// <summary>
        /// Used only when ColLabelPos is TOP and RepeatColLabels is set.
        /// </summary>
        public int ColRepeatFrequency
        {
            get;
            set;
        }
        #endregion

        #region DiagLabelText Property
        /// <summary>
        /// Corner label text; it is printed as "Corner Label", emitted as "corner" and included in
        /// export labels when the ADDITIONAL label flag is on.
        /// </summary>
        public CFormattedText DiagLabelText
        {
            get;
            set;
        }
        #endregion

        #region FooterText Property
        public CFormattedText FooterText
        {
            get;
            set;
        }
        #endregion

        #region GridFooterText Property
        public CFormattedText GridFooterText
        {
            get;
            set;
        }
        #endregion

        #region GridHeaderText Property
        public CFormattedText GridHeaderText
        {
            get;
            set;
        }
        #endregion

        #region Header1Text Property
        public CFormattedText Header1Text
        {
            get;
            set;
        }
        #endregion

        #region Header2Text Property
        public CFormattedText Header2Text
        {
            get;
            set;
        }
        #endregion

        #region HtmlHead Property
        /// <summary>
        /// Extra page head content. It is emitted through ESTEP only when it is not blank after
        /// trimming, and printed only with the head-tag print key.
        /// </summary>
        public string HtmlHead
        {
            get;
            set;
        }
        #endregion

        #region IncludeTotals Property
        /// <summary>
        /// Controls whether TotalsLabel is emitted to the script, checked for script errors and
        /// exported for translation.
        /// </summary>
        public bool IncludeTotals
        {
            get;
            set;
        }
        #endregion

        #region JavaScript Property
        /// <summary>
        /// Custom verification script. It is emitted only while CallJavaScript is set, but it is
        /// always written to study files and translation files.
        /// </summary>
        public string JavaScript
        {
            get;
            set;
        }
        #endregion

        #region JavaScriptCallOrder Property
        /// <summary>
        /// Printed as before or after other verification, and emitted as the lower-case enum text
        /// in the script block.
        /// </summary>
        public EJavaScriptCallOrder.Enum JavaScriptCallOrder
        {
            get;
            set;
        }
        #endregion

        #region LabelsColWidth Property
        /// <summary>
        /// Width of the label column, emitted as "label_width" when not empty.
        /// </summary>
        public string LabelsColWidth
        {
            get;
            set;
        }
        #endregion

        #region Name Property
        /// <summary>
        /// Prefix of every generated symbol, translation key and upload name, and the key of the
        /// page lookup entry. ParseQuestionName compares it case-sensitively, while the list event
        /// handlers compare question names without regard to case.
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        #endregion

        #region NumCiWQuests Property
        /// <summary>
        /// Gets the number of CiW quests that this object represents.
        /// </summary>
        public int NumCiWQuests
        {
            // Counts the separate CiW questions the grid expands into. The per-variable cell count
            // comes from the list opposite VariableDir. For example, with ROWS, a column list of 4
            // items and two numeric rows, the count is 8, plus one for each other-specify item in
            // the row and column lists.
            get
            {
                // Get the size of the row and col lists
                int lNumSubVariables = 0;
                // oList is the sub-variable list, whose size gives the cells per variable; oPList
                // is reused below for each combo list and for the row and column lists.
                CPredefinedList oList;
                CPredefinedList oPList;
                // A missing list counts as zero sub-variables, so a grid with unset lists reports
                // only its other-specify extras.
                CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                // The cell count comes from the list opposite VariableDir: with ROWS each row
                // variable has one cell per column item.
                if (this.VariableDir == EGridDirection.Enum.ROWS)
                    oList = oListMgr.GetParentListByName(ColListName);
                else
                    oList = oListMgr.GetParentListByName(RowListName);
                // Count here is taken from the parent list, so a derived list is counted at its
                // parent's full size.
                lNumSubVariables = oList == null ? 0 : oList.Count;

                // Go through each of the variables and count the CiW quests in them
                int lNumCiWQuests = 0;
                // Worked example: COLS, a row list of 5 items, and three variables: a radio select
                // (1), a combo whose choice list has one other-specify item (5 + 5 = 10), and a
                // ranking that ranks all items (5). That gives 16 before the row and column
                // other-specify items are added.
                for (int lVarIdx = 0; lVarIdx < this.Variables.Count; lVarIdx++)
                {
                    // The variable type decides the cast below; a SELECT variable must be a
                    // CGridVarSelect and a RANKING variable a CGridVarRanking.
                    IGridVariable oVariable = this.Variables[lVarIdx];
                    switch (oVariable.VariableType)
                    {
                        case EGridVariableType.Enum.SELECT:
                            {
                                // Only the select type matters here; the combo list is read in the
                                // default branch.
                                CGridVarSelect oVise = (CGridVarSelect)oVariable;
                                switch (oVise.SelectType)
                                {
                                    // A radio or check row counts as a single question, whatever
                                    // the number of cells.
                                    case ESelectQuestionType.Enum.CHECK:
                                    case ESelectQuestionType.Enum.RADIO:
                                        lNumCiWQuests++;
                                        break;

                                    default:
                                        {
                                            // A combo adds one question per cell. It also adds one
                                            // more per cell for each other-specify item in its
                                            // choice list, for example 4 cells × 2 other items =
                                            // 8. The Sum lambda ignores its element and returns
                                            // the cell count each time.
                                            lNumCiWQuests += lNumSubVariables;
                                            // A combo whose list name does not resolve still
                                            // counts its cells, but adds no other-specify
                                            // questions.
                                            oPList = oListMgr.GetParentListByName(oVise.ComboList);
                                            lNumCiWQuests += oPList == null ?
                                                0 : oPList.OtherSpecifyIndexes.Sum(j => lNumSubVariables);
                                        }
                                        break;
                                }
                            }
                            break;

                        // Rankings count either the numeric maximum or the full cell count, never
                        // both.
                        case EGridVariableType.Enum.RANKING:
                            {
                                // MaxRankNumItems is text, so it is checked as a number before
                                // parsing.
                                CGridVarRanking oVang = (CGridVarRanking)oVariable;
                                // A ranking that ranks only some items counts MaxRankNumItems
                                // questions when that value is numeric. int.Parse throws when the
                                // value passes IsDouble but is not an integer, such as "2.5".
                                if (!oVang.RankAllItems && GlobalMethods.IsDouble(oVang.MaxRankNumItems))
                                {
                                    lNumCiWQuests += int.Parse(oVang.MaxRankNumItems);
                                }
                                else
                                {
                                    // Ranking all items, or a maximum that is not numeric, counts
                                    // one question per cell.
                                    lNumCiWQuests += lNumSubVariables;
                                }
                            }
                            break;

                        // Numeric, constant-sum and open-end variables, and any other type, count
                        // one question per cell.
                        default:
                            lNumCiWQuests += lNumSubVariables;
                            break;
                    }
                }

                // Add the number of other specify questions
                oPList = oListMgr.GetParentListByName(RowListName);
                // Row and column other-specify items are added whatever VariableDir is. For
                // example, 2 such items in the row list and 1 in the column list add 3.
                if (oPList != null)
                    lNumCiWQuests += oPList.OtherSpecifyIndexes.Count();
                // The column list is looked up again by name here, even when it was already looked
                // up above as the sub-variable list.
                oPList = oListMgr.GetParentListByName(ColListName);
                if (oPList != null)
                    lNumCiWQuests += oPList.OtherSpecifyIndexes.Count();

                // Return the result
                return lNumCiWQuests;
            }
        }
        #endregion

        #region BodyBorder Property
        /// <summary>
        /// Border value emitted as "border" when not empty.
        /// </summary>
        public string BodyBorder
        {
            get;
            set;
        }
        #endregion

        #region QuestionPS Property
        /// <summary>
        /// Print settings of this question. Its Checked flag decides whether PrintToFile writes
        /// anything without bForce, and it supplies and reads the tree node used by the print
        /// dialog.
        /// </summary>
        public CPrintSettings QuestionPS
        {
            get;
            set;
        }
        #endregion

        #region QuestWidth Property
        public string QuestWidth
        {
            get;
            set;
        }
        #endregion

        #region RandomizeCols Property
        /// <summary>
        /// Adds the randomized key while the column list prints, emits "rand_resp_opts" for
        /// predefined column lists, and makes a predefined column list an error on page 1.
        /// </summary>
        public bool RandomizeCols
        {
            get;
            set;
        }
        #endregion

        #region RandomizeRows Property
        /// <summary>
        /// Row counterpart of RandomizeCols, with the same effect on printing, the script and page
        /// 1 verification.
        /// </summary>
        public bool RandomizeRows
        {
            get;
            set;
        }
        #endregion

        #region RepeatColLabels Property
        /// <summary>
        /// Used only with ColLabelPos TOP, together with ColRepeatFrequency.
        /// </summary>
        public bool RepeatColLabels
        {
            get;
            set;
        }
        #endregion

        #region RepeatRowLabels Property
        public bool RepeatRowLabels
        {
            get;
            set;
        }
        #endregion

        #region RowLabelPos Property
        /// <summary>
        /// Only LEFT allows the row label repeat frequency to be emitted.
        /// </summary>
        public EAlign.Enum RowLabelPos
        {
            get;
            set;
        }
        #endregion

        #region RowLabelText Property
        /// <summary>
        /// Supplies the "formatting" of the row label line settings, and is exported for
        /// translation only while ShowRowLabels is set.
        /// </summary>
        public CFormattedText RowLabelText
        {
            get;
            set;
        }
        #endregion

        #region RowLabelVAlign Property
        public EAlign.Enum RowLabelVAlign
        {
            get;
            set;
        }
        #endregion

        #region RowListName Property
        /// <summary>
        /// Name of the row list. With ROWS its items are the variables; with COLS its parent list
        /// size gives the cells per variable. Rename and delete events rewrite it.
        /// </summary>
        public string RowListName
        {
            get;
            set;
        }
        #endregion

        #region RowRepeatFrequency Property
        /// <summary>
        /// Used only when RowLabelPos is LEFT and RepeatRowLabels is set.
        /// </summary>
        public int RowRepeatFrequency
        {
            get;
            set;
        }
        #endregion

        #region ShowColLabels Property
        /// <summary>
        /// Emitted as "has_labels" 1 when set and left out when clear. It also decides whether the
        /// column label text is translated.
        /// </summary>
        public bool ShowColLabels
        {
            get;
            set;
        }
        #endregion

        #region ShowRowLabels Property
        public bool ShowRowLabels
        {
            get;
            set;
        }
        #endregion

        #region Skips Property
        /// <summary>
        /// The getter resets the "from" question on every skip to the current Name before returning
        /// them. This keeps the skips right after a rename, and means each read changes the skip
        /// objects.
        /// </summary>
        public CSkipArray Skips
        {
            get
            {
                // Make sure the skips are accurate
                this.m_oSkips.SetSkipsFrom(this.Name);

                // Return the skips
                return this.m_oSkips;
            }
            // The stored skips keep whatever "from" question they had until the getter runs again.
            set
            {
                this.m_oSkips = value;
            }
        }
        #endregion

        #region TotalsLabel Property
        /// <summary>
        /// Defaults to "Total" from the constructor. It is passed through ESTEP before being
        /// emitted, so it may contain script.
        /// </summary>
        public string TotalsLabel
        {
            get;
            set;
        }
        #endregion

        #region UseAltColorsInColLabels Property
        /// <summary>
        /// Emitted as "back_color" 1 only when set.
        /// </summary>
        public bool UseAltColorsInColLabels
        {
            get;
            set;
        }
        #endregion

        #region UseAltColorsInRowLabels Property
        public bool UseAltColorsInRowLabels
        {
            get;
            set;
        }
        #endregion

        #region VariableDir Property
        /// <summary>
        /// Chooses which list supplies the variables (ROWS: the row list, COLS: the column list)
        /// and which supplies the cells. Almost every method here branches on it, and the symbol
        /// prefix is "r" for ROWS and "c" otherwise.
        /// </summary>
        public EGridDirection.Enum VariableDir
        {
            get;
            set;
        }
        #endregion

        #region Variables Property
        /// <summary>
        /// One entry per item of the list along VariableDir, in the same order. The list event
        /// handlers insert, remove and move entries to keep that match.
        /// </summary>
        public CGridVariableCollection Variables
        {
            get;
            set;
        }
        #endregion

        #region IClipboardXml Methods and Properties


        /// <summary>
        /// SetElement accepts only XML carrying this exact version text, so a change to the
        /// GetElement layout needs a new value here.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        /// <summary>
        /// Root element name shared by GetElement, SetElement and ElementName.
        /// </summary>
        public const string ClipboardXmlElementName = "gridQuestion";

        /// <summary>
        /// Lets the base clipboard model find this question's root element by name.
        /// </summary>
        public override string ElementName
        {
            get
            {
                return ClipboardXmlElementName;
            }
        }

        /// <summary>
        /// Each formatted text is wrapped in its own named element. SetElement relies on this to
        /// read the nested "formattedText" child.
        /// </summary>
        public override XElement GetElement()
        {
            // LINQ to XML writes bool values as "true" or "false" and enum values as their member
            // names, which is what the casts and Enum.Parse calls in SetElement expect. The skips,
            // print settings and variables add their own element names, which SetElement reads as
            // "skips", "printSettings" and "gridVariables".
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("name", Name),
                new XElement("header1Text", Header1Text.GetElement()),
                new XElement("header2Text", Header2Text.GetElement()),
                new XElement("gridHeaderText", GridHeaderText.GetElement()),
                new XElement("gridFooterText", GridFooterText.GetElement()),
                new XElement("footerText", FooterText.GetElement()),
                m_oSkips.GetElement(),
                QuestionPS.GetElement(),
                new XElement("htmlHead", HtmlHead),
                new XElement("callJavaScript", CallJavaScript),
                new XElement("javaScriptCallOrder", JavaScriptCallOrder),
                new XElement("javaScript", JavaScript),
                new XElement("questionWidth", QuestWidth),
                new XElement("rowListName", RowListName),
                new XElement("colListName", ColListName),
                new XElement("includeTotals", IncludeTotals),
                new XElement("totalsLabel", TotalsLabel),
                new XElement("randomizeRows", RandomizeRows),
                new XElement("randomizeCols", RandomizeCols),
                new XElement("showRowLabels", ShowRowLabels),
                new XElement("showColLabels", ShowColLabels),
                new XElement("repeatRowLabels", RepeatRowLabels),
                new XElement("repeatColLabels", RepeatColLabels),
                new XElement("rowRepeatFrequency", RowRepeatFrequency),
                new XElement("colRepeatFrequency", ColRepeatFrequency),
                new XElement("rowLabelPosition", RowLabelPos),
                new XElement("colLabelPosition", ColLabelPos),
                new XElement("rowLabelVAlign",RowLabelVAlign),
                new XElement("colLabelVAlign",ColLabelVAlign),
                new XElement("rowLabelText", RowLabelText.GetElement()),
                new XElement("colLabelText", ColLabelText.GetElement()),
                new XElement("labelsColWidth", LabelsColWidth),
                new XElement("useAltColorsInRowLabels", UseAltColorsInRowLabels),
                new XElement("useAltColorsInColLabels", UseAltColorsInColLabels),
                new XElement("altColor1", AltColor1),
                new XElement("altColor2", AltColor2),
                new XElement("altColorDirection", AltColorDir),
                new XElement("bodyAlign", BodyAlign),
                new XElement("bodyBorder", BodyBorder),
                new XElement("bodyWidth", BodyWidth),
                new XElement("cellPadding", CellPadding),
                new XElement("diagonalLabelText", DiagLabelText.GetElement()),
                new XElement("variableDirection", VariableDir),
                Variables.GetElement()
            );
        }
        /// <summary>
        /// Ignores XML unless both the element name and the version attribute match; a missing
        /// version attribute throws. Text and enum elements that are missing leave the current
        /// values, but the bool and int casts throw when their element is missing.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            // Formatted texts are filled in place from their nested "formattedText" child, so the
            // existing instances are kept.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                // Set the information
                Name = XElementHelper.Text(xml.Element("name"));

                // Get the formatted texts
                XElement oFormattedTextElement = xml.Element("header1Text");
                // A missing wrapper element leaves the existing text as it is; a wrapper that is
                // present passes its "formattedText" child, or null, on to the text object.
                if (oFormattedTextElement != null)
				{
					Header1Text.SetElement(oFormattedTextElement.Element("formattedText"));
				}
                oFormattedTextElement = xml.Element("header2Text");
                if (oFormattedTextElement != null)
				{
					Header2Text.SetElement(oFormattedTextElement.Element("formattedText"));
				}
                oFormattedTextElement = xml.Element("gridHeaderText");
                if (oFormattedTextElement != null)
				{
					GridHeaderText.SetElement(oFormattedTextElement.Element("formattedText"));
				}
                oFormattedTextElement = xml.Element("gridFooterText");
                if (oFormattedTextElement != null)
				{
					GridFooterText.SetElement(oFormattedTextElement.Element("formattedText"));
				}
                oFormattedTextElement = xml.Element("footerText");
                if (oFormattedTextElement != null)
				{
					FooterText.SetElement(oFormattedTextElement.Element("formattedText"));
				}

                // Set the skip array and print settings and other information
                m_oSkips.SetElement(xml.Element("skips"));
                // Unlike the formatted texts, skips and print settings are handed their element
                // with no null check, so their own SetElement receives null when the element is
                // absent.
                QuestionPS.SetElement(xml.Element("printSettings"));
                // Plain text properties go through XElementHelper.Text instead of a null check.
                HtmlHead = XElementHelper.Text(xml.Element("htmlHead"));
                CallJavaScript = (bool)xml.Element("callJavaScript");
                // The same local is reused for the enum elements. Enum.Parse without ignoreCase
                // needs the exact member name written by GetElement and throws on any other text.
                oFormattedTextElement = xml.Element("javaScriptCallOrder");
                if (oFormattedTextElement != null)
                    JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum), oFormattedTextElement.Value);
                JavaScript = XElementHelper.Text(xml.Element("javaScript"));
                QuestWidth = XElementHelper.Text(xml.Element("questionWidth"));
                RowListName = XElementHelper.Text(xml.Element("rowListName"));
                ColListName = XElementHelper.Text(xml.Element("colListName"));
                IncludeTotals = (bool)xml.Element("includeTotals");
                TotalsLabel = XElementHelper.Text(xml.Element("totalsLabel"));
                RandomizeRows = (bool)xml.Element("randomizeRows");
                RandomizeCols = (bool)xml.Element("randomizeCols");
                ShowRowLabels = (bool)xml.Element("showRowLabels");
                ShowColLabels = (bool)xml.Element("showColLabels");
                RepeatRowLabels = (bool)xml.Element("repeatRowLabels");
                RepeatColLabels = (bool)xml.Element("repeatColLabels");
                // The int conversion parses the element text with XML number rules and throws when
                // the element is missing or not an integer.
                RowRepeatFrequency = (int)xml.Element("rowRepeatFrequency");
                ColRepeatFrequency = (int)xml.Element("colRepeatFrequency");
                // Each alignment is set only when its element is present, so XML that lacks these
                // elements keeps the current alignment.
                oFormattedTextElement = xml.Element("rowLabelPosition");
                if (oFormattedTextElement != null)
                    RowLabelPos = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), oFormattedTextElement.Value);
                oFormattedTextElement = xml.Element("colLabelPosition");
                if (oFormattedTextElement != null)
                    ColLabelPos = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), oFormattedTextElement.Value);
                oFormattedTextElement = xml.Element("rowLabelVAlign");
                if (oFormattedTextElement != null)
                    RowLabelVAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), oFormattedTextElement.Value);
                oFormattedTextElement = xml.Element("colLabelVAlign");
                if (oFormattedTextElement != null)
                    ColLabelVAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), oFormattedTextElement.Value);
                // Row and column label texts are filled in place, as with the header texts above.
                oFormattedTextElement = xml.Element("rowLabelText");
                if (oFormattedTextElement != null)
                    RowLabelText.SetElement(oFormattedTextElement.Element("formattedText"));
                oFormattedTextElement = xml.Element("colLabelText");
                if (oFormattedTextElement != null)
                    ColLabelText.SetElement(oFormattedTextElement.Element("formattedText"));
                // LabelsColWidth, the colours and the body sizes are overwritten from the XML in
                // every case.
                LabelsColWidth = XElementHelper.Text(xml.Element("labelsColWidth"));
                UseAltColorsInRowLabels = (bool)xml.Element("useAltColorsInRowLabels");
                UseAltColorsInColLabels = (bool)xml.Element("useAltColorsInColLabels");
                AltColor1 = XElementHelper.Text(xml.Element("altColor1"));
                AltColor2 = XElementHelper.Text(xml.Element("altColor2"));
                oFormattedTextElement = xml.Element("altColorDirection");
                if (oFormattedTextElement != null)
                    AltColorDir = (EGridDirection.Enum)Enum.Parse(typeof(EGridDirection.Enum), oFormattedTextElement.Value);
                oFormattedTextElement = xml.Element("bodyAlign");
                if (oFormattedTextElement != null)
                    BodyAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), oFormattedTextElement.Value);
                BodyBorder = XElementHelper.Text(xml.Element("bodyBorder"));
                BodyWidth = XElementHelper.Text(xml.Element("bodyWidth"));
                CellPadding = XElementHelper.Text(xml.Element("cellPadding"));
                oFormattedTextElement = xml.Element("diagonalLabelText");
                if (oFormattedTextElement != null)
                {
                    DiagLabelText.SetElement(oFormattedTextElement.Element("formattedText"));
                }
                oFormattedTextElement = xml.Element("variableDirection");
                if (oFormattedTextElement != null)
                    VariableDir = (EGridDirection.Enum)Enum.Parse(typeof(EGridDirection.Enum), oFormattedTextElement.Value);
                // The variables are read last and take their structure from the "gridVariables"
                // element alone; nothing here checks their count against the lists.
                Variables.SetElement(xml.Element("gridVariables"));
            }
        }
        #endregion

        #region Methods
        #region GetListName Method
        /// <summary>
        /// Maps a symbol such as "Q", "Q_r2", "Q_c3" or "Q_r2_c3" to the list that supplies its
        /// choices. The result is empty when the symbol has no list or does not belong to this
        /// question.
        /// </summary>
        public string GetListName(string strSymbol)
        {
            // Each branch below assigns listName, so the initial empty value is returned only when
            // none of the four coordinate cases apply.
            string listName = "";
            int lColIdx, lRowIdx;

            // A symbol for another question, or one that does not parse, gives no list.
            if (!this.ParseQuestionName(strSymbol, out lRowIdx, out lColIdx))
            {
                listName = "";
            }
            else if (lRowIdx != -1 && lColIdx == -1)
            {
                // A row-only symbol names a whole variable when the variables are rows. For
                // example, with ROWS, "Q_r2" returns the column list, whose items are that row's
                // cells.
                if (this.VariableDir == EGridDirection.Enum.ROWS)
                    listName = ColListName;
                else
                    listName = "";
            }
            else if (lRowIdx == -1 && lColIdx != -1)
            {
                // A column-only symbol is a variable only when the variables are columns; it then
                // uses the row list.
                if (this.VariableDir == EGridDirection.Enum.COLS)
                    listName = RowListName;
                else
                    listName = "";
            }
            else if (lRowIdx != -1 && lColIdx != -1)
            {
                // The coordinate along VariableDir is one-based, so 1 is subtracted to index
                // Variables. An index that is zero or too large throws from the indexer.
                int lIdx = (this.VariableDir == EGridDirection.Enum.ROWS ?
                    lRowIdx - 1 : lColIdx - 1);
                // Only a combo select has its own choice list for each cell. Every other cell type
                // has no list.
                if (this.Variables[lIdx].VariableType == EGridVariableType.Enum.SELECT)
                {
                    // The SELECT type guarantees the cast; the combo list applies to each cell of
                    // that variable.
                    CGridVarSelect oVise = (CGridVarSelect)this.Variables[lIdx];
                    if (oVise.SelectType == ESelectQuestionType.Enum.COMBO)
                        listName = oVise.ComboList;
                    else
                        listName = "";
                }
                else
                {
                    listName = "";
                }
            }
            else if (lRowIdx == -1 && lColIdx == -1)
            {
                // The bare question name maps to the list along VariableDir. For example, "Q" with
                // ROWS returns the row list name.
                if (this.VariableDir == EGridDirection.Enum.ROWS)
                    listName = RowListName;
                else
                    listName = ColListName;
            }

            // An empty result is returned both for unknown symbols and for cells that have no
            // choice list.
            return listName;
        }
        #endregion

        #region GetTreeViewNodes Method
        public void GetTreeViewNodes(System.Collections.ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Adds exactly one node, named after the question; SetTreeViewNodes later takes the
            // same node back from the front of the list.
            CCheckTreeViewNode oCheckTreeViewNode = QuestionPS.GetCheckTreeViewNode();
            oCheckTreeViewNode.Name = this.Name;
            // The node order across questions must match the order in which SetTreeViewNodes is
            // called.
            colTreeViewNodes.Add(oCheckTreeViewNode);
        }
        #endregion

        #region PrintToFile Method
        /// <summary>
        /// Prints the question only when its print node is checked or printing is forced.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings,
            bool bForce)
        {
            // Only print if the file is checked or being forced to print
            if (this.QuestionPS.Checked == false && bForce == false)
                return;

            // Print out information specific to the question
            oFile.Header3("Question Name: " + this.Name);
            // The type line is written for every printed question, whatever keys are in the
            // settings.
            oFile.Label2("Type");
            oFile.WriteLine(EQuestionType.EnumToString(EQuestionType.Enum.GRID));


            // Each section below is written only when its key is present in the settings table;
            // the values stored under the keys are not read.
            if (dictSettings.Contains(
                PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
            {
                oFile.Label2("Question Direction");
                oFile.WriteLine(VariableDir == EGridDirection.Enum.ROWS ?
                    "Rows" : "Columns");
            }
            // The separator ends the heading block before the skips and texts.
            oFile.ShortSeparator();

            // Print the skip logic
            if (dictSettings.Contains(
                PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
            {
                // Pre-skips are printed here and post-skips near the end, so the skip logic frames
                // the question body.
                m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
            }

            // Print out the header text
            bool bPrintLabels = dictSettings.Contains(
                PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
            // Empty texts are skipped entirely. When label printing is off, a blank line replaces
            // the label heading so the texts stay apart.
            if (this.Header1Text.Text != "")
            {
                if (bPrintLabels)
                    oFile.Label1("Header 1");
                else
                    oFile.WriteLine("");
                oFile.WriteLine(this.Header1Text.Text);
            }
            if (this.Header2Text.Text != "")
            {
                if (bPrintLabels)
                    oFile.Label1("Header 2");
                else
                    oFile.WriteLine("");
                oFile.WriteLine(this.Header2Text.Text);
            }
            if (this.DiagLabelText.Text != "")
            {
                if (bPrintLabels)
                    oFile.Label1("Corner Label");
                else
                    oFile.WriteLine("");
                oFile.WriteLine(this.DiagLabelText.Text);
            }
            if (this.GridHeaderText.Text != "")
            {
                if (bPrintLabels)
                    oFile.Label1("Grid Header");
                else
                    oFile.WriteLine("");
                oFile.WriteLine(this.GridHeaderText.Text);
            }

            // Print the row list
            oFile.Label1("Row List");
            // GetListByName, not the parent lookup, so a derived list prints its own view of its
            // items.
            IList oList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetListByName(RowListName);
            if (oList == null)
            {
				oFile.ErrorText("Undefined");
                oFile.WriteLine("");
            }
            else
            {
				// The list's own PrintToFile is given the question-view and randomized keys
				// through the shared settings table.
				IPrintStudy oPList = oList as IPrintStudy;
                if (this.RandomizeRows)
                {
                    // The list print reads these keys from the shared settings, so they are added
                    // just before printing the list and removed right after. Hashtable.Add throws
                    // if a key is already there.
                    dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED, null);
                }
                // The question-view key is added for each list print, so the caller's table must
                // not already hold it.
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
                oPList.PrintToFile(oFile, dictSettings, true);
                // Removing the keys right away leaves the caller's settings unchanged for the
                // column list and the variables.
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
                if (this.RandomizeRows)
                {
                    dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED);
                }
            }

            // Print out the totals column label if necessary
            if (this.VariableDir == EGridDirection.Enum.COLS)
                oFile.WriteLine(this.TotalsLabel);

            // Print the column list
            oFile.Label1("Column List");
            // Same steps as the row list, with RandomizeCols controlling the randomized key.
            oList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetListByName(ColListName);
            if (oList == null)
            {
                oFile.ErrorText("Undefined");
                oFile.WriteLine("");
            }
            else
            {
                IPrintStudy oPList = oList as IPrintStudy;
                if (this.RandomizeCols)
                {
                    dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED, null);
                }
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
                oPList.PrintToFile(oFile, dictSettings, true);
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
                if (this.RandomizeCols)
                {
                    dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED);
                }
            }

            // Print out the totals row label if necessary
            if (this.VariableDir == EGridDirection.Enum.ROWS)
                oFile.WriteLine(this.TotalsLabel);

            // Print out the grid of variables
            for (int i = 0; i <= this.Variables.Count - 1; i++)
            {
                // Each variable is labelled with its one-based position, "Row n" or "Column n"
                // according to VariableDir.
                switch (this.VariableDir)
                {
                    case EGridDirection.Enum.ROWS:
                        oFile.Label1("Row " + (i + 1));
                        break;
                    case EGridDirection.Enum.COLS:
                        oFile.Label1("Column " + (i + 1));
                        break;
                }
                // The variable prints its own details with the same settings and force flag.
                this.Variables[i].PrintToFile(oFile, dictSettings, bForce);
            }

            // Print out the grid footer if printed
            if (this.GridFooterText.Text != "")
            {
                if (bPrintLabels)
                    oFile.Label1("Grid Footer");
                else
                    oFile.WriteLine("");
                oFile.WriteLine(this.GridFooterText.Text);
            }

            // Print out the footer if printed
            if (this.FooterText.Text != "")
            {
                if (bPrintLabels)
                    oFile.Label1("Footer");
                else
                    oFile.WriteLine("");
                oFile.WriteLine(this.FooterText.Text);
            }

            // Print the skip logic
            if (dictSettings.Contains(
                PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
            {
                // Post-skips are printed after both footers.
                m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true);
            }

            // Print the HTML <head> tag data if it was included
            if (dictSettings.Contains(
                PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG) &&
                this.HtmlHead != "")
            {
                // Written only when the head text is not empty and the head-tag key is set.
                oFile.Label1("HTML <head> Tag");
                oFile.WriteLine(this.HtmlHead);
            }

            // Print javascript if applicable
            if (dictSettings.Contains(
                PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION) &&
                this.CallJavaScript == true &&
                this.JavaScript != "")
            {
                // All three conditions must hold: the print key, CallJavaScript and non-empty
                // script text.
                oFile.Label1("JavaScript Verification");
                oFile.Label2("Call Order");
                // Call orders other than BEFORE and AFTER write no line here.
                switch (this.JavaScriptCallOrder)
                {
                    case EJavaScriptCallOrder.Enum.BEFORE:
                        oFile.WriteLine("Before other verification");
                        break;
                    case EJavaScriptCallOrder.Enum.AFTER:
                        oFile.WriteLine("After other verification");
                        break;
                }
                // A blank line separates the call order from the script body.
                oFile.WriteLine("");
                oFile.WriteLine(this.JavaScript);
            }
        }
        #endregion

        #region SetTreeViewNodes Method
        /// <summary>
        /// Takes this question's node from the front of the shared list and removes it, so the next
        /// owner finds its node at index 0.
        /// </summary>
        public bool SetTreeViewNodes(System.Collections.ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // False unless the print settings report that the node changed them.
            bool bChanged = false;

            // The list must hold at least one node, and the first one must be a
            // CCheckTreeViewNode; the cast and RemoveAt throw otherwise.
            CCheckTreeViewNode oCheckTreeViewNode = (CCheckTreeViewNode)colTreeViewNodes[0];
            colTreeViewNodes.RemoveAt(0);

            // Set the print settings
            bool bSetChecked = this.QuestionPS.SetCheckTreeViewNode(oCheckTreeViewNode);
            // The result reports whether the checked state or other print settings changed, so the
            // caller can mark the study as modified.
            if (bSetChecked)
                bChanged = true;

            return bChanged;
        }
        #endregion

        #region AddVariableSymbolNames Method
        /// <summary>
        /// Adds every symbol name the grid creates. The question name itself is added only when all
        /// variables are radio selects, which matches when AddVariablesToSymbolTable marks the grid
        /// as a radio grid.
        /// </summary>
        public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
        {
            // The locals are shared by both passes below; oList is reused for the sub-variable
            // list, each combo list and the other-specify lists.
            int lVarIdx, lSubVarIdx;
            IGridVariable oVariable;
            CGridVarSelect oVise;
            int lNumSubVariables;
            CPredefinedList oList;
            string strPrefix;
            StringBuilder oBuilder;
            bool bNoManagedVars;

            // Get the number of variables in this grid and the prefix to use
            switch (VariableDir)
            {
                // Worked example: Name "Q", ROWS and a column list of 3 items. A numeric second
                // variable then gives "Q_r2" and three cell names from GetGridVarName.
                case EGridDirection.Enum.ROWS:
                    strPrefix = "r";
                    oList = oListMgr.GetParentListByName(ColListName);
                    lNumSubVariables = oList == null ? 0 : oList.Count;
                    break;
                // Any direction other than ROWS is treated as COLS.
                default:
                    strPrefix = "c";
                    oList = oListMgr.GetParentListByName(RowListName);
                    lNumSubVariables = oList == null ? 0 : oList.Count;
                    break;
            }

            // Verify that none of the variables are managed by the
            // question or already have their list passed
            bNoManagedVars = true;
            // The first pass only decides whether the bare question name is a symbol. It walks all
            // variables and only ever clears the flag.
            for (lVarIdx = 0; lVarIdx <= Variables.Count - 1; lVarIdx++)
            {
                oVariable = Variables[lVarIdx];
                switch (oVariable.VariableType)
                {
                    case EGridVariableType.Enum.NUMERIC:
                    case EGridVariableType.Enum.CONSTANT_SUM:
                    case EGridVariableType.Enum.OPEN_END:
                    case EGridVariableType.Enum.RANKING:
                        bNoManagedVars = false;
                        break;

                    case EGridVariableType.Enum.SELECT:
                        oVise = (CGridVarSelect)oVariable;
                        switch (oVise.SelectType)
                        {
                            // Radio selects keep the flag; every other listed type clears it.
                            // Types not listed here leave it as it is.
                            case ESelectQuestionType.Enum.RADIO:
                                break;
                            case ESelectQuestionType.Enum.COMBO:
                                bNoManagedVars = false;
                                break;
                            case ESelectQuestionType.Enum.CHECK:
                                bNoManagedVars = false;
                                break;
                        }
                        break;
                }
            }
            // An empty Variables collection also adds the bare name.
            if (bNoManagedVars)
            {
                lstNames.Add(Name);
            }

            // Add the variables in this grid
            for (lVarIdx = 0; lVarIdx <= Variables.Count - 1; lVarIdx++)
            {
                // The second pass adds the names in variable order; the names must match the
                // definitions that AddVariablesToSymbolTable adds.
                oVariable = Variables[lVarIdx];
                switch (oVariable.VariableType)
                {
                    case EGridVariableType.Enum.NUMERIC:
                    case EGridVariableType.Enum.CONSTANT_SUM:
                    case EGridVariableType.Enum.RANKING:
                        // This is like a numeric grid
                        oBuilder = new StringBuilder(Name + "_" + strPrefix + (lVarIdx + 1));
                        // The container name uses the direction prefix and the one-based variable
                        // position.
                        lstNames.Add(oBuilder.ToString());
                        // Cell numbers run from 1 to the size of the opposite list; an unresolved
                        // list gives no cell names.
                        for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                        {
                            oBuilder = new StringBuilder(
                                ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx));
                            lstNames.Add(oBuilder.ToString());
                        }
                        break;

                    // Open ends have no container name, only the cell names.
                    case EGridVariableType.Enum.OPEN_END:
                        for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                        {
                            oBuilder = new StringBuilder(
                                ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx));
                            lstNames.Add(oBuilder.ToString());
                        }
                        break;

                    case EGridVariableType.Enum.SELECT:
                        oVise = (CGridVarSelect)oVariable;
                        switch (oVise.SelectType)
                        {
                            case ESelectQuestionType.Enum.RADIO:
                                // This creates one column of radio buttons,
                                // so add a variable
                                oBuilder = new StringBuilder(Name + "_" + strPrefix + (lVarIdx + 1));
                                // Radio variables add only the container name, because a radio row
                                // or column holds a single answer.
                                lstNames.Add(oBuilder.ToString());
                                break;

                            case ESelectQuestionType.Enum.COMBO:
                                // Combo variables add the container, then one name per cell, then
                                // one other-specify name per cell for each other-specify item of
                                // the combo list.
                                oBuilder = new StringBuilder(Name + "_" + strPrefix + (lVarIdx + 1));
                                lstNames.Add(oBuilder.ToString());
                                for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                                {
                                    oBuilder = new StringBuilder(
                                        ScriptMethods.GetGridVarName(VariableDir, Name,
                                            lVarIdx + 1, lSubVarIdx));
                                    lstNames.Add(oBuilder.ToString());
                                }
                                // Worked example: a combo list with an other-specify item at index
                                // 4 and 3 cells adds three names, each a cell name followed by
                                // "_5_other".
                                oList = oListMgr.GetParentListByName(oVise.ComboList);
                                if (oList != null)
                                {
                                    foreach (int lIdx in oList.OtherSpecifyIndexes)
                                    {
                                        for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                                        {
                                            oBuilder = new StringBuilder(
                                                ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx));
                                            // Combo other-specify cells append "_<item>_other",
                                            // using the one-based list index, to the cell name.
                                            oBuilder.Append("_" + (lIdx + 1) + "_other");
                                            lstNames.Add(oBuilder.ToString());
                                        }
                                    }
                                }
                                break;

                            case ESelectQuestionType.Enum.CHECK:
                                // Check variables add the container and one name per cell, the
                                // same shape as numeric variables.
                                oBuilder = new StringBuilder(Name + "_" + strPrefix + (lVarIdx + 1));
                                lstNames.Add(oBuilder.ToString());
                                for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                                {
                                    oBuilder = new StringBuilder(
                                        ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx));
                                    lstNames.Add(oBuilder.ToString());
                                }
                                break;
                        }
                        break;
                }
            }

            // Add the other specify variables
            oList = oListMgr.GetParentListByName(RowListName);
            // A row or column list that does not resolve adds no other-specify names.
            if (oList != null)
            {
                foreach (int lOSIdx in oList.OtherSpecifyIndexes)
                {
                    // Row and column other-specify names use fixed "r" and "c" prefixes whatever
                    // VariableDir is. An example is "Q_r3_other" for item index 2.
                    oBuilder = new StringBuilder(Name + "_" + "r" + (lOSIdx + 1) + "_other");
                    lstNames.Add(oBuilder.ToString());
                }
            }
            // Column other-specify names use "c" even when VariableDir is ROWS.
            oList = oListMgr.GetParentListByName(ColListName);
            if (oList != null)
            {
                foreach (int lOSIdx in oList.OtherSpecifyIndexes)
                {
                    oBuilder = new StringBuilder(Name + "_" + "c" + (lOSIdx + 1) + "_other");
                    lstNames.Add(oBuilder.ToString());
                }
            }
        }
        #endregion

        #region AddVariablesToSymbolTable Method
        /// <summary>
        /// Registers the same names as AddVariableSymbolNames, each with its script types; a change
        /// to the naming in one method must be made in the other.
        /// </summary>
        public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
        {
            int lVarIdx, lSubVarIdx;
            IGridVariable oVariable;
            CGridVarSelect oVise;
            int lNumSubVariables;
            CPredefinedList oList;
            string strPrefix, strSymbol;

            // The grid's own symbol is added before the list manager check, so it exists even when
            // the lists cannot be resolved.
            oTableBuilder.AddVarDef(Name, EIlType.Enum.GRID_QUESTION);

            // Without a list manager only the grid symbol above is registered, and the radio grid
            // type is not added.
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            if (oListMgr == null)
                return;

            // Get the number of sub variables and the prefix to use
            switch (VariableDir)
            {
                // ROWS uses the "r" prefix and counts the column list's parent items as cells; any
                // other direction uses "c" and the row list.
                case EGridDirection.Enum.ROWS:
                    strPrefix = "r";
                    oList = oListMgr.GetParentListByName(ColListName);
                    lNumSubVariables = oList == null ? 0 : oList.Count;
                    break;
                default:
                    strPrefix = "c";
                    oList = oListMgr.GetParentListByName(RowListName);
                    lNumSubVariables = oList == null ? 0 : oList.Count;
                    break;
            }

            // This stays true only when every variable is a radio select. An empty Variables
            // collection also leaves it true.
            bool bRadioGrid = true;
            // Add the variables
            for (lVarIdx = 0; lVarIdx < Variables.Count; lVarIdx++)
            {
                // The variable type picks the symbol types; radio selects are the only case that
                // keeps bRadioGrid true.
                oVariable = Variables[lVarIdx];
                switch (oVariable.VariableType)
                {
                    case EGridVariableType.Enum.NUMERIC:
                    case EGridVariableType.Enum.CONSTANT_SUM:
                    case EGridVariableType.Enum.RANKING:
                        bRadioGrid = false;
                        // Add the containing multi-numeric
                        strSymbol = Name + "_" + strPrefix + (lVarIdx + 1);
                        // The container gets one type, and each cell below gets two.
                        oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.MULTI_NUMERIC);
                        // Add the contained numerics
                        for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                        {
                            strSymbol = ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx);
                            oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.NUMERIC);
                            // Each cell symbol is registered twice, once for its role and once for
                            // its value type. The same pattern applies in every case below.
                            oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.NUMBER_TYPE);
                        }
                        break;

                    case EGridVariableType.Enum.OPEN_END:
                        // Open ends register no container, only the text cells.
                        bRadioGrid = false;
                        // Add the contained open ends
                        for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                        {
                            strSymbol = ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx);
                            oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.STRING_TYPE);
                            oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.OPEN_END);
                        }
                        break;

                    case EGridVariableType.Enum.SELECT:
                        oVise = (CGridVarSelect)oVariable;
                        switch (oVise.SelectType)
                        {
                            case ESelectQuestionType.Enum.RADIO:
                                // No containing select question necessary for radio button grid
                                // Just add the containing variable
                                strSymbol = Name + "_" + strPrefix + (lVarIdx + 1);
                                // A radio variable is a single-select number under its container
                                // name and has no cell symbols.
                                oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.NUMBER_TYPE);
                                oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.SINGLE_SELECT);
                                break;

                            case ESelectQuestionType.Enum.COMBO:
                                bRadioGrid = false;
                                // Add the containing multi-numeric
                                strSymbol = Name + "_" + strPrefix + (lVarIdx + 1);
                                // A combo container is multi-numeric and each cell is a numeric
                                // single select.
                                oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.MULTI_NUMERIC);
                                // Add the contained numerics
                                for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                                {
                                    strSymbol = ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx);
                                    oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.NUMBER_TYPE);
                                    oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.SINGLE_SELECT);
                                }
                                // Combo other-specify symbols are registered as text open ends,
                                // named after the cell with "_<item>_other" added.
                                oList = oListMgr.GetParentListByName(oVise.ComboList);
                                if (oList != null)
                                {
                                    foreach (int lIdx in oList.OtherSpecifyIndexes)
                                    {
                                        for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                                        {
                                            strSymbol = ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx);
                                            strSymbol += ("_" + (lIdx + 1) + "_other");
                                            oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.STRING_TYPE);
                                            oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.OPEN_END);
                                        }
                                    }
                                }
                                break;

                            case ESelectQuestionType.Enum.CHECK:
                                bRadioGrid = false;
                                // Add the containing multi-numeric
                                strSymbol = Name + "_" + strPrefix + (lVarIdx + 1);
                                // A check container is multi-select and each cell is a numeric
                                // check.
                                oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.MULTI_SELECT);
                                // Add the contained numerics
                                for (lSubVarIdx = 1; lSubVarIdx <= lNumSubVariables; lSubVarIdx++)
                                {
                                    strSymbol = ScriptMethods.GetGridVarName(VariableDir, Name, lVarIdx + 1, lSubVarIdx);
                                    oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.NUMBER_TYPE);
                                    oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.CHECK);
                                }
                                break;
                        }
                        break;
                }
            }
            // The grid name gets a second definition as a radio grid, matching the case in which
            // AddVariableSymbolNames adds the bare name.
            if (bRadioGrid)
            {
                oTableBuilder.AddVarDef(Name, EIlType.Enum.GRID_RADIO);
            }

            // Add the other specify variables
            oList = oListMgr.GetParentListByName(RowListName);
            // Row and column other-specify symbols are text open ends named "<Name>_r<n>_other" or
            // "<Name>_c<n>_other", with n one-based.
            if (oList != null)
            {
                foreach (int lOSIdx in oList.OtherSpecifyIndexes)
                {
                    strSymbol = Name + "_" + "r" + (lOSIdx + 1) + "_other";
                    oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.STRING_TYPE);
                    oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.OPEN_END);
                }
            }
            oList = oListMgr.GetParentListByName(ColListName);
            if (oList != null)
            {
                foreach (int lOSIdx in oList.OtherSpecifyIndexes)
                {
                    strSymbol = Name + "_" + "c" + (lOSIdx + 1) + "_other";
                    oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.STRING_TYPE);
                    oTableBuilder.AddVarDef(strSymbol, EIlType.Enum.OPEN_END);
                }
            }
        }
        #endregion

        #region Event Message Methods
        /// <summary>
        /// This decides whether a list event affects this question; HandleActionMessage then
        /// applies the change.
        /// </summary>
        public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            // The argument layout depends on the message; each case reads only the positions it
            // needs.
            bool bInvalidates;
            switch (enumMsg)
            {
                // varArgs[0] is the question that made the change and varArgs[1] the list name;
                // changes made by this question itself are ignored.
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                    // Only affected when another question changes a list we use
                    bInvalidates = string.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 &&
                        IsListUsed(Convert.ToString(varArgs[1]));
                    break;
                // varArgs[0] is the list of deleted names; Any stops at the first name this grid
                // uses.
                case EEventMessage.Enum.DELETE_LISTS:
                    bInvalidates = ((IList<string>)varArgs[0]).Any(IsListUsed);
                    break;
                // varArgs[0] names the list whose parent changed.
                case EEventMessage.Enum.CHANGE_PARENT_LIST:
                    bInvalidates = IsListUsed(Convert.ToString(varArgs[0]));
                    break;
                // Other messages, including RENAME_LIST, are reported as not invalidating, even
                // though HandleActionMessage still acts on some of them.
                default:
                    bInvalidates = false;
                    break;
            }
            return bInvalidates;
        }

        /// <summary>
        /// Leaves both collections unchanged.
        /// </summary>
        public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
        {
        }

        public List<string> GetUsedLists()
        {
            // The row and column names are always included, even when empty, and the same name can
            // appear more than once.
            List<string> lstUsedLists = new List<string>() { RowListName, ColListName };

            // Add the lists used by the combo boxes
            for (int lVarIdx = 0; lVarIdx < Variables.Count; lVarIdx++)
            {
                // Only combo selects and combo rankings add their choice list.
                switch (Variables[lVarIdx].VariableType)
                {
                    case EGridVariableType.Enum.SELECT:
                        {
                            CGridVarSelect oVariable = (CGridVarSelect)Variables[lVarIdx];
                            if (oVariable.SelectType == ESelectQuestionType.Enum.COMBO)
                                lstUsedLists.Add(oVariable.ComboList);
                        }
                        break;
                    // Rankings of any other rank type add nothing here.
                    case EGridVariableType.Enum.RANKING:
                        {
                            CGridVarRanking oVariable = (CGridVarRanking)Variables[lVarIdx];
                            if (oVariable.RankType == ERankingType.Enum.COMBO)
                                lstUsedLists.Add(oVariable.ComboList);
                        }
                        break;
                }
            }
            return lstUsedLists;
        }

        /// <summary>
        /// The skips receive every message after the grid has handled it, so they see the updated
        /// list names.
        /// </summary>
        public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            // The grid handles the message first; the skips are always told afterwards, whatever
            // the message.
            switch (enumMsg)
            {
                // Arguments are the source question, the list name, the insert index and the
                // number of items inserted.
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                    HandleAddListItems(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]),
                        Convert.ToInt32(varArgs[2]), Convert.ToInt32(varArgs[3]));
                    break;
                // The argument array is passed on whole; the handler reads the question, list and
                // index list from it.
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                    HandleDeleteListItems(varArgs);
                    break;
                // Each deleted list name is cleared separately, so one message can clear both grid
                // lists and several combo lists.
                case EEventMessage.Enum.DELETE_LISTS:
                    foreach (string strListName in (IList<string>)varArgs[0])
                    {
                        HandleDeleteList(strListName);
                    }
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                    HandleMoveListItemsDown(varArgs);
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                    HandleMoveListItemsUp(varArgs);
                    break;
                // Arguments are the old name and the new name.
                case EEventMessage.Enum.RENAME_LIST:
                    HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
                    break;
                case EEventMessage.Enum.CHANGE_PARENT_LIST:
                    // The new parent list name is the third argument; the second is not used here.
                    HandleChangeParentList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[2]));
                    break;
                // Only the study file is passed; the handler adds a note and changes nothing in
                // the grid.
                case EEventMessage.Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY:
                    HandleConvertCustomJavaScriptVerify((CStudyFile)varArgs[0]);
                    break;
            }

            // Pass the message on to the skips
            m_oSkips.HandleActionMessage(enumMsg, varArgs);
        }

        /// <summary>
        /// Leaves the grid unchanged; renamed names reach this class only through the list events.
        /// </summary>
        public void RenameAdditionalNames(Hashtable oNames)
        {
        }
        #endregion

        #region GetObjectData Method
        /// <summary>
        /// The keys written here must match the reads in the serialization constructor one for one,
        /// and renaming any key makes older data fail to load.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CallJavaScript", this.CallJavaScript);
            info.AddValue("IncludeTotals", this.IncludeTotals);
            info.AddValue("RandomizeCols", this.RandomizeCols);
            info.AddValue("RandomizeRows", this.RandomizeRows);
            info.AddValue("RepeatColLabels", this.RepeatColLabels);
            info.AddValue("RepeatRowLabels", this.RepeatRowLabels);
            info.AddValue("ShowColLabels", this.ShowColLabels);
            info.AddValue("ShowRowLabels", this.ShowRowLabels);
            info.AddValue("UseAltColorsInColLabels", this.UseAltColorsInColLabels);
            info.AddValue("UseAltColorsInRowLabels", this.UseAltColorsInRowLabels);
            // Enum values are added as boxed enums, which the constructor reads back by type.
            info.AddValue("AltColorDir", this.AltColorDir);
            info.AddValue("BodyAlign", this.BodyAlign);
            info.AddValue("ColLabelPos", this.ColLabelPos);
            info.AddValue("ColLabelVAlign", this.ColLabelVAlign);
            info.AddValue("JavaScriptCallOrder", this.JavaScriptCallOrder);
            info.AddValue("RowLabelPos", this.RowLabelPos);
            info.AddValue("RowLabelVAlign", this.RowLabelVAlign);
            info.AddValue("VariableDir", this.VariableDir);
            info.AddValue("CellPadding", this.CellPadding);
            info.AddValue("ColRepeatFrequency", this.ColRepeatFrequency);
            // QstOffset is kept here although the study file format does not store it.
            info.AddValue("QstOffset", this.QstOffset);
            info.AddValue("LabelsColWidth", this.LabelsColWidth);
            info.AddValue("BodyBorder", this.BodyBorder);
            info.AddValue("QuestWidth", this.QuestWidth);
            info.AddValue("RowRepeatFrequency", this.RowRepeatFrequency);
            info.AddValue("ColLabelText", this.ColLabelText);
            info.AddValue("DiagLabelText", this.DiagLabelText);
            info.AddValue("FooterText", this.FooterText);
            info.AddValue("GridFooterText", this.GridFooterText);
            info.AddValue("GridHeaderText", this.GridHeaderText);
            info.AddValue("Header1Text", this.Header1Text);
            info.AddValue("Header2Text", this.Header2Text);
            info.AddValue("QuestionPS", this.QuestionPS);
            info.AddValue("RowLabelText", this.RowLabelText);
            // The field is stored, not the property, so the getter's SetSkipsFrom does not run
            // while saving.
            info.AddValue("m_oSkips", this.m_oSkips);
            info.AddValue("Variables", this.Variables);
            info.AddValue("AltColor1", this.AltColor1);
            info.AddValue("AltColor2", this.AltColor2);
            info.AddValue("BodyWidth", this.BodyWidth);
            info.AddValue("ColListName", this.ColListName);
            info.AddValue("HtmlHead", this.HtmlHead);
            info.AddValue("JavaScript", this.JavaScript);
            info.AddValue("Name", this.Name);
            info.AddValue("RowListName", this.RowListName);
            info.AddValue("TotalsLabel", this.TotalsLabel);
        }
        #endregion

        #region Qst Object Methods
        /// <summary>
        /// Always true: every grid produces a Qst object.
        /// </summary>
        public bool HasQstObject
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds the Qst script object for the page. Optional layout entries are left out when
        /// they are empty or DEFAULT, so the script's own defaults apply. Script text is passed
        /// through ESTEP with the symbol tables.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            // Two factories are created; each item below uses one of them, and script texts pass
            // through ESTEP before they are wrapped.
            CQstItemFactory oScriptFactory = new CQstItemFactory();
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            CQstObject oQstObject = new CQstObject();
            // The script type name must match the type the page script expects for a grid.
            oQstObject.QstType = "Grid";

            // Add the directions
            oQstObject.AddItem("color_dir", oQstItemFactory.GetNewString(
                AltColorDir == EGridDirection.Enum.ROWS ? "rows" : "cols"));
            // The variable direction is written as "rows" for ROWS and "cols" otherwise.
            oQstObject.AddItem("var_dir", oQstItemFactory.GetNewString(
                VariableDir == EGridDirection.Enum.ROWS ? "rows" : "cols"));

            // Add the lists and layout
            oQstObject.AddItem("rows", oQstItemFactory.GetNewString(RowListName));
            // Row and column list names are always written, even when empty.
            oQstObject.AddItem("cols", oQstItemFactory.GetNewString(ColListName));
            // Each optional size or style entry is left out when it is empty or DEFAULT.
            if (QuestWidth != "")
                oQstObject.AddItem("quest_width", oQstItemFactory.GetNewString(QuestWidth));
            if (LabelsColWidth != "")
                oQstObject.AddItem("label_width", oQstItemFactory.GetNewString(LabelsColWidth));
            if (BodyWidth != "")
                oQstObject.AddItem("body_width", oQstItemFactory.GetNewString(BodyWidth));
            // Alignment values are written as the lower-case enum text.
            if (BodyAlign != EAlign.Enum.DEFAULT)
                oQstObject.AddItem("body_align", oQstItemFactory.GetNewString(EAlign.EnumToString(BodyAlign).ToLower()));
            if (BodyBorder != "")
                oQstObject.AddItem("border", oQstItemFactory.GetNewString(BodyBorder));
            if (CellPadding != "")
                oQstObject.AddItem("cellpadding", oQstItemFactory.GetNewString(CellPadding));
            // The colour pair is always written.
            oQstObject.AddItem("alt_colors", oQstItemFactory.GetNewAltColors(AltColor1, AltColor2));

            // Add the custom javascript
            if (CallJavaScript)
            {
                // The custom script is a nested object, added only while CallJavaScript is set.
                CQstObject oJavaScriptObject = new CQstObject();
                oJavaScriptObject.QstType = "Jscript";
                oJavaScriptObject.AddItem("call_order", oQstItemFactory.GetNewString(
                    EJavaScriptCallOrder.EnumToString(JavaScriptCallOrder).ToLower()));
                // The script text is expanded with the symbol tables before it is stored.
                oJavaScriptObject.AddItem("code", oScriptFactory.GetNewString(
                    ScriptMethods.ESTEP(JavaScript, oSymbolTables)));
                oQstObject.AddItem("js_custom", oJavaScriptObject);
            }
            // Head content is left out when it is blank after trimming.
            if (HtmlHead.Trim() != "")
                oQstObject.AddItem("head_tag", oScriptFactory.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
            // The totals label is written only with IncludeTotals, and is also expanded with the
            // symbol tables.
            if (IncludeTotals)
                oQstObject.AddItem("totals_label", oQstItemFactory.GetNewString(ScriptMethods.ESTEP(TotalsLabel, oSymbolTables)));

            // Add the variables and texts
            oQstObject.AddItem("variables", Variables.GetQstObject(Name, VariableDir, oSymbolTables));
            // The texts are always written, even when empty; each builds its own text-format
            // object.
            oQstObject.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("grid_header", GridHeaderText.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("grid_footer", GridFooterText.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("corner", DiagLabelText.GetQstObjectTextFormat(oSymbolTables));
            // Both line settings are always added, but only the one that matches VariableDir
            // carries the per-variable block.
            oQstObject.AddItem("row_settings", GetRowSettingsQstObject(oSymbolTables));
            oQstObject.AddItem("col_settings", GetColSettingsQstObject(oSymbolTables));

            return oQstObject;
        }

        public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
        {
            // Builds the named entry that identifies this question in the page list, separate from
            // the grid body built by GetQstObject.
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            CQstNamedObject oQstObject = new CQstNamedObject();
            // The name indexes a lookup table by the question name inside a quoted key, so a Name
            // containing a double quote breaks the emitted text.
            oQstObject.Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}";
            // "Quest" is the generic question type; the grid type is given by the numeric "type"
            // item.
            oQstObject.QstType = "Quest";

            // The name is written again as a plain item beside the lookup key.
            oQstObject.AddItem("name", oQstItemFactory.GetNewString(Name));
            oQstObject.AddItem("type", oQstItemFactory.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.GRID)));
            // QstOffset is written here as an offset item.
            oQstObject.AddItem("offset", oQstItemFactory.GetNewOffset(QstOffset));

            // Add the skips
            CSkipArray oSkips = m_oSkips.GetSkips(ESkipType.Enum.PRE_SKIP);
            // Pre and post skip blocks are written only when there are skips of that kind.
            if (oSkips.Count > 0)
                oQstObject.AddItem("pre_skip", oSkips.GetQstObject(oSymbolTables));
            // m_oSkips is used directly here, so the skips keep whatever "from" question they
            // already have.
            oSkips = m_oSkips.GetSkips(ESkipType.Enum.POST_SKIP);
            if (oSkips.Count > 0)
                oQstObject.AddItem("post_skip", oSkips.GetQstObject(oSymbolTables));

            return oQstObject;
        }
        #endregion

        #region Upload Symbol Methods
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback,
            ESymbolUse.Enum enumType, string strLoopSuffix = "")
        {
            CPredefinedList oVarsPList, oSubVarsPList;
            // The list along VariableDir supplies the variables and the opposite list the
            // sub-variables.
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

            // Get the lists of the variables and the sub variables
            if (VariableDir == EGridDirection.Enum.ROWS)
            {
                // With ROWS, rows are variables and columns are cells, and COLS swaps them. For
                // example, a ROWS grid with 4 column items gives each row variable 4 cells.
                oVarsPList = oListMgr.GetParentListByName(RowListName);
                oSubVarsPList = oListMgr.GetParentListByName(ColListName);
            }
            else
            {
                oVarsPList = oListMgr.GetParentListByName(ColListName);
                oSubVarsPList = oListMgr.GetParentListByName(RowListName);
            }
            // An unresolved sub-variable list counts as zero cells; oVarsPList may still be null
            // when it is passed on.
            int lNumSubVars = oSubVarsPList != null ? oSubVarsPList.Count : 0;

            // The loop suffix is passed through unchanged, so looped copies of the grid get
            // distinct upload names.
            CreateUploadSymbols(strLoopSuffix, enumType, oVarsPList, oSubVarsPList, lNumSubVars,
                oListMgr, oSymbolTable, oCallback);
        }

        /// <summary>
        /// Lets each variable add its own cell symbols, then adds one text symbol for each
        /// other-specify item in the row and column lists.
        /// </summary>
        private void CreateUploadSymbols(string strLoopSuffix, ESymbolUse.Enum enumType,
            CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars,
            CListManager oListMgr, IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback)
        {
            // oUploadSymbol is rebuilt for each other-specify item; oList is reused for the row
            // list and then the column list.
            CUploadSymbol oUploadSymbol;
            CPredefinedList oList;

            // Let the variables add their symbols
            for (int lVarIdx = 0; lVarIdx < Variables.Count; lVarIdx++)
            {
                // Each variable receives this grid, its zero-based index and both lists, so it can
                // name and recode its own cells.
                Variables[lVarIdx].LoadUploadSymbols(oSymbolTable, oCallback, enumType, this, lVarIdx,
                    oVarsPList, oSubVarsPList, lNumSubVars, strLoopSuffix);
            }

            // Add the row other specify symbols
            oList = oListMgr.GetParentListByName(RowListName);
            // No row list means no row other-specify symbols.
            if (oList != null)
            {
                foreach (int lOSIdx in oList.OtherSpecifyIndexes)
                {
                    // Each other-specify item of the row list gives one text symbol.
                    oUploadSymbol = new CUploadSymbol();
                    oUploadSymbol.SymbolUse = enumType;
                    // Worked example: Name "Q", an other-specify item at index 3 and suffix "_L1"
                    // give "Q_r4_other_L1".
                    oUploadSymbol.Name = Name + "_r" + (lOSIdx + 1) + "_other" + strLoopSuffix;
                    oUploadSymbol.UploadType = "text";
                    // The symbol is marked as generatable and checked by an other-specify verifier
                    // built from the question type and the list item.
                    oUploadSymbol.IsGeneratable = true;
                    // The verifier is given the list item at the other-specify index.
                    oUploadSymbol.Verifier = new COtherSpecifyVerifier(EQuestionType.EnumToString(QuestionType), oList[lOSIdx]);
                    oUploadSymbol.Owner = this;
                    oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);
                    // The name, list, index and loop suffix are saved as arguments, so the export
                    // callback can rebuild the label and recoded value later.
                    oUploadSymbol.ToExportSymbolArgs = new object[] { oUploadSymbol.Name, oList, lOSIdx, strLoopSuffix };
                    // The callback takes its list, index and suffix from the stored arguments, but
                    // reads Name from this question when it runs.
                    oUploadSymbol.ToExportSymbol = new CUploadSymbol.UploadToExport(
                        (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                        {
                            // The data tag is the upload name saved at load time, so the export
                            // still finds the uploaded column if the exported name is recoded.
                            string strDataTag = (string)oValues[0];
                            CPredefinedList oOSList = (CPredefinedList)oValues[1];
                            int lItemIdx = (int)oValues[2];
                            string strSuffix = (string)oValues[3];
                            // The stored index must still be valid in the stored list when the
                            // export runs.
                            CListItem oItem = oOSList[lItemIdx];
                            CExportSymbol oExportSymbol = new CExportSymbol();

                            // Get the value, recoded if necessary
                            int lValue = lItemIdx + 1;
                            // Without a recode map the value is the one-based position; with one,
                            // both the value and the loop suffix are replaced from the map.
                            if (oRecodeMap != null)
                            {
                                lValue = oRecodeMap.GetRecodeValue(oOSList, Name, lItemIdx).RecodeValue;
                                strSuffix = oRecodeMap.RecodeLoopSuffix(Name, strSuffix);
                            }
                            // The exported name uses the recoded value, so it can differ from the
                            // upload name kept in the data tag.
                            oExportSymbol.Name = Name + "_r" + lValue + "_other" + strSuffix;
                            oExportSymbol.ExportType = EExportType.Enum.STRING;
                            // Fixed-width exports use the item's own limit on typed characters as
                            // the column width.
                            if (oJob.FixedWidths)
                                oExportSymbol.Width = oItem.RespondentSpecifyMaxChars;
                            // The item label plus a space is passed as the caller text, which
                            // GetVariableLabel appends only with the ADDITIONAL flag.
                            oExportSymbol.VariableLabel = GetVariableLabel(oJob, oItem.Label + " ");
                            oExportSymbol.DataTags.Add(strDataTag);
                            return new List<CExportSymbol>() { oExportSymbol };
                        });
                    oSymbolTable.Add(oUploadSymbol);
                }
            }

            // Add the column other specify symbols
            oList = oListMgr.GetParentListByName(ColListName);
            // The column list is looked up again by name, independent of VariableDir.
            if (oList != null)
            {
                foreach (int lOSIdx in oList.OtherSpecifyIndexes)
                {
                    oUploadSymbol = new CUploadSymbol();
                    oUploadSymbol.SymbolUse = enumType;
                    // Column names use "_c", the same as AddVariableSymbolNames.
                    oUploadSymbol.Name = Name + "_c" + (lOSIdx + 1) + "_other" + strLoopSuffix;
                    oUploadSymbol.UploadType = "text";
                    oUploadSymbol.IsGeneratable = true;
                    oUploadSymbol.Verifier = new COtherSpecifyVerifier(EQuestionType.EnumToString(QuestionType), oList[lOSIdx]);
                    oUploadSymbol.Owner = this;
                    oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);
                    oUploadSymbol.ToExportSymbolArgs = new object[] { oUploadSymbol.Name, oList, lOSIdx, strLoopSuffix };
                    oUploadSymbol.ToExportSymbol = new CUploadSymbol.UploadToExport(
                        (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                        {
                            string strDataTag = (string)oValues[0];
                            CPredefinedList oOSList = (CPredefinedList)oValues[1];
                            int lItemIdx = (int)oValues[2];
                            string strSuffix = (string)oValues[3];
                            CListItem oItem = oOSList[lItemIdx];
                            CExportSymbol oExportSymbol = new CExportSymbol();

                            // Get the value, recoded if necessary
                            int lValue = lItemIdx + 1;
                            if (oRecodeMap != null)
                            {
                                lValue = oRecodeMap.GetRecodeValue(oOSList, Name, lItemIdx).RecodeValue;
                                strSuffix = oRecodeMap.RecodeLoopSuffix(Name, strSuffix);
                            }
                            // Same scheme as the row callback, with "_c" in the exported name.
                            oExportSymbol.Name = Name + "_c" + lValue + "_other" + strSuffix;
                            oExportSymbol.ExportType = EExportType.Enum.STRING;
                            if (oJob.FixedWidths)
                                oExportSymbol.Width = oItem.RespondentSpecifyMaxChars;
                            oExportSymbol.VariableLabel = GetVariableLabel(oJob, oItem.Label + " ");
                            oExportSymbol.DataTags.Add(strDataTag);
                            return new List<CExportSymbol>() { oExportSymbol };
                        });
                    oSymbolTable.Add(oUploadSymbol);
                }
            }
        }

        /// <summary>
        /// Turns the variable index i and sub-variable index j into row and column values. With
        /// ROWS, i is the row; with COLS, i is the column. Without a recode map, the values are
        /// one-based positions. An unknown direction gives 0,0.
        /// </summary>
        public void GetRecodeValues(CRecodeMap oRecodeMap, int i, int j, CPredefinedList oVarsPList,
            CPredefinedList oSubVarsPList, out int iRowValue, out int iColValue)
        {
            // i always counts along VariableDir and j across it, so the branches swap which list
            // recodes which index.
            switch (VariableDir)
            {
                case EGridDirection.Enum.ROWS:
                    // Worked example without a map: ROWS, i = 1, j = 2 gives row 2, column 3; the
                    // COLS branch with the same i and j gives row 3, column 2.
                    if (oRecodeMap != null)
                    {
                        iRowValue = oRecodeMap.GetRecodeValue(oVarsPList, Name, i).RecodeValue;
                        iColValue = oRecodeMap.GetRecodeValue(oSubVarsPList, Name, j).RecodeValue;
                    }
                    else
                    {
                        iRowValue = i + 1;
                        iColValue = j + 1;
                    }
                    break;
                // With COLS the variables list recodes the column and the sub-variables list
                // recodes the row.
                case EGridDirection.Enum.COLS:
                    if (oRecodeMap != null)
                    {
                        iRowValue = oRecodeMap.GetRecodeValue(oSubVarsPList, Name, j).RecodeValue;
                        iColValue = oRecodeMap.GetRecodeValue(oVarsPList, Name, i).RecodeValue;
                    }
                    else
                    {
                        iRowValue = j + 1;
                        iColValue = i + 1;
                    }
                    break;
                // Both out values must be assigned on every path, so an unknown direction gives
                // zeros.
                default:
                    iRowValue = 0;
                    iColValue = 0;
                    break;
            }
        }

        /// <summary>
        /// Starts with "Name - " and adds header texts according to the job's label-source flags.
        /// The grid header, corner label and the caller's text are added only with ADDITIONAL. A
        /// double space follows because strAdditional already ends with a space.
        /// </summary>
        public string GetVariableLabel(ICreateExportSymbols oJob, string strVarLblSorAdd)
        {
            // Worked example: Name "Q" with only the HEADER1 flag and Header1Text "Rate" gives "Q
            // - Rate ".
            string strLabel = Name + " - ";
            // With ADDITIONAL, a grid header "G", an empty corner label and caller text "Item "
            // give "Q - G   Item ".
            string strAdditional = GridHeaderText.Text + " " + DiagLabelText.Text + " ";

            // Add the parts that were requested
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
                strLabel = strLabel + Header1Text.Text + " ";
            // Each flag is tested on its own, so any mix of the header parts can appear, always in
            // the order header 1, header 2, additional.
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
                strLabel = strLabel + Header2Text.Text + " ";
            // Without the ADDITIONAL flag the caller's text is dropped as well.
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.ADDITIONAL))
            {
                strLabel = strLabel + strAdditional + " ";
                strLabel += strVarLblSorAdd;
            }
            // HTML is stripped after every part has been joined, so markup spread across parts is
            // removed in one pass.
            if (oJob.StripHtmlFromLabels)
                strLabel = GlobalMethods.StripHtml(strLabel);

            return strLabel;
        }
        #endregion

        #region Load and Save Methods
        /// <summary>
        /// Reads the version line and then the body in that version's layout. Versions 1 and 2 need
        /// the user's consent to convert; refusing throws a cancel exception. An unknown version
        /// throws with the stream's line.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            // The version line comes first, before any field.
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> fnReadVersion;
            // True by default, so every case except the current version asks for consent.
            bool bNeedsConversion = true;

            // Determine how to read this version
            switch (lVersion)
            {
                // Only the current layout is read without asking for conversion.
                case CurrentVersion:
                    fnReadVersion = ReadStudyFileCurrentVersion;
                    bNeedsConversion = false;
                    break;
                // Each older reader leaves the properties it does not read at their existing
                // values.
                case 2:
                    fnReadVersion = ReadStudyFileVersion2;
                    break;
                case 1:
                    fnReadVersion = ReadStudyFileVersion1;
                    break;
                default:
                    // The message includes the line position reported by the stream.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Older versions must be converted
            if (bNeedsConversion && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            // The reader fills this object's existing texts, skips and variables in place.
            fnReadVersion(oStudyFile);
        }

        /// <summary>
        /// The order written here must match ReadStudyFileCurrentVersion line for line. Adding,
        /// removing or reordering a field needs a new CurrentVersion and a reader for the old
        /// layout.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            // Booleans and integers are written one value per line.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            // The ten flags are written in the order the current reader expects.
            oStudyFile.Stream.WriteLine(CallJavaScript);
            oStudyFile.Stream.WriteLine(IncludeTotals);
            oStudyFile.Stream.WriteLine(RandomizeCols);
            oStudyFile.Stream.WriteLine(RandomizeRows);
            oStudyFile.Stream.WriteLine(RepeatColLabels);
            oStudyFile.Stream.WriteLine(RepeatRowLabels);
            oStudyFile.Stream.WriteLine(ShowColLabels);
            oStudyFile.Stream.WriteLine(ShowRowLabels);
            oStudyFile.Stream.WriteLine(UseAltColorsInColLabels);
            oStudyFile.Stream.WriteLine(UseAltColorsInRowLabels);
            // Enums are written as their integer values, so changing the numbers of enum members
            // changes the meaning of saved files.
            oStudyFile.Stream.WriteLine((int)AltColorDir);
            oStudyFile.Stream.WriteLine((int)ColLabelPos);
            oStudyFile.Stream.WriteLine((int)ColLabelVAlign);
            oStudyFile.Stream.WriteLine((int)JavaScriptCallOrder);
            oStudyFile.Stream.WriteLine((int)BodyAlign);
            oStudyFile.Stream.WriteLine((int)RowLabelPos);
            oStudyFile.Stream.WriteLine((int)RowLabelVAlign);
            oStudyFile.Stream.WriteLine((int)VariableDir);
            // Single-line strings use WriteLine, so these values are expected not to contain line
            // breaks.
            oStudyFile.Stream.WriteLine(CellPadding);
            oStudyFile.Stream.WriteLine(ColRepeatFrequency);
            oStudyFile.Stream.WriteLine(LabelsColWidth);
            oStudyFile.Stream.WriteLine(BodyBorder);
            oStudyFile.Stream.WriteLine(QuestWidth);
            oStudyFile.Stream.WriteLine(BodyWidth);
            oStudyFile.Stream.WriteLine(RowRepeatFrequency);

            // Save the texts, skips and variables
            ColLabelText.Save(oStudyFile);
            // Each text writes its own block, in the same order the readers load them.
            DiagLabelText.Save(oStudyFile);
            FooterText.Save(oStudyFile);
            GridFooterText.Save(oStudyFile);
            GridHeaderText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            RowLabelText.Save(oStudyFile);
            // Skips and variables are written after the texts and before the colours.
            m_oSkips.Save(oStudyFile);
            // Variables write their own count and content, so the reader learns their number from
            // the file.
            Variables.Save(oStudyFile);

            // The colours and list names come after the variables in the layout.
            oStudyFile.Stream.WriteLine(AltColor1);
            oStudyFile.Stream.WriteLine(AltColor2);
            oStudyFile.Stream.WriteLine(ColListName);
            // Multi-line values use text blocks, so embedded line breaks cannot shift the fields
            // that follow.
            oStudyFile.Stream.WriteTextBlock(HtmlHead);
            oStudyFile.Stream.WriteTextBlock(JavaScript);
            // Name is written near the end, after the script text blocks.
            oStudyFile.Stream.WriteLine(Name);
            oStudyFile.Stream.WriteLine(RowListName);
            oStudyFile.Stream.WriteTextBlock(TotalsLabel);
            // Print settings are last, which is the part that version 1 files do not have.
            QuestionPS.Save(oStudyFile);
        }

        /// <summary>
        /// Reads fields in exactly the order Save writes them.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Every field is assigned in Save's order; a mismatch shifts every field that follows.
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            IncludeTotals = oStudyFile.Stream.ReadLineBoolean();
            RandomizeCols = oStudyFile.Stream.ReadLineBoolean();
            RandomizeRows = oStudyFile.Stream.ReadLineBoolean();
            RepeatColLabels = oStudyFile.Stream.ReadLineBoolean();
            RepeatRowLabels = oStudyFile.Stream.ReadLineBoolean();
            ShowColLabels = oStudyFile.Stream.ReadLineBoolean();
            ShowRowLabels = oStudyFile.Stream.ReadLineBoolean();
            UseAltColorsInColLabels = oStudyFile.Stream.ReadLineBoolean();
            UseAltColorsInRowLabels = oStudyFile.Stream.ReadLineBoolean();
            // Integers are cast to the enum type without a range check.
            AltColorDir = (EGridDirection.Enum)oStudyFile.Stream.ReadLineInt32();
            ColLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            ColLabelVAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            BodyAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            RowLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            RowLabelVAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            VariableDir = (EGridDirection.Enum)oStudyFile.Stream.ReadLineInt32();
            // Layout strings are read one line each.
            CellPadding = oStudyFile.Stream.ReadLine();
            ColRepeatFrequency = oStudyFile.Stream.ReadLineInt32();
            LabelsColWidth = oStudyFile.Stream.ReadLine();
            BodyBorder = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            BodyWidth = oStudyFile.Stream.ReadLine();
            RowRepeatFrequency = oStudyFile.Stream.ReadLineInt32();

            // Load the texts, skips and variables
            ColLabelText.Load(oStudyFile);
            // Texts load in the same fixed order Save writes them.
            DiagLabelText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            GridFooterText.Load(oStudyFile);
            GridHeaderText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            RowLabelText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            // The variables load their own count, replacing what the collection held.
            Variables.Load(oStudyFile);

            // AltColor1 and AltColor2 are read here in the current layout only.
            AltColor1 = oStudyFile.Stream.ReadLine();
            AltColor2 = oStudyFile.Stream.ReadLine();
            ColListName = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            RowListName = oStudyFile.Stream.ReadLine();
            TotalsLabel = oStudyFile.Stream.ReadTextBlock();
            // Print settings exist only in version 2 and later.
            QuestionPS.Load(oStudyFile);
        }

        /// <summary>
        /// The version 1 layout has extra discarded fields, keeps only some alignments and widths,
        /// and has no print settings, so those keep their constructor defaults.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Version 1 has the same structure as the current layout, with placeholders where
            // later fields now sit.
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            // This discarded flag sits between CallJavaScript and IncludeTotals.
            oStudyFile.Stream.ReadLineBoolean(); // No longer used
            IncludeTotals = oStudyFile.Stream.ReadLineBoolean();
            RandomizeCols = oStudyFile.Stream.ReadLineBoolean();
            RandomizeRows = oStudyFile.Stream.ReadLineBoolean();
            RepeatColLabels = oStudyFile.Stream.ReadLineBoolean();
            RepeatRowLabels = oStudyFile.Stream.ReadLineBoolean();
            ShowColLabels = oStudyFile.Stream.ReadLineBoolean();
            ShowRowLabels = oStudyFile.Stream.ReadLineBoolean();
            UseAltColorsInColLabels = oStudyFile.Stream.ReadLineBoolean();
            UseAltColorsInRowLabels = oStudyFile.Stream.ReadLineBoolean();
            AltColorDir = (EGridDirection.Enum)oStudyFile.Stream.ReadLineInt32();
            ColLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            // This slot is where ColLabelVAlign sits in the current layout; the old value is read
            // and dropped.
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            RowLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            VariableDir = (EGridDirection.Enum)oStudyFile.Stream.ReadLineInt32();
            // Two dropped integers come before ColRepeatFrequency here, where the current layout
            // has CellPadding.
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            // ColRepeatFrequency is at the same place as in the current layout.
            ColRepeatFrequency = oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            RowRepeatFrequency = oStudyFile.Stream.ReadLineInt32();

            // Load the texts, skips and variables
            ColLabelText.Load(oStudyFile);
            DiagLabelText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            GridFooterText.Load(oStudyFile);
            GridHeaderText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            RowLabelText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            Variables.Load(oStudyFile);

            // The three dropped lines sit where the current layout has AltColor1 and AltColor2, so
            // both colours are not set from version 1 files.
            oStudyFile.Stream.ReadLine(); // No longer used
            oStudyFile.Stream.ReadLine(); // No longer used
            oStudyFile.Stream.ReadLine(); // No longer used
            // From ColListName onward the layout matches the current one.
            ColListName = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            RowListName = oStudyFile.Stream.ReadLine();
            TotalsLabel = oStudyFile.Stream.ReadTextBlock();
        }

        /// <summary>
        /// The same layout as version 1, except that the print settings follow at the end.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            // Reads field for field like ReadStudyFileVersion1; only the last step differs.
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineBoolean(); // No longer used
            IncludeTotals = oStudyFile.Stream.ReadLineBoolean();
            RandomizeCols = oStudyFile.Stream.ReadLineBoolean();
            RandomizeRows = oStudyFile.Stream.ReadLineBoolean();
            RepeatColLabels = oStudyFile.Stream.ReadLineBoolean();
            RepeatRowLabels = oStudyFile.Stream.ReadLineBoolean();
            ShowColLabels = oStudyFile.Stream.ReadLineBoolean();
            ShowRowLabels = oStudyFile.Stream.ReadLineBoolean();
            UseAltColorsInColLabels = oStudyFile.Stream.ReadLineBoolean();
            UseAltColorsInRowLabels = oStudyFile.Stream.ReadLineBoolean();
            AltColorDir = (EGridDirection.Enum)oStudyFile.Stream.ReadLineInt32();
            ColLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            RowLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            VariableDir = (EGridDirection.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            ColRepeatFrequency = oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            oStudyFile.Stream.ReadLineInt32(); // No longer used
            RowRepeatFrequency = oStudyFile.Stream.ReadLineInt32();

            // Load the texts, skips and variables
            ColLabelText.Load(oStudyFile);
            DiagLabelText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            GridFooterText.Load(oStudyFile);
            GridHeaderText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            RowLabelText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            Variables.Load(oStudyFile);

            oStudyFile.Stream.ReadLine(); // No longer used
            oStudyFile.Stream.ReadLine(); // No longer used
            oStudyFile.Stream.ReadLine(); // No longer used
            ColListName = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            RowListName = oStudyFile.Stream.ReadLine();
            TotalsLabel = oStudyFile.Stream.ReadTextBlock();
            // This is the only line version 1 lacks.
            QuestionPS.Load(oStudyFile);
        }
        #endregion

        #region StudyVerify Method
        /// <summary>
        /// Reports errors for a missing row or column list. Outside preview, page 1 cannot use
        /// constructed lists or randomized predefined lists. The cells are checked against the size
        /// of the list opposite VariableDir.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage,
            CVerifyResultCollection oResults)
        {
            // Both types start as PREDEFINED, which is the value passed on to the variables when a
            // list cannot be found.
            EListType.Enum enumRowListType = EListType.Enum.PREDEFINED;
            EListType.Enum enumColListType = EListType.Enum.PREDEFINED;
            // Every message starts with the question name, and each part adds its own label after
            // it.
            string strPrefix = "Question '" + Name + "' - ";

            // Verify the texts
            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            // Each text checks its own script and adds its results with its part label.
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
            GridHeaderText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Grid Header - ");
            GridFooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Grid Footer - ");
            DiagLabelText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Corner Label - ");
            // TotalsLabel is checked only while totals are on, matching when GetQstObject emits
            // it.
            if (IncludeTotals)
                ScriptMethods.VerifyScriptInText(TotalsLabel, oSymbolTables, oResults, strPrefix + "Totals Column Label - ");

            // Verify the row list
            CPredefinedList oRowPList = null;
            // The study's own list manager is used, not the global one the other methods use.
            CListManager oListMgr = oStudy.ListManager;
            // GetListByName finds the row list itself; the parent is fetched only to count cells.
            IList oList = oListMgr.GetListByName(RowListName);
            if (oList != null)
            {
                enumRowListType = oList.ListType;
                // Empty-list and page 1 checks are skipped in preview mode.
                if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
                {
                    CListManager.CheckEmptyQuestionList(oList, Name, oResults);
                    // && binds tighter than ||, so the error applies to any constructed list or to
                    // a predefined list that is randomized.
                    if (lPage == 1 && (enumRowListType == EListType.Enum.CONSTRUCTED ||
                        enumRowListType == EListType.Enum.PREDEFINED && RandomizeRows))
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strPrefix +
                            "Grid Rows - Questions on the first page may not use either constructed lists or randomized predefined lists." });
                    }
                }
                // The parent list is the one whose count is used as the cell count below.
                oRowPList = oListMgr.GetParentListByName(RowListName);
            }
            else
            {
                // A missing list is reported as a level 2 error with the "Grid Rows" label.
                oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strPrefix + "Grid Rows - A list must be specified." });
            }

            // Verify the column list
            CPredefinedList oColPList = null;
            // The column list goes through the same checks, with RandomizeCols.
            oList = oListMgr.GetListByName(ColListName);
            if (oList != null)
            {
                enumColListType = oList.ListType;
                if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
                {
                    CListManager.CheckEmptyQuestionList(oList, Name, oResults);
                    if (lPage == 1 && (enumColListType == EListType.Enum.CONSTRUCTED ||
                        enumColListType == EListType.Enum.PREDEFINED && RandomizeCols))
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strPrefix +
                            "Grid Columns - Questions on the first page may not use either constructed lists or randomized predefined lists." });
                    }
                }
                oColPList = oListMgr.GetParentListByName(ColListName);
            }
            else
            {
                oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strPrefix + "Grid Columns - A list must be specified." });
            }

            // Verify the variables
            int lNumSubVariables = 0;
            // With ROWS the column list supplies the cells, so its type and parent count are
            // passed to the variables.
            if (VariableDir == EGridDirection.Enum.ROWS)
            {
                if (oColPList != null)
                    lNumSubVariables = oColPList.Count;
                Variables.StudyVerify(oStudy, oSymbolTables, lPage, oResults, VariableDir, enumColListType,
                    lNumSubVariables, strPrefix + "Grid Rows - ");
            }
            else
            {
                // With COLS the row list supplies the cells.
                if (oRowPList != null)
                    lNumSubVariables = oRowPList.Count;
                Variables.StudyVerify(oStudy, oSymbolTables, lPage, oResults, VariableDir, enumRowListType,
                    lNumSubVariables, strPrefix + "Grid Columns - ");
            }

            // Verify the scripts
            ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, strPrefix + "HTML <head> Tag - ");
            // HtmlHead is always checked, but the JavaScript only while CallJavaScript is set.
            if (CallJavaScript)
                ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, strPrefix + "JavaScript - ");

            // Verify the skips
            m_oSkips.SetSkipsFrom(Name);
            // SetSkipsFrom is called first because the field is used here, not the Skips getter.
            m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strPrefix);
        }
        #endregion

        #region Clone Methods

        /// <summary>
        /// Explicit interface member returning the typed clone as IQuestion.
        /// </summary>
        IQuestion IQuestion.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Text, skip, variable and print-setting objects are cloned, so the copy shares none of
        /// them with this question.
        /// </summary>
        public override CGridQuestion Clone()
        {
            // Starts from the constructor defaults; any property not copied below keeps its
            // default value in the copy.
            CGridQuestion oGridQuestion = new CGridQuestion();
            oGridQuestion.AltColor1 = this.AltColor1;
            oGridQuestion.AltColor2 = this.AltColor2;
            oGridQuestion.AltColorDir = this.AltColorDir;
            oGridQuestion.BodyAlign = this.BodyAlign;
            oGridQuestion.BodyWidth = this.BodyWidth;
            oGridQuestion.CallJavaScript = this.CallJavaScript;
            oGridQuestion.CellPadding = this.CellPadding;
            oGridQuestion.ColLabelPos = this.ColLabelPos;
            oGridQuestion.ColLabelText = this.ColLabelText.Clone();
            oGridQuestion.ColLabelVAlign = this.ColLabelVAlign;
            oGridQuestion.ColListName = this.ColListName;
            oGridQuestion.ColRepeatFrequency = this.ColRepeatFrequency;
            oGridQuestion.DiagLabelText = this.DiagLabelText.Clone();
            oGridQuestion.FooterText = this.FooterText.Clone();
            oGridQuestion.GridFooterText = this.GridFooterText.Clone();
            oGridQuestion.GridHeaderText = this.GridHeaderText.Clone();
            oGridQuestion.Header1Text = this.Header1Text.Clone();
            oGridQuestion.Header2Text = this.Header2Text.Clone();
            oGridQuestion.HtmlHead = this.HtmlHead;
            oGridQuestion.IncludeTotals = this.IncludeTotals;
            oGridQuestion.JavaScript = this.JavaScript;
            oGridQuestion.JavaScriptCallOrder = this.JavaScriptCallOrder;
            oGridQuestion.LabelsColWidth = this.LabelsColWidth;
            oGridQuestion.Name = this.Name;
            oGridQuestion.BodyBorder = this.BodyBorder;
            oGridQuestion.QuestWidth = this.QuestWidth;
            oGridQuestion.RandomizeCols = this.RandomizeCols;
            oGridQuestion.RandomizeRows = this.RandomizeRows;
            oGridQuestion.RepeatColLabels = this.RepeatColLabels;
            oGridQuestion.RepeatRowLabels = this.RepeatRowLabels;
            oGridQuestion.RowLabelPos = this.RowLabelPos;
            oGridQuestion.RowLabelText = this.RowLabelText.Clone();
            oGridQuestion.RowLabelVAlign = this.RowLabelVAlign;
            oGridQuestion.RowListName = this.RowListName;
            oGridQuestion.RowRepeatFrequency = this.RowRepeatFrequency;
            oGridQuestion.ShowColLabels = this.ShowColLabels;
            oGridQuestion.ShowRowLabels = this.ShowRowLabels;
            // The cloned skips are assigned through the setter, so their "from" question is
            // refreshed when the copy's Skips is next read.
            oGridQuestion.Skips = this.m_oSkips.Clone();
            oGridQuestion.TotalsLabel = this.TotalsLabel;
            oGridQuestion.UseAltColorsInColLabels = this.UseAltColorsInColLabels;
            oGridQuestion.UseAltColorsInRowLabels = this.UseAltColorsInRowLabels;
            oGridQuestion.VariableDir = this.VariableDir;
            // The variables are cloned so that list events on the copy do not change this
            // question.
            oGridQuestion.Variables = this.Variables.Clone();
            // The print settings are cloned as well, so checking the copy in the print tree does
            // not change the original.
            oGridQuestion.QuestionPS = this.QuestionPS.Clone();
            return oGridQuestion;
        }
        #endregion

        #region PreparePreviewStudy Methods
        /// <summary>
        /// Forwards to the public method, so both calls change this question itself.
        /// </summary>
        void IQuestion.PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            PreparePreviewStudy(oOrigStudy, oPreviewStudy);
        }

        /// <summary>
        /// Changes this object, not a copy. It turns off custom JavaScript, copies missing row and
        /// column lists from the original study, and removes all skips for preview.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            // The preview never runs custom JavaScript.
            this.CallJavaScript = false;

            // Copy the lists into the preview study if they're missing there
            if (oPreviewStudy.ListManager.GetListByName(this.RowListName) == null)
            {
                // A list that exists in the preview study is left alone; one missing from both
                // studies stays missing.
                IList oRowList = oOrigStudy.ListManager.GetListByName(this.RowListName);
                if (oRowList != null)
                    oPreviewStudy.ListManager.Add(oRowList.Clone());
            }
            // The column list is copied the same way, checked independently of the row list.
            if (oPreviewStudy.ListManager.GetListByName(this.ColListName) == null)
            {
                IList oColList = oOrigStudy.ListManager.GetListByName(this.ColListName);
                if (oColList != null)
                    oPreviewStudy.ListManager.Add(oColList.Clone());
            }

            // Cascade to the selects
            this.Variables.PreparePreviewStudy(oOrigStudy, oPreviewStudy);

            // Skips are cleared through the getter, so SetSkipsFrom runs just before RemoveAll.
            this.Skips.RemoveAll();
        }
        /// <summary>
        /// A test study is prepared exactly like a preview study.
        /// </summary>
        public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
        {
            PreparePreviewStudy(oOrigStudy, oTestStudy);
        }
        #endregion

        #region Load and Save Language Methods
        /// <summary>
        /// Translation keys are "&lt;prefix&gt;&lt;Name&gt;_&lt;part&gt;". They must match
        /// SaveToLangFile. Row, column and totals labels are read only when the same flags that
        /// controlled export are set.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile,
            Dictionary<string, string> dictUnusedTransIds,
            IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // The parameter is rebuilt locally, so keys read like "<prefix>Q_Header1" for a
            // question named "Q".
            strPrefix = strPrefix + Name + "_";
            // The readable prefix labels each import message with the question name.
            strHrPrefix = strHrPrefix + "Question '" + Name + "' - ";

            // Import the text
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1",
                Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            // Each import receives the key, the current text, a readable label and the unused-ID
            // table, and stores the value it returns.
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2",
                Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer",
                FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            DiagLabelText.Text = GlobalMethods.ImportLanguage(strPrefix + "DiagLabel",
                DiagLabelText.Text, strHrPrefix + "Corner Label Text - ", oLangFile, dictUnusedTransIds, oCallback);
            GridHeaderText.Text = GlobalMethods.ImportLanguage(strPrefix + "GridHeader",
                GridHeaderText.Text, strHrPrefix + "Grid Header - ", oLangFile, dictUnusedTransIds, oCallback);
            GridFooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "GridFooter",
                GridFooterText.Text, strHrPrefix + "Grid Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            // HTML head and JavaScript are imported as plain strings, not formatted texts.
            HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead",
                HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);
            JavaScript = GlobalMethods.ImportLanguage(strPrefix + "Javascript",
                JavaScript, strHrPrefix + "Javascript - ", oLangFile, dictUnusedTransIds, oCallback);
            // The flags are read at import time, so changing ShowRowLabels, ShowColLabels or
            // IncludeTotals after export changes which keys are looked up.
            if (this.ShowRowLabels)
                RowLabelText.Text = GlobalMethods.ImportLanguage(strPrefix + "RowLabel",
                    RowLabelText.Text, strHrPrefix + "Row Label - ", oLangFile, dictUnusedTransIds, oCallback);
            if (this.ShowColLabels)
                ColLabelText.Text = GlobalMethods.ImportLanguage(strPrefix + "ColLabel",
                    ColLabelText.Text, strHrPrefix + "Column Label - ", oLangFile, dictUnusedTransIds, oCallback);
            if (this.IncludeTotals)
                TotalsLabel = GlobalMethods.ImportLanguage(strPrefix + "Totals",
                    TotalsLabel, strHrPrefix + "Totals - ", oLangFile, dictUnusedTransIds, oCallback);
            // Variables are visited by position, with one-based keys.
            for (int i = 0; i <= Variables.Count - 1; i++)
            {
                // Variable keys are one-based, like "Variable_InputLabel_1", and follow the
                // variable order, so reordering variables between export and import mismatches the
                // translations.
                Variables[i].InputLabel = GlobalMethods.ImportLanguage(strPrefix + "Variable_InputLabel_" + (i + 1),
                    Variables[i].InputLabel, strHrPrefix + "Variable Input Label - ", oLangFile, dictUnusedTransIds, oCallback);
                // The error text uses a parallel key, "Variable_Error_<n>".
                Variables[i].ErrorString = GlobalMethods.ImportLanguage(strPrefix + "Variable_Error_" + (i + 1),
                    Variables[i].ErrorString, strHrPrefix + "Variable Error - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }
        /// <summary>
        /// Writes the keys that LoadFromLangFile reads, in the same order and under the same flags.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback,
            string strPrefix)
        {
            // The local prefix adds the question name and an underscore, as in LoadFromLangFile.
            strPrefix = strPrefix + Name + "_";
            // The progress message gives the question name and type only.
            oCallback.SendMessage("Exporting " + Name + " " + EQuestionType.EnumToString(EQuestionType.Enum.GRID) + " text");

            // Export the text
            oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
            // Every text is written, even when empty.
            oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "DiagLabel", DiagLabelText.Text);
            oLangFile.AddTransUnit(strPrefix + "GridHeader", GridHeaderText.Text);
            oLangFile.AddTransUnit(strPrefix + "GridFooter", GridFooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
            oLangFile.AddTransUnit(strPrefix + "Javascript", JavaScript);
            // Row and column labels are written only while their labels are shown, and the totals
            // label only while totals are on.
            if (this.ShowRowLabels)
                oLangFile.AddTransUnit(strPrefix + "RowLabel", RowLabelText.Text);
            if (this.ShowColLabels)
                oLangFile.AddTransUnit(strPrefix + "ColLabel", ColLabelText.Text);
            if (this.IncludeTotals)
                oLangFile.AddTransUnit(strPrefix + "Totals", TotalsLabel);
            // One input label and one error text are written per variable, numbered from 1.
            for (int i = 0; i < Variables.Count; i++)
            {
                oLangFile.AddTransUnit(strPrefix + "Variable_InputLabel_" + (i + 1), Variables[i].InputLabel);
                oLangFile.AddTransUnit(strPrefix + "Variable_Error_" + (i + 1), Variables[i].ErrorString);
            }
        }
        #endregion

        #region Private Methods
        #region IsListUsed Method
        /// <summary>
        /// True when the name is the row list, the column list, or the combo list of a ranking or
        /// select variable, or is the parent of one of them. Direct names match without regard to
        /// case, but parent names must match exactly.
        /// </summary>
        private bool IsListUsed(string strListName)
        {
            // oList is reused for each parent lookup below.
            CPredefinedList oList;
            // The global list manager is used, so the answer reflects the lists currently loaded.
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            // The result only ever changes from false to true in the variable loop, so one match
            // anywhere is enough.
            bool bListIsUsed = false;

            // See if we're using the list
            if (RowListName != "")
            {
                // A direct name match is tested first; the parent lookup runs only when the names
                // differ.
                if (string.Compare(RowListName, strListName, StringComparison.OrdinalIgnoreCase) == 0)
                    bListIsUsed = true;
                else
                {
                    // This assignment can also set false, which is why the column check below
                    // first tests the flag.
                    oList = oListMgr.GetParentListByName(RowListName);
                    bListIsUsed = oList == null ? false :
                                    oList.Name == strListName;
                }
            }
            // The column list is checked only if the row list did not match, so a row match is not
            // overwritten with false.
            if (bListIsUsed == false && ColListName != "")
            {
                if (string.Compare(ColListName, strListName, StringComparison.OrdinalIgnoreCase) == 0)
                    bListIsUsed = true;
                else
                {
                    oList = oListMgr.GetParentListByName(ColListName);
                    bListIsUsed = oList == null ? false :
                                    oList.Name == strListName;
                }
            }

            // See if a variable is using the list
            for (int lVarIdx = 0; lVarIdx < Variables.Count; lVarIdx++)
            {
                // The loop continues after a match, but later variables cannot clear the flag.
                switch (Variables[lVarIdx].VariableType)
                {
                    case EGridVariableType.Enum.RANKING:
                        {
                            CGridVarRanking oVariable = (CGridVarRanking)Variables[lVarIdx];
                            // Only combo rankings and combo selects with a list name can match.
                            if (oVariable.RankType == ERankingType.Enum.COMBO && oVariable.ComboList != "")
                            {
                                if (string.Compare(oVariable.ComboList, strListName, StringComparison.OrdinalIgnoreCase) == 0)
                                    bListIsUsed = true;
                                else
                                {
                                    oList = oListMgr.GetParentListByName(oVariable.ComboList);
                                    if (oList != null && oList.Name == strListName)
                                        bListIsUsed = true;
                                }
                            }
                        }
                        break;
                    case EGridVariableType.Enum.SELECT:
                        {
                            CGridVarSelect oVariable = (CGridVarSelect)Variables[lVarIdx];
                            if (oVariable.SelectType == ESelectQuestionType.Enum.COMBO && oVariable.ComboList != "")
                            {
                                if (string.Compare(oVariable.ComboList, strListName, StringComparison.OrdinalIgnoreCase) == 0)
                                    bListIsUsed = true;
                                else
                                {
                                    oList = oListMgr.GetParentListByName(oVariable.ComboList);
                                    if (oList != null && oList.Name == strListName)
                                        bListIsUsed = true;
                                }
                            }
                        }
                        break;
                }
            }

            // Return the results
            return bListIsUsed;
        }
        #endregion

        #region GetColSettingsQstObject Method
        /// <summary>
        /// Column line settings. Frequency is written only for top labels with repeat turned on.
        /// The per-variable "cols" block is written only when VariableDir is COLS.
        /// </summary>
        private IQstItem GetColSettingsQstObject(CSymbolTables oSymbolTables)
        {
            // Builds the column LineSettings object; GetRowSettingsQstObject builds the row object
            // the same way.
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            CQstObject oQstObject = new CQstObject();
            oQstObject.QstType = "LineSettings";

            // Add properties
            oQstObject.AddItem("position",
                oQstItemFactory.GetNewString(EAlign.EnumToString(ColLabelPos).ToLower()));
            // Worked example: ColLabelPos TOP, RepeatColLabels set and ColRepeatFrequency 5 add
            // "frequency" 5; any other position leaves it out.
            if (ColLabelPos == EAlign.Enum.TOP && RepeatColLabels)
                oQstObject.AddItem("frequency", oQstItemFactory.GetNewLong(ColRepeatFrequency));
            // Only a predefined column list gets the randomize flag; a constructed list is not
            // flagged.
            if (RandomizeCols)
            {
                CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                // The column list is looked up with no null check, so randomizing with an unset or
                // missing list throws.
                if (oListMgr.GetListByName(ColListName).ListType == EListType.Enum.PREDEFINED)
                    oQstObject.AddItem("rand_resp_opts", oQstItemFactory.GetNewLong(1));
            }
            // Flags are written as 1 when on and left out when off.
            if (UseAltColorsInColLabels)
                oQstObject.AddItem("back_color", oQstItemFactory.GetNewLong(1));
            // The label alignment is written only when it is not DEFAULT.
            if (ColLabelVAlign != EAlign.Enum.DEFAULT)
                oQstObject.AddItem("label_valign", oQstItemFactory.GetNewString(EAlign.EnumToString(ColLabelVAlign).ToLower()));
            if (ShowColLabels)
                oQstObject.AddItem("has_labels", oQstItemFactory.GetNewLong(1));
            // The formatting entry is always present.
            oQstObject.AddItem("formatting", ColLabelText.GetQstObjectFormat(oSymbolTables));
            // The per-variable settings go on the line along which the variables run, so with COLS
            // they sit under the column settings.
            if (VariableDir == EGridDirection.Enum.COLS)
            {
                oQstObject.AddItem("cols", GetVariableSettingsQstObject(oSymbolTables));
            }

            // Return the column settings object
            return oQstObject;
        }
        #endregion

        #region GetRowSettingsQstObject Method
        /// <summary>
        /// Row counterpart of GetColSettingsQstObject, using the row properties, LEFT as the
        /// position that allows a frequency, and "rows" for the variable block.
        /// </summary>
        private IQstItem GetRowSettingsQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            CQstObject oQstObject = new CQstObject();
            oQstObject.QstType = "LineSettings";

            // Add properties
            oQstObject.AddItem("position",
                oQstItemFactory.GetNewString(EAlign.EnumToString(RowLabelPos).ToLower()));
            // Only LEFT with repeat on adds the frequency.
            if (RowLabelPos == EAlign.Enum.LEFT && RepeatRowLabels)
                oQstObject.AddItem("frequency", oQstItemFactory.GetNewLong(RowRepeatFrequency));
            // Only a predefined row list gets the randomize flag.
            if (RandomizeRows)
            {
                CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                // The row list is looked up with no null check, as for columns.
                if (oListMgr.GetListByName(RowListName).ListType == EListType.Enum.PREDEFINED)
                    oQstObject.AddItem("rand_resp_opts", oQstItemFactory.GetNewLong(1));
            }
            if (UseAltColorsInRowLabels)
                oQstObject.AddItem("back_color", oQstItemFactory.GetNewLong(1));
            if (RowLabelVAlign != EAlign.Enum.DEFAULT)
                oQstObject.AddItem("label_valign", oQstItemFactory.GetNewString(EAlign.EnumToString(RowLabelVAlign).ToLower()));
            if (ShowRowLabels)
                oQstObject.AddItem("has_labels", oQstItemFactory.GetNewLong(1));
            oQstObject.AddItem("formatting", RowLabelText.GetQstObjectFormat(oSymbolTables));
            if (VariableDir == EGridDirection.Enum.ROWS)
            {
                oQstObject.AddItem("rows", GetVariableSettingsQstObject(oSymbolTables));
            }

            // Return the row settings object
            return oQstObject;
        }
        #endregion

        #region GetVariableSettingsQstObject Method
        /// <summary>
        /// Gives one "Line" object per variable, in variable order, so the script can match them to
        /// positions.
        /// </summary>
        private IQstItem GetVariableSettingsQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            // The result is a list of objects, not a single object.
            CQstItemList oQstItemList = new CQstItemList();

            // A variable with all settings at default still gives an empty Line object, which
            // keeps the positions aligned.
            for (int lVarIdx = 0; lVarIdx < Variables.Count; lVarIdx++)
            {
                IGridVariable oVariable = Variables[lVarIdx];
                CQstObject oQstObject = new CQstObject();
                // Each entry is typed "Line" for the page script.
                oQstObject.QstType = "Line";

                // Add the properties
                if (oVariable.InputLabelPos != EAlign.Enum.DEFAULT)
                    oQstObject.AddItem("cell_label_pos", oQstItemFactory.GetNewString(
                        EAlign.EnumToString(oVariable.InputLabelPos).ToLower()));
                if (oVariable.CellTextAlign != EAlign.Enum.DEFAULT)
                    oQstObject.AddItem("cell_text_align", oQstItemFactory.GetNewString(
                        EAlign.EnumToString(oVariable.CellTextAlign).ToLower()));
                if (oVariable.CellTextVAlign != EAlign.Enum.DEFAULT)
                    oQstObject.AddItem("cell_text_valign", oQstItemFactory.GetNewString(
                        EAlign.EnumToString(oVariable.CellTextVAlign).ToLower()));
                // The cell label is expanded with the symbol tables before it is stored.
                if (oVariable.InputLabel != "")
                    oQstObject.AddItem("cell_label", oQstItemFactory.GetNewString(
                        ScriptMethods.ESTEP(oVariable.InputLabel, oSymbolTables)));
                // The object is added even when it has no items.
                oQstItemList.AddItem(oQstObject);
            }

            // An empty Variables collection gives an empty list.
            return oQstItemList;
        }
        #endregion

        #region HandleAddListItems Method
        /// <summary>
        /// Keeps one variable per item of the list that the variables follow, when another question
        /// inserts items into it. Each new slot copies a neighbour's settings.
        /// </summary>
        private void HandleAddListItems(string strQuestionName, string strListName,
            int lInsertIdx, int lNumItems)
        {
            // Inserts made by this question itself are ignored.
            if (string.Compare(strQuestionName, Name, StringComparison.OrdinalIgnoreCase) == 0)
            // This is us triggering the message
            {
                return;
            }

            // Determine if this operation affects our properties
            CPredefinedList oList;
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            // Any direction other than ROWS uses the column list.
            switch (VariableDir)
            {
                case EGridDirection.Enum.ROWS:
                    // The variables follow the list named along VariableDir, compared through its
                    // parent list. Changes to a derived list only count when they arrive under the
                    // parent's name.
                    oList = oListMgr.GetParentListByName(RowListName);
                    break;
                default:
                    oList = oListMgr.GetParentListByName(ColListName);
                    break;
            }
            // Worked example: 3 variables, inserting 2 items at index 1. The first pass inserts a
            // clone of index 1 at 1, and the second a clone of the new index 2 at 2, so both copy
            // the old second variable. Inserting 2 at index 3 clones the last variable each time.
            if (oList != null &&
                string.Compare(strListName, oList.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Add the number of items back
                for (int i = 0; i < lNumItems; i++)
                {
                    // An empty grid gets a default select variable, because there is no neighbour
                    // to copy from.
                    if (Variables.Count == 0)
                    {
                        // Add appends, ignoring the insert index; later passes then copy this
                        // default variable.
                        Variables.Add(new CGridVarSelect());
                    }
                    else if (lInsertIdx + i == Variables.Count)
                    {
                        // Appending at the end copies the variable just before the slot, because
                        // there is none after it.
                        Variables.Insert(Variables[lInsertIdx + i - 1].Clone(), lInsertIdx + i);
                    }
                    else
                    {
                        // Otherwise the new slot copies the variable that currently sits at that
                        // index.
                        Variables.Insert(Variables[lInsertIdx + i].Clone(), lInsertIdx + i);
                    }

                }
            }
        }
        #endregion

        #region HandleChangeParentList Method
        /// <summary>
        /// Makes the variable count equal the size of the new parent list. Missing variables are
        /// cloned from the last one, and extra ones are trimmed from the end.
        /// </summary>
        private void HandleChangeParentList(string strCListName, string strNewPListName)
        {
            // Only the list along VariableDir affects the variable count.
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

            // Check to see if our corresponding list has a changed parent.
            if ((string.Compare(strCListName, RowListName, StringComparison.OrdinalIgnoreCase) == 0 && VariableDir == EGridDirection.Enum.ROWS) ||
                (string.Compare(strCListName, ColListName, StringComparison.OrdinalIgnoreCase) == 0 && VariableDir == EGridDirection.Enum.COLS))
            {
                // A new parent name that does not resolve leaves Variables unchanged.
                CPredefinedList oPList = oListMgr.GetParentListByName(strNewPListName);
                if (oPList != null)
                {
                    // Adjust for the number of columns/rows we have.
                    if (Variables.Count < oPList.Count)
                    {
                        for (int i = Variables.Count; i < oPList.Count; i++)
                        {
                            // Worked example: 2 variables and a new parent of 4 items clone index
                            // 1 into index 2, then index 2 into index 3.
                            Variables.Add(Variables.Count == 0 ? new CGridVarSelect() : Variables[i - 1].Clone());
                        }
                    }
                    else if (Variables.Count > oPList.Count)
                    {
                        // Removing from the back keeps the lower indexes valid during the loop.
                        for (int i = Variables.Count - 1; i >= oPList.Count; i--)
                        {
                            // Extra variables are removed from the end, whatever items the old
                            // parent had.
                            Variables.Remove(i);
                        }
                    }
                }
            }

        }
        #endregion

        #region HandleConvertCustomJavaScriptVerify Method
        /// <summary>
        /// Adds a conversion note only; the grid is not changed.
        /// </summary>
        private void HandleConvertCustomJavaScriptVerify(CStudyFile oStudyFile)
        {
            // The note depends only on the script text being non-empty, not on CallJavaScript.
            if (JavaScript != "")
            {
                string strMsg = string.Format(StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY, this.Name);
                oStudyFile.AddConversionNote(strMsg);
            }
        }
        #endregion

        #region HandleDeleteListItems Method
        /// <summary>
        /// varArgs holds the question name, the list name and the deleted item indexes.
        /// </summary>
        private void HandleDeleteListItems(object[] varArgs)
        {
            // Ignore this message if this is us triggering it
            string strQuestionName = Convert.ToString(varArgs[0]);
            if (string.Compare(strQuestionName, Name, StringComparison.OrdinalIgnoreCase) == 0)
                return;

            // Determine if this operation affects our properties
            CPredefinedList oList;
            // The list name is compared with the parent of the list along VariableDir, without
            // regard to case.
            string strListName = Convert.ToString(varArgs[1]);
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            switch (VariableDir)
            {
                case EGridDirection.Enum.ROWS:
                    oList = oListMgr.GetParentListByName(RowListName);
                    break;
                default:
                    oList = oListMgr.GetParentListByName(ColListName);
                    break;
            }
            if (oList != null &&
                string.Compare(strListName, oList.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Indexes are removed from last to first, so they must be in ascending order. For
                // example, [1, 3] removes 3 and then 1, and index 1 still names the right
                // variable.
                IList<int> lstDeletedIndexes = (IList<int>)varArgs[2];

                // Remove the items
                for (int i = lstDeletedIndexes.Count - 1; i >= 0; i--)
                {
                    // Each index must be valid in Variables; nothing here checks the range.
                    Variables.Remove(lstDeletedIndexes[i]);
                }
            }
        }
        #endregion

        #region HandleDeleteList Method
        /// <summary>
        /// Clears names without changing Variables, so the variables stay at their old count after
        /// the list is gone.
        /// </summary>
        private void HandleDeleteList(string strListName)
        {
            // See if it matches our list
            if (string.Compare(strListName, RowListName, StringComparison.OrdinalIgnoreCase) == 0)
                RowListName = "";
            if (string.Compare(strListName, ColListName, StringComparison.OrdinalIgnoreCase) == 0)
                ColListName = "";

            // Now check our variables
            for (int i = 0; i < Variables.Count; i++)
            {
                // Combo list names are cleared for every ranking and select variable, whatever
                // their rank or select type.
                switch (Variables[i].VariableType)
                {
                    case EGridVariableType.Enum.RANKING:
                        {
                            CGridVarRanking oVariable = (CGridVarRanking)Variables[i];
                            // A cleared name is an empty string, which IsListUsed and GetListName
                            // treat as no list.
                            if (string.Compare(oVariable.ComboList, strListName, StringComparison.OrdinalIgnoreCase) == 0)
                                oVariable.ComboList = "";
                        }
                        break;
                    case EGridVariableType.Enum.SELECT:
                        {
                            CGridVarSelect oVariable = (CGridVarSelect)Variables[i];
                            if (string.Compare(oVariable.ComboList, strListName, StringComparison.OrdinalIgnoreCase) == 0)
                                oVariable.ComboList = "";
                        }
                        break;
                }
            }
        }
        #endregion

        #region HandleMoveListItemsDown Method
        /// <summary>
        /// Same filtering as the delete handler; only the loop order differs.
        /// </summary>
        private void HandleMoveListItemsDown(object[] varArgs)
        {
            // Ignore this message if this is us triggering it
            string strQuestionName = Convert.ToString(varArgs[0]);
            if (string.Compare(strQuestionName, Name, StringComparison.OrdinalIgnoreCase) == 0)
                return;

            // Determine if this operation affects our properties
            CPredefinedList oList;
            string strListName = Convert.ToString(varArgs[1]);
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            switch (VariableDir)
            {
                case EGridDirection.Enum.ROWS:
                    oList = oListMgr.GetParentListByName(RowListName);
                    break;
                default:
                    oList = oListMgr.GetParentListByName(ColListName);
                    break;
            }
            if (oList != null &&
                string.Compare(strListName, oList.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The indexes are the positions in the list before the move.
                IList<int> lstMovedIndexes = (IList<int>)varArgs[2];

                // Move the items
                for (int i = lstMovedIndexes.Count - 1; i >= 0; i--)
                {
                    // Down moves run from the last index to the first; for [1, 2] index 2 is moved
                    // before index 1.
                    Variables.MoveDown(lstMovedIndexes[i]);
                }
            }
        }
        #endregion

        #region HandleMoveListItemsUp Method
        /// <summary>
        /// Mirror of HandleMoveListItemsDown.
        /// </summary>
        private void HandleMoveListItemsUp(object[] varArgs)
        {
            // Ignore this message if this is us triggering it
            string strQuestionName = Convert.ToString(varArgs[0]);
            if (string.Compare(strQuestionName, Name, StringComparison.OrdinalIgnoreCase) == 0)
                return;

            // Determine if this operation affects our properties
            CPredefinedList oList;
            string strListName = Convert.ToString(varArgs[1]);
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            switch (VariableDir)
            {
                case EGridDirection.Enum.ROWS:
                    oList = oListMgr.GetParentListByName(RowListName);
                    break;
                default:
                    oList = oListMgr.GetParentListByName(ColListName);
                    break;
            }
            if (oList != null &&
                string.Compare(strListName, oList.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The indexes are the positions in the list before the move.
                IList<int> lstMovedIndexes = (IList<int>)varArgs[2];

                // Move the items
                foreach (int idx in lstMovedIndexes)
                {
                    // Up moves run from first to last; for [1, 2] index 1 is moved before index 2.
                    Variables.MoveUp(idx);
                }
            }
        }
        #endregion

        #region HandleRenameList Method
        /// <summary>
        /// The old name is matched without regard to case and replaced with the new name exactly as
        /// given.
        /// </summary>
        private void HandleRenameList(string strOldName, string strNewName)
        {
            // See if it matches our list
            if (string.Compare(strOldName, RowListName, StringComparison.OrdinalIgnoreCase) == 0)
                RowListName = strNewName;
            // Both grid lists can match, so a grid using one list for rows and columns gets both
            // renamed.
            if (string.Compare(strOldName, ColListName, StringComparison.OrdinalIgnoreCase) == 0)
                ColListName = strNewName;

            // Now check our variables
            for (int lVarIdx = 0; lVarIdx < Variables.Count; lVarIdx++)
            {
                // Combo list names are renamed for every ranking and select variable, whatever
                // their type.
                switch (Variables[lVarIdx].VariableType)
                {
                    case EGridVariableType.Enum.RANKING:
                        {
                            CGridVarRanking oVariable = (CGridVarRanking)Variables[lVarIdx];
                            if (string.Compare(strOldName, oVariable.ComboList, StringComparison.OrdinalIgnoreCase) == 0)
                                oVariable.ComboList = strNewName;
                        }
                        break;
                    case EGridVariableType.Enum.SELECT:
                        {
                            CGridVarSelect oVariable = (CGridVarSelect)Variables[lVarIdx];
                            if (string.Compare(strOldName, oVariable.ComboList, StringComparison.OrdinalIgnoreCase) == 0)
                                oVariable.ComboList = strNewName;
                        }
                        break;
                }
            }
        }
        #endregion

        #region ParseQuestionName Method
        // This function will parse a question name of the form "<QuestionName>_r0_c0" to determine
        // if the question name is a valid name for a given CGridQuestion object.
        private bool ParseQuestionName(string strQuestName,
            out int lRowIdx, out int lColIdx)
        {
            // Both indexes start at -1, so callers can tell "no row part" and "no column part"
            // apart from a parsed zero.
            lRowIdx = -1;
            lColIdx = -1;

            // First see if there's a grid coordinate on the name
            int lIdx = strQuestName.IndexOf('_', 0);
            // Searching from position 0 finds the first underscore, which ends the question name
            // part.
            if (lIdx < 0)
            {
                // A name with no underscore is valid only if it is exactly this question's name.
                // Both indexes stay -1 in that case.
                return strQuestName == Name;
            }
            // The part before the first underscore must equal Name exactly and with the same case,
            // so only a Name with no underscore can match a coordinate form.
            if (strQuestName.Substring(0, lIdx) != Name)
            {
                return false;
            }
            // lIdx now points at the letter after the underscore, which must be "r" or "c".
            lIdx++;

            // Get the row idx
            if (strQuestName[lIdx].ToString() == "r")
            {
                lIdx++;

                // Compare until the next _
                int lColon = strQuestName.IndexOf('_', lIdx);
                // A later underscore means the "Q_r2_c3" form; none means the "Q_r2" form.
                if (lColon > 0)
                {
                    // lColon becomes the length of the row digits.
                    lColon -= lIdx;
                    // A zero length means "_r_" with no digits, which is rejected.
                    if (lColon == 0)
                    {
                        return false;
                    }
                    // Worked example: "Q_r2_c3" reads "2" here, starting at position 3.
                    string strRowVal = strQuestName.Substring(lIdx, lColon);
                    // IsDouble accepts text that int.Parse can then reject, such as "1.5", so such
                    // names throw instead of returning false.
                    if (!GlobalMethods.IsDouble(strRowVal))
                    {
                        return false;
                    }
                    // The row number is kept as written, one-based, with no range check.
                    lRowIdx = int.Parse(strRowVal);
                    // lIdx skips the digits and the underscore, landing on the column letter.
                    lIdx += lColon + 1;

                    // Right after the row number there must be "c". An index past the end of the
                    // string throws here as well.
                    if (strQuestName[lIdx].ToString() != "c")
                    {
                        return false;
                    }
                    // lIdx now points at the first column digit.
                    lIdx++;

                    // The rest of the string must be the column number, so "Q_r2_c3x" is rejected.
                    strRowVal = strQuestName.Substring(lIdx);
                    if (!GlobalMethods.IsDouble(strRowVal))
                    {
                        return false;
                    }
                    // In the worked example this parses "3", so "Q_r2_c3" gives row 2 and column
                    // 3.
                    lColIdx = int.Parse(strRowVal);
                }
                else
                {
                    // This is the "Q_r3" form: a row is given but no column, so lColIdx stays -1.
                    string strVal = strQuestName.Substring(lIdx);
                    if (!GlobalMethods.IsDouble(strVal))
                    {
                        return false;
                    }

                    // The row is set and the column stays -1.
                    lRowIdx = int.Parse(strVal);
                }
            }
            else if (strQuestName[lIdx].ToString() == "c")
            {
                // The "Q_c4" form sets only the column, so lRowIdx stays -1.
                lIdx++;

                // Get the column idx
                string strVal = strQuestName.Substring(lIdx);
                if (!GlobalMethods.IsDouble(strVal))
                {
                    return false;
                }
                // The column number is kept one-based as written.
                lColIdx = int.Parse(strVal);
            }
            else
            {
                // Any letter other than "r" or "c" after the underscore rejects the name.
                return false;
            }

            // Reaching here means at least one coordinate was parsed.
            return true;
        }
        #endregion
        #endregion
        #endregion

        #region IDataOwner
        /// <summary>
        /// Fixed to GRID for the data export.
        /// </summary>
        public EDataCategory.Enum Category
        {
            get
            {
                return EDataCategory.Enum.GRID;
            }
        }

		/// <summary>
		/// Gets the value labels for the specified export name.
		/// </summary>
		/// <param name="strExportName"></param>
		/// <returns></returns>
		public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
			// Check for no value labels
			if (strExportName.EndsWith("_other"))
			{
				// Other-specify columns are text, so they have no value labels.
				return null;
			}

			// We know the question name matches this question
			// So determine what type of variable we want
			List<CExportSymbol.SValueLabel> oValueLabels = null;
			// oPList holds a combo list; oVarsPList holds the list opposite VariableDir, whose
			// items are the cells.
			CPredefinedList oPList;
			IGridVariable oGridVar = null;
			CPredefinedList oVarsPList = null;
			CListManager oListMgr = ( CListManager ) CGlobalVariables.Singleton.EventManager.GetListener( "CListManager" );

			// Get the indexes of the grid variable
			int i = GetGridIndex( strExportName, "_r" ) - 1;
			// Worked example: "Q_r2_c3" gives i = 1 and j = 2, while "Q_r2" gives i = 1 and j =
			// -2, because GetGridIndex returns -1 for a missing part.
			int j = GetGridIndex( strExportName, "_c" ) - 1;
			int lNumSubVariables;
			// The grid variable is picked by the index along VariableDir, and the sub-variable
			// list is the opposite list. When VariableDir is ROWS and the name has no "_r" part, i
			// is negative and the Variables indexer is called with it.
			switch ( VariableDir )
			{
				case EGridDirection.Enum.ROWS:
					// With ROWS the row index picks the variable, and the column list gives its
					// cells.
					oVarsPList = oListMgr.GetParentListByName( ColListName );
					oGridVar = Variables[ i ];
					break;
				case EGridDirection.Enum.COLS:
					oVarsPList = oListMgr.GetParentListByName( RowListName );
					// With COLS the column index picks the variable, and the row list gives its
					// cells.
					oGridVar = Variables[ j ];
					break;
			}

			// Get the count of the lists
			lNumSubVariables = oVarsPList != null ? oVarsPList.Count : 0;


			// oGridVar stays null when VariableDir matches neither case, and this switch then
			// throws a null reference.
			switch ( oGridVar.VariableType )
			{
				case EGridVariableType.Enum.RANKING:
					// Only add value labels if there's a combo list
					oValueLabels = new List<CExportSymbol.SValueLabel>( );
					// The ranking's labels come only from its combo list.
					CGridVarRanking oVangVar = ( CGridVarRanking ) oGridVar;
					if ( oVangVar.RankType == ERankingType.Enum.COMBO )
					{
						// The combo list is fetched by name, so a ranking that refers to a
						// deleted or renamed list gets no labels from it.
						oPList = oListMgr.GetParentListByName( oVangVar.ComboList );
						// Values are one-based positions in the combo list; an unresolved list
						// leaves the list empty rather than null.
						if ( oPList != null )
						oValueLabels.AddRange( oPList.Select( ( t, idx ) =>
						{
							return new CExportSymbol.SValueLabel( ) { Value = idx + 1, Label = t.Label };
						} ) );
					}
					else
					{
						// Non-combo rankings return null, meaning no labels.
						oValueLabels = null;
					}
					break;

				case EGridVariableType.Enum.SELECT:
					// Select variables start with an empty list, which the branches fill or
					// replace.
					oValueLabels = new List<CExportSymbol.SValueLabel>( );
					CGridVarSelect oViseVar = ( CGridVarSelect ) oGridVar;
					switch ( oViseVar.SelectType )
					{
						case ESelectQuestionType.Enum.CHECK:
							// Add either checked and unchecked or a list of what's selected
							if ((i < 0 && j > -1) || (i > -1 && j < 0) ) // If it's in a row or a column, the value label should give list of what's selected in the grid.
							{
								// Worked example: "Q_r2" on a check grid with 3 column items gives
								// values 1 to 3 with the column labels.
								for ( int k = 0; k < lNumSubVariables; k++ )
								{
									oValueLabels.Add( new CExportSymbol.SValueLabel( ) { Value = k + 1, Label = oVarsPList[ k ].Label } );
								}
							}
							else  // Otherwise, if it two dimensional, we only list checked and unchecked.
							{
								// A single cell such as "Q_r2_c3" is one check box, so only 0 and
								// 1 are labelled.
								oValueLabels.Add( new CExportSymbol.SValueLabel( ) { Value = 0, Label = "Unchecked" } );
								oValueLabels.Add( new CExportSymbol.SValueLabel( ) { Value = 1, Label = "Checked" } );
							}
							break;

						case ESelectQuestionType.Enum.COMBO:
							// Combo values are one-based positions in the combo list; an
							// unresolved list gives an empty list.
							oPList = oListMgr.GetParentListByName( oViseVar.ComboList );
							if ( oPList != null )
							oValueLabels.AddRange( oPList.Select( ( t, idx ) =>
							{
								return new CExportSymbol.SValueLabel( ) { Value = idx + 1, Label = t.Label };
							} ) );
							break;

						// Radio values are the one-based positions in the sub-variable list.
						// oVarsPList is used without a null check even though the count above
						// allows it to be null.
						case ESelectQuestionType.Enum.RADIO:
							oValueLabels.AddRange( oVarsPList.Select( ( t, idx ) =>
							{
								return new CExportSymbol.SValueLabel( ) { Value = idx + 1, Label = t.Label };
							} ) );
							break;

						// Any other select type returns null.
						default:
							oValueLabels = null;
							break;
					}
					break;
				// Numeric, constant-sum and open-end variables return null.
				default:
					oValueLabels = null;
					break;
			}

			// Null and an empty list are both possible results; callers receive either as no
			// labels.
			return oValueLabels;

		}

		/// <summary>
		/// The symbol of one grid cell's data column. "_other" columns hold the typed text, open-end
		/// variables text; select, ranking, numeric and constant-sum variables hold numbers, with 15
		/// decimal places where decimals are allowed. The variable is found from the "_r"/"_c" index
		/// along VariableDir, as GetValueLabels finds it.
		/// </summary>
		public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
		{
			// Starts as numeric with the name unchanged; only the type, width, decimals and label
			// are adjusted below.
			CExportSymbol oSymbol = new CExportSymbol { Name = strExportName, ExportType = EExportType.Enum.NUMERIC };
			// The index along VariableDir identifies the variable; for example "Q_c2" with COLS
			// gives index 1.
			int iVarIdx = GetGridIndex(strExportName, VariableDir == EGridDirection.Enum.ROWS ? "_r" : "_c") - 1;
			// An index out of range leaves the variable null, which gives a plain numeric symbol.
			IGridVariable oGridVar = iVarIdx >= 0 && iVarIdx < Variables.Count ? Variables[iVarIdx] : null;
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			// The list along VariableDir supplies the variable's label, for example the row item
			// label for a ROWS grid.
			CPredefinedList oVarsPList = oListMgr.GetParentListByName(VariableDir == EGridDirection.Enum.ROWS ? RowListName : ColListName);
			// Decimals are allowed only for numeric or constant-sum variables with their decimal
			// flag set.
			bool bDecimals = (oGridVar is CGridVarNumeric && ((CGridVarNumeric)oGridVar).AllowDecimalValues)
				|| (oGridVar is CGridVarConstantSum && ((CGridVarConstantSum)oGridVar).AllowDecimals);

			// Text columns use width 999 in fixed-width exports.
			if (strExportName.EndsWith("_other") || (oGridVar != null && oGridVar.VariableType == EGridVariableType.Enum.OPEN_END))
			{
				oSymbol.ExportType = EExportType.Enum.STRING;
				if (oProfile.FixedWidths)
					oSymbol.Width = 999;
			}
			else if (bDecimals)
			{
				// Decimal columns get 15 places and width 25 when widths are fixed.
				oSymbol.NumDecimalPlaces = 15;
				if (oProfile.FixedWidths)
					oSymbol.Width = 25;
			}
			else if (oProfile.FixedWidths)
			{
				// Whole numbers use width 9 when widths are fixed; otherwise the width is left as
				// it is.
				oSymbol.Width = 9;
			}
			// The item label is passed only when the index falls inside the list; otherwise an
			// empty caller text is used.
			oSymbol.VariableLabel = GetVariableLabel(oProfile, oVarsPList != null && iVarIdx >= 0 && iVarIdx < oVarsPList.Count ? oVarsPList[iVarIdx].Label + " " : "");
			return oSymbol;
		}

	    /// <summary>
	    /// Returns the number after the first occurrence of strDirection followed by digits, or -1
	    /// when there is none. For example "Q5_r2_c3" with "_r" gives 2, and with "_c" gives 3. The
	    /// match is not anchored, so the direction text can be found anywhere in the name,
	    /// including inside the question name itself.
	    /// </summary>
	    public int GetGridIndex(string strQuestionName, string strDirection)
	    {
	        // strDirection becomes part of the pattern without escaping, so it is treated as regex
	        // text.
	        var regex = new System.Text.RegularExpressions.Regex(strDirection + "(\\d+)");
            // Only the first match is used, so "Q_r2_r5" gives 2.
            var match = regex.Match(strQuestionName);
	        if (!match.Success)
	        {
	            return -1;
	        }
	        // The captured digits are parsed as an int, so a digit run too large for int throws
	        // OverflowException.
	        return int.Parse(match.Groups[1].Value);
	    }
	    #endregion
	}
}
