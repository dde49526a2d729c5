/*
 * Hosts the ACBC exercise settings editor, a tabbed user control that copies an exercise's
 * attributes, summed pricing, prohibitions, design parameters and display options into its
 * controls and writes them back. Exercise must be set before Initialize, and Initialize must run
 * before Save. Initialize builds the per-attribute level-price lists and combo index arrays that
 * later code reads. Save rebuilds a cloned attribute list manager from the attribute grid rows and
 * carries per-attribute data over from the previous list by position. It then writes design values
 * onto the exercise, swaps in the new manager and has AcbcManager refresh the question list.
 * QuickPrint briefly puts an attribute manager built from the controls into the print settings so
 * the conditional relationship manager can print it.
 */
namespace BRASATEC.ZaldeVia;

using BRASATEC.Forms;
using BRASATEC.Forms.Controls;
using CoACBCHBEngineLib;
using CoCBCHBEngineLib;
using CoLClassEngineLib;
using FarPoint.CalcEngine;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using BRASATEC.Data.Legacy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public partial class AcbcSettings : UserControl, IQuickPrint
{
  /// <summary>
  /// Help topic identifiers, one per tab, each pairing with the tab index constant of the same
  /// prefix below; for example, the pricing tab at index 1 goes with PricingTabHelpId.
  /// </summary>
  private const string AttributesTabHelpId = "HID_WEB_ACBC_ATTRIBUTES";
  private const string PricingTabHelpId = "HID_WEB_ACBC_PRICING";
  private const string AltSpecHelpId = "Alternative-Specific_Designs";
  private const string ProhibitionsTabHelpId = "HID_WEB_ACBC_PROHIBITIONS";
  private const string DesignTabHelpId = "HID_WEB_DesignTab";
  private const string QSettingsTabHelpId = "HID_WEB_ACBC_DESIGN";
  private const string CondDisplayTabHelpId = "ConditionalGraphics";
  private const string MergedRowsTabHelpId = "Merge_Rows";
  /// <summary>
  /// Positions of the tabs within tabSettings, numbered 0 to 7.
  /// </summary>
  private const int AttributesTabIdx = 0;
  private const int PricingTabIdx = 1;
  private const int AltSpecTabIdx = 2;
  private const int ProhibitionsTabIdx = 3;
  private const int DesignTabIdx = 4;
  private const int QSettingsTabIdx = 5;
  private const int CondDisplayTabIdx = 6;
  private const int MergedRowsTabIdx = 7;
  /// <summary>
  /// Column positions in dgvAttributes. Save reads columns 1 through 5 by literal index with these
  /// same values, so moving a grid column means changing both places.
  /// </summary>
  private const int AttributesColumn = 0;
  private const int ListLevelsColumn = 1;
  private const int SequenceOrderColumn = 2;
  private const int PreferenceOrderColumn = 3;
  private const int IncludeBYOColumn = 4;
  private const int IncludeRulesColumn = 5;
  /// <summary>
  /// Values stored in the level-list column of the attribute grid. 0 makes a placeholder row, 1 the
  /// summed price attribute, and 2 upward a standard attribute whose level list is at combo index
  /// value minus 2.
  /// </summary>
  private const int NotAnAttributeComboIdx = 0;
  private const int SummedPricingAttComboIdx = 1;
  private const int StartStandardAttComboIdx = 2;
  private const int ComboBoxMaxDrop = 18;
  private ContextMenuLevelListOption m_enumLevelListOption;
  private bool m_bRefreshingCondDisplay;
  /// <summary>
  /// Holds one List&lt;string&gt; of level prices per attribute position, filled in Initialize and
  /// read back by grid row index in Save.
  /// </summary>
  private ArrayList m_colLevelPrices;
  /// <summary>
  /// Initialize sets this to -1, a value below every valid attribute index.
  /// </summary>
  private int m_lLevelPricesAttIdx;
  /// <summary>
  /// Save uses this item's ToString() as the attribute list name; when it is null the saved name
  /// stays empty.
  /// </summary>
  private object m_oCurAttListComboItem;
  private CLongArray m_oCurByoComboIdx;
  private CLongArray m_oCurMustHaveUnacceptablesComboIdx;
  private CLongArray m_oCurLevelComboIdx;
  private List<string> m_oListsInComboOrder;
  /// <summary>
  /// Initialize sets this to -1, outside the tab index range 0 to 7.
  /// </summary>
  private int m_iLastTabIdx;
  private const string SummedPriceCellTip = "To change whether the Summed Price Attribute is included in Unacceptables, go to the Pricing Tab and check 'Use Price in Unacceptables'.";
  private const string ScreenerHelpText = "The recommended number of screening tasks and concepts shown per screening task depends on the complexity of your attribute list.  We recommend you select a number of unique concepts shown to respondents (screening tasks x concepts per screening task) such that the minimum number of times levels are shown is about 2x or preferably 3x per respondent.  This can be checked by running Test Design to simulate a few test respondents.";
  private const string ConceptsPerScreenerHelpText = "The recommended number of screening tasks and concepts shown per screening task depends on the complexity of your attribute list.  We recommend you select a number of unique concepts shown to respondents (screening tasks x concepts per screening task) such that the minimum number of times levels are shown is about 2x or preferably 3x per respondent.  This can be checked by running Test Design to simulate a few test respondents.";
  private const string MinAttsVaryHelpText = "The appropriate number directly depends on the number of attributes shown to respondents in the BYO task.  Please press F1 for guidance regarding this setting.";
  private const string MaxAttsVaryHelpText = "The appropriate number directly depends on the number of attributes shown to respondents in the BYO task.  Please press F1 for guidance regarding this setting.";
  /// <summary>
  /// Unlike the other help texts, these two carry composite-format placeholders {0} and {1}, so
  /// they need formatting before they read as finished sentences.
  /// </summary>
  private const string UnacceptablesHelpText = "Given that you are asking {0} screener tasks (and assuming you are showing at least 3 or 4 concepts per screener task), we recommend asking {1} Unacceptable questions.";
  private const string MustHavesHelpText = "Given that you are asking {0} screener tasks (and assuming you are showing at least 3 or 4 concepts per screener task), we recommend asking {1} Must Have questions.";
  private const string MaxConceptsInTournamentHelpText = "This setting determines the maximum number of choice tasks asked in the tournament section for identifying the overall winning concept.  If showing 3 concepts per tournament task, the maximum number of tournament tasks is t/2 (rounded down to the nearest integer), where t is the number of acceptable concepts as marked by the respondent in the screening section (plus the BYO-selected concept if you elect to carry it forward to the choice tournament).  For a typical study, a researcher may wish to limit the number of concepts taken into the choice tournament to a little more than half of the total number of concepts seen in the Screener section.";
  private const string ConceptsPerChoiceTaskHelpText = "If using 3 concepts per task in the tournament section, it takes t/2 (rounded up to the nearest integer) choice tasks to identify the overall winner.  If showing 2 concepts per tournament task, it takes t tasks to identify the overall winner.";
  private const string NumberofCalibrationHelpText = "The calibration section is optional, only needed if you wish to rescale the None utility threshold to be a specific point along the purchase intent scale (rather than the threshold of acceptability resulting from the screener section).  If you choose to include calibration questions, you probably should ask at least four of them.  Press F1 for more help.";
  private IContainer components;
  public ToolTip ToolTipMain;
  internal ImageList imgListIcons;
  internal TabPage _tabSettings_Tab6;
  internal GroupBox fraCondDisplaySettings;
  internal Button cmdCondDisplayEditTable;
  internal GroupBox fraCondDisplayAfterByo;
  internal ComboBox cboCondDisplayReplaceAttribute;
  internal CheckBox chkCondDisplayAfterByo;
  internal ComboBox cboCondDisplayAfterByoPosition;
  internal ScriptTextBox ctlCondDisplayAttributeLabel;
  internal Label lblCondDisplayAttributeLabel;
  internal Label lblCondDisplayAfterByoPosition;
  internal Label lblCondDisplayReplaceAttribute;
  internal GroupBox fraCondDisplayByo;
  internal ComboBox cboCondDisplayByoPosition;
  internal CheckBox chkCondDisplayInByo;
  internal NumericTextBox ctlCondDisplayByoWidth;
  internal NumericTextBox ctlCondDisplayByoHeight;
  internal ScriptTextBox ctlCondDisplayByoDefaultText;
  internal Label lblCondDisplayByoDefaultText;
  internal Label lblCondDisplayByoHeightPixels;
  internal Label lblCondDisplayByoWidthPixels;
  internal Label lblCondDisplayByoHeight;
  internal Label lblCondDisplayByoWidth;
  internal Label lblCondDisplayByoPosition;
  internal GroupBox fraCondDisplay;
  internal Button cmdCondDisplayAttVisibility;
  internal Button cmdCondDisplayMoveDown;
  internal Button cmdCondDisplayMoveUp;
  internal Button cmdCondDisplayDelete;
  internal Button cmdCondDisplayAdd;
  internal Button cmdCondDisplayQuickPrint;
  internal ListView lvCondDisplay;
  internal TabPage _tabSettings_Tab5;
  private GroupBox fraAttributeLabels;
  private CheckBox chkShowAttLabels;
  private GroupBox fraAlternatingColors;
  private ColorPicker ctlAltColor2;
  private ColorPicker ctlAltColor1;
  internal TabPage _tabSettings_Tab4;
  private NumericTextBox txtNumUnacceptables;
  private Label lblNumUnacceptables;
  private GroupBox groupTestDesign;
  private Button cmdTestDesign;
  private Button cmdSpecifyEffects;
  private NumericTextBox txtNumResps;
  private Label lblNumTestResps;
  private GroupBox groupDesignSettings;
  private Label lblDesignHelp;
  private CheckBox chkIncludeBYOTournament;
  private CheckBox chkAvoidDominated;
  private NumericTextBox txtNumCalibs;
  private Label lblNumCalibs;
  private NumericTextBox txtNumConceptsPerChoiceTask;
  private NumericTextBox txtNumMustHaves;
  private Label lblNumConceptsPerChoiceTask;
  private Label lblNumMustHaves;
  private NumericTextBox txtMaxProdsIntoChoiceSets;
  private Label lblMaxProdsIntoChoiceSets;
  private ComboBox cboDesignMethod;
  private Label lblDesignMethod;
  private NumericTextBox txtMaxAttsToVary;
  private Label lblMaxAttsToVary;
  private NumericTextBox txtMinAttsToVary;
  private Label lblMinAttsToVary;
  private NumericTextBox txtNumConceptsPerScreeningTask;
  private Label lblNumConceptsPerScreeningTask;
  private NumericTextBox txtNumScreeners;
  private Label lblNumScreeners;
  internal TabPage _tabSettings_Tab3;
  internal AdvancedProhibitions ctlProhibitions;
  internal TabPage _tabSettings_Tab2;
  internal GroupBox fraPrice;
  internal ScriptTextBox ctlBasePrice;
  internal ScriptTextBox ctlPriceVariationAbove;
  internal ScriptTextBox ctlPriceRounding;
  internal ScriptTextBox ctlPriceVariationBelow;
  internal ScriptTextBox ctlAddToRounded;
  internal Label lblBasePrice;
  internal Label lblPriceVariationAbove;
  internal Label lblPriceRounding;
  internal Label lblPriceVariationBelow;
  internal Label lblPercentAbove;
  internal Label lblPercentBelow;
  internal Label lblAdd;
  internal Label lblToRoundedPrice;
  internal GroupBox fraPriceLevelPrices;
  private DataGridView dgvLevelPrices;
  private ComboBox cboLevelPrices;
  internal Button cmdPriceAdjustments;
  internal Button cmdEditLevelPricesText;
  internal Label lblLevelPricesAtt;
  internal GroupBox fraPriceDisplay;
  internal ComboBox cboCurrencySymbolPosition;
  internal CheckBox chkShowDecimals;
  internal ScriptTextBox ctlCurrencySymbol;
  internal ScriptTextBox ctlThousandsSeparator;
  internal ScriptTextBox ctlDecimalSeparator;
  internal ScriptTextBox ctlNumDecimals;
  internal Label lblCurrencySymbol;
  internal Label lblThousandsSeparator;
  internal Label lblCurrencySymbolPosition;
  internal Label lblDecimalSeparator;
  internal Label lblNumDecimals;
  internal GroupBox fraPriceUnacceptables;
  internal CheckBox chkUsePriceInUnacceptables;
  internal NumericTextBox ctlPriceUnacceptableBegin;
  internal ScriptTextBox ctlPriceUnacceptableLabel;
  internal Label lblPriceUnacceptableBegin;
  internal Label lblPriceUnacceptableLabel;
  internal Label lblPricingNote;
  internal TabPage _tabSettings_Tab1;
  internal Label lblAttributeList;
  private ImageComboBox cboAttributeList;
  private DataGridView dgvAttributes;
  internal TabControl tabSettings;
  private ImageList imgProhibitIcon;
  private TabPage _tabSettings_Tab7;
  private Button cmdDelete;
  private Button cmdAdd;
  private ListView lvViewRelationships;
  private ColumnHeader colHeadPrimary;
  private ColumnHeader colHeadConditional;
  private Label lblAlternativeSpecificNote;
  private TabPage tabPage1;
  private Button cmdDeleteMergedRows;
  private Button cmdEditMergedRows;
  private ListView lvMergedRows;
  private ColumnHeader columnHeader1;
  private ColumnHeader columnHeader2;
  private Button cmdAddMergedRows;
  private Button cmdMissingLevelText;
  private ContextMenuStrip mnuAttributes;
  private Button cmdEdit;
  private Label lblMergedRowsNote;
  /// <summary>
  /// Backing field for HelpContextId; assign through the property so that HelpChanged is raised.
  /// </summary>
  private string m_strHelpContextId;

  /// <summary>
  /// Raised by every assignment to HelpContextId, with the new id in the event arguments.
  /// </summary>
  public event EventHandler<HelpChangedEventArgs> HelpChanged;

  /// <summary>
  /// Copies the delegate into a local before the null check, so a handler removed on another thread
  /// between the check and the call cannot lead to invoking null.
  /// </summary>
  protected virtual void OnHelpChanged(HelpChangedEventArgs e)
  {
    EventHandler<HelpChangedEventArgs> helpChanged = this.HelpChanged;
    if (helpChanged == null)
      return;
    helpChanged(this, e);
  }


  /// <summary>
  /// Adds three temporary entries to dictSettings and has the exercise's conditional relationship
  /// manager print with them. It then removes the same three keys, so the caller's table ends as it
  /// started. Hashtable.Add throws ArgumentException when a key is already present, so dictSettings
  /// must not hold any of these keys on entry.
  /// </summary>
  public void QuickPrint(IPrintToFile oFile, Hashtable dictSettings)
  {
    dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE, 1);
    dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER, this.CreateAttributeManagerFromUI());
    dictSettings.Add("AttributeListManager", this.Exercise.AttributeListManager);
    ((IPrintStudy) this.Exercise.AttributeListManager.CondRelManager).PrintToFile(oFile, dictSettings, true);
    // These removals mirror the three Add calls above; a key left in the table would make the next
    // QuickPrint's Add throw.
    dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER);
    dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE);
    dictSettings.Remove("AttributeListManager");
  }

  /// <summary>
  /// Hidden from the designer's property grid and from designer-generated code, so these are
  /// assigned only at run time. Initialize and Save both dereference Exercise, so it must be set
  /// first.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public CAcbcManager AcbcManager { get; set; }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public CAcbcExercise Exercise { get; set; }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public CListManager ListManager { get; set; }

  /// <summary>
  /// Passed unchanged to AcbcManager.UpdateQuestionList as the last step of Save.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int PreferredQIdx { get; set; }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string HelpContextId
  {
    get => this.m_strHelpContextId;
    // Raises HelpChanged on every set, even when the new id equals the current one.
    set
    {
      this.m_strHelpContextId = value;
      this.OnHelpChanged(new HelpChangedEventArgs(value));
    }
  }

  /// <summary>
  /// Fills every tab from Exercise in a fixed order: level-price lists first, then attribute list
  /// combo, attribute grid, pricing, alternative-specific tab, prohibitions, design values,
  /// colours, conditional display and merged rows. Each call replaces the combo index arrays and
  /// the level-price list, so calling it again discards earlier editing state.
  /// </summary>
  public void Initialize()
  {
    this.m_oCurLevelComboIdx = new CLongArray();
    this.m_oCurByoComboIdx = new CLongArray();
    this.m_oCurMustHaveUnacceptablesComboIdx = new CLongArray();
    this.m_lLevelPricesAttIdx = -1;
    this.m_colLevelPrices = new ArrayList();
    // Inside this block integer overflow, such as in the loop counter, throws OverflowException
    // instead of wrapping.
    checked
    {
      // Adds one list per attribute, in attribute order, so m_colLevelPrices stays aligned with
      // attribute positions. ACBC attributes contribute LevelPrices.Clone(); every other type gets
      // an empty list, so no later position shifts.
      foreach (IAttribute attribute in this.Exercise.AttributeListManager.Attributes)
      {
        List<string> stringList;
        if (attribute.AttributeType == EAttributeType.Enum.ACBC)
          stringList = ((CAcbcAttribute) attribute).LevelPrices.Clone();
        else
          stringList = new List<string>();
        this.m_colLevelPrices.Add(stringList);
      }
      // Attribute list combo and grid are set up before their contents are loaded, and pricing is
      // initialized before it is loaded.
      this.LoadAttributeListCombo();
      this.InitializeAttributesGrid();
      this.LoadAttributesTab();
      this.InitializePricingTab();
      this.LoadPricingTab();
      this.LoadAltSpecTab();
      // The prohibitions control is configured (one concept, prohibiting all levels disallowed)
      // and initialized before it is given an attribute manager and loaded.
      this.ctlProhibitions.MaxConcepts = 1L;
      this.ctlProhibitions.AllowProhibitAllLevels = false;
      this.ctlProhibitions.Initialize();
      // Built after the attribute and pricing tabs are loaded. Its prohibition manager is replaced
      // with the exercise's own before the control receives it, and Save later reads prohibitions
      // back from this same manager.
      CAttributeManager attributeManagerFromUi = this.CreateAttributeManagerFromUI();
      attributeManagerFromUi.ProhibitionManager = this.Exercise.AttributeListManager.Prohibitions;
      this.ctlProhibitions.AttributeManager = attributeManagerFromUi;
      this.ctlProhibitions.HelpContextId = "HID_WEB_ACBC_PROHIBITIONS";
      this.ctlProhibitions.Load_Renamed();
      // Design parameters are copied one to one into numeric boxes; Save writes each box back to
      // the same DesignParams member.
      this.txtNumScreeners.TextAsLong = this.Exercise.DesignParams.NumScreeners;
      this.txtNumConceptsPerScreeningTask.TextAsLong = this.Exercise.DesignParams.NumConceptsPerScreeningTask;
      this.txtMinAttsToVary.TextAsLong = this.Exercise.DesignParams.MinAttsToVary;
      this.txtMaxAttsToVary.TextAsLong = this.Exercise.DesignParams.MaxAttsToVary;
      // Items must be added before SelectedIndex is set, because a ComboBox throws
      // ArgumentOutOfRangeException for an index past its item count.
      this.cboDesignMethod.Items.AddRange(this.GetAcbcDesignOptions());
      this.cboDesignMethod.SelectedIndex = AcbcSettings.AcbcDesignToAcbcDesignOption(this.Exercise.DesignParams.AcbcDesignMethod);
      // The Tag of each design control holds its help text.
      this.cboDesignMethod.Tag = "With Attribute Balance, each attribute is varied from the respondent’s BYO selection about an equal number of times, no matter how many levels there are per attribute.  If an attribute has more levels than another, Mixed Approach varies that attribute from the respondent’s BYO selection relatively more than for other attributes (since there are more levels to investigate).";
      this.txtNumUnacceptables.TextAsLong = this.Exercise.DesignParams.NumUnacceptables;
      this.txtNumMustHaves.TextAsLong = this.Exercise.DesignParams.NumMustHaves;
      this.txtMaxProdsIntoChoiceSets.TextAsLong = this.Exercise.DesignParams.MaxProdsIntoChoiceSets;
      this.txtNumConceptsPerChoiceTask.TextAsLong = this.Exercise.DesignParams.NumConceptsPerChoiceTask;
      this.txtNumCalibs.TextAsLong = this.Exercise.DesignParams.NumCalibs;
      this.chkAvoidDominated.Checked = this.Exercise.DesignParams.AvoidDominatedConcepts;
      this.chkAvoidDominated.Tag = "Avoid Dominated Concepts attempts to avoid creating a product concept that is logically inferior to another product concept for an individual respondent.  In some cases, Avoid Dominated Concepts can lead to big losses in level balance and design efficiency.";
      this.chkIncludeBYOTournament.Checked = this.Exercise.DesignParams.IncludeBYOInTournament;
      this.chkIncludeBYOTournament.Tag = "Include BYO in Tournament takes the respondent’s BYO-selected product into the choice tournament.  Otherwise, the BYO concept is omitted from the tournament.";
      this.txtNumResps.TextAsLong = this.Exercise.TestDesignSettings.Respondents;
      this.txtNumResps.Tag = "Controls how many robotic (synthetic) respondents are generated for the purposes of testing your design.  Use 5 or fewer to check level frequency and balance.  Use 500 or more to assess part-worth utility precision in terms of standard errors.";
      this.txtNumScreeners.Tag = "The recommended number of screening tasks and concepts shown per screening task depends on the complexity of your attribute list.  We recommend you select a number of unique concepts shown to respondents (screening tasks x concepts per screening task) such that the minimum number of times levels are shown is about 2x or preferably 3x per respondent.  This can be checked by running Test Design to simulate a few test respondents.";
      this.txtNumConceptsPerScreeningTask.Tag = "The recommended number of screening tasks and concepts shown per screening task depends on the complexity of your attribute list.  We recommend you select a number of unique concepts shown to respondents (screening tasks x concepts per screening task) such that the minimum number of times levels are shown is about 2x or preferably 3x per respondent.  This can be checked by running Test Design to simulate a few test respondents.";
      this.txtMinAttsToVary.Tag = "The appropriate number directly depends on the number of attributes shown to respondents in the BYO task.  Please press F1 for guidance regarding this setting.";
      this.txtMaxAttsToVary.Tag = "The appropriate number directly depends on the number of attributes shown to respondents in the BYO task.  Please press F1 for guidance regarding this setting.";
      // These two tags keep their {0} and {1} placeholders unformatted here.
      this.txtNumUnacceptables.Tag = "Given that you are asking {0} screener tasks (and assuming you are showing at least 3 or 4 concepts per screener task), we recommend asking {1} Unacceptable questions.";
      this.txtNumMustHaves.Tag = "Given that you are asking {0} screener tasks (and assuming you are showing at least 3 or 4 concepts per screener task), we recommend asking {1} Must Have questions.";
      this.txtMaxProdsIntoChoiceSets.Tag = "This setting determines the maximum number of choice tasks asked in the tournament section for identifying the overall winning concept.  If showing 3 concepts per tournament task, the maximum number of tournament tasks is t/2 (rounded down to the nearest integer), where t is the number of acceptable concepts as marked by the respondent in the screening section (plus the BYO-selected concept if you elect to carry it forward to the choice tournament).  For a typical study, a researcher may wish to limit the number of concepts taken into the choice tournament to a little more than half of the total number of concepts seen in the Screener section.";
      this.txtNumConceptsPerChoiceTask.Tag = "If using 3 concepts per task in the tournament section, it takes t/2 (rounded up to the nearest integer) choice tasks to identify the overall winner.  If showing 2 concepts per tournament task, it takes t tasks to identify the overall winner.";
      this.txtNumCalibs.Tag = "The calibration section is optional, only needed if you wish to rescale the None utility threshold to be a specific point along the purchase intent scale (rather than the threshold of acceptability resulting from the screener section).  If you choose to include calibration questions, you probably should ask at least four of them.  Press F1 for more help.";
      // Display options for the alternating colours and attribute labels come straight from the
      // exercise and go back the same way in Save.
      this.ctlAltColor1.Color = this.Exercise.AltColor1;
      this.ctlAltColor2.Color = this.Exercise.AltColor2;
      this.chkShowAttLabels.Checked = this.Exercise.ShowAttLabels;
      this.LoadCondDisplayTab();
      this.LoadMergedRowsTab();
      // Set last, after every tab has been loaded.
      this.m_iLastTabIdx = -1;
    }
  }

  /// <summary>
  /// Commits the editor to Exercise. Pending grid and prohibition edits are saved first, and a new
  /// attribute list is built from the grid rows. Old per-attribute data is copied in by position,
  /// and summed pricing and design values are written. The exercise's attribute list manager is
  /// then replaced, default must-have labels are created if none exist, and the question list is
  /// updated.
  /// </summary>
  public void Save()
  {
    // Both calls run before their results are read below: m_colLevelPrices in the row loop and the
    // control's ProhibitionManager near the end.
    this.SaveLevelPricesGrid();
    this.ctlProhibitions.Save();
    // Works on a clone with its name and attributes cleared. The exercise keeps its old list until
    // the assignment near the end, so the copy loop below can still read the old attributes by
    // position.
    CAttributeListManager attributeListManager = this.Exercise.AttributeListManager.Clone();
    attributeListManager.AttributeListName = "";
    attributeListManager.Attributes.RemoveAll();
    if (this.m_oCurAttListComboItem != null)
      attributeListManager.AttributeListName = this.m_oCurAttListComboItem.ToString();
    checked
    {
      // Each grid row becomes exactly one attribute, in row order. Each cell's Value must be a
      // boxed int; a null Value throws when unboxed.
      for (int index = 0; index < this.dgvAttributes.RowCount; ++index)
      {
        DataGridViewIndexableComboBoxCell comboBoxCell = this.dgvAttributes[1, index] as DataGridViewIndexableComboBoxCell;
        int indexableValue1 = (int) comboBoxCell.Value;
        // Value 0 yields a placeholder attribute with no level list or settings of its own.
        if (indexableValue1 == 0)
        {
          attributeListManager.Attributes.Add(new CBaseAttribute()
          {
            AttributeType = EAttributeType.Enum.PLACEHOLDER
          });
        }
        else if (indexableValue1 == 1)
        {
          // Value 1 yields the summed price attribute; its settings come from the pricing controls
          // further down.
          attributeListManager.Attributes.Add(new CBaseAttribute()
          {
            AttributeType = EAttributeType.Enum.SUMMED_PRICE
          });
        }
        else
        {
          // Standard attribute entries start at combo value 2. For example, a stored value of 5
          // gives comboIndex 3, which ComboIdxToLevelListName turns into a level list name.
          int comboIndex = indexableValue1 - 2;
          CAcbcAttribute attribute = new CAcbcAttribute()
          {
            LevelListName = this.ComboIdxToLevelListName(comboIndex)
          };
          // Columns 2 to 5 hold combo indexes for sequence order, preference order, BYO inclusion
          // and must-have/unacceptable inclusion, each converted by its own mapping.
          DataGridViewIndexableComboBoxCell dataGridViewCell1 = (DataGridViewIndexableComboBoxCell) this.dgvAttributes[2, index];
          int comboIndex1 = (int) dataGridViewCell1.Value;
          attribute.SequenceOrder = AcbcSettings.ComboIdxToSequenceOrder(comboIndex1);
          DataGridViewIndexableComboBoxCell dataGridViewCell2 = (DataGridViewIndexableComboBoxCell) this.dgvAttributes[3, index];
          int comboIndex2 = (int) dataGridViewCell2.Value;
          attribute.PreferenceOrder = AcbcSettings.ComboIdxToPreferenceOrder(comboIndex2);
          DataGridViewIndexableComboBoxCell dataGridViewCell3 = (DataGridViewIndexableComboBoxCell) this.dgvAttributes[4, index];
          int indexableValue2 = (int) dataGridViewCell3.Value;
          attribute.IncludeInByo = EYesNo.YesNoOptionToBoolean(indexableValue2);
          DataGridViewIndexableComboBoxCell dataGridViewCell4 = (DataGridViewIndexableComboBoxCell) this.dgvAttributes[5, index];
          int indexableValue3 = (int) dataGridViewCell4.Value;
          attribute.IncludeInMustHavesUnacceptables = EYesNo.YesNoOptionToBoolean(indexableValue3);
          // The row index selects the price list, so m_colLevelPrices needs at least as many
          // entries as the grid has rows. Otherwise ArrayList throws ArgumentOutOfRangeException.
          int index1 = index;
          attribute.LevelPrices = (List<string>) this.m_colLevelPrices[index1];
          attributeListManager.Attributes.Add(attribute);
        }
      }
      // Copies AltSpecDesigns and MissingLevelText from the old attribute at the same position
      // onto the new one. With 3 old and 5 new attributes, positions 0 to 2 are copied and the
      // loop breaks at 3, so rows 3 and 4 keep their defaults. Old attributes that are not
      // CBaseAttribute are skipped.
      for (int index = 0; index < attributeListManager.Attributes.Count; ++index)
      {
        if (index < this.Exercise.AttributeListManager.Attributes.Count)
        {
          IAttribute attribute1 = this.Exercise.AttributeListManager.Attributes[index];
          if (!(attribute1 is CBaseAttribute attribute2))
            continue;
          IAttribute attribute3 = attributeListManager.Attributes[index];
          CBaseAttribute cbaseAttribute = attribute3 as CBaseAttribute;
          cbaseAttribute.AltSpecDesigns = attribute2.AltSpecDesigns;
          cbaseAttribute.MissingLevelText = attribute2.MissingLevelText;
        }
        else
          break;
      }
      // Summed pricing is written only when a summed price row exists; otherwise the clone keeps
      // the pricing values it already carried.
      if (attributeListManager.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE))
      {
        attributeListManager.SummedPricing.BasePrice = this.ctlBasePrice.Text;
        attributeListManager.SummedPricing.PriceVariationAbove = this.ctlPriceVariationAbove.Text;
        attributeListManager.SummedPricing.PriceVariationBelow = this.ctlPriceVariationBelow.Text;
        attributeListManager.SummedPricing.PriceRounding = this.ctlPriceRounding.Text;
        attributeListManager.SummedPricing.AddToRounded = this.ctlAddToRounded.Text;
        attributeListManager.SummedPricing.UsePriceInUnacceptables = this.chkUsePriceInUnacceptables.Checked;
        // Begin value and label are stored only while the check box is on; when it is off, the
        // cloned values remain.
        if (attributeListManager.SummedPricing.UsePriceInUnacceptables)
        {
          attributeListManager.SummedPricing.PriceUnacceptableBegin = this.ctlPriceUnacceptableBegin.TextAsLong;
          attributeListManager.SummedPricing.PriceUnacceptableLabel = this.ctlPriceUnacceptableLabel.Text;
        }
        attributeListManager.SummedPricing.CurrencySymbol = this.ctlCurrencySymbol.Text;
        attributeListManager.SummedPricing.CurrencySymbolPosition = AcbcSettings.ComboIdxToCurrencySymbolPosition(this.cboCurrencySymbolPosition.SelectedIndex);
        attributeListManager.SummedPricing.ThousandsSeparator = this.ctlThousandsSeparator.Text;
        attributeListManager.SummedPricing.ShowDecimals = this.chkShowDecimals.Checked;
        // Separator and decimal count are stored only when decimals are shown; otherwise the
        // cloned values stay.
        if (attributeListManager.SummedPricing.ShowDecimals)
        {
          attributeListManager.SummedPricing.DecimalSeparator = this.ctlDecimalSeparator.Text;
          attributeListManager.SummedPricing.NumDecimals = this.ctlNumDecimals.Text;
        }
      }
      // Takes prohibitions from the manager Initialize handed to ctlProhibitions, which
      // ctlProhibitions.Save processed at the start of this method.
      attributeListManager.Prohibitions = this.ctlProhibitions.AttributeManager.ProhibitionManager;
      // Design parameters, test settings and display options are written directly onto the
      // exercise, not onto the clone.
      this.Exercise.DesignParams.NumScreeners = this.txtNumScreeners.TextAsLong;
      this.Exercise.DesignParams.NumConceptsPerScreeningTask = this.txtNumConceptsPerScreeningTask.TextAsLong;
      this.Exercise.DesignParams.MinAttsToVary = this.txtMinAttsToVary.TextAsLong;
      this.Exercise.DesignParams.MaxAttsToVary = this.txtMaxAttsToVary.TextAsLong;
      this.Exercise.DesignParams.AcbcDesignMethod = AcbcSettings.AcbcDesignOptionToAcbcDesign(this.cboDesignMethod.SelectedIndex);
      this.Exercise.DesignParams.NumUnacceptables = this.txtNumUnacceptables.TextAsLong;
      this.Exercise.DesignParams.NumMustHaves = this.txtNumMustHaves.TextAsLong;
      this.Exercise.DesignParams.MaxProdsIntoChoiceSets = this.txtMaxProdsIntoChoiceSets.TextAsLong;
      this.Exercise.DesignParams.NumConceptsPerChoiceTask = this.txtNumConceptsPerChoiceTask.TextAsLong;
      this.Exercise.DesignParams.NumCalibs = this.txtNumCalibs.TextAsLong;
      this.Exercise.DesignParams.AvoidDominatedConcepts = this.chkAvoidDominated.Checked;
      this.Exercise.DesignParams.IncludeBYOInTournament = this.chkIncludeBYOTournament.Checked;
      this.Exercise.TestDesignSettings.Respondents = this.txtNumResps.TextAsLong;
      this.Exercise.AltColor1 = this.ctlAltColor1.Color;
      this.Exercise.AltColor2 = this.ctlAltColor2.Color;
      this.Exercise.ShowAttLabels = this.chkShowAttLabels.Checked;
      // From here on, Exercise.AttributeListManager is the rebuilt list, so later steps size their
      // data by the new attribute count.
      this.Exercise.AttributeListManager = attributeListManager;
      // Default must-have labels are created only when AtLeastLabels is empty. Each of the three
      // lists gets one entry per new attribute; for 4 attributes, four "At least: " labels, four
      // "At most: " labels and four LEFT alignments. Existing labels are neither resized nor reset
      // here.
      if (this.Exercise.MustHaveTemplate.AtLeastLabels.Count == 0)
      {
        this.Exercise.MustHaveTemplate.AtLeastLabelsAllAtts = "At least: ";
        this.Exercise.MustHaveTemplate.AtLeastLabels.Clear();
        this.Exercise.MustHaveTemplate.AtLeastLabels.Fill<string>("At least: ", attributeListManager.Attributes.Count);
        this.Exercise.MustHaveTemplate.AtMostLabelsAllAtts = "At most: ";
        this.Exercise.MustHaveTemplate.AtMostLabels.Clear();
        this.Exercise.MustHaveTemplate.AtMostLabels.Fill<string>("At most: ", attributeListManager.Attributes.Count);
        this.Exercise.MustHaveTemplate.LeastMostLabelLocationAllAtts = EAlign.Enum.LEFT;
        this.Exercise.MustHaveTemplate.LeastMostLabelLocations.Clear();
        this.Exercise.MustHaveTemplate.LeastMostLabelLocations.Fill<EAlign.Enum>(EAlign.Enum.LEFT, attributeListManager.Attributes.Count);
      }
      // Runs last, so the update sees the exercise with its new attribute list and design values.
      this.AcbcManager.UpdateQuestionList(this.Exercise, this.PreferredQIdx);
    }
  }
}
