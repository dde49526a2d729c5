/*
 * All of the work happens once, in the constructor. A single declaration list is filled, pushed
 * into a table row by row, then cleared and refilled for the next table, so the four tables are
 * finished one after another in a fixed order. The column definitions are created once: the survey
 * table gets the original instances and each later table gets clones. FindAllRowsWithAll needs no
 * instance. It takes any one of these tables and runs an unanchored LIKE filter over its key
 * column, which lets a caller turn a partial name into the matching help rows.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Builds four read-only lookup tables of script function help, one per script kind: survey
	/// scripts, constructed-list instructions, data generator scripts, and data generator functions
	/// that are only available in Perl. All four tables share the same four-column layout and are
	/// keyed by function name.
	/// </summary>
	public class CDynamicLanguageResources
	{
		/// <summary>
		/// These indices must match the order of the columns passed to Columns.AddRange in the
		/// constructor. Callers that read row items by position depend on that order, so the
		/// columns and these constants must be changed together.
		/// </summary>
		public const int FunctionNameColumn = 0;
		/// <summary>
		/// Position 1 holds the declaration's QuickInfo text. This is a single string per function,
		/// unlike columns 2 and 3, which hold one entry per overload.
		/// </summary>
		public const int FunctionInfoColumn = 1;
		/// <summary>
		/// This column holds one entry per overload, stored as a string array.
		/// </summary>
		public const int MemberInfoColumn = 2;
		/// <summary>
		/// This column holds one entry per overload, stored as an array of string arrays, one inner
		/// array per overload.
		/// </summary>
		public const int ParameterInfoColumn = 3;

		/// <summary>
		/// Each of these properties is assigned once, in the constructor. Its rows are loaded and
		/// accepted before the constructor returns.
		/// </summary>
		public DataTable BrasatecScriptFunctionInfo { get; private set; }
		/// <summary>
		/// Filled second, after the survey table, from the same reused declaration list. It shares
		/// no DataColumn instance with the other tables, because its columns are clones.
		/// </summary>
		public DataTable ListScriptFunctionInfo { get; private set; }
		/// <summary>
		/// Filled third. Its Value row is independent of the survey table's Value row even though
		/// both use the same name, because keys are unique only within one table.
		/// </summary>
		public DataTable DataGeneratorScriptFunctionInfo { get; private set; }
		/// <summary>
		/// Filled last. The constructor never merges this table with
		/// DataGeneratorScriptFunctionInfo, so the two generator tables stay separate sets of rows.
		/// </summary>
		public DataTable DataGeneratorPerlOnlyScriptFunctionInfo { get; private set; }

        /// <summary>
        /// Each table is built with the same steps: create the columns, set the primary key, load
        /// one row per declaration, then accept the changes. The declaration list is cleared and
        /// refilled for each table. This does not affect tables already loaded, because each row
        /// stores the values returned by GetMemberListInfo and GetParameterListInfo at the time it
        /// is loaded.
        /// </summary>
        public CDynamicLanguageResources()
        {
            // This instance goes into the survey table directly and also serves as the template
            // that every later key column is cloned from. Anything set on it before the first
            // clone therefore reaches all four tables.
            DataColumn colFunctionName = new DataColumn("function-name", typeof(string));
            // The name must be unique. Together with the primary key, this means each table can
            // hold at most one row per function name. With the default case-insensitive table
            // setting, names that differ only in letter case also count as the same name.
            colFunctionName.Unique = true;

            // Holds one plain string per row. No uniqueness is set on it, so two functions may
            // carry identical summary text, as GetValue and Value do.
            DataColumn colFunctionInfo = new DataColumn("function-info", typeof(string));

            // The value from GetMemberListInfo must be assignable to string[], and the value from
            // GetParameterListInfo must be assignable to string[][]. Otherwise LoadDataRow fails
            // when it converts the row.
            DataColumn colMemberInfo = new DataColumn("member-info", typeof(string[]));

            // A jagged array type lets each inner array have its own length. This matters because
            // overloads of one function take different numbers of parameters, for example one and
            // two for Round.
            DataColumn colParameterInfo = new DataColumn("parameter-info", typeof(string[][]));

            // 200 is only an initial capacity. The list grows past it if needed, and after each
            // Clear it is reused for the smaller tables.
            List<CDynamicFunctionDeclaration> oFunctionDeclarations = new List<CDynamicFunctionDeclaration>(200);

            // The survey table is created first and receives the original column instances. This
            // is why the three later tables must work with clones.
            BrasatecScriptFunctionInfo = new DataTable();
            // The columns must belong to the table before PrimaryKey can name one of them, which
            // is why the key is set only after this call.
            BrasatecScriptFunctionInfo.Columns.AddRange(new DataColumn[] { colFunctionName, colFunctionInfo, colMemberInfo, colParameterInfo });
            // The primary key lets LoadDataRow look up an existing row by name, and it is also the
            // column that FindAllRowsWithAll searches.
            BrasatecScriptFunctionInfo.PrimaryKey = new DataColumn[] { colFunctionName };

            // All rows of this table are loaded between BeginInit and EndInit.
            BrasatecScriptFunctionInfo.BeginInit();

            // Each overload's string array lists parameters as alternating name and description
            // pairs, so its length is always even. For example, Abs has one pair ("Num",
            // description), which gives a length of 2. An overload with no parameters uses an
            // empty array. Overloads are listed from fewest parameters to most. Descriptions may
            // contain HTML tags such as <br/>, <em> and <strong>, and they are stored exactly as
            // written.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Abs", "Returns the absolute value.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the absolute value of Num.", new string[] { "Num", "the number to compute the absolute value. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." }),
                }));

            // Zero pairs, so this function is shown without arguments. A search for "Attribute"
            // returns this row together with CBCAttributeLabel and CBCAttributeValue, because the
            // match may fall anywhere in the name.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAAttribute", "Returns the text for the attribute label within the ACARating or ACAImportance questions.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the text for the attribute label within the ACARating or ACAImportance questions.", new string[] {} ),
                }));

            // An escaped quote (\") inside these strings is part of the text that is shown to the
            // user.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACABest", "Within the ACAImportance question, returns the level text for the \"best\" level rated from the previous ACARating question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Within the ACAImportance question, returns the level text for the \"best\" level rated from the previous ACARating question.", new string[] {} ),
                }));

            // Two overloads, with arrays of 4 and 6 strings. The second repeats the ACAExercise
            // and AttributeNumber pairs and adds RankNumber, so the optional rank is expressed as
            // an extra overload rather than an optional parameter.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACABestLevelLabel", "Returns the label for best attribute level of a specified attribute number and an optional rank. Rank number of 2 returns second-best attribute level.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns label for best attribute level of AttributeNumber in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its best level label." } ),
                    new CDynamicFunctionOverload("Returns label for best attribute level of AttributeNumber in ACAExercise based on RankNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its best level label of the specified rank.", "RankNumber", "the rank value to retrieve for the level label." } ),
                }));

            // The Label and Value forms are separate keys. A search for "BestLevel" returns four
            // rows: ACABestLevelLabel, ACABestLevelValue, ACAPriorsBestLevelLabel and
            // ACAPriorsBestLevelValue.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACABestLevelValue", "Returns the value for best attribute level of a specified attribute number and an optional rank. Rank number of 2 returns second-best attribute level.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns value for best attribute level of AttributeNumber in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its best level value." } ),
                    new CDynamicFunctionOverload("Returns value for best attribute level of AttributeNumber in ACAExercise based on RankNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its best level value of the specified rank.", "RankNumber", "the rank value to retrieve for the level value." } ),
                }));

            // No parameters. The search text "ACACal" returns this row and ACACalMin only, because
            // no other survey name contains it.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACACalMax", "Used in ACACalibration to display maximum ACACalibration value used.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Used in ACACalibration to display maximum ACACalibration value used.", new string[] {} ),
                }));

            // The Min and Max names differ only in their last letters, which is enough for
            // distinct keys. Only an identical name, ignoring case, would make LoadDataRow replace
            // a row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACACalMin", "Used in ACACalibration to display minimum ACACalibration value used.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Used in ACACalibration to display minimum ACACalibration value used.", new string[] {} ),
                }));

            // A search for "Importance" returns this row and ACAStrictImportance. "ACAImp" returns
            // only this row, because in the Least and Most names "Imp" follows other letters.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAImportance", "Returns the importance score for the attribute, as specified by attribute number. May be used after the ACAImportance question section.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the importance score for the attribute, as specified by AttributeNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise." } ),
                }));

            // Arrays of 2 and 4 strings: ACAExercise alone, then ACAExercise plus RankNumber. The
            // search text "ImpAtt" returns the four Least and Most rows declared here and below.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACALeastImpAttLabel", "Returns label for the least important attribute and an optional rank. Rank number of 2 returns second-least important attribute.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns label for the least important attribute in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise." } ),
                    new CDynamicFunctionOverload("Returns label for the least important attribute in ACAExercise based on RankNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "RankNumber", "the rank value to retrieve for the level label." } ),
                }));

            // Same parameter shape as the label form. The two rows differ only by key and text, so
            // editing one leaves the other unchanged.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACALeastImpAttValue", "Returns value for the least important attribute and an optional rank. Rank number of 2 returns second-least important attribute.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns value for the least important attribute in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise." } ),
                    new CDynamicFunctionOverload("Returns value for the least important attribute in ACAExercise based on RankNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "RankNumber", "the rank value to retrieve for the level value." } ),
                }));

            // A search for "Most" returns this row and ACAMostImpAttValue. Case is ignored, so
            // "most" returns the same two rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAMostImpAttLabel", "Returns label for the most important attribute and an optional rank. Rank number of 2 returns second-most important attribute.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns label for the most important attribute in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise." } ),
                    new CDynamicFunctionOverload("Returns label for the most important attribute in ACAExercise based on RankNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "RankNumber", "the rank value to retrieve for the level label." } ),
                }));

            // Its rank overload has 4 strings, with RankNumber as the second pair after
            // ACAExercise.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAMostImpAttValue", "Returns value for the least important attribute and an optional rank. Rank number of 2 returns second-most important attribute.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns value for the most important attribute in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise." } ),
                    new CDynamicFunctionOverload("Returns value for the most important attribute in ACAExercise based on RankNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "RankNumber", "the rank value to retrieve for the level value." } ),
                }));

            // A single overload of 4 strings. Unlike ACABestLevelLabel there is no RankNumber
            // form, so the help lists only the two-argument call.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAPriorsBestLevelLabel", "Returns the best level label for attribute number, based only on Priors information.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the best level label for AttributeNumber, based only on Priors information.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its best level label." } ),
                }));

            // The search text "Priors" returns this row and the three other ACAPriors rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAPriorsBestLevelValue", "Returns the best level value for attribute number, based only on Priors information.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the best level value for AttributeNumber, based only on Priors information.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its best level value." } ),
                }));

            // A search for "Worst" returns five rows: ACAPriorsWorstLevelLabel,
            // ACAPriorsWorstLevelValue, ACAWorst, ACAWorstLevelLabel and ACAWorstLevelValue.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAPriorsWorstLevelLabel", "Returns the worst level label for attribute number, based only on Priors information.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the worst level label for AttributeNumber, based only on Priors information.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its worst level label." } ),
                }));

            // One overload of two pairs, length 4: ACAExercise, then AttributeNumber. This is the
            // same order that every ACA function here uses for those two names.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAPriorsWorstLevelValue", "Returns the worst level value for attribute number, based only on Priors information.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the worst level value for AttributeNumber, based only on Priors information.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its worst level value." } ),
                }));

            // Both Importance rows take ACAExercise and AttributeNumber in that order. Nothing
            // links the rows, so each row's text is edited on its own.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAStrictImportance", "Returns the strict importance score for the attribute, as specified by attribute number. May be used after the ACAImportance question section.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the strict importance score for the attribute, as specified by AttributeNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise." } ),
                }));

            // Three pairs, so its single parameter array has length 6: ACAExercise,
            // AttributeNumber and LevelNumber, each followed by its description.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAUtility", "Returns the part-worth utility for the attribute and level, as specified by attribute number and level number. May be used after the ACAImportance question section.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the part-worth utility for the attribute and level, as specified by AttributeNumber and LevelNumber in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise.", "LevelNumber", "level number in the attribute." } ),
                }));

            // The search text "ACAWorst" returns this row plus ACAWorstLevelLabel and
            // ACAWorstLevelValue, because the pattern also matches names that start with it.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAWorst", "Within the ACAImportance question, returns the level text for the \"worst\" level rated from the previous ACARating question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Within the ACAImportance question, returns the level text for the \"worst\" level rated from the previous ACARating question.", new string[] {} ),
                }));

            // Arrays of 4 and 6 strings. The second adds only the RankNumber pair at the end, so
            // the shared pairs keep the same positions in both forms.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAWorstLevelLabel", "Returns the label for worst attribute level of a specified attribute number and an optional rank. Rank number of 2 returns second-worst attribute level.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns label for worst attribute level of AttributeNumber in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its worst level label." } ),
                    new CDynamicFunctionOverload("Returns label for worst attribute level of AttributeNumber in ACAExercise based on RankNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its worst level label of the specified rank.", "RankNumber", "the rank value to retrieve for the level label." } ),
                }));

            // The last ACA row. A search for "ACA" returns every ACA-prefixed row declared above,
            // but not the ACBC rows that follow, since "ACBC" does not contain "ACA".
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACAWorstLevelValue", "Returns the value for worst attribute level of a specified attribute number and an optional rank. Rank number of 2 returns second-worst attribute level.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns value for worst attribute level of AttributeNumber in ACAExercise.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its worst level value." } ),
                    new CDynamicFunctionOverload("Returns value for worst attribute level of AttributeNumber in ACAExercise based on RankNumber.", new string[] { "ACAExercise", "name of the ACA exercise.", "AttributeNumber", "attribute number of the ACA exercise to retrieve its worst level value of the specified rank.", "RankNumber", "the rank value to retrieve for the level value." } ),
                }));


            // Two pairs: ACBCExercise, then AttributeNumber. A search for "BYO" returns this row,
            // ACBCBYOValue and BYOCondText.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCBYOLabel", "Returns the level label selected in the BYO question for the indicated attribute number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the level label selected in the BYO question for the indicated AttributeNumber in the ACBCExercise.", new string[] { "ACBCExercise", "name of the ACBC exercise.", "AttributeNumber", "attribute number of the ACBC exercise to retrieve its level label." } ),
                }));

            // Same shape as the label form: an array length of 4 gives two name and description
            // pairs.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCBYOValue", "Returns the level value selected in the BYO question for the indicated attribute number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the level value selected in the BYO question for the indicated AttributeNumber in the ACBCExercise.", new string[] { "ACBCExercise", "name of the ACBC exercise.", "AttributeNumber", "attribute number of the ACBC exercise to retrieve its level value." } ),
                }));

            // No parameters. A search for "Current" returns this row, ACBCCurrentChoiceTask,
            // ACBCCurrentScreener, CBCCurrentTask and MaxDiffCurrentSet.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCCurrentCalibration", "Returns the index of the current Calibration Concept. Needs to be used inside of an ACBC Calibration.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the index of the current Calibration Concept. Needs to be used inside of an ACBC Calibration.", new string[] {} ),
                }));

            // The search text "ChoiceTask" returns this row and ACBCNumChoiceTasks.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCCurrentChoiceTask", "Returns the index of the current Choice Task. Needs to be used inside of an ACBC ChoiceTask.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the index of the current Choice Task. Needs to be used inside of an ACBC ChoiceTask.", new string[] {} ),
                }));

            // A search for "Screener" returns this row and ACBCNumScreeners.
            // ACBCNumScreenedInConcepts is not returned, because "Screened" differs from
            // "Screener".
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCCurrentScreener", "Returns the index of the current Screening Task. Needs to be used inside of an ACBC Screener.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the index of the current Screening Task. Needs to be used inside of an ACBC Screener.", new string[] {} ),
                }));

            // Three pairs, length 6. A search for "MustHave" returns this row, ACBCMustHaveRules
            // and ACBCMustHaveText.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCIsMustHave", "Determines if the attribute and level specified has been declared a \"Must Have.\"",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns true if the AttributeNumber and LevelNumber has been declared a \"Must Have\" for ACBCExercise.", new string[] { "ACBCExercise", "name of the ACBC exercise.", "AttributeNumber", "attribute number of the ACBC exercise.", "LevelNumber", "level number in the attribute of the ACBC exercise." } ),
                }));

            // Same three pairs as ACBCIsMustHave. The summary's note about price values is help
            // text only and does not change the stored parameter names.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCIsUnacceptable", "Determines if the attribute and level specified has been declared a \"Unacceptable.\"  If referencing a Summed Price attribute, specify a price value rather than the level number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns true if the AttributeNumber and LevelNumber has been declared a \"Unacceptable\" for ACBCExercise.", new string[] { "ACBCExercise", "name of the ACBC exercise.", "AttributeNumber", "attribute number of the ACBC exercise.", "LevelNumber", "level number in the attribute of the ACBC exercise." } ),
                }));

			// An empty parameter array, so zero pairs. A search for "Calibration" returns this
			// row, ACBCCurrentCalibration and ACBCCalibrationText.
			oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCNumCalibrations", "Returns the total number of Calibration Concepts. Can use this inside of a ACBCCalibration. If used outside of an ACBCCalibration needs to have the ACBCExerciseName passed as a parameter.",
				new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the total number of Calibration Concepts. Can use this inside of a ACBCCalibration. If used outside of an ACBCCalibration needs to have the ACBCExerciseName passed as a parameter.", new string[] {} ),
                }));

            // Also zero pairs. The search text "ACBCNum" returns this row, ACBCNumCalibrations,
            // ACBCNumScreenedInConcepts and ACBCNumScreeners.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCNumChoiceTasks", "Returns the total number of Choice Tasks. Can use this inside of a ACBCChoiceTask. If used outside of an ACBCChoiceTask needs to have the ACBCExerciseName passed as a parameter.",
				new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the total number of Choice Tasks. Can use this inside of a ACBCChoiceTask. If used outside of an ACBCChoiceTask needs to have the ACBCExerciseName passed as a parameter.", new string[] {} ),
                }));

            // One pair, length 2: the exercise name is the only argument.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCNumScreenedInConcepts", "Returns the total number of Product Concepts marked \"a possibility\" by the respondent.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the total number of Product Concepts marked \"a possibility\" by the respondent in ACBCExercise.", new string[] { "ACBCExercise", "name of the ACBC exercise." } ),
                }));

			// Zero pairs. The two spaces after the first sentence are kept, because the loading
			// loop passes each string through unchanged.
			oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCMustHaveRules", "Displays all previous \"Must Have\" rules.  Must be used within an ACBC Must Have question.",
				new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Displays all previous \"Must Have\" rules.  Must be used within an ACBC Must Have question.", new string[] {} ),
                }));

            // The search text "Text" matches many rows, among them this one, ACBCUnacceptableText,
            // ACBCCalibrationText, BYOCondText, ErrText and TextExists. Short search strings
            // therefore give broad results.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCMustHaveText", "Displays \"Must Have\" question text from \"No Rules Exist\" and \"Rules Exist\" labels.  Must be used within an ACBC Must Have question.",
				new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Displays \"Must Have\" question text from \"No Rules Exist\" and \"Rules Exist\" labels.  Must be used within an ACBC Must Have question.", new string[] {} ),
                }));

			// A search for "Unacceptable" returns this row, ACBCIsUnacceptable and
			// ACBCUnacceptableRules.
			oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCUnacceptableText", "Displays \"Unacceptable\" question text from \"No Rules Exist\" and \"Rules Exist\" labels.  Must be used within an ACBC Unacceptable question.",
				new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Displays \"Unacceptable\" question text from \"No Rules Exist\" and \"Rules Exist\" labels.  Must be used within an ACBC Unacceptable question.", new string[] {} ),
                }));

            // A search for "Rules" returns this row and ACBCMustHaveRules, and no others.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCUnacceptableRules", "Displays all previous \"Unacceptable\" rules.  Must be used within an ACBC Unacceptable question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Displays all previous \"Unacceptable\" rules.  Must be used within an ACBC Unacceptable question.", new string[] {} ),
                }));

            // Written as new string[] { } with a space inside. This is the same empty array as {}
            // and gives zero pairs.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCCalibrationText", "Displays ACBC Calibration question text from the Concept Text settings area.  Must be used within an ACBC Calibration question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Displays ACBC Calibration question text from the Concept Text settings area.  Must be used within an ACBC Calibration question.", new string[] { } ),
                }));

			// Zero pairs. With case-insensitive keys, Rows.Find("acbcnumscreeners") finds this
			// row, just as FindAllRowsWithAll does.
			oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCNumScreeners", "Returns the total number of Screening Tasks. Can use this inside of a ACBCScreener. If used outside of an ACBCScreener needs to have the ACBCExerciseName passed as a parameter.",
				new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the total number of Screening Tasks. Can use this inside of a ACBCScreener. If used outside of an ACBCScreener needs to have the ACBCExerciseName passed as a parameter.", new string[] {} ),
                }));

            // Two pairs, 4 strings: ACBCExercise and AttributeNumber. A search for "Winner"
            // returns this row and ACBCWinnerValue.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCWinnerLabel", "Returns the level label for the choice tournament winner for the indicated attribute number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the level label for the choice tournament winner for AttributeNumber in ACBCExercise.", new string[] { "ACBCExercise", "name of the ACBC exercise.", "AttributeNumber", "attribute number of the ACBC exercise to retrieve its level label." } ),
                }));

            // The last ACBC row. A search for "ACBC" returns every ACBC-prefixed row from
            // ACBCBYOLabel to here.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ACBCWinnerValue", "Returns the level value for the choice tournament winner for the indicated attribute number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the level value for the choice tournament winner for AttributeNumber in ACBCExercise.", new string[] { "ACBCExercise", "name of the ACBC exercise.", "AttributeNumber", "attribute number of the ACBC exercise to retrieve its level value." } ),
                }));

            // One pair, QuestionName. This row and Shown both take a single QuestionName, so both
            // have parameter arrays of length 2.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Answered", "Determines if the question was answered by the respondent.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Is true if QuestionName was answered by the respondent, false otherwise.", new string[] { "QuestionName", "the question to be checked if answered." } ),
                }));

            // Zero pairs. A search for "Closed" returns this row, AreAllQuotaCellsClosed and
            // AreAnyQuotasClosed.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AreAllQuotasClosed", "Determines if all cells have been closed for all quotas.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns true if all cells have been closed for all quotas. This might be useful if you don't want to show a \"survey closed\" message but would like to skip the respondent to a different survey.", new string[] {} ),
                }));

            // One pair. The search text "AreAll" returns this row and AreAllQuotasClosed, because
            // both names start with it and the pattern is unanchored.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AreAllQuotaCellsClosed", "Determines if all cells have been closed for the specified quota.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Is true if all cells have been closed in QuotaCellName.", new string[] { "QuotaCellName", "the name of the quota cell." } ),
                }));

            // Zero pairs. A search for "Quota" returns eight rows: the three Are rows,
            // IsQuotaCellOpen and the four QuotaCell rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AreAnyQuotasClosed", "Determines if all cells have been closed in any quota.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns true if all cells have been closed in any quota.", new string[] {} ),
                }));

            // Zero pairs. A search for "Position" returns only this row, because parameter names
            // such as ConceptPositionNumber are stored in other columns and are never searched.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("BlockPosition", "Returns the current block number when used with a Randomized Block sequence.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the current block number when used with a Randomized Block sequence.", new string[] {} ),
                }));

            // One pair. The search text "ToNumber" returns this row, RoundToNumber and
            // StringToNumber.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("BooleanToNumber", "Converts a variable of type \"Boolean\" to type \"Number\" for use in BRASATEC Scripting.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Converts Variable of type \"Boolean\" to type \"Number\".", new string[] { "Variable", "the Boolean Variable to be converted to a Number Variable." } ),
                }));

            // Zero pairs. A search for "ro" returns Browser together with unrelated names such as
            // ProgressBar and Round, because the helper is a substring filter, not a word match.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Browser", "Returns information on respondent's browser.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns information on respondent's browser.", new string[] {} ),
                }));

            // Arrays of 4 and 8 strings. The second form adds XPos and YPos, so it jumps from two
            // pairs to four, with no three-pair form.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("BYOCondText", "Within a BYO question, returns the conditional text/graphic element for the specified conditional text number relationship from the conditional relationship table.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Within a BYO question, returns the conditional text/graphic element for the CondTextNumber relationship from the conditional relationship table for the specified ACBCExercise.", new string[] { "ACBCExercise", "name of the ACBC exercise.", "CondTextNumber", "conditional text number relationship from the conditional relationship table." } ),
                    new CDynamicFunctionOverload("Within a BYO question, returns the conditional text/graphic element for the CondTextNumber relationship from the conditional relationship table for the specified ACBCExercise.<br/>Conditional element is shown at position XPos YPos on the screen as a hovering graphic.", new string[] { "ACBCExercise", "name of the ACBC exercise.", "CondTextNumber", "conditional text number relationship from the conditional relationship table.", "XPos", "horizontal position for the hovering graphic.", "YPos", "vertical position for the hovering graphic." } ),
                }));

            // Two pairs. A search for "CBC" returns the CBC rows and also every ACBC row, because
            // "ACBC" contains "CBC".
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCAttributeLabel", "Returns the attribute label for the given attribute row position. Useful if the attribute position is randomized in the design.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the attribute label for the given AttributeRowPosition for the given CBCQuestionName.", new string[] { "CBCQuestionName", "name of the CBC question to retrieve the design and items.", "AttributeRowPosition", "position number of the attribute row." } ),
                }));

            // Three pairs, length 6. The underscore in its first parameter name is kept as
            // written.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCAttributeValue", "Returns the attribute value for the given attribute row position and level position. Useful if the attribute position is randomized in the design.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the attribute value for the given attribute row position and level position. Useful if the attribute position is randomized in the design.", new string[] { "ExerciseName_CBCQuestionName", "name of the CBC question.", "AttributePosition", "position number of the attribute", "LevelTextPosition", "position of the level text." } ),
                }));

            // Zero pairs. A search for "Task" returns this row, CBCTotalTasks,
            // ACBCCurrentChoiceTask and ACBCNumChoiceTasks.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCCurrentTask", "Returns the current task number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the current task number.", new string[] { } ),
                }));

            // A search for "Total" returns this row, DisplayTotal, ErrTotal and TotalPages.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCTotalTasks", "Returns the total number of tasks.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the total number of tasks.", new string[] {}),
                }));

            // Two pairs. A search for "Design" returns the three CBCDesign rows plus
            // MaxDiffDesignLabel and MaxDiffDesignValue.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCDesignConceptValue", "Returns the actual concept number from the design that is being displayed to the screen in ConceptPosition#. Position numbers will only differ if concept sorting is in place. This function is used when researchers want to customize the format of their CBC questions.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the actual concept number from the design that is being displayed to the screen in ConceptPositionNumber. Position numbers will only differ if concept sorting is in place.", new string[] { "CBCQuestionName", "name of the CBC question to retrieve the design and items.", "ConceptPositionNumber", "position number of the concept in the CBC question." } ),
                }));

            // Three pairs, length 6: the question name, the concept position and the level
            // position.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCDesignLevelText", "Returns the level text for the specified CBC question in the specified concept position and level position within the task. This function is used when researchers want to customize the format of their CBC questions.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the level text for CBCQuestionName in the specified ConceptPositionNumber and level position within the task.", new string[] { "CBCQuestionName", "name of the CBC question to retrieve the design and items.", "ConceptPositionNumber", "position number of the concept in the CBC question.", "LevelTextPosition", "level position within CBC task." } ),
                }));

            // Three pairs as well. A search for "LevelValue" returns this row plus the four ACA
            // rows whose names end in LevelValue.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCDesignLevelValue", "Returns the level value for the specified CBC question in the specified concept position and level position within the task.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the level value for CBCQuestionName in the specified ConceptPositionNumber and LevelTextPosition within the task.", new string[] { "CBCQuestionName", "name of the CBC question.", "ConceptPositionNumber", "position of the concept", "LevelValuePosition", "position of the level value." } ),
                }));

            // Zero pairs. Its single overload repeats the summary text word for word.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCNone", "Returns the \"None\" text for the CBC question (traditional \"None\" option only) and is only used in Shelf Facing Display CBC questions.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the \"None\" text for the CBC question (traditional \"None\" option only) and is only used in Shelf Facing Display CBC questions.", new string[] { } ),
                }));

            // Zero pairs. A search for "Version" returns this row, CVAVersion and MaxDiffVersion.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CBCVersion", "Returns the design version number and question name. This function is useful when creating paper-and-pencil interviews.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the design version number and question name. This function is useful when creating paper-and-pencil interviews.", new string[] {} ),
                }));

            // Two pairs, QuestionName then Value. A search for "Select" returns this row and
            // RadioSelect.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CheckSelect", "Returns HTML for a checkbox, for use within Free Format questions.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns HTML for a checkbox with QuestionName and a numeric Value associated with the item in the checkbox, for use within Free Format questions.", new string[] { "QuestionName", "the text to give the question.", "Value", "the numeric value to assign to this check box." } ),
                }));

            // One pair, Num. The long Num description is repeated in many rows, so changing it
            // here changes only the help for Ceiling.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Ceiling", "Rounds up to the closet integer.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Rounds Num up to the closet integer.", new string[] { "Num", "the number to round up. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Zero pairs. A search for "cva" in any case returns only this row of the survey
            // table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("CVAVersion", "Returns the design version number and question name. Only available within a CVA task.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the design version number and question name. Only available within a CVA task.", new string[] {} ),
                }));

            // Zero pairs. An exact lookup goes through the primary key: Rows.Find("Debug") returns
            // this row, and returns null for a name that was never loaded.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Debug", "Returns debug information for assistance with testing the questionnaire.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns debug information for assistance with testing the questionnaire.", new string[] {} ),
                }));

            // Three pairs, length 6. A search for "ListLabel" returns this row, ListLabel,
            // ListLabelsArray and FormatListLabels.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("DisplayListLabels", "Returns a string with every list member separated by a specified text with a specified final separator text prior to the last list item.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns a string with every list member in ListName separated by SeparatorText with FinalSeparatorText prior to the last list item", new string[] { "ListName", "the name of the predefined or constructed list.", "SeparatorText", "the text used to separate each list member.", "FinalSeparatorText", "the text to be inserted prior to the last list member." } ),
                }));

            // Three pairs: the two question names that bound the sum, then Width. A search for
            // "Display" returns this row and DisplayListLabels.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("DisplayTotal", "Returns a grayed out box displaying the total of all questions beginning with a specified question and ending with a specified question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns a grayed out box displaying the total of all questions beginning with FirstQuestionName and ending with LastQuestionName. Width refers to the width of the box that displays the result", new string[] { "FirstQuestionName", "the question name to begin summation.", "LastQuestionName", "the question name to end summation.", "Width", "the width of the box displaying the result." } ),
                }));

            // One pair, Text. A search for "url" finds this row whatever the case, because the
            // table compares strings case-insensitively.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("EncodeForUrl", "Converts characters that are not valid for use in URLs to URL-supported strings.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Converts characters in Text that are not valid for use in URLs to URL-supported characters.", new string[] { "Text", "the string to encode non-URL compatible characters." } ),
                }));

            // Zero pairs. A search for "Err" returns seven rows: ErrCurSum, ErrField, ErrMax,
            // ErrMin, ErrQname, ErrText and ErrTotal.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ErrCurSum", "Returns the current sum of the constant sum question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the current sum of the constant sum question.", new string[] {} ),
                }));

            // Zero pairs. A search for "Field" returns only this row of the survey table. The
            // generator's FieldName row belongs to a different table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ErrField", "Returns the question number on the page.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the question number on the page.", new string[] {} ),
                }));

            // A search for "Max" returns this row, ACACalMax and every MaxDiff row. ListMax
            // matches only when the list table is searched.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ErrMax", "Returns the maximum value allowed for the question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the maximum value allowed for the question.", new string[] {} ),
                }));

            // Zero pairs. A search for "Min" returns this row and ACACalMin in the survey table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ErrMin", "Returns the minimum value allowed for the question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the minimum value allowed for the question.", new string[] {} ),
                }));

            // Zero pairs. The lowercase "name" in the key is stored as written, but case is
            // ignored when names are compared.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ErrQname", "Returns the question name.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the question name.", new string[] {} ),
                }));

            // ErrText and ErrTotal below are separate keys, so each gets its own row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ErrText", "Returns the question-specific error message that is optionally specified at the question level.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the question-specific error message that is optionally specified at the question level.", new string[] {} ),
                }));

            // Zero pairs, like every Err row. None of the seven takes arguments, so all their
            // parameter arrays are empty.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ErrTotal", "Returns the base total amount that the responses to the constant sum question should be added.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the base total amount that the responses to the constant sum question should be added.", new string[] {} ),
                }));

            // Both summaries contain HTML markup, which is kept as written.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Exp", "Returns <em>e (2.71828183) raised to the specified power.</em>.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns <em>e (2.71828183)^Num</em>.", new string[] { "Num", "the number that specifies a power. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // One pair, Num. Floor and Ceiling share a parameter name and shape but remain
            // separately keyed rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Floor", "Rounds down to the closest integer.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Rounds Num down to the closest integer.", new string[] { "Num", "the number to round down. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Three pairs, 6 strings: ListName, BeforeText and AfterText.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("FormatListLabels", "Returns a string with all list members joined together with a specified text before each item and a specified text after each item.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns a string with all ListName members joined together with BeforeText before each item and AfterText after each item.", new string[] { "ListName", "the name of the predefined or constructed list.", "BeforeText", "the text to be inserted before each item", "AfterText", "the text to be inserted after each item." } ),
                }));

            // Four pairs, length 8: Num, ThousandSep, DecimalSep and Decimals, in that order. A
            // search for "Number" returns this row and others such as IsNumber, PageNumber and
            // NumberToString.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("FormatNumber", "Formats a number with commas and decimal places.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Formats Num with ThousandSep and DecimalSep and Decimals.", new string[] { "Num", "the number to format. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value.", "ThousandSep", "the string to use as a separator enclosed in double-quotes.", "DecimalSep", "the string to use as a separator enclosed in double-quotes.", "Decimals", "number of decimal places in the return value. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // One pair, FieldName. A search for "Value" returns many rows here, including
            // GetValue, SetValue, Value and every name that ends in Value.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("GetValue", "Returns a value from a data record for the given variable name.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the value from the current data record for FieldName.", new string[] { "FieldName", "the name of the field whose value will be returned." } ),
                }));

            // Zero pairs. A search for "Path" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("GraphicsPath", "Returns the system graphics path.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the system graphics path.", new string[] {} ),
                }));

            // Zero pairs. The uppercase "IP" prefix does not affect matching, so "ipaddress" also
            // finds this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("IPAddress", "Returns respondent's IP Address.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns respondent's IP Address.", new string[] {} ),
                }));

            // One pair. This overload has no trailing comma after it, unlike the others; both
            // forms are valid C# array initializers.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("IsNumber", "Determines if a specified string contains all digits.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Is true if the entire string is all digits, false otherwise.", new string[] { "String", "the string to be tested. Can be any question name that contains a string value<br/>or any string expression (including functions and concatenation operators)<br/>that returns a string value." } )
                }));

            // Two pairs, QuotaCellName then Value. A search for "Is" returns this row, IsNumber
            // and any name with "is" inside, such as ListHasParentMember.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("IsQuotaCellOpen", "Determines if the specified quota cell is open.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Is true if QuotaCellName with Value is open, false otherwise.", new string[] { "QuotaCellName", "the name of the quota cell.", "Value", "the value in the quota to check for openings." } ),
                }));

			// Zero pairs. The tabs at the start of this line are indentation only and have no
			// effect on the stored row.
			oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("JavaScript", "Returns true if the current respondent has JavaScript-enabled, false otherwise.",
				new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns true if the current respondent has JavaScript-enabled, false otherwise.", new string[] { } ),
                }));

            // One pair. A search for "Label" returns this row and every name that contains Label,
            // such as ListLabel and LoopLabel.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Label", "Returns the label that is associated with the answer to a single select response type question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the label that is associated with the answer to QuestionName.", new string[] { "QuestionName", "single select response type question." } ),
                }));

            // One pair. A search for "Length" returns this row and ListLength. SetListLength lives
            // in the list table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Length", "Returns the number of characters contained in a specified string.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the number of characters contained in String.", new string[] { "String", "the string to retrieve its length. Can be any question name that contains a string value<br/>or any string expression (including functions and concatenation operators)<br/>that returns a string value." } ),
                }));

            // One pair, URL. A search for "Link" returns only this row of the survey table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("LinkButton", "Returns an HTML \"submit\" button (this helps in linking surveys).",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns an HTML \"submit\" button to go to URL (this helps in linking surveys).", new string[] { "URL", "the URL to submit the current page when clicked." } ),
                }));

            // Two pairs, ListName then ParentMember, 4 strings in all.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ListHasParentMember", "Determines if the specified parent member exists in the specified list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Is true if ParentMember exists in ListName", new string[] { "ListName", "name of the constructed list to be checked.", "ParentMember", "the member number to check in ListName. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Two pairs, ListName then Index. An exact lookup by key returns only this row, while
            // a search for the same text also returns the longer ListLabel names.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ListLabel", "Returns the label of a specified member in a list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the label of Index in ListName", new string[] { "ListName", "name of the predefined or constructed list.", "Index", "member position in ListName." } ),
                }));

            // One pair. A search for "Array" returns this row and ListValuesArray.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ListLabelsArray", "Returns a comma-separated list of member labels enclosed in quotes",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns a comma-separated list of member labels enclosed in quotes from ListName.", new string[] { "ListName", "name of the predefined or constructed list." } ),
                }));

            // One pair. A search for "List" returns every row whose name contains List, such as
            // this one, DisplayListLabels and ListHasParentMember.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ListLength", "Returns the number of members in the list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the number of members in ListName.", new string[] { "ListName", "name of the predefined or constructed list." } ),
                }));

            // Two pairs. A search for "ListValue" returns this row and ListValuesArray.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ListValue", "Returns the value of a specified member in a list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the value of Index in ListName", new string[] { "ListName", "name of the predefined or constructed list.", "Index", "member position in ListName." } ),
                }));

            // One pair, so its parameter array has length 2, the same as ListLabelsArray's.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ListValuesArray", "Returns a comma-separated list of member values enclosed in quotes",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns a comma-separated list of member values enclosed in quotes from ListName.", new string[] { "ListName", "name of the predefined or constructed list." } ),
                }));

            // One pair. Any search text that is part of a two-letter key matches it, so "n" alone
            // returns Ln along with most other rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Ln", "Returns the natural (base <strong>e</strong>) logarithm of a number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the natural (base <strong>e</strong>) logarithm of Num.", new string[] { "Num", "the number whose logarithm is to be found. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // One pair. Digits in a key are ordinary characters. A search for "Log" returns only
            // this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Log10", "Returns the log base 10 of a number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the base 10 logarithm of Num.", new string[] { "Num", "the number whose logarithm is to be found. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Arrays of 0 and 2: the first form works on the current loop, and the second takes
            // LoopName.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("LoopIteration", "Returns the current iteration count for the list item of a loop.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the current iteration count for the list item for the current loop.", new string[] { } ),
                    new CDynamicFunctionOverload("Returns the current iteration count for the list item for LoopName.", new string[] { "LoopName", "name of the loop." } ),
                }));

            // The same 0-then-2 shape as LoopIteration, so both overloads are listed.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("LoopLabel", "Returns the label for the list item for a loop.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the label for the list item for the current loop.", new string[] { } ),
                    new CDynamicFunctionOverload("Returns the label for the list item for LoopName.", new string[] { "LoopName", "name of the loop." } ),
                }));

            // The third row with that shape. Only the key and texts distinguish it from the two
            // above.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("LoopValue", "Returns the value for the list item for a loop.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the value for the list item for the current loop.", new string[] { } ),
                    new CDynamicFunctionOverload("Returns the value for the list item for LoopName.", new string[] { "LoopName", "name of the loop." } ),
                }));

            // Zero pairs. A search for "Set" returns this row, MaxDiffTotalSets, ProgressBarSet
            // and SetValue.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("MaxDiffCurrentSet", "Returns the current set number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the current set number.", new string[] {} ),
                }));

            // Two pairs: the MaxDiff question name, then PositionNumber.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("MaxDiffDesignLabel", "Returns the item text for the specified MaxDiff question for the specified position number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the item text for MaxDiffQuestionName for the specified PositionNumber.", new string[] { "MaxDiffQuestionName", "name of the MaxDiff question to retrieve the design and items.", "PositionNumber", "the position number in the MaxDiff Set." } ),
                }));

            // The same two pairs as the label form, in the same order.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("MaxDiffDesignValue", "Returns the item value for the specified MaxDiff question for the specified position number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the item value for MaxDiffQuestionName for the specified PositionNumber.", new string[] { "MaxDiffQuestionName", "name of the MaxDiff question to retrieve the design and items.", "PositionNumber", "the position number in the MaxDiff Set." } ),
                }));

            // Two pairs. A search for "Rank" returns this row and MaxDiffRankAttValue.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("MaxDiffRankAttLabel", "Returns the list item label for the item with the rank specified. So a rank of 1 would return the list item label with the highest MaxDiff Logit score.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the list item label for the item with the Rank specified in the MaxDiffExercise.", new string[] { "MaxDiffExercise", "name of the MaxDiff exercise to compute the logit scores.", "Rank", "the item label with the Rank to return."} ),
                }));

            // Two pairs: MaxDiffExercise, then Rank.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("MaxDiffRankAttValue", "Returns the list item value for the item with the rank specified. So a rank of 1 would return the list item value with the highest MaxDiff Logit score.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the list item value for the item with the Rank specified in the MaxDiffExercise.", new string[] { "MaxDiffExercise", "name of the MaxDiff exercise to compute the logit scores.", "Rank", "the item value with the Rank to return." } ),
                }));

            // Two pairs, MaxDiffExercise then ItemIndex. A search for "Score" returns only this
            // row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("MaxDiffScore", "Returns the MaxDiff Logit score for the item index of the list associated with exercise.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the MaxDiff Logit score for the ItemIndex of the list associated with MaxDiffExercise", new string[] { "MaxDiffExercise", "name of the MaxDiff exercise to compute the logit scores.", "ItemIndex", "the index of the item in the MaxDiff exercise list." } ),
                }));

            // Zero pairs. A search for "MaxDiff" returns the eight MaxDiff rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("MaxDiffTotalSets", "Returns the total number of sets.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the total number of sets.", new string[] {} ),
                }));

            // Zero pairs. It has the same summary wording as CBCVersion, and only the key
            // separates the two rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("MaxDiffVersion", "Returns the design version number and question name. This function is useful when creating paper-and-pencil interviews.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the design version number and question name. This function is useful when creating paper-and-pencil interviews.", new string[] {} ),
                }));

            // Three pairs: String, BeginPosition and Length. No other survey name contains "mid"
            // in any case.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Mid", "Extracts a substring of a specified string.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Extracts a substring from String starting at BeginPosition and has Length.", new string[] { "String", "the string to be used to extract a substring. Can be any question name that contains a string value<br/>or any string expression (including functions and concatenation operators)<br/>that returns a string value.", "BeginPosition", "the starting character position of the substring.", "Length", "the number of characters in the substring." } ),
                }));

            // One pair. A search for "Boolean" returns this row and BooleanToNumber.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("NumberToBoolean", "Converts a variable of type \"Number\" to type \"Boolean\" for use in BRASATEC Scripting.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Converts Variable of type \"Number\" to type \"Boolean\".", new string[] { "Variable", "the Number Variable to be converted to a Boolean Variable." } ),
                }));

            // One pair. A search for "ToString" returns only this row, while "String" also returns
            // StringToNumber.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("NumberToString", "Converts a variable of type \"Number\" to type \"String\" for use in BRASATEC Scripting.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Converts Variable of type \"Number\" to type \"String\".", new string[] { "Variable", "the Number Variable to be converted to a String Variable." } ),
                }));

            // One pair. A search for "Num" returns this row and many others, such as RandNum,
            // RespNum and the ACBCNum rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("NumChecked", "Returns the number of response options checked in a specified question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the number response options checked in QuestionName", new string[] { "QuestionName", "a select, grid, or freeformat checkbox question." } ),
                }));

            // Zero pairs. A search for "System" returns this row and SystemTime.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("OperatingSystem", "Returns information on the current respondent's operating system.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns information on the current respondent's operating system.", new string[] {} ),
                }));

            // Zero pairs. A search for "Page" returns this row, PageTime and TotalPages.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("PageNumber", "Returns current page number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns current page number.", new string[] {} ),
                }));

            // Arrays of 2 and 4: a single PageNum, or a StartPage and EndPage range.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("PageTime", "Returns the time (in seconds) between StartPage and EndPage (integer values).  EndPage is optional.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the respondent's time on PageNum in seconds.", new string[] { "PageNum", "the page number" } ),
                    new CDynamicFunctionOverload("Returns the total respondent's time spent (in seconds) on pages between StartPage and EndPage inclusively", new string[] { "StartPage", "the beginning page number", "EndPage", "the last page number" } ),
                }));

            // These parameter names include literal double quotes, so the quotes appear in the
            // displayed name.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("PopUp", "Returns the HTML for a JavaScript pop-up.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the HTML for a JavaScript pop-up.", new string[] { "\"LinkText\"", "the text displayed on the web page.", "\"File.htm\"", "the HTML file that contains the text to be shown in the popup.", "Width", "the number of pixels for pop up window's width", "Height", "the number of pixels for the popup window's height" } ),
                }));

            // Two pairs, Num1 then Num2. The extra spaces before the closing brace are layout
            // only.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Power", "Returns a specified number raised to the specified power.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns Num1^Num2.", new string[] { "Num1", "the number to be raised to a power. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value.", "Num2", "the number that specifies a power. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value."  } ),
                }));

            // Zero pairs. A search for "ProgressBar" returns this row, ProgressBarOff and
            // ProgressBarSet.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ProgressBar", "Returns the progress bar to the screen.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the progress bar to the screen. Typically placed in the Global Header or Global Footer.", new string[] {} ),
                }));

            // Zero pairs. A search for "Off" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ProgressBarOff", "Turns off the progress bar on the page where it is placed.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Turns off the progress bar on the page where it is placed.", new string[] {} ),
                }));

            // One pair, Value, so its array has length 2.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ProgressBarSet", "Sets the progress bar to a specified value.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Sets the progress bar to Value.", new string[] { "Value", "the number to be set to the progress bar." } ),
                }));

            // Zero pairs. Its key equals a parameter name used in many other rows, but parameter
            // names are not keys, so there is no conflict.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("QuestionName", "Returns the name of the current question.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the name of the current question.", new string[] { } ),
                }));

            // Two pairs, QuotaName then Value. QuotaCellLimit and QuotaCellRemaining take the same
            // two.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("QuotaCellCompletes", "Returns number of completes in the quota cell.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns number of completes in QuotaName.", new string[] { "QuotaName", "the quota cell name to be checked.", "Value", "the value in the quota cell to check." } ),
                }));

            // The same two pairs. A search for "Limit" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("QuotaCellLimit", "Returns the quota cell limit.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the limit for QuotaName.", new string[] { "QuotaName", "the quota cell name to be checked.", "Value", "the value in the quota cell to check." } ),
                }));

            // One pair. A search for "Name" returns this row, QuestionName, StudyName and
            // ErrQname.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("QuotaCellName", "Returns the quota cell name to which the respondent has been assigned; returns empty string (nothing) if unassigned.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the quota cell name to which the respondent has been assigned in QuotaName; returns empty string (nothing) if unassigned.", new string[] { "QuotaName", "the quota to be checked." } ),
                }));

            // Two pairs. A search for "QuotaCell" returns six rows: the four QuotaCell rows,
            // IsQuotaCellOpen and AreAllQuotaCellsClosed.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("QuotaCellRemaining", "Returns the number of completes left to fill the quota cell. Returns 0 if quota cell is full.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the number of completes left to fill the QuotaName. Returns 0 if quota cell is full.", new string[] { "QuotaName", "the quota cell name to be checked.", "Value", "the value in the quota cell to check." } ),
                }));

            // Two pairs, QuestionName then Value, 4 strings.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("RadioSelect", "Returns HTML for a radio button, for use within Free Format questions.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns HTML for a radio button with QuestionName and a numeric or text Value associated with the item in the radio button, for use within Free Format questions.", new string[] { "QuestionName", "the text to give the question.", "Value", "the numeric or text value to assign to this radio button." } ),
                }));

            // Declarations are not required to be in alphabetical order, and the table does not
            // depend on their order. Lookups go through the primary key or a filter.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("RandNum", "Returns a random number using a specified seed and optional range.", 
                new CDynamicFunctionOverload[] {
                    new CDynamicFunctionOverload("Returns a uniform random decimal value between 0 and 1 with Seed as the seed value.", new string[] { "Seed", "the number used to calculate a starting value for the random number sequence." } ),
                    new CDynamicFunctionOverload("Returns a random integer value from Min to Max with Seed as the seed value.", new string[] { "Seed", "the number used to calculate a starting value for the random number sequence.", "Min", "the inclusive lower bound of the random number returned.", "Max", "the exclusive upper bound of the random number returned." } ),
                }));

            // Zero pairs. A search for "Remove" in this table returns only this row. The list
            // table's Remove row belongs to a different table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("RemovePrevious", "Removes the Previous button from the page where it is placed.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Removes the Previous button from the page where it is placed.", new string[] {} ),
                }));

            // Zero pairs. The Perl-only table also has a RespNum row, and the two rows are
            // independent.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("RespNum", "Returns the internal respondent number, a unique number that identifies the respondent.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the internal respondent number, a unique number that identifies the respondent.", new string[] { } ),
                }));

            // Arrays of 2 and 4: Num alone, then Num and Decimals. A search for "Round" returns
            // this row and RoundToNumber.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Round", "Rounds parameter to nearest integer or number of decimals.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Rounds Num to the nearest integer.", new string[] { "Num", "the number to be rounded. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                    new CDynamicFunctionOverload("Rounds Num to the number of Decimals.", new string[] { "Num", "the number to be rounded. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value.", "Decimals", "number of decimal places in the return value. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Arrays of 4 and 6: Num and Integer, then Decimals added. Integer here is a parameter
            // name, unrelated to the generator table's Integer key.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("RoundToNumber", "Rounds a number to the nearest specified number and number of decimals.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Rounds Num to the nearest Integer", new string[] { "Num", "the number to be rounded. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value.", "Integer", "the number to round to nearest. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                    new CDynamicFunctionOverload("Rounds Num to the nearest Integer and number of Decimals", new string[] { "Num", "the number to be rounded. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value.", "Integer", "the number to round to nearest. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value.", "Decimals", "number of decimal places in the return value. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Two pairs. The <em> markup in the overload text is stored exactly as written.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("SetValue", "Stores to the data record the value for the given variable name.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Stores to the data record the Value for FieldName. <em>Warning: will overwrite existing data in the target FieldName</em>", new string[] { "FieldName", "the name of the field whose value will be returned.", "Value", "the data to be stored."  } ),
                }));

            // One pair, QuestionName, length 2.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Shown", "Determines if the question has been seen by the respondent.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Is true if QuestionName has been seen by the respondent, or false if QuestionName was not seen by the respondent.", new string[] { "QuestionName", "the question to be checked if shown." } ),
                }));

            // One pair. A search for "Sq" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Sqrt", "Returns the square root of a number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the square root of Num.", new string[] { "Num", "the number to be square rooted. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value."} ),
                }));

            // One pair, Variable, the same parameter name that the other conversion rows use.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("StringToNumber", "Converts a variable of type \"String\" to type \"Number\" for use in BRASATEC Scripting.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Converts Variable of type \"String\" to type \"Number\".", new string[] { "Variable", "the String Variable to be converted to a Number Variable." } ),
                }));

            // Zero pairs. A search for "Study" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("StudyName", "Returns the name of a study.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the name of a study.", new string[] {} ),
                }));

            // Arrays of 0 and 4: no arguments, or Min and Max. A search for "Rand" returns this
            // row and RandNum. RandDouble is in the Perl-only table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("SysRand", "Returns a random number seeded by the system clock (different seed every time instruction is encountered) within an optionally specified range.", 
                new CDynamicFunctionOverload[] {
                    new CDynamicFunctionOverload("Returns a random number seeded by the system clock (different seed every time instruction is encountered).", new string[] {} ),
                    new CDynamicFunctionOverload("Returns a random number between Min and Max seeded by the system clock (different seed every time instruction is encountered).", new string[] { "Min", "the inclusive lower bound of the random number returned.", "Max", "the exclusive upper bound of the random number returned." } ),
                }));

            // Zero pairs. A search for "Time" returns this row and PageTime.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("SystemTime", "Returns a number representing the current time (number of non-leap seconds since January 1, 1970).",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns a number representing the current time (number of non-leap seconds since January 1, 1970).", new string[] {} ),
                }));

            // Two pairs: QuestionName, then TextToLookFor.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("TextExists", "Determines if a specified substring exists in a specified string.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Is true if \"TextToLookFor\" is in the answer of \"QuestionName\", false otherwise.", new string[] { "QuestionName", "the string to be searched. Can be any question name that contains a string value<br/>or any string expression (including functions and concatenation operators)<br/>that returns a string value.", "TextToLookFor", "the string to be found." } ),
                }));

            // A search for "Lower" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ToLower", "Returns a lowercased version of the string.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns a lowercased version of String.", new string[] { "String", "the string to be lower cased. Can be any question name that contains a string value<br/>or any string expression (including functions and concatenation operators)<br/>that returns a string value.", "Needle", "the string to be found." } ),
                }));

            // Arrays of 4, 6 and 8: LinkText and HelpText, then Width added, then Width and
            // Height. A search for "Tool" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ToolTip", "Creates a \"tooltip\" when the mouse is moved over a specified text.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Creates a \"tooltip\" for LinkText. When the respondent moves their mouse over LinkText then a box is displayed with HelpText.", new string[] { "LinkText", "the text displayed on the web page.", "HelpText", "the text shown when the mouse is over the LinkText" } ),
                    new CDynamicFunctionOverload("Creates a \"tooltip\" for LinkText. When the respondent moves their mouse over LinkText then box that is Width in pixels is displayed with HelpText.", new string[] { "LinkText", "the text displayed on the web page.", "HelpText", "the text shown when the mouse is over the LinkText", "Width", "the number of pixels for pop up window's width" } ),
                    new CDynamicFunctionOverload("Creates a \"tooltip\" for LinkText. When the respondent moves their mouse over LinkText then box Width by Height in pixels is displayed with HelpText.", new string[] { "LinkText", "the text displayed on the web page.", "HelpText", "the text shown when the mouse is over the LinkText", "Width", "the number of pixels for pop up window's width", "Height", "the number of pixels for the popup window's height"  } ),
                }));

            // A search for "Upper" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ToUpper", "Returns an uppercased version of the string.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns an uppercased version of String.", new string[] { "String", "the string to be upper cased. Can be any question name that contains a string value<br/>or any string expression (including functions and concatenation operators)<br/>that returns a string value.", "Needle", "the string to be found." } ),
                }));

            // Zero pairs. A search for "Pages" returns only this row, because PageNumber does not
            // contain the final "s".
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("TotalPages", "Returns total number of pages in study.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns total number of pages in study.", new string[] {} ),
                }));

            // Zero pairs. A search for "Agent" returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("UserAgent", "Returns respondent's User Agent.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns respondent's User Agent.", new string[] {} ),
                }));

            // "Value" and "GetValue" share the same wording but are separate keys, so each gets
            // its own row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Value", "Returns a value from a data record for the given variable name.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the value from the current data record for FieldName.", new string[] { "FieldName", "the name of the field whose value will be returned." } ),
                }));

            // LoadDataRow with a primary key updates the row that already has the same name, or
            // adds a new row if there is none. A repeated name therefore replaces the earlier
            // entry instead of throwing. Passing true accepts each row as it is loaded, so loaded
            // rows are not left in the Added state.
            foreach (CDynamicFunctionDeclaration oFunction in oFunctionDeclarations)
            {
                // The four values are given in column order 0 to 3. GetMemberListInfo and
                // GetParameterListInfo run once for each declaration, at load time.
                BrasatecScriptFunctionInfo.LoadDataRow(new object[] { oFunction.Name, oFunction.QuickInfo, oFunction.GetMemberListInfo(), oFunction.GetParameterListInfo() }, true);
            }

            // EndInit closes the BeginInit block above.
            BrasatecScriptFunctionInfo.EndInit();
            // After this call every row is in the Unchanged state, so GetChanges returns nothing
            // until a caller edits the table.
            BrasatecScriptFunctionInfo.AcceptChanges();

            // A DataColumn can belong to only one table. Adding the same instance to a second
            // table throws, so each table gets its own clone. The clone copies the column's name,
            // type and settings, including Unique. The key column is kept in a local variable so
            // that the same instance can be set as this table's primary key.
            DataColumn colListFunctionName = colFunctionName.Clone();
            // A new DataTable has CaseSensitive set to false by default, so this table also
            // compares keys without regard to case.
            ListScriptFunctionInfo = new DataTable();
            // Only the key clone is kept in a variable. The other three clones are created inline
            // because nothing later refers to them.
            ListScriptFunctionInfo.Columns.AddRange(new DataColumn[] { colListFunctionName, colFunctionInfo.Clone(), colMemberInfo.Clone(), colParameterInfo.Clone() });
            // Setting a primary key also makes the key column reject null, so a declaration with a
            // null name would fail to load.
            ListScriptFunctionInfo.PrimaryKey = new DataColumn[] { colListFunctionName };
            // Called before the list is cleared and refilled. All rows of this table load before
            // the matching EndInit further down.
            ListScriptFunctionInfo.BeginInit();

            // Clearing the list does not touch the survey table's rows, which already hold their
            // own copies of the values.
            oFunctionDeclarations.Clear();

            // Each instruction here has its own meaning in constructed lists. A name that also
            // appears in another table, such as Value or SetValue, is a separate row because each
            // table has its own key.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ADD", "Adds members from a specified list to the end of the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from ListName to the end of the constructed list.", new string[] { "ListName", "name of the predefined or constructed list to import members." } ),
                    new CDynamicFunctionOverload("Adds member at Index from ListName to the end of the constructed list.", new string[] { "ListName", "name of the predefined or constructed list to import members.", "Index", "member position in ListName." } ),
                    new CDynamicFunctionOverload("Adds members beginning at StartIndex ending at EndIndex inclusively from ListName to the end of the constructed list.", new string[] { "ListName", "name of the predefined or constructed list to import members.", "StartIndex", "starting position member in ListName.", "EndIndex", "last position member in ListName." } ),
                }));

            // Arrays of 2 and 4: QuestionName, then Direction, where 0 means descending and 1
            // means ascending according to its description.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AddSorted", "Adds members from a question to the end of the constructed list in ascending or descending order.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds members from QuestionName to the end of the constructed list in descending order.", new string[] { "QuestionName", "rated/ranked within a multi-part radio/rank/numeric question."} ),
                    new CDynamicFunctionOverload("Adds members from QuestionName to the end of the constructed list in order based on Direction, where 0 is descending and 1 is ascending.", new string[] { "QuestionName", "rated/ranked within a multi-part radio/rank/numeric question.", "Direction", "0 for descending order, 1 for ascending order" } ),
                }));

            // Arrays of 2, 4 and 6: the whole question, a single Index, or a StartIndex to
            // EndIndex range. The <em> around the expanded name is stored as markup.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AIC", "<em>Add If Chosen</em> adds members chosen in a select-type question to the end of the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from QuestionName to the end of the constructed list if they were chosen.", new string[] { "QuestionName", "select-type question." } ),
                    new CDynamicFunctionOverload("Adds member at Index from QuestionName to the end of the constructed list if Index was chosen.", new string[] { "QuestionName", "select-type question.", "Index", "member position in QuestionName." } ),
                    new CDynamicFunctionOverload("Adds members beginning at StartIndex ending at EndIndex inclusively from QuestionName to the end of the constructed list they were chosen.", new string[] { "QuestionName", "select-type question.", "StartIndex", "starting position member in QuestionName.", "EndIndex", "last position member in QuestionName." } ),
                }));

            // One overload of two pairs. A search for "AIE" returns this row and AIELoopList.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AIE", "<em>Add If Equal</em> adds members from a question whose answers are equal to a value to the end of the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from QuestionName to the end of the constructed list if their given answers equal Value.", new string[] { "QuestionName", "grid numeric, grid constant sum, grid ranking, grid with all radio buttons, constant sum, or ranking question.", "Value", "the number to be compared. can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Three pairs: Loop, QuestionName and Value. A search for "LoopList" returns the four
            // LoopList rows of this table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AIELoopList", "<em>Add If Equal</em> adds members from the loop list to the end of the constructed list<br/>if the answers to the question is equal to a value.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from Loop to the end of the constructed list if the answers to QuestionName are equal to Value.", new string[] { "Loop", "the loop name.", "QuestionName", "a question in Loop.", "Value", "the number to be compared. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // The same QuestionName and Value pairs as AIE. Only the comparison in the help text
            // differs.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AIG", "<em>Add If Greater</em> adds members from a question whose answers are greater than a value to the end of the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from QuestionName to the end of the constructed list if their given answers are greater than Value.", new string[] { "QuestionName", "grid numeric, grid constant sum, grid ranking, grid with all radio buttons, constant sum, or ranking question.", "Value", "the number to be compared. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Three pairs, in the same order as AIELoopList.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AIGLoopList", "<em>Add If Greater</em> adds members from the loop list to the end of the constructed list<br/>if the answers to the question are greater than a value.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from Loop to the end of the constructed list if the answers to QuestionName are greater than Value.", new string[] { "Loop", "the loop name.", "QuestionName", "a question in Loop.", "Value", "the number to be compared. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // A search for "AI" returns AIC, AIE, AIG, AIL and their LoopList forms, but not ANC
            // or ANE.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AIL", "<em>Add If Less</em> adds members from a question whose answers are less than a value to the end of the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from QuestionName to the end of the constructed list if their given answers are less than Value.", new string[] { "QuestionName", "grid numeric, grid constant sum, grid ranking, grid with all radio buttons, constant sum, or ranking question.", "Value", "the number to be compared. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Three pairs, 6 strings: Loop, QuestionName and Value.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("AILLoopList", "<em>Add If Less</em> adds members from the loop list to the end of the constructed list<br/>if the answers to the question are less than a value.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from Loop to the end of the constructed list if the answers to QuestionName are less than Value.", new string[] { "Loop", "the loop name.", "QuestionName", "a question in Loop.", "Value", "the number to be compared. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Arrays of 2, 4 and 6, the same three forms as AIC.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ANC", "<em>Add If Not Chosen</em> adds members not chosen in a select-type question to the end of the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from QuestionName to the end of the constructed list if they were not chosen.", new string[] { "QuestionName", "select-type question." } ),
                    new CDynamicFunctionOverload("Adds member at Index from QuestionName to the end of the constructed list if Index was not chosen.", new string[] { "QuestionName", "select-type question.", "Index", "member position in QuestionName." } ),
                    new CDynamicFunctionOverload("Adds members beginning at StartIndex ending at EndIndex inclusively from QuestionName to the end of the constructed list they were not chosen.", new string[] { "QuestionName", "select-type question.", "StartIndex", "starting position member in QuestionName.", "EndIndex", "last position member in QuestionName." } ),
                }));

            // A search for "AN" returns ANC, ANE and ANELoopList, and also Randomize, whose name
            // contains "an".
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ANE", "<em>Add If Not Equal</em> adds members from a question whose answers are not equal to a value to the end of the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from QuestionName to the end of the constructed list if their given answers are not equal to Value.", new string[] { "QuestionName", "grid numeric, grid constant sum, grid ranking, grid with all radio buttons, constant sum, or ranking question.", "Value", "the number to be compared. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Three pairs, following the same order as the other LoopList rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ANELoopList", "<em>Add If Not Equal</em> adds members from the loop list to the end of the constructed list<br/>if the answers to the question are not equal to a value.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Adds all members from Loop to the end of the constructed list if the answers to QuestionName are not equal to Value.", new string[] { "Loop", "the loop name.", "QuestionName", "a question in Loop.", "Value", "the number to be compared. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Arrays of 4, 6 and 8. Target comes first in every form, before ListName.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Insert", "Inserts members from a specified list to an exact position within a constructed list.<br/>If a member to be inserted already exists on the constructed list, it is first deleted from the constructed list. Then, it is added at the indicated position.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Inserts all members from ListName starting in the Target position into the constructed list.", new string[] { "Target", "member position in constructed list to begin inserting", "ListName", "name of the predefined or constructed list to import members." } ),
                    new CDynamicFunctionOverload("Inserts member at Index from ListName starting in the Target position into the constructed list.", new string[] { "Target", "member position in constructed list to begin inserting", "ListName", "name of the predefined or constructed list to import members.", "Index", "member position in ListName." } ),
                    new CDynamicFunctionOverload("Inserts members beginning at StartIndex ending at EndIndex inclusively from ListName starting in the Target position into the constructed list.", new string[] { "Target", "member position in constructed list to begin inserting", "ListName", "name of the predefined or constructed list to import members.", "StartIndex", "starting position member in ListName.", "EndIndex", "last position member in ListName." } ),
                }));

            // One pair, Value. A search for "List" in this table returns ListMax, ListMin,
            // SetListLength and the four LoopList rows.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ListMax", "Ensures the constructed list does not contain more members than a given maximum.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Ensures the constructed list does not contain more than Value. Extra members are removed from the end of the list.", new string[] { "Value", "the number to limit the max size of the list. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // One pair, Value, length 2.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("ListMin", "Ensures the constructed list contains a given minimum number of members.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Ensures the constructed list does not contain less than Value.  Adds members if needed chosen randomly from the parent list.", new string[] { "Value", "the number to limit the min size of the list. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Arrays of 2 and 4: ListName, then an Offset that may be negative according to its
            // description.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Mirror", "Add the same item values contained in another list to this list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Add the same item values from the parent list that are contained in ListName.", new string[] { "ListName", "name of the predefined or constructed list to mirror member values." } ),
                    new CDynamicFunctionOverload("Add the same item values from the parent list with added Offset that are contained in ListName", new string[] { "ListName", "name of the predefined or constructed list to mirror member values.", "Offset", "the number to add to the mirrored member values. Can be a negative number." } ),
                }));

            // Each overload's parameter array must still list only name and description pairs. The
            // summary text of an overload is independent of its parameter names.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Randomize", "Randomizes the members of a constructed list",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Randomizes all members on the constructed list using the list name as a seed.", new string[] {} ),
                    new CDynamicFunctionOverload("Randomizes all members on the constructed list using Seed as the seed value.", new string[] { "Seed", "the number used to calculate a starting value for the random number sequence. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                    new CDynamicFunctionOverload("Randomizes members beginning at StartIndex ending at Target position on the constructed list using the list name as a seed.", new string[] { "StartIndex", "starting position member in the constructed list.", "EndIndex", "last position member in the constructed list." } ),
                    new CDynamicFunctionOverload("Randomizes members beginning at StartIndex ending at Target position on the constructed list using Seed as the seed value.", new string[] { "Seed", "the number used to calculate a starting value for the random number sequence. Can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value.", "StartIndex", "starting position member in the constructed list.", "EndIndex", "last position member in the constructed list." } ),
                }));

            // Arrays of 2, 4 and 6, like ADD. A search for "Remove" returns only this row of the
            // list table, because RemovePrevious lives in the survey table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Remove", "Removes the members in the specified list from the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Removes the members in ListName if they exist from the constructed list.", new string[] { "ListName", "name of the predefined or constructed list to import members." } ),
                    new CDynamicFunctionOverload("Removes member at Index in ListName if it exists from the constructed list.", new string[] { "ListName", "name of the predefined or constructed list to import members.", "Index", "member position in ListName." } ),
                    new CDynamicFunctionOverload("Removes members beginning at StartIndex ending at EndIndex inclusively in ListName if they exist from the constructed list.", new string[] { "ListName", "name of the predefined or constructed list to import members.", "StartIndex", "starting position member in ListName.", "EndIndex", "last position member in ListName." } ),
                }));

            // Zero pairs, so the instruction is shown without arguments.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Reverse", "Reverses the members in a list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Reverses the members in a list.", new string[] {} ),
                }));

            // Arrays of 2, 4 and 6, which are the removal counterparts of AIC's three forms.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("RIC", "<em>Remove If Chosen</em> removes members chosen in a select-type question if they exist from the constructed list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Removes all members in QuestionName if they were chosen from the constructed list.", new string[] { "QuestionName", "select-type question." } ),
                    new CDynamicFunctionOverload("Removes member at Index in QuestionName if Index was chosen from the constructed list.", new string[] { "QuestionName", "select-type question.", "Index", "member position in QuestionName." } ),
                    new CDynamicFunctionOverload("Removes members beginning at StartIndex ending at EndIndex inclusively in QuestionName if they were chosen from the constructed list.", new string[] { "QuestionName", "select-type question.", "StartIndex", "starting position member in QuestionName.", "EndIndex", "last position member in QuestionName." } ),
                }));

            // One pair, Value. A search for "Length" returns only this row of the list table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("SetListLength", "Controls the length of a list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Ensures the constructed list does not contain more than Value or less than Value.<br/>Extra members are removed from the end of the list and adds members if needed chosen randomly from the parent list for list to be length Value.", new string[] { "Value", "can be any QuestionName that contains a numeric value<br/>or any numeric expression (including functions and mathematical operators)<br/>that returns a numeric value." } ),
                }));

            // Zero pairs. A search for "Sort" returns this row, SortByValue and AddSorted.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("SortByLabel", "Sorts a list based on list labels. Numbers are sorted below letters.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Sorts a list based on list labels. Numbers are sorted below letters.", new string[] {} ),
                }));

            // Zero pairs. The example values in its text are help text only.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("SortByValue", "Sorts the members in a constructed list with respect to their natural order (lowest to highest value) from their parent predefined list.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Sorts the members in a constructed list with respect to their natural order (lowest to highest value) from their parent predefined list.<br/>For example, list members with values 5, 3, 2, 7 would be sorted as 2, 3, 5, 7.", new string[] {} ),
                }));

            // Loads the list table with the same replace-or-add rule used for the survey table.
            foreach (CDynamicFunctionDeclaration oFunction in oFunctionDeclarations)
            {
                // The values come from the current list, which by now holds only list
                // instructions, because the survey declarations were cleared.
                ListScriptFunctionInfo.LoadDataRow(new object[] { oFunction.Name, oFunction.QuickInfo, oFunction.GetMemberListInfo(), oFunction.GetParameterListInfo() }, true);
            }

            // Must follow the loop, since it closes the BeginInit opened for this table.
            ListScriptFunctionInfo.EndInit();
            // After this call every list row is Unchanged.
            ListScriptFunctionInfo.AcceptChanges();

            // Uses fresh clones for the same reason as the list table. The first set of columns
            // already belongs to the survey table.
            DataColumn colDataGeneratorFunctionName = colFunctionName.Clone();
            // Created only after the list table is accepted. The shared declaration list is reused
            // in turn, so each table must finish loading before the list is cleared again.
            DataGeneratorScriptFunctionInfo = new DataTable();
            // The column order again matches positions 0 to 3.
            DataGeneratorScriptFunctionInfo.Columns.AddRange(new DataColumn[] { colDataGeneratorFunctionName, colFunctionInfo.Clone(), colMemberInfo.Clone(), colParameterInfo.Clone() });
            // The key is the cloned name column, so FindAllRowsWithAll can read PrimaryKey[0] for
            // this table as well.
            DataGeneratorScriptFunctionInfo.PrimaryKey = new DataColumn[] { colDataGeneratorFunctionName };
            // Opens the load block that EndInit closes after the generator rows are in.
            DataGeneratorScriptFunctionInfo.BeginInit();

            // Drops the 23 list declarations, leaving an empty list for the generator functions.
            oFunctionDeclarations.Clear();

            // Generator functions take short descriptions. The pairs rule still applies, as in
            // "Num1", "a number".
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Decimal", "Create a random number between a specified range with a specified number of decimal places.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Create a random number between Num1 and Num2 with number of Decimals.", new string[] { "Num1", "a number", "Num2", "a number", "Decimals", "number of decimal places in the return value." } ),
                }));

            // Two pairs, Num1 and Num2. Integer is a key here but only a parameter name in the
            // survey table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Integer", "Create a random number between a specified range.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Create a random number between Num1 and Num2.", new string[] { "Num1", "a number", "Num2", "a number" } ),
                }));

            // Zero pairs, so the instruction takes no arguments.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Ignore", "Do not answer this field unless it is required.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Do not answer this field unless it is required.", new string[] { } ),
                }));

            // The mask description holds a double backslash, which the C# string turns into one
            // backslash in the displayed text.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Mask", "Create random input based on a specified mask format.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Create random input based on a specified Pattern format.", new string[] { "Pattern", "a formatting mask.<br/><strong>#</strong>  Any number<br/><strong>U</strong>  Any upper case letter<br/><strong>L</strong>  Any lower case letter<br/><strong>A</strong>  Any letter<br/><strong>?</strong>  Any letter or number<br/><strong>*</strong>  Anything<br/><strong>\\</strong>  Escape character, used to escape any of the previous formatting characters."} ),
                }));

            // One pair, Pattern, the same parameter name that Mask uses.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Regex", "Create random input that matches a specified regular expression.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Create a random input that matches a Pattern.", new string[] { "Pattern", "a regular expression." } ),
                }));

            // Zero pairs.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Stop", "Halt data generation for this respondent.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Halt data generation for this respondent when this field is encountered.", new string[] { } ),
                }));

            // One pair, Field. It has the same key as the survey Value row but different help
            // text.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("Value", "Copy the answer given from another field.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Copy the answer given from another Field.", new string[] { "Field", "field name to duplicate the answer." } ),
                }));

            // Loads the generator table with the same replace-or-add rule used for the survey
            // table.
            foreach (CDynamicFunctionDeclaration oFunction in oFunctionDeclarations)
            {
                // The rows are built from the seven generator declarations left after the previous
                // Clear.
                DataGeneratorScriptFunctionInfo.LoadDataRow(new object[] { oFunction.Name, oFunction.QuickInfo, oFunction.GetMemberListInfo(), oFunction.GetParameterListInfo() }, true);
            }

            // Closes this table's BeginInit block once all seven rows are in.
            DataGeneratorScriptFunctionInfo.EndInit();
            // Every generator row is now Unchanged.
            DataGeneratorScriptFunctionInfo.AcceptChanges();

            // This table holds the generator functions that are available only in Perl. Its names
            // may repeat names used in other tables, for example RespNum and SetValue, without any
            // conflict.
            DataColumn colDataGeneratorPerlOnlyFunctionName = colFunctionName.Clone();
            // Created last, once the three other tables are accepted.
            DataGeneratorPerlOnlyScriptFunctionInfo = new DataTable();
            // The same four-column layout, again with fresh clones.
            DataGeneratorPerlOnlyScriptFunctionInfo.Columns.AddRange(new DataColumn[] { colDataGeneratorPerlOnlyFunctionName, colFunctionInfo.Clone(), colMemberInfo.Clone(), colParameterInfo.Clone() });
            // Required so that FindAllRowsWithAll can search this table by its first key column.
            DataGeneratorPerlOnlyScriptFunctionInfo.PrimaryKey = new DataColumn[] { colDataGeneratorPerlOnlyFunctionName };
            // Opens the final load block.
            DataGeneratorPerlOnlyScriptFunctionInfo.BeginInit();

            // Drops the 7 generator declarations before the Perl-only ones are added.
            oFunctionDeclarations.Clear();

            // This text includes sample field names such as Q1_1, which are part of the help text.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("FieldName", "Returns the current question field name that will be answered.<br/>For example: If Q1 is a select question with check boxes, then Q1_1 would be a valid fieldname, or Q1_2 and so on.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the current question field name that will be answered.<br/>For example: If Q1 is a select question with check boxes, then Q1_1 would be a valid fieldname, or Q1_2 and so on.", new string[] { } ),
                }));

            // One pair, FileName. The uppercase "CSV" in the key still matches a search for "csv".
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("LoadCSV", "Reads a comma separated file and returns the lines as an array.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Reads a comma separated FileName and returns the result as a perl array reference", new string[] { "FileName", "the full path name of the csv file." } ),
                }));

            // Zero pairs. Searching "PageNum" in the survey table returns PageNumber, because the
            // match is by substring. In this table it returns this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("PageNum", "Returns the current page number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the current page number.", new string[] { } ),
                }));

            // Zero pairs. A search for "Rand" in this table returns only this row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("RandDouble", "Returns a pseudo-random decimal number between 0 and 1 seed by the current respondent number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns a pseudo-random decimal number between 0 and 1 seed by the current respondent number.", new string[] { } ),
                }));

            // Zero pairs. It has the same key as the survey RespNum row, in a separate table.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("RespNum", "Returns the current respondent number.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Returns the current respondent number.", new string[] { } ),
                }));

            // Two pairs, FieldName then Value. Its help text differs from the survey SetValue row.
            oFunctionDeclarations.Add(new CDynamicFunctionDeclaration("SetValue", "Stores the value for the given variable name in the list of values to be submitted or already submitted.",
                new CDynamicFunctionOverload[] { 
                    new CDynamicFunctionOverload("Stores Value for FieldName.", new string[] { "FieldName", "the name of the field whose value will be returned.", "Value", "the data to be stored."  } ),
                }));

            // Loads the Perl-only table with the same replace-or-add rule used for the survey
            // table.
            foreach (CDynamicFunctionDeclaration oFunction in oFunctionDeclarations)
            {
                // The rows are built from the six Perl-only declarations.
                DataGeneratorPerlOnlyScriptFunctionInfo.LoadDataRow(new object[] { oFunction.Name, oFunction.QuickInfo, oFunction.GetMemberListInfo(), oFunction.GetParameterListInfo() }, true);
            }

            // Closes the last BeginInit block.
            DataGeneratorPerlOnlyScriptFunctionInfo.EndInit();
            // Once this call completes, all four tables are fully loaded and accepted.
            DataGeneratorPerlOnlyScriptFunctionInfo.AcceptChanges();
        }


        /// <summary>
        /// Finds every row whose function name contains the given characters anywhere, not only at
        /// the start. For example, "Loop" matches LoopIteration, LoopLabel and LoopValue in the
        /// survey table, and AIELoopList and the other loop-list instructions in the list table.
        /// </summary>
        public static DataRow[] FindAllRowsWithAll(DataTable oDt, string characters)
        {
            // The search always runs on the first primary-key column. A table with no primary key
            // would throw here, so every table built in this class sets its key before it is
            // passed in.
            DataColumn theKey = oDt.PrimaryKey[0];
            // The column name goes inside square brackets because "function-name" contains a
            // hyphen, which the filter parser would otherwise read as subtraction. The search text
            // is escaped so that quotes, % and * in it are matched as literal characters instead
            // of ending the string or acting as wildcards. An empty search text gives the pattern
            // '%%', which matches every row. String comparison follows the table's CaseSensitive
            // setting, which defaults to false, so "abs" finds Abs.
            return oDt.Select("[" + theKey.ColumnName + "] LIKE '%" + GlobalMethods.EscapeLikeValue(characters) + "%'");
        }

    }
}
