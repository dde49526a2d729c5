/*
 * Base class for analyzers, with shared static checks that run before an analysis.
 * CreatePathFolders returns an output folder under the study path; it creates the folder if
 * needed, or asks the user before deleting known output files already in it. CheckSegmentVariables
 * checks the segment variables an analysis uses and stops with a CIgnoredException after showing
 * any errors. GetDataTable checks the numbering column, the required columns, the segment
 * variables and the filters, then returns a filtered RespondentsDataView. Every failure is
 * reported by throwing, so callers stop at the first problem.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    public abstract class CAnalyzer : IAnalyzer, IDisposable
    {

        #region IAnalyzer Members

        /// <summary>
        /// Each subclass runs its own analysis here; the helpers below are static and are not tied
        /// to an instance.
        /// </summary>
        public abstract void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg);

        #endregion      
        

        #region Util
        /// <summary>
        /// Given an Exercise Name and an Analysis Extension
        /// Create a folder with the name: Study Path\Exercise Name + Analysis Extension
        /// If the parameter oKnownFiles is not null then verify that we wont be overwriting any known
        /// analysis files if the output directory exist. if you wish to ignore this step then pass null as
        /// the oKnownFiles
        /// </summary>
        /// <param name="strExerciseName"></param>
        /// <param name="strAnalysisExtension"></param>
        /// <param name="oKnownFiles"> </param>
        protected static string CreatePathFolders(string strExerciseName, string strAnalysisExtension, IWin32Window oParent, params string[] oKnownFiles)
        {
            // This is what we would like our path to be
            string strOutputPath = Path.Combine(CGlobalVariables.Singleton.Study.Path, strExerciseName + strAnalysisExtension);

            // Check to see if the path exist.
            if (Directory.Exists(strOutputPath))
            {
                // An existing folder marked read-only is rejected before any file is looked at or
                // deleted.
                DirectoryInfo info = new DirectoryInfo(strOutputPath);
                if (info.Attributes.HasFlag(FileAttributes.ReadOnly))
                {
                    throw new Exception(strOutputPath + " is marked read-only therefore no files can be written.");
                }

                // If this path is known then know we want to make sure we wont be overwriting
                // anything important.
                if (oKnownFiles != null)
                {
                    // The known names become full paths inside the output folder. A caller that
                    // passes no extra arguments gets an empty array, not null, so no file check
                    // takes place.
                    oKnownFiles = (from f in oKnownFiles select Path.Combine(strOutputPath, f)).ToArray();

                    //Check to see if any of the files exist
                    if (oKnownFiles.Any(File.Exists))
                    {
                        // Give user the option to override this.
                        if (DialogResult.Yes
                             != MessageBox.Show(oParent, "There are existing output files in the folder \n\n" + strOutputPath + "\n\nthat will be overwritten.  Are you sure you want to continue?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                        {
                            // If the user declines, nothing is deleted and the caller gets a
                            // CIgnoredException.
                            throw new CIgnoredException("Operation Canceled.");
                        }

                        // User is sure they want to continue then delete all the files that might exist
                        foreach (string strFile in oKnownFiles)
                        {
                            FileInfo oFileInfo = new FileInfo(strFile);
                            if (oFileInfo.Exists)
                            {
                                // The files are checked one at a time, so a read-only file stops
                                // the loop after any earlier files in the list have already been
                                // deleted.
                                if (oFileInfo.IsReadOnly)
                                {
                                    throw new Exception(strFile + " is marked read-only and cannot be overwritten.");
                                }

                                oFileInfo.Delete();
                            }
                        }

                    }
                }
            }
            else
            {
                // Path does not exist, try to create the folders	
                if (!FileMethods.CreateFolderAndParentFolders(strOutputPath))
                {
                    // If the folder could not be created, the method throws instead of returning a
                    // path that does not exist.
                    throw new Exception("The folder (" + strOutputPath + ") does not exist and could not be created.  Please contact Valletec Software for assistance.");
                }
            }
            // Return the path we created.
            return strOutputPath;
        }

        public static void CheckSegmentVariables(IEnumerable<string> oColNames, IWin32Window oParent)
        {
            // The segment variables come from the active respondents table.
            List<CSegmentVariable> segmentVariables = BRASATEC.ZaldeVia.Data.RespondentsDataTable.ActiveRespondentsDataTable.SegmentVariables.ToList();

            if (segmentVariables.Count > 0)
            {
                HashSet<string> oUsedColNames = new HashSet<string>(oColNames);
                var oResults = new CVerifyResultCollection();
                CFilterManager oFilterManager = CGlobalVariables.Singleton.Study.FilterManager;

                // Only variables named in oColNames are checked; others defined in the table are
                // skipped even if they contain errors.
                foreach (CSegmentVariable oSegVariable in segmentVariables.Where(s => oUsedColNames.Contains(s.Name)))
                {
                    BRASATEC.ZaldeVia.Data.RespondentsDataTable.VerifySegmentVariable(oSegVariable, oFilterManager, oResults);
                }

                if (oResults.Count > 0)
                {
                    SystemSounds.Exclamation.Play();
                    using (ReportForm rptForm = new ReportForm
                    {
                        Report = "The following variables contain errors:\r\n\r\n" + oResults.MessagesToString() + "\r\n\r\nThe problem must be fixed to continue.",
                        WordWrap = true,
                        HideSaveButton = true,
                        HideHelpButton = true,
                        Text = "Analysis Errors"
                    })
                    {
                        rptForm.ShowDialog(oParent);
                    }
                    // The report dialog is modal, so this throw happens only after the user closes
                    // it.
                    throw new CIgnoredException("There is a problem with segment and weight variables. The problem must be fixed to continue.");
                }
            }
        }


        public static RespondentsDataView GetDataTable(IReporter parent, ERespondentNumbering.Enum numbering, string numberingField, IEnumerable<string> columnsToCheckInclude, IEnumerable<string> segmentsToCheck, List<string> filter, bool ignoreUniqueError = false)
        {
            // The numbering choice is mapped to a column name; any other enum value leaves it
            // empty, which then fails the schema check below.
            string strNumberingField = "";
            switch (numbering)
            {
                case ERespondentNumbering.Enum.INTERNAL:
                    strNumberingField = "sys_RespNum";
                    break;
                case ERespondentNumbering.Enum.SEQUENTIAL:
                    strNumberingField = "sys_SequentialRespNum";
                    break;
                case ERespondentNumbering.Enum.OTHER:
                    strNumberingField = numberingField;
                    break;
            }//end switch

            BRASATEC.ZaldeVia.Data.RespondentsDataTable oRespTable = BRASATEC.ZaldeVia.Data.RespondentsDataTable.ActiveRespondentsDataTable;
            var oRespView = new RespondentsDataView
            {
                Reporter = parent,
                Numbering = numbering,
                NumberingField = strNumberingField
            };
            DataTable schema = oRespTable.Schema;

            // No columns created, no data was accumulated
            if (schema.Columns.Count == 0)
            {
                throw new Exception("There is no respondent data to analyze. Please accumulate respondent data.");
            }

            // check we have valid column headers
            if (strNumberingField != "sys_SequentialRespNum")
            {
                if (schema.Columns.Contains(strNumberingField))
                {
                    // The numbering column must be a 64-bit integer; Int32 or text columns are
                    // rejected.
                    if (schema.Columns[strNumberingField].DataType != typeof(Int64))
                    {
                        throw new Exception("The selected respondent number column is not a valid numeric type (column " + strNumberingField + ").  Please choose a different respondent numbering method.");
                    }
                }
                else
                {
                    throw new Exception("The selected respondent number column does not exist in the data file (column " + strNumberingField + ").  Please choose a different respondent numbering method.");
                }
            }

            // Check to see if the columns exists
            foreach (string v in columnsToCheckInclude.Where(v => v != "sys_SequentialRespNum"))
            {
                if (!schema.Columns.Contains(v))
                {
                    throw new Exception("The column " + v + " does not exist in the data file.  It is a required column.");
                }
            }

            // Do some verification
            CheckSegmentVariables(segmentsToCheck, (IWin32Window)parent);

            // remove invalid filters
            var oFilterNames = new HashSet<string>(CGlobalVariables.Singleton.Study.FilterManager.Filters.Select(f => f.Name), StringComparer.OrdinalIgnoreCase);
            // Filter names are matched case-insensitively against the study's filters.
            List<string> oBadFilters = (from f in filter where !oFilterNames.Contains(f) select f).ToList();
            if (oBadFilters.Count > 0)
            {
                MessageBox.Show((IWin32Window)parent, "The following filters are no longer available and will not be used for analysis:\r\n\r\n" + String.Join("\r\n", oBadFilters), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The caller's filter list is changed in place, so unknown filters stay removed
                // after this method returns.
                filter.RemoveAll(f => !oFilterNames.Contains(f));
            }
            // Only the filters left after removal are checked for logic errors.
            CGlobalVariables.Singleton.Study.FilterManager.VerifyRespFilterLogic(filter, out CVerifyResultCollection oResults);
            if (oResults.Count > 0)
            {
                throw new Exception("There is a problem with the Respondent Filter logic.  The problem must be fixed to continue." + Environment.NewLine + Environment.NewLine + oResults.MessagesToString());
            }
            oRespView.SetView(filter, oRespTable);
            // Duplicate respondent numbers in the view cause an error unless ignoreUniqueError is
            // true.
            if (ignoreUniqueError == false && oRespView.HasUniqueNumbering == false)
            {
                throw new Exception(oRespView.UniqueNumberingError);
            }

            // Check count, the filter eliminates all respondents
            if (oRespView.Count == 0)
            {
                throw new Exception("The respondent filter removed all respondents.");
            }
            return oRespView;
        }
        #endregion

        #region IDisposable Members

        public abstract void Dispose();

        #endregion
    }
}
