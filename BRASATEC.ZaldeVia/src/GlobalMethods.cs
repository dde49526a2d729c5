using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The program's static helpers: number and text conversion, HTML and CSV formatting, question and
    /// exercise names, loops, files and folders of the study. The members that open dialogs and the start's
    /// members live in the other partial files of this class.
    /// </summary>
    public static partial class GlobalMethods
    {
        private const string PAPER_AND_PENCIL_FOLDER = "Paper-and-Pencil";
        private const string CAPI_PACKAGE_EXTENSION = ".capi";

        #region Numbers

        /// <summary>
        /// True when strValue is a number. bCurrentCulture reads it with the user's number format (as typed in
        /// the program's windows); false reads the invariant format the study and data files use. Blank or
        /// null text is not a number.
        /// </summary>
        public static bool IsDouble(this string strValue, out double dValue, bool bCurrentCulture)
        {
            dValue = 0.0;
            if (String.IsNullOrWhiteSpace(strValue))
            {
                return false;
            }

            return Double.TryParse(strValue.Trim(), NumberStyles.Float,
                bCurrentCulture ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture, out dValue);
        }

        public static bool IsDouble(this string strValue, bool bCurrentCulture)
        {
            double dValue;
            return IsDouble(strValue, out dValue, bCurrentCulture);
        }

        public static bool IsDouble(this string strValue)
        {
            return IsDouble(strValue, false);
        }

        /// <summary>
        /// Reads a number in the format IsDouble describes. Null text throws ArgumentNullException and text
        /// that is not a number throws FormatException, as CTextStream.ReadLineDouble expects.
        /// </summary>
        public static double StringToDouble(this string strValue, bool bCurrentCulture)
        {
            if (strValue == null)
            {
                throw new ArgumentNullException("strValue", "The value is missing.");
            }

            return Double.Parse(strValue.Trim(), NumberStyles.Float,
                bCurrentCulture ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
        }

        public static double StringToDouble(this string strValue)
        {
            return StringToDouble(strValue, false);
        }

        /// <summary>
        /// A number as the program's grids show it: the shortest text that reads back as the same value.
        /// </summary>
        public static string DoubleToString(double dValue)
        {
            return dValue.ToString("R", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Cuts the decimal places of a number written as text down to lMaxDecimals (no rounding); text
        /// without a decimal point is left as it is.
        /// </summary>
        public static void TruncateExtraDecimalPlaces(ref string strValue, int lMaxDecimals)
        {
            if (String.IsNullOrEmpty(strValue))
            {
                return;
            }

            int lPoint = strValue.IndexOf('.');
            if (lPoint < 0)
            {
                return;
            }

            int lDecimals = strValue.Length - lPoint - 1;
            if (lDecimals > lMaxDecimals)
            {
                strValue = lMaxDecimals > 0 ? strValue.Substring(0, lPoint + 1 + lMaxDecimals) : strValue.Substring(0, lPoint);
            }
        }

        /// <summary>
        /// The share lCurrent is of lTotal, scaled to dScale (100 for a percentage), as the whole number a
        /// progress bar takes; never more than dScale, and 0 for an empty total.
        /// </summary>
        public static int ToPercentage(long lCurrent, long lTotal, double dScale = 100.0)
        {
            if (lTotal <= 0)
            {
                return 0;
            }

            double dPercent = lCurrent * dScale / lTotal;
            if (dPercent > dScale)
            {
                dPercent = dScale;
            }

            return dPercent < 0 ? 0 : (int)dPercent;
        }

        /// <summary>
        /// Reads a base-26 letter number (A = 1 ... Z = 26, AA = 27), as alphabetic respondent numbers are
        /// written; letters are read without regard to case and other characters are skipped.
        /// </summary>
        public static long ConvertBase26ToDecimal(string strValue)
        {
            long lValue = 0;
            foreach (char c in (strValue ?? "").ToUpperInvariant())
            {
                if (c >= 'A' && c <= 'Z')
                {
                    lValue = lValue * 26 + (c - 'A' + 1);
                }
            }

            return lValue;
        }

        /// <summary>
        /// The text of lValue padded on the left with zeros to lWidth characters, so a fixed-width field can
        /// be written again in place.
        /// </summary>
        public static string GetPaddedString(long lValue, int lWidth)
        {
            return lValue.ToString(CultureInfo.InvariantCulture).PadLeft(lWidth, '0');
        }

        /// <summary>
        /// The export width of a field holding a position in a list of lCount items: the number of digits of
        /// lCount.
        /// </summary>
        public static int GetMaxListExportWidth(int lCount)
        {
            return Math.Max(1, lCount).ToString(CultureInfo.InvariantCulture).Length;
        }

        #endregion

        #region Text and HTML

        /// <summary>
        /// The text with its HTML tags removed and its character entities decoded, trimmed.
        /// </summary>
        public static string StripHtml(string strText)
        {
            if (String.IsNullOrEmpty(strText))
            {
                return "";
            }

            string strResult = Regex.Replace(strText, @"<br\s*/?>", " ", RegexOptions.IgnoreCase);
            strResult = Regex.Replace(strResult, @"<[^>]*>", "");
            return HttpUtility.HtmlDecode(strResult).Trim();
        }

        /// <summary>
        /// A label for an export: stripped of HTML when bStripHtml is set, trimmed either way.
        /// </summary>
        public static string TrimHtml(string strText, bool bStripHtml)
        {
            if (strText == null)
            {
                return "";
            }

            return bStripHtml ? StripHtml(strText) : strText.Trim();
        }

        public static string RemoveLineBreaks(string strText)
        {
            return strText == null ? "" : Regex.Replace(strText, @"\r\n|\r|\n", "");
        }

        /// <summary>
        /// Shows multi-line text in a one-line text box: each line break becomes the two characters \n,
        /// which SingleToMultiLine turns back.
        /// </summary>
        public static string MultiToSingleLine(string strText)
        {
            return strText == null ? "" : Regex.Replace(strText, @"\r\n|\r|\n", @"\n");
        }

        public static string SingleToMultiLine(string strText)
        {
            return strText == null ? "" : strText.Replace(@"\n", "\r\n");
        }

        /// <summary>
        /// The label of a list item, level or attribute that has no label of its own: its text without HTML,
        /// on one line.
        /// </summary>
        public static string GetLabelFromText(string strText)
        {
            return Regex.Replace(StripHtml(strText), @"\s+", " ");
        }

        /// <summary>
        /// A random text of lLength characters drawn from strChars.
        /// </summary>
        public static string GetRandomString(int lLength, string strChars, Random oRandom)
        {
            var sb = new StringBuilder(lLength);
            for (int i = 0; i < lLength; i++)
            {
                sb.Append(strChars[oRandom.Next(strChars.Length)]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Escapes the characters that DataTable.Select's LIKE treats as wildcards or brackets.
        /// </summary>
        public static string EscapeLikeValue(string strValue)
        {
            var sb = new StringBuilder();
            foreach (char c in strValue ?? "")
            {
                switch (c)
                {
                    case '[':
                    case ']':
                    case '*':
                    case '%':
                        sb.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The SHA-256 hash of a file's content as lower-case hex.
        /// </summary>
        public static string SHA256Hash(string strFilename)
        {
            using (var oSha = SHA256.Create())
            using (var oStream = File.OpenRead(strFilename))
            {
                return String.Concat(oSha.ComputeHash(oStream).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// URL-encodes the fields of a form post ("name=value&amp;...") as UTF-8 bytes.
        /// </summary>
        public static byte[] MakePostData(IDictionary<string, string> oPostData)
        {
            string strData = String.Join("&", oPostData.Select(kvp => HttpUtility.UrlEncode(kvp.Key) + "=" + HttpUtility.UrlEncode(kvp.Value ?? "")));
            return Encoding.UTF8.GetBytes(strData);
        }

        #endregion

        #region CSV

        /// <summary>
        /// A CSV field: quoted, with inner quotes doubled, when it holds a comma, a quote or a line break.
        /// </summary>
        public static string FormatCsvString(string strValue)
        {
            if (strValue == null)
            {
                return "";
            }

            if (strValue.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + strValue.Replace("\"", "\"\"") + "\"";
            }

            return strValue;
        }

        /// <summary>
        /// A number for a CSV file with at most lMaxDecimals decimal places; text that is not a number is
        /// written as a CSV string.
        /// </summary>
        public static string FormatCsvNumber(string strValue, int lMaxDecimals)
        {
            double dValue;
            if (!IsDouble(strValue, out dValue, false))
            {
                return FormatCsvString(strValue);
            }

            string strNumber = dValue.ToString("0.###############", CultureInfo.InvariantCulture);
            TruncateExtraDecimalPlaces(ref strNumber, lMaxDecimals);
            return strNumber;
        }

        /// <summary>
        /// A date and time for a CSV file as "yyyy-MM-dd HH:mm:ss"; text that is not a date is written as a
        /// CSV string.
        /// </summary>
        public static string FormatCsvDateTime(string strValue)
        {
            DateTime dtValue;
            if (DateTime.TryParse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
            {
                return dtValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return FormatCsvString(strValue);
        }

        /// <summary>
        /// One CSV line of the values; DBNull and null are empty fields.
        /// </summary>
        public static string FormatForCSV(object[] aoValues)
        {
            return String.Join(",", aoValues.Select(o => o == null || o is DBNull ? "" : FormatCsvString(Convert.ToString(o, CultureInfo.InvariantCulture))));
        }

        #endregion

        #region Questions, exercises and data

        /// <summary>
        /// Reads the translation strTransId from a language file. A translated text replaces strCurrent and the
        /// id is taken out of dictUnusedTransIds (the ids of the file not used yet); an untranslated unit (its
        /// target empty) keeps strCurrent, and an id the file does not hold keeps strCurrent and is reported
        /// through oCallback under its readable name strHrName.
        /// </summary>
        public static string ImportLanguage(string strTransId, string strCurrent, string strHrName, ILanguageFile oLangFile,
            Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback)
        {
            if (!oLangFile.TransUnitExists(strTransId))
            {
                if (oCallback != null)
                {
                    oCallback.SendMessage(strHrName + "no translation found (" + strTransId + ")");
                }
                return strCurrent;
            }

            if (dictUnusedTransIds != null)
            {
                dictUnusedTransIds.Remove(strTransId);
            }

            string[] astrUnit = oLangFile.GetTransUnit(strTransId);
            string strTranslation = astrUnit.Length > 1 ? astrUnit[1] : astrUnit[0];
            if (oCallback != null)
            {
                oCallback.SendMessage(strHrName + "imported");
            }
            return string.IsNullOrEmpty(strTranslation) ? strCurrent : strTranslation;
        }

        /// <summary>
        /// The exercise an exercise question belongs to: the question name before its last underscore
        /// ("CBC1_Random3" belongs to "CBC1"); a name without one is its own exercise name.
        /// </summary>
        public static string ExerciseNameFromQName(string strQName)
        {
            if (strQName == null)
            {
                return "";
            }

            int lIdx = strQName.LastIndexOf('_');
            return lIdx < 0 ? strQName : strQName.Substring(0, lIdx);
        }

        /// <summary>
        /// The value of a respondent's data field as exports write it (the stored text; "" when empty).
        /// </summary>
        public static string GetExportValue(RespondentRecord oRespRec, string strSymbolName)
        {
            return oRespRec.GetNonNullString(strSymbolName);
        }

        /// <summary>
        /// Splits a respondent's design field ("CBC3_12_2": exercise id, design id, designer version); a part
        /// that is missing is "".
        /// </summary>
        public static void ParseRespDesignInfo(string strValue, ref string strExerciseId, ref string strDesignId, ref string strDesignerVersion)
        {
            string[] astrParts = (strValue ?? "").Split('_');
            strExerciseId = astrParts.Length > 0 ? astrParts[0] : "";
            strDesignId = astrParts.Length > 1 ? astrParts[1] : "";
            strDesignerVersion = astrParts.Length > 2 ? astrParts[2] : "";
        }

        /// <summary>
        /// Question types whose names the question manager registers with the name manager: all but the
        /// Start question (a reserved name, which a new study does not register either) and the exercise
        /// questions, whose exercises register them.
        /// </summary>
        public static bool IsQTypeManagedByNameMgr(EQuestionType.Enum enumType)
        {
            return enumType != EQuestionType.Enum.START && !IsExerciseQuestionType(enumType);
        }

        /// <summary>
        /// Skips may go to any question but a page break and the questions inside a conjoint or MaxDiff
        /// exercise, which the exercise shows in its own order.
        /// </summary>
        public static bool IsValidSkipToQuestionType(EQuestionType.Enum enumType)
        {
            return enumType != EQuestionType.Enum.PAGE_BREAK && !IsExerciseQuestionType(enumType);
        }

        /// <summary>
        /// The questions an exercise creates, names and opens in its own settings screen.
        /// </summary>
        public static bool IsExerciseQuestionType(EQuestionType.Enum enumType)
        {
            switch (enumType)
            {
                case EQuestionType.Enum.ACA_RATING:
                case EQuestionType.Enum.ACA_IMPORTANCE:
                case EQuestionType.Enum.ACA_PAIR:
                case EQuestionType.Enum.ACA_CALIBRATION:
                case EQuestionType.Enum.ACA_UNACCEPTABLE:
                case EQuestionType.Enum.CBC_RANDOM_TASK:
                case EQuestionType.Enum.CBC_FIXED_TASK:
                case EQuestionType.Enum.CVA:
                case EQuestionType.Enum.MAXDIFF:
                case EQuestionType.Enum.ACBC_BYO:
                case EQuestionType.Enum.ACBC_SCREENING:
                case EQuestionType.Enum.ACBC_UNACCEPTABLE:
                case EQuestionType.Enum.ACBC_MUST_HAVE:
                case EQuestionType.Enum.ACBC_CHOICE_TASK:
                case EQuestionType.Enum.ACBC_CALIBRATION:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A study name must start with a letter, hold only letters, digits and underscores, and be at most
        /// 24 characters long (it names the study's files and server folder).
        /// </summary>
        public static bool IsValidStudyName(string strName, ref string strError)
        {
            if (String.IsNullOrEmpty(strName))
            {
                strError = "The study name must not be empty.";
                return false;
            }
            if (strName.Length > 24)
            {
                strError = "The study name '" + strName + "' is longer than 24 characters.";
                return false;
            }
            if (!Regex.IsMatch(strName, "^[A-Za-z][A-Za-z0-9_]*$"))
            {
                strError = "The study name '" + strName + "' must start with a letter and contain only letters, numbers and underscores.";
                return false;
            }

            strError = "";
            return true;
        }

        /// <summary>
        /// False, with an error result built from strFormat ({0} the question type, {1} its name), when the
        /// question is on a page that a loop repeats.
        /// </summary>
        public static bool VerifyQuestionNotInLoop(CStudy oStudy, IQuestion oQuestion, string strFormat, out CVerifyResult oResult)
        {
            oResult = null;
            int lIdx = oStudy.QuestionManager.GetQuestionIndex(oQuestion.Name);
            List<CLoop> oLoops = lIdx < 0 ? null : oStudy.QuestionManager.GetLoopsGivenIndex(lIdx);
            if (oLoops == null || oLoops.Count == 0)
            {
                return true;
            }

            oResult = new CVerifyResult(CVerifyResult.ERRORLEVEL_ERROR,
                String.Format(strFormat, EQuestionType.EnumToString(oQuestion.QuestionType), oQuestion.Name));
            return false;
        }

        /// <summary>
        /// Adds a warning for each exercise that needs a design file the study folder does not hold: CBC
        /// exercises with random tasks, and every CVA and MaxDiff exercise.
        /// </summary>
        public static void CheckDesignFileExists(CVerifyResultCollection oResults)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            string strStudyFile = oStudy.Path + "\\" + oStudy.Name;

            for (int i = 0; i < oStudy.CBCManager.Count; i++)
            {
                CCbcExercise oExercise = oStudy.CBCManager.GetExercise(i);
                if (oExercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, null) > 0 && !File.Exists(strStudyFile + oExercise.DesignFileNameSuffix))
                {
                    oResults.Add(new CVerifyResult(CVerifyResult.ERRORLEVEL_WARNING, "CBC exercise '" + oExercise.Name + "' - The design file does not exist.  Generate the design before fielding the study."));
                }
            }

            for (int i = 0; i < oStudy.CVAManager.Count; i++)
            {
                CCvaExercise oExercise = oStudy.CVAManager.GetExercise(i);
                if (!File.Exists(strStudyFile + oExercise.DesignFileNameSuffix))
                {
                    oResults.Add(new CVerifyResult(CVerifyResult.ERRORLEVEL_WARNING, "CVA exercise '" + oExercise.Name + "' - The design file does not exist.  Generate the design before fielding the study."));
                }
            }

            for (int i = 0; i < oStudy.MaxDiffManager.Count; i++)
            {
                CMaxDiffExercise oExercise = oStudy.MaxDiffManager.GetExercise(i);
                if (!File.Exists(strStudyFile + oExercise.DesignFileNameSuffix))
                {
                    oResults.Add(new CVerifyResult(CVerifyResult.ERRORLEVEL_WARNING, "MaxDiff exercise '" + oExercise.Name + "' - The design file does not exist.  Generate the design before fielding the study."));
                }
            }
        }

        /// <summary>
        /// The names of every field an export can hold: the system fields, then those of the passwords, merged
        /// fields, pass-in fields, questions, lists and exercises, in the order the export symbol manager
        /// loads them.
        /// </summary>
        public static List<string> GetAllExportSymbolNames()
        {
            var oNames = new List<string>();
            new CSystemExportSymbolManager().GetAllSymbolNames(oNames);
            foreach (string strListener in new[] { "CPasswordManager", "CMergedFieldManager", "CPassInFieldManager", "CQuestionManager",
                "CListManager", "CCVAManager", "CACAManager", "CCBCManager", "CMaxDiffManager", "CAcbcManager" })
            {
                var oManager = CGlobalVariables.Singleton.EventManager.GetListener(strListener) as IManageExportSymbols;
                if (oManager != null)
                {
                    oManager.GetAllSymbolNames(oNames);
                }
            }
            return oNames;
        }

        /// <summary>
        /// Writes segment variables into the respondent data: each of oNewVars replaces the variable at the same
        /// position of oOldVars, or is added when oOldVars has none there. A failure is shown to the user over
        /// oOwner.
        /// </summary>
        public static void UpdateSegVarsToDb(System.Windows.Forms.IWin32Window oOwner, List<CSegmentVariable> oOldVars, List<CSegmentVariable> oNewVars)
        {
            RespondentsDataTable oActive = RespondentsDataTable.ActiveRespondentsDataTable;
            RespondentsDataTable oTable = oActive ?? RespondentsDataTable.GetRespondentsDataTable();
            try
            {
                for (int i = 0; i < oNewVars.Count; i++)
                {
                    if (i < oOldVars.Count)
                    {
                        oTable.UpdateSegmentVariable(oOldVars[i], oNewVars[i]);
                    }
                    else
                    {
                        oTable.AddSegmentVariable(oNewVars[i]);
                    }

                    if (!String.IsNullOrEmpty(oTable.LastError))
                    {
                        System.Windows.Forms.MessageBox.Show(oOwner, oTable.LastError, GlobalStrings.ST_PROGRAM_TITLE,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        return;
                    }
                }
            }
            finally
            {
                if (oActive == null)
                {
                    oTable.Dispose();
                }
            }
        }

        /// <summary>
        /// Forgets the open study once it has been closed; its managers stop listening for events.
        /// </summary>
        public static void DestroyGlobalStudy()
        {
            if (CGlobalVariables.Singleton.Study != null)
            {
                CGlobalVariables.Singleton.Study.TearDown();
            }
            CGlobalVariables.Singleton.Study = null;
        }

        #endregion

        #region Loops

        /// <summary>
        /// The number of visits of a loop: the item count of its list's parent list.
        /// </summary>
        private static int GetLoopVisits(CLoop oLoop)
        {
            var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            CPredefinedList oParent = oListMgr.GetParentListByName(oLoop.ListName);
            return oParent == null ? 0 : oParent.Count;
        }

        /// <summary>
        /// Every combination of visit numbers (1-based) of the loops, the first loop changing slowest: loops of
        /// 2 and 3 visits give {1,1}, {1,2}, {1,3}, {2,1} ... No loops give one empty combination.
        /// </summary>
        public static IEnumerable<int[]> IterateLoops(IEnumerable<CLoop> oLoops)
        {
            int[] alVisits = oLoops.Select(GetLoopVisits).ToArray();
            if (alVisits.Any(v => v <= 0))
            {
                yield break;
            }

            int[] alCurrent = Enumerable.Repeat(1, alVisits.Length).ToArray();
            while (true)
            {
                yield return (int[])alCurrent.Clone();

                int lPos = alVisits.Length - 1;
                while (lPos >= 0 && alCurrent[lPos] == alVisits[lPos])
                {
                    alCurrent[lPos] = 1;
                    lPos--;
                }
                if (lPos < 0)
                {
                    yield break;
                }
                alCurrent[lPos]++;
            }
        }

        /// <summary>
        /// Calls oLoad once for each loop instance a symbol is repeated in, with the loop suffix of its name
        /// (".2.1": the visit numbers, outermost loop first); with no loops (null or empty) once with "".
        /// oLoops comes innermost loop first, as CQuestionManager.GetLoopsGiven* return it.
        /// </summary>
        public static void LoadLoopedUploadSymbol(List<CLoop> oLoops, Action<string> oLoad)
        {
            if (oLoops == null || oLoops.Count == 0)
            {
                oLoad("");
                return;
            }

            foreach (int[] alVisits in IterateLoops(Enumerable.Reverse(oLoops)))
            {
                oLoad("." + String.Join(".", alVisits));
            }
        }

        #endregion

        #region Files and folders

        /// <summary>
        /// Renames (moves) a file, replacing a file of the new name; false when the file could not be renamed.
        /// </summary>
        public static bool RenameFile(string strOldFilename, string strNewFilename)
        {
            try
            {
                if (File.Exists(strNewFilename))
                {
                    File.Delete(strNewFilename);
                }
                File.Move(strOldFilename, strNewFilename);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the files of diSource into diTarget (created when missing, files overwritten), and its
        /// subfolders too when bRecursive is set.
        /// </summary>
        public static void CopyFolder(DirectoryInfo diSource, DirectoryInfo diTarget, bool bRecursive)
        {
            if (!diSource.Exists)
            {
                return;
            }

            Directory.CreateDirectory(diTarget.FullName);
            foreach (FileInfo fi in diSource.GetFiles())
            {
                fi.CopyTo(Path.Combine(diTarget.FullName, fi.Name), true);
            }

            if (bRecursive)
            {
                foreach (DirectoryInfo diSub in diSource.GetDirectories())
                {
                    CopyFolder(diSub, new DirectoryInfo(Path.Combine(diTarget.FullName, diSub.Name)), true);
                }
            }
        }

        /// <summary>
        /// Remembers the folder the user last chose, where the next file dialog opens.
        /// </summary>
        public static void SaveCurDirFromPath(string strPath)
        {
            if (!String.IsNullOrEmpty(strPath))
            {
                CGlobalVariables.Singleton.CurrentDirectory = strPath;
            }
        }

        public static void SaveCurDirFromFilename(string strFilename)
        {
            SaveCurDirFromPath(Path.GetDirectoryName(strFilename));
        }

        private static string GetPaperAndPencilFolder(string strExerciseName)
        {
            return Path.Combine(Path.Combine(CGlobalVariables.Singleton.Study.Path, PAPER_AND_PENCIL_FOLDER), strExerciseName);
        }

        /// <summary>
        /// True when the study folder holds paper-and-pencil files made for the exercise.
        /// </summary>
        public static bool PaperAndPencilFilesExist(string strExerciseName)
        {
            string strFolder = GetPaperAndPencilFolder(strExerciseName);
            return Directory.Exists(strFolder) && Directory.EnumerateFileSystemEntries(strFolder).Any();
        }

        public static void DeletePaperAndPencilFiles(string strExerciseName)
        {
            string strFolder = GetPaperAndPencilFolder(strExerciseName);
            if (Directory.Exists(strFolder))
            {
                Directory.Delete(strFolder, true);
            }
        }

        /// <summary>
        /// True when the study folder holds CAPI packages (*.capi) made from the current design.
        /// </summary>
        public static bool CapiPackageFilesExist()
        {
            string strPath = CGlobalVariables.Singleton.Study.Path;
            return Directory.Exists(strPath) && Directory.EnumerateFiles(strPath, "*" + CAPI_PACKAGE_EXTENSION).Any();
        }

        public static void DeleteCapiPackageFiles()
        {
            string strPath = CGlobalVariables.Singleton.Study.Path;
            if (!Directory.Exists(strPath))
            {
                return;
            }

            foreach (string strFile in Directory.GetFiles(strPath, "*" + CAPI_PACKAGE_EXTENSION))
            {
                File.Delete(strFile);
            }
        }

        /// <summary>
        /// The user's folder of the program's documents (the styles library lives there too).
        /// </summary>
        private static string GetUserDocumentsFolder()
        {
            return Path.Combine(FileMethods.GetSpecialFolder(Environment.SpecialFolder.Personal), @"Fabrikam Labs\BRASATEC Web");
        }

        /// <summary>
        /// Where the sample studies are installed for the user.
        /// </summary>
        public static string GetSamplesFolder()
        {
            return Path.Combine(GetUserDocumentsFolder(), "Samples");
        }

        /// <summary>
        /// Where new studies go unless the user picks another folder.
        /// </summary>
        public static string GetDefaultStudiesFolder()
        {
            return Path.Combine(GetUserDocumentsFolder(), "Studies");
        }

        /// <summary>
        /// The document folder of the local test web server (LocalWeb beside the program), where test studies are
        /// laid out.
        /// </summary>
        public static string GetLocalWebFolderLoc()
        {
            return Path.Combine(CGlobalVariables.Singleton.ApachePath, "htdocs");
        }

        [System.Runtime.InteropServices.DllImport("mpr.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int WNetGetConnection(string strLocalName, StringBuilder sbRemoteName, ref int lLength);

        /// <summary>
        /// The UNC form (\\server\share\...) of a file on a mapped network drive; other paths are returned as their
        /// full path.
        /// </summary>
        public static string GetUNCPath(string strFilename)
        {
            string strFull = Path.GetFullPath(strFilename);
            if (strFull.Length < 2 || strFull[1] != ':' || Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return strFull;
            }

            try
            {
                var sbRemote = new StringBuilder(512);
                int lLength = sbRemote.Capacity;
                if (WNetGetConnection(strFull.Substring(0, 2), sbRemote, ref lLength) == 0)
                {
                    return sbRemote.ToString().TrimEnd('\\') + strFull.Substring(2);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // No network-drive service on this system: the full path is the answer.
                return strFull;
            }

            return strFull;
        }

        /// <summary>
        /// A folder for temporary files of the program, created when missing.
        /// </summary>
        public static string GetTempFolder()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "BRASATEC");
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }

        /// <summary>
        /// Runs the shell's verb (Open, explore ...) on a file or folder; returns "" or the error message.
        /// On Unix, where Mono's shell execute does not hand a URL on, xdg-open opens the file, folder or URL.
        /// </summary>
        public static string ShellExecute(string strVerb, string strFile, ProcessWindowStyle enumStyle, string strArguments = "", string strWorkingDirectory = "")
        {
            try
            {
                bool bUnix = Environment.OSVersion.Platform == PlatformID.Unix;
                var oStartInfo = new ProcessStartInfo(bUnix ? "xdg-open" : strFile)
                {
                    Verb = strVerb,
                    WindowStyle = enumStyle,
                    Arguments = bUnix ? "\"" + strFile + "\"" : strArguments ?? "",
                    WorkingDirectory = strWorkingDirectory ?? "",
                    UseShellExecute = !bUnix
                };
                Process.Start(oStartInfo);
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #endregion
    }
}
