/*
 * Holds one ACBC exercise of a study: its attribute list manager, design parameters, six question
 * templates, test design settings, merged rows and the print settings that choose which report
 * sections print. CreateExerciseAna and VerifyForAnalysis build and check analysis settings, while
 * PrintToFile, GetTreeViewNodes and SetTreeViewNodes drive the printed study report.
 * SaveToLangFile and LoadFromLangFile exchange translatable text, GetQstObject builds the
 * CQstObject settings tree, and LoadUploadSymbols registers data-export symbols. Load picks a
 * reader by version number, and that reader's field order must mirror Save; StudyVerify gathers
 * page, order and design problems into a result collection. Many methods resolve the attribute
 * list and each level list by name through the global list manager, so a renamed or deleted list
 * appears as a null lookup or a zero count, and any event message flagged as changing analysis
 * discards the stored Analysis.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
		/// <summary>
		/// This class is the main class of the ACBC module.  It holds all the pertinent 
		/// information regarding the exercise.
		/// </summary>
        [System.SerializableAttribute()]
        public class CAcbcExercise : StorableModel<CAcbcExercise>, IExercise, ICloneable, IPrintStudy, ITranslatable, IManageExportSymbols, IDataOwner, ISerializable
		{
            /// <summary>
            /// Matches the version number that Save writes first; Load reads version 6 directly and
            /// sends versions 1 to 5 through conversion readers.
            /// </summary>
            private const int CurrentVersion = 6;
            /// <summary>
            /// Backing store for ExerciseId. The constructor sets it to -1. Save writes it right
            /// after Name, the readers restore it from there, and they also pass it to
            /// AttributeListManager.Load.
            /// </summary>
            private int m_lExerciseId;
            /// <summary>
            /// Every reader for versions 1 through 5 adds this text as a conversion note, so
            /// opening any older study shows the upgrade warning.
            /// </summary>
            private const string ConversionNote83 = "If you are currently collecting ACBC data with a prior version of the software, it is not recommended that you upgrade this survey on the server.  Please contact Valletec Software, Inc. if you have any questions.";
            /// <summary>
            /// The version 1 and 2 readers turn this into a string and use it as a conversion cache
            /// key. They add it only when it is absent, so several exercises in one study register
            /// it once.
            /// </summary>
            private const int without_analysis_data = 37;

            #region Properties

            public string AltColor1 { get; set; }

            public string AltColor2 { get; set; }

            public CPrintSettings AltSpecDesignsPS { get; set; }

            /// <summary>
            /// Stored analysis settings; null means none. HandleActionMessage sets it to null when
            /// a handler reports an analysis-affecting change, and Save writes a boolean flag ahead
            /// of it so the readers know whether an analysis block follows.
            /// </summary>
            public CAcbcExerciseAna Analysis { get; set; }

            public CAttributeListManager AttributeListManager { get; set; }

            public CPrintSettings AttributesLevelsPS { get; set; }

            public CAcbcByoTemplate ByoTemplate { get; set; }

            public CAcbcCalibrationTemplate CalibrationTemplate { get; set; }

            public CAcbcDesignParams DesignParams { get; set; }

            public CPrintSettings DesignSettingsPS { get; set; }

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

            /// <summary>
            /// Built from the literal "ACBC" followed by the id, so id 3 gives "ACBC3".
            /// GetQstObject uses it to find this exercise through the study's CBCManager when it
            /// emits conditional text.
            /// </summary>
            public string ExerciseKey
            {
                get
                {
                    return "ACBC" + ExerciseId;
                }
            }

            public CPrintSettings ExercisePS { get; set; }

            public CMergedRowManager MergedRowManager { get; set; }

            public CPrintSettings MergedRowPS { get; set; }

            public CAcbcMustHaveTemplate MustHaveTemplate { get; set; }

            public string Name { get; set; }

            public CPrintSettings PricingPS { get; set; }

            public CPrintSettings ProhibitionsPS { get; set; }

            /// <summary>
            /// The constructor sets this to 0 and binary serialization keeps it. Save, the study
            /// file readers and Clone do not carry it.
            /// </summary>
            public int QstOffset { get; set; }

            public CAcbcScreenerTemplate ScreenerTemplate { get; set; }

            public bool ShowAttLabels { get; set; }

            public CAcbcTournamentTemplate TournamentTemplate { get; set; }

            public CAcbcUnacceptableTemplate UnacceptableTemplate { get; set; }

            public CAcbcTestDesignSettings TestDesignSettings { get; set; }

            #endregion

			#region Public Methods

            /// <summary>
            /// Builds default analysis settings with one entry per ACBC or summed price attribute.
            /// ACBC attributes get part-worth coding with values 1 to their level count, and the
            /// summed price attribute gets linear coding with the low and high totals from
            /// DeterminePriceLevelValues. Attributes left out of BYO are listed in ByoExcludedAtts,
            /// so VerifyForAnalysis can tell a recorded exclusion from a stale one. Other attribute
            /// types add no entry.
            /// </summary>
            public IExerciseAna CreateExerciseAna()
            {
                // The list manager comes from the global event manager by listener name, and the
                // cast expects that listener to be a CListManager.
                CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                // The attribute manager supplies the loop bound and the per-attribute level counts
                // used below.
                CAttributeManager oAttMgr = this.AttributeListManager.CreateAttributeManager(oListMgr, false);

                CAcbcExerciseAna oAna = new CAcbcExerciseAna();
                oAna.ExerciseId = ExerciseId;

                // Go through the attribute manager to catch attribute type, part worth/linear vs. piecewise
                for (int i = 0; i < oAttMgr.Count; i++)
                {
                    // The attribute object is read from AttributeListManager at the same index
                    // used for the attribute manager, so both collections are expected to line up.
                    IAttribute at = AttributeListManager.Attributes[i];
                    CAttListMemberAna oAttAna = new CAttListMemberAna();
                    oAttAna.AttributeListIndex = i;

                    EAttributeType.Enum enumAttType = at.AttributeType;
                    switch (enumAttType)
                    {
                        case EAttributeType.Enum.ACBC:
                            CAcbcAttribute acbcAtt = (CAcbcAttribute)at;
                            // This tells us if there exists list instructions where some of the items are set 
                            // to "None"
                            IList oLevelList = oListMgr.GetListByName(acbcAtt.LevelListName);
                            // A null lookup, such as a renamed or deleted level list, leaves
                            // MissingLevels at its default.
                            if (oLevelList != null)
                            {
                                // A constructed level list can leave some levels out for a
                                // respondent, so missing levels for that attribute are treated as
                                // inferior.
                                if (oLevelList.ListType == EListType.Enum.CONSTRUCTED)
                                {
                                    oAttAna.MissingLevels = EMissingLevels.Enum.INFERIOR;
                                }
                            }
                            oAttAna.Coding = EUtilityCodingMethod.Enum.PART_WORTH;
                            // Part-worth values are 1-based level numbers; an attribute with 4
                            // levels gets 1, 2, 3, 4.
                            for (int j = 1; j <= oAttMgr[i].LevelCount; j++)
                            {
                                oAttAna.Values.Add(j);
                            }
                            // The exclusion is recorded by attribute list index, the same index
                            // VerifyForAnalysis later looks up with Exists.
                            if (!acbcAtt.IncludeInByo)
                            {
                                oAna.ByoExcludedAtts.Add(oAttAna.AttributeListIndex);
                            }
                            oAna.AttListAnaManager.AttListMemberAna.Add(oAttAna);
                            break;
                        case EAttributeType.Enum.SUMMED_PRICE:
                            oAttAna.Coding = EUtilityCodingMethod.Enum.LINEAR;
                            double dLowValue, dHighValue;
                            DeterminePriceLevelValues(out dLowValue, out dHighValue);
                            // When the range is empty or inverted, for example low = high = 0
                            // because no price is valid, no values are added. VerifyForAnalysis
                            // then rejects this entry for HB, monotone regression and interaction
                            // search unless its coding is EXCLUDED.
                            if (dLowValue < dHighValue)
                            {
                                oAttAna.Values.Add(dLowValue);
                                oAttAna.Values.Add(dHighValue);
                            }
                            oAna.AttListAnaManager.AttListMemberAna.Add(oAttAna);
                            break;
                    }
                }
                return oAna;
            }

            /// <summary>
            /// Checks the analysis settings against the current attributes before a run. It returns
            /// false at the first problem and puts the message in strError; on success strError is
            /// left untouched. Attributes are checked in list order, and then, for HB and monotone
            /// regression only, at least one entry must not be excluded.
            /// </summary>
            public bool VerifyForAnalysis(EAnalysisSettings.Enum enumSettings,
                IExerciseAna oExerciseAna, ref string strError)
            {
                int i;
                CAcbcExerciseAna oAcbcExerciseAna = (CAcbcExerciseAna)oExerciseAna;

                for (i = 0; i < this.AttributeListManager.Attributes.Count; i++)
                {
                    IAttribute at = AttributeListManager.Attributes[i];
                    EAttributeType.Enum enumAttType = at.AttributeType;

                    switch (enumAttType)
                    {
                        case EAttributeType.Enum.ACBC:
                            CAcbcAttribute oAcbcAtt = (CAcbcAttribute)at;
                            // The check fails only when BYO is used in analysis, the exercise
                            // leaves this attribute out of BYO, and the analysis did not record it
                            // as excluded. In that case the attribute has no BYO data to match the
                            // settings.
                            if (oAcbcExerciseAna.IncludeByo &&
                                !oAcbcAtt.IncludeInByo &&
                                !oAcbcExerciseAna.ByoExcludedAtts.Exists(i))
                            {
                                // Attribute numbers in messages are 1-based, so index 2 is
                                // reported as "BYO Attribute 3".
                                strError = "BYO Attribute " + (i + 1) +
                                    " was not included in the BYO question.";
                                // The current structure of the files dictates the the users change the export
                                // fields before continuing.
                                if (enumSettings == EAnalysisSettings.Enum.ACBC_CHO)
                                {
                                    // The response helper builds the BYO export key from the
                                    // exercise name and attribute index, so the message names the
                                    // exact field to remove.
                                    CAcbcRespRecHelper rh = new CAcbcRespRecHelper();
                                    rh.ExerciseName = this.Name;
                                    strError += "  Please remove '" + rh.GetByoKey(i) + "' from the export fields.";
                                }
                                // The current structure of the files dictates the the users change the task filter
                                // before continuing.
                                else
                                {
                                    strError += "  Please uncheck this attribute under the Task Filter of the Analysis Settings.";
                                }
                                return false;
                            }
                            break;
                        case EAttributeType.Enum.SUMMED_PRICE:
                            // CreateExerciseAna adds one entry for each summed price attribute,
                            // and that entry is found here by its attribute list index.
                            CAttListMemberAna oAttListAna = oAcbcExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(i);
                            // Excluded price coding needs no values. For HB, monotone regression
                            // and the interaction search, any other coding needs the low and high
                            // values set.
                            if ((enumSettings == EAnalysisSettings.Enum.ACBC_HB ||
                                 enumSettings == EAnalysisSettings.Enum.ACBC_MONOREG ||
                                 enumSettings == EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH))
                            {
                                if (oAttListAna.Coding != EUtilityCodingMethod.Enum.EXCLUDED &&
                                    oAttListAna.Values.Count == 0)
                                {
                                    strError = "The Price Values have not been set for the Summed Pricing " +
                                        "Attribute.  Please check your Analysis Settings.";
                                    return false;
                                }
                            }
                            if (enumSettings == EAnalysisSettings.Enum.ACBC_MONOREG ||
                                 enumSettings == EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH)
                            {
                                // HB accepts piecewise price coding, but monotone regression and
                                // the interaction search do not; the message names whichever of
                                // the two is running.
                                if (oAttListAna.Coding == EUtilityCodingMethod.Enum.PIECEWISE)
                                {
                                    strError = "'Piecewise' is not a valid coding method for the Summed Pricing " +
                                        $"Attribute in {(enumSettings == EAnalysisSettings.Enum.ACBC_MONOREG ? "Monotone Regression" : "the ACBC Interaction Search Tool")}.  Please check your Analysis Settings.";
                                    return false;
                                }
                            }
                            break;
                    }
                }

                // make sure there will be at least one item in the parameters file
                if (enumSettings == EAnalysisSettings.Enum.ACBC_HB ||
                    enumSettings == EAnalysisSettings.Enum.ACBC_MONOREG)
                {
                    // The interaction search is not part of this check, so an all-excluded setup
                    // fails only for HB and monotone regression.
                    bool bFoundParameter = false;

                    // The loop stops at the first entry that is not excluded. An empty entry list
                    // leaves the flag false, and the check fails.
                    for (i = 0; i < oAcbcExerciseAna.AttListAnaManager.AttListMemberAna.Count; i++)
                    {
                        CAttListMemberAna oAttListAna = oAcbcExerciseAna.AttListAnaManager.AttListMemberAna[i];
                        if (oAttListAna.Coding != EUtilityCodingMethod.Enum.EXCLUDED)
                        {
                            bFoundParameter = true;
                            break;
                        }
                    }

                    if (!bFoundParameter)
                    {
                        strError = "All attributes were marked as 'Excluded'.  Please check your ACBC Settings.";
                        return false;
                    }
                }
                return true;
            }

            public EExerciseType.Enum AnalysisType
            {
                get
                {
                    return EExerciseType.Enum.ACBC;
                }
            }

            /// <summary>
            /// Computes the lowest and highest total price a concept could show. It starts from the
            /// base price, adds each ACBC attribute's cheapest level to low and dearest level to
            /// high, adds negative adjustments to low and positive ones to high, then widens the
            /// range by the below and above percentages. Example: base 100 with attribute levels 0,
            /// 20, 50 and -10, 0 gives 90 and 150; adjustments -5 and 15 give 85 and 165; 10% below
            /// and 20% above give 76.5 and 198.
            /// </summary>
            public void DeterminePriceLevelValues(out double dLowValue, out double dHighValue)
            {
                // One validator checks every price string. Decimals, negatives and empty text
                // pass, script expressions fail, and text that fails adds nothing to either total.
                NumericValidator oValidator = new NumericValidator();
                string strValue;
                double dValue;

                oValidator.AllowDecimal = true;
                oValidator.AllowEmpty = true;
                oValidator.AllowNegative = true;
                oValidator.AllowScript = false;

                dLowValue = 0;
                dHighValue = 0;

                // find the basic price
                strValue = AttributeListManager.SummedPricing.BasePrice;
                oValidator.Text = strValue;
                // An empty base price passes Verify but is skipped here, so both totals start at
                // 0.
                if (oValidator.Verify() && strValue != "")
                {
                    dLowValue = GlobalMethods.StringToDouble(strValue);
                    dHighValue = GlobalMethods.StringToDouble(strValue);
                }

                foreach (IAttribute at in AttributeListManager.Attributes)
                {
                    if (at.AttributeType == EAttributeType.Enum.ACBC)
                    {
                        CAcbcAttribute oAcbcAttribute = (CAcbcAttribute)at;
                        double dAttWorst = 0;
                        double dAttBest = 0;

                        // find the level prices
                        for (int j = 0; j < oAcbcAttribute.LevelPrices.Count; j++)
                        {
                            // An empty level price counts as 0. A level price that fails
                            // validation is skipped entirely.
                            strValue = oAcbcAttribute.LevelPrices[j];
                            oValidator.Text = strValue;
                            if (oValidator.Verify())
                            {
                                if (strValue != "")
                                    dValue = GlobalMethods.StringToDouble(strValue);
                                else
                                    dValue = 0;

                                // Worst and best are seeded from the first level, so an attribute
                                // whose prices are all positive, say 5 and 8, adds 5 to low rather
                                // than 0. If the first level fails validation, no seeding happens
                                // and both stay at 0.
                                if (j == 0)
                                {
                                    dAttWorst = dValue;
                                    dAttBest = dValue;
                                }
                                else
                                {
                                    if (dValue < dAttWorst)
                                        dAttWorst = dValue;
                                    else if (dValue > dAttBest)
                                        dAttBest = dValue;
                                }
                            }
                        }

                        // An attribute with no level prices adds 0 to both totals.
                        dLowValue += dAttWorst;
                        dHighValue += dAttBest;
                    }
                }

                // find the consolidated price adjustments
                for (int i = 0; i < AttributeListManager.PriceAdjustments.Count; i++)
                {
                    strValue = AttributeListManager.PriceAdjustments[i].Price;
                    oValidator.Text = strValue;
                    if (oValidator.Verify())
                    {
                        if (strValue != "")
                            dValue = GlobalMethods.StringToDouble(strValue);
                        else
                            dValue = 0;

                        // Each adjustment only widens the range in its own direction, and a zero
                        // adjustment changes neither total.
                        if (dValue < 0)
                            dLowValue += dValue;
                        else if (dValue > 0)
                            dHighValue += dValue;
                    }
                }

                strValue = AttributeListManager.SummedPricing.PriceVariationBelow;
                oValidator.Text = strValue;
                if (oValidator.Verify())
                {
                    if (strValue != "")
                        dValue = GlobalMethods.StringToDouble(strValue);
                    else
                        dValue = 0;

                    // The percentage is applied to the magnitude of the running total, so a
                    // negative low still moves further down; low -50 with 10% below becomes -55.
                    dLowValue -= Math.Abs(dLowValue) * (dValue / 100.0);
                }

                strValue = AttributeListManager.SummedPricing.PriceVariationAbove;
                oValidator.Text = strValue;
                if (oValidator.Verify())
                {
                    if (strValue != "")
                        dValue = GlobalMethods.StringToDouble(strValue);
                    else
                        dValue = 0;

                    // In the same way, high 200 with 5% above becomes 210.
                    dHighValue += Math.Abs(dHighValue) * (dValue / 100.0);
                }
            }

            /// <summary>
            /// Adds the exercise's print-selection node and its section children, for text printing
            /// only; other print methods add nothing. SetTreeViewNodes reads the children back in
            /// exactly this order. The conditional text nodes that CondRelManager appends sit
            /// between Design Settings and Merged Rows.
            /// </summary>
            public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
            {
                if (enumMethod == EPrintMethod.Enum.TEXT)
                {
                    CCheckTreeViewNode tvParent;

                    tvParent = ExercisePS.GetCheckTreeViewNode();
                    tvParent.Name = Name;
                    colTreeViewNodes.Add(tvParent);

                    CCheckTreeViewNode tvChild;

                    tvChild = AttributesLevelsPS.GetCheckTreeViewNode();
                    tvChild.Name = "Attributes and Levels";
                    tvParent.Children.Add(tvChild);

                    tvChild = PricingPS.GetCheckTreeViewNode();
                    tvChild.Name = "Pricing";
                    tvParent.Children.Add(tvChild);

                    tvChild = ProhibitionsPS.GetCheckTreeViewNode();
                    tvChild.Name = "Prohibitions";
                    tvParent.Children.Add(tvChild);

                    tvChild = AltSpecDesignsPS.GetCheckTreeViewNode();
                    tvChild.Name = "Alternative Specific Designs";
                    tvParent.Children.Add(tvChild);

                    tvChild = DesignSettingsPS.GetCheckTreeViewNode();
                    tvChild.Name = "Design Settings";
                    tvParent.Children.Add(tvChild);

                    AttributeListManager.CondRelManager.GetTreeViewNodes(tvParent.Children, enumMethod);

                    tvChild = MergedRowPS.GetCheckTreeViewNode();
                    tvChild.Name = "Merged Rows";
                    tvParent.Children.Add(tvChild);
                }
            }

            /// <summary>
            /// Writes the exercise's part of the printed study. The whole exercise prints when its
            /// setting is checked or bForce is set, and each section prints when its own setting is
            /// checked. dictSettings passes temporary options to nested printers: each key is added
            /// just before a call and removed right after, because Hashtable.Add throws on a key
            /// already present and the same keys are added again for later lists.
            /// </summary>
            public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
            {
                int i, j;
                CListManager oListMgr;
                IList oCurList;
                CPredefinedList oParentList = null;

                if (ExercisePS.Checked || bForce)
                {
                    oFile.Header2(Name + " Exercise");

                    // attributes and levels
                    if (AttributesLevelsPS.Checked)
                    {
                        oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                        // If the attribute list cannot be found, the section prints "Undefined"
                        // instead of the attribute details.
                        oCurList = oListMgr.GetListByName(AttributeListManager.AttributeListName);

                        oFile.Header3("Attributes and Levels");

                        oFile.Label1("Attribute List");
                        if (oCurList == null)
                        {
                            oFile.ErrorText("Undefined");
                            oFile.WriteLine("");
                        }
                        else
                        {
                            IPrintStudy oPrintStudy = (IPrintStudy)oCurList;

                            // The list-question-view option is passed to the nested list printer
                            // and then removed, so the next Add of this key for a level list does
                            // not throw.
                            dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
                            oPrintStudy.PrintToFile(oFile, dictSettings, true);
                            dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);

                            // we need to find the parent list
                            oParentList = oListMgr.GetParentListByName(oCurList.Name);
                            // Attributes are walked by parent list index. Labels come from the
                            // parent list, while settings come from the attribute at the same
                            // index. If the parent list is missing, the section prints
                            // "Undefined".
                            if (oParentList == null)
                            {
                                oFile.ErrorText("Undefined");
                                oFile.WriteLine("");
                            }
                            else
                            {
                                int nParentListCount = oParentList.Count;

                                for (i = 0; i < nParentListCount; i++)
                                {
                                    IAttribute oAtt = AttributeListManager.Attributes[i];
                                    EAttributeType.Enum eAttType = oAtt.AttributeType;

                                    switch (eAttType)
                                    {
                                        case EAttributeType.Enum.ACBC:
                                            CAcbcAttribute oAcbcAtt = (CAcbcAttribute)oAtt;
                                            oFile.WriteLine("");
                                            oFile.ShortSeparator();
                                            oFile.Label2("Attribute " + (i + 1));
                                            oFile.WriteLine("");
                                            oFile.TabbedText(oParentList[i].Label);

                                            // the attribute's level list
                                            oCurList = oListMgr.GetListByName(oAcbcAtt.LevelListName);
                                            oFile.Label1("Level List");
                                            if (oCurList == null)
                                            {
                                                oFile.ErrorText("Undefined");
                                                oFile.WriteLine("");
                                            }
                                            else
                                            {
                                                IPrintStudy oAttrLevListPrintStudy = (IPrintStudy)oCurList;

                                                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null); // same as above call to PrintToFile
                                                oAttrLevListPrintStudy.PrintToFile(oFile, dictSettings, true);
                                                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
                                            }

                                            ESequenceOrder.Enum enumSequenceOrder = oAcbcAtt.SequenceOrder;
                                            // Only the two explicit sequence orders print; any
                                            // other value writes nothing for this attribute.
                                            if (enumSequenceOrder == ESequenceOrder.Enum.HIGH_TO_LOW ||
                                                enumSequenceOrder == ESequenceOrder.Enum.LOW_TO_HIGH)
                                            {
                                                oFile.WriteLine("");
                                                oFile.Label2("Sequence Order");
                                                switch (enumSequenceOrder)
                                                {
                                                    case ESequenceOrder.Enum.LOW_TO_HIGH:
                                                        oFile.WriteLine("Low to High");
                                                        break;
                                                    case ESequenceOrder.Enum.HIGH_TO_LOW:
                                                        oFile.WriteLine("High to Low");
                                                        break;
                                                }
                                            }

                                            EAprioriRanking.Enum enumPreferenceOrder = oAcbcAtt.PreferenceOrder;
                                            if (enumPreferenceOrder == EAprioriRanking.Enum.BEST_TO_WORST ||
                                                enumPreferenceOrder == EAprioriRanking.Enum.WORST_TO_BEST)
                                            {
                                                oFile.Label2("Preference Order");
                                                switch (enumPreferenceOrder)
                                                {
                                                    case EAprioriRanking.Enum.WORST_TO_BEST:
                                                        oFile.WriteLine("Worst to Best");
                                                        break;
                                                    case EAprioriRanking.Enum.BEST_TO_WORST:
                                                        oFile.WriteLine("Best to Worst");
                                                        break;
                                                }
                                            }

                                            // Only exclusion from BYO is printed; an attribute
                                            // included in BYO shows no BYO line.
                                            if (!oAcbcAtt.IncludeInByo)
                                            {
                                                oFile.Label2("Include in BYO");
                                                oFile.WriteLine("No");
                                            }

                                            break;
                                        case EAttributeType.Enum.SUMMED_PRICE:
                                            oFile.WriteLine("");
                                            oFile.ShortSeparator();
                                            oFile.Label2("Attribute " + (i + 1));
                                            oFile.WriteLine("");
                                            oFile.TabbedText(oParentList[i].Label);
                                            oFile.WriteLine("");
                                            oFile.WriteLine("<Summed Pricing Attribute>");
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // pricing
                    if (PricingPS.Checked)
                    {
                        oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                        oCurList = oListMgr.GetListByName(AttributeListManager.AttributeListName);

                        oFile.Header3("Pricing");

                        // The pricing details need a summed price attribute; without one, only a
                        // note is written.
                        if (AttributeListManager.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE))
                        {
                            // The base price line is skipped when the text is empty or exactly
                            // "0"; text such as "0.0" still prints.
                            if (AttributeListManager.SummedPricing.BasePrice != "" &&
                                AttributeListManager.SummedPricing.BasePrice != "0")
                            {
                                oFile.Label2("Base Price");
                                oFile.WriteLine(AttributeListManager.SummedPricing.BasePrice);
                            }

                            oFile.Label2("Vary Prices from");
                            // The above percentage is printed before the below one, for example
                            // "10% above to 5% below".
                            oFile.WriteLine(AttributeListManager.SummedPricing.PriceVariationAbove + "% above to " +
                                AttributeListManager.SummedPricing.PriceVariationBelow + "% below");

                            oFile.Label2("Round to Nearest");
                            oFile.WriteLine(AttributeListManager.SummedPricing.PriceRounding);

                            if (AttributeListManager.SummedPricing.AddToRounded != "" &&
                                AttributeListManager.SummedPricing.AddToRounded != "0")
                            {
                                oFile.Label2("Add to Rounded Price");
                                oFile.WriteLine(AttributeListManager.SummedPricing.AddToRounded);
                            }

                            oFile.Label2("Currency Symbol");
                            oFile.WriteLine(AttributeListManager.SummedPricing.CurrencySymbol);

                            oFile.Label2("Thousands Separator");
                            oFile.WriteLine(AttributeListManager.SummedPricing.ThousandsSeparator);

                            if (AttributeListManager.SummedPricing.ShowDecimals)
                            {
                                oFile.Label2("Decimal Separator");
                                oFile.WriteLine(AttributeListManager.SummedPricing.DecimalSeparator);
                            }

                            if (AttributeListManager.SummedPricing.UsePriceInUnacceptables == true)
                            {
                                oFile.Label2("Use Price in Unacceptables");
                                oFile.WriteLine("Yes");
                                oFile.Label2("Begin on Unacceptable #");
                                oFile.WriteLine(AttributeListManager.SummedPricing.PriceUnacceptableBegin.ToString());

                                oFile.Label2("Unacceptables Price Label");
                                oFile.WriteLine(AttributeListManager.SummedPricing.PriceUnacceptableLabel);
                            }

                            // level prices
                            if (oCurList == null)
                            {
                                oFile.ErrorText("Undefined");
                                oFile.WriteLine("");
                            }
                            else
                            {
                                oParentList = oListMgr.GetParentListByName(oCurList.Name);
                                if (oParentList == null)
                                {
                                    oFile.ErrorText("Undefined");
                                    oFile.WriteLine("");
                                }
                                else
                                {
                                    int nParentListCount = oParentList.Count;

                                    for (i = 0; i < nParentListCount; i++)
                                    {
                                        IAttribute oAtt = AttributeListManager.Attributes[i];
                                        if (oAtt.AttributeType == EAttributeType.Enum.ACBC)
                                        {
                                            CAcbcAttribute oAcbcAtt = (CAcbcAttribute)oAtt;
                                            // Attributes whose level prices are all zero are left
                                            // out of the level price listing.
                                            if (oAcbcAtt.HasNonZeroLevelPrices())
                                            {
                                                oFile.WriteLine("");
                                                oFile.ShortSeparator();
                                                oFile.Label2("Attribute " + (i + 1));
                                                oFile.WriteLine("");
                                                // This listing takes the parent item's Text, whereas
                                                // the attributes section takes its Label.
                                                oFile.TabbedText(oParentList[i].Text);

                                                List<string> oLines = new List<string>();
                                                for (j = 0; j < oAcbcAtt.LevelPrices.Count; j++)
                                                {
                                                    oLines.Add(oAcbcAtt.LevelPrices[j]);
                                                }
                                                oFile.NumberedList(oLines);
                                            }
                                        }
                                    }
                                }
                            }

                            // Price adjustments print inside the pricing section, and only when a
                            // summed price attribute exists.
                            AttributeListManager.PriceAdjustments.PrintToFile(oFile, dictSettings, bForce);
                        }
                        else
                        {
                            oFile.WriteLine("NOTE: No \"Summed Pricing\" Attribute defined");
                        }
                    }

                    // prohibitions
                    if (ProhibitionsPS.Checked)
                    {
                        // we want a header 3
                        dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_PROHIBITIONS_HEADER_SIZE, 3);
                        // The prohibitions printer receives header size 3 through dictSettings,
                        // and the key is removed after the call.
                        AttributeListManager.Prohibitions.PrintToFile(oFile, dictSettings, bForce);
                        dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_PROHIBITIONS_HEADER_SIZE);
                    }

                    // Alternative Specific Designs
                    if (AltSpecDesignsPS.Checked)
                    {
                        oFile.Header3("Alternative Specific Designs");
                        oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                        oCurList = oListMgr.GetListByName(AttributeListManager.AttributeListName);
                        // The attribute list's parent list supplies the labels both for each
                        // heading and for the partner attributes named on each line.
                        oParentList = oListMgr.GetParentListByName(oCurList.Name);

                        for (int att = 0; att < AttributeListManager.Attributes.Count; att++)
                        {
                            IAttribute oAtt = AttributeListManager.Attributes[att];
                            CAcbcAttribute acbcAtt;
                            if ((acbcAtt = oAtt as CAcbcAttribute) != null)
                            {
                                // Non-ACBC attributes and attributes without alternative-specific
                                // rules print nothing. Level labels come from the parent list of
                                // the attribute's level list, and the attribute is skipped if that
                                // list cannot be found.
                                if (acbcAtt.AltSpecDesigns.Count > 0)
                                {
                                    CPredefinedList oLevList = oListMgr.GetParentListByName(oAtt.LevelListName);
                                    if (oLevList != null)
                                    {
                                        oFile.WriteLine();
                                        oFile.Label2(string.Format("Attribute '{0}'", oParentList[att].Label));
                                        oFile.WriteLine();

                                        // build the opposite dictionary
                                        var oMatchingCountAlternativesByLevel = new SortedDictionary<int, List<int>>();
                                        // AltSpecDesigns maps a partner attribute index to the
                                        // levels of this attribute it allows; this loop inverts it
                                        // into level to partner indexes, sorted by level. Example:
                                        // {2: [0, 1], 4: [1]} becomes {0: [2], 1: [2, 4]}. That
                                        // prints Level 1 with attribute 2's label and Level 2 with
                                        // the labels of attributes 2 and 4, where attribute
                                        // indexes are looked up in the parent list.
                                        foreach (var kvp in acbcAtt.AltSpecDesigns)
                                        {
                                            foreach (int lev in kvp.Value)
                                            {
                                                List<int> lstMatchingAtts;
                                                if (!oMatchingCountAlternativesByLevel.TryGetValue(lev, out lstMatchingAtts))
                                                {
                                                    lstMatchingAtts = new List<int>();
                                                }
                                                lstMatchingAtts.Add(kvp.Key);
                                                // TryGetValue returns the stored list itself, so
                                                // removing and re-adding the key stores the same
                                                // list. For a new level, this inserts the fresh
                                                // list.
                                                if (oMatchingCountAlternativesByLevel.ContainsKey(lev))
                                                {
                                                    oMatchingCountAlternativesByLevel.Remove(lev);
                                                }
                                                oMatchingCountAlternativesByLevel.Add(lev, lstMatchingAtts);
                                            }
                                        }

                                        foreach (var kvp in oMatchingCountAlternativesByLevel)
                                        {
                                            // Level numbers print 1-based, and "attribute" becomes
                                            // "attributes" when more than one partner is listed.
                                            oFile.WriteLine(string.Format(
                                                "\tLevel {0} ({1}) only shows with the following attribute{2}: {3}",
                                                kvp.Key + 1,
                                                oLevList[kvp.Key].Label,
                                                kvp.Value.Count == 1 ? "" : "s",
                                                string.Join(", ", kvp.Value.Select(idx => oParentList[idx].Label))
                                                ));
                                        }
                                    }
                                }
                            }
                        }

                    }


                    // design
                    if (DesignSettingsPS.Checked)
                    {
                        // Design settings print as label and value pairs. The modification
                        // strategy line has no value unless the method is attribute balance or
                        // mixed.
                        oFile.Header3("Design");
                        oFile.Label2("Number of Screening Tasks");
                        oFile.WriteLine(DesignParams.NumScreeners.ToString());
                        oFile.Label2("Number of Concepts per Screening Task");
                        oFile.WriteLine(DesignParams.NumConceptsPerScreeningTask.ToString());
                        oFile.Label2("Minimum Attributes to Vary from BYO Selections");
                        oFile.WriteLine(DesignParams.MinAttsToVary.ToString());
                        oFile.Label2("Maximum Attributes to Vary from BYO Selections");
                        oFile.WriteLine(DesignParams.MaxAttsToVary.ToString());
                        oFile.Label2("BYO-Product Modification Strategy");
                        if (DesignParams.AcbcDesignMethod == EAcbcDesignMethod.Enum.ATTRIBUTE_BALANCE)
                            oFile.WriteLine("Attribute Balance");
                        else if (DesignParams.AcbcDesignMethod == EAcbcDesignMethod.Enum.MIXED)
                            oFile.WriteLine("Mixed Approach");
                        oFile.Label2("Number of Must Haves");
                        oFile.WriteLine(DesignParams.NumMustHaves.ToString());
                        oFile.Label2("Number of Unacceptables");
                        oFile.WriteLine(DesignParams.NumUnacceptables.ToString());
                        oFile.Label2("Maximum Number of Product Concepts Brought into Choice Tournament");
                        oFile.WriteLine(DesignParams.MaxProdsIntoChoiceSets.ToString());
                        oFile.Label2("Number of Concepts per Choice Task");
                        oFile.WriteLine(DesignParams.NumConceptsPerChoiceTask.ToString());
                        oFile.Label2("Number of Calibration Concepts");
                        oFile.WriteLine(DesignParams.NumCalibs.ToString());
                        oFile.Label2("Avoid Dominated Concepts");
                        oFile.WriteLine(DesignParams.AvoidDominatedConcepts ? "Yes" : "No");
                        oFile.Label2("Include BYO Concept in Tournament");
                        oFile.WriteLine(DesignParams.IncludeBYOInTournament ? "Yes" : "No");
                    }

                    // conditional text
                    dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE, 3);
                    // Conditional text always goes through CondRelManager whenever the exercise
                    // prints, without a print setting checked here. It receives header size 3, a
                    // freshly built attribute manager and the attribute list manager under a
                    // string key, and all three are removed afterwards.
                    dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER, AttributeListManager.CreateAttributeManager(null, true));
                    dictSettings.Add("AttributeListManager", AttributeListManager);
                    AttributeListManager.CondRelManager.PrintToFile(oFile, dictSettings, bForce);
                    dictSettings.Remove("AttributeListManager");
                    dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER);
                    dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE);

                    // merged rows
                    if (MergedRowPS.Checked)
                    {
                        oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                        oCurList = oListMgr.GetListByName(AttributeListManager.AttributeListName);
                        // Merged rows name attributes by parent list label, and AttributesInvolved
                        // and MergedDestination are indexes into that list.
                        oParentList = oListMgr.GetParentListByName(oCurList.Name);

                        oFile.Header3("Merged Rows");
                        if (MergedRowManager.Groups.Count > 0)
                        {
                            foreach (CMergedRowGroup oGR in MergedRowManager.Groups)
                            {

                                oFile.Label2("Merged Row Rule");
                                oFile.Label1("Attributes to Merge");
                                // The labels are joined with a comma and no space, for example
                                // "Color,Size".
                                oFile.WriteLine(string.Join(",", oGR.AttributesInvolved.Select(v => oParentList[v].Label)));
                                oFile.Label1("Merged Row Label");
                                oFile.WriteLine(oGR.MergedRowLabel);
                                oFile.Label1("Row to Replace");
                                oFile.WriteLine(oParentList[oGR.MergedDestination].Label);
                                oFile.Label1("Merged Row Format Style");
                                oFile.WriteLine(oGR.MultipleItemStyle.ToDescription());
                                oFile.WriteLine("");
                            }
                        }
                    }

                }
            }

            /// <summary>
            /// Reads the user's print selections back from the nodes that GetTreeViewNodes built
            /// and returns whether any setting changed. Nodes are consumed from the front: the
            /// exercise node is removed from the collection, then each child is taken at index 0
            /// and removed. The order must therefore match GetTreeViewNodes exactly, or selections
            /// land on the wrong section. For other print methods nothing changes and the result is
            /// false.
            /// </summary>
            public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
            {
                bool bChanged = false;

                if (enumMethod == EPrintMethod.Enum.TEXT)
                {
                    CCheckTreeViewNode tvParent = (CCheckTreeViewNode)colTreeViewNodes[0];
                    colTreeViewNodes.RemoveAt(0);

                    if (ExercisePS.SetCheckTreeViewNode(tvParent))
                        bChanged = true;

                    CCheckTreeViewNode tvChild = (CCheckTreeViewNode)tvParent.Children[0];
                    tvParent.Children.RemoveAt(0);
                    if (AttributesLevelsPS.SetCheckTreeViewNode(tvChild))
                        bChanged = true;
                    tvChild = (CCheckTreeViewNode)tvParent.Children[0];
                    tvParent.Children.RemoveAt(0);
                    if (PricingPS.SetCheckTreeViewNode(tvChild))
                        bChanged = true;
                    tvChild = (CCheckTreeViewNode)tvParent.Children[0];
                    tvParent.Children.RemoveAt(0);
                    if (ProhibitionsPS.SetCheckTreeViewNode(tvChild))
                        bChanged = true;
                    tvChild = (CCheckTreeViewNode)tvParent.Children[0];
                    tvParent.Children.RemoveAt(0);
                    if (AltSpecDesignsPS.SetCheckTreeViewNode(tvChild))
                        bChanged = true;
                    tvChild = (CCheckTreeViewNode)tvParent.Children[0];
                    tvParent.Children.RemoveAt(0);
                    if (DesignSettingsPS.SetCheckTreeViewNode(tvChild))
                        bChanged = true;

                    // CondRelManager removes its own nodes from the front of the child list, which
                    // leaves the merged rows node at index 0.
                    if (AttributeListManager.CondRelManager.SetTreeViewNodes(tvParent.Children, enumMethod))
                        bChanged = true;

                    // The merged rows node follows the conditional text nodes.
                    tvChild = (CCheckTreeViewNode)tvParent.Children[0];
                    tvParent.Children.RemoveAt(0);
                    if (MergedRowPS.SetCheckTreeViewNode(tvChild))
                        bChanged = true;
                }

                return bChanged;
            }

            /// <summary>
            /// Reads translated text for the exercise from a language file. Ids are built from
            /// strPrefix plus the exercise name, and a readable prefix is used for progress and
            /// unused-id reports. Templates are read under the same count &gt; 0 conditions
            /// SaveToLangFile uses to write them, so ids that were never exported are not
            /// requested. Example: prefix "S_" and name "Ex1" give the id
            /// "S_Ex1_SummedPriceUnacceptableLabel".
            /// </summary>
            public void LoadFromLangFile(
				ILanguageFile oLangFile, 
				Dictionary<string, string> dictUnusedTransIds, 
				IReportProgress oCallback, 
				string strPrefix,
				string strHrPrefix)
			{
				// update the prefixes
				strPrefix = strPrefix + Name + "_";
				// The prefixes are reassigned as local parameters, so the caller's strings are
				// unchanged.
				strHrPrefix = strHrPrefix + "ACBC Exercise '" + Name + "' - ";

				ByoTemplate.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
				if (DesignParams.NumScreeners > 0)
                    ScreenerTemplate.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
				if (DesignParams.NumUnacceptables > 0)
                    UnacceptableTemplate.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
				if (DesignParams.NumMustHaves > 0)
                    MustHaveTemplate.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
				if (DesignParams.MaxProdsIntoChoiceSets > 0)
                    TournamentTemplate.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
				if (DesignParams.NumCalibs > 0)
                    CalibrationTemplate.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);

				AttributeListManager.CondRelManager.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
                // ImportLanguage receives the current label along with the id, and whatever it
                // returns replaces the label.
                AttributeListManager.SummedPricing.PriceUnacceptableLabel = 
                    GlobalMethods.ImportLanguage(strPrefix + "SummedPriceUnacceptableLabel", AttributeListManager.SummedPricing.PriceUnacceptableLabel, strHrPrefix + "Summed Price Unacceptable Label - ", oLangFile, dictUnusedTransIds, oCallback);
			}

			/// <summary>
			/// Exports translatable text. The BYO template is always written; each other template
			/// is written only when its count is above 0 (screeners, unacceptables, must-haves,
			/// tournament concepts, calibrations). Conditional text and the summed price label
			/// follow. A progress message names each question type before its template is written.
			/// </summary>
			public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
			{
				// update the prefixes
				strPrefix = strPrefix + Name + "_";
              
				EQuestionType.Enum enumType;

				enumType = EQuestionType.Enum.ACBC_BYO;
                oCallback.SendMessage("Exporting exercise " + Name + " " + EQuestionType.EnumToString(enumType) + " question text");
                ByoTemplate.SaveToLangFile(oLangFile, oCallback, strPrefix);

				if (DesignParams.NumScreeners > 0)
				{
					enumType = EQuestionType.Enum.ACBC_SCREENING;
					oCallback.SendMessage("Exporting exercise " + Name + " " + EQuestionType.EnumToString(enumType) + " question text");
					ScreenerTemplate.SaveToLangFile(oLangFile, oCallback, strPrefix);
				}

				if (DesignParams.NumUnacceptables > 0)
				{
					enumType = EQuestionType.Enum.ACBC_UNACCEPTABLE;
					oCallback.SendMessage("Exporting exercise " + Name + " " + EQuestionType.EnumToString(enumType) + " question text");
					UnacceptableTemplate.SaveToLangFile(oLangFile, oCallback, strPrefix);
				}

				if (DesignParams.NumMustHaves > 0)
				{
					enumType = EQuestionType.Enum.ACBC_MUST_HAVE;
					oCallback.SendMessage("Exporting exercise " + Name + " " + EQuestionType.EnumToString(enumType) + " question text");
					MustHaveTemplate.SaveToLangFile(oLangFile, oCallback, strPrefix);
				}

				if (DesignParams.MaxProdsIntoChoiceSets > 0)
				{
					enumType = EQuestionType.Enum.ACBC_CHOICE_TASK;
					oCallback.SendMessage("Exporting exercise " + Name + " " + EQuestionType.EnumToString(enumType) + " question text");
					TournamentTemplate.SaveToLangFile(oLangFile, oCallback, strPrefix);
				}

				if (DesignParams.NumCalibs > 0)
				{
					enumType = EQuestionType.Enum.ACBC_CALIBRATION;
					oCallback.SendMessage("Exporting exercise " + Name + " " + EQuestionType.EnumToString(enumType) + " question text");
					CalibrationTemplate.SaveToLangFile(oLangFile, oCallback, strPrefix);
				}

				AttributeListManager.CondRelManager.SaveToLangFile(oLangFile, oCallback, strPrefix);
				// The label is written even without a summed price attribute, so LoadFromLangFile
				// can always find this id.
				oLangFile.AddTransUnit(strPrefix + "SummedPriceUnacceptableLabel", AttributeListManager.SummedPricing.PriceUnacceptableLabel);
			}

			/// <summary>
			/// Builds the ACBC settings object from the attribute list, design parameters and
			/// colors. Scalar design values are always added. avoid_dominated,
			/// include_byo_in_tournament and max_choice_task_concepts appear only when set or
			/// positive. prohibitions, price, conditional_price, conditional_text, merged_rows and
			/// missing_text appear only when their source has content.
			/// </summary>
			public IQstItem GetQstObject(CStudy oStudy, CSymbolTables oSymbolTables)
			{
				CQstItemFactory oFactory = new CQstItemFactory();
				CQstObject oOptions = new CQstObject();

				oOptions.QstType = "ACBC";
				oOptions.AddItem("attribute_list", oFactory.GetNewString(AttributeListManager.AttributeListName));
				oOptions.AddItem("attribute_settings", AttributeListManager.Attributes.GetQstObject(oStudy, AttributeListManager.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE), oSymbolTables, this));
				oOptions.AddItem("min_atts_twiddle", oFactory.GetNewLong(DesignParams.MinAttsToVary));
				oOptions.AddItem("max_atts_twiddle", oFactory.GetNewLong(DesignParams.MaxAttsToVary));
				// The design method is emitted as its integer enum value.
				oOptions.AddItem("att_twiddle_method", oFactory.GetNewLong((int)DesignParams.AcbcDesignMethod));
				oOptions.AddItem("num_screeners", oFactory.GetNewLong(DesignParams.NumScreeners));
				oOptions.AddItem("concepts_per_screener", oFactory.GetNewLong(DesignParams.NumConceptsPerScreeningTask));
				oOptions.AddItem("num_musthaves", oFactory.GetNewLong(DesignParams.NumMustHaves));
				oOptions.AddItem("num_unacceptables", oFactory.GetNewLong(DesignParams.NumUnacceptables));
				oOptions.AddItem("concepts_per_choice_task", oFactory.GetNewLong(DesignParams.NumConceptsPerChoiceTask));
				if (DesignParams.AvoidDominatedConcepts)
					oOptions.AddItem("avoid_dominated", oFactory.GetNewLong(1));
				if (DesignParams.IncludeBYOInTournament)
					oOptions.AddItem("include_byo_in_tournament", oFactory.GetNewLong(1));
				if (DesignParams.MaxProdsIntoChoiceSets > 0)
					oOptions.AddItem("max_choice_task_concepts", oFactory.GetNewLong(DesignParams.MaxProdsIntoChoiceSets));
				oOptions.AddItem("num_calibrations", oFactory.GetNewLong(DesignParams.NumCalibs));
                oOptions.AddItem("alt_colors", oFactory.GetNewAltColors(AltColor1, AltColor2));
				// only output this if there are prohibitions
				if (AttributeListManager.Prohibitions.Count > 0)
				{
					oOptions.AddItem("prohibitions", AttributeListManager.Prohibitions.GetQstObjectList(oSymbolTables));
				}
				if (AttributeListManager.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE))
				{
					// The price block receives the index of the first summed price attribute.
					oOptions.AddItem("price", AttributeListManager.SummedPricing.GetQstObject(AttributeListManager.Attributes.GetFirstIdxOfType(EAttributeType.Enum.SUMMED_PRICE), oSymbolTables));
					if (AttributeListManager.PriceAdjustments.Count > 0)
					{
						oOptions.AddItem("conditional_price", AttributeListManager.PriceAdjustments.GetQstObject(oSymbolTables));
					}
				}
				if (AttributeListManager.CondRelManager.Count > 0)
				{
                    // Conditional text also needs the per-attribute level counts from
                    // GetLevelCounts and the study's exercise found by ExerciseKey.
                    oOptions.AddItem("conditional_text", AttributeListManager.CondRelManager.GetQstObjectWithAttributeLabels(GetLevelCounts(), oSymbolTables, CGlobalVariables.Singleton.Study.CBCManager.ExerciseByKey(this.ExerciseKey), this.AttributeListManager));
				}
                if (MergedRowManager.Groups.Count > 0)
                {
                    oOptions.AddItem("merged_rows", MergedRowManager.GetQstObject(oSymbolTables));
                }
				// Adds a sub-object with one item per ACBC attribute that has non-empty missing
				// level text. Items are keyed by the 1-based attribute number, so text only on
				// index 2 gives the key "3".
				if (AttributeListManager.Attributes.Any(v => v.AttributeType == EAttributeType.Enum.ACBC && ((CAcbcAttribute)v).MissingLevelText != ""))
				{
					CQstObject oMissing = new CQstObject();
					oMissing.ObfuscateKeys = false;
					for (int i = 0; i < AttributeListManager.Attributes.Count; i++)
					{
						CAcbcAttribute att = AttributeListManager.Attributes[i] as CAcbcAttribute;
						if (att != null && att.MissingLevelText != "")
						{
							oMissing.AddItem((i + 1).ToString(), new CQstString() { Value = att.MissingLevelText });
						}
					}
					oOptions.AddItem("missing_text", oMissing);
				}
				return oOptions;
			}

            /// <summary>
            /// Reads the version line and picks the matching reader. Version 6 reads directly;
            /// versions 1 to 5 need the study file to agree to conversion, otherwise the load stops
            /// with StudyConversionCancelException. An unknown version throws, naming the stream
            /// line. The reader runs only after the consent check, so a canceled load reads nothing
            /// past the version line.
            /// </summary>
            public override void Load(CStudyFile oStudyFile)
            {
                int nVersion = oStudyFile.Stream.ReadLineInt32();
                Action<CStudyFile> action;
                bool requiresConversion = true;
                switch (nVersion)
                {
                    case 6:
                        action = ReadStudyFileCurrentVersion;
                        requiresConversion = false;
                        break;
                    case 5:
                        action = ReadStudyFileVersion5;
                        break;
                    case 4:
                        action = ReadStudyFileVersion4;
                        break;
                    case 3:
                        action = ReadStudyFileVersion3;
                        break;
                    case 2:
                        action = ReadStudyFileVersion2;
                        break;
                    case 1:
                        action = ReadStudyFileVersion1;
                        break;
                    default:
                        throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
                }
                if (requiresConversion && !oStudyFile.ShouldConvert())
                {
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
                action(oStudyFile);
            }

            /// <summary>
            /// Writes the version 6 layout, which ReadStudyFileCurrentVersion reads field for field
            /// in the same order. Analysis is preceded by a boolean so readers can skip it when
            /// absent. MergedRowManager is written between DesignSettingsPS and AltSpecDesignsPS,
            /// and the reader expects it there.
            /// </summary>
            public override void Save(CStudyFile oStudyFile)
            {
                oStudyFile.Stream.WriteLine((int)6);
                oStudyFile.Stream.WriteLine(Name);
                oStudyFile.Stream.WriteLine(m_lExerciseId);
                if (Analysis == null)
                {
                    // False indicates no data saved
                    oStudyFile.Stream.WriteLine(false);
                }
                else
                {
                    // True indicates data saved
                    oStudyFile.Stream.WriteLine(true);
                    Analysis.Save(oStudyFile);
                }

                AttributeListManager.Save(oStudyFile);
                DesignParams.Save(oStudyFile);

                oStudyFile.Stream.WriteLine(AltColor1);
                oStudyFile.Stream.WriteLine(AltColor2);
                oStudyFile.Stream.WriteLine(ShowAttLabels);

                ByoTemplate.Save(oStudyFile);
                ScreenerTemplate.Save(oStudyFile);
                MustHaveTemplate.Save(oStudyFile);
                UnacceptableTemplate.Save(oStudyFile);
                TournamentTemplate.Save(oStudyFile);
                CalibrationTemplate.Save(oStudyFile);
                TestDesignSettings.Save(oStudyFile);

                ExercisePS.Save(oStudyFile);
                AttributesLevelsPS.Save(oStudyFile);
                PricingPS.Save(oStudyFile);
                ProhibitionsPS.Save(oStudyFile);
                DesignSettingsPS.Save(oStudyFile);
                MergedRowManager.Save(oStudyFile);
                AltSpecDesignsPS.Save(oStudyFile);

                MergedRowPS.Save(oStudyFile);
            }

            /// <summary>
            /// Reads exactly what Save writes, in the same order. MustHaveTemplate needs the
            /// attribute count, so AttributeListManager must be loaded before it.
            /// </summary>
            private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
            {
                Name = oStudyFile.Stream.ReadLine();
                m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
                if (oStudyFile.Stream.ReadLineBoolean())
                {
                    Analysis = new CAcbcExerciseAna();
                    Analysis.Load(oStudyFile);
                }
                else
                {
                    Analysis = null;
                }
                // The attribute list manager needs the exercise id that was read just before it.
                AttributeListManager.Load(oStudyFile, m_lExerciseId);
                DesignParams.Load(oStudyFile);
                AltColor1 = oStudyFile.Stream.ReadLine();
                AltColor2 = oStudyFile.Stream.ReadLine();
                ShowAttLabels = oStudyFile.Stream.ReadLineBoolean();

                ByoTemplate.Load(oStudyFile);
                ScreenerTemplate.Load(oStudyFile);
                MustHaveTemplate.Load(oStudyFile, AttributeListManager.Attributes.Count);
                UnacceptableTemplate.Load(oStudyFile);
                TournamentTemplate.Load(oStudyFile);
                CalibrationTemplate.Load(oStudyFile);
                TestDesignSettings.Load(oStudyFile);

                ExercisePS.Load(oStudyFile);
                AttributesLevelsPS.Load(oStudyFile);
                PricingPS.Load(oStudyFile);
                ProhibitionsPS.Load(oStudyFile);
                DesignSettingsPS.Load(oStudyFile);

                MergedRowManager.Load(oStudyFile);
                AltSpecDesignsPS.Load(oStudyFile);
                MergedRowPS.Load(oStudyFile);
            }

            /// <summary>
            /// Version 5 matches the current layout up to DesignSettingsPS. Merged rows, their
            /// print settings and the alternative-specific print settings are not in the stream, so
            /// those members keep their values.
            /// </summary>
            private void ReadStudyFileVersion5(CStudyFile oStudyFile)
            {
                Name = oStudyFile.Stream.ReadLine();
                m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
                if (oStudyFile.Stream.ReadLineBoolean())
                {
                    Analysis = new CAcbcExerciseAna();
                    Analysis.Load(oStudyFile);
                }
                else
                {
                    Analysis = null;
                }
                AttributeListManager.Load(oStudyFile, m_lExerciseId);
                DesignParams.Load(oStudyFile);
                AltColor1 = oStudyFile.Stream.ReadLine();
                AltColor2 = oStudyFile.Stream.ReadLine();
                ShowAttLabels = oStudyFile.Stream.ReadLineBoolean();
                ByoTemplate.Load(oStudyFile);
                ScreenerTemplate.Load(oStudyFile);
                MustHaveTemplate.Load(oStudyFile, AttributeListManager.Attributes.Count);
                UnacceptableTemplate.Load(oStudyFile);
                TournamentTemplate.Load(oStudyFile);
                CalibrationTemplate.Load(oStudyFile);
                TestDesignSettings.Load(oStudyFile);

                ExercisePS.Load(oStudyFile);
                AttributesLevelsPS.Load(oStudyFile);
                PricingPS.Load(oStudyFile);
                ProhibitionsPS.Load(oStudyFile);
                DesignSettingsPS.Load(oStudyFile);
                // Provide an upgrade warning.
                oStudyFile.AddConversionNote(ConversionNote83);
            }

            /// <summary>
            /// Version 4 has the version 5 layout without TestDesignSettings, so the print settings
            /// follow CalibrationTemplate directly.
            /// </summary>
            private void ReadStudyFileVersion4(CStudyFile oStudyFile)
            {
                Name = oStudyFile.Stream.ReadLine();
                m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
                if (oStudyFile.Stream.ReadLineBoolean())
                {
                    Analysis = new CAcbcExerciseAna();
                    Analysis.Load(oStudyFile);
                }
                else
                {
                    Analysis = null;
                }
                AttributeListManager.Load(oStudyFile, m_lExerciseId);
                DesignParams.Load(oStudyFile);
                AltColor1 = oStudyFile.Stream.ReadLine();
                AltColor2 = oStudyFile.Stream.ReadLine();
                ShowAttLabels = oStudyFile.Stream.ReadLineBoolean();
                ByoTemplate.Load(oStudyFile);
                ScreenerTemplate.Load(oStudyFile);
                MustHaveTemplate.Load(oStudyFile, AttributeListManager.Attributes.Count);
                UnacceptableTemplate.Load(oStudyFile);
                TournamentTemplate.Load(oStudyFile);
                CalibrationTemplate.Load(oStudyFile);

                ExercisePS.Load(oStudyFile);
                AttributesLevelsPS.Load(oStudyFile);
                PricingPS.Load(oStudyFile);
                ProhibitionsPS.Load(oStudyFile);
                DesignSettingsPS.Load(oStudyFile);
                // Provide an upgrade warning.
                oStudyFile.AddConversionNote(ConversionNote83);
            }

            /// <summary>
            /// Version 3 stores two color lines that are read and discarded, leaving AltColor1 and
            /// AltColor2 unchanged; otherwise it matches version 4.
            /// </summary>
            private void ReadStudyFileVersion3(CStudyFile oStudyFile)
            {
                Name = oStudyFile.Stream.ReadLine();
                m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
                if (oStudyFile.Stream.ReadLineBoolean())
                {
                    Analysis = new CAcbcExerciseAna();
                    Analysis.Load(oStudyFile);
                }
                else
                {
                    Analysis = null;
                }
                AttributeListManager.Load(oStudyFile, m_lExerciseId);
                DesignParams.Load(oStudyFile);
                oStudyFile.Stream.ReadLine(); // unused selected color field
                oStudyFile.Stream.ReadLine(); // unused alternative color field
                ShowAttLabels = oStudyFile.Stream.ReadLineBoolean();
                ByoTemplate.Load(oStudyFile);
                ScreenerTemplate.Load(oStudyFile);
                MustHaveTemplate.Load(oStudyFile, AttributeListManager.Attributes.Count);
                UnacceptableTemplate.Load(oStudyFile);
                TournamentTemplate.Load(oStudyFile);
                CalibrationTemplate.Load(oStudyFile);

                ExercisePS.Load(oStudyFile);
                AttributesLevelsPS.Load(oStudyFile);
                PricingPS.Load(oStudyFile);
                ProhibitionsPS.Load(oStudyFile);
                DesignSettingsPS.Load(oStudyFile);
                // Provide an upgrade warning.
                oStudyFile.AddConversionNote(ConversionNote83);
            }

            /// <summary>
            /// Version 2 uses the version 3 layout and also registers the conversion cache item
            /// keyed by without_analysis_data.
            /// </summary>
            private void ReadStudyFileVersion2(CStudyFile oStudyFile)
            {
                Name = oStudyFile.Stream.ReadLine();
                m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
                if (oStudyFile.Stream.ReadLineBoolean())
                {
                    Analysis = new CAcbcExerciseAna();
                    Analysis.Load(oStudyFile);
                }
                else
                {
                    Analysis = null;
                }
                AttributeListManager.Load(oStudyFile, m_lExerciseId);
                DesignParams.Load(oStudyFile);
                oStudyFile.Stream.ReadLine(); // BaseColors.Selected.Name (we're not worried about colors)
                oStudyFile.Stream.ReadLine(); // BaseColors.Alt.Name
                ShowAttLabels = oStudyFile.Stream.ReadLineBoolean();
                ByoTemplate.Load(oStudyFile);
                ScreenerTemplate.Load(oStudyFile);
                MustHaveTemplate.Load(oStudyFile, AttributeListManager.Attributes.Count);
                UnacceptableTemplate.Load(oStudyFile);
                TournamentTemplate.Load(oStudyFile);
                CalibrationTemplate.Load(oStudyFile);

                ExercisePS.Load(oStudyFile);
                AttributesLevelsPS.Load(oStudyFile);
                PricingPS.Load(oStudyFile);
                ProhibitionsPS.Load(oStudyFile);
                DesignSettingsPS.Load(oStudyFile);
                // Provide an update warning for the analysis settings.
                // There is the possibility of multiple messages to the
                // conversion cache so check before adding.
                if (!oStudyFile.GetConversionCacheExists((without_analysis_data).ToString()))
                {
                    oStudyFile.AddConversionCacheItem((without_analysis_data).ToString(), null);
                }
                // Provide an upgrade warning.
                oStudyFile.AddConversionNote(ConversionNote83);
            }

            /// <summary>
            /// Version 1 has no analysis flag, no analysis block and no print settings, so Analysis
            /// and all print settings keep their current values.
            /// </summary>
            private void ReadStudyFileVersion1(CStudyFile oStudyFile)
            {
                Name = oStudyFile.Stream.ReadLine();
                m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
                AttributeListManager.Load(oStudyFile, m_lExerciseId);
                DesignParams.Load(oStudyFile);
                oStudyFile.Stream.ReadLine(); // BaseColors.Selected.Name (we're not worried about colors)
                oStudyFile.Stream.ReadLine(); // BaseColors.Alt.Name
                ShowAttLabels = oStudyFile.Stream.ReadLineBoolean();
                ByoTemplate.Load(oStudyFile);
                ScreenerTemplate.Load(oStudyFile);
                MustHaveTemplate.Load(oStudyFile, AttributeListManager.Attributes.Count);
                UnacceptableTemplate.Load(oStudyFile);
                TournamentTemplate.Load(oStudyFile);
                CalibrationTemplate.Load(oStudyFile);
                // Provide an update warning for the analysis settings.
                // There is the possibility of multiple messages to the
                // conversion cache so check before adding.
                if (!oStudyFile.GetConversionCacheExists((without_analysis_data).ToString()))
                {
                    oStudyFile.AddConversionCacheItem((without_analysis_data).ToString(), null);
                }
                // Provide an upgrade warning.
                oStudyFile.AddConversionNote(ConversionNote83);
            }

            /// <summary>
            /// Adds every problem found to oResults instead of stopping at the first one. It covers
            /// the attribute list manager, an empty attribute list, each template, merged rows,
            /// question order and pages, design parameters, BYO placement, and exclusion from
            /// randomization, blocks and loops. Most results use error level 2; one design note
            /// uses level 1.
            /// </summary>
            public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
            {
                string strPrefix = "ACBC Exercise '" + Name + "' - ";

                // Each template and the attribute list manager receive the same "ACBC Exercise
                // 'Name' - " prefix, so every message names the exercise.
                AttributeListManager.StudyVerify(oStudy, this, oSymbolTables, oResults, strPrefix);

                // check the list -- we don't want the list to be empty
                IList oList = oStudy.ListManager.GetListByName(AttributeListManager.AttributeListName);
                // CheckEmptyQuestionList is called only when the attribute list is found.
                if (oList != null)
                {
                    CListManager.CheckEmptyQuestionList(oList, Name, oResults);
                }

                // verify the templates for valid references to the attributes
                ByoTemplate.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
                ScreenerTemplate.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
                MustHaveTemplate.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
                UnacceptableTemplate.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
                TournamentTemplate.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
                CalibrationTemplate.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
                MergedRowManager.StudyVerify(AttributeListManager.AttributeListName, oStudy, oSymbolTables, oResults, strPrefix);

                // verify the page locations of the questions
                StudyVerifyQuestionLocations(oStudy, oResults, strPrefix);

                // verify the design parameters
                StudyVerifyDesignParams(oResults, strPrefix);

                // verify that the BYO question does not appear on the first page
                if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
                {
                    // Finds the first question whose name starts with the exercise name, an
                    // underscore and the BYO prefix. A negative index means there is no BYO
                    // question, so nothing is checked. Preview studies skip this check.
                    int iQIdx = oStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_BYO));
                    if (iQIdx >= 0)
                    {
                        if (oStudy.QuestionManager.GetPageNum(iQIdx) == 1)
                        {
                            oResults.Add(new CVerifyResult()
                            {
                                ErrorLevel = 2,
                                ErrorMessage = strPrefix + "Question '"
                                            + oStudy.QuestionManager[iQIdx].Name + "' - "
                                            + String.Format("{0} questions are not allowed on the first page.", EQuestionType.EnumToString(EQuestionType.Enum.ACBC_BYO))
                            });
                        }
                    }
                }

                // verify that no ACBC questions are involved in question randomization
                VerifyNoQuestionRandomization(oStudy, oResults);
                VerifyNoPageRandomization(oStudy, oResults);
                VerifyBlockRandomization(oStudy, oResults, strPrefix);
                VerifyNoLoop(oStudy, oResults, strPrefix);
            }

            /// <summary>
            /// Counts ACBC attributes shown in BYO, notes any summed price attribute, and tracks
            /// whether no attribute would appear in BYO. It then checks the attributes-to-vary
            /// limits and the BYO-in-tournament rules. Example: 5 attributes in BYO allow at most
            /// floor(2.5) + 1 = 3 to vary, and 2 allow at most 2.
            /// </summary>
            private void StudyVerifyDesignParams(ICollection<CVerifyResult> oResults, string strPrefix)
            {
                int nShowingAtts = 0;
                bool hasPricing = false;
                bool bShowingNoAtts = true;

                strPrefix += "Exercise Settings - Design - Screening Tasks - ";

                foreach (var attr in AttributeListManager.Attributes)
                {
                    switch (attr.AttributeType)
                    {
                        case EAttributeType.Enum.ACBC:
                            CAcbcAttribute cAttr = (CAcbcAttribute)attr;
                            if (cAttr.IncludeInByo)
                                nShowingAtts++;
                            // This stays true only while every ACBC attribute is left out of BYO
                            // and has a best-to-worst or worst-to-best preference order. With no
                            // ACBC attributes it remains true.
                            bShowingNoAtts &= (cAttr.PreferenceOrder == EAprioriRanking.Enum.BEST_TO_WORST ||
                                               cAttr.PreferenceOrder == EAprioriRanking.Enum.WORST_TO_BEST) && // not in BYO and no prefs
                                              !cAttr.IncludeInByo;
                            break;
                        case EAttributeType.Enum.SUMMED_PRICE:
                            hasPricing = true;
                            break;
                    }
                }
                // The vary limits apply only when at least one attribute shows in BYO.
                if (nShowingAtts > 0)
                {
                    // in the 2-attribute case, can't have min=1 and max=1
                    if (nShowingAtts == 2 && DesignParams.MinAttsToVary == 1 && DesignParams.MaxAttsToVary == 1)
                    {
                        oResults.Add(new CVerifyResult() {
                            ErrorLevel = 2,
                            ErrorMessage = strPrefix + "Including only 2 attributes in BYO questions and generating near-neighbor designs varying min=1 and max=1 attributes from the BYO selections will result in poor design efficiency.  Please modify your design settings, such as to vary min=0 and max=2 attributes from BYO selections."
                        });
                    }

                    // max should always be less than half the number of attributes that appear in the BYO 
                    // question plus one
                    int nMaxAtts = Convert.ToInt32(Math.Floor(0.5 * nShowingAtts) + 1);
                    // Example: 4 attributes in BYO give a limit of 3, so MaxAttsToVary 4 adds an
                    // error.
                    if (DesignParams.MaxAttsToVary > nMaxAtts)
                    {
                        oResults.Add(new CVerifyResult()
                        {
                            ErrorLevel = 2,
                            ErrorMessage = strPrefix + "Maximum Attributes to Vary from BYO Selections - " + $"The number entered ({DesignParams.MaxAttsToVary}) is greater than the maximum number allowed.  The maximum number allowed is {nMaxAtts}, which is half the number of attributes that appear in the BYO plus one."
                        });
                    }
                }

                if (bShowingNoAtts && DesignParams.IncludeBYOInTournament)
                {
                    // BYO and tournament mode is possible but can't include a BYO in tourney if no atts show
                    // in BYO.
                    oResults.Add(new CVerifyResult()
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strPrefix + "The BYO cannot be included in the tournament when no attributes are shown to the respondent."
                    });
                }

                // Attributes.Count includes summed price attributes, and any such attribute sets
                // hasPricing. This level 1 note therefore appears only when every attribute is
                // ACBC and shown in BYO, and the BYO is included in the tournament.
                if (nShowingAtts == AttributeListManager.Attributes.Count && !hasPricing && DesignParams.IncludeBYOInTournament)
                {
                    // Can't have a non-dominating BYO concept
                    oResults.Add(new CVerifyResult()
                    {
                        ErrorLevel = 1,
                        ErrorMessage = strPrefix + "If the BYO is included in the tournament, it is expected to be a dominating concept when all attributes are shown in the BYO and summed price is not used (as currently specified for this exercise).  Please consider if this is a desirable behavior for your purposes."
                    });
                }
            }

            /// <summary>
            /// Compares the number of pages holding questions of this type with the number of such
            /// questions; a difference means two of them share a page. For example, 3 screening
            /// questions on 2 pages adds an error.
            /// </summary>
            private void StudyVerifyDifferentPages(CQuestionManager oQMgr, CAcbcManager oAcbcMgr, EQuestionType.Enum enumQType, ICollection<CVerifyResult> oResults, string strErrorPrefix)
            {
                string strPrefix;
                strPrefix = Name + "_" + CAcbcManager.GetAcbcQTypePrefix(enumQType);
                if (oQMgr.GetNumPagesWithPrefix(strPrefix) != oQMgr.GetNumQuestionsWithPrefix(strPrefix))
                {
                    oResults.Add(new CVerifyResult()
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strErrorPrefix + " - " + String.Format("Only one {0} question is allowed per page.", EQuestionType.EnumToString(enumQType))
                    });
                }
            }

            /// <summary>
            /// Relies on the question manager to confirm that questions with this name prefix
            /// appear in their numeric order.
            /// </summary>
            private void StudyVerifyQuestionOrder(CQuestionManager oQMgr, CAcbcManager oAcbcMgr, EQuestionType.Enum enumQType, ICollection<CVerifyResult> oResults, string strErrorPrefix)
            {
                string strPrefix;
                strPrefix = Name + "_" + CAcbcManager.GetAcbcQTypePrefix(enumQType);
                if (!oQMgr.IsPrefixInQuestionNumOrder(strPrefix))
                {
                    oResults.Add(new CVerifyResult()
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strErrorPrefix + " - " + String.Format("{0} questions must be in numerical order.", EQuestionType.EnumToString(enumQType))
                    });
                }
            }

            /// <summary>
            /// Skipped in preview mode. Page rules are checked only when there are screeners.
            /// Screeners must start after the first BYO page. Must-haves and unacceptables must
            /// start after the first screener page and end before the last one. Choice tasks must
            /// start after the last screener page, and calibrations after the last choice task
            /// page. Example: screeners on pages 3 to 8 allow must-haves on pages 4 to 7.
            /// </summary>
            private void StudyVerifyQuestionLocations(CStudy oStudy, ICollection<CVerifyResult> oResults, string strPrefix)
            {
                if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
                {
                    CQuestionManager oQMgr = oStudy.QuestionManager;
                    CAcbcManager oAcbcMgr = oStudy.AcbcManager;
                    // The prefix grows at each level, so messages read like "ACBC Exercise 'X' -
                    // Question Order - ...".
                    strPrefix += "Question Order - ";

                    // verify the question numbers are in order
                    StudyVerifyQuestionOrder(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_SCREENING, oResults, strPrefix);
                    StudyVerifyQuestionOrder(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_MUST_HAVE, oResults, strPrefix);
                    StudyVerifyQuestionOrder(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_UNACCEPTABLE, oResults, strPrefix);
                    StudyVerifyQuestionOrder(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_CHOICE_TASK, oResults, strPrefix);
                    StudyVerifyQuestionOrder(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_CALIBRATION, oResults, strPrefix);

                    // verify that the questions are not on the same page
                    StudyVerifyDifferentPages(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_SCREENING, oResults, strPrefix);
                    StudyVerifyDifferentPages(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_MUST_HAVE, oResults, strPrefix);
                    StudyVerifyDifferentPages(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_UNACCEPTABLE, oResults, strPrefix);
                    StudyVerifyDifferentPages(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_CHOICE_TASK, oResults, strPrefix);
                    StudyVerifyDifferentPages(oQMgr, oAcbcMgr, EQuestionType.Enum.ACBC_CALIBRATION, oResults, strPrefix);

                    if (DesignParams.NumScreeners > 0)
                    {
                        // get the first and last pages of the screeners
                        int iFirstScreenerPage = oQMgr.GetFirstPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_SCREENING));
                        int iLastScreenerPage = oQMgr.GetLastPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_SCREENING));

                        // screeners must appear after BYO
                        if (iFirstScreenerPage <= oQMgr.GetFirstPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_BYO)))
                        {
                            CVerifyResult oResult = new CVerifyResult();
                            oResult.ErrorLevel = 2;
                            oResult.ErrorMessage = strPrefix + String.Format("{0} questions may not appear before (or on the same page as) {1} questions.", EQuestionType.EnumToString(EQuestionType.Enum.ACBC_SCREENING), EQuestionType.EnumToString(EQuestionType.Enum.ACBC_BYO));
                            oResults.Add(oResult);
                        }

                        if (DesignParams.NumMustHaves > 0)
                        {
                            // get the first and last questions of the must haves
                            int iFirstHavePage = oQMgr.GetFirstPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_MUST_HAVE));
                            int iLastHavePage = oQMgr.GetLastPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_MUST_HAVE));

                            // musthaves must appear after screeners
                            if (iFirstHavePage <= iFirstScreenerPage)
                            {
                                CVerifyResult oResult = new CVerifyResult();
                                oResult.ErrorLevel = 2;
								oResult.ErrorMessage = strPrefix + String.Format("{0} questions may not appear before (or on the same page as) the first {1} question.", EQuestionType.EnumToString(EQuestionType.Enum.ACBC_MUST_HAVE), EQuestionType.EnumToString(EQuestionType.Enum.ACBC_SCREENING));
								oResults.Add(oResult);
                            }

                            // conversely, musthaves must appear before screeners
                            if (iLastHavePage >= iLastScreenerPage)
                            {
                                CVerifyResult oResult = new CVerifyResult();
                                oResult.ErrorLevel = 2;
								oResult.ErrorMessage = strPrefix + String.Format("{0} questions may not appear after (or on the same page as) the last {1} question.", EQuestionType.EnumToString(EQuestionType.Enum.ACBC_MUST_HAVE), EQuestionType.EnumToString(EQuestionType.Enum.ACBC_SCREENING));
								oResults.Add(oResult);
                            }
                        }

                        if (DesignParams.NumUnacceptables > 0)
                        {
                            // get the first and last questions of the unacceptables
                            int iFirstUnacPage = oQMgr.GetFirstPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_UNACCEPTABLE));
                            int iLastUnacPage = oQMgr.GetLastPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_UNACCEPTABLE));

                            // Unacceptables must appear after screeners
                            if (iFirstUnacPage <= iFirstScreenerPage)
                            {
                                CVerifyResult oResult = new CVerifyResult();
                                oResult.ErrorLevel = 2;
								oResult.ErrorMessage = strPrefix + String.Format("{0} questions may not appear before (or on the same page as) the first {1} question.", EQuestionType.EnumToString(EQuestionType.Enum.ACBC_UNACCEPTABLE), EQuestionType.EnumToString(EQuestionType.Enum.ACBC_SCREENING));
								oResults.Add(oResult);
                            }

                            // Conversely, unacceptables must appear before screeners
                            if (iLastUnacPage >= iLastScreenerPage)
                            {
                                CVerifyResult oResult = new CVerifyResult();
                                oResult.ErrorLevel = 2;
								oResult.ErrorMessage = strPrefix + String.Format("{0} questions may not appear after (or on the same page as) the last {1} question.", EQuestionType.EnumToString(EQuestionType.Enum.ACBC_UNACCEPTABLE), EQuestionType.EnumToString(EQuestionType.Enum.ACBC_SCREENING));
								oResults.Add(oResult);
                            }
                        }

                        // The calibration order check sits inside this block, so calibration pages
                        // are not checked when MaxProdsIntoChoiceSets is 0.
                        if (DesignParams.MaxProdsIntoChoiceSets > 0)
                        {
                            // get the first page of the tournaments
                            int iFirstTournPage = oQMgr.GetFirstPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_CHOICE_TASK));

                            // Tournament questions must appear after screeners
                            if (iFirstTournPage <= iLastScreenerPage)
                            {
                                CVerifyResult oResult = new CVerifyResult();
                                oResult.ErrorLevel = 2;
								oResult.ErrorMessage = strPrefix + String.Format("{0} questions may not appear before (or on the same page as) {1} questions.", EQuestionType.EnumToString(EQuestionType.Enum.ACBC_CHOICE_TASK), EQuestionType.EnumToString(EQuestionType.Enum.ACBC_SCREENING));
								oResults.Add(oResult);
                            }

                            if (DesignParams.NumCalibs > 0)
                            {
                                // get the last questions of the tournaments
                                int iLastTournPage = oQMgr.GetLastPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_CHOICE_TASK));

                                // Calibration questions must appear after tournaments
                                if (oQMgr.GetFirstPageOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_CALIBRATION)) <= iLastTournPage)
                                {
                                    CVerifyResult oResult = new CVerifyResult();
                                    oResult.ErrorLevel = 2;
									oResult.ErrorMessage = strPrefix + String.Format("{0} questions may not appear before (or on the same page as) {1} questions.", EQuestionType.EnumToString(EQuestionType.Enum.ACBC_CALIBRATION), EQuestionType.EnumToString(EQuestionType.Enum.ACBC_CHOICE_TASK));
									oResults.Add(oResult);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Adds an error when only some of the exercise's questions sit in a random block. The
            /// set is shown as iBlockNumber + 1, so 0 prints as Set 1.
            /// </summary>
            private void VerifyBlockRandomization(CStudy oStudy, ICollection<CVerifyResult> oResults, string strPrefix)
            {
                int iBlockNumber = 0;
                if (oStudy.QuestionManager.IsPrefixPartiallyInRandomBlock(Name + "_", ref iBlockNumber))
                {
                    CVerifyResult oResult = new CVerifyResult();
                    oResult.ErrorLevel = 2;
                    oResult.ErrorMessage = strPrefix + String.Format("The exercise is partially in a random block of Randomized Blocks Set {0}.  The entire exercise must be contained in a single block.", iBlockNumber + 1);
                    oResults.Add(oResult);
                }
            }

            /// <summary>
            /// Walks every question whose name starts with the exercise name and an underscore: the
            /// walk starts from -1, continues from the last index found and ends when -1 comes
            /// back. Each question involved in page randomization adds a level 2 result; these
            /// messages do not carry the exercise prefix.
            /// </summary>
            private void VerifyNoPageRandomization(CStudy oStudy, ICollection<CVerifyResult> oResults)
            {
                string strPrefix;
                strPrefix = Name + "_";
                int iQIdx;

                iQIdx = oStudy.QuestionManager.GetNextQuestionWithPrefix(strPrefix, -1);
                while (iQIdx != -1)
                {
                    if (oStudy.QuestionManager.IsQuestionInvolvedInPageRandomizationByIdx(iQIdx))
                    {
                        IQuestion oQ;

                        oQ = oStudy.QuestionManager[iQIdx];
                        CVerifyResult oResult = new CVerifyResult();
                        oResult.ErrorLevel = 2;
                        oResult.ErrorMessage = "Randomize Pages - " + String.Format("The question '{0}' is involved in a page randomization sequence.  {1} questions may not be randomized in a page randomization.", oQ.Name, EQuestionType.EnumToString(oQ.QuestionType));
                        oResults.Add(oResult);
                    }

                    iQIdx = oStudy.QuestionManager.GetNextQuestionWithPrefix(strPrefix, iQIdx);
                }
            }

            /// <summary>
            /// Uses the same prefix walk. VerifyQuestionNotInLoop fills the {0} and {1}
            /// placeholders of the template into a result, and the exercise prefix is prepended
            /// before the result is added.
            /// </summary>
            private void VerifyNoLoop(CStudy oStudy, ICollection<CVerifyResult> oResults, string strPrefix)
            {
                string strFindPrefix;
                strFindPrefix = Name + "_";
                int iQIdx;

                iQIdx = oStudy.QuestionManager.GetNextQuestionWithPrefix(strFindPrefix, -1);
                while (iQIdx != -1)
                {
                    CVerifyResult oResult;
                    if (!GlobalMethods.VerifyQuestionNotInLoop(oStudy, oStudy.QuestionManager[iQIdx], "The {0} question '{1}' is involved in a loop.  {0} questions may not be included in a loop.", out oResult))
                    {
                        oResult.ErrorMessage = strPrefix + oResult.ErrorMessage;
                        oResults.Add(oResult);
                    }

                    iQIdx = oStudy.QuestionManager.GetNextQuestionWithPrefix(strFindPrefix, iQIdx);
                }
            }

            /// <summary>
            /// Uses the same walk as VerifyNoPageRandomization, but checks each question for
            /// involvement in question randomization within a page.
            /// </summary>
            private void VerifyNoQuestionRandomization(CStudy oStudy, ICollection<CVerifyResult> oResults)
            {
                string strPrefix;
                strPrefix = Name + "_";
                int iQIdx;

                iQIdx = oStudy.QuestionManager.GetNextQuestionWithPrefix(strPrefix, -1);
                while (iQIdx != -1)
                {
                    if (oStudy.QuestionManager.IsQuestionInvolvedInQuestionRandomizationByIdx(iQIdx))
                    {
                        IQuestion oQ;

                        oQ = oStudy.QuestionManager[iQIdx];
                        CVerifyResult oResult = new CVerifyResult();
                        oResult.ErrorLevel = 2;
                        oResult.ErrorMessage = "Randomize Questions on a Page - " + String.Format("The question '{0}' is involved in a question randomization sequence.  {1} questions may not be randomized in a question randomization.", oQ.Name, EQuestionType.EnumToString(oQ.QuestionType));
                        oResults.Add(oResult);
                    }

                    iQIdx = oStudy.QuestionManager.GetNextQuestionWithPrefix(strPrefix, iQIdx);
                }
            }

			/// <summary>
			/// Copies each member through its own Clone. Analysis is cloned only when present.
			/// QstOffset is not copied, so the copy keeps the constructor's 0.
			/// </summary>
			public override CAcbcExercise Clone()
			{
                var oOther = new CAcbcExercise
                {
				    Name = this.Name,
				    m_lExerciseId = this.m_lExerciseId,
				    AttributeListManager = this.AttributeListManager.Clone(),
				    DesignParams = this.DesignParams.Clone(),
				    AltColor1 = this.AltColor1,
				    AltColor2 = this.AltColor2,
				    ShowAttLabels = this.ShowAttLabels,
				    ByoTemplate = this.ByoTemplate.Clone(),
				    ScreenerTemplate = this.ScreenerTemplate.Clone(),
				    MustHaveTemplate = this.MustHaveTemplate.Clone(),
				    UnacceptableTemplate = this.UnacceptableTemplate.Clone(),
				    TournamentTemplate = this.TournamentTemplate.Clone(),
				    CalibrationTemplate = this.CalibrationTemplate.Clone(),
				    TestDesignSettings = this.TestDesignSettings.Clone(),
				    ExercisePS = this.ExercisePS.Clone(),
				    AttributesLevelsPS = this.AttributesLevelsPS.Clone(),
				    PricingPS = this.PricingPS.Clone(),
				    ProhibitionsPS = this.ProhibitionsPS.Clone(),
				    DesignSettingsPS = this.DesignSettingsPS.Clone(),
                    MergedRowManager = this.MergedRowManager.Clone(),
				    AltSpecDesignsPS = this.AltSpecDesignsPS.Clone(),
				    MergedRowPS = this.MergedRowPS.Clone()
                };
                if (this.Analysis != null)
                    oOther.Analysis = this.Analysis.Clone();
                return oOther;
			}
            #endregion

            #region IMessage Methods

            public void GetFriendlyItems(List<string> oItems)
            {
            }

			/// <summary>
			/// Registers the exercise's system data fields as upload symbols, each with a delegate
			/// that turns it into export symbols. Per-level price symbols come first, only when a
			/// summed price attribute and the attribute parent list exist. Three exercise-wide
			/// symbols follow, then each design group's text, numeric and boolean symbols. A cancel
			/// check can return early, which leaves the symbols already added in the table.
			/// </summary>
			public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
			{
				// The callback must also be an IProgressMeter; the cast throws otherwise.
				BRASATEC.Application.IProgressMeter oProgress = (BRASATEC.Application.IProgressMeter)oCallback;

				CAcbcRespRecHelper oRespRecHelper = new CAcbcRespRecHelper();
				oRespRecHelper.ExerciseName = Name;

                // we'll borrow this predefined list to verify the existance of prices
                CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                CPredefinedList oParentList = oListManager.GetParentListByName(AttributeListManager.AttributeListName);
                bool bSummedPricing = false;
				// bSummedPricing requires the parent list as well, so without it the per-group
				// price level symbols are skipped too.
				if (oParentList != null && AttributeListManager.Attributes.GetNumAttributesOfType(EAttributeType.Enum.SUMMED_PRICE) > 0)
				{
                    bSummedPricing = true;
    				// prices by level
                    for (int i = 0; i < oParentList.Count; i++)
					{
                        // Cancel is checked once per attribute, and returning here skips every
                        // later symbol.
                        if (oProgress.CheckForCancel())
                            return;

                        // Only ACBC attributes get a BYO prices symbol, named from the attribute
                        // index.
                        switch (AttributeListManager.Attributes[i].AttributeType)
                        {
                            case EAttributeType.Enum.ACBC:
                                CUploadSymbol oUploadSymbol1 = new CUploadSymbol { SymbolUse = enumType, Name = oRespRecHelper.GetByoPricesKey(i), UploadType = "text", Owner = this };
                                oUploadSymbol1.ToExportSymbolArgs = new object[] { oUploadSymbol1.Name };
                                // Each delegate reads the symbol name from its single argument,
                                // builds a string export symbol through GetExportSymbol and tags
                                // the symbol with that same name.
                                oUploadSymbol1.ToExportSymbol = delegate (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                                {
                                    string strSymbol = (string)oValues[0];
                                    CExportSymbol oSymbol = GetExportSymbol(strSymbol, oJob, oRecodeMap);
                                    oSymbol.DataTags.Add(strSymbol); // note that this is required to mark the item as selected in the UI picker
                                    return new List<CExportSymbol> { oSymbol };
                                };
                                oCallback.SendMessage("Loading upload symbol " + oUploadSymbol1.Name);
                                oSymbolTable.Add(oUploadSymbol1);
                                break;
                        }
					}
				}

                // included in BYO
                CUploadSymbol oUploadSymbol = new CUploadSymbol {SymbolUse = enumType, Name = oRespRecHelper.GetSysByoKey(), UploadType = "text", Owner = this};
                oUploadSymbol.ToExportSymbolArgs = new object[] { oUploadSymbol.Name };
                oUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    string strSymbol = (string)oValues[0];
                    CExportSymbol oSymbol = GetExportSymbol(strSymbol, oJob, oRecodeMap);
                    oSymbol.DataTags.Add(strSymbol); // note that this is required to mark the item as selected in the UI picker
                    return new List<CExportSymbol> { oSymbol };
                };
                oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);
                oSymbolTable.Add(oUploadSymbol);

				// included in conditional text
                oUploadSymbol = new CUploadSymbol { SymbolUse = enumType, Name = oRespRecHelper.GetSysAttsKey(), UploadType = "text", Owner = this };
                oUploadSymbol.ToExportSymbolArgs = new object[] { oUploadSymbol.Name };
                oUploadSymbol.ToExportSymbol = delegate (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    string strSymbol = (string)oValues[0];
                    CExportSymbol oSymbol = GetExportSymbol(strSymbol, oJob, oRecodeMap);
                    oSymbol.DataTags.Add(strSymbol); // note that this is required to mark the item as selected in the UI picker
                    return new List<CExportSymbol> { oSymbol };
                };
                oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);
                oSymbolTable.Add(oUploadSymbol);

                // selected attributes
                oUploadSymbol = new CUploadSymbol { SymbolUse = enumType, Name = "sys_ACBC_" + Name + "_selected", UploadType = "text", Owner = this };
                oUploadSymbol.ToExportSymbolArgs = new object[] { oUploadSymbol.Name };
                oUploadSymbol.ToExportSymbol = delegate (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    string strSymbol = (string)oValues[0];
                    CExportSymbol oSymbol = GetExportSymbol(strSymbol, oJob, oRecodeMap);
                    oSymbol.DataTags.Add(strSymbol); // note that this is required to mark the item as selected in the UI picker
                    return new List<CExportSymbol> { oSymbol };
                };
                oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);
                oSymbolTable.Add(oUploadSymbol);

				// shared export delegate for the per-design-group text symbols
			    CUploadSymbol.UploadToExport delFunc = delegate( ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues )
			    {
				    string strSymbol = (string)oValues[0];
					CExportSymbol oSymbol = GetExportSymbol(strSymbol, oJob, oRecodeMap);
					oSymbol.DataTags.Add(strSymbol); // note that this is required to mark the item as selected in the UI picker

				    return new List<CExportSymbol>{oSymbol};
			    };

				// define the # of design groups
                int designGroups = Math.Max(DesignParams.NumScreeners, 1);
				for (int i = 1; i <= designGroups; i++)
				{
                    if (oProgress.CheckForCancel())
                        return;

                    // Text symbols for the group are the design, level count, attribute count,
                    // random array and rejected keys, plus price levels when summed pricing
                    // applies.
                    List<string> names = new List<string>
                    {
                        oRespRecHelper.GetDesignKey(i),
                        "sys_ACBC_" + Name + "_levelCnt" + i,
                        "sys_ACBC_" + Name + "_attCnt" + i,
                        "sys_ACBC_" + Name + "_rndArray" + i,
                        oRespRecHelper.GetRejectedKey(i),
                    };
                    if (bSummedPricing)
				    {
						names.Add(oRespRecHelper.GetPriceLevelsKey(i));
				    }
                    // These text symbols share delFunc and pass their own name as its single
                    // argument.
                    foreach (var oUS in names.Select(strSymbol => new CUploadSymbol
                    {
                        SymbolUse = enumType,
                        Name = strSymbol,
                        UploadType = "text",
                        Owner = this,
                        ToExportSymbolArgs = new object[] { strSymbol },
                        ToExportSymbol = delFunc
                    }))
				    {
                        oSymbolTable.Add(oUS);
				    }

                    var symbolTable = oSymbolTable;

				    // Numeric symbols get width 9 only in fixed-width exports; otherwise the width
				    // is left unset.
				    symbolTable.Add(new CUploadSymbol
				                        {
				                            SymbolUse = enumType,
				                            Name = "sys_ACBC_" + Name + "_dealWinner" + i,
				                            UploadType = "int",
				                            Owner = this,
				                            ToExportSymbolArgs = new object[] {"sys_ACBC_" + Name + "_dealWinner" + i},
				                            ToExportSymbol =
				                                delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
				                                {
				                                    string strSymbol = (string) oValues[0];
				                                    var oSymbol = new CExportSymbol
				                                                      {
				                                                          ExportType = EExportType.Enum.NUMERIC,
				                                                          Name = strSymbol
				                                                      };

				                                    if (oJob.FixedWidths)
				                                    {
				                                        oSymbol.Width = 9;
				                                    }

				                                    oSymbol.DataTags.Add(strSymbol);
				                                            // note that this is required to mark the item as selected in the UI picker
				                                    return new List<CExportSymbol> { oSymbol };
				                                }
				                        });

				    symbolTable = oSymbolTable;

					symbolTable.Add(new CUploadSymbol
					{
						SymbolUse = enumType,
						Name = "sys_ACBC_" + Name + "_dealCnt" + i,
						UploadType = "int",
						Owner = this,
						ToExportSymbolArgs = new object[] { "sys_ACBC_" + Name + "_dealCnt" + i },
						ToExportSymbol =
							delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
							{
								string strSymbol = (string)oValues[0];
								var oSymbol = new CExportSymbol
								{
									ExportType = EExportType.Enum.NUMERIC,
									Name = strSymbol
								};

								if (oJob.FixedWidths)
								{
									oSymbol.Width = 9;
								}

								oSymbol.DataTags.Add(strSymbol);
								// note that this is required to mark the item as selected in the UI picker
								return new List<CExportSymbol> { oSymbol };
							}
					});

                    symbolTable = oSymbolTable;

                    // The efficiency value gets 15 decimal places, in a width of 25 for
                    // fixed-width exports and 16 otherwise.
                    symbolTable.Add(new CUploadSymbol
                    {
                        SymbolUse = enumType,
                        Name = "sys_ACBC_" + Name + "_bestDEff" + i,
                        UploadType = "double",
                        Owner = this,
                        ToExportSymbolArgs = new object[] { "sys_ACBC_" + Name + "_bestDEff" + i },
                        ToExportSymbol =
                            delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                            {
                                string strSymbol = (string)oValues[0];
                                var oSymbol = new CExportSymbol
                                {
                                    ExportType = EExportType.Enum.NUMERIC,
                                    Name = strSymbol
                                };

                                if (oJob.FixedWidths)
                                {
                                    oSymbol.Width = 25;
                                }
                                else
                                {
                                    oSymbol.Width = 16;
                                }
                                oSymbol.NumDecimalPlaces = 15;

                                oSymbol.DataTags.Add(strSymbol);
                                    // note that this is required to mark the item as selected in the UI picker
                                return new List<CExportSymbol> { oSymbol };
                            }
                    });

                    symbolTable = oSymbolTable;

                    // Width 1 holds the 0 and 1 values that GetValueLabels labels No and Yes for
                    // names containing byoIncluded.
                    symbolTable.Add(new CUploadSymbol
                    {
                        SymbolUse = enumType,
                        Name = "sys_ACBC_" + Name + "_byoIncluded" + i,
                        UploadType = "bool",
                        Owner = this,
                        ToExportSymbolArgs = new object[] { "sys_ACBC_" + Name + "_byoIncluded" + i },
                        ToExportSymbol =
                            delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                            {
                                string strSymbol = (string)oValues[0];
                                var oSymbol = new CExportSymbol
                                {
                                    ExportType = EExportType.Enum.NUMERIC,
                                    Name = strSymbol,
                                    Width = 1
                                };

                                oSymbol.DataTags.Add(strSymbol);
                                // note that this is required to mark the item as selected in the UI picker
                                return new List<CExportSymbol> { oSymbol };
                            }
                    });
				}
			}

			/// <summary>
			/// No string symbols in ACBC at this time.
			/// </summary>
			public void GetAllSymbolNames(List<string> oNames)
			{
			}

            /// <summary>
            /// Every upload symbol this exercise owns reports this data category.
            /// </summary>
            public EDataCategory.Enum Category => EDataCategory.Enum.ACBC_SYSTEM;

            /// <summary>
            /// Only names containing "byoIncluded" get value labels, found by a substring test.
            /// Every other name returns null rather than an empty list.
            /// </summary>
            public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		    {
                if (strExportName.Contains("byoIncluded"))
                {
                    return new List<CExportSymbol.SValueLabel> {
                        new CExportSymbol.SValueLabel() { Label = "No", Value = 0 },
                        new CExportSymbol.SValueLabel() {Label = "Yes", Value = 1 } };
                }

                return null;
		    }

		    /// <summary>
		    /// Text system symbols all export as strings. Fixed-width exports reserve 999
		    /// characters; other exports leave the width unset.
		    /// </summary>
		    public CExportSymbol GetExportSymbol( string strSymbolName, ICreateExportSymbols oProfile,
			    CRecodeMap oRecodeMap)
			{
				var oSymbol = new CExportSymbol
				                  {
				                      ExportType = EExportType.Enum.STRING, 
					                  Name = strSymbolName
				                  };

				if ( oProfile.FixedWidths )
				{
					oSymbol.Width = 999;
				}

				return oSymbol;
			}

            /// <summary>
            /// Whether a message invalidates the exercise depends only on the attribute list
            /// manager's answer.
            /// </summary>
            public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
            {
                return AttributeListManager.DoesMessageInvalidate(enumMsg, varArgs);
            }

            /// <summary>
            /// Returns one level count per item of the attribute list's parent list, taken from the
            /// parent list of each ACBC attribute's level list. Summed price attributes and
            /// attributes whose level list is missing get 0. A missing attribute parent list gives
            /// an empty array. Example: three attributes with level lists of 4 and 5 items plus a
            /// summed price give 4, 5, 0.
            /// </summary>
            public CLongArray GetLevelCounts()
            {
                CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                CLongArray oLevelCount = new CLongArray();

                // we will need the attribute lists to find out how many attributes 
                // we have and what the levels are of those attributes
                // if the list has been removed we don't know how many attributes we have
                CPredefinedList oPList = oListMgr.GetParentListByName(AttributeListManager.AttributeListName);
                if (oPList != null)
				{
					oLevelCount.SetSize(oPList.Count);

					// look at the level count of each attribute
					for (int i = 0; i < oLevelCount.Count; i++)
					{
						IAttribute Att = AttributeListManager.Attributes[i];
						if (Att.AttributeType == EAttributeType.Enum.ACBC)
						{
							oPList = oListMgr.GetParentListByName(Att.LevelListName);
							if (oPList != null)
							{
								oLevelCount[i] = oPList.Count;
							}
							else
							{
								oLevelCount[i] = 0;
							}
						}
						else
						{
							oLevelCount[i] = 0; // summed pricing has no levels
						}
					}
				}
                return oLevelCount;
            }

            /// <summary>
            /// Passes event messages to the parts of the exercise. If any handler reports an
            /// analysis-affecting change, Analysis is cleared at the end.
            /// </summary>
            public void HandleActionMessage(EEventMessage.Enum enumMsg, ref object[] varArgs)
            {
                bool bChangesAnalysis = false;

                switch (enumMsg)
                {
                    case EEventMessage.Enum.CONVERT_ACBC_ATTRIBUTES:
                        // add in the exercise id by resizing the array
                        Array.Resize(ref varArgs, 2);
                        // Array.Resize replaces the caller's array through the ref parameter, so
                        // any second element on entry is overwritten. After the resize back to 1,
                        // the caller holds a new one-element array.
                        varArgs[1] = this.m_lExerciseId;

                        // For this message the attribute list manager finds the exercise id in the
                        // second slot.
                        AttributeListManager.HandleActionMessage(ref bChangesAnalysis, enumMsg, varArgs);

                        // resize the array back
                        Array.Resize(ref varArgs, 1);
                        break;
                    // The first argument must be the CStudyFile being converted, because the
                    // handler writes its conversion notes there.
                    case EEventMessage.Enum.CONVERT_ACBC_CHECK_LEVEL_LIST_ITEM_EXCLUSIVE:
                        // indicate in the conversion cache 
                        HandleConvertAcbcCheckLevelListItemExclusive((CStudyFile)varArgs[0], ref bChangesAnalysis);
                        break;
                    default:
                        // Other messages go to the test design settings, attributes, merged rows
                        // and must-have template in that order; three of them also receive the
                        // attribute list manager.
                        TestDesignSettings.HandleActionMessage(AttributeListManager, enumMsg, varArgs);
                        AttributeListManager.HandleActionMessage(ref bChangesAnalysis, enumMsg, varArgs);
                        MergedRowManager.HandleActionMessage(AttributeListManager, enumMsg, varArgs);
                        MustHaveTemplate.HandleActionMessage(AttributeListManager, enumMsg, varArgs);
                        break;
                }

                if (bChangesAnalysis)
                    Analysis = null;
            }

			public void HandleQueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, string strError, object[] varArgs)
			{
				// Query messages involve only the attribute list manager, which receives the
				// exercise name and may set bCancel.
				AttributeListManager.HandleQueryMessage(this.Name, enumMessage, ref bCancel, strError, varArgs);
			}
            #endregion


            #region Generic Methods

            /// <summary>
            /// Sets only the id; every other member keeps its constructor value.
            /// </summary>
            public void Initialize(int lExerciseId)
			{
				m_lExerciseId = lExerciseId;
			}


			/// <summary>
			/// Returns true only when the attribute count, or some ACBC attribute's level count,
			/// exceeds the license; bError is then set and strError filled. A missing attribute or
			/// level parent list returns false with bError true, so callers must check bError as
			/// well. The sample study named "acbc" skips the check when no ACBC license is present.
			/// </summary>
			public bool IsLicenseExceeded(ref bool bError, ref string strError)
			{
				bError = false;
				strError = "";
				string strPrefix = "ACBC Exercise '" + this.Name + "' - ";

                // if we are executing one of the sample studies we don't need a license
                if (!CGlobalVariables.Singleton.LicenseManager.IsAcbcLicensed
                    && CGlobalVariables.Singleton.Study.Name == "acbc"
                    && GlobalMethods.IsSampleAcbcStudy(false))
                {
                    return false;
                }

				// how many attributes and levels are there
				int lMaxAcbcAtts = CGlobalVariables.Singleton.LicenseManager.MaxAcbcAtts;
				int lMaxAcbcLevs = CGlobalVariables.Singleton.LicenseManager.MaxAcbcLevs;

				// find the number of attributes and levels
				CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
				IList oList = oListMgr.GetListByName(AttributeListManager.AttributeListName);
				CPredefinedList oPList = oListMgr.GetParentListByName(AttributeListManager.AttributeListName);
				if (oPList == null)
				{
					bError = true;
					strError = strPrefix + "The list (or parent list) that was associated with the attribute list of this ACBC exercise no longer exists.";
					return false;
				}

				// first check the number of attributes
				if (oPList.Count > lMaxAcbcAtts)
				{
					bError = true;
                    switch (oList.ListType)
                    {
                        case EListType.Enum.CHART:
                            strError = strPrefix + "List of Attributes - " + String.Format("The number of attributes in the exercise ({0}) exceeds the licensed number of ACBC attributes ({1}).  Please reduce the number of attributes or contact Valletec Software to upgrade the ACBC size.", oPList.Count, lMaxAcbcAtts);
                            break;

                        case EListType.Enum.CONSTRUCTED:
						    strError = strPrefix + "List of Attributes - " + String.Format("The number of parent list items ({0}) of the attribute list in the exercise exceeds the licensed number of ACBC attributes ({1}).  Please reduce the number of attributes or contact Valletec Software to upgrade the ACBC size.", oPList.Count, lMaxAcbcAtts);
						    break;
					    }
					return true;
				}

				// now check the levels of each attribute
				for (int i = 0; i < AttributeListManager.Attributes.Count; i++)
				{
					if (AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.ACBC)
					{
						string strList = AttributeListManager.Attributes[i].LevelListName;
						oPList = oListMgr.GetParentListByName(strList);
						if (oPList == null)
						{
							bError = true;
							strError = strPrefix + String.Format("The list (or parent list) that was associated with the list of levels for attribute {0} of this ACBC exercise no longer exists.", i + 1);
							return false;
						}

						// check the number of levels
						if (oPList.Count > lMaxAcbcLevs)
						{
							bError = true;
                            switch (oList.ListType)
                            {
                                case EListType.Enum.CHART:
                                    strError = strPrefix + "List of Levels '" + strList + "' - " + String.Format("The number of levels ({0}) of attribute {1} in the exercise exceeds the licensed number of ACBC levels ({2}).  Please reduce the number of levels or contact Valletec Software to upgrade the ACBC size.", oPList.Count, i + 1, lMaxAcbcLevs);
                                    break;
                                case EListType.Enum.CONSTRUCTED:
								    strError = strPrefix + "List of Levels '" + strList + "' - " + String.Format("The number of parent list items ({0}) of the list of levels of attribute {1} in the exercise exceeds the licensed number of ACBC levels ({2}).  Please reduce the number of levels or contact Valletec Software to upgrade the ACBC size.", oPList.Count, i + 1, lMaxAcbcLevs);
								    break;
							    }
							return true;
						}
					}
				}

				// no problem
				return false;
			}


			/// <summary>
			/// Clears the template error text, then swaps in a fresh template for each question
			/// type that has no question in the preview study. The attribute list manager then
			/// prepares itself for the preview.
			/// </summary>
			public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
			{
				// clear the error messages
				ByoTemplate.ErrorText = "";
				ScreenerTemplate.ErrorText = "";
				MustHaveTemplate.ErrorText = "";
				UnacceptableTemplate.ErrorText = "";
				TournamentTemplate.ErrorText = "";
				CalibrationTemplate.ErrorText = "";

				// reset the template of every question type that no longer exists in the preview study
				if (oPreviewStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_BYO)) < 0)
				{
					// A question type counts as absent when no question name starts with the
					// exercise name, an underscore and that type's prefix.
					ByoTemplate = new CAcbcByoTemplate();
				}
				if (oPreviewStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_SCREENING)) < 0)
				{
					ScreenerTemplate = new CAcbcScreenerTemplate();
				}
				if (oPreviewStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_MUST_HAVE)) < 0)
				{
					// Only the at-least and at-most labels and their locations carry over;
					// everything else in the must-have template resets.
					CAcbcMustHaveTemplate oMustHaveTemplate = new CAcbcMustHaveTemplate();
					oMustHaveTemplate.AtLeastLabelsAllAtts = MustHaveTemplate.AtLeastLabelsAllAtts;
					oMustHaveTemplate.AtMostLabelsAllAtts = MustHaveTemplate.AtMostLabelsAllAtts;
					oMustHaveTemplate.LeastMostLabelLocationAllAtts = MustHaveTemplate.LeastMostLabelLocationAllAtts;
					oMustHaveTemplate.AtLeastLabels = MustHaveTemplate.AtLeastLabels;
					oMustHaveTemplate.AtMostLabels = MustHaveTemplate.AtMostLabels;
					oMustHaveTemplate.LeastMostLabelLocations = MustHaveTemplate.LeastMostLabelLocations;
					MustHaveTemplate = oMustHaveTemplate;
				}
				if (oPreviewStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_UNACCEPTABLE)) < 0)
				{
					UnacceptableTemplate = new CAcbcUnacceptableTemplate();
				}
				if (oPreviewStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_CHOICE_TASK)) < 0)
				{
					TournamentTemplate = new CAcbcTournamentTemplate();
				}
				if (oPreviewStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_CALIBRATION)) < 0)
				{
					CalibrationTemplate = new CAcbcCalibrationTemplate();
				}

				AttributeListManager.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
			}


			/// <summary>
			/// Prepares the exercise for a test study: every template gets blank text, and lists
			/// are pointed at the test study. Must-have labels get one empty string and LEFT
			/// alignment per attribute, and the calibration scale keeps its number of entries. Any
			/// level list or attribute list that is a constructed list in the original study is
			/// renamed to its parent list's name as found in the test study.
			/// </summary>
			public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
			{
				AttributeListManager.PrepareTestStudy(oOrigStudy, oTestStudy);

				List<string> strEmptyStringList = new List<string>();
				List<EAlign.Enum> enumEmptyAlignmentList = new List<EAlign.Enum>();
				strEmptyStringList.Fill("", AttributeListManager.Attributes.Count);
				enumEmptyAlignmentList.Fill(EAlign.Enum.LEFT, AttributeListManager.Attributes.Count);

				ByoTemplate = new CAcbcByoTemplate()
				{
					Header1Text =
					{
						Text = "",
					},
					AttColLabel = "",
					LevColLabel = "",
					LevDefaultText = "",
					PriceColLabel = "",
					NegativePrice = "",
					PositivePrice = "",
					TotalLabel = ""
				};
				ScreenerTemplate = new CAcbcScreenerTemplate()
				{
					Header1Text =
					{
						Text = ""
					},
					Header2Text =
					{
						Text = ""
					},
					AcceptanceLabel = "",
					RejectionLabel = ""
				};
				MustHaveTemplate = new CAcbcMustHaveTemplate()
				{
					Header1Text =
					{
						Text = ""
					},

					AtLeastLabels = strEmptyStringList,
					AtLeastLabelsAllAtts = "",
					AtMostLabels = strEmptyStringList,
					AtMostLabelsAllAtts = "",
					LabelSeparator = "",
					NoneOfTheAbove = "",
					NoRulesExistLabel = "",
					RulesExistLabel = "",
					SidePanel = "",
					LeastMostLabelLocations = enumEmptyAlignmentList,
					LeastMostLabelLocationAllAtts = EAlign.Enum.LEFT
				};
				UnacceptableTemplate = new CAcbcUnacceptableTemplate()
				{
					Header1Text =
					{
						Text = ""
					},
					LabelSeparator = "",
					NoneOfTheAbove = "",
					NoRulesExistLabel = "",
					RulesExistLabel = "",
					SidePanel = ""
				};
				TournamentTemplate = new CAcbcTournamentTemplate()
				{
					Header1Text =
					{
						Text = ""
					},
					Header2Text =
					{
						Text = ""
					}
				};

				// The old scale is read before the template is replaced, so the new scale gets one
				// empty entry per old one; four entries become four empty strings.
				var strCal = CalibrationTemplate.ScaleText;

				CalibrationTemplate = new CAcbcCalibrationTemplate()
				{
					ScaleText = strCal.Select(s => "").ToList(),
					Header1Text =
					{
						Text = ""
					},
					Header2Text =
					{
						Text = ""
					},
					BestConceptText = "",
					ByoConceptText = "",
					ComboDefaultText = ""
				};

				// update the attributes out there
				CConstructedList oConstList;
				foreach (var att in AttributeListManager.Attributes)
				{
					if (att.AttributeType == EAttributeType.Enum.ACBC)
					{
						CAcbcAttribute oAtt = (CAcbcAttribute)att;
						oConstList = oOrigStudy.ListManager.GetListByName(att.LevelListName) as CConstructedList;
						if (oConstList != null)
						{
							// find what the name of the parent list is by going through list manager
							CPredefinedList oFound = oTestStudy.ListManager.GetParentListByName(oConstList.Parent);
							oAtt.LevelListName = oFound.Name;
						}
					}
				}
				oConstList = oOrigStudy.ListManager.GetListByName(AttributeListManager.AttributeListName) as CConstructedList;
				if (oConstList != null)
				{
					// find what the name of the parent list is by going through list manager
					CPredefinedList oFound = oTestStudy.ListManager.GetParentListByName(oConstList.Parent);
					AttributeListManager.AttributeListName = oFound.Name;
				}
			}

			#endregion

			#region Private Methods
            /// <summary>
            /// Runs during file conversion. At the first ACBC attribute whose constructed level
            /// list has an exclusive item in its parent list, it adds notes to the study file,
            /// flags an analysis change and returns, so the notes appear once per exercise. The
            /// reset note is added only when analysis settings exist; HandleActionMessage then
            /// clears them.
            /// </summary>
            private void HandleConvertAcbcCheckLevelListItemExclusive(CStudyFile oStudyFile, ref bool bChangesAnalysis)
            {
                CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                foreach (IAttribute at in AttributeListManager.Attributes)
                {
                    EAttributeType.Enum enumAttType = at.AttributeType;
                    switch (enumAttType)
                    {
                        case EAttributeType.Enum.ACBC:
                            string strLevelList = at.LevelListName;
                            if (strLevelList != "")
                            {
                                IList oLevelList = oListMgr.GetListByName(strLevelList);
                                if (oLevelList != null && oLevelList.ListType == EListType.Enum.CONSTRUCTED)
                                {
                                    CPredefinedList oParentLevelList = oListMgr.GetParentListByName(strLevelList);
                                    if (oParentLevelList != null && oParentLevelList.HasExclusiveListItem())
                                    {
                                        if (this.Analysis != null)
                                        {
                                            oStudyFile.AddConversionNote("The analysis settings for ACBC Exercise \""
                                                + this.Name + "\" have been reset.  We are sorry for the inconvenience.  "
                                                + "Please review the new settings carefully during ACBC Analysis and Cho Export.  ");
                                        }
                                        oStudyFile.AddConversionNote("ACBC exercise \""
                                            + this.Name + "\" has a List of Levels based on a constructed list with "
                                            + "one or more list members marked \"Exclusive\" in the parent list.  "
                                            + "These list members will not be included in analysis.");
                                        oStudyFile.AddConversionNote("ZaldeVia now requires that a List of Levels based on a constructed "
                                            + "list with \"Exclusive\" members in the parent list must come at the end of the "
                                            + "parent list and must be excluded from the constructed list via the constructed list instructions.  "
                                            + "If you are in the process of data collection or have collected data and have an "
                                            + "\"Exclusive\" list member that is not at the end of the list, or was not excluded "
                                            + "from the constructed list, please mark the list member as NOT exclusive for analysis.  "
                                            + "Contact Valletec Software for more information.");
                                        bChangesAnalysis = true;
                                        return;

                                    }
                                }
                            }
                            break;
                    }
                }
            }

			/// <summary>
			/// Returns true when at least one ACBC attribute uses a constructed level list and no
			/// ACBC attribute is in BYO. With no ACBC attributes it returns false, because no
			/// constructed list is seen.
			/// </summary>
			private bool ShowsNoBYOAndCLevelLists(CListManager oListMgr)
			{
				bool bShowsCLevelList = false;
				bool bShowsNoAttInBYO = true;

				for (int i = 0; i < AttributeListManager.Attributes.Count; i++)
				{
					switch (AttributeListManager.Attributes[i].AttributeType)
					{
						case EAttributeType.Enum.ACBC:
							CAcbcAttribute oAcbcAtt = (CAcbcAttribute)AttributeListManager.Attributes[i];
							bShowsNoAttInBYO &= !oAcbcAtt.IncludeInByo;
							IList oLevelList = oListMgr.GetListByName(oAcbcAtt.LevelListName);
							if (oLevelList != null)
							{
								bShowsCLevelList |= (oLevelList.ListType == EListType.Enum.CONSTRUCTED);
							}
							break;
					}
				}
				return bShowsCLevelList && bShowsNoAttInBYO;
			}

			/// <summary>
			/// Works like ShowsNoBYOAndCLevelLists, but from the analysis side. An attribute counts
			/// as out of BYO if the analysis excludes it or the exercise leaves it out, and when
			/// the analysis does not include BYO every attribute counts as out. Returns true when
			/// some constructed level list exists and, on that view, no ACBC attribute is in BYO.
			/// </summary>
			private bool AnaBYOCheckAndCLevelLists(CAcbcExerciseAna oAna, CListManager oListMgr)
			{
                // The set gives constant-time index lookups inside the loop.
                var attsExcludedFromBYO = new HashSet<int>(oAna.ByoExcludedAtts.ToArray());
				bool bShowsCLevelList = false;
				bool bShowsNoAttInBYO = true;

				for (int i = 0; i < AttributeListManager.Attributes.Count; i++)
				{
					switch (AttributeListManager.Attributes[i].AttributeType)
					{
						case EAttributeType.Enum.ACBC:
					        CAcbcAttribute oAcbcAtt = (CAcbcAttribute)AttributeListManager.Attributes[i];
					        bShowsNoAttInBYO &= attsExcludedFromBYO.Contains(i) || !oAcbcAtt.IncludeInByo;
							IList oLevelList = oListMgr.GetListByName(oAcbcAtt.LevelListName);
							if (oLevelList != null)
							{
								bShowsCLevelList |= (oLevelList.ListType == EListType.Enum.CONSTRUCTED);
							}
							break;
					}
				}
				if (!oAna.IncludeByo)
					bShowsNoAttInBYO = true;
				return bShowsCLevelList && bShowsNoAttInBYO;
			}

			#endregion

            #region Constructors and Serialization

            /// <summary>
            /// Creates an empty exercise with id -1, no analysis, new child objects and print
            /// settings, empty colors and attribute labels shown. Initialize can set the id
            /// afterwards.
            /// </summary>
            public CAcbcExercise()
            {
                QstOffset = 0;
                Name = "";
                m_lExerciseId = -1;

                Analysis = null;

                AttributeListManager = new CAttributeListManager();
                DesignParams = new CAcbcDesignParams();

                ByoTemplate = new CAcbcByoTemplate();
                ScreenerTemplate = new CAcbcScreenerTemplate();
                MustHaveTemplate = new CAcbcMustHaveTemplate();
                UnacceptableTemplate = new CAcbcUnacceptableTemplate();
                TournamentTemplate = new CAcbcTournamentTemplate();
                CalibrationTemplate = new CAcbcCalibrationTemplate();
                TestDesignSettings = new CAcbcTestDesignSettings();

                AltColor1 = "";
                AltColor2 = "";

                ShowAttLabels = true;

                // printing options
                ExercisePS = new CPrintSettings();
                AttributesLevelsPS = new CPrintSettings();
                PricingPS = new CPrintSettings();
                ProhibitionsPS = new CPrintSettings();
                DesignSettingsPS = new CPrintSettings();
                MergedRowManager = new CMergedRowManager();
                AltSpecDesignsPS = new CPrintSettings();
                MergedRowPS = new CPrintSettings();
            }

            /// <summary>
            /// Serialization constructor.
            /// </summary>
            /// <param name="info">Serialization info.</param>
            /// <param name="context">Streaming context.</param>
            public CAcbcExercise(SerializationInfo info, StreamingContext context)
            {
                // The keys read here must match those written in GetObjectData. Unlike the study
                // file readers, this path also restores QstOffset.
                QstOffset = info.GetInt32("QstOffset");
                Name = info.GetString("Name");
                m_lExerciseId = info.GetInt32("m_lExerciseId");
                Analysis = (CAcbcExerciseAna)info.GetValue("Analysis",
                  typeof(CAcbcExerciseAna));
                AttributeListManager = (CAttributeListManager)info.GetValue("AttributeListManager",
                  typeof(CAttributeListManager));
                DesignParams = (CAcbcDesignParams)info.GetValue("DesignParams",
                  typeof(CAcbcDesignParams));
                ByoTemplate = (CAcbcByoTemplate)info.GetValue("ByoTemplate",
                  typeof(CAcbcByoTemplate));
                ScreenerTemplate = (CAcbcScreenerTemplate)info.GetValue("ScreenerTemplate",
                  typeof(CAcbcScreenerTemplate));
                MustHaveTemplate = (CAcbcMustHaveTemplate)info.GetValue("MustHaveTemplate",
                  typeof(CAcbcMustHaveTemplate));
                UnacceptableTemplate = (CAcbcUnacceptableTemplate)info.GetValue("UnacceptableTemplate",
                  typeof(CAcbcUnacceptableTemplate));
                TournamentTemplate = (CAcbcTournamentTemplate)info.GetValue("TournamentTemplate",
                  typeof(CAcbcTournamentTemplate));
                CalibrationTemplate = (CAcbcCalibrationTemplate)info.GetValue("CalibrationTemplate",
                  typeof(CAcbcCalibrationTemplate));
                TestDesignSettings = (CAcbcTestDesignSettings)info.GetValue("TestDesignSettings",
                  typeof(CAcbcTestDesignSettings));
                AltColor1 = info.GetString("AltColor1");
                AltColor2 = info.GetString("AltColor2");
                ShowAttLabels = info.GetBoolean("ShowAttLabels");
                ExercisePS = (CPrintSettings)info.GetValue("ExercisePS",
                  typeof(CPrintSettings));
                AttributesLevelsPS = (CPrintSettings)info.GetValue("AttributesLevelsPS",
                  typeof(CPrintSettings));
                PricingPS = (CPrintSettings)info.GetValue("PricingPS",
                  typeof(CPrintSettings));
                ProhibitionsPS = (CPrintSettings)info.GetValue("ProhibitionsPS",
                  typeof(CPrintSettings));
                DesignSettingsPS = (CPrintSettings)info.GetValue("DesignSettingsPS",
                  typeof(CPrintSettings));
                MergedRowManager = (CMergedRowManager)info.GetValue("MergedRowManager",
                    typeof(CMergedRowManager));
                AltSpecDesignsPS = (CPrintSettings)info.GetValue("AltSpecDesignsPS",
                  typeof(CPrintSettings));
                MergedRowPS = (CPrintSettings)info.GetValue("MergedRowPS",
                  typeof(CPrintSettings));
            }

            /// <summary>
            /// Calls to this method take effect only in builds that define DEBUG.
            /// </summary>
            [System.Diagnostics.Conditional("DEBUG")]
            private void ObjectInvariant()
            {
            }

            /// <summary>
            /// Writes every member under a fixed key for binary serialization, and Analysis may be
            /// null. The serialization constructor reads back the same keys.
            /// </summary>
            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("QstOffset", QstOffset);
                info.AddValue("Name", Name);
                info.AddValue("m_lExerciseId", m_lExerciseId);
                info.AddValue("Analysis", Analysis);
                info.AddValue("AttributeListManager", AttributeListManager);
                info.AddValue("DesignParams", DesignParams);
                info.AddValue("ByoTemplate", ByoTemplate);
                info.AddValue("ScreenerTemplate", ScreenerTemplate);
                info.AddValue("MustHaveTemplate", MustHaveTemplate);
                info.AddValue("UnacceptableTemplate", UnacceptableTemplate);
                info.AddValue("TournamentTemplate", TournamentTemplate);
                info.AddValue("CalibrationTemplate", CalibrationTemplate);
                info.AddValue("TestDesignSettings", TestDesignSettings);
                info.AddValue("AltColor1", AltColor1);
                info.AddValue("AltColor2", AltColor2);
                info.AddValue("ShowAttLabels", ShowAttLabels);
                info.AddValue("ExercisePS", ExercisePS);
                info.AddValue("AttributesLevelsPS", AttributesLevelsPS);
                info.AddValue("PricingPS", PricingPS);
                info.AddValue("ProhibitionsPS", ProhibitionsPS);
                info.AddValue("DesignSettingsPS", DesignSettingsPS);
                info.AddValue("MergedRowManager", MergedRowManager);
                info.AddValue("AltSpecDesignsPS", AltSpecDesignsPS);
                info.AddValue("MergedRowPS", MergedRowPS);
            }

            #endregion
		}
}
