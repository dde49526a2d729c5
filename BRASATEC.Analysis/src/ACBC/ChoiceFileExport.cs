/*
 * Writes respondents' choice data to a plain text estimation file and a companion .att file that
 * labels and codes its columns. Create opens the data file and stores the attribute setup, then
 * AddRespondent is called once per respondent: it writes a header line and then one answer block
 * per expanded task, with BYO, screener and standard tasks each turned into choice sets by their
 * own writer, plus missing-level tasks for respondents without usable BYO data. Every concept row
 * has the same columns: one per attribute that is not manual-dummy coded, an optional none column,
 * then one boundary-threshold column per attribute that RequiresExtraBYOParameter accepts.
 * AddRespondent also widens the summed attribute's observed range and the running counters, so
 * WriteAttributeFile and GetReport belong after the last respondent, and Close or Dispose releases
 * the writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRASATEC;
using BRASATEC.Data.Conjoint;



namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// Holds one export session: the open data writer, the settings given to Create, and the
    /// counters and summed-attribute range that grow with each AddRespondent call.
    /// </summary>
    public class ChoiceFileExport : IDisposable
    {
        /// <summary>
        /// Private by default, so an instance can only be built through Create, which sets the
        /// writer and every setting.
        /// </summary>
        ChoiceFileExport()
        { }

        /// <summary>
        /// Closes the writer if neither Close nor Dispose ran; any error while closing is swallowed
        /// so it cannot escape the finalizer.
        /// </summary>
        ~ChoiceFileExport()
        {
            try
            {
                Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// iSummedAttribute is a zero-based attribute index, or -1 when no attribute carries a
        /// summed value. omissions is indexed by attribute, so it needs an entry for every
        /// attribute index that RequiresExtraBYOParameter is asked about.
        /// </summary>
        static public ChoiceFileExport Create(string strFile, IAttributeInfo attinfo, IEnumerable<OmittedLevelOption> omissions, int iSummedAttribute, double dSummedAttributeRescaleFactor, IEnumerable<int> byoexcludedattributes, double dBYOLevelTaskWeight, bool bScreenerTasksPresent)
        {
            ChoiceFileExport efCBC = new ChoiceFileExport();
            efCBC.strFile = strFile.Copy();
            // The data file is overwritten rather than appended, and ASCII encoding replaces any
            // non-ASCII character, such as one in a respondent ID, with a question mark.
            efCBC.writer = new StreamWriter(strFile, false, Encoding.ASCII);
            efCBC.AttributeInfo = attinfo;
            // ToList copies both sequences, so later changes to the caller's collections do not
            // change this export.
            efCBC.lstOmissions = omissions.ToList();
            efCBC.iSummedAttribute = iSummedAttribute;
            efCBC.dSummedAttributeRescaleFactor = dSummedAttributeRescaleFactor;
            efCBC.lstBYOExcludedAtts = byoexcludedattributes.ToList();
            efCBC.dBYOLevelTaskWeight = dBYOLevelTaskWeight;
            // The none column is in every row of the file or in none, so this value holds for
            // every respondent; screener tasks without it are written against an all-zero none row.
            efCBC.bScreenerParameter = bScreenerTasksPresent;            
            
            return efCBC;
        }

        // Returns false if there was a problem
        public bool AddRespondent(Respondent resp, ref string strResults)
        {
            // Returns true and leaves strResults untouched on success; on any failure strResults
            // gets a message and the method returns false instead of throwing.
            try
            {
                // The flag stays set once any respondent has a non-integer ID, so from then on
                // every respondent written gets a sequence number instead of its own ID.
                bAlphaNumericIDs |= resp.ID.IsInteger() == false;

                // This count goes into the header and must equal the number of answer blocks
                // written below, so ComputeNumExpandedTasks and the task writers have to apply the
                // same eligibility rules.
                int iNumExpandedTasks = ComputeNumExpandedTasks(resp);
                if (iNumExpandedTasks > 0)
                {
                    // The parameter count equals the number of columns in every concept row: for
                    // example three attributes, none manual-dummy coded, one of them needing a
                    // boundary parameter, with screener tasks present give 3 + 1 + 1 = 5.
                    int iNumParams = 0;
                    for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                    {
                        if (AttributeInfo.GetAttributeCodingMethod(a) != BRASATEC.Data.Conjoint.AttributeCodingMethod.ManualDummy)
                            iNumParams++;

                        if (RequiresExtraBYOParameter(a))
                            iNumParams++;
                    }
                    if (bScreenerParameter)
                        iNumParams++; // For none param

                    string strID = resp.ID;
                    if (bAlphaNumericIDs)
                    {
                        // The replacement number is one more than the respondents already written,
                        // so the third respondent written becomes 3 regardless of its real ID.
                        strID = (iRespondentsWritten + 1).ToString();
                    }

                    // Write respondent header
                    writer.WriteLine("{0} {1} {2} {3} {4}",
                        strID,  // respondent ID
                        0, // previous comp alt
                        iNumParams, // number of parameters for estimation
                        iNumExpandedTasks, // number of tasks
                        0); // UNUSED

                    // Write the tasks
                    foreach (Task task in resp.Tasks)
                    {
                        // Tasks are written in the respondent's own order, each type by its own
                        // writer; the summed attribute's rescaled range is widened first so
                        // WriteAttributeFile can later code its two end points.
                        switch (task.Type)
                        {
                            case TaskType.BYO:
                                if (iSummedAttribute != -1)
                                {
                                    // A BYO task has a single concept, so only concept 0
                                    // contributes to the summed attribute's range.
                                    dSummedAttributeMin = Math.Min(dSummedAttributeMin, task[0, iSummedAttribute] * dSummedAttributeRescaleFactor);
                                    dSummedAttributeMax = Math.Max(dSummedAttributeMax, task[0, iSummedAttribute] * dSummedAttributeRescaleFactor);
                                }
                                WriteBYOTask(resp, task);
                                break;
                            case TaskType.Screener:
                                if (iSummedAttribute != -1)
                                {
                                    for (int i = 0; i < task.NumConcepts; i++)
                                    {
                                        dSummedAttributeMin = Math.Min(dSummedAttributeMin, task[i, iSummedAttribute] * dSummedAttributeRescaleFactor);
                                        dSummedAttributeMax = Math.Max(dSummedAttributeMax, task[i, iSummedAttribute] * dSummedAttributeRescaleFactor);
                                    }
                                }
                                WriteScreenerTask(resp, task);
                                break;
                            case TaskType.Standard:
                                if (iSummedAttribute != -1)
                                {
                                    for (int i = 0; i < task.NumConcepts; i++)
                                    {
                                        dSummedAttributeMin = Math.Min(dSummedAttributeMin, task[i, iSummedAttribute] * dSummedAttributeRescaleFactor);
                                        dSummedAttributeMax = Math.Max(dSummedAttributeMax, task[i, iSummedAttribute] * dSummedAttributeRescaleFactor);
                                    }
                                }
                                WriteStandardTask(resp, task);
                                break;
                            default:
                                // This exception is caught below, so its message becomes
                                // strResults and the method returns false.
                                throw new Exception("Unknown task type");
                        }
                    }

                    // Calculate the number of attributes (excluding the summed attribute)
                    int iNumRealAttributes = AttributeInfo.AttributeCount;
                    // This uses the same attribute count as the missing-level test in
                    // ComputeNumExpandedTasks, so missing-level tasks are written exactly when
                    // they were counted in the header.
                    if (iSummedAttribute != -1) // Was summed attribute.  Decrement the number of attributes
                        iNumRealAttributes--;

                    // Write all missing-level tasks if:
                    //   1) The respondent has no BYO exercise (they may have gone straight to ACBC tasks)
                    //   2) All attributes were excluded from BYO
                    if (resp.Tasks.Count(t => t.Type == TaskType.BYO) == 0
                        || lstBYOExcludedAtts.Count == iNumRealAttributes)
                        WriteMissingLevelTasks(resp);


                    // The counters change only after every block of the respondent has been
                    // written, and GetReport and the ID numbering above both read them.
                    iExpandedTasksWritten += iNumExpandedTasks;
                    iRespondentsWritten++;
                }
                else
                {
                    // Nothing is written for a respondent with no expanded tasks, so no empty
                    // header reaches the file and the counters stay unchanged.
                    strResults = string.Format("Respondent {0} was skipped because there were no eligible tasks for estimation.", resp.ID);
                    return false;
                }
            }
            catch (IndexOutOfRangeException)
            {
                // A level index beyond the arrays for its attribute lands here, as can any other
                // out-of-range index raised while writing.
                strResults = "A level was encountered in the respondent which does not exist.  The attributes may have been changed after data was collected.";
                return false;
            }
            catch (Exception excp)
            {
                strResults = excp.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the .att file, whose two sections must list entries in the same order as the data
        /// columns: attributes, then the none threshold, then each boundary threshold. It uses the
        /// summed range collected by AddRespondent, so it belongs after the last respondent.
        /// </summary>
        public void WriteAttributeFile()
        {
            // The attribute file sits next to the data file with the same name and a .att
            // extension, overwriting any existing one.
            string strFileATT = Path.ChangeExtension(strFile, ".att");
            using (StreamWriter sw = new StreamWriter(strFileATT, false, Encoding.UTF8))
            {
                // Main effects/summed pricing/none
                for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                {
                    // Each ordinary attribute lists its level labels, each followed by a blank
                    // line, and one more blank line closes the attribute.
                    if (a != iSummedAttribute)
                    {
                        for (int lvl = 0; lvl < AttributeInfo.GetAttributeLevelCount(a); lvl++)
                        {
                            string strLabel = AttributeInfo.GetAttributeLevelLabel(a, lvl);
                            // Carriage returns are dropped and line feeds and percent signs become
                            // underscores, so each label stays on one line of the file.
                            strLabel = strLabel.Replace("\r", "");
                            strLabel = strLabel.Replace("\n", "_");
                            strLabel = strLabel.Replace("%", "_");

                            // A blank label is written as a single colon, so the entry keeps a
                            // visible line.
                            if (string.IsNullOrWhiteSpace(strLabel))
                                sw.WriteLine(":");
                            else
                                sw.WriteLine(strLabel);
                            sw.WriteLine();
                        }
                        sw.WriteLine();
                    }
                    else
                    {
                        // The summed attribute is listed like an attribute with two levels, both
                        // named Summed Price, matching the two end points written in the coding
                        // section.
                        sw.WriteLine("Summed Price");
                        sw.WriteLine();
                        sw.WriteLine("Summed Price");
                        sw.WriteLine();
                        sw.WriteLine();

                    }
                }

                // The none threshold gets the same two-entry layout as the summed attribute, in
                // the position of the none column.
                if (bScreenerParameter)
                {
                    sw.WriteLine("None Threshold");
                    sw.WriteLine();
                    sw.WriteLine("None Threshold");
                    sw.WriteLine();
                    sw.WriteLine();
                }

                for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                {
                    if (RequiresExtraBYOParameter(a))
                    {
                        // Attribute numbers in these labels are one-based, so attribute index 2
                        // appears as Attribute 3.
                        string strAtt = string.Format("Boundary Threshold, Attribute {0}", a + 1);

                        sw.WriteLine(strAtt);
                        sw.WriteLine();
                        sw.WriteLine(strAtt);
                        sw.WriteLine();
                        sw.WriteLine();
                    }
                }

                // Compute the number of attribute types
                int iAttribTypes = AttributeInfo.AttributeCount;
                // The type count matches the label blocks above: with four attributes, a screener
                // parameter and two boundary attributes it is 4 + 1 + 2 = 7.
                if (bScreenerParameter)
                    iAttribTypes++;
                for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                {
                    if (RequiresExtraBYOParameter(a))
                        iAttribTypes++;
                }

                // The marker line separates the label section from the coding section that
                // follows.
                sw.WriteLine("/@");
                sw.WriteLine("{0}", iAttribTypes);
                // HB wants the design codes here
                for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                {
                    string strAtt = AttributeInfo.GetAttributeLabel(a);
                    strAtt = strAtt.Replace("\r", "");
                    strAtt = strAtt.Replace("\n", "_");
                    strAtt = strAtt.Replace("%", "_");
                    if (string.IsNullOrWhiteSpace(strAtt))
                        strAtt = ":";

                    if (a != iSummedAttribute)
                    {
                        // Each ordinary attribute gives its level count and label, then the value
                        // of each level on one line.
                        sw.WriteLine("{0}  {1}", AttributeInfo.GetAttributeLevelCount(a), strAtt);
                        for (int lvl = 0; lvl < AttributeInfo.GetAttributeLevelCount(a); lvl++)
                            sw.Write(" {0}", AttributeInfo.GetAttributeLevelValue(a, lvl, false));
                        sw.WriteLine();
                    }
                    else
                    {
                        // The summed attribute is coded with two points, the lowest and highest
                        // rescaled values seen; if no respondent supplied one, the initial
                        // Int32.MaxValue and Int32.MinValue are written.
                        sw.WriteLine("2  {0}", strAtt);
                        sw.WriteLine(" {0} {1}", dSummedAttributeMin, dSummedAttributeMax);
                    }
                }

                if (bScreenerParameter)
                {
                    // The none and boundary entries are always coded with the two points 0 and 1,
                    // the only values their data columns take.
                    sw.WriteLine("2  None Threshold");
                    sw.WriteLine(" 0 1");
                }

                // Extra BYO attribute coding
                for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                {
                    if (RequiresExtraBYOParameter(a))
                    {
                        sw.WriteLine("2  Boundary Threshold, Attribute {0}", a + 1);
                        sw.WriteLine(" 0 1");
                    }
                }
            }
        }

        // Returns false if there was a problem
        public bool GetReport(ref int iNumRespondentsBuilt, ref int iTotalTasks, ref string strResults)
        {
            // The guidance lines are appended to whatever strResults already holds, while each
            // failure message below replaces the text entirely.
            try
            {
                iNumRespondentsBuilt = iRespondentsWritten;
                iTotalTasks = iExpandedTasksWritten;

                // Attribute numbers in the report are one-based, matching the labels written to
                // the attribute file.
                if (iSummedAttribute != -1)
                    strResults += string.Format("Attribute {0} '{1}' should be set as 'User Specified' within CBC/HB or Latent Class.\n", iSummedAttribute + 1, AttributeInfo.GetAttributeLabel(iSummedAttribute));

                if (bScreenerParameter)
                    strResults += string.Format("Attribute {0} 'None Threshold' should be set as 'User Specified' within CBC/HB or Latent Class.\n", AttributeInfo.AttributeCount + 1);

                // Boundary attributes are numbered after the real attributes and the none
                // threshold: with five attributes and a screener parameter the first boundary
                // threshold is attribute 7.
                int iCurrAtt = AttributeInfo.AttributeCount + 1;
                if (bScreenerParameter)
                    iCurrAtt++;
                for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                {
                    if (RequiresExtraBYOParameter(a))
                        strResults += string.Format("Attribute {0} 'Boundary Threshold, Attribute {1}' should be set as 'User Specified' within CBC/HB or Latent Class.\n", iCurrAtt++, a + 1);
                }

                // Success needs at least one respondent and one expanded task; with no respondents
                // the message blames filters or a corrupt file.
                if (iRespondentsWritten > 0 && iExpandedTasksWritten > 0)
                    strResults += string.Format("\nThe file '{0}' was exported successfully with {1} respondents.\n", strFile, iRespondentsWritten);
                else if (iRespondentsWritten == 0)
                    strResults = "There were no qualified respondents.  The data file may be corrupt, or all respondents were disqualified using respondent filters.";
                else if (iExpandedTasksWritten == 0)
                    strResults = "There were no tasks written for any of the respondents.  The data file may be corrupt, or all tasks were excluded using task filters.";

            }
            catch (Exception excp)
            {
                strResults = excp.Message;
                return false;
            }
            return true;
        }

        public void Close()
        {
            // Nulling the writer makes repeated calls from Close, Dispose and the finalizer
            // harmless.
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }

        int ComputeNumExpandedTasks(Respondent resp)
        {
            // Counts the answer blocks the task writers will produce for this respondent,
            // mirroring their rules case by case.
            int iNumTasks = 0;
            for (int iCurrTask = 0; iCurrTask < resp.TaskCount; iCurrTask++)
            {
                switch (resp.Tasks[iCurrTask].Type)
                {
                    case TaskType.BYO:
                        for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                        {   // Continue if the attribute was not manual dummy coded and if not the summed attribute and not excluded from BYO and ... 
                            // An eligible BYO attribute yields one block, or its level count plus
                            // one when it needs a boundary parameter: with four levels that is one
                            // choice among included levels plus four threshold blocks, five in
                            // all. A chosen level of 0 in concept 0 produces nothing.
                            if (AttributeInfo.GetAttributeCodingMethod(a) != AttributeCodingMethod.ManualDummy
                                && a != iSummedAttribute
                                && lstBYOExcludedAtts.Contains(a) == false
                                && MissingAllLevels(resp.IncludedLevels, a) == false
                                && resp.Tasks[iCurrTask][0, a] != 0)
                                if (RequiresExtraBYOParameter(a))
                                    iNumTasks += AttributeInfo.GetAttributeLevelCount(a) + 1;
                                else
                                    iNumTasks++;
                        }
                        break;
                    case TaskType.Screener:
                        // Each screener concept becomes its own two-row block against the none
                        // row.
                        iNumTasks += resp.Tasks[iCurrTask].NumConcepts;
                        break;
                    case TaskType.Standard:
                        // Every standard task counts once, because WriteStandardTask writes a block
                        // even when no concept was chosen.
                        iNumTasks++;
                        break;
                    default:
                        throw new Exception("Unknown task type");
                }
            }

            // Count number of expanded levels regardless of tasks, if there was no BYO task or all attributes were excluded from BYO.
            // If there was no BYO exercise, all levels were estimated with missing-level tasks.
            // If there was BYO, missing-level tasks were only generated for levels that were excluded.
            if (resp.Tasks.Count(t => t.Type == TaskType.BYO) == 0
                || lstBYOExcludedAtts.Count == AttributeInfo.AttributeCount - (iSummedAttribute != -1 ? 1 : 0))
            {
                // Missing-level tasks add one block per level of each attribute that needs a
                // boundary parameter, is not the summed attribute and has some included level;
                // BYO-excluded attributes still count here.
                for (int a = 0; a < AttributeInfo.AttributeCount; a++)
                {   // Continue if the attribute was not manual dummy coded and if not the summed attribute and ... 
                    if (AttributeInfo.GetAttributeCodingMethod(a) != AttributeCodingMethod.ManualDummy
                        && a != iSummedAttribute
                        && MissingAllLevels(resp.IncludedLevels, a) == false)
                        if (RequiresExtraBYOParameter(a))
                            iNumTasks += AttributeInfo.GetAttributeLevelCount(a);
                }
            }

            return iNumTasks;
        }

        bool MissingAllLevels(bool[] abIncludedLevels, int att)
        {
            // Compute the first level index
            int iFirstLvl = 0;
            // IncludedLevels is one flat array over all attributes, so the attribute's first flag
            // sits after the level counts of the attributes before it; coding methods not listed
            // add nothing to the offset.
            for (int i = 0; i < att; i++)
            {
                switch (AttributeInfo.GetAttributeCodingMethod(i))
                {
                    case AttributeCodingMethod.PartWorth:
                    case AttributeCodingMethod.Dummy:
                    case AttributeCodingMethod.Linear:
                    case AttributeCodingMethod.LogLinear:
                    case AttributeCodingMethod.Piecewise:
                    case AttributeCodingMethod.Quadratic:
                    case AttributeCodingMethod.User:
                    case AttributeCodingMethod.ManualDummy:
                        iFirstLvl += AttributeInfo.GetAttributeLevelCount(i);
                        break;
                }
            }

            // Manual-dummy attributes are always reported as missing, so every caller treats them
            // as absent.
            if (AttributeInfo.GetAttributeCodingMethod(att) == AttributeCodingMethod.ManualDummy)
                return true;

            // Returns false at the first included level; an attribute with no included level
            // returns true.
            for (int i = 0; i < AttributeInfo.GetAttributeLevelCount(att); i++)
                if (abIncludedLevels[iFirstLvl + i])
                    return false;

            return true;
        }

        bool RequiresExtraBYOParameter(int att)
        {
            // True only for an attribute that is not manual-dummy coded, ranks ascending levels as
            // more desirable, and has its worst levels omitted; these attributes get an extra
            // boundary column and threshold blocks.
            if (AttributeInfo.GetAttributeCodingMethod(att) != AttributeCodingMethod.ManualDummy
                && AttributeInfo.GetAttributeRankOrder(att) == AttributeRankOrder.AscendingLevelIsMoreDesirable
                && lstOmissions[att] == OmittedLevelOption.WorstLevelsOmitted)
                return true;
            return false;
        }

        void GetBYOIncludedLevels(bool[] abIncludedLevels, int att, ref List<double> lstIncluded, ref List<double> lstExcluded)
        {
            // Compute the first level index
            int iFirstLvl = 0;
            // Unlike MissingAllLevels, the offset here adds the level counts of every earlier
            // attribute whatever its coding method.
            for (int i = 0; i < att; i++)
                iFirstLvl += AttributeInfo.GetAttributeLevelCount(i);

            lstIncluded.Clear();
            lstExcluded.Clear();
            // Splits zero-based level indices by their flags: three levels flagged true, false,
            // true give included 0 and 2 and excluded 1.
            for (int i = 0; i < AttributeInfo.GetAttributeLevelCount(att); i++)
                if (abIncludedLevels[iFirstLvl++])
                    lstIncluded.Add(i);
                else
                    lstExcluded.Add(i);
        }

        void WriteBYOTask(Respondent resp, Task task)
        {
            List<double> lstIncluded = new List<double>();
            List<double> lstExcluded = new List<double>();
            // When present, this holds, per attribute and zero-based level, the amount each level
            // adds to the summed attribute's value.
            double[][] dSummedAttPartWorths = resp.IncrementalLevelValues;

            int originalAttributeCount = AttributeInfo.AttributeCount;

            // Entries start true and are cleared for the summed attribute, manual-dummy
            // attributes, attributes with no included level and attributes excluded from BYO,
            // leaving those that get BYO blocks.
            bool[] abValidReverseBYOAttributes = new bool[originalAttributeCount];
            abValidReverseBYOAttributes.Initialize(true);

            if (iSummedAttribute != -1)
                abValidReverseBYOAttributes[iSummedAttribute] = false;

            for (int a = 0; a < originalAttributeCount; a++)
                if (AttributeInfo.GetAttributeCodingMethod(a) == AttributeCodingMethod.ManualDummy)
                    abValidReverseBYOAttributes[a] = false;

            for (int a = 0; a < originalAttributeCount; a++)
                if (MissingAllLevels(resp.IncludedLevels, a))
                    abValidReverseBYOAttributes[a] = false;

            for (int a = 0; a < lstBYOExcludedAtts.Count; a++)
                abValidReverseBYOAttributes[lstBYOExcludedAtts[a]] = false;

            for (int a = 0; a < originalAttributeCount; a++)
            {
                // A chosen level of 0 means no level was given for this attribute, so it writes
                // nothing, matching ComputeNumExpandedTasks.
                if (abValidReverseBYOAttributes[a] && task[0, a] != 0)
                {
                    double dFixedValue = 0;
                    // The fixed part is the BYO summed value minus what the chosen level added: a
                    // value of 100 with chosen level 3, whose increment is 20, gives 80.
                    // Subtracting 0.9 before Convert.ToInt32 rounds 3 to index 2.
                    if (iSummedAttribute >= 0)
                        dFixedValue = task[0, iSummedAttribute] - (dSummedAttPartWorths != null ? dSummedAttPartWorths[a][Convert.ToInt32(task[0, a] - 0.9)] : 0);

                    if (RequiresExtraBYOParameter(a))
                    {
                        // The first block is a choice among the included levels only, each row
                        // showing one level of this attribute and the summed value that level
                        // would produce.
                        GetBYOIncludedLevels(resp.IncludedLevels, a, ref lstIncluded, ref lstExcluded);
                        writer.WriteLine("{0} 1", lstIncluded.Count); // indicates weight for task and the number of tasks below
                        int iPickedIndex = 0;

                        // Adding 1.1 and rounding turns a zero-based index into a one-based level,
                        // so index 0 is written as level 1.
                        for (int i = 0; i < lstIncluded.Count; i++)
                        {
                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                                {
                                    if (j == a)
                                        writer.Write(" {0}", Convert.ToInt32(lstIncluded[i] + 1.1));
                                    else if (j == iSummedAttribute)
                                    {
                                        // Each row's summed value is the fixed part plus this
                                        // level's increment, then rescaled: with fixed part 80 and
                                        // increment 5 the row shows 85 times the rescale factor.
                                        double dNewFixedValue = dFixedValue;
                                        if (dSummedAttPartWorths != null)
                                            dNewFixedValue += dSummedAttPartWorths[a][Convert.ToInt32(lstIncluded[i] + 0.1)];
                                        dNewFixedValue *= dSummedAttributeRescaleFactor;
                                        writer.Write(" {0}", dNewFixedValue);
                                    }
                                    else
                                        writer.Write(" 0");
                                }
                            }

                            // We pad zero for the none attribute
                            if (bScreenerParameter)
                                writer.Write(" 0");

                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(j))
                                    writer.Write(" 0");
                            }

                            writer.WriteLine();
                            // The answer is the one-based position of the chosen level among
                            // included levels, and stays 0 if the chosen level is not among them.
                            if (lstIncluded[i] + 1 == task[0, a])
                                iPickedIndex = i + 1;
                        }

                        writer.WriteLine("{0} 99", iPickedIndex); // indicates unpicked task and weight

                        // Each excluded level gets a two-row block: a threshold row with only this
                        // attribute's boundary column set, then a row with that level and its
                        // summed value. The answer 1 means the threshold row wins.
                        for (int i = 0; i < lstExcluded.Count; i++)
                        {
                            writer.WriteLine("2 1"); // indicates weight for task and the number of tasks below
                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                                    writer.Write(" 0");
                            }
                            if (bScreenerParameter)
                                writer.Write(" 0"); // for none parameter

                            // Only this attribute's boundary column is 1 in the threshold row;
                            // other boundary columns stay 0 so each threshold is tied to one
                            // attribute.
                            for (int b = 0; b < originalAttributeCount; b++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(b) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(b))
                                {
                                    if (b == a)
                                        writer.Write(" 1");
                                    else
                                        writer.Write(" 0");
                                }
                            }
                            writer.WriteLine();

                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                                {
                                    if (j == a)
                                        writer.Write(" {0}", Convert.ToInt32(lstExcluded[i] + 1.1));
                                    else if (j == iSummedAttribute)
                                    {
                                        double dNewFixedValue = dFixedValue;
                                        if (dSummedAttPartWorths != null)
                                            dNewFixedValue += dSummedAttPartWorths[a][Convert.ToInt32(lstExcluded[i] + 0.1)];
                                        dNewFixedValue *= dSummedAttributeRescaleFactor;
                                        writer.Write(" {0}", dNewFixedValue);
                                    }
                                    else
                                        writer.Write(" 0");
                                }
                            }
                            // We pad zero for the none attribute
                            if (bScreenerParameter)
                                writer.Write(" 0");

                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(j))
                                    writer.Write(" 0");
                            }
                            writer.WriteLine();
                            writer.WriteLine("1 99"); // indicates unpicked task and weight
                        }

                        // Included levels get the same two-row block, but the answer 2 means the
                        // level row beats the threshold, so the threshold falls between included
                        // and excluded levels.
                        for (int i = 0; i < lstIncluded.Count; i++)
                        {
                            writer.WriteLine("2 1"); // indicates weight for task and the number of tasks below
                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                                    writer.Write(" 0");
                            }
                            if (bScreenerParameter)
                                writer.Write(" 0"); // for none parameter

                            for (int b = 0; b < originalAttributeCount; b++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(b) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(b))
                                {
                                    if (b == a)
                                        writer.Write(" 1");
                                    else
                                        writer.Write(" 0");
                                }
                            }

                            writer.WriteLine();

                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                                {
                                    if (j == a)
                                        writer.Write(" {0}", Convert.ToInt32(lstIncluded[i] + 1.1));
                                    else if (j == iSummedAttribute)
                                    {
                                        double dNewFixedValue = dFixedValue;
                                        if (dSummedAttPartWorths != null)
                                            dNewFixedValue += dSummedAttPartWorths[a][Convert.ToInt32(lstIncluded[i] + 0.1)];
                                        dNewFixedValue *= dSummedAttributeRescaleFactor;
                                        writer.Write(" {0}", dNewFixedValue);
                                    }
                                    else
                                        writer.Write(" 0");
                                }
                            }
                            // We pad zero for the none attribute
                            if (bScreenerParameter)
                                writer.Write(" 0");

                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(j))
                                    writer.Write(" 0");
                            }
                            writer.WriteLine();
                            writer.WriteLine("2 99"); // indicates unpicked task and weight
                        }
                    }
                    else
                    {
                        // Attributes without a boundary parameter get only the choice among
                        // included levels.
                        GetBYOIncludedLevels(resp.IncludedLevels, a, ref lstIncluded, ref lstExcluded);

                        writer.WriteLine("{0} 1", lstIncluded.Count);
                        int iPickedIndex = 0;

                        for (int i = 0; i < lstIncluded.Count; i++)
                        {
                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                                {
                                    if (j == a)
                                        writer.Write(" {0}", Convert.ToInt32(lstIncluded[i] + 1.1));
                                    else if (j == iSummedAttribute)
                                    {
                                        double dNewFixedValue = dFixedValue;
                                        if (dSummedAttPartWorths != null)
                                            dNewFixedValue += dSummedAttPartWorths[a][Convert.ToInt32(lstIncluded[i] + 0.1)];
                                        dNewFixedValue *= dSummedAttributeRescaleFactor;
                                        writer.Write(" {0}", dNewFixedValue);
                                    }
                                    else
                                        writer.Write(" 0");
                                }
                            }

                            // We pad zero for the none attribute
                            if (bScreenerParameter)
                                writer.Write(" 0");

                            for (int j = 0; j < originalAttributeCount; j++)
                            {
                                if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(j))
                                    writer.Write(" 0");
                            }

                            writer.WriteLine();
                            if (lstIncluded[i] + 1 == task[0, a])
                                iPickedIndex = i + 1;
                        }
                        // The block is answered with the one-based position of the chosen level, 0
                        // when it was not among the included levels.
                        writer.WriteLine("{0} 99", iPickedIndex); // indicates unpicked task and weight
                    }
                }
            }
        }

        void WriteScreenerTask(Respondent resp, Task task)
        {
            int originalAttributeCount = AttributeInfo.AttributeCount;
            // Write the concepts
            for (int i = 0; i < task.NumConcepts; i++)
            {
                // Each concept becomes its own two-row block: the concept row, then a none row
                // whose only nonzero value is the none column when that column exists. A response
                // of 1 marks the concept row as chosen; any other response marks the none row.
                writer.WriteLine("2 1"); // indicates weight for task and the number of tasks below

                // Write the concept line
                for (int a = 0; a < originalAttributeCount; a++)
                    if (AttributeInfo.GetAttributeCodingMethod(a) != AttributeCodingMethod.ManualDummy)
                    {
                        if (a == iSummedAttribute)
                        {
                            // The summed attribute is written as its rescaled value rather than a
                            // level number.
                            writer.Write(" {0}", task[i, a] * dSummedAttributeRescaleFactor);
                        }
                        else
                            writer.Write(" {0}", Convert.ToInt32(task[i, a] + 0.1));
                    }

                // We pad zero for the none attribute
                if (bScreenerParameter)
                    writer.Write(" 0");

                // The boundary columns are always 0 in task concepts, since only threshold rows
                // set them.
                for (int a = 0; a < originalAttributeCount; a++)
                    if (RequiresExtraBYOParameter(a))
                        writer.Write(" 0");

                writer.WriteLine();

                // Write the none line
                for (int a = 0; a < originalAttributeCount; a++)
                    if (AttributeInfo.GetAttributeCodingMethod(a) != AttributeCodingMethod.ManualDummy)
                        writer.Write(" 0");

                // The none attribute is set for the none line
                if (bScreenerParameter)
                    writer.Write(" 1");

                for (int a = 0; a < originalAttributeCount; a++)
                    if (RequiresExtraBYOParameter(a))
                        writer.Write(" 0");
                writer.WriteLine();

                // Picked concept in the task, 1=screened in (so not this concept), 2=screened out (so this concept)
                writer.WriteLine("{0} 99", task.Responses[i] == 1 ? 1 : 2); // indicates unpicked task and weight
            }
        }

        void WriteStandardTask(Respondent resp, Task task)
        {
            // Responses mark the chosen concept with 1; more than one such mark stops the
            // respondent, and the message reaches strResults.
            int iNumSelected = task.Responses.Where(r => r == 1).Count();

            if (iNumSelected > 1)
                throw new Exception("The task has more than one response.");

            // All concepts go into one block, so the block's row count is the task's concept
            // count.
            writer.WriteLine("{0} 1", task.NumConcepts); // indicates weight for task and the number of tasks below
            for (int i = 0; i < task.NumConcepts; i++)
            {
                for (int j = 0; j < AttributeInfo.AttributeCount; j++)
                {
                    if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                    {
                        if (j == iSummedAttribute)
                            writer.Write(" {0}", task[i, j] * dSummedAttributeRescaleFactor);
                        else
                            writer.Write(" {0}", Convert.ToInt32(task[i, j] + 0.1));
                    }
                }

                // We pad zero for the none attribute
                if (bScreenerParameter)
                    writer.Write(" 0");

                for (int j = 0; j < AttributeInfo.AttributeCount; j++)
                {
                    if (RequiresExtraBYOParameter(j))
                        writer.Write(" 0");
                }
                writer.WriteLine();
            }
            // The answer is the one-based position of the first concept whose response is 1.
            writer.WriteLine("{0} 99", task.Responses.IndexOf(r => r == 1) + 1); // indicates unpicked task and weight
        }

        void WriteMissingLevelTasks(Respondent resp)
        {
            // This routine provides a 'pass-through' weight for any level that didn't appear in BYO, which relies
            // on the common coefficients that are updated from the BYO effects
            List<double> lstIncluded = new List<double>();
            // Only attributes needing a boundary parameter get missing-level blocks; each level is
            // set against its threshold without any summed value, and BYO exclusions are not
            // consulted.
            List<double> lstExcluded = new List<double>();

            int originalAttributeCount = AttributeInfo.AttributeCount;
            // These flags drop the summed attribute, manual-dummy attributes and attributes with
            // no included level, as in WriteBYOTask.
            bool[] abValidMissingLevelAtts = new bool[originalAttributeCount];
            abValidMissingLevelAtts.Initialize(true);

            if (iSummedAttribute != -1)
                abValidMissingLevelAtts[iSummedAttribute] = false;

            for (int a = 0; a < originalAttributeCount; a++)
                if (AttributeInfo.GetAttributeCodingMethod(a) == AttributeCodingMethod.ManualDummy)
                    abValidMissingLevelAtts[a] = false;

            for (int a = 0; a < originalAttributeCount; a++)
                if (MissingAllLevels(resp.IncludedLevels, a))
                    abValidMissingLevelAtts[a] = false;

            for (int a = 0; a < originalAttributeCount; a++)
            {
                if (abValidMissingLevelAtts[a] && RequiresExtraBYOParameter(a))
                {
                    GetBYOIncludedLevels(resp.IncludedLevels, a, ref lstIncluded, ref lstExcluded);

                    // An excluded level loses to the threshold row, so its answer is 1.
                    for (int i = 0; i < lstExcluded.Count; i++)
                    {
                        writer.WriteLine("2 1"); // indicates weight for task and the number of tasks below
                        for (int j = 0; j < originalAttributeCount; j++)
                        {
                            if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                                writer.Write(" 0");
                        }
                        if (bScreenerParameter)
                            writer.Write(" 0"); // for none parameter

                        for (int b = 0; b < originalAttributeCount; b++)
                        {
                            if (AttributeInfo.GetAttributeCodingMethod(b) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(b))
                            {
                                if (b == a)
                                    writer.Write(" 1");
                                else
                                    writer.Write(" 0");
                            }
                        }
                        writer.WriteLine();

                        // The level row sets only this attribute's level; the summed column stays
                        // 0 here.
                        for (int j = 0; j < originalAttributeCount; j++)
                        {
                            if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                            {
                                if (j == a)
                                    writer.Write(" {0}", Convert.ToInt32(lstExcluded[i] + 1.1));
                                else
                                    writer.Write(" 0");
                            }
                        }
                        // We pad zero for the none attribute
                        if (bScreenerParameter)
                            writer.Write(" 0");

                        for (int j = 0; j < originalAttributeCount; j++)
                        {
                            if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(j))
                                writer.Write(" 0");
                        }
                        writer.WriteLine();
                        writer.WriteLine("1 99"); // indicates unpicked task and weight
                    }
                    // An included level beats the threshold row, so its answer is 2.
                    for (int i = 0; i < lstIncluded.Count; i++)
                    {
                        writer.WriteLine("2 1"); // indicates weight for task and the number of tasks below
                        for (int j = 0; j < originalAttributeCount; j++)
                        {
                            if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                                writer.Write(" 0");
                        }
                        if (bScreenerParameter)
                            writer.Write(" 0"); // for none parameter

                        for (int b = 0; b < originalAttributeCount; b++)
                        {
                            if (AttributeInfo.GetAttributeCodingMethod(b) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(b))
                            {
                                if (b == a)
                                    writer.Write(" 1");
                                else
                                    writer.Write(" 0");
                            }
                        }

                        writer.WriteLine();

                        for (int j = 0; j < originalAttributeCount; j++)
                        {
                            if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy)
                            {
                                if (j == a)
                                    writer.Write(" {0}", Convert.ToInt32(lstIncluded[i] + 1.1));
                                else
                                    writer.Write(" 0");
                            }
                        }
                        // We pad zero for the none attribute
                        if (bScreenerParameter)
                            writer.Write(" 0");

                        for (int j = 0; j < originalAttributeCount; j++)
                        {
                            if (AttributeInfo.GetAttributeCodingMethod(j) != AttributeCodingMethod.ManualDummy && RequiresExtraBYOParameter(j))
                                writer.Write(" 0");
                        }
                        writer.WriteLine();
                        writer.WriteLine("2 99"); // indicates unpicked task and weight
                    }
                }
            }
        }

        public void Dispose()
        {
            // Releases the data writer; the attribute file uses its own writer and needs no
            // disposal here.
            Close();
        }

        /// <summary>
        /// Opened by Create and set to null by Close, after which any further write fails.
        /// </summary>
        StreamWriter writer;

        /// <summary>
        /// Kept for naming the .att file and for the success message in GetReport.
        /// </summary>
        string strFile = string.Empty;
        IAttributeInfo AttributeInfo;
        List<OmittedLevelOption> lstOmissions = new List<OmittedLevelOption>();
        /// <summary>
        /// Index of the attribute whose column holds a rescaled summed value instead of a level, or
        /// -1 when there is none.
        /// </summary>
        int iSummedAttribute = -1;
        /// <summary>
        /// Set once in Create and controls whether every row carries the none column and whether
        /// the attribute file lists the none threshold.
        /// </summary>
        bool bScreenerParameter;
        List<int> lstBYOExcludedAtts;
        /// <summary>
        /// Once true it stays true for the rest of the export.
        /// </summary>
        bool bAlphaNumericIDs;

        double dBYOLevelTaskWeight = 1.0;

        double dSummedAttributeRescaleFactor = 1.0;

        /// <summary>
        /// Start at the opposite extremes so the first value seen replaces both; they are only
        /// widened, never reset.
        /// </summary>
        double dSummedAttributeMin = Int32.MaxValue;
        double dSummedAttributeMax = Int32.MinValue;

        /// <summary>
        /// Both counters grow only after a respondent's blocks are fully written, and GetReport
        /// reports them.
        /// </summary>
        int iExpandedTasksWritten = 0;
        int iRespondentsWritten = 0;
    }
}
