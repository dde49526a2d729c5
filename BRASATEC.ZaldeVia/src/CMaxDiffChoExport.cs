/*
 * Exports one MaxDiff exercise's respondent data as six text files: attributes, effects, labels, a
 * matrix built from the prior variance setting, a position table and the choice tasks. It also
 * carries its settings (export name, selected fields, exercise name) through study files, binary
 * serialization, XML clipboard elements and cloning. DoExport fills the instance fields with the
 * exercise, its analysis settings, its list and parent list, and the output folder before any
 * writer runs, so the private writers only work when called from it. The position and choice
 * writers follow the same path. They read the design file and skip respondents whose stored design
 * differs. For each remaining respondent, GetVersion rebuilds the design version that respondent
 * saw, GetSet cuts it into sets, and each best (_b) or worst (_w) field is encoded against its
 * set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using BRASATEC.ZaldeVia.Data;

using CoLegacyFileLib;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Export job type for MaxDiff choice data. Its persisted state is only ExerciseName,
    /// ExportName and ExportFields; every other field is runtime state that DoExport fills.
    /// </summary>
    [Serializable]
    public class CMaxDiffChoExport : CExportType
    {
        /// <summary>
        /// Format version written first by Save; Load accepts a study file only when its first
        /// value equals this.
        /// </summary>
        private const int m_lCurrentVersion = 1;

        /// <summary>
        /// Parent list of the exercise; its Count is the full item count that sizes every design
        /// row, effect column, label and matrix dimension.
        /// </summary>
        private CPredefinedList                 m_oPList;
        /// <summary>
        /// List actually used by the exercise; when its type is CONSTRUCTED, design positions are
        /// remapped through the respondent's stored list.
        /// </summary>
        private IList                           m_oList;
        /// <summary>
        /// Folder every output file is combined with; DoExport sets it from the path returned by
        /// CreateExportPathFolders.
        /// </summary>
        private string                          m_strExportFolder;

        private CMaxDiffExercise                m_oExercise;
        private CMaxDiffExerciseAna             m_oExerciseAna;

        /// <summary>
        /// Ensures the mismatched-design message box appears at most once per instance; nothing
        /// shown resets it, so a second DoExport on the same object stays silent.
        /// </summary>
        private bool                            m_bWarningShown            = false;

        /// <summary>
        /// Name used by DoExport to look up the exercise, and the suffix of the sys_MXDDesignID_
        /// and sys_MXDVersion_ data fields.
        /// </summary>
        public string                           ExerciseName               { get; set; }

        public override EExportJobType.Enum      Type
        {
            get
            {
                // Identifies this exporter as the MaxDiff job type to the export framework.
                return EExportJobType.Enum.MXD;
            }
        }

        public override int ExportFileCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Default constructor used for new jobs and by Clone; ExerciseName starts empty until set
        /// or loaded.
        /// </summary>
        public CMaxDiffChoExport()
            : base()
        {
            // Init comes from the base class; it runs before ExerciseName is cleared, so the empty
            // name is the final value.
            Init();

            ExerciseName                = "";
        }

        /// <summary>
        /// Deserialization constructor. It must read exactly the keys that GetObjectData adds; it
        /// does not call Init.
        /// </summary>
        public CMaxDiffChoExport(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // A missing key would make SerializationInfo throw, so a renamed key here must be
            // renamed in GetObjectData too.
            ExerciseName = info.GetString("ExerciseName");
            ExportName = info.GetString("ExportName");
            ExportFields = (List<string>)info.GetValue("ExportFields", typeof(List<string>));
        }

        /// <summary>
        /// Copies row lSetIdx of the version matrix into a new array of lNumItemsPerSet item
        /// indices. For example, row 2 of [[0,1,2],[3,4,5],[6,7,8]] gives [6,7,8].
        /// </summary>
        private static int[] GetSet(int lSetIdx, int lNumItemsPerSet, int[,] alVersion)
        {
            int[] alSet = new int[lNumItemsPerSet];

            for (int c = 0; c < lNumItemsPerSet; c++)
            {
                alSet[c] = alVersion[lSetIdx, c];
            }

            return alSet;
        }

        /// <summary>
        /// Returns the design version the respondent saw as a matrix of 0-based item indices, one
        /// row per set. When the list is constructed, each design position is translated to the
        /// parent-list item at that position of the respondent's stored list. Throws if the version
        /// field is empty, the constructed-list field is empty, or a design position points past
        /// the respondent's stored list.
        /// </summary>
        private int[,] GetVersion
        (
            string                      strExName,
            RespondentRecord            oRespRec,
            CMaxDiffDesignFile          oDesignFile,
            IList                       oList,
            int                         lNumItems
        )
        {
            int[,] alVersion;

            // The version field name is tied to the exercise name, matching the field DoExport
            // requires to be selected.
            string strVersionField = "sys_MXDVersion_" + strExName;

            if (oRespRec.IsEmpty(strVersionField))
            {
                throw new Exception("Version seen information does not exist in the data file for internal respondent number " + oRespRec.RespondentNumberingValueString + ".");
            }

            // The stored version is 1-based, while the design file is indexed from 0; a stored 3
            // selects version index 2.
            int lVersionSeen = Convert.ToInt32(oRespRec[strVersionField]) - 1;

            // Rows of this matrix are sets and columns are positions within a set. When the list
            // is constructed, the entries are overwritten in place below.
            alVersion = oDesignFile.GetVersion(lVersionSeen);

            // If the list is constructed, need to re-map
            // all items

            if (oList.ListType == EListType.Enum.CONSTRUCTED)
            {

                // A constructed list cannot be decoded without the respondent's stored list, so
                // its absence is fatal for the whole export.
                if (oRespRec.IsEmpty(oList.Name))
                {
                    throw new Exception("Constructed list information does not exist in the data file for respondent number " + oRespRec.RespondentNumberingValueString + ".");

                }

                // The stored list is a comma-separated string of 1-based parent-list item numbers,
                // in the order the respondent's list was built.
                string[] astrConstructedList = oRespRec.GetString(oList.Name).Split(',');
                // Sized to the parent list length so that any design position up to that length
                // can be looked up without going out of range.
                int[] alConstructedList = new int[lNumItems];

                // Example: the stored list "5,2,7" becomes [4,1,6], so design position 0 maps to
                // parent item 4, position 1 to item 1, and position 2 to item 6.
                for (int a = 0; a < astrConstructedList.Length; a++)
                {
                    alConstructedList[a] = Convert.ToInt32(astrConstructedList[a]) - 1;
                }

                // Mark the rest of the list as unused

                for (int a = astrConstructedList.Length; a < lNumItems; a++)
                {
                    // Positions beyond the respondent's stored list hold -1 so that a design entry
                    // pointing there is detected below.
                    alConstructedList[a] = -1;
                }

                // Now map the values in the set to their
                // real values

                int a_dim1 = alVersion.GetLength(0);
                // Both dimensions are read once from the matrix so that every cell is remapped,
                // whatever shape the design file returned.
                int a_dim2 = alVersion.GetLength(1);

                for (int a = 0; a < a_dim1; a++)
                {
                    for (int b = 0; b < a_dim2; b++)
                    {
                        // Each design entry is an index into the constructed list. With
                        // [4,1,6,-1,...], an entry of 1 becomes 1 and an entry of 3 becomes -1,
                        // which throws on the next line.
                        alVersion[a, b] = alConstructedList[alVersion[a, b]];
                        if (alVersion[a, b] == -1)
                        {
                            throw new Exception("An error occurred while decoding the MaxDiff design using the specified constructed list.");
                        }
                    }
                }
            }

            // The result holds parent-list indices in both cases, which GetSet, WriteSet and the
            // response matchers rely on.
            return alVersion;
        }

        //------------------------------------------------------------
        //
        // Procedure: RespHasValidDesign
        // Description:
        //
        //------------------------------------------------------------

        private bool RespHasValidDesign
        (
            string                      strExName,
            RespondentRecord            oRespRec,
            string                      strExerciseId,
            string                      strDesignId,
            string                      strDesignerVersion,
            bool                        bGeneratedDesign
        )
        {
            // A respondent counts as valid only when this field exists and its parsed exercise ID
            // and design ID match the current design, plus the designer version for generated
            // designs.
            string strDesignField = "sys_MXDDesignID_" + strExName;
            string strRespDesignId = "";
            string strRespExerciseId = "";
            string strRespDesignerVersion = "";
            bool bValid = true;

            // A missing or null design field rejects the respondent quietly, without the warning
            // box, because the check is inside the else branch.
            if (!oRespRec.Schema.Columns.Contains(strDesignField) || oRespRec.IsNull(strDesignField))
            {
                bValid = false;
            }
            else
            {
                // The stored value is split into exercise ID, design ID and designer version by
                // ParseRespDesignInfo; the three strings are filled through ref.
                GlobalMethods.ParseRespDesignInfo(oRespRec.GetString(strDesignField), ref strRespExerciseId, ref strRespDesignId, ref strRespDesignerVersion);

                // strExerciseId is "MXD" followed by the exercise ID, built by the caller, so the
                // stored exercise part must carry the same prefix.
                if (strRespExerciseId != strExerciseId)
                {
                    bValid = false;
                }

                if (strRespDesignId != strDesignId)
                {
                    bValid = false;
                }

                // Designer versions are compared only for generated designs. A blank stored
                // version is treated as "1", so a respondent with no version matches a design
                // whose DesignerVersion is 1.
                if (bGeneratedDesign)
                {
                    if (strRespDesignerVersion == "")
                    {
                        strRespDesignerVersion = "1";
                    }

                    if (strRespDesignerVersion != strDesignerVersion)
                    {
                        bValid = false;
                    }
                }

                // The message box is modal and blocks the export until it is dismissed; the flag
                // keeps it to one showing across both the position pass and the choice pass.
                if (!bValid && !m_bWarningShown)
                {
                    MessageBox.Show("One or more respondents encountered in the data file saw a different design than the current design.  These respondents will not be included in this data export.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    m_bWarningShown = true;
                }
            }

            return bValid;
        }

        //------------------------------------------------------------
        //
        // Procedure: WriteAttFile
        // Description:
        //
        //------------------------------------------------------------

        private void WriteAttFile()
        {
            // Each writer asks the export manager before overwriting; a refusal becomes an
            // exception that DoExport reports as a failed export.
            string strExportError;
            string strFileName = Path.Combine(m_strExportFolder, Path.ChangeExtension(ExportName, ".att"));
            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strFileName, out strExportError))
                throw new Exception(strExportError);


            // The attribute file content comes entirely from the parent list through
            // WriteAttributeSectionMaxDiff.
            CAttFile oAttFile = new CAttFile();
            oAttFile.OpenFile(strFileName);
            oAttFile.WriteAttributeSectionMaxDiff(m_oPList);
            oAttFile.CloseFile();
        }

        //------------------------------------------------------------
        //
        // Procedure: WriteChoFile
        // Description:
        //
        //------------------------------------------------------------

        private void WriteChoFile
        (
        RespondentsDataView        oData,
            IReportProgress         oCallback
        )
        {
            // Filled per respondent by GetVersion on the first set processed, then reused for the
            // remaining sets of that respondent.
            int[,] alVersion = null;
            // The exercise's design ID, compared below with the ID in the design file so that a
            // stale design file is rejected.
            long lDesignId = m_oExercise.DesignParams.DesignId;
            string strExportError;
            SortedDictionary<int, List<string>> oSortedFieldNames = new SortedDictionary<int, List<string>>();
            int lNumItemsPerSet = m_oExercise.DesignParams.NumItemsPerSet;

            // Open files

            string strFileName = Path.Combine(m_strExportFolder, Path.ChangeExtension(ExportName, ".cho"));
            // Full parent-list length. The .cho header reports one fewer attribute, because
            // WriteSet gives the last item no column.
            int lListLength = m_oPList.Count;

            // The design file path is built from the study folder and the exercise's design file
            // suffix, so it does not depend on the export folder.
            string strDesignFileName = FileMethods.BuildFilename(EPath.Enum.STUDY, true, "", m_oExercise.DesignFileNameSuffix, "");

            // The design file is checked before the overwrite prompt, so the user is not asked
            // about a file that cannot be written.
            if (!File.Exists(strDesignFileName))
            {
                throw new Exception("Cannot create the file\n\n" + strFileName + "\n\nwithout the file\n\n" + strDesignFileName);
            }

            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strFileName, out strExportError))
                throw new Exception(strExportError);


            // Progress messages go to the caller's reporter; the percentage for this pass is sent
            // per respondent below.
            oCallback.SendMessage("Reading design file");

            CMaxDiffDesignFile oDesignFile = new CMaxDiffDesignFile();

            oDesignFile.ReadDesignFile(strDesignFileName);

            // The design file's ID is converted to a 64-bit integer for comparison with the
            // exercise's ID; a mismatch stops the whole export.
            if (lDesignId != Convert.ToInt64(oDesignFile.DesignId))
            {
                throw new Exception("Incorrect design file version.");
            }

            // These three strings are what each respondent's stored design info must match in
            // RespHasValidDesign.
            string strExerciseId = "MXD" + m_oExercise.ExerciseId;
            string strDesignId = oDesignFile.DesignId.ToString();
            string strDesignVersion = oDesignFile.DesignerVersion.ToString();

            // Create files

            CoUtf8File oCho = new CoUtf8File();

            // CBC/HB's file formats require this statement

            oCho.Create(strFileName, false);

            // Counts respondents that received at least one task; it appears only in the final
            // message.
            int lNumRespExported = 0;

            // Only best and worst fields are exported. They are grouped by set number, and the
            // SortedDictionary keeps the sets in ascending numeric order even when ExportFields
            // lists them out of order.
            foreach (string strDataFieldName in ExportFields)
            {
                if (strDataFieldName.EndsWith("_b") || strDataFieldName.EndsWith("_w"))
                {
                    // The set number is the second underscore-separated token, so a field such as
                    // X_3_b falls in set 3. A name whose second token is not an integer makes
                    // int.Parse throw and fails the export.
                    int lSetIdx = int.Parse(strDataFieldName.Split('_')[1]);
                    if (!oSortedFieldNames.ContainsKey(lSetIdx))
                    {
                        oSortedFieldNames.Add(lSetIdx, new List<string>());
                    }

                    oSortedFieldNames[lSetIdx].Add(strDataFieldName);
                }
            }

            // 1-based counter of records seen, including respondents skipped for a design
            // mismatch, so progress still reaches the end.
            int lCur = 1;

            int lNumRecords = oData.Count;
            foreach (RespondentRecord oRespRec in oData)
            {
                // The choice pass fills the upper half of the progress bar (50 to 100), after the
                // position pass used 0 to 50.
                oCallback.SendProgress(GlobalMethods.ToPercentage(lCur, lNumRecords, 50) + 50);
                oCallback.SendMessage("CHO: Processing Respondent " + lCur + " of " + lNumRecords); ;

                // Respondents whose stored design differs from the design file are skipped
                // entirely and write nothing to the .cho file.
                if (RespHasValidDesign(m_oExercise.Name, oRespRec, strExerciseId, strDesignId, strDesignVersion, oDesignFile.IsGenerated()))
                {
                    bool bDataWritten = false;

                    // Sets are visited in ascending set number; kvp.Key is the 1-based set number
                    // from the field name.
                    foreach (KeyValuePair<int, List<string>> kvp in oSortedFieldNames)
                    {
                        // Converts the 1-based set number to the 0-based row of the version
                        // matrix; set 1 reads row 0.
                        int lSetIdx = kvp.Key - 1;

                        // Only the first set triggers the version lookup and the respondent
                        // header, so each respondent gets exactly one header line.
                        if (!bDataWritten)
                        {
                            // Calling GetVersion here rather than before the loop means a
                            // respondent with no selected best/worst fields never needs a version
                            // field.
                            alVersion = GetVersion(m_oExercise.Name, oRespRec, oDesignFile, m_oList, lListLength);

                            // Header line: respondent number, a 0, the attribute count, the total
                            // task count and a final 0.
                            oCho.Write(oRespRec.RespondentNumberingValueString);            // CBCRUN
                            oCho.Write(" 0");                                   // Record Number
                            // One fewer than the list length, matching the columns WriteSet
                            // writes; a 5-item list reports 4 attributes.
                            oCho.Write(" " + (lListLength - 1));                // # Attributes
                            // The count is the total number of fields across all sets. With 10 sets
                            // each holding _b and _w fields, this gives 20 tasks.
                            oCho.Write(" " + oSortedFieldNames.Values.Sum(oFields => oFields.Count));  // # Effects (Questions*Attributes)
                            oCho.WriteLine(" 0");                               // Effect Code
                        }

                        // The set's items, as 0-based parent-list indices, after any
                        // constructed-list remapping.
                        int[] alSet = GetSet(lSetIdx, lNumItemsPerSet, alVersion);

                        foreach (string strFieldName in kvp.Value)
                        {
                            // Each field becomes one task: the set's item rows, coded " 1" for a
                            // best field and "-1" for a worst field, followed by the chosen
                            // position.
                            WriteSet(alSet, lListLength, strFieldName.EndsWith("_b") ? " 1" : "-1", oCho);
                            WriteResponse(strFieldName, oRespRec, alSet, oCho);
                        }

                        bDataWritten = true;
                    }

                    // Set to true after the first set is written, so a valid respondent is counted
                    // only if at least one best/worst field was selected.
                    if (bDataWritten)
                    {
                        lNumRespExported++;
                    }
                }

                lCur++;
            }

            // The file is closed only on the normal path; an exception thrown earlier leaves this
            // method without reaching this line.
            oCho.Close();

            // The completion message reports the number of respondents written to the .cho file
            // and switches between "respondent." and "respondents.".
            oCallback.SendMessage("Successfully created the file " + Environment.NewLine + Environment.NewLine
                + strFileName + Environment.NewLine + Environment.NewLine
                + "along with all of its related files using " + lNumRespExported + " respondent" + (lNumRespExported == 1 ? "." : "s."));
        }       

        //------------------------------------------------------------
        //
        // Procedure: WriteEffFile
        // Description:
        //
        //------------------------------------------------------------

        private void WriteEffFile()
        {
            // The effects file is a single line naming each estimated attribute.
            string strExportError;
            string strFileName = Path.Combine(m_strExportFolder, Path.ChangeExtension(ExportName, ".eff"));
            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strFileName, out strExportError))
                throw new Exception(strExportError);

            // Writes "#1" through "#(Count-1)", separated by single spaces, with no trailing
            // space. A 5-item list gives "#1 #2 #3 #4"; a 1-item list gives an empty file.
            CoUtf8File oEff = new CoUtf8File();

            oEff.Create(strFileName, false);

            // 1 through (NumHoldout - 1)

            for (int lAtt = 0; lAtt <= m_oPList.Count - 2; lAtt++)
            {
                oEff.Write("#" + (lAtt + 1));

                // The separator is skipped after the last entry, whose index is Count-2.
                if (lAtt < m_oPList.Count - 2)
                {
                    oEff.Write(" ");
                }
            }

            oEff.Close();
        }

        //------------------------------------------------------------
        //
        // Procedure: WriteMtrxFile
        // Description:
        //
        //------------------------------------------------------------

        private void WriteMtrxFile()
        {
            // Prior variance from the analysis settings; DoExport creates default settings when
            // none exist yet, so this is set before this line runs.
            double dblUtilVar = m_oExerciseAna.ScoresSettings.PriorVariance;
            string strExportError;
            string strFileName = Path.Combine(m_strExportFolder, Path.ChangeExtension(ExportName, ".mtrx"));
            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strFileName, out strExportError))
                throw new Exception(strExportError);

            // One dimension per estimated attribute, matching the column count in the .cho file.
            int lNumAtt = m_oPList.Count - 1;

            CoUtf8File oMtrx = new CoUtf8File();

            // CBC/HB's file formats require this statement

            oMtrx.Create(strFileName, false);

            // Writes an lNumAtt by lNumAtt matrix, one row per line. Each diagonal entry is twice
            // the variance and each off-diagonal entry is the variance, both rounded to 5 places;
            // a variance of 1.0 gives 2.0 on the diagonal and 1.0 elsewhere.
            for (int a = 0; a < lNumAtt; a++)
            {
                for (int b = 0; b < lNumAtt; b++)
                {
                    if (a == b)
                    {
                        // Rounding happens before formatting, so values such as 2*0.333333 are
                        // written as 0.66667 in the chosen numeric format.
                        double dbl = Math.Round((2 * dblUtilVar), 5);
                        oMtrx.Write(dbl.ToFloatingPointString(15));
                    }
                    else
                    {
                        double dbl = Math.Round(dblUtilVar, 5);
                        oMtrx.Write(dbl.ToFloatingPointString(15));
                    }

                    // Entries in a row are separated by single spaces, with none after the last
                    // column.
                    if (b < lNumAtt - 1)
                    {
                        oMtrx.Write(" ");
                    }
                }

                oMtrx.WriteBlankLines(1);
            }

            oMtrx.Close();
        }

        //------------------------------------------------------------
        //
        // Procedure: WriteResponse
        // Description:
        //
        //------------------------------------------------------------

        private void WriteResponse
        (
        string                      strDataFieldName,
        RespondentRecord oRespRec,
            int[]                       alSet,
            CoUtf8File                  oCho
        )
        {
            // Writes the task's response line: the 1-based position within the set of the item the
            // respondent chose, then 99. A missing or null field writes 0.
            int lNumSelection;

            if (oRespRec.Schema.Columns.Contains(strDataFieldName) && !oRespRec.IsNull(strDataFieldName))
            {
                // The data value is a 1-based item number, converted to the same 0-based index
                // used in alSet.
                int lResponse = Convert.ToInt32(oRespRec[strDataFieldName]) - 1;

                lNumSelection = 0;

                // Example: alSet [4,1,6] and a stored value of 2 (index 1) give position 2. The
                // break keeps the first match if an item appears twice.
                for (int a = 0; a < alSet.Length; a++)
                {
                    if (alSet[a] == lResponse)
                    {
                        lNumSelection = a + 1;
                        break;
                    }
                }

                // A chosen item that is not in the displayed set means the data and design
                // disagree, so the whole export is stopped instead of writing a wrong task.
                if (lNumSelection == 0)
                {
                    throw new Exception("Internal Respondent Number '" + oRespRec.RespondentNumberingValueString + "':\n\nThe value for data field '" + strDataFieldName + "' is not an item in the design for this set.  There may be a corruption in the design file and/or data file.  Please contact Brightfield Research for help."); ;
                }
            }
            else
            {
                // If any data is marked as "seen", but missing,
                // treat this response as if the listed attributes
                // were not chosen.

                lNumSelection = 0;
            }

            // The line format is "<position> 99", for example "2 99", or "0 99" for an unanswered
            // task.
            oCho.WriteLine(lNumSelection + " 99");
        }

        //------------------------------------------------------------
        //
        // Procedure: WritePosition
        // Description:
        //
        // Writes the position of the specified data field in the set; zero if not found
        //
        //------------------------------------------------------------

        private void WritePosition
        (
            string                      strDataFieldName,
            RespondentRecord            oRespRec,
            int[]                       alSet,
            CoUtf8File                  oPositionFile
        )
        {
            // Same lookup as WriteResponse, but it appends ",<position>" to the current CSV row
            // instead of writing a task line.
            int lPosition;

            if (oRespRec.Schema.Columns.Contains(strDataFieldName) && !oRespRec.IsNull(strDataFieldName))
            {
                // Stored values are 1-based item numbers; subtracting 1 matches the 0-based
                // indices in the set.
                int lResponse = Convert.ToInt32(oRespRec[strDataFieldName]) - 1;

                lPosition = 0;

                // The loop condition stops at the first match, so a repeated item reports its
                // earliest position.
                for (int b = 0; b < alSet.Length && lPosition == 0; b++)
                {
                    if (alSet[b] == lResponse)
                    {
                        lPosition = b + 1;
                    }
                }

                if (lPosition == 0)
                {
                    throw new Exception("Internal Respondent Number '" + oRespRec.RespondentNumberingValueString + "':\n\nThe value for data field '" + strDataFieldName + "' is not an item in the design for this set.  There may be a corruption in the design file and/or data file.  Please contact Brightfield Research for help."); ;
                }
            }
            else
            {
                // If any data is marked as "seen", but missing,
                // treat this response as if the listed attributes
                // were not chosen.

                lPosition = 0;
            }

            // No newline is written here; WritePositionFile ends the row after all fields of the
            // respondent.
            oPositionFile.Write("," + lPosition);
        }

        //------------------------------------------------------------
        //
        // Procedure: WriteSet
        // Description:
        //
        //------------------------------------------------------------

        private static void WriteSet
        (
            int[]                       alSet,
            int                         lNumItems,
            string                      strEncodeChars,
            CoUtf8File                  oCho
        )
        {
            // Write element 1 through (list length - 1)

            oCho.WriteLine(alSet.Length + " 1");
            // The line before this writes the item count and a 1. Each item then gets one row with
            // a column for every parent item except the last, 3 characters wide. Example with 4
            // list items, " 1" coding and set [2,0,3]: " 0  0  1", then " 1  0  0", then " 0  0
            // 0". The last item has no column, so its row is all zeros.
            foreach (int x in alSet)
            {
                // The first column has no leading space, so a matching item writes the code itself
                // (" 1" or "-1") and keeps the width at 2 characters.
                oCho.Write(x == 0 ? strEncodeChars : " 0");
                // Columns 1 through lNumItems-2 cover the remaining estimated items; item
                // lNumItems-1 never matches any column.
                for (int a = 1; a <= lNumItems - 2; a++)
                {
                    if (x == a)
                    {
                        oCho.Write(" " + strEncodeChars);
                    }
                    else
                    {
                        oCho.Write("  0");
                    }
                }
                oCho.WriteBlankLines(1);
            }
        }

        //------------------------------------------------------------
        //
        // Procedure: WriteValFile
        // Description:
        //
        //------------------------------------------------------------

        private void WriteValFile()
        {
            // The label file has two lines per estimated item: the label, then "1 2".
            string strExportError;
            string strFileName = Path.Combine(m_strExportFolder, Path.ChangeExtension(ExportName, ".val"));
            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strFileName, out strExportError))
                throw new Exception(strExportError);

            // Unlike the other outputs, this file is created with true as the second argument to
            // Create.
            CoUtf8File oVal = new CoUtf8File();

            // CBC/HB's file formats require this statement

            oVal.Create(strFileName, true);

            // The last parent item is excluded, matching the attribute count used in the .eff,
            // .mtrx and .cho files.
            for (int a = 0; a < m_oPList.Count - 1; a++)
            {
                string strLabel = m_oPList[a].Label;

                // Labels are cut to 256 characters and then trimmed at the end, so a label cut in
                // the middle of a space run ends without trailing blanks.
                if (strLabel.Length > 256)
                {
                    strLabel = strLabel.Substring(0, 256);
                    strLabel = strLabel.TrimEnd();
                }

                // An empty label, including one that becomes empty after trimming, is replaced
                // with ":" so that no label line is blank.
                if (strLabel == "")
                {
                    strLabel = ":";
                }

                oVal.WriteLine(strLabel);
                oVal.WriteLine("1 2");
            }

            oVal.Close();
        }

        //------------------------------------------------------------
        //
        // Procedure: WritePositionFile
        // Description:
        //
        //------------------------------------------------------------

        private void WritePositionFile
        (
            RespondentsDataView data,
            IReportProgress                  oCallback
        )
        {
            // Set by GetVersion for each respondent on the first set, as in WriteChoFile.
            int[,] alVersion = null;
            long lDesignId = m_oExercise.DesignParams.DesignId;
            string strExportError;
            SortedDictionary<int, List<string>> oSortedFieldNames = new SortedDictionary<int, List<string>>();
            int lNumItemsPerSet = m_oExercise.DesignParams.NumItemsPerSet;

            // Open file

            string strFileName = Path.Combine(m_strExportFolder, Path.ChangeExtension(ExportName, ".position"));
            int lListLength = m_oPList.Count;

            // The design file lookup and checks match WriteChoFile, so either pass fails the same
            // way on a missing or stale design.
            string strDesignFileName = FileMethods.BuildFilename(EPath.Enum.STUDY, true, "", m_oExercise.DesignFileNameSuffix, "");

            if (!File.Exists(strDesignFileName))
            {
                throw new Exception("Cannot create the file\n\n" + strFileName + "\n\nwithout the file\n\n" + strDesignFileName);
            }

            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strFileName, out strExportError))
                throw new Exception(strExportError);


            oCallback.SendMessage("Reading design file");

            CMaxDiffDesignFile oDesignFile = new CMaxDiffDesignFile();

            oDesignFile.ReadDesignFile(strDesignFileName);

            if (lDesignId != Convert.ToInt64(oDesignFile.DesignId))
            {
                throw new Exception("Incorrect design file version.");
            }

            string strExerciseId = "MXD" + m_oExercise.ExerciseId;
            string strDesignId = oDesignFile.DesignId.ToString();
            string strDesignVersion = oDesignFile.DesignerVersion.ToString();

            // Create file

            CoUtf8File oPosition = new CoUtf8File();

            // CSV output. The header names two fixed columns and then one column per best/worst
            // field; each data row follows the same column order.
            oPosition.Create(strFileName, false);

            // The header has one quoted column per _b or _w field, in sorted set order, which is
            // the same order the data rows follow.
            oPosition.Write("\"Respondent Number\",\"Version Seen\"");
            // The grouping matches WriteChoFile, so the position columns follow the same set order
            // as the .cho tasks.
            foreach (string strDataFieldName in ExportFields)
            {
                if (strDataFieldName.EndsWith("_b") || strDataFieldName.EndsWith("_w"))
                {
                    int lSetIdx = int.Parse(strDataFieldName.Split('_')[1]);
                    if (!oSortedFieldNames.ContainsKey(lSetIdx))
                    {
                        oSortedFieldNames.Add(lSetIdx, new List<string>());
                    }

                    oSortedFieldNames[lSetIdx].Add(strDataFieldName);
                }
            }
            // Column headers are emitted from the grouped dictionary rather than from
            // ExportFields, so their order matches the values written per respondent.
            foreach (List<string> oSetFieldNames in oSortedFieldNames.Values)
            {
                foreach (string strSetFieldName in oSetFieldNames)
                {
                    oPosition.Write(",\"" + strSetFieldName + "\"");
                }
            }
            oPosition.Write(Environment.NewLine);

            int lNumRecords = data.Count;
            int lCur = 1;

            // This pass runs first and uses the lower half of the progress range (0 to 50).
            foreach (RespondentRecord oRespRec in data)
            {
                oCallback.SendProgress(GlobalMethods.ToPercentage(lCur, lNumRecords, 50));
                oCallback.SendMessage("POSITION: Processing Respondent " + lCur + " of " + lNumRecords); ;

                // A respondent with a mismatched design writes no values, but the newline after
                // this block still ends the row.
                if (RespHasValidDesign(m_oExercise.Name, oRespRec, strExerciseId, strDesignId, strDesignVersion, oDesignFile.IsGenerated()))
                {
                    // The row starts with the respondent number; commas are added in front of
                    // every later value.
                    oPosition.Write(oRespRec.RespondentNumberingValueString);

                    bool bDataWritten = false;


                    foreach (KeyValuePair<int, List<string>> kvp in oSortedFieldNames)
                    {
                        int lSetIdx = kvp.Key - 1;

                        // The version lookup runs once per respondent, on the first set, before
                        // any position is written.
                        if (!bDataWritten)
                        {
                            alVersion = GetVersion(m_oExercise.Name, oRespRec, oDesignFile, m_oList, lListLength);

                            // GetVersion has already thrown if this field is empty, so this second
                            // check repeats that condition for the position row.
                            string strVersionField = "sys_MXDVersion_" + m_oExercise.Name;

                            if (oRespRec.IsEmpty(strVersionField))
                            {
                                throw new Exception("Version seen information does not exist in the data file for internal respondent number " + oRespRec.InternalRespondentNumber + ".");
                            }

                            // The version is written 1-based as stored, unlike GetVersion, which
                            // subtracts 1 to index the design.
                            int lVersionSeen = Convert.ToInt32(oRespRec[strVersionField]);

                            oPosition.Write("," + lVersionSeen);
                        }

                        int[] alSet = GetSet(lSetIdx, lNumItemsPerSet, alVersion);

                        foreach (string strFieldName in kvp.Value)
                        {
                            // One position column per best/worst field of this set, in the same
                            // order as the header.
                            WritePosition(strFieldName, oRespRec, alSet, oPosition);
                        }

                        bDataWritten = true;
                    }
                }

                // Every record, valid or not, ends with a newline here.
                oPosition.Write(Environment.NewLine);
                lCur++;
            }

            oPosition.Close();
        }

        /// <summary>
        /// Adds the same three keys that the deserialization constructor reads; both must stay in
        /// step.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("ExerciseName", ExerciseName);
            info.AddValue("ExportName", ExportName);
            info.AddValue("ExportFields", ExportFields);
        }

        //------------------------------------------------------------
        //
        // Procedure: DoExport
        // Description:
        //
        //------------------------------------------------------------

        public override void DoExport
        (
            CExportJob                  oJob,
            RespondentsDataView         oDataTable,
            IReporter                   oCallback
        )
        {
            // Passed by reference to CreateExportPathFolders, which replaces it with the export
            // folder used for all output files.
            string strOrigStudyPath;

            // Starts as the study path before the export folders are created.
            strOrigStudyPath = CGlobalVariables.Singleton.Study.Path;

            oCallback.SendProgress(0);

            try
            {
                // Begin modifications made for v1.09

                String strCreateError = CreateExportPathFolders(oJob.JobName, ref strOrigStudyPath);
                if (strCreateError != null)
                {
                    oCallback.Failed = true;
                    oCallback.SendMessage(strCreateError);
                    return;
                }

                // End modifications made for v1.09
                m_oExercise = ((CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager")).ExerciseByName(ExerciseName);
                // Uses the stored analysis settings for the exercise when they exist, otherwise a
                // new set from CreateExerciseAna, so WriteMtrxFile always has a PriorVariance to
                // read.
                m_oExerciseAna = (CMaxDiffExerciseAna)(CGlobalVariables.Singleton.Study.MaxDiffAnaManager.ExerciseAnaById(m_oExercise.ExerciseId) ?? m_oExercise.CreateExerciseAna());


                CListManager oLManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                // The list the exercise is based on; it is null-checked below, after the required
                // fields are checked.
                m_oList = oLManager.GetListByName(m_oExercise.ListName);

                m_strExportFolder = strOrigStudyPath;

                // A wait cursor is shown for the long-running export and reset in the finally
                // block on every exit path.
                Cursor.Current = Cursors.WaitCursor;

                // Check that we have all required fields

                if (!oDataTable.Columns.Contains("sys_MXDDesignID_" + m_oExercise.Name))
                {
                    // Both system fields must be among the selected columns, because every
                    // respondent's design check and version lookup reads them.
                    throw new Exception("'sys_MXDDesignID_" + m_oExercise.Name + "' is not a selected data field.  It must be included in order to export MaxDiff data files.");
                }

                if (!oDataTable.Columns.Contains("sys_MXDVersion_" + m_oExercise.Name))
                {
                    throw new Exception("'sys_MXDVersion_" + m_oExercise.Name + "' is not a selected data field.  It must be included in order to export MaxDiff data files.");
                }

                if (m_oList == null)
                {
                    throw new Exception("The list that was associated with this exercise does not exist.");
                }

                // The parent list supplies the item count and labels used by every writer.
                m_oPList = oLManager.GetParentListByName(m_oExercise.ListName);

                if (m_oPList == null)
                {
                    throw new Exception("The parent list that was associated with this exercise does not exist.");
                }

                // A constructed list needs its per-respondent field in the data, because
                // GetVersion remaps design positions through it.
                if (m_oList.ListType == EListType.Enum.CONSTRUCTED && !oDataTable.Columns.Contains(m_oExercise.ListName))
                {
                    throw new Exception("'" + m_oExercise.ListName + "' is not a selected data field.  It must be included in order to export MaxDiff data files.");
                }

                // Write files
                oCallback.SendMessage("Writing Att File");

                // Files are written in a fixed order: the four list-based files first, then the
                // two data passes. An exception partway through leaves the earlier files in place.
                WriteAttFile();

                oCallback.SendMessage("Writing Eff File");

                WriteEffFile();

                oCallback.SendMessage("Writing Val File");

                WriteValFile();

                oCallback.SendMessage("Writing Mtrx File");

                WriteMtrxFile();

                oCallback.SendMessage("Writing Position File");

                WritePositionFile(oDataTable, oCallback);

                oCallback.SendMessage("Writing Cho File");

                WriteChoFile(oDataTable, oCallback);
            }
            catch (Exception oEx)
            {
                // Any exception from setup or a writer ends the export here; the message shown to
                // the user is taken from the exception.
                oCallback.Failed = true;

                oCallback.SendMessage("Failed.  The following error occurred while preparing the MaxDiff data files:\n\n"
                    + oEx.Message + "\n\nThe export has been terminated.  Please fix this error and export again.");
            }
            finally
            {
                // Runs on success, on failure and on the early return.
                Cursor.Current = Cursors.Default;

            }
        }

        //------------------------------------------------------------
        //
        // Procedure: Load
        // Description:
        //
        //------------------------------------------------------------

        public override void Load
        (
            CStudyFile                  oStudyFile
        )
        {
            // Reads the format version written by Save; only m_lCurrentVersion is accepted, and
            // any other value throws with the stream's current line.
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oMethod;
            bool bWarning = true;

            // Picks the reader for the file version. Accepting a new version means adding a branch
            // here that sets oMethod and leaves bWarning true when conversion is needed.
            if (lVersion == m_lCurrentVersion)
            {
                oMethod = ReadStudyFileCurrentVersion;
                bWarning = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // When bWarning is set, the user is asked before converting; declining throws
            // StudyConversionCancelException, which cancels the study load.
            if (bWarning)
            {
                if (!oStudyFile.ShouldConvert())
                {
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
            }

            // The chosen reader continues from the stream position right after the version line.
            oMethod(oStudyFile);
        }

        //------------------------------------------------------------
        //
        // Procedure: Save
        // Description:
        // Notes:
        //------------------------------------------------------------

        public override void Save
        (
            CStudyFile                  oStudyFile
        )
        {
            // Write order is version, export name, field list, exercise name;
            // ReadStudyFileCurrentVersion reads the last three in the same order.
            oStudyFile.Stream.WriteLine(m_lCurrentVersion);
            oStudyFile.Stream.WriteLine(ExportName);
            oStudyFile.Stream.WriteLineList(ExportFields);
            oStudyFile.Stream.WriteLine(ExerciseName);
        }

        private void ReadStudyFileCurrentVersion
        (
            CStudyFile                  oStudyFile
        )
        {
            // Must mirror the order used in Save, because each value is read from the next line of
            // the stream.
            ExportName                  = oStudyFile.Stream.ReadLine();
            ExportFields                = oStudyFile.Stream.ReadLineList();
            ExerciseName                = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// XML element name for clipboard copies of this export job.
        /// </summary>
        public override string ElementName
        {
            get
            {
                return CMaxDiffChoExport.ClipboardXmlElementName;
            }
        }

        /// <summary>
        /// SetElement accepts only elements whose version attribute equals this value.
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "1";

        public const string ClipboardXmlElementName = "cmaxdiffchoexport";

        /// <summary>
        /// Builds the clipboard XML: a versioned root with the export name, the exercise name, and
        /// one exportfield element per selected field, in list order.
        /// </summary>
        public override System.Xml.Linq.XElement GetElement() {
            return new System.Xml.Linq.XElement(ClipboardXmlElementName,
                new System.Xml.Linq.XAttribute("version", m_strClipboardXmlCurrentVersion),
                new System.Xml.Linq.XElement("exportname", ExportName),
                new System.Xml.Linq.XElement("exercisename", ExerciseName),
                new System.Xml.Linq.XElement("exportfields",
                    from x in ExportFields
                    select new System.Xml.Linq.XElement("exportfield", x)
                       )
                       );
        }
        
        public override void SetElement(System.Xml.Linq.XElement xml)
        {
            // An element with another name or version is ignored without an error, and the current
            // settings stay unchanged.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion) {
                ExportName = XElementHelper.Text(xml.Element("exportname"));
                ExerciseName = XElementHelper.Text(xml.Element("exercisename"));
                // A new list replaces the old fields, so pasted settings do not merge with the
                // existing ones.
                ExportFields = new List<string>();
                foreach(var item in xml.Element("exportfields").Elements("exportfield")) {
                    ExportFields.Add(XElementHelper.Text(item));
                }
            }
        }

        /// <summary>
        /// The clone gets its own copy of the field list, so editing one job's fields does not
        /// change the other's.
        /// </summary>
        public override CExportType Clone() {
            return new CMaxDiffChoExport() {
                ExerciseName = this.ExerciseName,
                ExportName = this.ExportName,
                ExportFields = new List<string>(this.ExportFields)
            };
        }
    };
}
