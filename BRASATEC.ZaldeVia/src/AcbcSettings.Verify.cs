/*
 * Validation and event handling for the ACBC settings control, part of a partial UserControl
 * class. Verify first pushes the page's settings into Exercise.AttributeListManager. It then
 * checks the attributes grid, the pricing fields, prohibitions, the design counts and the
 * conditional displays in that order, and stops at the first failure after selecting the tab that
 * holds the bad value, focusing it and usually showing a message. VerifyLevelLists and
 * VerifyPriceForTestDesign are narrower checks that follow the same select, warn and return false
 * pattern. The remaining handlers keep the level-price view, the chosen attribute list and the
 * conditional display list in step with the model held in
 * Exercise.AttributeListManager.CondRelManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.Forms.Controls;
using BRASATEC.Forms;

namespace BRASATEC.ZaldeVia
{
	public partial class AcbcSettings : System.Windows.Forms.UserControl, IQuickPrint
	{
		/// <summary>
		/// Returns true only when every check passes. On the first failing check it returns false,
		/// leaving the user on the tab and control that need correcting. The later checks on
		/// CondRelManager and PriceAdjustments read the model that the first call fills, so that
		/// call must stay first.
		/// </summary>
		public bool Verify()
		{
			int lIdx;
			int lNumScreeners;
			int lNumConceptsPerScreeningTask;
			int lMinAttsToVary;
			int lNumConceptsPerChoiceTask;
			int lMaxProdsIntoChoiceSets;
			int lRowIdx;
			int lMaxProdsIntoChoiceSetsUpperLimit;
			NumericValidator oValidator;
			IList oConstructedList;
			bool bSummedPriceAttFound;
			CCondDisplayAcbc oCondDisplayAcbc;
			// Despite its name, this becomes true as soon as any attribute other than the summed
			// pricing one has Include in BYO set to yes. Several later checks use it to mean "a
			// BYO question exists".
			bool bShowPriceInUnacceptables = false;

			//To verify all of the data on the ACBC tab:
			//First load the settings off the page into Exercise.AttributeListManager
			this.tabSettings_SelectedIndexChanged(this.tabSettings, System.EventArgs.Empty);

			// Every later lookup by attribute list name needs a selection, so an empty combo box
			// ends the check here.
			if (this.cboAttributeList.ComboBox.SelectedIndex == -1)
			{
				System.Windows.Forms.MessageBox.Show("Please choose a List of Attributes.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				this.cboAttributeList.ComboBox.Focus();
				return false;
			}

			//Check the attribute prices tab...
			bSummedPriceAttFound = false;

			// SelectedItem is known to be set because of the return above. For a constructed list,
			// the parent list is used instead, and only the flag set here is used later in this
			// method.
			oConstructedList = ListManager.GetListByName(this.cboAttributeList.ComboBox.SelectedItem.ToString());
			bool bUsingConstructedList = false;
			if (oConstructedList.ListType == EListType.Enum.CONSTRUCTED)
			{
				bUsingConstructedList = true;
				oConstructedList = ListManager.GetParentListByName(oConstructedList.Name);
			}			

			for (int i = 0; i < this.dgvAttributes.RowCount; i++)
			{
				// Column 1 holds the combo index of the row's level-list choice. A value of 1
				// marks the summed pricing attribute, and values of 2 or more point to a level
				// list.
				lIdx = (int)((DataGridViewIndexableComboBoxCell)this.dgvAttributes[1, i]).Value;

				if (lIdx == 1)
				{
					// A second row with index 1 fails at once, with the grid cursor placed on that
					// second row, so at most one summed pricing attribute can pass.
					if (bSummedPriceAttFound)
					{
						//Only one attribute is allowed to be a price attribute
						tabSettings.SelectTab(0);
						dgvAttributes.CurrentCell = dgvAttributes[1, i];
						dgvAttributes.Focus();

						System.Windows.Forms.MessageBox.Show("Only one attribute may be marked as a \"Summed Pricing Attribute\".", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return false;
					}
					bSummedPriceAttFound = true;
				}

				// Column 4 is the Include in BYO yes/no cell. The summed pricing row never counts.
				// When a constructed list is in use, a row whose combo index is 0 does not count
				// either.
				if (EYesNo.YesNoOptionToBoolean((int) ((DataGridViewIndexableComboBoxCell) dgvAttributes[4, i]).Value))
				{
					if ((lIdx != 1) && (bUsingConstructedList == false || lIdx != 0))
					{
						bShowPriceInUnacceptables = true;
					}
				}
				
				// Subtracting 2 turns the combo index into a level-list index. The summed pricing
				// row (1) and index 0 become negative, so they skip the order checks.
				lIdx = lIdx - 2;
				if (lIdx >= 0)
				{
					int lComboIdx = (int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[3, i]).Value;
					// Column 3 is the preference order and column 2 the sequence order. A
					// preference order other than none is only valid when the sequence order is
					// also something other than none.
					if ((int) ComboIdxToPreferenceOrder(lComboIdx) != (int) ((int) ESequenceOrder.Enum.SEQ_NONE))
					{
						lComboIdx = (int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[2, i]).Value;
						if ((int) ComboIdxToSequenceOrder(lComboIdx) == (int) ((int) ESequenceOrder.Enum.SEQ_NONE))
						{
							//Preference orders may not be used with a concept separation order of "none"
							this.tabSettings.SelectTab(0);
							this.dgvAttributes.CurrentCell = this.dgvAttributes[2, i];
							this.dgvAttributes.Focus();

							// The name is looked up with the already reduced level-list index, not
							// the raw combo index.
							string attributeListName = ComboIdxToLevelListName(lIdx);
							System.Windows.Forms.MessageBox.Show("Level List '" + attributeListName + "': Preference Order may not be specified when the Sequence Order is set to 'None'.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
							return false;
						}
					}
				}
			}

			// SelSummedPricingAttIdx returns the grid row of the summed pricing attribute or -1.
			// The whole pricing section, including level prices and price adjustments, is checked
			// only when such a row exists.
			if (this.SelSummedPricingAttIdx() > -1)
			{
				//Check base price settings
				if (!this.ctlBasePrice.Verify(this.lblBasePrice.Text))
				{
					this.tabSettings.SelectTab(1);
					this.ctlBasePrice.Focus();
					return false;
				}
				if (!this.ctlPriceVariationAbove.Verify("Price Variation Above"))
				{
					this.tabSettings.SelectTab(1);
					this.ctlPriceVariationAbove.Focus();
					return false;
				}
				if (!this.ctlPriceVariationBelow.Verify("Price Variation Below"))
				{
					this.tabSettings.SelectTab(1);
					this.ctlPriceVariationBelow.Focus();
					return false;
				}
				if (!this.ctlPriceRounding.Verify(this.lblPriceRounding.Text))
				{
					this.tabSettings.SelectTab(1);
					this.ctlPriceRounding.Focus();
					return false;
				}
				if (!this.ctlAddToRounded.Verify("Add To Rounded Price"))
				{
					this.tabSettings.SelectTab(1);
					this.ctlAddToRounded.Focus();
					return false;
				}
				// The unacceptable-price start and label are checked only while the option is
				// ticked. The start value only has to be numeric.
				if (this.chkUsePriceInUnacceptables.Checked)
				{
					if (!this.ctlPriceUnacceptableBegin.VerifyIsNumeric(this.lblPriceUnacceptableBegin.Text))
					{
						this.tabSettings.SelectTab(1);
						this.ctlPriceUnacceptableBegin.Focus();
						return false;
					}
					if (!this.ctlPriceUnacceptableLabel.Verify(this.lblPriceUnacceptableLabel.Text))
					{
						this.tabSettings.SelectTab(1);
						this.ctlPriceUnacceptableLabel.Focus();
						return false;
					}
				}
				if (!this.ctlCurrencySymbol.Verify(this.lblCurrencySymbol.Text))
				{
					this.tabSettings.SelectTab(1);
					this.ctlCurrencySymbol.Focus();
					return false;
				}
				if (!this.ctlThousandsSeparator.Verify(this.lblThousandsSeparator.Text))
				{
					this.tabSettings.SelectTab(1);
					this.ctlThousandsSeparator.Focus();
					return false;
				}
				// The decimal separator and the number of decimals, 0 to 10, matter only when
				// decimals are shown.
				if (this.chkShowDecimals.Checked)
				{
					if (!this.ctlDecimalSeparator.Verify(this.lblDecimalSeparator.Text))
					{
						this.tabSettings.SelectTab(1);
						this.ctlDecimalSeparator.Focus();
						return false;
					}
					if (!this.ctlNumDecimals.VerifyBetween(this.lblNumDecimals.Text, 0, 10))
					{
						this.tabSettings.SelectTab(1);
						this.ctlNumDecimals.Focus();
						return false;
					}
				}


				//Check level prices
				for (int i = 0; i < this.dgvAttributes.RowCount; i++)
				{
					// Only rows tied to a level list (combo index 2 or more) have level prices.
					// Their row index i is also the index into m_colLevelPrices.
					lIdx = (int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[1, i]).Value - 2;
					if (lIdx >= 0)
					{
						lRowIdx = i;
						// The validator accepts decimals, negatives and script. Empty entries are
						// skipped below, so only filled-in prices are checked.
						oValidator = new NumericValidator();
						oValidator.AllowDecimal = true;
						oValidator.AllowEmpty = true;
						oValidator.AllowNegative = true;
						oValidator.AllowScript = true;

						List<string> lstPrices = (List<string>) m_colLevelPrices[lRowIdx];
						for (int j = 0; j < lstPrices.Count; j++)
						{
							// Blank prices are ignored, so an attribute with no prices entered
							// always passes this loop.
							if (((string) lstPrices[j] != ""))
							{
								// Once any attribute is in the BYO, a price on a row whose own
								// Include in BYO is no is rejected. For example, if row 1 is yes
								// and row 3 is no, a price on row 3 fails with "Attribute 3". If
								// no row is in the BYO, prices on any row are allowed.
								if (bShowPriceInUnacceptables &&
									!EYesNo.YesNoOptionToBoolean((int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[4, i]).Value))
								{
									this.tabSettings.SelectTab(1);
									// Switching cboLevelPrices makes its handler load that
									// attribute's prices into dgvLevelPrices, so the row to focus
									// is then on screen.
									this.cboLevelPrices.SelectedIndex = lRowIdx;
									this.dgvLevelPrices.Focus();

									System.Windows.Forms.MessageBox.Show("Attribute " + (lRowIdx + 1) + " may not use Level Prices because Include in BYO is set to 'No' for that attribute.  Please delete the price for all levels of the attribute.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
									return false;
								}

								// The description is set before Verify so that LastError names the
								// exact attribute and level, both shown 1-based.
								oValidator.Description = "Attribute " + (lRowIdx + 1) + " Level " + (j + 1);
								oValidator.Text = (string) lstPrices[j];
								if (!oValidator.Verify())
								{
									this.tabSettings.SelectTab(1);
									this.cboLevelPrices.SelectedIndex = lRowIdx;
									this.dgvLevelPrices.CurrentCell = this.dgvLevelPrices[1, j];
									this.dgvLevelPrices.Focus();

									System.Windows.Forms.MessageBox.Show(oValidator.LastError, "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
									return false;
								}
							}
						}
					}
				}
				
				
				// Uses the same rule as the level prices: when a BYO exists, price adjustments may
				// only involve attributes that are themselves in the BYO.
				if (bShowPriceInUnacceptables)
				{
					for (int i = 0; i < this.dgvAttributes.RowCount; i++)
					{
						lIdx = (int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[1, i]).Value - 2;
						if (lIdx >= 0)
						{
							lRowIdx = i;

							if (!EYesNo.YesNoOptionToBoolean((int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[4, i]).Value) &&
								Exercise.AttributeListManager.PriceAdjustments.UsesAtt(lRowIdx))
							{
								this.tabSettings.SelectTab(1);
								this.cmdPriceAdjustments.Focus();
								System.Windows.Forms.MessageBox.Show("Attribute " + (lRowIdx + 1) + " may not be involved in Price Adjustments because Include in BYO is set to 'No' for that attribute.  Please remove the price adjustments involving the attribute.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
								return false;
							}
						}
					}
				}
			}

			// The prohibitions control shows its own message. Only the tab and focus are handled
			// here.
			if (!this.ctlProhibitions.Verify(false))
			{
				this.tabSettings.SelectTab(3);
				this.ctlProhibitions.Focus();
				return false;
			}


			// VerifyBetween presumably reports its own error using the label text, since no
			// message is shown here. The bounds are inclusive ranges such as 0 to 500 screeners.
			if (!this.txtNumScreeners.VerifyBetween(this.lblNumScreeners.Text, 0, 500))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumScreeners.Focus();
				return false;
			}
			lNumScreeners = this.txtNumScreeners.TextAsLong;

			if (!this.txtNumConceptsPerScreeningTask.VerifyBetween(this.lblNumConceptsPerScreeningTask.Text, 0, 12))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumConceptsPerScreeningTask.Focus();
				return false;
			}
			lNumConceptsPerScreeningTask = this.txtNumConceptsPerScreeningTask.TextAsLong;

			if (!this.txtMinAttsToVary.VerifyBetween(this.lblMinAttsToVary.Text, 0, 100))
			{
				this.tabSettings.SelectTab(4);
				this.txtMinAttsToVary.Focus();
				return false;
			}
			// An entry of 0 is raised to 1 before it is used as the lower bound of the maximum.
			// With min 0, the maximum must therefore be 1 to 100. With min 5, it must be 5 to 100.
			lMinAttsToVary = Math.Max(this.txtMinAttsToVary.TextAsLong, 1);

			if (!this.txtMaxAttsToVary.VerifyBetween(this.lblMaxAttsToVary.Text, lMinAttsToVary, 100))
			{
				this.tabSettings.SelectTab(4);
				this.txtMaxAttsToVary.Focus();
				return false;
			}
			
			if (!this.txtNumUnacceptables.VerifyBetween(this.lblNumUnacceptables.Text, 0, 500))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumUnacceptables.Focus();
				return false;
			}
			// With no screeners, there are no screening tasks to take unacceptables from, so any
			// non-zero value is refused. The same rule applies to must-haves below.
			if ((lNumScreeners == 0) && (this.txtNumUnacceptables.TextAsLong != 0))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumUnacceptables.Focus();
				System.Windows.Forms.MessageBox.Show("The value for \"" + lblNumUnacceptables.Text + "\" must be 0 when \"" + lblNumScreeners.Text + "\" is 0.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				return false;
			}
			
			if (!this.txtNumMustHaves.VerifyBetween(this.lblNumMustHaves.Text, 0, 500))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumMustHaves.Focus();
				return false;
			}
			if ((lNumScreeners == 0) && (this.txtNumMustHaves.TextAsLong != 0))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumMustHaves.Focus();
				System.Windows.Forms.MessageBox.Show("The value for \"" + lblNumMustHaves.Text + "\" must be 0 when \"" + lblNumScreeners.Text + "\" is 0.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				return false;
			}


			// A choice task must show 2 or 3 concepts. The value read here becomes the lower bound
			// for the maximum number of products.
			if (!this.txtNumConceptsPerChoiceTask.VerifyBetween(this.lblNumConceptsPerChoiceTask.Text, 2, 3))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumConceptsPerChoiceTask.Focus();
				return false;
			}
			lNumConceptsPerChoiceTask = this.txtNumConceptsPerChoiceTask.TextAsLong;

			
			// A fresh validator holds the raw text of the max products field for the two checks
			// that follow. The field's TextAsLong is read only after both pass.
			oValidator = new NumericValidator();
			oValidator.Text = this.txtMaxProdsIntoChoiceSets.Text;

			//Check that MaxProductsIntoChoiceSets <= NumScreeners * NumConceptsPerChoiceTask.
			//Wasteful to have too many screeners to fill all of the choice sets.
			if (lNumScreeners == 0 || lNumConceptsPerScreeningTask == 0)
			{
				// 500 is used as the limit when either factor is zero. Otherwise the limit is the
				// product of the two: for example, 4 screeners times 5 concepts per screening task
				// allows at most 20.
				lMaxProdsIntoChoiceSetsUpperLimit = 500;
			}
			else
			{
				lMaxProdsIntoChoiceSetsUpperLimit = lNumConceptsPerScreeningTask * lNumScreeners;
			}
			if (!oValidator.VerifyLessThanOrEqual(lMaxProdsIntoChoiceSetsUpperLimit))
			{
				this.tabSettings.SelectTab(4);
				this.txtMaxProdsIntoChoiceSets.Focus();
				System.Windows.Forms.MessageBox.Show("The value for \"" + this.lblMaxProdsIntoChoiceSets.Text + "\" must be less than or equal to " + lMaxProdsIntoChoiceSetsUpperLimit + " (\"" + this.lblNumScreeners.Text + "\" times \"" + this.lblNumConceptsPerChoiceTask.Text + "\").", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				return false;
			}
			// The value must be 0 or lie between the concepts per choice task and 500. With 3
			// concepts, 0 and 3 to 500 pass, while 1 or 2 fail.
			if (!oValidator.VerifyZeroOrBetween((double) lNumConceptsPerChoiceTask, 500))
			{
				this.tabSettings.SelectTab(4);
				this.txtMaxProdsIntoChoiceSets.Focus();
				System.Windows.Forms.MessageBox.Show(oValidator.LastError, "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				return false;
			}
			lMaxProdsIntoChoiceSets = this.txtMaxProdsIntoChoiceSets.TextAsLong;
			

			// Calibrations must be 0 or 4 to 10, and must be 0 when the maximum number of products
			// is 0.
			if (!this.txtNumCalibs.VerifyZeroOrBetween(this.lblNumCalibs.Text, 4, 10))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumCalibs.Focus();
				return false;
			}
			if (lMaxProdsIntoChoiceSets == 0 && this.txtNumCalibs.TextAsLong != 0)
			{
				this.txtNumCalibs.Focus();
				System.Windows.Forms.MessageBox.Show("The value for \"" + this.lblNumCalibs.Text + "\" must be 0 when \"" + this.lblMaxProdsIntoChoiceSets.Text + "\" is 0.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				return false;
			}
			

			//Test stuffies
			if (!this.txtNumResps.VerifyGreaterThanOrEqual(this.lblNumTestResps.Text, 0))
			{
				this.tabSettings.SelectTab(4);
				this.txtNumResps.Focus();
				return false;
			}

			
			// Including the BYO in the tournament needs at least one attribute in the BYO, which
			// is what the flag above records.
			if ((this.cboAttributeList.ComboBox.SelectedIndex != -1) && (bShowPriceInUnacceptables == false))
			{
				// include BYO was checked and BYO was not included

				if (this.chkIncludeBYOTournament.Checked)
				{
					this.tabSettings.SelectTab(4);
					this.chkIncludeBYOTournament.Focus();
					System.Windows.Forms.MessageBox.Show("The BYO cannot be included in the tournament if no BYO question has been asked.  Either specify that the BYO should not be included in the tournament or go to the Attributes tab to specify that at least one attribute should be included in the BYO question.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					return false;
				}
			}

			// Conflict checking for ConditionalDisplayRepAttributes within row.
			for (int i = 0; i < Exercise.AttributeListManager.CondRelManager.Count; i++)
			{
				// Each after-BYO display that replaces an attribute's text is compared with every
				// later one. The attribute index is saved first because the loop variable is then
				// reused for the inner items.
				oCondDisplayAcbc = (CCondDisplayAcbc) Exercise.AttributeListManager.CondRelManager[i];
				if (oCondDisplayAcbc.DisplayAfterByo &&
					oCondDisplayAcbc.DisplayAfterByoPosition == EConditionalTextPosition.Enum.ATTRIBUTE)
				{
					lIdx = oCondDisplayAcbc.ReplacedAttributeIdx;
					for (int j = i + 1; j < Exercise.AttributeListManager.CondRelManager.Count; j++)
					{
						oCondDisplayAcbc = (CCondDisplayAcbc) Exercise.AttributeListManager.CondRelManager[j];
						if (oCondDisplayAcbc.DisplayAfterByo &&
							oCondDisplayAcbc.DisplayAfterByoPosition == EConditionalTextPosition.Enum.ATTRIBUTE &&
							oCondDisplayAcbc.ReplacedAttributeIdx == lIdx)
						{
							// Conflict
							tabSettings.SelectTab(6);
							// Both conflicting rows are selected before the settings panel is
							// refreshed, so the user sees the pair named in the message.
							lvCondDisplay.SelectedItems.Clear();
							lvCondDisplay.Items[i].Selected = true;
							lvCondDisplay.Items[j].Selected = true;
							UpdateCondDisplaySettings();
							lvCondDisplay.Focus();
							System.Windows.Forms.MessageBox.Show(string.Format("Conditional Display #{0} and #{1} are both set to replace the text of Attribute #{2}.  The replaced attributes must be unique.", i + 1, j + 1, lIdx + 1), "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
							return false;
						}
					}
				}
			}

			// Conflict checking if invisible attribute is used in conditional displays.
			CCondRelManager crmCondRelManager = Exercise.AttributeListManager.CondRelManager;
			// Each invisible attribute must appear in at least one after-BYO conditional display,
			// and it must not be the attribute that display replaces. The first attribute breaking
			// either rule ends the check.
			foreach (int lInvisibleAttributeIdx in crmCondRelManager.InvisibleAttributes)
			{
				lIdx = lInvisibleAttributeIdx;
				bool bUsedInConditionalDisplay = false;
				for (int j = 0; j < crmCondRelManager.Count; j++)
				{
					oCondDisplayAcbc = (CCondDisplayAcbc) crmCondRelManager[j];
					if (oCondDisplayAcbc.DisplayAfterByo)
					{
						if (oCondDisplayAcbc.GetContainsAttribute(lIdx))
						{
							bUsedInConditionalDisplay = true;
							// Being replaced fails at once, even when the same attribute also
							// meets the "used" rule in another display.
							if (oCondDisplayAcbc.IsAttributeBeingReplaced(lIdx))
							{
								tabSettings.SelectTab(6);
								cmdCondDisplayAttVisibility.Focus();
								System.Windows.Forms.MessageBox.Show(string.Format("The Attribute Visibility settings indicate Attribute {0} is not visible.  The text of this attribute will be replaced by Conditional Display {1}.  Replaced attributes must be visible.  Please change the Attribute Visibility for Attribute {0}.", lIdx + 1, j + 1), "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
								return false;
							}
						}
					}
				}
				if (!bUsedInConditionalDisplay)
				{
					tabSettings.SelectTab(6);
					cmdCondDisplayAttVisibility.Focus();
					System.Windows.Forms.MessageBox.Show(string.Format("The Attribute Visibility settings indicate Attribute {0} is not visible.  However, this attribute is not involved in a conditional display after the BYO.  Please change the Attribute Visibility for Attribute {0}.", lIdx + 1), "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Requires every row that is not the summed pricing attribute to have a level list (combo
		/// index 2 or more). When a constructed list is in use, a row whose matching item in the
		/// parent list is Exclusive is exempt. The loop stops at the first failing row, and only
		/// the attributes tab is selected, with no cell focused.
		/// </summary>
		private bool VerifyLevelLists()
		{
			bool bResult = true;

			IList oConstructedList;
			
			oConstructedList = ListManager.GetListByName(this.cboAttributeList.ComboBox.SelectedItem.ToString());
			bool bUsingConstructedList = false;
			if (oConstructedList.ListType == EListType.Enum.CONSTRUCTED)
			{
				bUsingConstructedList = true;
				oConstructedList = ListManager.GetParentListByName(oConstructedList.Name);
			}


			for (int i = 0; i < this.dgvAttributes.RowCount && bResult; i++)
			{
				int listIndex = (int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[1, i]).Value;
				if (listIndex != 1)
				{
					// The grid row index i is used directly as the index into the parent
					// predefined list, so the rows and the list items are expected to line up.
					if (bUsingConstructedList && ((CPredefinedList) oConstructedList)[i].Exclusive)
					{
						continue;
					}
					bResult = bResult && (listIndex - 2 >= 0);
				}
			}

			if(!bResult)
			{
				tabSettings.SelectedIndex = 0;
				System.Windows.Forms.MessageBox.Show("All levels must have a selected list or be assigned as the summed price.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}

			return bResult;
		}

		/// <summary>
		/// Test Design needs fixed values, so it rejects BRASATEC Script in the listed price text
		/// boxes, in level prices of rows included in the BYO, and in every price adjustment.
		/// Nothing is checked when there is no summed pricing attribute.
		/// </summary>
		private bool VerifyPriceForTestDesign()
		{
			if (this.SelSummedPricingAttIdx() > -1)
			{
				List<KeyValuePair<ScriptTextBox, string>> lstUITextBoxes = new List<KeyValuePair<ScriptTextBox, string>>();
				lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlBasePrice, this.lblBasePrice.Text));
				lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlPriceVariationAbove, "Price Variation Above"));
				lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlPriceVariationBelow, "Price Variation Below"));
				lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlPriceRounding, this.lblPriceRounding.Text));
				lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlAddToRounded, "Add To Rounded Price"));
				// The unacceptable label and the decimal fields are checked only when their
				// options are ticked, matching the rules Verify applies.
				if (chkUsePriceInUnacceptables.Checked)
				{
					lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlPriceUnacceptableLabel, this.lblPriceUnacceptableLabel.Text));
				}
				lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlCurrencySymbol, this.lblCurrencySymbol.Text));	
				lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlThousandsSeparator, this.lblThousandsSeparator.Text));
				if (chkShowDecimals.Checked)
				{
					lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlDecimalSeparator, this.lblDecimalSeparator.Text));
					lstUITextBoxes.Add(new KeyValuePair<ScriptTextBox, string>(this.ctlNumDecimals, this.lblNumDecimals.Text));
				}
				foreach (KeyValuePair<ScriptTextBox, string> stb in lstUITextBoxes)
				{
					if (stb.Key.IsScript())
					{
						this.tabSettings.SelectTab(1);
						MessageBox.Show(stb.Value + " is not allowed to contain BRASATEC Script for Test Design.  A fixed value must be entered in order to use Test Design.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						stb.Key.Focus();
						return false;
					}
				}

				//Check level prices
				for (int i = 0; i < this.dgvAttributes.RowCount; i++)
				{
					int listIndex = (int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[1, i]).Value - 2;
					if (listIndex >= 0)
					{
						int lRowIdx = i;

						List<string> lstPrices = (List<string>) m_colLevelPrices[lRowIdx];
						for (int j = 0; j < lstPrices.Count; j++)
						{
							if (((string) lstPrices[j] != ""))
							{
								// A script price is rejected only on rows whose Include in BYO is
								// yes. Scripted prices on other rows pass this check.
								if (EYesNo.YesNoOptionToBoolean((int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[4, i]).Value) &&
									ScriptMethods.IsTaggedScript((string) lstPrices[j]))
								{
									this.tabSettings.SelectTab(1);
									this.cboLevelPrices.SelectedIndex = lRowIdx;
									this.dgvLevelPrices.CurrentCell = this.dgvLevelPrices[1, j];
									// The grid is scrolled so the offending level row is visible
									// as well as current.
									this.dgvLevelPrices.FirstDisplayedScrollingRowIndex = this.dgvLevelPrices[1, j].RowIndex;
									
									MessageBox.Show("Attribute " + (lRowIdx + 1) + " Level " + (j + 1) + " is not allowed to contain BRASATEC Script for Test Design.  A fixed value must be entered in order to use Test Design.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
									return false;
								}
							}
						}
					}
				}
				
				//Check Price Adjustments
				for (int i = 0; i < Exercise.AttributeListManager.PriceAdjustments.Count; i++)
				{
					// Price adjustments cannot be focused one by one, so only the prices tab is
					// shown and the adjustment is named by its 1-based position.
					if (ScriptMethods.IsTaggedScript(((CPriceAdjustment) Exercise.AttributeListManager.PriceAdjustments[i]).Price))
					{
						this.tabSettings.SelectTab(1);
						MessageBox.Show("Price adjustment " + (i + 1) + " is not allowed to contain BRASATEC Script for Test Design.  A fixed value must be entered in order to use Test Design.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// m_lLevelPricesAttIdx is the attribute whose prices are currently loaded, or -1 if none.
		/// Picking that same attribute again does nothing, which avoids a needless reload of the
		/// price grid.
		/// </summary>
		private void cboLevelPrices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_lLevelPricesAttIdx != -1)
			{
				if (cboLevelPrices.SelectedIndex == m_lLevelPricesAttIdx)
				{
					return;
				}
			}

			ChangeLevelPrices();
		}

		/// <summary>
		/// The check compares object references, so choosing the same item again returns without
		/// calling ChangeAttributeList.
		/// </summary>
		private void cboAttributeList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_oCurAttListComboItem != null)
			{
				if (m_oCurAttListComboItem == cboAttributeList.ComboBox.SelectedItem)
				{
					return;
				}
			}

			ChangeAttributeList();
		}

		#region Conditional Display logic

		/// <summary>
		/// The current panel values are saved into the selected conditional display before the
		/// dependent controls are re-enabled or refreshed.
		/// </summary>
		private void cboCondDisplayAfterByoPosition_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SaveCondDisplaySettings();
			RefreshCondDisplayAfterByoUI();
		}

		private void cboCondDisplayByoPosition_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SaveCondDisplaySettings();
			RefreshCondDisplayInByoUI();
		}

		private void cboCondDisplayReplaceAttribute_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SaveCondDisplaySettings();
		}

		/// <summary>
		/// m_bRefreshingCondDisplay is set while the panel is being filled in from code. The
		/// check-state handlers return early then, so loading a display does not write it back.
		/// </summary>
		private void chkCondDisplayAfterByo_CheckStateChanged(object sender, System.EventArgs e)
		{
			if (m_bRefreshingCondDisplay)
			{
				return;
			}

			SaveCondDisplaySettings();
			RefreshCondDisplayAfterByoUI();
		}

		private void chkCondDisplayInByo_CheckStateChanged(object sender, System.EventArgs e)
		{
			if (m_bRefreshingCondDisplay)
			{
				return;
			}

			SaveCondDisplaySettings();
			RefreshCondDisplayInByoUI();
		}

		#endregion Conditional Display logic


		#region Price UI enabling/disabling

		/// <summary>
		/// Besides enabling or disabling the related fields, the tick state is copied into column 5
		/// of the summed pricing row as a yes/no option. No row is touched when there is no summed
		/// pricing attribute.
		/// </summary>
		private void chkUsePriceInUnacceptables_CheckStateChanged(object sender, System.EventArgs e)
		{
			this.EnablePriceInUnacceptables(this.chkUsePriceInUnacceptables.Checked);

			int lIdx;
			lIdx = this.SelSummedPricingAttIdx();
			if (lIdx != -1)
			{
				this.dgvAttributes[5, lIdx].Value = EYesNo.BooleanToYesNoOption(chkUsePriceInUnacceptables.Checked);
			}
		}

		private void chkShowDecimals_CheckStateChanged(object sender, System.EventArgs e)
		{
			this.EnableShowDecimals(this.chkShowDecimals.Checked);
		}

		#endregion

		/// <summary>
		/// Builds a new conditional display from attributes the user ticks in a dialog. It inserts
		/// the display after the last selected list item, or at the end when nothing is selected,
		/// then opens the table editor for it. Cancelling the dialog or ticking nothing changes
		/// nothing.
		/// </summary>
		private void cmdCondDisplayAdd_Click(object sender, System.EventArgs e)
		{
			CAttributeManager oAttrMngr;
			List<string> lstCheckPrompts = new List<string>();
			CLongArray asaCheckedIdxs;



			// The attribute manager is built from the current UI rather than the saved model, so
			// unsaved grid edits are reflected in the prompts and level counts.
			oAttrMngr = CreateAttributeManagerFromUI();
			for (int i = 0; i <= oAttrMngr.Count - 1; i++)
			{
				lstCheckPrompts.Add(oAttrMngr[i].Text);
			}


			dlgCheckListBox scaDlg = new dlgCheckListBox();
			scaDlg.Items = lstCheckPrompts;
			scaDlg.CheckedItemIdxs = new CLongArray();
			scaDlg.Instructions = "Place a check in the box next to the attributes you would like included in the conditional display.";
			scaDlg.Text = "Attributes to Include";

			using(scaDlg)
			{
				if (DialogResult.OK == scaDlg.ShowDialog(this))
				{
					asaCheckedIdxs = scaDlg.CheckedItemIdxs;
					if (asaCheckedIdxs.Count > 0)
					{
						//If they have a summed pricing attribute check it
						for (int i = 0; i < asaCheckedIdxs.Count; i++)
						{
							// An attribute without levels cannot form a table, so the first such
							// ticked attribute aborts the add. The message depends on whether that
							// row is the summed pricing attribute (combo index 1).
							if (oAttrMngr[asaCheckedIdxs[i]].LevelCount == 0)
							{
								if ((int) ((DataGridViewIndexableComboBoxCell) this.dgvAttributes[1, asaCheckedIdxs[i]]).Value == 1)
								{
									MessageBox.Show(string.Format("Attribute \"{0}\" is the Summed Pricing Attribute.  The Summed Pricing Attribute may not be used in conditional display.", oAttrMngr[asaCheckedIdxs[i]].Text), "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
								}
								else
								{
									MessageBox.Show(string.Format("Attribute \"{0}\" does not have any levels defined.  Please define levels for this attribute before using it in conditional display.", oAttrMngr[asaCheckedIdxs[i]].Text), "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
								}
								return;
							}
						}

						// Save off the selected items before we repopulate the text
						ListView.SelectedIndexCollection lvIndices = lvCondDisplay.SelectedIndices;
						// If there are selected items use the Length of the selection/range as the index to load the new
						// Conditional Display at, otherwise choose the last item in the conditional display manager 
						int lInsertAt;
						// The position must be taken before the selection is cleared. For example,
						// with items 1 and 3 selected the new display goes in at 4, and with
						// nothing selected among 5 displays it goes in at 5.
						if (lvIndices.Count > 0)
						{
							lInsertAt = lvIndices[lvIndices.Count - 1] + 1;
						}
						else
						{
							lInsertAt = Exercise.AttributeListManager.CondRelManager.Count;
						}
						if (lvIndices.Count > 0)
						{
							// Runs backwards, so that removing entries from the selection does not
							// shift the positions still to be visited.
							for (int i = lvIndices.Count - 1; i >= 0; i--)
							{
								lvCondDisplay.Items[lvIndices[i]].Selected = false;
							}
						}

						CCondDisplayAcbc oConditionaDisplayAcbc = new CCondDisplayAcbc();
						oConditionaDisplayAcbc.AttributeManager = oAttrMngr;
						// The conditional-relationship table is initialised from the ticked
						// attribute indexes. The display is then added to the model before the
						// list view, so both use the same position.
						oConditionaDisplayAcbc.CondRelTable.InitializeTable(scaDlg.CheckedItemIdxs.ToList());
						Exercise.AttributeListManager.CondRelManager.Insert(oConditionaDisplayAcbc, lInsertAt);
						// Load in the conditional displays and make the last one selected by default
						InsertCondDisplayInList(lInsertAt, oConditionaDisplayAcbc); 
						lvCondDisplay.Items[lInsertAt].Selected = true;
						// Redo all conditional displays from the point we inserted to correct the numbering
						for (int i = lInsertAt; i < lvCondDisplay.Items.Count; i++)
						{
							UpdateCondDisplayInList(i, (CCondDisplayAcbc) Exercise.AttributeListManager.CondRelManager[i]);
						}
						UpdateCondDisplaySettings();
						cmdCondDisplayEditTable_Click(cmdCondDisplayEditTable, System.EventArgs.Empty);

					}
				}
			}

		}

		/// <summary>
		/// Shows all attribute names from grid column 0, with a missing name shown as empty, and
		/// ticks those not listed as invisible. On OK, the invisible list is rebuilt as every
		/// unticked index. Cancelling leaves it unchanged.
		/// </summary>
		private void cmdCondDisplayAttVisibility_Click(object sender, System.EventArgs e)
		{

			List<string> lstNames = new List<string>();
			for (int i = 0; i < this.dgvAttributes.RowCount; i++)
			{
				if (this.dgvAttributes[0, i].Value != null)
				{
					lstNames.Add((string) this.dgvAttributes[0, i].Value);
				}
				else
				{
					lstNames.Add("");
				}
			}

			// The hashtable gives a quick membership test when working out which indexes start
			// ticked.
			Hashtable htInvisAttIdxs = new Hashtable();
			foreach (int lAttIdx in Exercise.AttributeListManager.CondRelManager.InvisibleAttributes)
			{
				htInvisAttIdxs.Add(lAttIdx, null);
			}

			CLongArray lstVis = new CLongArray();
			for (int i = 0; i < lstNames.Count; i++)
			{
				if (!htInvisAttIdxs.ContainsKey(i))
				{
					lstVis.Add(i);
				}
			}

			dlgCheckListBox scaDlg = new dlgCheckListBox();
			scaDlg.Items = lstNames;
			scaDlg.CheckedItemIdxs = lstVis;
			scaDlg.Instructions = "Checked attributes are visible after the BYO.  Uncheck any attributes that you do not want visible after the BYO.";
			scaDlg.Text = "Attribute Visibility";

			using(scaDlg)
			{
				if (scaDlg.ShowDialog(this) == DialogResult.OK)
				{
					lstVis = scaDlg.CheckedItemIdxs;
					// The list is cleared and refilled rather than edited, so the unticked set
					// replaces the previous one entirely.
					Exercise.AttributeListManager.CondRelManager.InvisibleAttributes.Clear();
					for (int i = 0; i < lstNames.Count; i++)
					{ 
						if (!lstVis.Exists(i))
						{
							Exercise.AttributeListManager.CondRelManager.InvisibleAttributes.Add(i);
						}
					}
				}
			}

		}

		/// <summary>
		/// With nothing selected, it only warns. Otherwise it asks for confirmation worded for one
		/// or many items, and DeleteSelectedCondDisplay runs only on Yes.
		/// </summary>
		private void cmdCondDisplayDelete_Click(object sender, System.EventArgs e)
		{
			DialogResult confirmResult = DialogResult.None;
			// Validate, return error if none selected
			if ( lvCondDisplay.SelectedIndices.Count < 1)
			{
				MessageBox.Show("Please select one or more items to delete.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
			else
			{
				ListView.SelectedIndexCollection lvIndices = lvCondDisplay.SelectedIndices;
				if ( lvIndices.Count == 1 )
				{
					confirmResult = MessageBox.Show("Delete the selected item?", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
				}
				else if ( lvIndices.Count > 1 )
				{
					confirmResult = MessageBox.Show("Delete all " + lvIndices.Count + " selected items?", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
				}

				if (confirmResult == DialogResult.Yes)
				{
					DeleteSelectedCondDisplay();
				}
			}
		}
	} // end ACBC
} // end BRASATEC namespace
