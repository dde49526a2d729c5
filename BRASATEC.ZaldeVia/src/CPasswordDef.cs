/*
 * Defines a password field: its name, label, data type and masked and case-sensitive flags, held
 * in five fields that every other member reads or writes. GetQstObject turns them into a
 * "Password" questionnaire item, and LoadUploadSymbols registers one upload symbol whose delegate
 * later builds that field's export column. Load, Save and the two readers keep the same fields in
 * a versioned line-based study file, where version 1 is upgraded on read after the user agrees to
 * convert. GetObjectData and the matching constructor do the same for binary serialization, and
 * the language-file methods exchange only the label under one shared translation ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
	public class CPasswordDef : StorableModel<CPasswordDef>, IDataDef, IDataOwner, ISerializable, ITranslatable
	{
		/// <summary>
		/// Save writes this as the record's first line, and Load dispatches on that line, so
		/// raising it needs a new case and reader in Load.
		/// </summary>
		private const int CurrentVersion = 2;

		private bool m_bCaseSensitive;
		private EDataType.Enum m_DataType;
		private string m_strLabel;
		private bool m_bMasked;
		private string m_strName;
        
		public bool CaseSensitive
		{
			get
			{
				return m_bCaseSensitive;
			}
			set
			{
                m_bCaseSensitive = value;
			}
		}

		public EDataType.Enum DataType
		{
			get
			{
				return m_DataType;
			}
			set
			{
                m_DataType = value;
			}
		}

		public string Label
		{
			get
			{
				return m_strLabel;
			}
			set
			{
                m_strLabel = value;
			}
		}

		public bool Masked
		{
			get
			{
				return m_bMasked;
			}
			set
			{
                m_bMasked = value;
			}
		}

		public string Name
		{
			get
			{
				return m_strName;
			}
			set
			{
                m_strName = value;
			}
		}

		/// <summary>
		/// The setter discards its value, so the type always reports PASSWORD whatever a caller
		/// assigns.
		/// </summary>
		public EDataDefType.Enum DataDefType
		{
			get
			{
				return EDataDefType.Enum.PASSWORD;
			}
			set
			{
			}
		}

		public EDataCategory.Enum Category
		{
			get
			{
				return EDataCategory.Enum.PASSWORD_FIELD;
			}
		}
        
        /// <summary>
        /// The five keys must match those read in the deserialization constructor, or
        /// deserialization fails to find the values.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)  
        {  
            info.AddValue("Masked",m_bMasked);
            info.AddValue("CaseSensitive",m_bCaseSensitive);
            info.AddValue("DataType", m_DataType);
            info.AddValue("Label", m_strLabel);
            info.AddValue("Name",m_strName);
        }

        IDataDef IDataDef.Clone()
        {
            return this.Clone();
        }

		/// <summary>
		/// Builds the item in a fixed order: name, then type, then the optional label and flags.
		/// For a data type other than TEXT, NUMERIC or INTEGER, strType stays "" and the "type"
		/// entry is written empty.
		/// </summary>
		public IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			string strType = "";
			CQstItemFactory cQstItemFactory = new CQstItemFactory();
			CQstObject CQstObject = new CQstObject();
			CQstObject.QstType = "Password";
            CQstObject.AddItem("name", cQstItemFactory.GetNewString(this.m_strName));
			EDataType.Enum dataType = this.DataType;
			if (dataType != EDataType.Enum.TEXT)
			{
				if (dataType == EDataType.Enum.NUMERIC || dataType == EDataType.Enum.INTEGER)
				{
					strType = "numeric";
				}
			}
			else
			{
				strType = "text";
			}
            CQstObject.AddItem("type", cQstItemFactory.GetNewString(strType));
            // A label of only spaces counts as blank and is skipped, while a non-blank label is
            // run through ESTEP with the symbol tables before being stored.
            if (!this.Label.Trim().Equals(""))
            {
                CQstObject.AddItem("label", cQstItemFactory.GetNewString(ScriptMethods.ESTEP(this.m_strLabel, oSymbolTables)));
            }
            // The flags are written as the number 1 only when true, so a missing "masked" or
            // "case_sensitive" entry stands for false.
            if (this.m_bMasked)
            {
                CQstObject.AddItem("masked", cQstItemFactory.GetNewLong(1));
            }
            if (this.m_bCaseSensitive)
            {
                CQstObject.AddItem("case_sensitive", cQstItemFactory.GetNewLong(1));
            }
			return CQstObject;
		}

		/// <summary>
		/// Adds exactly one symbol, named after the field and owned by this definition. Only TEXT,
		/// NUMERIC and INTEGER set UploadType, Verifier and ToExportSymbol here; another data type
		/// leaves them unassigned.
		/// </summary>
		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
		{
			CUploadSymbol CUploadSymbol = new CUploadSymbol();
			CUploadSymbol.SymbolUse = enumType;
			CUploadSymbol.Name = this.m_strName;
            CUploadSymbol.Owner = this;
			CUploadSymbol.IsGeneratable = true;
			switch (this.DataType)
			{
			case EDataType.Enum.NUMERIC:
				CUploadSymbol.UploadType = "double";
				CUploadSymbol.Verifier = new CEmptyVerifier(){FieldType="Password " + this.DataType.ToDescription()};
                // The delegate captures this instance, so Name and Label are read when the export
                // runs, not when the symbol is registered. The DataCallback looks up the
                // CPasswordManager listener on each call and asks it for this field's value by
                // name.
                CUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] data)
                {
                    CExportSymbol symbol = new CExportSymbol(){Name = this.Name, ExportType = EExportType.Enum.NUMERIC};
                    // Numeric columns get width 25 only in fixed-width exports and always keep 15
                    // decimal places.
                    if (oJob.FixedWidths) symbol.Width = 25;
                    symbol.NumDecimalPlaces = 15;
                    symbol.VariableLabel = oJob.StripHtmlFromLabels ? GlobalMethods.StripHtml(this.Label) : this.Label;
	                symbol.DataCallback=(oRespRec) => ((CPasswordManager)CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager")).GetSymbolData(oRespRec,this.Name);
                    symbol.DataTags.Add(this.Name);
                    return new List<CExportSymbol>(){symbol};
                };
				break;
			case EDataType.Enum.INTEGER:
				CUploadSymbol.UploadType = "int";
				CUploadSymbol.Verifier = new CEmptyVerifier(){FieldType="Password " + this.DataType.ToDescription()};
                CUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] data)
                {
                    CExportSymbol symbol = new CExportSymbol(){Name = this.Name, ExportType = EExportType.Enum.NUMERIC};
                    // Integers take width 25 in fixed-width exports and 16 otherwise, with no
                    // decimal places set.
                    if (oJob.FixedWidths) symbol.Width = 25; else	symbol.Width = 16;
                    symbol.VariableLabel = oJob.StripHtmlFromLabels ? GlobalMethods.StripHtml(this.Label) : this.Label;
			        symbol.DataCallback=(oRespRec) => ((CPasswordManager)CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager")).GetSymbolData(oRespRec,this.Name);
                    symbol.DataTags.Add(this.Name);
                    return new List<CExportSymbol>(){symbol};
                };
				break;
			case EDataType.Enum.TEXT:
				CUploadSymbol.UploadType = "text";
				CUploadSymbol.Verifier = new CEmptyVerifier(){FieldType="Password " + this.DataType.ToDescription()};
                CUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] data)
                {
                    CExportSymbol symbol = new CExportSymbol(){Name = this.Name, ExportType = EExportType.Enum.STRING};
                    // Text columns get width 255 in fixed-width exports and no width otherwise.
                    if (oJob.FixedWidths) symbol.Width = 255;
                    symbol.VariableLabel = oJob.StripHtmlFromLabels ? GlobalMethods.StripHtml(this.Label) : this.Label;
	                symbol.DataCallback=(oRespRec) => ((CPasswordManager)CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager")).GetSymbolData(oRespRec,this.Name);
                    symbol.DataTags.Add(this.Name);
                    return new List<CExportSymbol>(){symbol};
                };
				break;
			}
			oSymbolTable.Add(CUploadSymbol);
		}

		/// <summary>
		/// Version 1 records need conversion, so Load asks ShouldConvert first and cancels the
		/// whole study load if refused. Version 2 is read directly, and any other value throws with
		/// the stream's current line.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
	            int version = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> readStudyFile;
            bool requiresConversion = true;
			switch (version)
			{
			case 1:
				readStudyFile = ReadStudyFileVersion1;
				break;
			case 2:
                readStudyFile = ReadStudyFileCurrentVersion;
                requiresConversion = false;
				break;
			default:
				throw new Exception(string.Format("Invalid study file version on line {0}.",oStudyFile.Stream.Line));
			}
            // The check runs before any field is read, so a cancelled load leaves this definition
            // unchanged.
            if(requiresConversion && !oStudyFile.ShouldConvert())
              throw new StudyConversionCancelException("The study load has been canceled.");
			readStudyFile(oStudyFile);
		}

		/// <summary>
		/// The write order of name, data type, label block, case-sensitive, masked must match
		/// ReadStudyFileCurrentVersion line for line.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine((int)CurrentVersion);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine((int)DataType);
			oStudyFile.Stream.WriteTextBlock(Label);
			oStudyFile.Stream.WriteLine(CaseSensitive);
			oStudyFile.Stream.WriteLine(Masked);
		}

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			this.m_strName = oStudyFile.Stream.ReadLine();
			this.m_DataType = (EDataType.Enum)oStudyFile.Stream.ReadLineInt32();
			this.m_strLabel = oStudyFile.Stream.ReadTextBlock();
			this.m_bCaseSensitive = oStudyFile.Stream.ReadLineBoolean();
			this.m_bMasked = oStudyFile.Stream.ReadLineBoolean();
		}

		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			this.m_strName = oStudyFile.Stream.ReadLine();
			// Version 1 stored its own type codes: 1 becomes TEXT and 2 becomes NUMERIC, and any
			// other value, for example 3, falls back to TEXT.
			long num = (long)oStudyFile.Stream.ReadLineInt32();
			EDataType.Enum dataType;
			switch ((int)num)
			{
			case 1:
			dataType = EDataType.Enum.TEXT;
			break;
			case 2:
				dataType = EDataType.Enum.NUMERIC;
				break;
			default:
			dataType = EDataType.Enum.TEXT;
			break;
			}
			this.m_DataType = dataType;
			// After the type, version 1 has the same layout as the current reader.
			this.m_strLabel = oStudyFile.Stream.ReadTextBlock();
			this.m_bCaseSensitive = oStudyFile.Stream.ReadLineBoolean();
			this.m_bMasked = oStudyFile.Stream.ReadLineBoolean();
		}
		
		/// <summary>
		/// The ID is prefix + Name + "_Label", so prefix "Q1_" and name "Pin" give "Q1_Pin_Label",
		/// matching what SaveToLangFile writes. The human-readable prefix becomes, for example,
		/// "Password Label 'Pin'" for progress messages.
		/// </summary>
		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			strPrefix = strPrefix + this.Name + "_Label";
			strHrPrefix = strHrPrefix + "Password Label '" + this.Name + "'";
			this.Label = GlobalMethods.ImportLanguage(strPrefix, this.Label, strHrPrefix, oLangFile, dictUnusedTransIds, oCallback);
		}
		
		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			strPrefix = strPrefix + this.Name + "_Label";
			oCallback.SendMessage("Exporting " + this.Name + " PASSWORD text");
            oLangFile.AddTransUnit(strPrefix, this.Label);
		}

		/// <summary>
		/// Copies all five fields through their properties, and IDataDef.Clone returns this same
		/// copy.
		/// </summary>
		public override CPasswordDef Clone()
		{
            return new CPasswordDef()
            {
                Name = this.Name,
                DataType = this.DataType,
                Label = this.Label,
                Masked = this.Masked,
                CaseSensitive = this.CaseSensitive
            };
		}
		/// <summary>
		/// A new field defaults to text type, unmasked, case-insensitive, with empty name and
		/// label.
		/// </summary>
		public CPasswordDef()
		{
			this.m_bMasked = false;
			this.m_bCaseSensitive = false;
			this.m_DataType = EDataType.Enum.TEXT;
			this.m_strLabel = "";
			this.m_strName = "";
		}
        // This constructor is used by the Deserializer.
        public CPasswordDef(SerializationInfo info, StreamingContext context) 
        {  
            m_bMasked = info.GetBoolean("Masked");
            m_bCaseSensitive = info.GetBoolean("CaseSensitive");
            m_DataType = (EDataType.Enum)info.GetValue("DataType", typeof(EDataType.Enum));
            m_strLabel = info.GetString("Label");
            m_strName = info.GetString("Name");
        }

		/// <summary>
		/// Creates the export symbol of one of this owner's upload symbols, the same one its
		/// ToExportSymbol delegate creates.
		/// </summary>
		public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
		{
			// Rebuilds the symbol list with a throwaway progress reporter and matches the
			// requested name ignoring case, then returns the first symbol from that symbol's
			// delegate.
			var oSymbols = new List<CUploadSymbol>();
			LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.EXPORT);
			CUploadSymbol oSymbol = oSymbols.Find(s => string.Equals(s.Name, strSymbolName, StringComparison.OrdinalIgnoreCase));
			return oSymbol.ToExportSymbol(oExportType, oRecodeMap, oSymbol.ToExportSymbolArgs)[0];
		}

		/// <summary>
		/// Password fields supply no value labels, so callers always receive null.
		/// </summary>
		public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
			return null;
		}
    }
}
