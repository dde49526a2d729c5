using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.Forms.Controls;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// AcbcSettings' constructor and the helpers its other parts call to fill the tabs from the
    /// exercise and to keep the attribute grid, the level prices, the conditional displays and the
    /// merged rows in step while the user edits.
    ///
    /// The attribute grid has one row per member of the chosen attribute list. Its combo columns
    /// store the position of the chosen item: column 1 is 0 (not an attribute), 1 (the summed price
    /// attribute) or 2 + the position of a level list in m_oListsInComboOrder; columns 2 and 3 the
    /// sequence and preference orders; columns 4 and 5 the EYesNo option of Include In BYO and
    /// Include In Must-Haves and Unacceptables.
    /// </summary>
    public partial class AcbcSettings
    {
        private const string NotAnAttributeText = "(Not an Attribute)";
        private const string SummedPricingAttText = "Summed Pricing Attribute";
        private static readonly string[] SequenceOrderTexts = { "None", "Low to High", "High to Low" };
        private static readonly string[] PreferenceOrderTexts = { "None", "Worst to Best", "Best to Worst" };

        public AcbcSettings()
        {
            m_oListsInComboOrder = new List<string>();
            m_oCurLevelComboIdx = new CLongArray();
            m_oCurByoComboIdx = new CLongArray();
            m_oCurMustHaveUnacceptablesComboIdx = new CLongArray();
            m_colLevelPrices = new System.Collections.ArrayList();
            m_lLevelPricesAttIdx = -1;
            m_iLastTabIdx = -1;
            m_enumLevelListOption = ContextMenuLevelListOption.PROMPT;
            PreferredQIdx = -1;

            InitializeComponent();
            UserControl_Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Design options

        private object[] GetAcbcDesignOptions()
        {
            return new object[] { "Attribute Balance", "Mixed Approach" };
        }

        private static int AcbcDesignToAcbcDesignOption(EAcbcDesignMethod.Enum enumDesign)
        {
            return enumDesign == EAcbcDesignMethod.Enum.MIXED ? 1 : 0;
        }

        private static EAcbcDesignMethod.Enum AcbcDesignOptionToAcbcDesign(int lOption)
        {
            return lOption == 1 ? EAcbcDesignMethod.Enum.MIXED : EAcbcDesignMethod.Enum.ATTRIBUTE_BALANCE;
        }

        private static int SequenceOrderToComboIdx(ESequenceOrder.Enum enumOrder)
        {
            switch (enumOrder)
            {
                case ESequenceOrder.Enum.LOW_TO_HIGH: return 1;
                case ESequenceOrder.Enum.HIGH_TO_LOW: return 2;
                default: return 0;
            }
        }

        private static int PreferenceOrderToComboIdx(EAprioriRanking.Enum enumOrder)
        {
            switch (enumOrder)
            {
                case EAprioriRanking.Enum.WORST_TO_BEST: return 1;
                case EAprioriRanking.Enum.BEST_TO_WORST: return 2;
                default: return 0;
            }
        }

        #endregion

        #region Attributes tab

        /// <summary>
        /// Offers every list of the study as the attribute list and selects the exercise's one. The
        /// selection is recorded before it is made, so it does not count as a change of list.
        /// </summary>
        private void LoadAttributeListCombo()
        {
            cboAttributeList.ComboBox.Items.Clear();
            m_oCurAttListComboItem = null;

            object oSelected = null;
            for (int i = 0; i < ListManager.Count; i++)
            {
                IList oList = ListManager[i];
                object oItem = AddItemToAttributeListCombo(oList.Name, oList.ListType);
                if (string.Equals(oList.Name, Exercise.AttributeListManager.AttributeListName, StringComparison.OrdinalIgnoreCase))
                {
                    oSelected = oItem;
                }
            }

            if (oSelected != null)
            {
                m_oCurAttListComboItem = oSelected;
                cboAttributeList.ComboBox.SelectedItem = oSelected;
            }
        }

        /// <summary>
        /// Fills the attribute grid from the exercise's attributes, row by row.
        /// </summary>
        private void LoadAttributesTab()
        {
            UpdateAttributesGrid();

            for (int i = 0; i < dgvAttributes.RowCount; i++)
            {
                IAttribute oAttribute = i < Exercise.AttributeListManager.Attributes.Count ? Exercise.AttributeListManager.Attributes[i] : null;
                CAcbcAttribute oAcbcAttribute = oAttribute as CAcbcAttribute;
                CBaseAttribute oBaseAttribute = oAttribute as CBaseAttribute;

                int lLevelCombo = NotAnAttributeComboIdx;
                if (oAcbcAttribute != null)
                {
                    int lListIdx = LevelListNameToComboIdx(oAcbcAttribute.LevelListName);
                    lLevelCombo = lListIdx >= 0 ? lListIdx + StartStandardAttComboIdx : NotAnAttributeComboIdx;
                }
                else if (oBaseAttribute != null && oBaseAttribute.AttributeType == EAttributeType.Enum.SUMMED_PRICE)
                {
                    lLevelCombo = SummedPricingAttComboIdx;
                }

                dgvAttributes[ListLevelsColumn, i].Value = lLevelCombo;
                dgvAttributes[SequenceOrderColumn, i].Value = oAcbcAttribute != null ? SequenceOrderToComboIdx(oAcbcAttribute.SequenceOrder) : 0;
                dgvAttributes[PreferenceOrderColumn, i].Value = oAcbcAttribute != null ? PreferenceOrderToComboIdx(oAcbcAttribute.PreferenceOrder) : 0;
                dgvAttributes[IncludeBYOColumn, i].Value = EYesNo.BooleanToYesNoOption(oAcbcAttribute == null || oAcbcAttribute.IncludeInByo);
                dgvAttributes[IncludeRulesColumn, i].Value = EYesNo.BooleanToYesNoOption(oAcbcAttribute == null || oAcbcAttribute.IncludeInMustHavesUnacceptables);
            }

            UpdateAttributeSettingsAllRows();
            UpdateCurLevelComboNumAtts();
            UpdateCurByoComboNumAtts();
        }

        /// <summary>
        /// Gives the grid one row per member of the chosen attribute list, named after it, and the
        /// level-list column one item per list of the study. New rows start as "not an attribute",
        /// without orders, included in BYO and in Must-Haves/Unacceptables; existing rows keep
        /// their choices.
        /// </summary>
        private void UpdateAttributesGrid()
        {
            m_oListsInComboOrder = new List<string>();
            for (int i = 0; i < ListManager.Count; i++)
            {
                m_oListsInComboOrder.Add(ListManager[i].Name);
            }
            m_oListsInComboOrder.Sort(StringComparer.OrdinalIgnoreCase);

            var oLevelItems = new List<string> { NotAnAttributeText, SummedPricingAttText };
            oLevelItems.AddRange(m_oListsInComboOrder);
            var oYesNoItems = EYesNo.GetYesNoOptions().Cast<object>().Select(o => o.ToString()).ToList();

            SetColumnItems(ListLevelsColumn, oLevelItems);
            SetColumnItems(SequenceOrderColumn, SequenceOrderTexts);
            SetColumnItems(PreferenceOrderColumn, PreferenceOrderTexts);
            SetColumnItems(IncludeBYOColumn, oYesNoItems);
            SetColumnItems(IncludeRulesColumn, oYesNoItems);

            CPredefinedList oAttList = m_oCurAttListComboItem == null ? null : ListManager.GetParentListByName(m_oCurAttListComboItem.ToString());
            int lRows = oAttList == null ? 0 : oAttList.Count;
            dgvAttributes.RowCount = lRows;

            for (int i = 0; i < lRows; i++)
            {
                dgvAttributes[AttributesColumn, i].Value = oAttList[i].Label;
                SetCellItems(ListLevelsColumn, i, oLevelItems);
                SetCellItems(SequenceOrderColumn, i, SequenceOrderTexts);
                SetCellItems(PreferenceOrderColumn, i, PreferenceOrderTexts);
                SetCellItems(IncludeBYOColumn, i, oYesNoItems);
                SetCellItems(IncludeRulesColumn, i, oYesNoItems);

                // A chosen level list that is no longer offered makes the row not an attribute.
                object oLevel = dgvAttributes[ListLevelsColumn, i].Value;
                if (oLevel != null && (int)oLevel >= oLevelItems.Count)
                {
                    dgvAttributes[ListLevelsColumn, i].Value = NotAnAttributeComboIdx;
                }
            }

            InitializeColumn(dgvAttributes, ListLevelsColumn, NotAnAttributeComboIdx);
            InitializeColumn(dgvAttributes, SequenceOrderColumn, 0);
            InitializeColumn(dgvAttributes, PreferenceOrderColumn, 0);
            InitializeColumn(dgvAttributes, IncludeBYOColumn, EYesNo.BooleanToYesNoOption(true));
            InitializeColumn(dgvAttributes, IncludeRulesColumn, EYesNo.BooleanToYesNoOption(true));

            dgvAttributes.Enabled = m_oCurAttListComboItem != null;
        }

        private void UpdateAttributeSettingsAllRows()
        {
            for (int i = 0; i < dgvAttributes.RowCount; i++)
            {
                UpdateAttributeSettingsForRow(i);
            }
        }

        /// <summary>
        /// The order and include columns apply to attributes with a level list only. A row that is
        /// not an attribute has no orders and is in neither BYO nor Must-Haves/Unacceptables; the
        /// summed price row is not in BYO, and whether it is in the Unacceptables follows "Use Price
        /// in Unacceptables" on the Pricing tab.
        /// </summary>
        private void UpdateAttributeSettingsForRow(int lRow)
        {
            int lLevelCombo = (int)dgvAttributes[ListLevelsColumn, lRow].Value;
            bool bAttribute = lLevelCombo >= StartStandardAttComboIdx;

            if (!bAttribute)
            {
                dgvAttributes[SequenceOrderColumn, lRow].Value = 0;
                dgvAttributes[PreferenceOrderColumn, lRow].Value = 0;
                dgvAttributes[IncludeBYOColumn, lRow].Value = EYesNo.BooleanToYesNoOption(false);
                dgvAttributes[IncludeRulesColumn, lRow].Value = EYesNo.BooleanToYesNoOption(
                    lLevelCombo == SummedPricingAttComboIdx && chkUsePriceInUnacceptables.Checked);
            }

            for (int lCol = SequenceOrderColumn; lCol <= IncludeRulesColumn; lCol++)
            {
                DataGridViewCell oCell = dgvAttributes[lCol, lRow];
                oCell.ReadOnly = !bAttribute;
                oCell.Style.BackColor = bAttribute ? SystemColors.Window : SystemColors.ButtonFace;
                oCell.ToolTipText = !bAttribute && lLevelCombo == SummedPricingAttComboIdx && lCol == IncludeRulesColumn ? SummedPriceCellTip : "";
            }
        }

        /// <summary>
        /// Records each row's level-list choice, so a change can be compared with it.
        /// </summary>
        private void UpdateCurLevelComboNumAtts()
        {
            m_oCurLevelComboIdx.RemoveAll();
            for (int i = 0; i < dgvAttributes.RowCount; i++)
            {
                m_oCurLevelComboIdx.Add((int)dgvAttributes[ListLevelsColumn, i].Value);
            }
        }

        /// <summary>
        /// Records each row's Include In BYO and Must-Haves/Unacceptables choices.
        /// </summary>
        private void UpdateCurByoComboNumAtts()
        {
            m_oCurByoComboIdx.RemoveAll();
            m_oCurMustHaveUnacceptablesComboIdx.RemoveAll();
            for (int i = 0; i < dgvAttributes.RowCount; i++)
            {
                m_oCurByoComboIdx.Add((int)dgvAttributes[IncludeBYOColumn, i].Value);
                m_oCurMustHaveUnacceptablesComboIdx.Add((int)dgvAttributes[IncludeRulesColumn, i].Value);
            }
        }

        /// <summary>
        /// The row of the summed price attribute, or -1.
        /// </summary>
        private int SelSummedPricingAttIdx()
        {
            for (int i = 0; i < dgvAttributes.RowCount; i++)
            {
                object oValue = dgvAttributes[ListLevelsColumn, i].Value;
                if (oValue != null && (int)oValue == SummedPricingAttComboIdx)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The levels of the list chosen in a row, or null when the row has none.
        /// </summary>
        private CPredefinedList GetRowLevelList(int lRow)
        {
            if (lRow < 0 || lRow >= dgvAttributes.RowCount)
            {
                return null;
            }
            object oValue = dgvAttributes[ListLevelsColumn, lRow].Value;
            if (oValue == null || (int)oValue < StartStandardAttComboIdx)
            {
                return null;
            }
            return ListManager.GetParentListByName(ComboIdxToLevelListName((int)oValue - StartStandardAttComboIdx));
        }

        private void SetColumnItems(int lCol, IEnumerable<string> oTexts)
        {
            var oTemplate = (DataGridViewIndexableComboBoxCell)dgvAttributes.Columns[lCol].CellTemplate;
            oTemplate.Items.Clear();
            int lIdx = 0;
            foreach (string strText in oTexts)
            {
                oTemplate.Items.Add(new KeyValuePair<string, int>(strText, lIdx++));
            }
        }

        private void SetCellItems(int lCol, int lRow, IEnumerable<string> oTexts)
        {
            var oCell = (DataGridViewIndexableComboBoxCell)dgvAttributes[lCol, lRow];
            oCell.Items.Clear();
            int lIdx = 0;
            foreach (string strText in oTexts)
            {
                oCell.Items.Add(new KeyValuePair<string, int>(strText, lIdx++));
            }
        }

        #endregion

        #region Pricing tab

        /// <summary>
        /// Fills the pricing tab from the exercise's summed pricing; it is used only while some row
        /// is the summed price attribute.
        /// </summary>
        private void LoadPricingTab()
        {
            CSummedPricing oPricing = Exercise.AttributeListManager.SummedPricing;
            ctlBasePrice.Text = oPricing.BasePrice;
            ctlPriceVariationAbove.Text = oPricing.PriceVariationAbove;
            ctlPriceVariationBelow.Text = oPricing.PriceVariationBelow;
            ctlPriceRounding.Text = oPricing.PriceRounding;
            ctlAddToRounded.Text = oPricing.AddToRounded;
            chkUsePriceInUnacceptables.Checked = oPricing.UsePriceInUnacceptables;
            ctlPriceUnacceptableBegin.TextAsLong = oPricing.PriceUnacceptableBegin;
            ctlPriceUnacceptableLabel.Text = oPricing.PriceUnacceptableLabel;
            ctlCurrencySymbol.Text = oPricing.CurrencySymbol;
            cboCurrencySymbolPosition.SelectedIndex = CurrencySymbolPositionToComboIdx(oPricing.CurrencySymbolPosition);
            ctlThousandsSeparator.Text = oPricing.ThousandsSeparator;
            chkShowDecimals.Checked = oPricing.ShowDecimals;
            ctlDecimalSeparator.Text = oPricing.DecimalSeparator;
            ctlNumDecimals.Text = oPricing.NumDecimals;

            UpdateLevelPricesNumAtts();
            for (int i = 0; i < dgvAttributes.RowCount; i++)
            {
                UpdateLevelPricesNumLevs(i);
            }
            UpdateLevelPricesCombo();
            EnableSummedPricing(SelSummedPricingAttIdx() > -1);
        }

        /// <summary>
        /// Keeps one price list per attribute row; rows added get an empty one.
        /// </summary>
        private void UpdateLevelPricesNumAtts()
        {
            while (m_colLevelPrices.Count < dgvAttributes.RowCount)
            {
                m_colLevelPrices.Add(new List<string>());
            }
            while (m_colLevelPrices.Count > dgvAttributes.RowCount)
            {
                m_colLevelPrices.RemoveAt(m_colLevelPrices.Count - 1);
            }
            m_lLevelPricesAttIdx = -1;
        }

        /// <summary>
        /// Gives the row's price list one price per level of its level list; prices of levels that
        /// are gone are dropped, new levels get an empty price.
        /// </summary>
        private void UpdateLevelPricesNumLevs(int lRow)
        {
            if (lRow < 0 || lRow >= m_colLevelPrices.Count)
            {
                return;
            }
            CPredefinedList oLevels = GetRowLevelList(lRow);
            int lNumLevels = oLevels == null ? 0 : oLevels.Count;
            List<string> lstPrices = (List<string>)m_colLevelPrices[lRow];
            while (lstPrices.Count < lNumLevels)
            {
                lstPrices.Add("");
            }
            if (lstPrices.Count > lNumLevels)
            {
                lstPrices.RemoveRange(lNumLevels, lstPrices.Count - lNumLevels);
            }
        }

        /// <summary>
        /// Offers one entry per attribute row, so an entry's position is its row, and shows the
        /// prices of the first attribute with levels.
        /// </summary>
        private void UpdateLevelPricesCombo()
        {
            int lPrevious = m_lLevelPricesAttIdx;
            cboLevelPrices.Items.Clear();
            for (int i = 0; i < dgvAttributes.RowCount; i++)
            {
                cboLevelPrices.Items.Add((i + 1) + ". " + Convert.ToString(dgvAttributes[AttributesColumn, i].Value));
            }

            int lSelect = lPrevious >= 0 && lPrevious < cboLevelPrices.Items.Count && GetRowLevelList(lPrevious) != null ? lPrevious : -1;
            for (int i = 0; lSelect == -1 && i < dgvAttributes.RowCount; i++)
            {
                if (GetRowLevelList(i) != null)
                {
                    lSelect = i;
                }
            }

            m_lLevelPricesAttIdx = lSelect;
            cboLevelPrices.SelectedIndex = lSelect;
            UpdateLevelPricesGrid();
        }

        /// <summary>
        /// Shows the levels of the chosen attribute with their prices.
        /// </summary>
        private void UpdateLevelPricesGrid()
        {
            CPredefinedList oLevels = GetRowLevelList(m_lLevelPricesAttIdx);
            if (oLevels == null)
            {
                dgvLevelPrices.RowCount = 0;
            }
            else
            {
                UpdateLevelPricesNumLevs(m_lLevelPricesAttIdx);
                List<string> lstPrices = (List<string>)m_colLevelPrices[m_lLevelPricesAttIdx];
                dgvLevelPrices.RowCount = oLevels.Count;
                for (int j = 0; j < oLevels.Count; j++)
                {
                    dgvLevelPrices[0, j].Value = oLevels[j].Label;
                    dgvLevelPrices[1, j].Value = lstPrices[j];
                }
            }
            cmdEditLevelPricesText.Enabled = SelSummedPricingAttIdx() > -1 && dgvLevelPrices.RowCount > 0;
        }

        /// <summary>
        /// Keeps the prices shown in the grid (including a price being typed) in the price list of
        /// the attribute they belong to.
        /// </summary>
        private void SaveLevelPricesGrid()
        {
            if (m_lLevelPricesAttIdx < 0 || m_lLevelPricesAttIdx >= m_colLevelPrices.Count)
            {
                return;
            }
            if (dgvLevelPrices.IsCurrentCellInEditMode)
            {
                dgvLevelPrices.EndEdit();
            }

            List<string> lstPrices = (List<string>)m_colLevelPrices[m_lLevelPricesAttIdx];
            for (int j = 0; j < dgvLevelPrices.RowCount && j < lstPrices.Count; j++)
            {
                lstPrices[j] = Convert.ToString(dgvLevelPrices[1, j].Value) ?? "";
            }
        }

        #endregion

        #region Conditional display tab

        /// <summary>
        /// Lists the exercise's conditional displays, which use the attributes as the grid shows
        /// them.
        /// </summary>
        private void LoadCondDisplayTab()
        {
            CAttributeManager oAttMgr = CreateAttributeManagerFromUI();
            CCondRelManager oManager = Exercise.AttributeListManager.CondRelManager;

            lvCondDisplay.BeginUpdate();
            lvCondDisplay.Items.Clear();
            for (int i = 0; i < oManager.Count; i++)
            {
                CCondDisplayAcbc oCondDisplay = (CCondDisplayAcbc)oManager[i];
                oCondDisplay.AttributeManager = oAttMgr;
                InsertCondDisplayInList(i, oCondDisplay);
            }
            lvCondDisplay.EndUpdate();

            UpdateCondDisplaySettings();
        }

        /// <summary>
        /// After a change of attributes or level lists the displays are listed again.
        /// </summary>
        private void UpdateCondDisplay()
        {
            LoadCondDisplayTab();
        }

        /// <summary>
        /// Shows a display again at its place in the list, keeping whether it is selected.
        /// </summary>
        private void UpdateCondDisplayInList(int lIndex, CCondDisplayAcbc oCondDisplay)
        {
            bool bSelected = lIndex < lvCondDisplay.Items.Count && lvCondDisplay.Items[lIndex].Selected;
            if (lIndex < lvCondDisplay.Items.Count)
            {
                lvCondDisplay.Items.RemoveAt(lIndex);
            }
            InsertCondDisplayInList(lIndex, oCondDisplay);
            lvCondDisplay.Items[lIndex].Selected = bSelected;
        }

        /// <summary>
        /// The settings below the list show the one selected display; with none or several
        /// selected they are cleared and disabled.
        /// </summary>
        private void UpdateCondDisplaySettings()
        {
            int lSelected = lvCondDisplay.SelectedIndices.Count;
            cmdCondDisplayEditTable.Enabled = lSelected == 1;
            cmdCondDisplayDelete.Enabled = lSelected > 0;
            cmdCondDisplayMoveUp.Enabled = lSelected > 0;
            cmdCondDisplayMoveDown.Enabled = lSelected > 0;

            m_bRefreshingCondDisplay = true;
            try
            {
                CCondDisplayAcbc oCondDisplay = SelectedCondDisplay();
                fraCondDisplaySettings.Enabled = oCondDisplay != null;

                cboCondDisplayReplaceAttribute.Items.Clear();
                if (oCondDisplay == null)
                {
                    chkCondDisplayInByo.Checked = false;
                    chkCondDisplayAfterByo.Checked = false;
                    cboCondDisplayByoPosition.SelectedIndex = -1;
                    cboCondDisplayAfterByoPosition.SelectedIndex = -1;
                    ctlCondDisplayByoWidth.Text = "";
                    ctlCondDisplayByoHeight.Text = "";
                    ctlCondDisplayByoDefaultText.Text = "";
                    ctlCondDisplayAttributeLabel.Text = "";
                }
                else
                {
                    FillCondDisplayPositionCombos();
                    chkCondDisplayInByo.Checked = oCondDisplay.DisplayInByo;
                    cboCondDisplayByoPosition.SelectedIndex = CondDisplayByoPositionToComboIdx(oCondDisplay.DisplayInByoPosition);
                    ctlCondDisplayByoWidth.Text = oCondDisplay.ByoWidth > 0 ? oCondDisplay.ByoWidth.ToString() : "";
                    ctlCondDisplayByoHeight.Text = oCondDisplay.ByoHeight > 0 ? oCondDisplay.ByoHeight.ToString() : "";
                    ctlCondDisplayByoDefaultText.Text = oCondDisplay.ByoDefaultText ?? "";

                    chkCondDisplayAfterByo.Checked = oCondDisplay.DisplayAfterByo;
                    cboCondDisplayAfterByoPosition.SelectedIndex = CondDisplayAfterByoPositionToComboIdx(oCondDisplay.DisplayAfterByoPosition);
                    CAttributeManager oAttMgr = CreateAttributeManagerFromUI();
                    for (int i = 0; i < oCondDisplay.CondRelTable.AttributeCount; i++)
                    {
                        int lAttIdx = oCondDisplay.CondRelTable.GetAttributeIndex(i);
                        string strAtt = lAttIdx < oAttMgr.Count ? oAttMgr[lAttIdx].Text : "";
                        cboCondDisplayReplaceAttribute.Items.Add((lAttIdx + 1) + ". " + strAtt);
                    }
                    cboCondDisplayReplaceAttribute.SelectedIndex = Math.Max(oCondDisplay.CondRelTable.FindAttPosition(oCondDisplay.ReplacedAttributeIdx),
                        cboCondDisplayReplaceAttribute.Items.Count > 0 ? 0 : -1);
                    ctlCondDisplayAttributeLabel.Text = oCondDisplay.AttributeLabel ?? "";
                }
            }
            finally
            {
                m_bRefreshingCondDisplay = false;
            }

            RefreshCondDisplayInByoUI();
            RefreshCondDisplayAfterByoUI();
        }

        /// <summary>
        /// Stores the settings below the list into the selected display and shows it again in the
        /// list. Changes made while the settings are being filled are not stored.
        /// </summary>
        private void SaveCondDisplaySettings()
        {
            if (m_bRefreshingCondDisplay)
            {
                return;
            }
            CCondDisplayAcbc oCondDisplay = SelectedCondDisplay();
            if (oCondDisplay == null)
            {
                return;
            }

            oCondDisplay.DisplayInByo = chkCondDisplayInByo.Checked;
            if (cboCondDisplayByoPosition.SelectedIndex >= 0)
            {
                oCondDisplay.DisplayInByoPosition = CondDisplayComboIdxToByoPosition(cboCondDisplayByoPosition.SelectedIndex);
            }
            oCondDisplay.ByoWidth = ctlCondDisplayByoWidth.TextAsLong;
            oCondDisplay.ByoHeight = ctlCondDisplayByoHeight.TextAsLong;
            oCondDisplay.ByoDefaultText = ctlCondDisplayByoDefaultText.Text;

            oCondDisplay.DisplayAfterByo = chkCondDisplayAfterByo.Checked;
            if (cboCondDisplayAfterByoPosition.SelectedIndex >= 0)
            {
                oCondDisplay.DisplayAfterByoPosition = CondDisplayComboIdxToAfterByoPosition(cboCondDisplayAfterByoPosition.SelectedIndex);
            }
            oCondDisplay.ReplacedAttributeIdx = oCondDisplay.DisplayAfterByoPosition == EConditionalTextPosition.Enum.ATTRIBUTE && cboCondDisplayReplaceAttribute.SelectedIndex >= 0
                ? CondDisplayComboIdxToReplacedAttributeIdx(oCondDisplay)
                : -1;
            oCondDisplay.AttributeLabel = ctlCondDisplayAttributeLabel.Text;

            int lIndex = lvCondDisplay.SelectedIndices[0];
            m_bRefreshingCondDisplay = true;
            try
            {
                UpdateCondDisplayInList(lIndex, oCondDisplay);
            }
            finally
            {
                m_bRefreshingCondDisplay = false;
            }
        }

        /// <summary>
        /// The BYO position and size settings are used only while the display is shown in the BYO;
        /// the size only for a custom position.
        /// </summary>
        private void RefreshCondDisplayInByoUI()
        {
            bool bInByo = fraCondDisplaySettings.Enabled && chkCondDisplayInByo.Checked;
            bool bCustom = bInByo && CondDisplayComboIdxToByoPosition(cboCondDisplayByoPosition.SelectedIndex) == EConditionalTextPosition.Enum.CUSTOM;
            lblCondDisplayByoPosition.Enabled = cboCondDisplayByoPosition.Enabled = bInByo;
            lblCondDisplayByoDefaultText.Enabled = ctlCondDisplayByoDefaultText.Enabled = bInByo;
            lblCondDisplayByoWidth.Enabled = ctlCondDisplayByoWidth.Enabled = lblCondDisplayByoWidthPixels.Enabled = bCustom;
            lblCondDisplayByoHeight.Enabled = ctlCondDisplayByoHeight.Enabled = lblCondDisplayByoHeightPixels.Enabled = bCustom;
        }

        /// <summary>
        /// The after-BYO position is used only while the display is shown after the BYO; the
        /// attribute it replaces only for the "Replace Attribute" position.
        /// </summary>
        private void RefreshCondDisplayAfterByoUI()
        {
            bool bAfterByo = fraCondDisplaySettings.Enabled && chkCondDisplayAfterByo.Checked;
            bool bReplace = bAfterByo && cboCondDisplayAfterByoPosition.SelectedIndex >= 0
                && CondDisplayComboIdxToAfterByoPosition(cboCondDisplayAfterByoPosition.SelectedIndex) == EConditionalTextPosition.Enum.ATTRIBUTE;
            lblCondDisplayAfterByoPosition.Enabled = cboCondDisplayAfterByoPosition.Enabled = bAfterByo;
            lblCondDisplayReplaceAttribute.Enabled = cboCondDisplayReplaceAttribute.Enabled = bReplace;
            lblCondDisplayAttributeLabel.Enabled = ctlCondDisplayAttributeLabel.Enabled = bAfterByo;
        }

        private CCondDisplayAcbc SelectedCondDisplay()
        {
            if (lvCondDisplay.SelectedIndices.Count != 1)
            {
                return null;
            }
            int lIndex = lvCondDisplay.SelectedIndices[0];
            CCondRelManager oManager = Exercise.AttributeListManager.CondRelManager;
            return lIndex < oManager.Count ? oManager[lIndex] as CCondDisplayAcbc : null;
        }

        /// <summary>
        /// The position combos follow the order of CondDisplayByoPositionToComboIdx and
        /// CondDisplayAfterByoPositionToComboIdx.
        /// </summary>
        private void FillCondDisplayPositionCombos()
        {
            if (cboCondDisplayByoPosition.Items.Count == 0)
            {
                cboCondDisplayByoPosition.Items.AddRange(new object[] { "Top", "Bottom", "Left", "Right", "Custom" });
            }
            if (cboCondDisplayAfterByoPosition.Items.Count == 0)
            {
                cboCondDisplayAfterByoPosition.Items.AddRange(new object[] { "Top", "Bottom", "Replace Attribute" });
            }
        }

        #endregion

        #region Merged rows tab

        /// <summary>
        /// Lists the merged row groups: the attributes each merges and its label.
        /// </summary>
        private void LoadMergedRowsTab()
        {
            CAttributeManager oAttMgr = CreateAttributeManagerFromUI();
            lvMergedRows.BeginUpdate();
            lvMergedRows.Items.Clear();
            foreach (CMergedRowGroup oGroup in Exercise.MergedRowManager.Groups)
            {
                string strAttributes = string.Join(", ", oGroup.AttributesInvolved.Select(a =>
                    a >= 0 && a < oAttMgr.Count ? oAttMgr[a].Text : "Attribute " + (a + 1)));
                lvMergedRows.Items.Add(new ListViewItem(new[] { strAttributes, oGroup.MergedRowLabel ?? "" }));
            }
            lvMergedRows.EndUpdate();
            cmdEditMergedRows.Enabled = cmdDeleteMergedRows.Enabled = lvMergedRows.Items.Count > 0;
        }

        #endregion
    }
}
