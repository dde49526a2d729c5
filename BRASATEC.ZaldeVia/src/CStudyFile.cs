/*
 * Reads and writes a study as a line-oriented text file through one shared CTextStream, upgrading
 * older files on load. Load checks the identity line, hands unrecognised files to Perltools for
 * external conversion, then dispatches on the format version and lets CStudy.Load pull the body
 * through the Stream property. Save writes the identity, format version and app version lines and
 * lets CStudy.Save write the rest. While loading, study objects record keys in a conversion cache
 * and user-facing notes. If the user agreed to convert, Load then raises the cached conversion
 * events, saves the file in the current format and shows the notes.
 */
namespace BRASATEC.ZaldeVia
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;

	using BRASATEC.ZaldeVia.Data;


	/// <summary>
	/// Thrown by the version readers when the user answers No to a conversion prompt or to the
	/// newer-version prompt.
	/// </summary>
	public class StudyConversionCancelException : Exception
	{
		public StudyConversionCancelException()
		{
		}

		public StudyConversionCancelException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Summary description for CStudyFile.
	/// </summary>
	public class CStudyFile
	{
		/// <summary>
		/// Set once the user agrees to convert, either at the external-conversion prompt or through
		/// ShouldConvert; while true after reading, Load raises conversion events and resaves the
		/// study.
		/// </summary>
		private bool m_bConfirmedConvert;
		/// <summary>
		/// Keys recorded by study objects during load, with optional data; a key equal to the
		/// integer value of an EEventMessage.Enum member in the conversion range triggers that
		/// event after a confirmed conversion.
		/// </summary>
		private Hashtable m_dictConversionCache;
		/// <summary>
		/// Notes keyed by their own text, kept in the order first added.
		/// </summary>
		private OrderedDictionary m_oConversionNotes;
		/// <summary>
		/// Stream of the Load or Save in progress, exposed to study objects through Stream.
		/// </summary>
		private CTextStream m_oTextStream;
		/// <summary>
		/// App version read from the third header line; empty until ReadStudyFileCurrentVersion
		/// runs.
		/// </summary>
		private string m_strAppVersion = "";
		private string m_strFilename = "";

		public void Load(string strFilename, CStudy oStudy)
		{
			Perltools oPerl = new Perltools();
			string sConvertedFrom = "";

			try
			{
				FileInfo oFileInfo = new FileInfo(strFilename);

				// Rejected before anything is read; a confirmed conversion ends by saving back to
				// this same path.
				if (oFileInfo.IsReadOnly)
				{
					string sErrMsg = "The study file \n\n" + strFilename + "\n\n" +
						"cannot be opened because it is read-only.\n\nPlease change " +
						"this file so that it can be modified and try opening the study" +
						" again.";
					throw( new Exception(sErrMsg) );
				}

				// Cleared when the external conversion runs, so BackupStudy is only called for
				// conversions confirmed later through ShouldConvert.
				bool doBackup = true;
				// Reset so that a confirmation, cache key or note from an earlier Load on this
				// instance does not carry over.
				m_bConfirmedConvert = false;
				m_dictConversionCache.Clear();
				m_oConversionNotes.Clear();
				m_strFilename = strFilename;

				m_oTextStream = new CTextStream();
				m_oTextStream.OpenFile(strFilename);
				// The first line must be the identity string; anything else is treated as an older
				// format that Perltools may be able to convert.
				if(m_oTextStream.ReadLine() != CStudyFile.StudyFileId)
				{
					// not current version, check if can upgrade
					m_oTextStream.CloseFile();

					// A non-empty result is taken as the version the file came from and shown to
					// the user; empty means the file cannot be converted.
					sConvertedFrom = oPerl.CanConvert(strFilename);

					if(sConvertedFrom != "")
					{
						string strMsg = "The study file \n\n" + strFilename + "\n\n"  +
							"was created with version " + sConvertedFrom +
							" of BRASATEC Web.\n\n" +
							"To open the study it must be converted to the current " +
							"version.  The entire contents of \"" +
							Path.GetDirectoryName(strFilename) + "\" will be copied into a " +
							sConvertedFrom + " Backup folder before conversion.\n\n" +
							"Please click Help for important information about converting studies " +
							"from prior versions of BRASATEC Web.\n\n" +
							"Would you like to convert the study now?";

						DialogResult dr = MessageBox.Show(strMsg, "BRASATEC Web",
							MessageBoxButtons.YesNo, MessageBoxIcon.Question);

						if(dr == DialogResult.Yes)
						{
							m_bConfirmedConvert = true;
							doBackup = false;

							// An empty result means success; a result naming the error log file
							// means converted with warnings and is shown as the path to read; any
							// other text is a failure reason.
							string strConvertWarnings = oPerl.Convert(strFilename);
							if(strConvertWarnings == "")
							{
								// open up with new method
								m_oTextStream.OpenFile(strFilename);
								if(m_oTextStream.ReadLine() != CStudyFile.StudyFileId)
								{
									strMsg = "The study file \n\n" + strFilename +  "\n\n"  +
										"does not appear to be a valid BRASATEC Web study file.";
									throw( new Exception(strMsg) );
								}
								// if we get here, we are ok
							}
							else if(strConvertWarnings.IndexOf("_Convert_Error_Log.txt", StringComparison.Ordinal)>=0)
							{
								strMsg = "The study file \n\n" + strFilename +  "\n\n" +
									"converted, but there is an error log.  Please open " +
									"and read the following file: \n\n" +
									strConvertWarnings;

								MessageBox.Show(strMsg, "BRASATEC Web",MessageBoxButtons.OK, MessageBoxIcon.Warning);

								// Same identity check as after a clean conversion; the stream
								// stays open for the version switch below.
								m_oTextStream.OpenFile(strFilename);
								if(m_oTextStream.ReadLine() != CStudyFile.StudyFileId)
								{
									strMsg = "The study file \n\n" + strFilename +  "\n\n"  +
										"does not appear to be a valid BRASATEC Web study file.";
									throw( new Exception(strMsg) );
								}
							}
							else
							{
								strMsg = "The study file \n\n" + strFilename + "\n\n could not be " +
									"converted.  " + strConvertWarnings;
								throw( new Exception(strMsg) );
							}
						}
						else
						{
							throw( new Exception("The conversion was canceled.") );
						}
					}
					else
					{
						// can't convert--invalid file
						string strMsg = "The study file \n\n" + strFilename +  "\n\n"  +
							"does not appear to be an BRASATEC Web study.  Please contact " +
							"Contoso Labs if you would like assistance.";
						throw( new Exception(strMsg) );
					}
				}

				// Second line is the format version; version 1 has the same header but must be
				// confirmed for conversion before its body is read.
				int lVersion = m_oTextStream.ReadLineInt32();

				switch( lVersion )
				{
				case 1:
					{
						// Returns true at once when the external conversion was already confirmed;
						// otherwise the user is asked here.
						if(!ShouldConvert())
						{
							throw new Exception("The study load has been canceled.");
						}

						ReadStudyFileCurrentVersion(oStudy);
						break;
					}
				case CurrentVersion:
					{
						ReadStudyFileCurrentVersion(oStudy);

						// Looks for the respondent data file under its current name, then its old
						// name, and passes null when neither exists.
						string db = RespondentsDataTable.GetDataTableFileName();
						if(!File.Exists(db))
						{
							db = RespondentsDataTable.GetOldDatabaseFilename();
							if(!File.Exists(db))
							{
								db = null;
							}
						}

						// A pending data-format change counts as a conversion: it adds a note and
						// needs the same confirmation as an old study file.
						if(RespondentsDataTable.ShouldConvertDatabaseFormat(db))
						{
							AddConversionNote("The local data file format has changed " +
								"and you will not be able open it in previous versions " +
								"of BRASATEC Web."); 
							if(!ShouldConvert())
							{
								throw new Exception("The study load has been canceled.");
							}
						}
						break;
					}
				default:
					throw( new Exception("Invalid study file version.")		);
				}

				// Closed before Save, which recreates the same file.
				m_oTextStream.CloseFile();
				m_oTextStream = null;

				if(m_bConfirmedConvert)
				{
					Cursor.Current = Cursors.WaitCursor;

					if(doBackup)
					{
						BackupStudy(strFilename);
					}

					// Raises each event in the conversion range whose integer value, as a string,
					// is a cache key; only the key's presence matters, so CSummedPricing's
					// version-1 reader stores its event key with a null value. Handlers receive
					// this instance.
					for(EEventMessage.Enum eEventMsg = EEventMessage.Enum.NEW_RESERVED_NAME_START;
						eEventMsg <= EEventMessage.Enum.END_STUDY_CONVERSION_EVENTS; ++eEventMsg)
					{
						if(GetConversionCacheExists(((int)eEventMsg).ToString()))
						{
							CGlobalVariables.Singleton.EventManager.InitiateActionMessage(eEventMsg, new object[]{this});
						}
					}

					// Rewrites the study in the current format; Save reports its own errors in a
					// message box and returns false, which becomes a load failure here.
					if(!Save(m_strFilename, oStudy))
					{
						throw new Exception("The study file \n\n" + strFilename + "\n\ncould not be converted.");
					}

					// The respondent data table may shift data from the database into
					// CSV files. As such, we need to let it do conversion at this point
					// rather than depending on its Load() method running as part of
					// oStudy.Load().
					RespondentsDataTable.Convert();

					Cursor.Current = Cursors.Default;

					if(m_oConversionNotes.Count>0)
					{
						string strStartMsg = DateTime.Now.ToString("D") + "  " +
							DateTime.Now.ToString("T");

						WebBrowserMessageBox notesForm = new WebBrowserMessageBox();

						// Prefers the version reported by the external conversion, else the
						// header's app version; e.g. converting "8.3.1" to a current "8_4_0" (read
						// as 8.4.0) differs in Minor, so the warning below is added.
						string version = (sConvertedFrom != "" ? sConvertedFrom : m_strAppVersion);
						Version prevVer = new Version(version);
						Version curVer = new Version(GlobalStrings.CurrentAppVersionMajorMinorRevisionInternal.Replace('_','.'));
						strStartMsg += "<br/>Version " + version + " converted to " + curVer + "<br/><br/>";
						if(curVer.Major != prevVer.Major || curVer.Minor != prevVer.Minor)
						{
							strStartMsg += "<b>Warning: Significant version "+
								"difference detected!</b><br/>If this survey is currently "+
								"in field and collecting data with a prior version of the "+
								"software, do not update "+
								"this survey on the web server.  Updating the live "+
								"survey could cause errors and your survey could cease "+
								"to work properly.<br/><br/>";
						}

						// do it this way to preserve enumeration order
						strStartMsg = m_oConversionNotes.Cast<DictionaryEntry>().Aggregate(strStartMsg, (current, entry) => current + (entry.Value + "<br/><br/>"));

						// Notes are joined as HTML, each followed by two line breaks, and shown in
						// a modal dialog enlarged by 200 pixels each way.
						notesForm.WebPage = string.Format("<html><body>{0}</body></html>",
							strStartMsg);
						notesForm.HelpContextId = "HID_WEB_NEW_V3";
						notesForm.Text = "Study Conversion Notes";

						notesForm.Width = notesForm.Width + 200;
						notesForm.Height = notesForm.Height + 200;

						notesForm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
						notesForm.Dispose();
					}
				}

				m_strFilename = "";
				return;
			}
			catch(Exception exc)
			{
				// Releases the file handle if the failure happened while the stream was open.
				if (m_oTextStream != null)
				{
					m_oTextStream.CloseFile();
					m_oTextStream = null;
					m_strFilename = "";
				}

				// This exact message text from the respondent data layer is replaced with a
				// corruption message; any other exception is rethrown unchanged.
				if(exc.Message.Equals("The database disk image is malformed\r\ndatabase disk image is malformed"))
				{
					throw new Exception("The respondent data file is corrupt.  " +
						"Please contact Contoso Labs for assistance.");
				}
				throw;
			}
			finally
			{
				// Runs on every exit path, releasing Perltools and restoring the normal cursor
				// after a failed or cancelled load too.
				oPerl.Dispose();
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Writes the study to strFilename and returns true, or shows a message and returns false;
		/// before writing it copies the existing file to strFilename + ".bak", first keeping any
		/// older .bak in a temp file so both can be restored if writing fails.
		/// </summary>
		public bool Save(string strFilename, CStudy oStudy)
		{
			bool bMadeBackupFile = false;
			bool bSavedFile = false;
			Cursor curCursor = null;

			string strTempFileName = "";
			bool bMadeToBackupFile = false;
			bool bMadeTempFile = false;

			try
			{
				// The flags mark the phase: bMadeBackupFile while backups are made, bSavedFile
				// once writing begins; the catch block picks its message and recovery from them.
				bMadeBackupFile = true;

				bSavedFile = false;

				curCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;

				bMadeToBackupFile = false;
				bMadeTempFile = false;

				if(File.Exists(strFilename))
				{
					if(File.Exists(strFilename + ".bak"))
					{
						// The previous .bak is kept in a temp file because the next copy
						// overwrites it.
						strTempFileName = Path.GetTempFileName();
						File.Copy(strFilename + ".bak", strTempFileName, true);
						bMadeTempFile = true;
					}

					File.Copy(strFilename, strFilename + ".bak", true);
					bMadeToBackupFile = true;
				}

				bSavedFile = true;

				bMadeBackupFile = false;

				m_strFilename = strFilename;
				m_oTextStream = new CTextStream();

				// From here a failure restores the original file from .bak when one was made.
				m_oTextStream.CreateFile(strFilename);

				// write out identity to make sure this is a valid CreAcc file
				m_oTextStream.WriteLine( CStudyFile.StudyFileId );

				// write out current version
				m_oTextStream.WriteLine( CurrentVersion.ToString() );

				// write out current app version
				m_oTextStream.WriteLine( FileVersionInfo.GetVersionInfo( System.Reflection.Assembly.GetExecutingAssembly().Location ).FileMajorPart.ToString()
					+ "." + FileVersionInfo.GetVersionInfo( System.Reflection.Assembly.GetExecutingAssembly().Location ).FileMinorPart.ToString()
					+ "." + FileVersionInfo.GetVersionInfo( System.Reflection.Assembly.GetExecutingAssembly().Location ).FilePrivatePart.ToString());

				// The study writes its body through Stream; objects such as CSummedPricing write
				// their own version line before their fields.
				oStudy.Save(this);

				m_oTextStream.CloseFile();
				m_oTextStream = null;
				m_strFilename = "";

				// The temp copy of the old .bak is only needed for recovery, so it is removed once
				// the write succeeds.
				if(bMadeTempFile)
				{
					File.Delete(strTempFileName);
				}

				Cursor.Current = curCursor;

				return true;
			}
			catch(Exception exc)
			{
				if (!bSavedFile && !bMadeBackupFile)
				{
					throw;
				}

				// A failure while making backups leaves the original file untouched, so only a
				// message is shown.
				if(bMadeBackupFile)
				{
					Cursor.Current = curCursor;

					MessageBox.Show("The following error occurred while creating a backup of the study file: \n\n"
						+ exc.Message + "\n\nThe study has NOT been saved!", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);

					return false;
				}
				else if(bSavedFile || bMadeBackupFile)
				{
					MessageBox.Show("The following error occurred while saving the study file: \n\n"
						+ exc.Message + "\n\nThe study has NOT been saved!", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);

					// Restores the original file and the older .bak from the copies made above.
					RestoreFilesErrorHandlerHelper(bMadeToBackupFile, bMadeTempFile, strFilename, strTempFileName, curCursor);

					return false;
				}
			}

			return false; // avoid compiler warnings
		}

		/// <summary>
		/// Only presence is tested, so a key stored with a null value still counts.
		/// </summary>
		public bool GetConversionCacheExists(string strKey)
		{
			return m_dictConversionCache.ContainsKey(strKey);
		}

		/// <summary>
		/// Hashtable returns null for a missing key, so a missing key and a null value look the
		/// same.
		/// </summary>
		public object GetConversionCacheItem(string strKey)
		{
			return m_dictConversionCache[strKey];
		}

		/// <summary>
		/// Stream of the Load or Save in progress; study objects read and write their fields
		/// through it in one fixed order.
		/// </summary>
		public CTextStream Stream
		{
			get
			{
				return m_oTextStream;
			}
		}

		/// <summary>
		/// Keeps the first value stored under a key; later adds with the same key are ignored.
		/// </summary>
		public void AddConversionCacheItem(string varKey, Object varItem)
		{
			if (!m_dictConversionCache.ContainsKey(varKey))
			{
				m_dictConversionCache.Add(varKey,varItem);
			}
		}

		/// <summary>
		/// Adding the same text twice shows it once, in its first position.
		/// </summary>
		public void AddConversionNote(string strNote)
		{
			m_oConversionNotes[strNote] = strNote;
		}


		/// <summary>
		/// Returns true without asking once the user has agreed during this load, so several
		/// old-format objects in one study cause a single prompt; a Yes sets the flag that makes
		/// Load resave the study.
		/// </summary>
		public bool ShouldConvert()
		{
			if (m_bConfirmedConvert)
				return true;
			
			// Running app version as Major.Minor.Private from the executing assembly's file
			// version.
			string sAppVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileMajorPart
				+ "."  + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileMinorPart
				+ "." + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FilePrivatePart;

			string sBackupDirectory = Path.GetDirectoryName(m_strFilename);

			// The message names the old version once the header has been read, and otherwise
			// speaks of a prior version.
			DialogResult dr = MessageBox.Show(m_strAppVersion != "" ?
				string.Format("The study file\n\n{0}\n\nwas created with version {1} of " + "BRASATEC Web.\n\nTo open the study it must be converted to the current version " + "({2}).  The converted study files may not be opened with prior "
				+ "versions of BRASATEC Web.  Before conversion the entire contents of \"{3}\" " +
				"will be copied into a {1} Backup folder.\n\n" +
				"Would you like to convert the study now?", m_strFilename,m_strAppVersion, sAppVersion, sBackupDirectory)
				: string.Format("The study file\n\n{0}\n\nwas created with a prior version " +
				"of BRASATEC Web.\n\n" + "To open the study it must be converted to the current version " + "({1}).  The converted study files may not be opened with prior "
				+ "versions of BRASATEC Web.  Before conversion the entire contents of \"{2}\" " +
				"will be copied into a Backup folder.\n\n" +
				"Would you like to convert the study now?", m_strFilename, sAppVersion, sBackupDirectory), "BRASATEC Web",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			bool bShouldConvert = false;

			if (dr == DialogResult.Yes)
			{
				bShouldConvert = true;
				m_bConfirmedConvert = true;
			}
			else
			{
				bShouldConvert = false;
			}

			return bShouldConvert;
		}

		private void BackupStudy(string strFilename)
		{
			DirectoryInfo diStudy = new DirectoryInfo(Path.GetDirectoryName(strFilename));
			DirectoryInfo diBackup = new DirectoryInfo(diStudy.FullName + "\\" + Path.GetFileNameWithoutExtension(strFilename)
				+ " " + m_strAppVersion + " Backup");

			// An existing backup folder stops the load rather than being overwritten.
			if (diBackup.Exists)
			{
				throw new Exception("The backup folder '" + diBackup + "' already exists.  Please rename, move or delete the existing folder and try to open the study again.");
			}

			GlobalMethods.CopyFolder(diStudy, diBackup, true);
		}

		/// <summary>
		/// Format version written on the second line of every saved file; Load accepts this and 1.
		/// </summary>
		private const int CurrentVersion = 2;
		/// <summary>
		/// Required first line of a study file; any other first line sends Load to the external
		/// converter.
		/// </summary>
		private const string StudyFileId = "__BRASATEC_Web_Study_File__";

		/// <summary>
		/// Reads the app-version line, asks before opening a study the comparer ranks above the
		/// running version, caches that version, then lets CStudy.Load read the body.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudy oStudy)
		{
			m_strAppVersion = m_oTextStream.ReadLine();

			string _strAppVer = GlobalStrings.CurrentAppVersionMajorMinorRevisionInternal.Replace('_','.');

			CNaturalStringComparer naturalStringComparer = new CNaturalStringComparer();

			if( naturalStringComparer.Compare(m_strAppVersion, _strAppVer) > 0 )
			{
				if(MessageBox.Show(CGlobalVariables.Singleton.FrmApp, string.Format("The study you are trying to open was created in a newer version of BRASATEC Web ({0}).\n"
					+ "This version ({1}) may not be compatible with the newer version.\n"
					+ "Are you sure you want to continue?", m_strAppVersion, _strAppVer), "BRASATEC Web",
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					StudyConversionCancelException newException = new StudyConversionCancelException("The study load has been canceled.");
					throw newException;
				}
			}

			// Stored before oStudy.Load runs, so objects read during the load can already fetch it
			// through GetConversionCacheItem.
			this.AddConversionCacheItem(StudyConversionStrings.STR_CCK_APP_VERSION, m_strAppVersion);

			oStudy.Load(this);
		}

		/// <summary>
		/// Undoes Save's backup step after a failed write: the original is copied back from .bak
		/// first, and only then is .bak overwritten with the temp copy of the previous .bak; in the
		/// other order the original would be lost. Errors here are swallowed so Save can still
		/// return false.
		/// </summary>
		private void RestoreFilesErrorHandlerHelper(bool bMadeBackup, bool bMadeTemp,
			string strFilename, string strTempFileName, Cursor enumPointer)
		{
			try
			{
				if (m_oTextStream != null)
				{
					m_oTextStream.CloseFile();
					m_oTextStream = null;
				}

				m_strFilename = "";
				if(bMadeBackup)
				{
					File.Copy(strFilename + ".bak", strFilename, true);
				}
				if(bMadeTemp)
				{
					File.Copy(strTempFileName, strFilename + ".bak", true);
				}

				Cursor.Current = enumPointer;
			}
			catch(Exception)
			{
			}
		}
		
		public CStudyFile()
		{
			m_bConfirmedConvert = false;
			m_dictConversionCache = new Hashtable();
			m_oConversionNotes = new OrderedDictionary();
			m_oTextStream = null;
			m_strAppVersion = "";
			m_strFilename = "";
		}

		/// <summary>
		/// Closes a stream left open by an interrupted Load or Save when the object is collected.
		/// </summary>
		~CStudyFile()
		{
			if (m_oTextStream != null)
			{
				m_oTextStream.CloseFile();
				m_oTextStream = null;
			}
		}
	}
}
