/*
 * Models a quota question in a study: its named quota cells, how and whether cells are randomized,
 * how respondents are counted, where disqualified respondents go, and its pre and post skip logic.
 * The same state is written and read through several parallel formats: a line-based study file
 * with versioned readers, a clipboard XML element, runtime serialization, and a deep Clone. Event
 * messages keep the disqualified target and cell names in step with renames and deletions
 * elsewhere. Generation methods turn the settings into Qst objects, printed study pages and export
 * symbols.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// The study-file format version written by Save; Load reads this and also accepts versions 1
	/// and 2 through their conversion readers.
	/// </summary>
	[Serializable]
	public class CQuotaQuestion : DataClipboardModel<CQuotaQuestion>, IPrintStudy, IQuestion, IClipboardXml, ITranslatable, IDataOwner, ISerializable
	{
		/// <summary>
		/// Must be raised whenever Save's line order changes, with a matching reader kept in Load
		/// for the old layout.
		/// </summary>
		private const int CurrentVersion = 3;
		/// <summary>
		/// Backing store for Skips; internal code uses it directly when it does not need the skips'
		/// source name refreshed.
		/// </summary>
		CSkipArray			m_oSkips;

        /// <summary>
        /// Version stamp on the clipboard element; SetElement ignores elements whose version
        /// differs from it.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "quotaQuestion";

		/// <summary>
		/// Defaults: nothing randomized, cells counted by completes, both in-progress limits off,
		/// with 50 and 30 as their starting values, and empty names.
		/// </summary>
		public CQuotaQuestion()
		{
			this.UseTimeLimit = false;
			this.UseCompletionRate = false;
			this.QuotaCellCountMethod = EQuotaCellCountMethod.Enum.COMPLETES;
			this.RandomizeCells = ERandType.Enum.NONE;
			this.CompletionRate = 50;
			this.TimeLimit = 30;
			this.QuotaCells = new CQuotaCellArray();
			this.QuotasPS = new CPrintSettings();
			this.DisqualifiedQuestion = "";
			this.BeginRandomCell = "";
			this.EndRandomCell = "";
			this.Name = "";
			this.m_oSkips = new CSkipArray();
		}

		/// <summary>
		/// Deserialization counterpart of GetObjectData; each key read here must be written there
		/// under the same name. QstOffset is not among them, so it comes back as 0.
		/// </summary>
		public CQuotaQuestion( SerializationInfo info, StreamingContext context)
		{
			this.Name = info.GetString( "Name" );
			this.UseTimeLimit = info.GetBoolean( "UseTimeLimit" );
			this.UseCompletionRate = info.GetBoolean( "UseCompletionRate" );
			this.QuotaCellCountMethod = (EQuotaCellCountMethod.Enum) info.GetValue( "QuotaCellCountMethod", typeof(EQuotaCellCountMethod.Enum) );
			this.RandomizeCells = (ERandType.Enum) info.GetValue( "RandomizeCells", typeof(ERandType.Enum) );
			this.CompletionRate = info.GetInt32( "CompletionRate" );
			this.TimeLimit = info.GetInt32( "TimeLimit" );
			this.QuotaCells = (CQuotaCellArray) info.GetValue( "QuotaCells", typeof(CQuotaCellArray) );
			this.DisqualifiedQuestion = info.GetString( "DisqualifiedQuestion" );
			this.BeginRandomCell = info.GetString( "BeginRandomCell" );
			this.EndRandomCell = info.GetString( "EndRandomCell" );
			this.Skips = (CSkipArray) info.GetValue( "Skips", typeof(CSkipArray) );
			this.QuotasPS = (CPrintSettings) info.GetValue( "QuotasPS", typeof(CPrintSettings) );
		}
		
		public int CiWSize
		{
			get
			{
				return 0;
			}
		}

        public bool IsClipboardable
        {
            get { return true; }
        }

		public EQuestionType.Enum QuestionType
		{
			get { return EQuestionType.Enum.QUOTA; }
		}

		/// <summary>
		/// Written into the page-list Qst object as the question's offset; it is not saved, cloned
		/// or serialized with the other settings.
		/// </summary>
		public int QstOffset { get; set; }
		public string BeginRandomCell { get; set; }
		public int CompletionRate { get; set; }
		public string DisqualifiedQuestion { get; set; }
		public string EndRandomCell { get; set; }
		public string Name { get; set; }
		public EQuotaCellCountMethod.Enum QuotaCellCountMethod { get; set; }
		public CQuotaCellArray QuotaCells { get; set; }
		public CPrintSettings QuotasPS { get; set; }
		public ERandType.Enum RandomizeCells { get; set; }

        /// <summary>
        /// Syncs skips from, then returns the Skips instance.
        /// </summary>
        /// <value>A CSkipArray.</value>
        public CSkipArray Skips
		{
			// Each read stamps the current Name onto every skip as its source, so a renamed
			// question's skips follow the new name before callers see them.
			get 
			{ 
				m_oSkips.SetSkipsFrom( Name );
				return m_oSkips; 
			}
			set { m_oSkips = value; }
		}

		public int TimeLimit { get; set; }
		public bool UseCompletionRate { get; set; }
		public bool UseTimeLimit { get; set; }

        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }
        
        /// <summary>
        /// Builds the clipboard element with every persisted setting; enums are written by member
        /// name, and the skips, print settings and cells add their own child elements.
        /// </summary>
        public override XElement GetElement()
        {
            XElement xml = new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),

                new XElement("name", Name),
                m_oSkips.GetElement(),
                QuotasPS.GetElement(),
                new XElement("useTimeLimit", UseTimeLimit),
                new XElement("useCompletionRate", UseCompletionRate),
                new XElement("quotaCellCountMethod", QuotaCellCountMethod),
                new XElement("randomizeCells", RandomizeCells),
                new XElement("beginRandomCell", BeginRandomCell),
                new XElement("endRandomCell", EndRandomCell),
                new XElement("completionRate", CompletionRate),
                new XElement("timeLimit", TimeLimit),
                new XElement("disqualifiedQuestion", DisqualifiedQuestion),
                QuotaCells.GetElement()
            );

            return xml;
        }

        /// <summary>
        /// Reads back the element built by GetElement. Children are found by name, so their order
        /// does not matter, but each one must be present.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            // A wrong element name or version leaves this object untouched, with no error raised.
            if ((xml.Name == ClipboardXmlElementName) && (xml.Attribute("version").Value == ClipboardXmlCurrentVersion))
            {
                Name = xml.Element("name").Text();
                m_oSkips.SetElement(xml.Element("skips"));
                QuotasPS.SetElement(xml.Element("printSettings"));
                UseTimeLimit = (Boolean)xml.Element("useTimeLimit");
                UseCompletionRate = (Boolean)xml.Element("useCompletionRate");
                // Enum values were stored as member names, so they are parsed by name rather than
                // cast from numbers.
                QuotaCellCountMethod = (EQuotaCellCountMethod.Enum)Enum.Parse(typeof(EQuotaCellCountMethod.Enum), xml.Element("quotaCellCountMethod").Value);
                RandomizeCells = (ERandType.Enum)Enum.Parse(typeof(ERandType.Enum), xml.Element("randomizeCells").Value);
                BeginRandomCell = xml.Element("beginRandomCell").Text();
                EndRandomCell = xml.Element("endRandomCell").Text();
                CompletionRate = (int)xml.Element("completionRate");
                TimeLimit = (int)xml.Element("timeLimit");
                DisqualifiedQuestion = xml.Element("disqualifiedQuestion").Text();
                QuotaCells.SetElement(xml.Element("quotaCells"));
            }
        }

		/// <summary>
		/// Adds one checkable node for this question's print settings; SetTreeViewNodes later takes
		/// the same node back in the same position.
		/// </summary>
		public void GetTreeViewNodes( ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod )
		{
			CCheckTreeViewNode oNode = QuotasPS.GetCheckTreeViewNode();
			oNode.Name = Name;
			colTreeViewNodes.Add( oNode );
		}
		
		/// <summary>
		/// Prints the question unless its print setting is unchecked and the caller did not force
		/// printing.
		/// </summary>
		public void PrintToFile( IPrintToFile oFile, Hashtable dictSettings, bool bForce )
		{
			if( !QuotasPS.Checked && !bForce )
			{
				return;
			}

			oFile.Header3 ( "Question Name: " + Name );
			oFile.Label2( "Type" );
            oFile.WriteLine( EQuestionType.EnumToString( EQuestionType.Enum.QUOTA) );
			oFile.ShortSeparator();

			// Pre-skips are printed before the cells and post-skips after the disqualification
			// target, which mirrors the order respondents meet them.
			if( dictSettings.Contains( PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC ) )
			{
				m_oSkips.PrintToFile( oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true );
			}

			// Each cell prints its own section, in list order.
			for( int i = 0; i < QuotaCells.Count; i++ )
			{
				QuotaCells[ i ].PrintToFile( oFile, dictSettings, bForce );
			}

			oFile.NewLine();
			oFile.Label2("Disqualified respondents skip to question" );
			// An empty target prints "Undefined" as error text instead of a question name.
			if( DisqualifiedQuestion != "" )
			{
				oFile.WriteLine( DisqualifiedQuestion );
			}
			else
			{
				oFile.ErrorText( "Undefined" );
				oFile.NewLine();
			}

			if( dictSettings.Contains( PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC ) )
			{
				m_oSkips.PrintToFile( oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true );
			}
		}
		
        /// <summary>
        /// Consumes the node at the front of the shared list, so callers must pass nodes in the
        /// order GetTreeViewNodes produced them; it returns true only if the print settings
        /// changed.
        /// </summary>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool	bChanged = false;
			// Removing the node lets the next question in a batch find its own node at index 0.
			CCheckTreeViewNode oNode = (CCheckTreeViewNode) colTreeViewNodes[ 0 ];
			colTreeViewNodes.RemoveAt( 0 );

			if ( QuotasPS.SetCheckTreeViewNode( oNode ) )
				bChanged = true;

			return bChanged;
		}

		public void AddVariableSymbolNames( CListManager oListMgr, ref List<string> lstNames )
		{
			lstNames.Add( Name );
		}

		/// <summary>
		/// The question name is registered twice, once as a quota and once as a number, so
		/// expressions can refer to it in both roles.
		/// </summary>
		public void AddVariablesToSymbolTable( CSymbolTableBuilder oTableBuilder )
		{
			oTableBuilder.AddVarDef( Name, EIlType.Enum.QUOTA );
			oTableBuilder.AddVarDef( Name, EIlType.Enum.NUMBER_TYPE );
		}

		#region IQuestion Members


		IQuestion IQuestion.Clone()
		{
			return this.Clone();
		}

		public bool DoesMessageInvalidate( EEventMessage.Enum enumMsg, params object[] varArgs )
		{
			return false;
		}

		/// <summary>
		/// Adds each cell name with a matching QUOTA_CELL type entry, so the two lists stay
		/// index-aligned: three cells add three names and three types.
		/// </summary>
		public void GetAdditionalNames( List<string> oManagedNames, CLongArray oNameTypes )
		{
			for( int i = 0; i < QuotaCells.Count; i++ )
			{
				oManagedNames.Add( QuotaCells[ i ].Name );
				oNameTypes.Add( (int) ENameType.Enum.QUOTA_CELL );
			}
		}

		public List<string> GetUsedLists()
		{
			return null;
		}

		/// <summary>
		/// Handles the messages that touch this question's own references, then passes every
		/// message, handled here or not, on to the skips.
		/// </summary>
		public void HandleActionMessage( EEventMessage.Enum enumMsg, params object[] varArgs )
		{
			switch( enumMsg )
			{
				case EEventMessage.Enum.RENAME_QUESTION :
					// Arguments are the old name followed by the new name.
					HandleRenameQuestion( Convert.ToString( varArgs[ 0 ] ), Convert.ToString( varArgs[ 1 ] ) );
					break;
				case EEventMessage.Enum.DELETE_QUESTIONS :
					HandleDeleteQuestions( ( ArrayList ) varArgs[ 0 ] );
					break;
				case EEventMessage.Enum.RENAME_QUOTA_CELL :
					HandleRenameQuotaCell( Convert.ToString( varArgs[ 0 ] ), Convert.ToString( varArgs[ 1 ] ) );
					break;
			}
			m_oSkips.HandleActionMessage( enumMsg, varArgs );
		}

		/// <summary>
		/// The preview copy has no cells, no randomization and no skips, so a quota cannot redirect
		/// or stop a respondent during preview.
		/// </summary>
		public void PreparePreviewStudy( CStudy oOrigStudy, CStudy oPreviewStudy )
		{
			this.RandomizeCells = ERandType.Enum.NONE;
			this.QuotaCells.RemoveAll();

			//skip logic
			this.Skips.RemoveAll();
		}

		/// <summary>
		/// Test studies are stripped exactly like preview studies.
		/// </summary>
		public void PrepareTestStudy( CStudy oOrigStudy, CStudy oTestStudy )
		{
			this.PreparePreviewStudy( oOrigStudy, oTestStudy );
		}

		/// <summary>
		/// Renames cells whose current name is a key in the table, using the mapped value as the
		/// new name; names not in the table are left as they are.
		/// </summary>
		public void RenameAdditionalNames( Hashtable oNames )
		{
			for( int i = 0; i < this.QuotaCells.Count; i++ )
			{
				if( oNames.Contains( this.QuotaCells[ i ].Name ) )
				{
					string sNewName = Convert.ToString(oNames[this.QuotaCells[i].Name]);
					this.QuotaCells[i].Name = sNewName;
				}
			}
		}

		public bool HasQstObject
		{
			get { return true; }
		}

		/// <summary>
		/// Builds the runtime quota control object: the cells and the disqualification target
		/// always, a randomize pair only when cells are randomized, and an in_progress object only
		/// when counting in-progress respondents.
		/// </summary>
		public IQstItem GetQstObject( CSymbolTables oSymbolTables )
		{
			Int32							nFirstRandom = 0;
			Int32							nLastRandom = 0;
			CQstItemFactory					oItemFactory = new CQstItemFactory();
			CQstObject						oMainObject = new CQstObject();
			oMainObject.QstType = "QuotaControl";

			oMainObject.AddItem( "quota_cells", QuotaCells.GetQstObject( oSymbolTables ) );
			oMainObject.AddItem( "disqual_question", oItemFactory.GetNewString( this.DisqualifiedQuestion ) );

			//Addition of Random Object, if applicable
			if( this.RandomizeCells != ERandType.Enum.NONE )
			{
				CQstItemList oTempList = new CQstItemList();
				// Bounds are 1-based cell positions. ALL with 5 cells gives 1 to 5; RANGE with the
				// begin cell at index 1 and the end cell at index 3 gives 2 to 4. Any other
				// non-NONE value keeps both at 0.
				switch( this.RandomizeCells )
				{
					case ERandType.Enum.ALL:
						nFirstRandom = 1;
						nLastRandom = this.QuotaCells.Count;
						break;

					case ERandType.Enum.RANGE:
						nFirstRandom = QuotaCells.NameToIdx( this.BeginRandomCell ) + 1;
						nLastRandom = QuotaCells.NameToIdx( this.EndRandomCell ) + 1;
						break;
				}
				oTempList.AddItem( oItemFactory.GetNewLong( nFirstRandom ) );
				oTempList.AddItem( oItemFactory.GetNewLong( nLastRandom ) );

				oMainObject.AddItem( "randomize", oTempList );
			}

			// In progress time limit!
			if( this.QuotaCellCountMethod == EQuotaCellCountMethod.Enum.IN_PROCESS )
			{
				// The in_progress object is added even when both limits are off, in which case it
				// carries no items.
				CQstObject oInProgObj = new CQstObject();
				oInProgObj.QstType = "InProgress";
				// Time and rate are included only when their use flags are set, so a stored value
				// is ignored while its flag is off.
				if( this.UseTimeLimit )
				{
					oInProgObj.AddItem( "time", oItemFactory.GetNewLong( this.TimeLimit ) );
				}
				if( this.UseCompletionRate )
				{
					oInProgObj.AddItem( "rate", oItemFactory.GetNewLong( this.CompletionRate ) );
				}

				oMainObject.AddItem( "in_progress", oInProgObj );
			}
			return oMainObject;
		}

		/// <summary>
		/// Builds the page-list entry that names, types and locates the question, with its skips
		/// attached.
		/// </summary>
		public IQstItem GetQstObjectForPageListSection( CSymbolTables oSymbolTables )
		{
			CQstItemFactory					oItemFactory = new CQstItemFactory();
			CQstNamedObject					oMainObject = new CQstNamedObject(); // return CQstObject
			// The object's name is a lookup expression that embeds the question name inside
			// quotes.
			oMainObject.Name = "$authlib::GlobalQuestNameLookup{\"" + this.Name + "\"}";
			oMainObject.QstType = "Quest";

			oMainObject.AddItem( "name", oItemFactory.GetNewString( this.Name ) );
			
			oMainObject.AddItem( "type", oItemFactory.GetNewLong( EQuestionType.EnumToQstNum( EQuestionType.Enum.QUOTA ) ) );

			// Add Offset
			oMainObject.AddItem( "offset", oItemFactory.GetNewOffset( this.QstOffset ) );

			// Add Pre-Skips to Question
			CSkipArray colSkips = this.m_oSkips.GetSkips( ESkipType.Enum.PRE_SKIP );
			// Empty skip groups are left out, so the entry has pre_skip or post_skip only when
			// such skips exist.
			if( colSkips.Count > 0 )
			{
				oMainObject.AddItem( "pre_skip", colSkips.GetQstObject( oSymbolTables ) );
			}			
			
			// Add Post-Skips to Question
			colSkips = this.m_oSkips.GetSkips( ESkipType.Enum.POST_SKIP );
			if( colSkips.Count > 0 )
			{
				oMainObject.AddItem( "post_skip", colSkips.GetQstObject( oSymbolTables ) );
			}
			return oMainObject;
		}

		/// <summary>
		/// Registers one integer upload symbol for the quota, with delegates that produce its
		/// export symbol and value labels when an export runs.
		/// </summary>
		public void LoadUploadSymbols( IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "" )
		{
			CUploadSymbol oUploadSymbol = new CUploadSymbol {
				SymbolUse = enumType,
				Name = Name,
				UploadType = "int", // Yeah, this is bad
				Owner = this
			};


			oCallback.SendMessage( "Loading upload symbol " + this.Name );
			// The delegate reads Name when the export runs, not when the symbol is registered, so
			// a later rename is reflected.
			oUploadSymbol.ToExportSymbol = ( ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues ) => {
				CExportSymbol e = new CExportSymbol() {
					Name = Name,
					ExportType = EExportType.Enum.NUMERIC
				};

				// With fixed widths the column holds 9 characters, the digit count of 999999999.
				if ( oJob.FixedWidths )
				{
					// Number of digits in 999999999
					e.Width = 999999999.ToString().Length;
				}
			
				e.VariableLabel = Name;
				e.DataTags.Add( Name );
				return new [] { e }.ToList();
			};
			
			// Labels come from GetValueLabels, giving one per cell plus the disqualified and
			// over-quota codes.
			oUploadSymbol.ValueLabels = ( ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues ) => GetValueLabels( Name );

			oSymbolTable.Add( oUploadSymbol );
		}



		/// <summary>
		/// Reads the version line, then picks the matching reader. Older versions are converted
		/// only if the study file agrees to convert; otherwise loading stops with a cancel
		/// exception.
		/// </summary>
		public override void Load( CStudyFile oStudyFile )
		{
			int nVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oRead;
			bool bNoMsg = true;

			// An unknown version stops the load with the current line number in the message.
			switch ( nVersion )
			{
				case CurrentVersion :
					oRead = ReadStudyFileCurrentVersion;
					bNoMsg = false;
					break;
				case 2 :
					oRead = ReadStudyFileVersion2;
					break;
				case 1 :
					oRead = ReadStudyFileVersion1;
					break;
				default :
					throw new Exception( string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line ) );
			}

			// Only the current version skips the conversion prompt, since bNoMsg stays true for
			// versions 1 and 2.
			if( bNoMsg && !oStudyFile.ShouldConvert() )
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			oRead( oStudyFile );
		}

		/// <summary>
		/// Writes one value per line; the order must match ReadStudyFileCurrentVersion exactly,
		/// field for field.
		/// </summary>
		public override void Save( CStudyFile oStudyFile )
		{
			// The version line comes first so Load can choose a reader before reading any field.
			oStudyFile.Stream.WriteLine( CurrentVersion );

			oStudyFile.Stream.WriteLine( Name );
			oStudyFile.Stream.WriteLine( UseTimeLimit );
			oStudyFile.Stream.WriteLine( UseCompletionRate );
			// Enums are written as their numeric values and read back with integer casts.
			oStudyFile.Stream.WriteLine( ( int ) QuotaCellCountMethod );
			oStudyFile.Stream.WriteLine( ( int ) RandomizeCells );
			oStudyFile.Stream.WriteLine( CompletionRate );
			oStudyFile.Stream.WriteLine( TimeLimit );
			QuotaCells.Save( oStudyFile );
			oStudyFile.Stream.WriteLine(DisqualifiedQuestion);
			oStudyFile.Stream.WriteLine(BeginRandomCell);
			oStudyFile.Stream.WriteLine(EndRandomCell);
			m_oSkips.Save( oStudyFile );
			QuotasPS.Save( oStudyFile );
		}

		/// <summary>
		/// Reads fields in the order Save writes them, then registers every cell name.
		/// </summary>
		private void ReadStudyFileCurrentVersion( CStudyFile oStudyFile )
		{
			string sMessage = "";
			Name = oStudyFile.Stream.ReadLine();
			UseTimeLimit = oStudyFile.Stream.ReadLineBoolean();
			UseCompletionRate = oStudyFile.Stream.ReadLineBoolean();
			QuotaCellCountMethod = ( EQuotaCellCountMethod.Enum ) oStudyFile.Stream.ReadLineInt32();
			RandomizeCells = ( ERandType.Enum ) oStudyFile.Stream.ReadLineInt32();
			CompletionRate = oStudyFile.Stream.ReadLineInt32();
			TimeLimit = oStudyFile.Stream.ReadLineInt32();
			QuotaCells.Load( oStudyFile );
			DisqualifiedQuestion = oStudyFile.Stream.ReadLine();
			BeginRandomCell = oStudyFile.Stream.ReadLine();
			EndRandomCell = oStudyFile.Stream.ReadLine();
			m_oSkips.Load( oStudyFile );
			QuotasPS.Load( oStudyFile );

			// Each cell name is registered with the name manager without further verification; the
			// first name it rejects aborts the load with the reason it gave.
			CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
			for( int i = 0; i < this.QuotaCells.Count; i++ )
			{
				if( !oNameManager.AddNameNoVerify( this.QuotaCells[ i ].Name, ENameType.Enum.QUOTA_CELL, ref sMessage ) )
				{
					throw new Exception( "The quota cell name '" + QuotaCells[ i ].Name + "' is invalid for the following reason: \n\n" + sMessage );
				}
			}
		}

		/// <summary>
		/// Reads the version 2 layout, which has settings with no current equivalent; their values
		/// are read and dropped, and a conversion note is recorded when cells exist. This layout
		/// has no name or skip lines, so Name and the skips stay as they were.
		/// </summary>
		private void ReadStudyFileVersion2( CStudyFile oStudyFile )
		{
			string sMessage = "";

			// Read only to decide whether to add a conversion note; it is not kept.
			bool bCloseSurveyWhenQuotasFull = oStudyFile.Stream.ReadLineBoolean();
			this.UseTimeLimit = oStudyFile.Stream.ReadLineBoolean();
			this.UseCompletionRate = oStudyFile.Stream.ReadLineBoolean();
			bool bUseQuotaControl = oStudyFile.Stream.ReadLineBoolean();
			this.QuotaCellCountMethod = ( EQuotaCellCountMethod.Enum ) oStudyFile.Stream.ReadLineInt32();
			this.RandomizeCells = ( ERandType.Enum ) oStudyFile.Stream.ReadLineInt32();
			this.CompletionRate = oStudyFile.Stream.ReadLineInt32();
			this.TimeLimit = oStudyFile.Stream.ReadLineInt32();

			this.QuotaCells.Load( oStudyFile );
			// Quota control can no longer be switched off, so a study with cells that had it off
			// gets a note instead.
			if( this.QuotaCells.Count > 0 && !bUseQuotaControl )
			{
				oStudyFile.AddConversionNote( StudyConversionStrings.STR_DROPPED_USE_QUOTA_CONTROL );
			}

			// The close text must be read to keep the stream in position, even when nothing uses
			// it.
			CFormattedText oCloseText = new CFormattedText();
			oCloseText.Load( oStudyFile );
			if( this.QuotaCells.Count > 0 && bCloseSurveyWhenQuotasFull )
			{
				// Line breaks in the note template become HTML breaks, and the old close text
				// fills the template's placeholder.
				oStudyFile.AddConversionNote( String.Format( StudyConversionStrings.STR_DROPPED_CLOSE_WHEN_QUOTA_FULL.Replace( "\r\n", "<br/>" ), oCloseText.Text ) );
			}

			this.DisqualifiedQuestion = oStudyFile.Stream.ReadLine();
			this.BeginRandomCell = oStudyFile.Stream.ReadLine();
			this.EndRandomCell = oStudyFile.Stream.ReadLine();
			// The anchor line is always read to advance the stream, but it is cached for later
			// conversion steps only when there are cells.
			string sAnchor = oStudyFile.Stream.ReadLine();
			if( this.QuotaCells.Count > 0 )
			{
				oStudyFile.AddConversionCacheItem( 34.ToString(), null );
				oStudyFile.AddConversionCacheItem( StudyConversionStrings.STR_CCK_QUOTA_ANCHOR, sAnchor );
			}

			// Print settings follow the anchor in this layout; version 1 has no print-settings
			// line at all.
			this.QuotasPS.Load( oStudyFile );

			CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
			for( int i = 0; i < this.QuotaCells.Count; i++ )
			{
				if( !oNameManager.AddNameNoVerify( this.QuotaCells[ i ].Name, ENameType.Enum.QUOTA_CELL, ref sMessage ) )
				{
					throw new Exception( "The quota cell name '" + QuotaCells[ i ].Name + "' is invalid for the following reason: \n\n" + sMessage );
				}
			}
		}

		/// <summary>
		/// Same as version 2 except that no print settings are read, so QuotasPS keeps its
		/// defaults.
		/// </summary>
		private void ReadStudyFileVersion1( CStudyFile oStudyFile )
		{
			string sMessage = "";

			bool bCloseSurveyWhenQuotasFull = oStudyFile.Stream.ReadLineBoolean();
			this.UseTimeLimit = oStudyFile.Stream.ReadLineBoolean();
			this.UseCompletionRate = oStudyFile.Stream.ReadLineBoolean();
			bool bUseQuotaControl = oStudyFile.Stream.ReadLineBoolean();
			this.QuotaCellCountMethod = ( EQuotaCellCountMethod.Enum ) oStudyFile.Stream.ReadLineInt32();
			this.RandomizeCells = ( ERandType.Enum ) oStudyFile.Stream.ReadLineInt32();
			this.CompletionRate = oStudyFile.Stream.ReadLineInt32();
			this.TimeLimit = oStudyFile.Stream.ReadLineInt32();

			this.QuotaCells.Load( oStudyFile );
			if( this.QuotaCells.Count > 0 && !bUseQuotaControl )
			{
				oStudyFile.AddConversionNote( StudyConversionStrings.STR_DROPPED_USE_QUOTA_CONTROL );
			}

			CFormattedText oCloseText = new CFormattedText();
			oCloseText.Load( oStudyFile );
			if( this.QuotaCells.Count > 0 && bCloseSurveyWhenQuotasFull )
			{
				oStudyFile.AddConversionNote( String.Format( StudyConversionStrings.STR_DROPPED_CLOSE_WHEN_QUOTA_FULL.Replace( "\r\n", "<br/>" ), oCloseText.Text ) );
			}

			this.DisqualifiedQuestion = oStudyFile.Stream.ReadLine();
			this.BeginRandomCell = oStudyFile.Stream.ReadLine();
			this.EndRandomCell = oStudyFile.Stream.ReadLine();
			string sAnchor = oStudyFile.Stream.ReadLine();
			if( this.QuotaCells.Count > 0 )
			{
				oStudyFile.AddConversionCacheItem( 34.ToString(), null );
				oStudyFile.AddConversionCacheItem( StudyConversionStrings.STR_CCK_QUOTA_ANCHOR, sAnchor );
			}

			CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
			for( int i = 0; i < this.QuotaCells.Count; i++ )
			{
				if( !oNameManager.AddNameNoVerify( this.QuotaCells[ i ].Name, ENameType.Enum.QUOTA_CELL, ref sMessage ) )
				{
					throw new Exception( "The quota cell name '" + QuotaCells[ i ].Name + "' is invalid for the following reason: \n\n" + sMessage );
				}
			}
		}

		/// <summary>
		/// Adds verification results for this quota. Cell, settings and skip checks run only
		/// outside preview mode; the loop check follows them.
		/// </summary>
		public void StudyVerify( CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults )
		{
			string sPrefix = "Quota '" + this.Name + "' - ";

			// Preview studies have had cells and skips stripped, so these checks would report
			// problems that do not matter there.
			if( oStudy.StudyMode != EStudyMode.Enum.PREVIEW )
			{
				this.VerifyHasCells( oResults, sPrefix );
				this.QuotaCells.StudyVerify( oStudy, oSymbolTables, oResults, sPrefix );
				this.VerifyQuotaSettings( oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, sPrefix );

				// The skips are given the current name first so their results refer to this
				// question by its present name.
				this.m_oSkips.SetSkipsFrom( this.Name );
				this.m_oSkips.StudyVerify( oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, sPrefix );
			}

			CVerifyResult res;
			// A quota question placed inside a loop is reported, using the message template with
			// the type and the name filled in.
			if( ( oStudy.StudyMode != EStudyMode.Enum.PREVIEW ) && ( oStudy.StudyMode != EStudyMode.Enum.PREVIEW ) && !GlobalMethods.VerifyQuestionNotInLoop( oStudy, this, "The {0} question '{1}' is involved in a loop.  {0} questions may not be included in a loop.", out res ) )
			{
				oResults.Add( res );
			}
		}

		/// <summary>
		/// Cells, skips and print settings are cloned as well, so editing the copy leaves the
		/// original unchanged; QstOffset is not copied and starts at 0.
		/// </summary>
		public override CQuotaQuestion Clone()
		{
			return new CQuotaQuestion
			{
				Name = this.Name,
				UseTimeLimit = this.UseTimeLimit,
				UseCompletionRate = this.UseCompletionRate,
				QuotaCellCountMethod = this.QuotaCellCountMethod,
				RandomizeCells = this.RandomizeCells,
				CompletionRate = this.CompletionRate,
				TimeLimit = this.TimeLimit,
				QuotaCells = this.QuotaCells.Clone(),
				DisqualifiedQuestion = this.DisqualifiedQuestion,
				BeginRandomCell = this.BeginRandomCell,
				EndRandomCell = this.EndRandomCell,
				Skips = this.m_oSkips.Clone(),
				QuotasPS = this.QuotasPS.Clone()
			};
		}

		/// <summary>
		/// Writes the keys the serialization constructor reads. Using Skips rather than the field
		/// refreshes the skips' source name before they are stored.
		/// </summary>
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			info.AddValue( "Name", this.Name );
			info.AddValue( "UseTimeLimit", this.UseTimeLimit );
			info.AddValue( "UseCompletionRate", this.UseCompletionRate );
			info.AddValue( "QuotaCellCountMethod", this.QuotaCellCountMethod );
			info.AddValue( "RandomizeCells", this.RandomizeCells );
			info.AddValue( "CompletionRate", this.CompletionRate );
			info.AddValue( "TimeLimit", this.TimeLimit );
			info.AddValue( "QuotaCells", this.QuotaCells );
			info.AddValue( "DisqualifiedQuestion", this.DisqualifiedQuestion );
			info.AddValue( "BeginRandomCell", this.BeginRandomCell );
			info.AddValue( "EndRandomCell", this.EndRandomCell );
			info.AddValue( "Skips", this.Skips );
			info.AddValue( "QuotasPS", this.QuotasPS );
		}
		#endregion

        /// <summary>
        /// The list holds pairs of type and name, so the loop steps by two. For example, with
        /// Single, Q1, Quota, Q2 it checks Q1 and then Q2.
        /// </summary>
        private void HandleDeleteQuestions(ArrayList colQuestTypeName)
        {
            for (int nIdx = 0; nIdx < colQuestTypeName.Count; nIdx += 2)
            {
                // Name is the 2nd of each pair
                string sName = Convert.ToString(colQuestTypeName[nIdx + 1]);
                // Deleting the target question clears the target; this comparison is
                // case-sensitive, unlike the rename handlers.
                if (sName == this.DisqualifiedQuestion)
                {
                    this.DisqualifiedQuestion = "";
                }
            }
        }

        /// <summary>
        /// The rename comparison ignores case, so "q1" matches a stored "Q1".
        /// </summary>
        private void HandleRenameQuestion(string strOldQuestionName, string strNewQuestionName)
        {
            if (string.Compare(strOldQuestionName, this.DisqualifiedQuestion, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.DisqualifiedQuestion = strNewQuestionName;
            }
        }

        /// <summary>
        /// Renames every cell whose name matches the old name, ignoring case; if none match,
        /// nothing changes.
        /// </summary>
        private void HandleRenameQuotaCell(string strOldCellName, string strNewCellName)
        {
            for (int i = 0; i < this.QuotaCells.Count; i++)
            {
                if (string.Compare(strOldCellName, this.QuotaCells[i].Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.QuotaCells[i].Name = strNewCellName;
                }
            }
        }

		/// <summary>
		/// Checks the disqualification target by building a temporary, unconditional post-skip from
		/// this question to it and letting the skip's own verification report errors, then forbids
		/// targeting this question.
		/// </summary>
		private void VerifyQuotaSettings( CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults, string strPrefix )
		{
			strPrefix += "Settings tab - Respondents that do not qualify skip to - ";
			// The skip exists only for verification and is never added to the question's skips.
			CSkip oSkip = new CSkip();
			oSkip.SkipType = ESkipType.Enum.POST_SKIP;
			oSkip.SkipFrom = Name;
			oSkip.SkipToType = ESkipToType.Enum.NAMED_QUESTION;
			oSkip.SkipTo = DisqualifiedQuestion;
			oSkip.AlwaysSkip = true;
			oSkip.StudyVerify( oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strPrefix );

			// Pointing the target back at this same quota, ignoring case, is reported as an error
			// with level 2.
			if( string.Compare( this.Name, this.DisqualifiedQuestion, StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				CVerifyResult oRes = new CVerifyResult { ErrorLevel = 2, ErrorMessage = strPrefix + string.Format( "\"{0}\" is not allowed to skip to the originating quota.", "Respondents that do not qualify skip to" ) };
				oResults.Add( oRes );
			}
		}

		/// <summary>
		/// A quota with no cells is reported as an error with level 2.
		/// </summary>
		private void VerifyHasCells( ICollection<CVerifyResult> oResults, string strPrefix )
		{
			if( this.QuotaCells.Count == 0 )
			{
				oResults.Add( new CVerifyResult { ErrorLevel = 2, ErrorMessage = strPrefix + "No quota cells are defined.  Please add quota cells or delete the quota." } );
			}
		}

		#region Language File Stuff
		/// <summary>
		/// Both language-file methods are empty, so quota questions add nothing to language files
		/// and read nothing from them.
		/// </summary>
		public void LoadFromLangFile( ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix )
		{
		}

		public void SaveToLangFile( ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix )
		{
		}

		#endregion

        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.QUOTA; }
        }

        /// <summary>
        /// Builds value labels with one per cell, using the cell's value and name, in list order,
        /// followed by the fixed codes -1 and -2.
        /// </summary>
        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            var colValueLabels = new List<CExportSymbol.SValueLabel>();

            // Create the quota cell value labels
	        for ( int i = 0; i < QuotaCells.Count; i++ )
	        {
                var oQuotaCell = QuotaCells[i];

		        var oNewVallab = new CExportSymbol.SValueLabel
		        {
			        Value = oQuotaCell.Value,
                    Label = oQuotaCell.Name
		        };

		        colValueLabels.Add( oNewVallab );
	        }

            // Add two value labels for those who are disqualified and those who are over quota
            colValueLabels.Add(new CExportSymbol.SValueLabel{ Label = "(Disqualified)", Value = -1});
            // These two codes are appended after the cell labels, so with two cells the list is
            // cell 1, cell 2, -1, -2.
            colValueLabels.Add(new CExportSymbol.SValueLabel{Label = "(Over Quota)", Value = -2});

            return colValueLabels;
        }

        /// <summary>
        /// Builds a numeric export symbol under the requested export name; with fixed widths the
        /// column is 9 characters, matching the upload symbol.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
        {
            var oExportSymbol = new CExportSymbol { Name = strExportName, ExportType = EExportType.Enum.NUMERIC };
            if (oProfile.FixedWidths)
            {
                // Number of digits in 999999999
                oExportSymbol.Width = 999999999.ToString().Length;
            }
            
            // The label is the question name even when the export name passed in differs.
            oExportSymbol.VariableLabel = Name;
            return oExportSymbol;
        }
    }
}
