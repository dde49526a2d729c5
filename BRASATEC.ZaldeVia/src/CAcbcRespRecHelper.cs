using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// This helper class is used to encapsulate ACBC respondent record processing.
    /// </summary>
    public class CAcbcRespRecHelper
    {
        /// <summary>
        /// The serializer.
        /// </summary>
        private static readonly Lazy<JavaScriptSerializer> RespRecUnpacker =
            new Lazy<JavaScriptSerializer>(() => new JavaScriptSerializer());

        /// <summary>
        /// The designs prefix.
        /// </summary>
        private const string Prefix = "sys_ACBC_";

        /// <summary>
        /// Initializes a new instance of the <see cref="CAcbcRespRecHelper" /> class.
        ///</summary>
        public CAcbcRespRecHelper()
        {
            ExerciseName = "";
        }

        /// <summary>
        /// Gets or sets the name of the exercise to which this instance applies.
        /// </summary>
        /// <value>
        /// The name of the exercise.
        /// </value>
        public string ExerciseName { get; set; }

        /// <summary>
        /// This methods converts the .dat file style array of numbers into a CDoubleArray
        /// Example of a .dat file array of numbers is [1,2,3]
        /// </summary>
        /// <param name="strValue">A comma-separated string of numbers.</param>
        /// <returns>An array of numeric values.</returns>
        public CDoubleArray DatFileArrayToCDoubleArray(string strValue)
        {
            List<string> oList = DatFileArrayToCStringArray(strValue);

            CDoubleArray oValues = new CDoubleArray();
            oValues.SetSize(oList.Count);
            for (int i = 0; i < oValues.Count; i++)
            {
                oValues[i] = GlobalMethods.StringToDouble(oList[i], false);
            }

            return oValues;
        }

        /// <summary>
        /// This method converts the .dat file style array of numbers into a CLongArray.
        /// Example of a .dat file array of numbers is [1,2,3].
        /// </summary>
        /// <param name="strValue">A comma-separated string of numbers.</param>
        /// <returns>An array of numbers.</returns>
        public CLongArray DatFileArrayToCLongArray(string strValue)
        {
            List<string> oList = DatFileArrayToCStringArray(strValue);

            CLongArray oValues = new CLongArray();
            oValues.SetSize(oList.Count);
            for (int i = 0; i <= oValues.Count - 1; i++)
            {
                oValues[i] = Convert.ToInt32(oList[i]);
            }

            return oValues;
        }

        /// <summary>
        /// This methods converts the .dat file style array of numbers into a List of Strings.
        /// Example of a .dat file array of numbers is [1,2,3]
        /// </summary>
        /// <param name="strValue">A comma-separated string of numbers.</param>
        /// <returns>An array of values.</returns>
        public List<string> DatFileArrayToCStringArray(string strValue)
        {
            // Strips exactly one leading and one trailing character, which are expected to be the
            // brackets. For example, "[1,2,3]" gives "1","2","3". An input of "[]" gives a single
            // empty string, not an empty list.
            string[] vArray = strValue.Split(new char[] { ',' });
            int lLength = vArray.Length;
            List<string> oList = new List<string>();

            if (lLength > 0)
            {
                vArray[0] = vArray[0].Substring(1);
                int lLastRecord = vArray[lLength - 1].Length;
                vArray[lLength - 1] = vArray[lLength - 1].Substring(0, lLastRecord - 1);

                for (int i = 0; i <= lLength - 1; i++)
                {
                    oList.Add(vArray[i]);
                }
            }
            return oList;
        }

        /// <summary>
        ///  Convert a string of the format [[1,2,3],[2,3,2]] to a List of strings.
        ///  The brackets are ignored when parsing.
        /// </summary>
        /// <param name="strValue">The string to parse.</param>
        /// <returns>The list of values to parse.</returns>
        public List<string> DatFileArrayArrayToCStringArray(string strValue)
        {
            List<string> oList = new List<string>();
            if (strValue == "[]")
            {
                return oList;
            }

            // Strips "[[" and "]]" and splits on "],[". For example, "[[1,2],[3]]" gives "1,2" and
            // "3".
            strValue = strValue.Substring(2);
            strValue = strValue.Substring(0, strValue.Length - 2);
            string[] vArray = strValue.Split(new [] { "],[", }, StringSplitOptions.None);
            int lLength = vArray.GetUpperBound(0) + 1;

            if (lLength > 0)
            {
                for (int i = 0; i < lLength; i++)
                {
                    oList.Add(vArray[i]);
                }
            }
            return oList;
        }

        /// <summary>
        /// This method unpacks the string of unpacked designs.
        /// </summary>
        /// <param name="oRespRec">The respondent record to unpack.</param>
        /// <returns>A string of designs.</returns>
        public List<double[]> UnpackDesigns(RespondentRecord oRespRec)
        {
            // Design 1 holds the base list. Without it the method returns null instead of an empty
            // list.
            string key = GetDesignKey(1);
            if (!oRespRec.Schema.Columns.Contains(key)
                || oRespRec.IsEmpty(key))
            {
                return null;
            }
            var oDesigns = RespRecUnpacker.Value.Deserialize<List<double[]>>(oRespRec.GetString(key));

            key = GetDesignKey(2);
            var index = 2;
            // Keys 2, 3 and so on are read in order until a column is missing. Each one updates or
            // extends the list.
            while (oRespRec.Schema.Columns.Contains(key))
            {
                if (oRespRec.NotEmpty(key))
                {
                    var additionalDesigns = RespRecUnpacker.Value.Deserialize<double[][]>(oRespRec.GetString(key));

                    if (additionalDesigns.Length != 0)
                    {
                        int i;
                        // Each extra design's first element is its one-based design number.
                        // Leading entries whose number fits the current list replace that slot,
                        // for example number 2 replaces index 1. The remaining entries are
                        // appended in order.
                        for (i = 0; i < additionalDesigns.Length && additionalDesigns[i][0] <= oDesigns.Count; i++)
                        {
                            var source = additionalDesigns[i];
                            oDesigns[(int)source[0] - 1] = source;
                        }

                        oDesigns.AddRange(additionalDesigns.Skip(i));
                    }
                }

                index++;
                key = GetDesignKey(index);
            }

            return oDesigns;
        }

        /// <summary>
        /// This method unpacks the string of rejected designs.
        /// </summary>
        /// <param name="oRespRec">The respondent record to unpack.</param>
        /// <returns>An array of rejected design numbers.</returns>
        public int[] UnpackRejectedDesigns(RespondentRecord oRespRec)
        {
            // A SortedSet drops duplicates across rejected-design fields and returns the numbers
            // in ascending order.
            var rejectedDesignNums = new SortedSet<int>();
            int i;
            for (i = 1; oRespRec.Schema.Columns.Contains(GetRejectedKey(i)); i++)
            {
                if (oRespRec.NotEmpty(GetRejectedKey(i)))
                {
                    foreach (var designNumber in RespRecUnpacker.Value.Deserialize<int[]>(oRespRec.GetString(GetRejectedKey(i))))
                    {
                        rejectedDesignNums.Add(designNumber);
                    }
                }
            }

            return rejectedDesignNums.ToArray();
        }

        /// <summary>
        /// This method returns a field name for the BYO for the given attribute.
        /// </summary>
        /// <param name="lAttIdx">The attribute of interest.</param>
        /// <returns>A field name for the BYO.</returns>
        public string GetByoKey(int lAttIdx)
        {
            // Attribute indexes are zero-based, while field names are one-based. For example,
            // index 0 gives "<exercise>_BYO_1".
            return this.ExerciseName + "_BYO_" + (lAttIdx + 1);
        }

        /// <summary>
        /// This method returns the key/field name for the BYO data.
        /// </summary>
        /// <returns>The BYO key.</returns>
        public string GetSysByoKey()
        {
            return Prefix + this.ExerciseName + "_byo";
        }

        /// <summary>
        /// This method returns a field name for the BYO Prices for the given attribute.
        /// </summary>
        /// <param name="lAttIdx">The attribute of interest.</param>
        /// <returns>A field name for the BYO Prices.</returns>
        public string GetByoPricesKey(int lAttIdx)
        {
            return Prefix + ExerciseName + "_BYO_" + (lAttIdx + 1) + "_prices";
        }

        /// <summary>
        /// This method returns a field name for the calibration marked response.
        /// </summary>
        /// <param name="lCalibIdx">The zero-based index of the calibration task.</param>
        /// <returns>A field name for the calibration data.</returns>
        public string GetCalibKey(int lCalibIdx)
        {
            return this.ExerciseName + "_Calibration" + (lCalibIdx + 1);
        }

        /// <summary>
        /// This method returns a field name for the calibration seen info.
        /// </summary>
        /// <param name="lCalidIdx">The zero-based index of the calibration task.</param>
        /// <returns>A field name for the calibration data.</returns>
        public string GetCalibSeenKey(int lCalidIdx)
        {
            return GetCalibKey(lCalidIdx) + "_shown";
        }

        /// <summary>
        /// This method generates a field name for a choice task.
        /// </summary>
        /// <param name="lTaskNum">The one-based choice task number.</param>
        /// <returns>A field name for the choice task.</returns>
        public string GetChoiceTaskKey(int lTaskNum)
        {
            return this.ExerciseName + "_ChoiceTask" + lTaskNum;
        }

        /// <summary>
        /// Returns the prefix for both the unpacked designs and the rejected design
        /// information.
        /// </summary>
        /// <returns>A prefix for the design information.</returns>
        public string GetDesignPrefix()
        {
            return Prefix + ExerciseName + "_design";
        }

        /// <summary>
        /// This method returns the key/field name for the unpacked designs.
        /// </summary>
        /// <param name="lNum">The design number.</param>
        /// <returns>The unpacked designs key.</returns>
        public string GetDesignKey(int lNum)
        {
            return GetDesignPrefix() + lNum;
        }

        /// <summary>
        /// This method returns the field name for the zero-based MustHave numbered one zero-based attribute.
        /// </summary>
        /// <param name="lMustHaveIdx">The zero-based MustHave attribute of interest.</param>
        /// <returns>A field name for the MustHave.</returns>
        public string GetMustHaveKey(int lMustHaveIdx)
        {
            return this.ExerciseName + "_MustHave" + (lMustHaveIdx + 1);
        }

        /// <summary>
        /// This method returns the key/field name for the rejected designs.
        /// </summary>
        /// <param name="lNum">The rejected designs number.</param>
        /// <returns>The rejected designs key.</returns>
        public string GetRejectedKey(int lNum)
        {
            return Prefix + ExerciseName + "_rejected" + lNum;
        }

        /// <summary>
        /// Returns the key/field name for the piped-in prices.
        /// </summary>
        /// <param name="iNum">The task number.</param>
        /// <returns>The piped-in prices key.</returns>
        public string GetPriceLevelsKey(int iNum)
        {
            return Prefix + ExerciseName + "_pricelevels" + iNum;
        }

        /// <summary>
        /// This method generates a field name for a screener response with an integer suffix appended.
        /// </summary>
        /// <param name="lTaskIdx">The zero-based index of the screener response task.</param>
        /// <param name="lConceptIdx">The zero-based index of the control question.</param>
        /// <returns>The field name for the screener task.</returns>
        public string GetScreenerKey(int lTaskIdx, int lConceptIdx)
        {
            // Both indexes become one-based. For example, task 0 and concept 2 give
            // "<exercise>_Screener1_3".
            return this.ExerciseName + "_Screener" + (lTaskIdx + 1) + "_" + (lConceptIdx + 1);
        }

        /// <summary>
        /// This method generates a field name for a screener seen variable.
        /// </summary>
        /// <param name="lTaskIdx">The zero-based index of the screener task.</param>
        /// <returns>The field name for the screener seen variable.</returns>
        public string GetScreenersSeenKey(int lTaskIdx)
        {
            return this.ExerciseName + "_Screener" + (lTaskIdx + 1) + "_shown";
        }

        /// <summary>
        /// This method returns the key/field name for the system attributes.
        /// </summary>
        /// <returns>The system attributes.</returns>
        public string GetSysAttsKey()
        {
            return Prefix + ExerciseName + "_atts";
        }

        /// <summary>
        /// This method returns the prefix for the choice tasks with no numerical suffix.
        /// </summary>
        /// <returns>A prefix for the choice tasks.</returns>
        public string GetTournamentPrefix()
        {
            return this.ExerciseName + "_ChoiceTask";
        }

        /// <summary>
        /// This method returns the key/field name for the choice task.
        /// </summary>
        /// <param name="lTaskIdx">The zero-based index of the choice task to generate a number for.</param>
        /// <returns>The do record key for the design.</returns>
        public string GetTournamentKey(int lTaskIdx)
        {
            return GetTournamentPrefix() + (lTaskIdx + 1);
        }

        /// <summary>
        /// This method generates a field name for the choice task seen metric.
        /// </summary>
        /// <param name="lTaskIdx">The zero-based index of the choice task to generate a number for.</param>
        /// <returns>The field name for the choice task seen metric.</returns>
        public string GetTournamentSeenKey(int lTaskIdx)
        {
            return GetTournamentKey(lTaskIdx) + "_shown";
        }

        /// <summary>
        /// This method returns a field name for the unacceptable numbered zero-based attribute.
        /// </summary>
        /// <param name="lUnacceptableIdx">The zero-based unacceptable of interest.</param>
        /// <returns>A field name for the unacceptable.</returns>
        public string GetUnacceptableKey(int lUnacceptableIdx)
        {
            return this.ExerciseName + "_Unacceptable" + (lUnacceptableIdx + 1);
        }
    }
}
