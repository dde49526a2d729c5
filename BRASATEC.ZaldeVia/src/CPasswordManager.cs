/*
 * Holds a study's password field definitions and related settings, and connects them to study load
 * and save, conversion, printing, export, translation, questionnaire output and verification.
 * Study files are written in the version 2 layout; Load also reads version 1 after the user
 * confirms conversion, and both readers register every field name with the name manager.
 * Conversion events from the event manager rebuild old password data into the study's "_pwds.csv"
 * file through CPasswordFile. StudyVerify checks field labels, opens that CSV to align its columns
 * with password and merged fields, then scans every record for empty, non-printable or badly
 * formed values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;


namespace BRASATEC.ZaldeVia
{
	//------------------------------------------------------------
	/// <summary>
	/// Data type for password manager.
	/// </summary>
	[Serializable]
	public class CPasswordManager : StorableModel<CPasswordManager>, IEventListener, IManageExportSymbols, IPrintStudy, ITranslatable, IDataOwner, ISerializable
	{
		/// <summary>
		/// Version number written first by Save; Load compares the file's first line against the
		/// same value (held there in a local constant) to choose the current-layout reader.
		/// </summary>
		private const int CurrentVersion = 2;
		/// <summary>
		/// Listener id filled in by the event manager through the ref argument of Register and
		/// passed back by Unregister; 0 until registered.
		/// </summary>
		private int m_lEventListenerId;

		//============================================================
		// Public Methods
		//============================================================

		public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
		{
			// The conversion cache on the study file carries values between listeners during
			// conversion, so the branches below read flags and labels from it and add the new
			// field names for later steps.
			CStudyFile oStudyFile;
			string strNewFieldName = "";
			string strErrorMessage = "";

			switch (enumMessage)
			{
				// Builds user name and password fields from cached settings, then moves the old
				// password files into the CSV through ConvertPIdx, which does nothing when neither
				// flag is set.
				case EEventMessage.Enum.CONVERT_PWD_FIELDS_BEFORE_6_2_0:
					oStudyFile = (CStudyFile)varArgs[0];
					bool bUseUserNames = false;
					// A missing cache entry leaves the flag false, so the user name field is
					// neither created nor converted.
					if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_USE_USER_NAMES))
					{
						bUseUserNames = Convert.ToBoolean(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_USE_USER_NAMES));
					}
					CFormattedText oUserNameFormattedText;
					if (bUseUserNames)
					{
						if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_USER_NAME_FORMATTED_TEXT))
							oUserNameFormattedText = (CFormattedText)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_FORMATTED_TEXT);
						else
							oUserNameFormattedText = null;
						// The name manager may return a changed name in strNewFieldName; that
						// name, not "UserName", becomes the field name, is cached, and is used as
						// the CSV column by ConvertPIdx.
						if (((CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager")).AddMangleIfVerified("UserName", ENameType.Enum.PASSWORD, ref strErrorMessage, ref strNewFieldName))
						{
							CPasswordDef oPasswordDef = new CPasswordDef();
							oPasswordDef.DataType = EDataType.Enum.TEXT;
							if (oUserNameFormattedText != null) oPasswordDef.Label = oUserNameFormattedText.Text;
							oPasswordDef.Masked = false;
							oPasswordDef.Name = strNewFieldName;

							// Remembered so that GetSymbolData can map this field to the
							// respondent record's sys_UserName column.
							this.ConvertedUserNameFieldName = strNewFieldName;
							this.DataDefs.Add(oPasswordDef);

							oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_NAME, strNewFieldName);
						}
						else
							MessageBox.Show("There was a problem with the new name for the \"UserName\"" + " password field when converting it.  " + strErrorMessage + "  The \"UserName\" password field will not be converted.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					bool bUsePasswords = false;
					if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_USE_PASSWORDS))
					{
						bUsePasswords = Convert.ToBoolean(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_USE_PASSWORDS));
					}
					if (bUsePasswords)
					{
						// The label comes from the password's own cache entry; the variable is
						// reused from the user name branch.
						if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_PASSWORD_FORMATTED_TEXT))
							oUserNameFormattedText = (CFormattedText)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_FORMATTED_TEXT);
						else
							oUserNameFormattedText = null;
						CPasswordDef oPasswordDef = new CPasswordDef();
						oPasswordDef.DataType = EDataType.Enum.TEXT;
						if (oUserNameFormattedText != null) oPasswordDef.Label = oUserNameFormattedText.Text;
						// Unlike the user name field, the password field is masked and keeps the
						// fixed name "Password", with no name-manager check.
						oPasswordDef.Masked = true;
						oPasswordDef.Name = "Password";

						this.ConvertedPasswordFieldName = "Password";
						this.DataDefs.Add(oPasswordDef);

						// for the case where the number of max responses field exists but the username and
						// password fields don't
						oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_NAME, "Password");
					}
					// we need to know that we are converting passwords; this cache-item will never be conflicted with, as someone could
					// never name a password control “33”, an auto-generated name (which “Max Responses” will have mapped to)
					if (bUseUserNames || bUsePasswords)
						oStudyFile.AddConversionCacheItem(33.ToString(), null);
					// With neither field in use nothing is converted, and only a conversion note
					// is left.
					if (!bUseUserNames && !bUsePasswords)
						oStudyFile.AddConversionNote(StudyConversionStrings.STR_MAX_RESPS_NOT_SUPPORTED);
					ConvertPIdx(bUseUserNames, bUsePasswords, strNewFieldName, "Password", oStudyFile);
					break;
				// Copies the old ".pwds" database into the CSV; see ConvertPwds.
				case EEventMessage.Enum.CONVERT_PWD_FIELDS:
					oStudyFile = (CStudyFile)varArgs[0];
					ConvertPwds(oStudyFile);
					break;
			}
		}

		/// <summary>
		/// Empty: this listener never cancels a query and never sets an error.
		/// </summary>
		public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
		{
		}

		public void Register()
		{
			CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
		}

		public void Unregister()
		{
			CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
		}

		/// <summary>
		/// Offers every password field name as a friendly item; GetAllSymbolNames adds the same
		/// list.
		/// </summary>
		public void GetFriendlyItems(List<string> oItems)
		{
			oItems.AddRange(DataDefs.GetNames());
		}

		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType) {
			DataDefs.LoadUploadSymbols(oSymbolTable, oCallback, enumType);
		}

		public void GetAllSymbolNames(List<string> oItems)
		{
			oItems.AddRange(DataDefs.GetNames());
		}

		/// <summary>
		/// Returns the value and a missing flag. For the converted user name or password field, the
		/// value comes from sys_UserName or sys_Password when that column exists and is not null;
		/// otherwise lookup falls through to the column named by strSymbolName. Example: the symbol
		/// equals ConvertedUserNameFieldName but sys_UserName is null, so the value is read from
		/// the symbol's own column, or the result is ("", true) if that column is null too.
		/// </summary>
		public Tuple<string, bool> GetSymbolData(Data.RespondentRecord oRespRec, string strSymbolName)
		{
			var value = "";
			bool bMissing = false;
			if (strSymbolName.Equals(ConvertedUserNameFieldName) &&
				oRespRec.Schema.Columns.Contains("sys_UserName") &&
				!oRespRec.IsNull("sys_UserName"))
			{
				value = GlobalMethods.GetExportValue(oRespRec, "sys_UserName");
			}
			else if (strSymbolName.Equals(ConvertedPasswordFieldName) &&
				oRespRec.Schema.Columns.Contains("sys_Password") &&
				!oRespRec.IsNull("sys_Password"))
			{
				value = GlobalMethods.GetExportValue(oRespRec, "sys_Password");
			}
			else if (!oRespRec.IsNull(strSymbolName))
			{
				value = GlobalMethods.GetExportValue(oRespRec, strSymbolName);
			}
			else
			{
				bMissing = true;
			}
			return Tuple.Create(value, bMissing);
		}
		
		/// <summary>
		/// Adds a single checkable node, and only for text printing; SetTreeViewNodes depends on
		/// this to know what to take back.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			if (enumMethod == EPrintMethod.Enum.TEXT)
			{
				var newNode = PasswordsPS.GetCheckTreeViewNode();
				newNode.Name = "Password Fields";
				colTreeViewNodes.Add(newNode);
			}	
		}

		/// <summary>
		/// Prints the section when its node is checked or bForce is set. Masked and case-sensitive
		/// lines appear only when true, and a label line only when the label is not empty.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			if(PasswordsPS.Checked || bForce)
			{
				oFile.Header1("Password Fields");
				foreach (CPasswordDef oPwdDef in this.DataDefs)
				{
					oFile.Label1(oPwdDef.Name);

					// Data type
					oFile.Label2("Type");
					oFile.WriteLine(oPwdDef.DataType.ToDescription());

					// Masked
					if (oPwdDef.Masked)
					{
						oFile.Label2("Masked");
						oFile.WriteLine("YES");
					}

					// Case sensitive
					if (oPwdDef.CaseSensitive)
					{
						oFile.Label2("Case Sensitive");
						oFile.WriteLine("YES");
					}

					//label
					if (oPwdDef.Label != "")
					{
						oFile.Label2("Label");
						oFile.WriteLine(oPwdDef.Label);	
					}
				}
			}
		}

		/// <summary>
		/// Takes the first node off the shared list and removes it, so the next owner in the list
		/// finds its own node at index 0; the call order must match the order the nodes were added
		/// in GetTreeViewNodes.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bChanged = false;
			if (enumMethod == EPrintMethod.Enum.TEXT)
			{
				var oCheckNode = (CCheckTreeViewNode)colTreeViewNodes[0];
				colTreeViewNodes.RemoveAt(0);
				if (PasswordsPS.SetCheckTreeViewNode(oCheckNode))
					bChanged = true;
			}
			return bChanged;
		}
		
		public IQstItem GetQstObject(CMergedFieldManager oMergedMgr, CSymbolTables oSymbolTables)
		{
			// With no password fields there is no password section, and merged fields are not
			// written here either.
			if (DataDefs.Count == 0)
				return null;

			var dataFactory = new CQstItemFactory();
			var oPwdSection = new CQstObject()
			{
				QstType = "Passwords"
			};

			oPwdSection.AddItem("password_keys", DataDefs.GetQstObject(oSymbolTables));
			oPwdSection.AddItem("associated_data", oMergedMgr.GetQstObject(oSymbolTables));
			
			// The respondent-defined section, with its minimum length, is added only when
			// respondents may define passwords.
			if (AllowRespDefinedPwds)
			{
				var oRespDefined = new CQstObject()
				{
					QstType = "Respondents_Define"
				};
				oRespDefined.AddItem("min", dataFactory.GetNewLong(this.MinRespDefinedPwdLen));
				oPwdSection.AddItem("respondents_define_passwords", oRespDefined);
			}
			return oPwdSection;
		}

		/// <summary>
		/// Load the object from the file.
		/// </summary>
		/// <param name="oStudyFile">File to load from.</param>
		public override void Load(CStudyFile oStudyFile)
		{
			// The first line is the layout version; any value other than 1 or 2 stops the load
			// with the current stream line in the message.
			int iVersion = oStudyFile.Stream.ReadLineInt32();
			const int VERSION_WITHOUT_PASSWORD_LEVEL = 1;
			const int CurrentVersion = 2;
			Action<CStudyFile> oReader;
			bool bShouldConvert = true;
			switch(iVersion)
			{
				case VERSION_WITHOUT_PASSWORD_LEVEL:
					oReader = ReadStudyFileVersion1;
					break;
				case CurrentVersion:
					oReader = ReadStudyFileCurrentVersion;
					bShouldConvert = false;
					break;
				default:
					throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}
			// An older layout needs the user's consent to convert; refusing throws the cancel
			// exception before anything is read.
			if(bShouldConvert && false == oStudyFile.ShouldConvert())
				throw new StudyConversionCancelException("The study load has been canceled.");
			oReader(oStudyFile);
		}


		/// <summary>
		/// Save the object to the file.
		/// </summary>
		/// <param name="oStudyFile">File to save to.</param>
		public override void Save(CStudyFile oStudyFile)
		{
			// The order of these lines is the file layout; ReadStudyFileCurrentVersion reads them
			// back in the same order, so both must change together.
			oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
			oStudyFile.Stream.WriteLine(AllowRespDefinedPwds);
			oStudyFile.Stream.WriteLine(MinRespDefinedPwdLen);
			DataDefs.Save(oStudyFile);
			PasswordsPS.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(ConvertedUserNameFieldName);
			oStudyFile.Stream.WriteLine(ConvertedPasswordFieldName);
		}

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			string strError = "";

			AllowRespDefinedPwds = oStudyFile.Stream.ReadLineBoolean();
			MinRespDefinedPwdLen = oStudyFile.Stream.ReadLineInt32();
			DataDefs.Load(oStudyFile);
			PasswordsPS.Load(oStudyFile);
			ConvertedUserNameFieldName = oStudyFile.Stream.ReadLine();
			ConvertedPasswordFieldName = oStudyFile.Stream.ReadLine();

			// Each loaded name is registered as a password name without checks; a name the manager
			// rejects ends the load with its reason.
			var oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

			foreach (IDataDef oPwdDef in DataDefs)
			{
				if (false == oNameMgr.AddNameNoVerify(oPwdDef.Name, ENameType.Enum.PASSWORD, ref strError))
					throw new Exception("The password name '" + oPwdDef.Name + "' is invalid for the following reason: \n\n" + strError);
			}
		}

		/// <summary>
		/// Same as the current reader except for the extra integer line between the definitions and
		/// the print settings, which is read and dropped so the later lines stay aligned.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			string strError = "";

			AllowRespDefinedPwds = oStudyFile.Stream.ReadLineBoolean();
			MinRespDefinedPwdLen = oStudyFile.Stream.ReadLineInt32();
			DataDefs.Load(oStudyFile);
			oStudyFile.Stream.ReadLineInt32(); // CheckForIllegalChars
			PasswordsPS.Load(oStudyFile);
			ConvertedUserNameFieldName = oStudyFile.Stream.ReadLine();
			ConvertedPasswordFieldName = oStudyFile.Stream.ReadLine();

			var oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

			foreach (IDataDef oPwdDef in DataDefs)
			{
				if (false == oNameMgr.AddNameNoVerify(oPwdDef.Name, ENameType.Enum.PASSWORD, ref strError))
					throw new Exception("The password name '" + oPwdDef.Name + "' is invalid for the following reason: \n\n" + strError);
			}
		}

		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
		{
			// Verification runs in stages: label scripts first, then, outside preview mode, field
			// counts and the contents of the password CSV.
			var numPasswordFields = DataDefs.Count;
			var numMergedFieldDefs = oStudy.MergedFieldManager.DataDefs.Count;

			if (0 == numPasswordFields && 0 == numMergedFieldDefs)
				return;

			var results = new CVerifyResultCollection[numPasswordFields];

			// Each iteration writes only its own slot in results, so no collection is shared
			// between threads; merging afterwards in index order keeps the output order the same
			// as the field order.
			Parallel.For(0, numPasswordFields, i =>
			{
				var oPwdDef = (CPasswordDef)DataDefs[i];
				results[i] = new CVerifyResultCollection();
				ScriptMethods.VerifyScriptInText(oPwdDef.Label, oSymbolTables, results[i], "Questionnaire Access and Passwords - Password Fields tab - Field '" + oPwdDef.Name + "' Label - ");
			});

			foreach (var r in results.Where(c => c.Count > 0))
			{
				oResults.AddRange(r);
			}

			// In preview mode only the label script checks are reported.
			if (oStudy.StudyMode == EStudyMode.Enum.PREVIEW)
				return;

			if (0 == numPasswordFields && numMergedFieldDefs > 0)
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = "Questionnaire Access and Passwords - Password Fields tab - At least one password field must exist if merged fields exist."
				});

			// Example: 1000 password fields plus 801 merged fields gives 1801, which is over the
			// 1800 limit.
			if ((numPasswordFields + numMergedFieldDefs) > 1800)
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = String.Format("Questionnaire Access and Passwords - Password Fields tab - There are too many password and merged fields.  The number of password fields plus the number of merged fields may not be greater than {0}.", 1800)
				});

			var oPwdFieldNames = DataDefs.GetNames();
			var oMergedFieldNames = oStudy.MergedFieldManager.DataDefs.GetNames();

			var oPwdDb = new CPasswordFile();
			oPwdDb.OpenFile(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + "_pwds.csv");

			// Field order matters: password fields take indexes 0 to numPasswordFields-1, merged
			// fields come next, and the max-responses column is last. Example: with 2 password and
			// 3 merged fields, the max-responses column is index 5.
			List<string> oFieldNames = new List<string>();
			oFieldNames.AddRange(oPwdFieldNames);
			oFieldNames.AddRange(oMergedFieldNames);
			oFieldNames.Add(oPwdDb.MaxRespsName);

			var oFieldDataTypes = DataDefs.GetDataTypes();
			oFieldDataTypes.AddRange(oStudy.MergedFieldManager.DataDefs.GetDataTypes());
			// A placeholder type for the max-responses column keeps this list the same length as
			// oFieldNames, so oFieldDataTypes[i] lines up with each field.
			oFieldDataTypes.Add(0);

			bool bEmptyPasswords = false;
			bool bInvalidChars = false;
			bool bInvalidMaxResps = false;
			bool bInvalidNumericFields = false;
			
			// Makes sure every study field has a column before the file is written back by Update.
			foreach (string strField in oFieldNames)
				oPwdDb.AddColumn(strField);
			try
			{
				oPwdDb.Update();
			}
			catch (IOException ex)
			{
				CVerifyResult oResult = new CVerifyResult
				{
					ErrorLevel = 2
				};
				Match match = Regex.Match(ex.Message, "The process cannot access the file ('[^']*') because it is being used by another process\\.", RegexOptions.IgnoreCase);
				if (match.Success)
				{
					oResult.ErrorMessage = "BRASATEC Web cannot access the file " + match.Groups[1].Value + " because it is being used by another program.  Please close the other program and try again.";
				}
				else
				{
					oResult.ErrorMessage = ex.Message;
				}
				oResults.Add(oResult);
				return;
			}
			List<string> oCols = oPwdDb.GetColumnNames();

			// Each CSV column that matches no study field, compared without regard to case, gives
			// a level-1 warning.
			oResults.AddRange(oCols
				.Select(varCol => new
				{
					varCol,
					bFound = oFieldNames.Any(varField => varCol.Equals(varField, StringComparison.OrdinalIgnoreCase))
				})
				.Where(a => false == a.bFound)
				.Select(a => new CVerifyResult
				{
					ErrorLevel = 1,
					ErrorMessage = "Questionnaire Access and Passwords - The field '" + Convert.ToString(a.varCol) + "' in the password data does not exist in the study (for more details, go to the Questionnaire Access and Passwords dialog)."
				}));

			if (oPwdDb.DuplicatesExist(oPwdFieldNames))
			{
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = "Questionnaire Access and Passwords - Password Fields tab - Duplicate password fields are not allowed. (For more details, please go to the Password Data dialog and click the red check button.)"
				});
			}
			
			// An empty password file is an error only when respondents cannot define their own
			// passwords.
			if (false == AllowRespDefinedPwds && oPwdDb.GetNumRecords() == 0)
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = "Questionnaire Access and Passwords - Password Fields tab - Password data does not exist."
				});

			oResults.AddRange(oMergedFieldNames
				.Where(varField => oPwdDb.ColumnHasData(varField) == false)
				.Select(varField => new CVerifyResult
				{
					ErrorLevel = 1,
					ErrorMessage = "Questionnaire Access and Passwords - Merged Fields tab - The field '" + varField + "' does not contain any data."
				}));

			oPwdDb.BeginRead();
			var dictPassword = new Dictionary<string, string>();
			// One pass over all records; each flag is set at most once and reported once after the
			// loop, however many records fail.
			while (false != oPwdDb.GetNextRecord(dictPassword))
			{
				for (var i = 0; i < oFieldNames.Count; ++i)
				{
					string strField;
					// A field missing from the record counts as an empty string, which makes an
					// empty password field fail the check below.
					if (!dictPassword.TryGetValue(oFieldNames[i], out strField))
						strField = "";
					if (i < numPasswordFields)
					{
						if (!bEmptyPasswords && strField == "")
							bEmptyPasswords = true;
						if (!bInvalidChars && HasInvalidChars(strField))
							bInvalidChars = true;
					}
					else
					{
						int iVal;
						// Only the last index, the max-responses column, is checked here: an empty
						// value passes, and any non-empty value that is not an Int32 sets the
						// flag.
						if (i == (numPasswordFields + numMergedFieldDefs) && !bInvalidMaxResps && false == Int32.TryParse(strField, out iVal) && strField.Length > 0)
						{
							bInvalidMaxResps = true;
						}
					}
					if (false == bInvalidNumericFields)
					{
						// Numeric and integer values fail when longer than 9 characters, when not
						// a number, or when they start with 0 and have more characters. Example:
						// "0" passes, "012" fails, and "1234567890" fails on length.
						if (EDataType.Enum.NUMERIC == (EDataType.Enum)oFieldDataTypes[i] || EDataType.Enum.INTEGER == (EDataType.Enum)oFieldDataTypes[i])
						{
							if (strField != "")
							{
								if (strField.Length > 9)
									bInvalidNumericFields = true;
								else if (false == GlobalMethods.IsDouble(strField, false))
									bInvalidNumericFields = true;
								if ('0' == strField[0] && strField.Length > 1)
									bInvalidNumericFields = true;
							}
						}
					}
				}
			}
			if (bEmptyPasswords)
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = "Questionnaire Access and Passwords - Password Fields tab - Empty password fields are not allowed. (For more details, please go to the Password Data dialog and click the red check button.)"
				});
			if (bInvalidChars)
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = "Questionnaire Access and Passwords - Password Fields tab - Passwords may not contain invalid characters. (For more details, please go to the Password Data dialog and click the red check button.)"
				});
			if (bInvalidMaxResps)
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = "Questionnaire Access and Passwords - Password Fields tab - '" + oPwdDb.MaxRespsName + "' must be a number between 1 and " + 999999999 + ". (For more details, please go to the Password Data dialog and click the red check button.)"
				});
			if (bInvalidNumericFields)
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = "Questionnaire Access and Passwords - Password Fields tab - Numeric fields may not contain non-numeric characters, may not start with 0 (zero), and may not be longer than " + 9 + " characters. (For more details, please go to the Password Data dialog and click the red check button.)"
				});

			// An unlicensed study may hold at most 5 responses in total across the password
			// records.
			if (false == oStudy.IsLicensed())
			{
				var iTotalMaxResps = oPwdDb.GetTotalMaxResps();
				const int MAX = 5;
				if (iTotalMaxResps > MAX)
					oResults.Add(new CVerifyResult
					{
						ErrorLevel = 2,
						ErrorMessage = "Questionnaire Access and Passwords - Password Fields tab - " + String.Format("The number of passwords ({0}) is greater than a demo study permits ({1}).", iTotalMaxResps, MAX)
					});
			}

			oPwdDb.CloseFile();
		}
		
		
		//============================================================
		// Public Properties
		//============================================================

		/// <summary>
		/// Are respondents allowed to define their own passwords?
		/// </summary>
		public bool AllowRespDefinedPwds { get; set; }

		/// <summary>
		/// Flag that is no longer used.
		/// </summary>
		public bool CheckForIllegalChars { get; set; }

		/// <summary>
		/// Name of converted UserName field.
		/// </summary>
		public string ConvertedUserNameFieldName { get; set; }

		/// <summary>
		/// Name of converted Password field.
		/// </summary>
		public string ConvertedPasswordFieldName { get; set; }

		/// <summary>
		/// Minimum length of respondent-defined passwords.
		/// </summary>
		public int MinRespDefinedPwdLen { get; set; }

		/// <summary>
		/// The password definitions.
		/// </summary>
		public CDataDefArray DataDefs { get; set; }

		/// <summary>
		/// Print settings for the password fields.
		/// </summary>
		public CPrintSettings PasswordsPS { get; set; }

		//============================================================
		// Public Methods
		//============================================================

		/// <summary>
		/// Create an exact copy of another CPasswordManager
		/// </summary>
		/// <returns>A copy of the data</returns>
		public override CPasswordManager Clone()
		{
			// The copy has its own definitions and print settings. Its listener id stays 0 from
			// the constructor, so it is not registered.
			return new CPasswordManager()
			{
				AllowRespDefinedPwds = this.AllowRespDefinedPwds,
				CheckForIllegalChars = this.CheckForIllegalChars,
				MinRespDefinedPwdLen = this.MinRespDefinedPwdLen,
				DataDefs = this.DataDefs.Clone(),
				PasswordsPS = this.PasswordsPS.Clone(),
				ConvertedUserNameFieldName = this.ConvertedUserNameFieldName,
				ConvertedPasswordFieldName = this.ConvertedPasswordFieldName
			};
		}

		/// <summary>
		/// Upload passwords.
		/// </summary>
		/// <param name="strFolder">Folder to upload passwords to.</param>
		/// <returns>The password file's hash ("0" without passwords), the questionnaire's password version; empty without password fields.</returns>
		public string UploadPasswords(string strFolder)
		{
			// The result is whatever CreateServerDatabase returns, or empty when there are no
			// password fields or no CSV file.
			string strError = "";

			if (DataDefs.Count == 0)
				return strError;

			string strFile = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + "_pwds.csv";
			if (File.Exists(strFile))
			{
				var oPwdFile = new CPasswordFile();
				oPwdFile.OpenFile(strFile);
				strError = oPwdFile.CreateServerDatabase(strFolder, DataDefs.GetNames(), CGlobalVariables.Singleton.Study.MergedFieldManager.DataDefs.GetNames());
				oPwdFile.CloseFile();
			}

			return strError;
		}

		/// <summary>
		/// Load items from translation file.
		/// </summary>
		/// <param name="oLangFile">Translation file to read from.</param>
		/// <param name="oCallback">Object to report progress to.</param>
		/// <param name="strPrefix">Prefix of all translation IDs.</param>
		/// <param name="strHrPrefix">Prefix for human readable control names.</param>
		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			// Each definition is cast to ITranslatable, so every entry in DataDefs must implement
			// it.
			foreach (IDataDef oPwdDef in DataDefs)
				((ITranslatable)oPwdDef).LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
		}

		/// <summary>
		/// Save items to translation file.
		/// </summary>
		/// <param name="oLangFile">Translation file to save to.</param>
		/// <param name="oCallback">Object to report progress to.</param>
		/// <param name="strPrefix">Prefix of all translation IDs.</param>
		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			foreach (IDataDef oPwdDef in DataDefs)
				((ITranslatable)oPwdDef).SaveToLangFile(oLangFile, oCallback, strPrefix);
		}

		//============================================================
		// Serialization
		//============================================================
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The keys written here must match the ones read by the serialization constructor
			// below.
			info.AddValue("AllowRespDefinedPwds", this.AllowRespDefinedPwds);
			info.AddValue("CheckForIllegalChars", this.CheckForIllegalChars);
			info.AddValue("m_lEventListenerId", this.m_lEventListenerId);
			info.AddValue("MinRespDefinedPwdLen", this.MinRespDefinedPwdLen);
			info.AddValue("PasswordsPS", this.PasswordsPS);
			info.AddValue("DataDefs", this.DataDefs);
			info.AddValue("ConvertedUserNameFieldName", this.ConvertedUserNameFieldName);
			info.AddValue("ConvertedPasswordFieldName", this.ConvertedPasswordFieldName);
		}

		//============================================================
		// Constructors
		//============================================================
		/// <summary>
		/// Default constructor.
		/// </summary>
		public CPasswordManager()
		{
			// Defaults for a new study: respondents cannot define passwords, the minimum length is
			// 6, and there are no fields and no converted names.
			this.AllowRespDefinedPwds = false;
			this.CheckForIllegalChars = true;
			this.m_lEventListenerId = 0;
			this.MinRespDefinedPwdLen = 6;

			this.PasswordsPS = new CPrintSettings();
			this.DataDefs = new CDataDefArray();

			this.ConvertedUserNameFieldName = "";
			this.ConvertedPasswordFieldName = "";
		}

		/// <summary>
		/// Rebuilds the object from the keys written by GetObjectData, including the listener id.
		/// </summary>
		public CPasswordManager(SerializationInfo info, StreamingContext context)
		{
			this.AllowRespDefinedPwds = info.GetBoolean("AllowRespDefinedPwds");
			this.CheckForIllegalChars = info.GetBoolean("CheckForIllegalChars");
			this.m_lEventListenerId = info.GetInt32("m_lEventListenerId");
			this.MinRespDefinedPwdLen = info.GetInt32("MinRespDefinedPwdLen");
			this.PasswordsPS = (CPrintSettings)info.GetValue("PasswordsPS", typeof(CPrintSettings));
			this.DataDefs = (CDataDefArray)info.GetValue("DataDefs", typeof(CDataDefArray));
			this.ConvertedUserNameFieldName = info.GetString("ConvertedUserNameFieldName");
			this.ConvertedPasswordFieldName = info.GetString("ConvertedPasswordFieldName");
		}

		//============================================================
		// Private Methods
		//============================================================

		private void ConvertPIdx(bool bUseUserNames, bool bUsePasswords, string strUserNameFieldName, string strPasswordFieldName, CStudyFile oStudyFile)
		{
			CPasswordFile oNewPwdFile = null;
			string strPassword = "";
			string strUserName = "";
			int iMax = 0;

			if (!bUseUserNames && !bUsePasswords)
				return;

			// convert idx, ind, and ixm password files (V3)
			try
			{
				var oReader = new CPwdFilesReader();
				oReader.ReadFiles(CGlobalVariables.Singleton.Study.Path, CGlobalVariables.Singleton.Study.Name);

				oNewPwdFile = new CPasswordFile();
				oNewPwdFile.OpenFile(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + "_pwds.csv");
				if (bUseUserNames)
				{
					oNewPwdFile.AddColumn(strUserNameFieldName);
				}
				if (bUsePasswords)
				{
					oNewPwdFile.AddColumn(strPasswordFieldName);
				}
				// Update writes the new columns; MaxRespsName is read afterwards and used as a
				// record key below.
				oNewPwdFile.Update();
				string strMaxRespsName = oNewPwdFile.MaxRespsName;

				var dictPassword = new Dictionary<string,string>();
				oNewPwdFile.BeginWrite();
				while (oReader.GetNext(ref strUserName, ref strPassword, ref iMax))
				{
					// The dictionary is reused, so it is cleared before each record to drop the
					// previous entry's keys.
					dictPassword.Clear();
					if (bUseUserNames)
					{
						dictPassword.Add(strUserNameFieldName, strUserName);
					}
					if (bUsePasswords)
					{
						dictPassword.Add(strPasswordFieldName, strPassword);
					}
					dictPassword.Add(strMaxRespsName, iMax.ToString());
					oNewPwdFile.AddRecord(dictPassword);
				}
				oNewPwdFile.EndWrite();
				oNewPwdFile.CloseFile();

				// The old files are deleted only after the new file is written and closed; an
				// earlier exception skips this step.
				oReader.DeleteFiles(CGlobalVariables.Singleton.Study.Path, CGlobalVariables.Singleton.Study.Name);

				foreach (IDataDef oPwdDef in this.DataDefs)
				{
					((CPasswordDef)oPwdDef).CaseSensitive = oReader.CaseSensitive;
				}
			}
			catch (Exception ex)
			{
				oStudyFile.AddConversionNote("The following error occurred while converting the password files: " + ex.Message);
				if (oNewPwdFile != null)
					oNewPwdFile.CloseFile();
			}
		}

		/// <summary>
		/// Copies every column and record from the ".pwds" database into the CSV, turning each
		/// value to a string. A study without that file is left as it is.
		/// </summary>
		private static void ConvertPwds(CStudyFile oStudyFile)
		{
			CPasswordFile oPwdsFile = null;
			CPasswordDatabase oPwdDb = null;

			try
			{
				string strOldPwdDb = Path.Combine(CGlobalVariables.Singleton.Study.Path, CGlobalVariables.Singleton.Study.Name + ".pwds");
				if (!File.Exists(strOldPwdDb))
					return;

				oPwdDb = new CPasswordDatabase();
				oPwdDb.OpenFile(strOldPwdDb);
				oPwdDb.BeginRead();

				oPwdsFile = new CPasswordFile();
				oPwdsFile.OpenFile(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + "_pwds.csv");

				Hashtable oPwdRec = new Hashtable();
				oPwdsFile.BeginWrite();
				foreach (string strField in oPwdDb.GetColumnNames())
					oPwdsFile.AddColumn(strField);
				while (oPwdDb.GetNextRecord(oPwdRec))
				{
					var dictRec = new Dictionary<string, string>(oPwdRec.Count);
					foreach (string strField in oPwdRec.Keys)
						dictRec.Add(strField, oPwdRec[strField].ToString());
					oPwdsFile.AddRecord(dictRec);
					// Cleared after each record so that GetNextRecord fills an empty table next
					// time.
					oPwdRec.Clear();					
				}
				oPwdsFile.EndWrite();
				oPwdsFile.CloseFile();

				oPwdDb.EndRead();
				oPwdDb.CloseFile();
			}
			catch(Exception ex)
			{
				oStudyFile.AddConversionNote("The following error occurred while converting the password files: " + ex.Message);
				if(oPwdDb != null)
					oPwdDb.CloseFile();
				if(oPwdsFile != null)
					oPwdsFile.CloseFile();
			}
		}

		/// <summary>
		/// True when any character is outside printable ASCII, codes 32 to 126. Example: "ab\tc"
		/// has a tab (9) and returns true, "café" has é (233) and returns true, and "" returns
		/// false.
		/// </summary>
		internal static bool HasInvalidChars(string strField)
		{
			bool bInvalid = false;
			for(int i = 1; i <= strField.Length; ++i)
			{
				int c = (int)strField[i-1];
				if(c < 32 || c > 126)
				{
					bInvalid = true;
					break;
				}
			}
			return bInvalid;
		}

		public EDataCategory.Enum Category { get { return EDataCategory.Enum.PASSWORD_FIELD; } }

		/// <summary>
		/// Value labels and export symbols are delegated to the definition array.
		/// </summary>
		public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
		  return DataDefs.GetValueLabels(strExportName);
		}

		public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
		{
			return DataDefs.GetExportSymbol(strExportName, oProfile, oRecodeMap);
		}
	}
}
