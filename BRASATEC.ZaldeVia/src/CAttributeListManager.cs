/*
 * Keeps the attribute setup of an exercise: one entry per member of a named List of Attributes,
 * each entry pointing to its own List of Levels, plus summed pricing, prohibitions, price
 * adjustments, conditional relationships and merged rows that refer to attributes and levels by
 * index. StudyVerify checks this setup against the study's lists and adds errors (level 2) and
 * warnings (level 1) to a result collection. Persistence uses a versioned, line-based study-file
 * format through Save and Load, and also GetObjectData with a matching constructor. The message
 * handlers respond to list events from the list manager, which they get from the global event
 * manager. Query handlers ask the user to confirm. Action handlers insert, remove, move or blank
 * attributes and levels, then repeat each change at the same index on price adjustments,
 * prohibitions and conditional relationships so all of them stay aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Data;
using System.Windows.Forms;
using Newtonsoft.Json;

using BRASATEC.Application;
using BRASATEC.Forms;
using BRASATEC.Analysis;
using BRASATEC.Data;
using FarPoint.CalcEngine;
using FarPoint.Win.Spread;
using FarPoint.Excel;
using BRASATEC.ZaldeVia;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// An attribute's position in Attributes matches the position of its member in the attribute
	/// parent list. Every other collection held here refers to attributes and levels by these
	/// positions, so each structural change is applied to Attributes first and then repeated with
	/// the same indices on the dependent collections.
	/// </summary>
	[Serializable]
	public class CAttributeListManager : StorableModel<CAttributeListManager>
	{
#region Properties
		/// <summary>
		/// Holds three kinds of entry. PLACEHOLDER entries stand for members with no level list.
		/// ACBC entries (CAcbcAttribute) carry a level list name, level prices and Alt-Spec
		/// designs. SUMMED_PRICE marks the summed pricing attribute.
		/// </summary>
		public	CAttributeArray		Attributes				{ get; set; }
		/// <summary>
		/// Name of the list used as the List of Attributes. It is empty when none is assigned, and
		/// HandleDeleteLists resets it to empty when that list or its parent is deleted.
		/// </summary>
		public	string				AttributeListName		{ get; set; }
		/// <summary>
		/// The default constructor creates this with a reference to the owning manager.
		/// </summary>
		public	CCondRelManager		CondRelManager			{ get; set; }
		public	CSummedPricing		SummedPricing			{ get; set; }
		public	CProhibitionManager	Prohibitions			{ get; set; }
		public	CPriceAdjustmentArray	PriceAdjustments			{ get; set; }
		/// <summary>
		/// Created and cloned here, but not written by Save or GetObjectData.
		/// </summary>
		public	CMergedRowManager	MergedRowManager		{ get; set; }
#endregion

		/// <summary>
		/// Written as the first line by Save. Load accepts this value and version 1 and rejects any
		/// other.
		/// </summary>
		private const int CurrentVersion = 2;

#region Constructors
		/// <summary>
		/// Gives every member a non-null, empty value, so a new manager can be verified, saved or
		/// cloned at once.
		/// </summary>
		public CAttributeListManager()
		{
			AttributeListName = "";
			Attributes = new CAttributeArray();
			CondRelManager = new CCondRelManager(this);
			SummedPricing = new CSummedPricing();
			Prohibitions = new CProhibitionManager();
			PriceAdjustments = new CPriceAdjustmentArray();
			MergedRowManager = new CMergedRowManager();
		}
		/// <summary>
		/// Reads back the values that GetObjectData writes, using the same key strings, so the two
		/// methods must be changed together.
		/// </summary>
		public CAttributeListManager(SerializationInfo info, StreamingContext context)
		{
			this.AttributeListName = info.GetString("AttributeListName");
			this.Attributes = (CAttributeArray)info.GetValue("Attributes", typeof(CAttributeArray));
			this.CondRelManager = (CCondRelManager)info.GetValue("CondRelManager", typeof(CCondRelManager));
			this.SummedPricing = (CSummedPricing)info.GetValue("SummedPricing", typeof(CSummedPricing));
			this.Prohibitions = (CProhibitionManager)info.GetValue("Prohibitions", typeof(CProhibitionManager));
			this.PriceAdjustments = (CPriceAdjustmentArray)info.GetValue("PriceAdjustments", typeof(CPriceAdjustmentArray));
		}
#endregion

		/// <summary>
		/// Runs the checks in this order: the attribute list exists and resolves to a parent;
		/// attribute count and license; placement rules that apply outside preview mode; Alt-Spec
		/// cycles and BYO inclusion; per-attribute level-list rules; pricing expressions when a
		/// summed price attribute exists; conditional relationship attributes; and finally
		/// CondRelManager's own checks. Nothing is thrown; every problem becomes a CVerifyResult.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CAcbcExercise oExercise, CSymbolTables oSymbolTables, 
			CVerifyResultCollection oResults, string strPrefix)
		{
			CAcbcAttribute oAcbcAttribute;
			IAttribute oAttribute;
			int lNumAtts = 0, lIdx;
			bool bLicenseExceeded = false;
			string strErrMsg = "", strLevelListName;
			CPredefinedList oAttributeList = null;
			CPredefinedList oLevelList;
			bool bValid = true;
			CListManager oListManager = oStudy.ListManager;
			IList oIList;

			// A missing list gives one error and skips every check inside the bValid block, but
			// the pricing and conditional relationship checks further down still run.
			oIList = oListManager.GetListByName(AttributeListName);
			if (oIList == null)
			{
				bValid = false;
				// Attribute List Error
				oResults.Add(new CVerifyResult()
				{ ErrorLevel = 2, ErrorMessage = strPrefix + "List of Attributes - " + "A list must be specified." });
			}
			else
			{
				// Resolves a constructed list to its predefined parent. When no parent is found,
				// the attribute checks are skipped and no message is added.
				oAttributeList = oListManager.GetParentListByName(oIList.Name);
				if (oAttributeList == null)
					bValid = false;
			}

			if (bValid)
			{
				// The minimum counts ACBC attributes, plus one for a summed price attribute. For
				// example, one ACBC attribute plus summed pricing gives 2 and passes the minimum
				// of 2, while two placeholders and one ACBC attribute give 1 and fail.
				lNumAtts = Attributes.GetNumAttributesOfType(EAttributeType.Enum.ACBC);
				if (Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE)) ++lNumAtts;
				
				if(lNumAtts < 2)
				{
					// Attribute List Error
					oResults.Add(new CVerifyResult() { ErrorLevel = 2,
							ErrorMessage = strPrefix + "List of Attributes - " + 
															string.Format("The minimum number of attributes is {0}.  " +
															"A List of Levels must be specified for at least {0} attributes " +
															"(less the Summed Pricing Attribute if applicable).",
															2) });
				}

				// The license check reports its own message without the prefix. The following
				// check against 30 attributes is only a warning (level 1).
				if (oExercise.IsLicenseExceeded(ref bLicenseExceeded, ref strErrMsg)) {
					oResults.Add(new CVerifyResult(){ErrorLevel = 2, ErrorMessage = strErrMsg});
				}

				// VerifyMaxNumAtts
				if (lNumAtts > 30)
				{
					// Attribute List Error
					oResults.Add(new CVerifyResult() { ErrorLevel = 1,
							ErrorMessage = strPrefix + "List of Attributes - " + 
															string.Format("Northwind Labs SMRT will only analyze an exercise with {0} or fewer attributes.  " +
															"This exercise has more than {0} attributes.  " +
															"It will require a different simulation tool, such as Northwind Labs' Online Simulator.", 30) });
				}

				// Preview studies skip the rules on placeholder and exclusive-member placement.
				if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
				{
					// Each placeholder adds its own identical error, so three attributes without
					// levels produce three messages.
					if (oIList.ListType == EListType.Enum.PREDEFINED)
					{
						// MaxAttsUsingPredefinedList
						oResults.AddRange(
							from t in Attributes where t.AttributeType == EAttributeType.Enum.PLACEHOLDER
							select new CVerifyResult { ErrorLevel = 2, ErrorMessage = strPrefix + "List of Attributes - " + "A List of Levels must be specified for all attributes (except " + 
															"the Summed Pricing Attribute if applicable)." });

						// ExclusiveInAttributePredefined
						if (oAttributeList.HasExclusiveListItem())
						{
							// Attribute List Error
							oResults.Add(new CVerifyResult() { ErrorLevel = 2,
									ErrorMessage = strPrefix + "List of Attributes - " + "An Attribute List based on a predefined list may not have " +
																	"any list members marked \"Exclusive\".  This requires using a constructed " +
																	"list for the Attribute List." });
						}
					}
					else
					{
						// For a constructed attribute list, placeholders may only trail the real
						// attributes. [ACBC, PLACEHOLDER, ACBC] sets the first flag at index 1 and
						// the second at index 2, which gives an error. [ACBC, ACBC, PLACEHOLDER]
						// never sees a real attribute after a placeholder, so it passes.
						bool bNoRemainingLists = false, bFoundNoRemainingList = false;

						for (int i = 0; i <= Attributes.Count - 1; i++)
						{
							if (Attributes[i].AttributeType == EAttributeType.Enum.PLACEHOLDER)
							{
								bNoRemainingLists = true;
							}
							else
							{
								if (bNoRemainingLists)
								{
									bFoundNoRemainingList = true;
									break;
								}
							}
						}

						if (bFoundNoRemainingList)
						{
							// Attribute List Error
							oResults.Add(new CVerifyResult() { ErrorLevel = 2,
									ErrorMessage = strPrefix + "List of Attributes - " + "With an Attribute List based on a constructed list, attributes " +
																	"without a list of levels defined are only allowed at the end of the attribute list." });
						}
					}
				}

				// The cycle check runs before VerifyAltSpecParentIncluded because the inclusion
				// check only makes sense when no cycle exists.
				VerifyNoAltSpecCircularDependencies(oResults, strPrefix);

				// AltSpec parent attribute should be included in the BYO (if shared Alt-Spec atts are to be included).
				// We invoke this after the circular dependency check since it is not guaranteed if there is a circular dependency.
				VerifyAltSpecParentIncluded(oResults, strPrefix);

				// Only ACBC attributes have level lists to check. Placeholders and the summed
				// price attribute are skipped here.
				for (lIdx = 0; lIdx < this.Attributes.Count; lIdx++)
				{
					oAttribute = this.Attributes[lIdx];

					if (oAttribute.AttributeType == EAttributeType.Enum.ACBC)
					{
						oAcbcAttribute = (CAcbcAttribute)oAttribute;

						// Price & Level Lists
						strLevelListName = oAcbcAttribute.LevelListName;
						// The raw list (oLevelIList) supplies the predefined/constructed type. The
						// parent list (oLevelList) supplies the real members and their count.
						// oLevelIList is only used once the parent is known to exist.
						IList oLevelIList = oListManager.GetListByName(strLevelListName);
						oLevelList = oListManager.GetParentListByName(strLevelListName);
						// The number of level prices must equal the number of parent members. The
						// handlers below keep the two in step by inserting and removing prices and
						// levels together, so a mismatch is reported as an internal error.
						if(oLevelList != null)
						{
							// VerifyParentLevelListCount
							if(oLevelList.Count != oAcbcAttribute.LevelPrices.Count)
							{
								oResults.Add(new CVerifyResult() { ErrorLevel = 2,
										ErrorMessage = strPrefix + "Pricing - Level Prices - " + strLevelListName + " - " +
																		string.Format("Internal Error #1!  The number of parent list items ({0}) " +
																		"of the list of levels does not match the number of levels " +
																		"associated with the level prices ({1}).  " +
																		"Please contact Northwind Labs.", oLevelList.Count, 
																		oAcbcAttribute.LevelPrices.Count) });
							}

							// VerifyParentLevelListMinNumLevels
							if(oLevelList.Count < 1)
							{
								// A count of 0 fails this minimum. A count of 1 is caught
								// separately as a single-level attribute, and predefined lists
								// with more than 7 members or any list with more than 100 members
								// only give warnings.
								oResults.Add(new CVerifyResult() { ErrorLevel = 2,
										ErrorMessage = strPrefix + "List of Levels '" + strLevelListName + "' - " +
																string.Format ("The minimum number of list members allowed for a " +
																"level list (or parent list) is {0}.", 1) });
							}

							// VerifyParentLevelListMaxNumLevels
							if (oLevelIList.ListType == EListType.Enum.PREDEFINED && oLevelList.Count > 7)
							{
								oResults.Add(new CVerifyResult() { ErrorLevel = 1,
										ErrorMessage = strPrefix + "List of Levels '" + strLevelListName + "' - " +
																string.Format ("Carrying more than about {0} levels of " +
																"an attribute forward to a respondent's ACBC questionnaire may lead to " +
																"problems achieving stable utility estimation. " +
																"Each level may not have enough exposures per respondent to ensure " +
																"reasonable individual-level estimation. You might consider " +
																"reducing the number of levels for the attribute, using constructed " +
																"lists (so that only a subset of relevant levels are brought into each " +
																"respondent's ACBC questionnaire), and/or increasing the number of product " +
																"concepts each respondent evaluates.", 7) });
							}

							// VerifyParentLevelListMaxNumLevelsPredef
							if (oLevelList.Count > 100)
							{
								oResults.Add(new CVerifyResult() { ErrorLevel = 1,
										ErrorMessage = strPrefix + "List of Levels '" + strLevelListName + "' - " +
																string.Format ("Northwind Labs SMRT will only analyze an exercise " +
																"with attributes that have {0} or fewer levels.  This exercise " +
																"has an attribute with more than {0} levels.  " +
																"It will require a different simulation tool, such as Northwind Labs' " +
																"Online Simulator.", 100 ) });
							}

							// VerifyParentAttCountNot1
							if(oLevelList.Count == 1)
							{
								oResults.Add(new CVerifyResult() { ErrorLevel = 2, 
										ErrorMessage = strPrefix + "List of Levels '" + strLevelListName + "' - " + "Single level attributes are not allowed." });
							}

							// For each level of this attribute, the check finds which BYO-included
							// ACBC attributes still apply when that level is chosen. An attribute
							// stays in the set unless it is a key in this attribute's
							// AltSpecDesigns whose level set lacks the level. Example: BYO
							// attributes {0,2,4} and designs {2:{0}, 4:{1}}. Level 0 removes 4,
							// leaving {0,2}, a count of 2. If MinAttsToVary is 2 or more, a
							// warning is added.
							if (oAcbcAttribute.AltSpecDesigns.Count > 0)
							{
								for (int lLevel = 0; lLevel < oLevelList.Count; lLevel++)
								{
									// If the AltSpec settings are on and we use the "shared ACBC/Alt-Spec settings" options, then
									// we should not allow the MinAttsToVary from BYO to exceed 1 unless the ACBC dependency has
									// the attribute in question included in the BYO.  Otherwise, the user might answer the BYO 
									// once with a level in the dependency that requires no other attributes in the BYO, meaning
									// the main option to choose the same level cannot be shown.
									if (Attributes.Any(att => att.AttributeType == EAttributeType.Enum.ACBC && ((CAcbcAttribute)att).IncludeInByo))
									{
										// The set is rebuilt for every level because the loop
										// below removes entries from it.
										HashSet<int> incATtsInByoSet = new HashSet<int>(
											Attributes.Select((att, index) => new { Attribute = att, Index = index })
												.Where(a => a.Attribute.AttributeType == EAttributeType.Enum.ACBC && 
													((CAcbcAttribute)a.Attribute).IncludeInByo)
												.Select(a => a.Index));
										foreach(KeyValuePair<int, SortedSet<int>> kvp in oAcbcAttribute.AltSpecDesigns)
										{
											if (!kvp.Value.Contains(lLevel)) incATtsInByoSet.Remove(kvp.Key);
										}
										
										if (incATtsInByoSet.Count > 1 && incATtsInByoSet.Count <= oExercise.DesignParams.MinAttsToVary)
										{
											// Warn the user their MinAttsToVary setting could lead them to see errors
											// if they choose this level in the BYO task:
											string strWarning = string.Format("We recommend you decrease the Minimum Attributes to Vary " +
												"from BYO Selections.  Currently, if the respondent chooses a \"{0}\" " +
												"in the BYO question then no other \"{0}\" concept can be shown since you are asking ACBC to generate " +
												"near-neighbor concepts by varying at minimum {1} attributes from the BYO-selected concept.",
												oLevelList[lLevel].Label, oExercise.DesignParams.MinAttsToVary);

											// When the level has a blank label, the message uses
											// its 1-based position instead, so level index 0 is
											// shown as "1".
											if (String.IsNullOrWhiteSpace(oLevelList[lLevel].Label)) {
												strWarning = string.Format("We recommend you decrease the Minimum Attributes to Vary " +
												"from BYO Selections.  Currently, if the respondent chooses attribute \"{0}\" in the BYO " +
												"question then no other attribute \"{0}\" concept can be shown since you are asking ACBC to generate " +
												"near-neighbor concepts by varying at minimum {1} attributes from the BYO-selected concept.",
												(lLevel+1), oExercise.DesignParams.MinAttsToVary);
											}

											oResults.Add(new CVerifyResult(1, strPrefix + "Minimum Attributes to Vary from BYO Selections - " + strWarning));
										}
									}
								}
							}
							
							// Exclusive-member rules also apply only outside preview mode, like
							// the attribute placement rules above.
							if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
							{
								if (oLevelIList.ListType == EListType.Enum.PREDEFINED)
								{
									// ExclusiveInLevelPredefined
									if (oLevelList.HasExclusiveListItem())
									{
										// Attribute - Parent Level List Error
										oResults.Add(new CVerifyResult() { ErrorLevel = 2,
												ErrorMessage = strPrefix + "List of Levels '" + strLevelListName + "' - " + "A List of Levels based on a " +
																				"predefined list may not have any list members marked \"Exclusive\".  " +
																				"This requires using a constructed list for the List of Levels." });
									}
								}
								else
								{
									// ExclusiveInLevelConstructed
									bool bNoRemainingLists = false, bFoundNoRemainingList = false;
									// Uses the same trailing-only pattern as the placeholder
									// check: once an exclusive member is seen, any later
									// non-exclusive member is an error. Parent [A, X*, B] fails
									// and [A, B, X*] passes.
									foreach (CListItem oListItem in oLevelList)
									{
										if (oListItem.Exclusive)
										{
											bNoRemainingLists = true;
										}
										else
										{
											if (bNoRemainingLists)
											{
												bFoundNoRemainingList = true;
												break;
											}
										}
									}

									if (bFoundNoRemainingList)
									{
										// Attribute - Parent Level List Error
										oResults.Add(new CVerifyResult() { ErrorLevel = 2,
												ErrorMessage = strPrefix + "List of Levels '" + strLevelListName + "' - " + "With a List of Levels based " +
																				"on a constructed list, list members marked \"Exclusive\" are only allowed " +
																				"at the end of the parent list.  (These members will not be included in analysis.)" });
									}
								}
							}
						}
					}
				}
			}

			// This check runs even when the attribute list was invalid. Each non-empty level price
			// is checked as a numeric expression against the symbol tables, and empty prices are
			// skipped.
			if (this.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE))
			{
				SummedPricing.StudyVerify(oExercise, oSymbolTables, oResults, strPrefix);

				for (lIdx = 0; lIdx < this.Attributes.Count; lIdx++)
				{
					oAttribute = this.Attributes[lIdx];

					if (oAttribute.AttributeType == EAttributeType.Enum.ACBC)
					{
						oAcbcAttribute = (CAcbcAttribute)oAttribute;

						for (int lLevel = 0; lLevel < oAcbcAttribute.LevelPrices.Count; lLevel++)
						{
							if (oAcbcAttribute.LevelPrices[lLevel] != "")
							{
								ScriptMethods.VerifyNumericExpression(oAcbcAttribute.LevelPrices[lLevel], oSymbolTables, oResults,
																			strPrefix + "Pricing - Level Prices - " + oAcbcAttribute.LevelListName + " - ");
							}
						}
					}
				}

				// Price Adjustments
				PriceAdjustments.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
			}

			// Every attribute that takes part in a conditional relationship must be ACBC and have
			// a parent level list with at least one member. The message shows the 1-based
			// attribute index, so index 0 appears as "Attribute 1".
			for (int lCurCondRel = 0; lCurCondRel < CondRelManager.Count; lCurCondRel++)
			{
				for (int lCurAtt = 0; lCurAtt < CondRelManager[lCurCondRel].AttributeCount; lCurAtt++)
				{
					bool bError = true;

					lIdx = CondRelManager[lCurCondRel].GetAttributeIndex(lCurAtt);
					oAttribute = this.Attributes[lIdx];

					if (oAttribute.AttributeType == EAttributeType.Enum.ACBC)
					{
						oAcbcAttribute = (CAcbcAttribute)oAttribute;

						oLevelList = oListManager.GetParentListByName(oAcbcAttribute.LevelListName);
						if (oLevelList != null && oLevelList.Count > 0)
						{
							bError = false;
						}
					}

					if (bError)
					{
						oResults.Add(new CVerifyResult() { ErrorLevel = 2,
								ErrorMessage = strPrefix + "Conditional Relationship " + (lCurCondRel + 1) + " - " + string.Format(
																"Attribute {0} may not participate in a conditional relationship unless " +
																"levels are specified for the attribute.", lIdx + 1) });
					}
				}
			}

			// CondRelManager's own checks come last, after the attribute-level participation
			// checks above.
			CondRelManager.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
		}

		/// <summary>
		/// Starts a separate depth-first walk for each Alt-Spec key of each attribute that is not a
		/// summed price attribute. The path begins with the starting attribute, so any route
		/// leading back to it is reported.
		/// </summary>
		private void VerifyNoAltSpecCircularDependencies(CVerifyResultCollection oResults, string strPrefix)
		{
			for (int i = 0; i < this.Attributes.Count; i++)
			{
				IAttribute oAttribute = this.Attributes[i];

				if (oAttribute.AttributeType == EAttributeType.Enum.SUMMED_PRICE) { continue; }

				foreach (KeyValuePair<int, SortedSet<int>> kvp in ((CBaseAttribute)oAttribute).AltSpecDesigns)
				{
					// A new path list for each key keeps one starting branch from seeing the
					// indices of another.
					List<int> usedIndicesInTree = new List<int>() { i };
					VerifyNoAltSpecCircularDependenciesRecursive(oResults, kvp.Key, usedIndicesInTree, strPrefix);
				}
			}
		}

		/// <summary>
		/// Builds a map from each ACBC attribute index i to the attributes j (ACBC or summed price)
		/// whose AltSpecDesigns contain key i. Then, for each ACBC attribute i included in the BYO,
		/// every dependent j that is ACBC but not in the BYO adds an error.
		/// </summary>
		private void VerifyAltSpecParentIncluded(CVerifyResultCollection oResults, string strPrefix)
		{
			// Uses the global list manager rather than a study's. When the attribute list has no
			// parent, the method returns without adding anything.
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
			CPredefinedList oAttributeList = oListManager.GetParentListByName(AttributeListName);
			if (oAttributeList == null) { return; }

			Dictionary<int, List<int>> dependantAtts = new Dictionary<int, List<int>>();

			for (int i = 0; i < this.Attributes.Count; i++)
			{
				// Handle the relevant case where att i is an ACBC attribute:
				if (this.Attributes[i].AttributeType == EAttributeType.Enum.ACBC)
				{
					List<int> dependantIndices = new List<int>();
					for (int j = 0; j < this.Attributes.Count; j++)
					{
						if (j == i) { continue; }
						EAttributeType.Enum attType = this.Attributes[j].AttributeType;
						if (attType == EAttributeType.Enum.ACBC || attType == EAttributeType.Enum.SUMMED_PRICE)
						{
							if (((CBaseAttribute)this.Attributes[j]).AltSpecDesigns.ContainsKey(i))
							{
								dependantIndices.Add(j);
							}
						}
					}

					// Every ACBC index gets an entry, even an empty one, so the lookup in the
					// second loop always finds a key for a BYO-included ACBC attribute.
					dependantAtts.Add(i, dependantIndices);
				}
			}

			for (int i = 0; i < this.Attributes.Count; i++)
			{
				IAttribute att = this.Attributes[i];
				if (att.AttributeType == EAttributeType.Enum.ACBC && ((CAcbcAttribute)att).IncludeInByo)
				{
					List<int> dependants = dependantAtts[i];
					// Both names in the message fall back to the 1-based index when the label is
					// blank. For example, attribute 3 with no label appears as '4'.
					oResults.AddRange(
						from a in dependants
						let oParentAttribute = this.Attributes[a]
						where oParentAttribute.AttributeType == EAttributeType.Enum.ACBC
						let oParentAtt = (CAcbcAttribute)oParentAttribute
						where !oParentAtt.IncludeInByo
						let strCondAtt = String.IsNullOrWhiteSpace(oAttributeList[i].Label) ? (i + 1).ToString() : oAttributeList[i].Label
						let strPrimAtt = String.IsNullOrWhiteSpace(oAttributeList[a].Label) ? (a + 1).ToString() : oAttributeList[a].Label
						select new CVerifyResult(2, strPrefix + String.Format("Conditional attribute '{0}' cannot be " + 
								"included in the BYO if its primary attribute '{1}' is not included in the BYO.", 
								strCondAtt, strPrimAtt)));
				}
			}
		}

		/// <summary>
		/// Walks from childIdx through its Alt-Spec keys. A key already on the path is a cycle.
		/// Otherwise childIdx is added to the path and the walk continues from the key. Example:
		/// attribute 0 has key 1 and attribute 1 has key 0. The path starts as [0], the walk
		/// reaches child 1, and key 0 is found on the path, so an error is added. The path list is
		/// shared by the whole walk and entries are never removed, so an index added in one branch
		/// is still present when later sibling branches are checked.
		/// </summary>
		private void VerifyNoAltSpecCircularDependenciesRecursive(ICollection<CVerifyResult> oResults, int childIdx, List<int> oUsedIdxsInTree, string strPrefix)
		{
			// Looks up the attribute list again on every call, only to get labels for the message.
			// With no parent list the walk stops silently.
			CPredefinedList oAttributeList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name))
				.GetParentListByName(AttributeListName);
			if (oAttributeList == null) { return; }

			IAttribute childAtt = Attributes[childIdx];
			// Summed price attributes end the walk because they are not treated as having designs
			// to follow.
			if (childAtt.AttributeType == EAttributeType.Enum.SUMMED_PRICE) { return; }

			foreach (KeyValuePair<int, SortedSet<int>> kvp in ((CBaseAttribute)childAtt).AltSpecDesigns)
			{
				if (oUsedIdxsInTree.Contains(kvp.Key))
				{
					string  strMsg = String.Format("A circular dependency exists in Alternative-Specific settings involving attribute {0} ("+
						"{1}).  A circular dependency is when two attributes are both primary and conditional attributes to " +
						"one another.  This can happen with two attributes directly or with nested Alternative-Specific designs.  This is not allowed.", (kvp.Key + 1), oAttributeList[kvp.Key].Label);
						
					// Falls back to the 1-based attribute number when the label is blank.
					if ( String.IsNullOrWhiteSpace(oAttributeList[kvp.Key].Label)) {
						strMsg = String.Format("A circular dependency exists in Alternative-Specific settings involving attribute '"+
							"{0}'.  A circular dependency is when two attributes are both primary and conditional attributes to " +
							"one another.  This can happen with two attributes directly or with nested Alternative-Specific designs.  This is not allowed.", (kvp.Key + 1));
					}
						
					oResults.Add(new CVerifyResult() { ErrorLevel = 2,
							ErrorMessage = strPrefix + strMsg });
				}
				else
				{
					oUsedIdxsInTree.Add(childIdx);
					VerifyNoAltSpecCircularDependenciesRecursive(oResults, kvp.Key, oUsedIdxsInTree, strPrefix);
				}
			}
		}

		/// <summary>
		/// Reads the version line first. Version 1 needs the user's consent through ShouldConvert;
		/// refusing throws StudyConversionCancelException. CurrentVersion loads directly. Any other
		/// value throws and names the stream's current line.
		/// </summary>
		public void Load(CStudyFile oStudyFile, int lExerciseId)
		{
			int lVersion = oStudyFile.Stream.ReadLineInt32();

			Action<CStudyFile, int> loadAction; 
			bool bConvert = true;

			switch (lVersion)
			{
				case 1:
					loadAction = ReadStudyFileVersion1;
					break;
				case CurrentVersion:
					loadAction = ReadStudyFileCurrentVersion;
					bConvert = false;
					break;
				default:
					throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			if (bConvert)
			{
				if (!oStudyFile.ShouldConvert())
				{
					throw new StudyConversionCancelException("The study load has been canceled.");
				}
			}

			loadAction(oStudyFile, lExerciseId);
		}

		/// <summary>
		/// This manager needs the exercise id to load, so the base overload is not supported.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
			throw new NotImplementedException("Please use Load(CStudyFile oStudyFile, int lExerciseId)");
		}

		/// <summary>
		/// The write order (version, list name, attributes, summed pricing, prohibitions, price
		/// adjustments, conditional relationships) must match ReadStudyFileCurrentVersion exactly,
		/// since the file is read back line by line.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine(CurrentVersion);

			oStudyFile.Stream.WriteLine(AttributeListName);
			Attributes.Save(oStudyFile);
			SummedPricing.Save(oStudyFile);
			Prohibitions.Save(oStudyFile);
			PriceAdjustments.Save(oStudyFile);
			CondRelManager.Save(oStudyFile);
		}

		/// <summary>
		/// The key strings must match those read in the serialization constructor.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("AttributeListName", AttributeListName);
			info.AddValue("Attributes", Attributes);
			info.AddValue("CondRelManager", CondRelManager);
			info.AddValue("SummedPricing", SummedPricing);
			info.AddValue("Prohibitions", Prohibitions);
			info.AddValue("PriceAdjustments", PriceAdjustments);
		}

		/// <summary>
		/// CondRelManager is loaded last because it is given an attribute manager built from
		/// AttributeListName and Attributes, which must already be read. Passing null makes
		/// CreateAttributeManager use the global list manager, and passing false leaves out
		/// placeholders and trailing exclusive levels.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile, int lExerciseId)
		{
			AttributeListName = oStudyFile.Stream.ReadLine();
			Attributes.Load(oStudyFile, lExerciseId);
			SummedPricing.Load(oStudyFile, lExerciseId);
			Prohibitions.Load(oStudyFile);
			PriceAdjustments.Load(oStudyFile);
			CondRelManager.Load(oStudyFile, CreateAttributeManager(null, false));
		}

		/// <summary>
		/// Version 1 files end after prohibitions, so PriceAdjustments and CondRelManager keep
		/// whatever values they had before the load.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile, int lExerciseId)
		{
			AttributeListName = oStudyFile.Stream.ReadLine();
			Attributes.Load(oStudyFile, lExerciseId);
			SummedPricing.Load(oStudyFile, lExerciseId);
			Prohibitions.Load(oStudyFile);
		}

		/// <summary>
		/// The object initializer runs after the default constructor, so the members it created are
		/// replaced by clones of this instance's members.
		/// </summary>
		public override CAttributeListManager Clone()
		{
			return new CAttributeListManager
			{
				AttributeListName = this.AttributeListName,
				Attributes = this.Attributes.Clone(),
				CondRelManager = this.CondRelManager.Clone(),
				SummedPricing = this.SummedPricing.Clone(),
				Prohibitions = this.Prohibitions.Clone(),
				PriceAdjustments = this.PriceAdjustments.Clone(),
				MergedRowManager = this.MergedRowManager.Clone()
			};
		}

		/// <summary>
		/// Builds an analysis attribute manager with one CAttribute for each attribute-list member,
		/// labelled from the parent list. ACBC attributes get one level per parent level member.
		/// Summed price attributes are always added, with no levels. Placeholders are added only
		/// when bIncludeInvalidListMembers is true, so without it the result's indices shift past
		/// each skipped placeholder. The loop is bounded by the parent list's count and indexes
		/// Attributes with the same value.
		/// </summary>
		public CAttributeManager CreateAttributeManager(CListManager oListMgr, bool bIncludeInvalidListMembers)
		{
			if (oListMgr == null)
			{
				oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
			}

			CAttributeManager oAttributeMgr = new CAttributeManager();
			CPredefinedList oAttributeList = oListMgr.GetParentListByName(AttributeListName);

			if (oAttributeList != null)
			{
				for (int lAtt = 0; lAtt < oAttributeList.Count; ++lAtt)
				{
					IAttribute oAttribute = Attributes[lAtt];
					CAttribute oMcAttribute = new CAttribute { Text = oAttributeList[lAtt].Label };

					switch (oAttribute.AttributeType)
					{
						case EAttributeType.Enum.ACBC:
							IList oLevelIList = oListMgr.GetListByName(oAttribute.LevelListName);
							CPredefinedList oLevelList = oListMgr.GetParentListByName(oAttribute.LevelListName);

							if (oLevelList != null)
							{
								foreach (CListItem oItem in oLevelList)
								{
									// Uses break rather than continue: the first exclusive member
									// of a constructed level list ends the levels. Parent [A, B,
									// X*] gives levels A and B. This matches the rule in
									// StudyVerify that exclusive members come last.
									if (!bIncludeInvalidListMembers && oLevelIList.ListType == EListType.Enum.CONSTRUCTED && oItem.Exclusive)
									{
										break;
									}

									oMcAttribute.AddLevel(new CLevel { Text = oItem.Label });
								}
							}

							oAttributeMgr.Add(oMcAttribute);
							break;
						case EAttributeType.Enum.SUMMED_PRICE:
							oAttributeMgr.Add(oMcAttribute);
							break;
						default:
							if (bIncludeInvalidListMembers)
							{
								oAttributeMgr.Add(oMcAttribute);
							}
							break;
					}
				}
			}

			return oAttributeMgr;
		}

		/// <summary>
		/// Reports whether an event touches a list this manager uses. Item events carry the list
		/// name at index 1 of varArgs. DELETE_LISTS carries a list of names at index 0. Exclusive
		/// and parent changes carry the name at index 0. Any other message, including a rename,
		/// returns false.
		/// </summary>
		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
		{
			switch (enumMsg)
			{
				case EEventMessage.Enum.ADD_LIST_ITEMS:
					return IsListUsed(Convert.ToString(varArgs[1]));
				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					return IsListUsed(Convert.ToString(varArgs[1]));
				case EEventMessage.Enum.DELETE_LISTS:
					return ((IList<string>)varArgs[0]).Any(IsListUsed);
				case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
					return IsListUsed(Convert.ToString(varArgs[1]));
				case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
					return IsListUsed(Convert.ToString(varArgs[1]));
				case EEventMessage.Enum.CHANGE_LIST_ITEM_EXCLUSIVE:
					return IsListParentOfConstructedLevelList(Convert.ToString(varArgs[0]));
				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					return IsListUsed(Convert.ToString(varArgs[0]));
			}
			return false;
		}

		/// <summary>
		/// Sends each message to its handler. The handlers only ever set bChangesAnalysis to true,
		/// never back to false, so the caller's value accumulates across calls.
		/// </summary>
		public void HandleActionMessage(ref bool bChangesAnalysis, EEventMessage.Enum enumMsg, object[] varArgs)
		{
			switch (enumMsg)
			{
				case EEventMessage.Enum.DELETE_LISTS:
					HandleDeleteLists((IList<string>)varArgs[0], ref bChangesAnalysis);
					break;
				case EEventMessage.Enum.RENAME_LIST:
					HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
					break;
				case EEventMessage.Enum.ADD_LIST_ITEMS:
					HandleAddListItems(Convert.ToString(varArgs[1]), Convert.ToInt32(varArgs[2]), Convert.ToInt32(varArgs[3]), ref bChangesAnalysis);
					break;
				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					HandleDeleteListItems(ref bChangesAnalysis, varArgs);
					break;
				case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
					HandleMoveListItemsDown(ref bChangesAnalysis, varArgs);
					break;
				case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
					HandleMoveListItemsUp(ref bChangesAnalysis, varArgs);
					break;
				case EEventMessage.Enum.CHANGE_LIST_ITEM_EXCLUSIVE:
					HandleChangeListItemExclusive(Convert.ToString(varArgs[0]), ref bChangesAnalysis);
					break;
				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					HandleChangeParentList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]), Convert.ToString(varArgs[2]), ref bChangesAnalysis);
					break;
				case EEventMessage.Enum.CONVERT_ACBC_ATTRIBUTES:
					HandleConvertAcbcAttributes((CStudyFile)varArgs[0],Convert.ToInt32(varArgs[1]));
					break;
			}
		}

		/// <summary>
		/// Only the delete and parent-change handlers can set bCancel, after a Yes/No dialog. The
		/// exclusive-change handler only shows information.
		/// </summary>
		public void HandleQueryMessage(string strExercise, EEventMessage.Enum enumMessage, ref bool bCancel, string strError, object[] varArgs)
		{
			switch (enumMessage)
			{
				case EEventMessage.Enum.DELETE_LISTS:
					HandleQueryDeleteLists(strExercise, ref bCancel, (IList<string>)varArgs[0]);
					break;
				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					HandleQueryDeleteListItems(strExercise, ref bCancel, varArgs);
					break;
				case EEventMessage.Enum.CHANGE_LIST_ITEM_EXCLUSIVE:
					HandleQueryChangeListItemExclusive(strExercise, varArgs);
					break;
				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					HandleQueryChangeParentList(strExercise, ref bCancel, varArgs);
					break;
			}
		}

		/// <summary>
		/// Returns false only for placeholder entries. The index must be within Attributes.
		/// </summary>
		public bool IsAttribute(int lAttListIndex)
		{
			return Attributes[lAttListIndex].AttributeType != EAttributeType.Enum.PLACEHOLDER;
		}

		/// <summary>
		/// Copies into the preview study a clone of the attribute list and of each ACBC level list,
		/// taken from the original study by name. Lists the preview study already has are left
		/// alone, and names not found in the original are skipped.
		/// </summary>
		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			if (oPreviewStudy.ListManager.GetListByName(AttributeListName) == null)
			{
				IList oIList = oOrigStudy.ListManager.GetListByName(AttributeListName);
				if (oIList != null)
				{
					oPreviewStudy.ListManager.Add(oIList.Clone());
				}
			}

			for (int i = 0; i < Attributes.Count; i++)
			{
				IAttribute oAttribute = Attributes[i];

				if (oAttribute.AttributeType == EAttributeType.Enum.ACBC)
				{
					string strListName = oAttribute.LevelListName;

					if (oPreviewStudy.ListManager.GetListByName(strListName) == null)
					{
						IList oIList = oOrigStudy.ListManager.GetListByName(strListName);
						if (oIList != null)
						{
							oPreviewStudy.ListManager.Add(oIList.Clone());
						}
					}
				}
			}
		}

		/// <summary>
		/// Changes this manager as well as the test study: placeholders are removed from
		/// Attributes, and for constructed level lists the exclusive levels are removed. Each list
		/// is then added to the test study as a test list built from its parent. Throws when a
		/// required list or parent cannot be found.
		/// </summary>
		public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			// Remove placeholder attributes
			int i = 0;
			// The index only advances when nothing is removed, because a removal shifts the next
			// entry down into position i. [P, A, P, B] becomes [A, B] after four steps.
			while (i < Attributes.Count)
			{
				if (Attributes[i].AttributeType == EAttributeType.Enum.PLACEHOLDER)
					Attributes.HandleRemoveAtt(i);
				else
					++i;
			}

			// Set up the attribute parent list
			CPredefinedList oAttributeList = oTestStudy.ListManager.GetListByName(AttributeListName) as CPredefinedList;
			// The cast with 'as' gives null both when the list is missing and when it is not
			// predefined. Either way the list is built from the original study.
			if (oAttributeList == null)
			{
				IList oParentList = oOrigStudy.ListManager.GetListByName(AttributeListName);
				if (oParentList == null)
				{
					throw new Exception("There is no assigned attribute list.");
				}
				switch (oParentList.ListType)
				{
					case EListType.Enum.PREDEFINED:
						oAttributeList = (CPredefinedList)oParentList;
						break;
					case EListType.Enum.CONSTRUCTED:
						// A constructed list is resolved to its predefined parent through the
						// parent name.
						oAttributeList = oOrigStudy.ListManager.GetParentListByName(((CConstructedList)oParentList).Parent);
						if (oAttributeList == null)
						{
							throw new Exception("There is no assigned parent list for the attribute list.");
						}
						break;
				}

				oTestStudy.ListManager.Add(CListManager.CreateTestList(oAttributeList));
			}

			// Set up the level parent lists
			for (i = 0; i < Attributes.Count; i++)
			{
				IAttribute oAttribute = Attributes[i];

				if (oAttribute.AttributeType != EAttributeType.Enum.ACBC) { continue; }

				string strListName = oAttribute.LevelListName;
				CPredefinedList oLevelList = oTestStudy.ListManager.GetListByName(strListName) as CPredefinedList;
				if (oLevelList != null) { continue; }
				
				IList oParentList = oOrigStudy.ListManager.GetListByName(strListName);
				if (oParentList == null)
				{
					throw new Exception("There is no assigned level list for attribute " + oAttributeList[i].Label + ".");
				}

				switch (oParentList.ListType)
				{
					case EListType.Enum.PREDEFINED:
						oLevelList = (CPredefinedList)oParentList;
						break;
					case EListType.Enum.CONSTRUCTED:
						oLevelList = oOrigStudy.ListManager.GetParentListByName(((CConstructedList)oParentList).Parent);
						if (oLevelList == null)
						{
							throw new Exception("There is no assigned parent list for the level list " + oParentList.Name + ".");
						}

						// remove all the exclusive list members of the constructed list
						for (int j = 0, k = 0; j < oLevelList.Count; j++)
						{
							if (oLevelList[j].Exclusive)
							{
								Attributes.HandleRemoveLev(i, k);
							}
							else
							{
								++k;
							}
						}

						break;
				}

				oTestStudy.ListManager.Add(CListManager.CreateTestList(oLevelList));
			}
		}

		/// <summary>
		/// Only ACBC attributes are searched. A design keyed on idx counts only when its level set
		/// is non-empty.
		/// </summary>
		public bool IsInvolvedInAltSpec(int idx)
		{
			return Attributes.OfType<CAcbcAttribute>().SelectMany(oAcbcAtt => oAcbcAtt.AltSpecDesigns).Any(design => design.Key == idx && design.Value.Count > 0);
		}
#region messages
		/// <summary>
		/// Every insertion uses the same index, so each new placeholder pushes the earlier ones
		/// down. Adding 2 items at index 3 leaves new entries at 3 and 4. The attribute list and
		/// the level lists are checked separately, so one list can trigger both kinds of insertion.
		/// </summary>
		private void HandleAddListItems(string strListName, int lInsertIdx, int lNumItems, ref bool bChangesAnalysis)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);

			if (oListManager.IsListOrIsParentList(strListName, AttributeListName))
			{
				bChangesAnalysis = true;

				// Insert placeholder attributes.
				for (int i = 0; i < lNumItems; i++)
				{
					Attributes.HandleInsertAtt(lInsertIdx);

					// Propagate Insertion of Att
					PriceAdjustments.HandleInsertAtt(lInsertIdx);
					Prohibitions.HandleInsertAtt(lInsertIdx);
					CondRelManager.HandleInsertAtt(lInsertIdx);
				}
			}

			// Inserts placeholder levels into every attribute whose level list is this list or has
			// it as parent, with the same repeated-index rule as above.
			for (int i = 0; i < Attributes.Count; i++)
			{
				if (oListManager.IsListOrIsParentList(strListName, Attributes[i].LevelListName))
				{
					bChangesAnalysis = true;

					// Insert placeholder levels.
					for (int j = 0; j < lNumItems; j++)
					{
						Attributes.HandleInsertLev(i, lInsertIdx);

						// Propagate insertion of lev
						PriceAdjustments.HandleInsertLev(i, lInsertIdx);
						Prohibitions.HandleInsertLev(i, lInsertIdx);
						CondRelManager.HandleInsertLev(i, lInsertIdx);
					}
				}
			}
		}

		/// <summary>
		/// Changing the exclusive flag does not alter the stored structure. It only marks the
		/// analysis as changed when a constructed level list depends on the list.
		/// </summary>
		private void HandleChangeListItemExclusive(string strListName, ref bool bChangesAnalysis)
		{
			if (IsListParentOfConstructedLevelList(strListName))
			{
				bChangesAnalysis = true;
			}
		}

		/// <summary>
		/// Compares the member counts of the old and new parents. A smaller new parent removes
		/// trailing attributes from the last one backward (old 5, new 3 removes 4 then 3). A larger
		/// one appends entries (old 3, new 5 inserts at 3 and 4). Equal counts, or a missing old
		/// parent, only set the flag.
		/// </summary>
		private void HandleChangeParentList(string strCListName, string strOldPListName, string strNewPListName, ref bool bChangesAnalysis)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);

			if (oListManager.IsSameList(strCListName, AttributeListName))
			{
				bChangesAnalysis = true;

				CPredefinedList oOldParentList = (CPredefinedList)oListManager.GetListByName(strOldPListName);
				if (oOldParentList != null)
				{
					CPredefinedList oNewParentList = (CPredefinedList)oListManager.GetListByName(strNewPListName);

					if (oNewParentList.Count < oOldParentList.Count)
					{
						// Handle the object deleting attributes based on deletion of list items and insertion as well.
						for (int i = oOldParentList.Count - 1; i >= oNewParentList.Count; --i)
						{
							Attributes.HandleRemoveAtt(i);

							// Propagate deletion of att
							PriceAdjustments.HandleRemoveAtt(i);
							Prohibitions.HandleRemoveAtt(i);
							CondRelManager.HandleRemoveAtt(i);
						}
					}
					else if (oNewParentList.Count > oOldParentList.Count)
					{
						// Handle the object deleting attributes based on deletion of list items and insertion as well.
						for (int i = oOldParentList.Count; i < oNewParentList.Count; ++i)
						{
							Attributes.HandleInsertAtt(i);

							// Propagate addition of att
							PriceAdjustments.HandleInsertAtt(i);
							Prohibitions.HandleInsertAtt(i);
							CondRelManager.HandleInsertAtt(i);
						}
					}
				}
			}

			// Applies the same trim or extend to the levels of each attribute whose level list is
			// the changed constructed list.
			for (int i = 0; i < Attributes.Count; i++)
			{
				if (oListManager.IsSameList(strCListName, Attributes[i].LevelListName))
				{
					bChangesAnalysis = true;

					CPredefinedList oOldParentList = (CPredefinedList)oListManager.GetListByName(strOldPListName);
					if (oOldParentList != null)
					{
						CPredefinedList oNewParentList = (CPredefinedList)oListManager.GetListByName(strNewPListName);

						if (oNewParentList.Count < oOldParentList.Count)
						{
							// Handle the object deleting the level based on deletion of list item and insertion as well.
							for (int j = oOldParentList.Count - 1; j >= oNewParentList.Count; --j)
							{
								Attributes.HandleRemoveLev(i, j);

								// Propagate deletion of lev
								PriceAdjustments.HandleRemoveLev(i, j);
								Prohibitions.HandleRemoveLev(i, j);
								CondRelManager.HandleRemoveLev(i, j);
							}

						}
						else if (oNewParentList.Count > oOldParentList.Count)
						{
							// Handle the object deleting the level based on deletion of list item and insertion as well.
							for (int j = oOldParentList.Count; j < oNewParentList.Count; ++j)
							{
								Attributes.HandleInsertLev(i, j);

								// Propagate insertion of lev
								PriceAdjustments.HandleInsertLev(i, j);
								Prohibitions.HandleInsertLev(i, j);
								CondRelManager.HandleInsertLev(i, j);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds Attributes from the conversion cache keyed by exercise id, appending one entry
		/// per parent list member. The summed pricing index becomes a SUMMED_PRICE entry. A cached
		/// ACBC attribute whose level list exists is kept, with its prices cut or padded with "" to
		/// the level count. Anything else becomes a placeholder.
		/// </summary>
		private void HandleConvertAcbcAttributes(CStudyFile oStudyFile, int lExerciseId)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
			CPredefinedList oPredefinedList = oListManager.GetParentListByName(AttributeListName);

			if (oPredefinedList != null)
			{
				System.Collections.Hashtable htAttributeCache = (System.Collections.Hashtable)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ACBC_ATTRIBUTES + lExerciseId);
				int lSummedPricingAttIndex = Convert.ToInt32(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ACBC_SUMMED_PRICE_ATT + lExerciseId));

				for (int i = 0; i < oPredefinedList.Count; ++i)
				{
					if (i == lSummedPricingAttIndex)
					{
						CBaseAttribute oBaseAttribute = new CBaseAttribute();
						oBaseAttribute.AttributeType = EAttributeType.Enum.SUMMED_PRICE;
						Attributes.Add(oBaseAttribute);
					}
					else if (htAttributeCache.ContainsKey(i))
					{
						CAcbcAttribute oAcbcAttribute = (CAcbcAttribute)htAttributeCache[i];
						CPredefinedList oLevelList = oListManager.GetParentListByName(oAcbcAttribute.LevelListName);
						if (oLevelList != null)
						{
							// Example: 6 prices and 4 levels removes 2 prices starting at index 4,
							// while 3 prices and 5 levels appends two empty prices.
							if (oAcbcAttribute.LevelPrices.Count > oLevelList.Count)
							{
								oAcbcAttribute.LevelPrices.RemoveRange(oLevelList.Count, oAcbcAttribute.LevelPrices.Count - oLevelList.Count);
							}
							else
							{
								string[] strEmpty = new string[oLevelList.Count - oAcbcAttribute.LevelPrices.Count];
								for (int j = 0; j < strEmpty.Length; j++)
								{
									strEmpty[j] = "";
								}
								oAcbcAttribute.LevelPrices.AddRange(strEmpty);
							}

							Attributes.Add(oAcbcAttribute);
						}
						else
						{
							CBaseAttribute oBaseAttribute = new CBaseAttribute();
							oBaseAttribute.AttributeType = EAttributeType.Enum.PLACEHOLDER;
							Attributes.Add(oBaseAttribute);
						}
					}
					else
					{
						CBaseAttribute oBaseAttribute = new CBaseAttribute();
						oBaseAttribute.AttributeType = EAttributeType.Enum.PLACEHOLDER;
						Attributes.Add(oBaseAttribute);
					}
				}
			}
		}

		/// <summary>
		/// Indices are processed from last to first so that each removal does not shift the indices
		/// still to come. Deleting [1, 3] removes 3 and then 1; going forward would remove 1, and
		/// the old item 3 would then sit at 2.
		/// </summary>
		private void HandleDeleteListItems(ref bool bChangesAnalysis, object[] varArgs)
		{
			var oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
			string strListName = Convert.ToString(varArgs[1]);
			IList<int> oListItemIndices = (IList<int>)varArgs[2];

			if (oListManager.IsListOrIsParentList(strListName, AttributeListName))
			{
				bChangesAnalysis = true;

				for (int i = (oListItemIndices.Count - 1); i >= 0; --i)
				{
					int lListItemIndex = oListItemIndices[i];

					// Handle deleting the attribute based on deletion of list item.
					Attributes.HandleRemoveAtt(lListItemIndex);

					// Propagate deletion of Att
					PriceAdjustments.HandleRemoveAtt(lListItemIndex);
					Prohibitions.HandleRemoveAtt(lListItemIndex);
					CondRelManager.HandleRemoveAtt(lListItemIndex);
				}
			}

			for (int i = 0; i < Attributes.Count; i++)
			{
				if (oListManager.IsListOrIsParentList(strListName, Attributes[i].LevelListName))
				{
					bChangesAnalysis = true;

					for (int j = (oListItemIndices.Count - 1); j >= 0; --j)
					{
						int lListItemIndex = oListItemIndices[j];

						// Handle the object deleting the level based on deletion of list item.
						Attributes.HandleRemoveLev(i, lListItemIndex);

						// Propagate deletion of lev
						PriceAdjustments.HandleRemoveLev(i, lListItemIndex);
						Prohibitions.HandleRemoveLev(i, lListItemIndex);
						CondRelManager.HandleRemoveLev(i, lListItemIndex);
					}
				}
			}
		}

		/// <summary>
		/// When a deleted list is the attribute list, or its parent, everything is cleared and the
		/// method returns at once, skipping any remaining names. Otherwise each attribute whose
		/// level list is affected is turned into a placeholder, and the adjustments, prohibitions
		/// and conditional relationships that involve it are removed.
		/// </summary>
		private void HandleDeleteLists(IEnumerable<string> oListNames, ref bool bChangesAnalysis)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);

			foreach (string oListName in oListNames)
			{
				if (oListManager.IsListOrIsParentListNull(oListName, AttributeListName))
				{
					bChangesAnalysis = true;

					AttributeListName = "";

					// Remove all attributes
					Attributes.RemoveAll();

					// Clear Prohibition list.
					Prohibitions.RemoveAll();

					// Clear Price Adjustments
					PriceAdjustments.RemoveAll();

					// Clear the CondRel list.
					CondRelManager.RemoveAll();

					// Note! No need to check for deleting individual levels.  If the attribute list has been deleted 
					// or the parent is null, none of its member lists exist and all levels need to be removed.
					return;
				}

				// Collected separately for each deleted list name, so each pass only blanks the
				// attributes affected by that name.
				CLongArray aPlaceholderIndices = new CLongArray();

				for (int i = 0; i < Attributes.Count; ++i)
				{
					if (oListManager.IsListOrIsParentListNull(oListName, Attributes[i].LevelListName))
					{
						bChangesAnalysis = true;

						// Instead of removing the attribute, set it to a placeholder instead.  This way
						// we don't have to regenerate all the attribute indices in the condition & exclusions.
						aPlaceholderIndices.Add(i);
					}
				}

				// Reverse loop so we are working from high to low.
				aPlaceholderIndices.Sort(ESortOrder.Enum.DESCENDING);
				for (int i = 0; i < aPlaceholderIndices.Count; i++)
				{
					int lAttIndex = aPlaceholderIndices[i];

					Attributes.SetPlaceholderAtt(lAttIndex);

					// Propagate deletion of lev
					PriceAdjustments.RemoveAdjustmentsInvolvingAtt(lAttIndex);
					Prohibitions.RemoveProhibsInvolvingAtt(lAttIndex);
					CondRelManager.RemoveCondRelsInvolvingAtt(lAttIndex);
				}
			}
		}

		/// <summary>
		/// Processed from last to first so that adjacent selections do not collide. With [2, 3],
		/// item 3 moves to 4 before item 2 moves to 3.
		/// </summary>
		private void HandleMoveListItemsDown(ref bool bChangesAnalysis, object[] varArgs)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton
				.EventManager.GetListener(typeof(CListManager).Name);
			string listName = Convert.ToString(varArgs[1]);

			if (oListManager.IsListOrIsParentList(listName, AttributeListName))
			{
				bChangesAnalysis = true;

				IList<int> selectedIndices = (IList<int>)varArgs[2];

				for (int i = (selectedIndices.Count - 1); i >= 0; --i)
				{
					int index = selectedIndices[i];

					// Handle moving the down based on the moving of list item.
					Attributes.HandleMoveAttDown(index);

					// Propagate move of Att down
					PriceAdjustments.HandleMoveAttDown(index);
					Prohibitions.HandleMoveAttDown(index);
					CondRelManager.HandleMoveAttDown(index);
				}
			}

			for (int i = 0; i < Attributes.Count; i++)
			{
				if (oListManager.IsListOrIsParentList(listName, Attributes[i].LevelListName))
				{
					bChangesAnalysis = true;

					// The same index list from varArgs[2] is reused to move the levels of each
					// matching attribute, again from last to first.
					List<int> levelIndices = (List<int>)varArgs[2];

					for (int j = levelIndices.Count - 1; j >= 0; --j)
					{
						int listItemIndex = levelIndices[j];

						// Handle moveing the level based on the moving of list item.
						Attributes.HandleMoveLevDown(i, listItemIndex);

						// Propagate move of lev down
						PriceAdjustments.HandleMoveLevDown(i, listItemIndex);
						Prohibitions.HandleMoveLevDown(i, listItemIndex);
						CondRelManager.HandleMoveLevDown(i, listItemIndex);
					}
				}
			}
		}

		/// <summary>
		/// Processed from first to last for the same reason. With [2, 3], item 2 moves to 1 before
		/// item 3 moves to 2.
		/// </summary>
		private void HandleMoveListItemsUp(ref bool bChangesAnalysis, object[] varArgs)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton
				.EventManager.GetListener(typeof(CListManager).Name);
			string listName = Convert.ToString(varArgs[1]);

			if (oListManager.IsListOrIsParentList(listName, AttributeListName))
			{
				bChangesAnalysis = true;

				foreach (int lListItemIndex in (IList<int>)varArgs[2])
				{
					// Handle moving the up based on the moving of list item.
					Attributes.HandleMoveAttUp(lListItemIndex);

					// Propagate move of Att up
					PriceAdjustments.HandleMoveAttUp(lListItemIndex);
					Prohibitions.HandleMoveAttUp(lListItemIndex);
					CondRelManager.HandleMoveAttUp(lListItemIndex);
				}
			}

			for (int i = 0; i < Attributes.Count; i++)
			{
				if (oListManager.IsListOrIsParentList(listName, Attributes[i].LevelListName))
				{
					bChangesAnalysis = true;

					foreach (int lListItemIndex in (IList<int>)varArgs[2])
					{
						// Handle moving the level based on the moving of list item.
						Attributes.HandleMoveLevUp(i, lListItemIndex);

						// Propagate move of lev up
						PriceAdjustments.HandleMoveLevUp(i, lListItemIndex);
						Prohibitions.HandleMoveLevUp(i, lListItemIndex);
						CondRelManager.HandleMoveLevUp(i, lListItemIndex);
					}
				}
			}
		}

		/// <summary>
		/// Shows information only when the third argument converts to true and a constructed level
		/// list depends on the list. It never cancels the change.
		/// </summary>
		private void HandleQueryChangeListItemExclusive(string strExercise, object[] varArgs)
		{
			if (Convert.ToBoolean(varArgs[2]))
			{
				string strListName = Convert.ToString(varArgs[0]);

				if (IsListParentOfConstructedLevelList(strListName))
				{
					MessageBox.Show("The ACBC exercise '" + strExercise + "' has a List of Levels based on a constructed " +
						"list using '" + strListName + "' as the parent list." + System.Environment.NewLine + System.Environment.NewLine +
						"The \"Exclusive\" list member will not be included as a level in analysis.  Please ensure " +
						"the \"Exclusive\" list member is at the end of the parent list and is removed (using " +
						"constructed list instructions) from the constructed list.", 
						"BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
		}

		/// <summary>
		/// Asks for confirmation only when the new parent has fewer members than the old one, for
		/// either the attribute list or a level list. Answering No sets bCancel. The attribute part
		/// and the level part can both appear in one message.
		/// </summary>
		private void HandleQueryChangeParentList(string strExercise, ref bool bCancel, object[] varArgs)
		{
			bool bNeedsAttConfirm = false, bNeedsLevConfirm = false;
			string strCurrentList = Convert.ToString(varArgs[0]);
			string strOldParentList = Convert.ToString(varArgs[1]);
			string strNewParentList = Convert.ToString(varArgs[2]);

			CListManager listManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);

			// Check whether the the parent list is involved at the study level.  If so, the new parent list has fewer members
			// than the old list, a confirmation message is required.
			if (listManager.IsSameList(strCurrentList, AttributeListName))
			{
				CPredefinedList oldParentList = (CPredefinedList)listManager.GetListByName(strOldParentList);

				if (oldParentList != null)
				{
					CPredefinedList newParentList = (CPredefinedList)listManager.GetListByName(strNewParentList);
					if (newParentList.Count < oldParentList.Count)
					{
						bNeedsAttConfirm = true;
					}
				}
			}

			// Check whether the parent list is involved at the attribute level.  If so, the new parent list has fewer members 
			// than the old list, a confirmation message is required.
			for (int i = 0; i < Attributes.Count; i++)
			{
				if (listManager.IsSameList(strCurrentList, Attributes[i].LevelListName))
				{
					CPredefinedList oldParentList = (CPredefinedList)listManager.GetListByName(strOldParentList);

					if (oldParentList != null)
					{
						CPredefinedList newParentList = (CPredefinedList)listManager.GetListByName(strNewParentList);
						if (newParentList.Count < oldParentList.Count)
						{
							bNeedsLevConfirm = true;
							break;
						}
					}
				}
			}

			// Get the confirmation from the user.
			if (bNeedsAttConfirm || bNeedsLevConfirm)
			{
				string strMsg = "The ACBC exercise '" + strExercise + "' is using the list '" + strCurrentList + "'.  The new parent list has fewer list members than the old parent list.";

				if (bNeedsAttConfirm)
				{
					strMsg += System.Environment.NewLine + "The list is used as the List of Attributes.  The related attribute and level settings of removed list members will be deleted.";
				}

				if (bNeedsLevConfirm)
				{
					strMsg += System.Environment.NewLine + "The list is used as a List of Levels.  The related level settings will also be deleted.";
				}

				strMsg += "\n\nAre you sure you want to delete the specified list members?";

				if (MessageBox.Show(strMsg, "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					bCancel = true;
				}
			}
		}

		/// <summary>
		/// Any deletion of items from the attribute list or a level list needs confirmation.
		/// Answering No cancels the whole deletion.
		/// </summary>
		private void HandleQueryDeleteListItems(string strExercise, ref bool bCancel, object[] varArgs)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
			bool bNeedsAttConfirm = false, bNeedsLevConfirm = false;
			string strListName = Convert.ToString(varArgs[1]);

			if (oListManager.IsListOrIsParentList(strListName, AttributeListName))
			{
				bNeedsAttConfirm = true;
			}

			for (int i = 0; i < Attributes.Count; i++)
			{
				if (oListManager.IsListOrIsParentList(strListName, Attributes[i].LevelListName))
				{
					bNeedsLevConfirm = true;
				}
			}

			if (bNeedsAttConfirm || bNeedsLevConfirm)
			{
				string strMsg = "The ACBC exercise '" + strExercise + "' is using the list '" + strListName + "'.";

				if (bNeedsAttConfirm)
				{
					strMsg += System.Environment.NewLine + "The related attribute settings will be deleted.";
				}

				if (bNeedsLevConfirm)
				{
					strMsg += System.Environment.NewLine + "The related level settings will be deleted.";
				}

				strMsg += "\n\nAre you sure you want to delete the specified list members?";

				if (MessageBox.Show(strMsg, "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					bCancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// The attribute list is asked about first. After that there is one prompt for each
		/// attribute whose level list matches a deleted name, so a list shared by several
		/// attributes can prompt more than once. The first No cancels and stops.
		/// </summary>
		private void HandleQueryDeleteLists(string strExercise, ref bool bCancel, IList<string> oListNames)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);

			// Check the attribute list first.
			if (oListNames.Any(t => oListManager.IsListOrIsParentList(t, AttributeListName)))
			{
				if (MessageBox.Show("The ACBC exercise '" + strExercise + "' is using the list '" + AttributeListName + "' as the List of Attributes." +
									System.Environment.NewLine + "The related attribute and level settings will also be deleted.\n\nAre you sure you want to delete the specified lists?",
									"BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					bCancel = true;
					return;
				}
			}

			foreach (string oListName in oListNames)
			{
				for (int i = 0; i < Attributes.Count; ++i)
				{
					if (oListManager.IsListOrIsParentList(oListName, Attributes[i].LevelListName))
					{
						if (MessageBox.Show("The ACBC exercise '" + strExercise + "' is using the list '" + oListName + "' as a List of Levels." +
											System.Environment.NewLine + "The related level settings will also be deleted.\n\nAre you sure you want to delete the specified lists?",
											"BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						{
							bCancel = true;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Updates the attribute list name when the renamed list is the same list, then lets
		/// Attributes update the level list names of its entries.
		/// </summary>
		private void HandleRenameList(string strOldName, string strNewName)
		{
			if (((CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name)).IsSameList(strOldName, AttributeListName))
			{
				AttributeListName = strNewName;
			}

			Attributes.HandleRenameList(strOldName, strNewName);
		}
#endregion
#region support

		/// <summary>
		/// Returns true when some attribute's level list is a constructed list, other than
		/// strListName itself, that is based on strListName. Attributes with an empty level list
		/// name are skipped.
		/// </summary>
		private bool IsListParentOfConstructedLevelList(string strListName)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);

			for (int i = 0; i < Attributes.Count; i++)
			{
				string strLevelListName = Attributes[i].LevelListName;
				if (strLevelListName != "" && !oListManager.IsSameList(strListName, strLevelListName))
				{
					oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
					if (oListManager.GetListByName(strLevelListName).ListType == EListType.Enum.CONSTRUCTED)
					{
						if (oListManager.IsListOrIsParentList(strListName, strLevelListName))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// True when the list is the attribute list or one of the level lists, or is a parent of
		/// one of them.
		/// </summary>
		private bool IsListUsed(string strListName)
		{
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);

			if (oListManager.IsListOrIsParentList(strListName, AttributeListName))
			{
				return true;
			}

			for (int i = 0; i < Attributes.Count; ++i)
			{
				string strLevelListName = Attributes[i].LevelListName;

				if (oListManager.IsListOrIsParentList(strListName, strLevelListName))
				{
					return true;
				}
			}

			return false;
		}
#endregion
	}
}
