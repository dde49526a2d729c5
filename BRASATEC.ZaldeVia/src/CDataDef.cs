/*
 * Describes one study data field (pass-in, merged or password, as its def type says) by name, data
 * type, def type and comment, and turns it into the forms other code needs. These are a
 * questionnaire object, an upload symbol whose export callback builds the export column, and the
 * per-respondent value for that column. Study-file storage is line based and starts with a version
 * number. The def type is not part of that record, so the containing collection writes it first
 * and sets it before calling Load. Binary serialization and Clone carry all four properties.
 */
namespace BRASATEC.ZaldeVia
{
    using BRASATEC;
    using BRASATEC.Application;
    using BRASATEC.ZaldeVia;
    using BRASATEC.ZaldeVia.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Runtime.Serialization;

    [Serializable]
    public class CDataDef : StorableModel<CDataDef>, IDataDef, IDataOwner, ISerializable
    {
        /// <summary>
        /// Version number that Save writes first; Load accepts this and the older version 1.
        /// </summary>
        private const int CurrentVersion = 2;

        public string Comment { get; set; }

        public EDataType.Enum DataType { get; set; }

        public EDataDefType.Enum DataDefType { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Inherited from IDataOwner interface.  Used by Validator.
        /// </summary>
        public EDataCategory.Enum Category
        {
            get
            {
                switch (DataDefType)
                {
                    case EDataDefType.Enum.MERGED:
                        return EDataCategory.Enum.MERGED_FIELD;
                    case EDataDefType.Enum.PASS_IN:
                        return EDataCategory.Enum.PASS_IN_FIELD;
                    case EDataDefType.Enum.PASSWORD:
                        return EDataCategory.Enum.PASSWORD_FIELD;
                }

                // Any other def type, including UNDEFINED from the default constructor, is treated
                // as a pass-in field.
                return EDataCategory.Enum.PASS_IN_FIELD;
            }
        }

        /// <summary>
        /// Writes the same four keys the serialization constructor reads back; a renamed key here
        /// would no longer match the stored data.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("DataDefType", DataDefType);
            info.AddValue("DataType", DataType);
            info.AddValue("Comment", Comment);
        }

        /// <summary>
        /// Explicit interface form, so callers holding an IDataDef get their copy through the typed
        /// Clone below.
        /// </summary>
        IDataDef IDataDef.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Builds a questionnaire object of type Data holding the field name and a type word. TEXT
        /// gives text, NUMERIC and INTEGER both give numeric, and any other data type leaves the
        /// type an empty string; the symbol tables are not used.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            string strType = "";

            CQstItemFactory oFactory = new CQstItemFactory();
            CQstObject oQstObject = new CQstObject { QstType = "Data" };
            oQstObject.AddItem("name", oFactory.GetNewString(Name));
            switch (DataType)
            {
                case EDataType.Enum.TEXT:
                    strType = "text";
                    break;
                case EDataType.Enum.NUMERIC:
                case EDataType.Enum.INTEGER:
                    strType = "numeric";
                    break;
            }
            oQstObject.AddItem("type", oFactory.GetNewString(strType));
            return oQstObject;
        }

        /// <summary>
        /// Data fields carry no value labels, so this returns null; the collection's lookup passes
        /// that null on.
        /// </summary>
        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return null;
        }

        /// <summary>
        /// The export symbol of this field's data column, made as its export upload symbol makes it;
        /// null for a data type that has no export.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
        {
            // LoadUploadSymbols below adds exactly one symbol per call, so index 0 is the one
            // built for this field; it does not use the progress callback, so null is passed.
            var oUploadSymbols = new List<CUploadSymbol>();
            LoadUploadSymbols(oUploadSymbols, null, ESymbolUse.Enum.EXPORT);
            CUploadSymbol oUploadSymbol = oUploadSymbols[0];
            if (oUploadSymbol.ToExportSymbol == null)
            {
                return null;
            }
            // The caller's symbol name is passed in place of ToExportSymbolArgs, so the column and
            // its data lookup use strSymbolName rather than Name; the callback returns a
            // one-element list.
            return oUploadSymbol.ToExportSymbol(oExportType, oRecodeMap, new object[] { strSymbolName })[0];
        }

        /// <summary>
        /// Adds one upload symbol named after and owned by this field. For NUMERIC, INTEGER and
        /// TEXT it sets the upload type, a verifier labelled with the data type, and an export
        /// callback that builds one column whose data comes from GetSymbolData under the name in
        /// oValues[0]; any other data type adds the symbol without these.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            CUploadSymbol oUploadSymbol = new CUploadSymbol { SymbolUse = enumType, Name = Name, Owner = this };
            switch (DataType)
            {
                case EDataType.Enum.NUMERIC:
                    oUploadSymbol.UploadType = "double";
                    oUploadSymbol.ToExportSymbolArgs = new object[] { Name };
                    oUploadSymbol.Verifier = new CEmptyVerifier { FieldType = "Pass-In " + DataType.ToDescription() };
                    // NUMERIC exports as a number with 15 decimal places and width 25, whether or
                    // not the job uses fixed widths.
                    oUploadSymbol.ToExportSymbol = (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                    {
                        string strSymbolName = (string)oValues[0];
                        CExportSymbol oSymbol = new CExportSymbol
                        {
                            Name = strSymbolName,
                            DataCallback = (oRespRec) => GetSymbolData(oRespRec, oJob, strSymbolName),
                            ExportType = EExportType.Enum.NUMERIC,
                            NumDecimalPlaces = 15
                        };
                        if (oJob.FixedWidths)
                        {
                            oSymbol.Width = 25;
                        }
                        else
                        {
                            oSymbol.Width = 25;
                        }
                        oSymbol.DataTags.Add(strSymbolName);
                        return new List<CExportSymbol> { oSymbol };
                    };

                    break;
                case EDataType.Enum.INTEGER:
                    oUploadSymbol.UploadType = "int";
                    oUploadSymbol.Verifier = new CEmptyVerifier { FieldType = "Pass-In " + DataType.ToDescription() };
                    oUploadSymbol.ToExportSymbolArgs = new object[] { Name };
                    // INTEGER exports as a number with default decimals, width 25 with fixed
                    // widths and 16 otherwise.
                    oUploadSymbol.ToExportSymbol = (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                    {
                        string strSymbolName = (string)oValues[0];
                        CExportSymbol oSymbol = new CExportSymbol
                        {
                            Name = strSymbolName,
                            DataCallback = (oRespRec) => GetSymbolData(oRespRec, oJob, strSymbolName),
                            ExportType = EExportType.Enum.NUMERIC,
                        };
                        if (oJob.FixedWidths)
                        {
                            oSymbol.Width = 25;
                        }
                        else
                        {
                            oSymbol.Width = 16;
                        }
                        oSymbol.DataTags.Add(strSymbolName);
                        return new List<CExportSymbol> { oSymbol };
                    };

                    break;
                case EDataType.Enum.TEXT:
                    oUploadSymbol.UploadType = "text";
                    oUploadSymbol.Verifier = new CEmptyVerifier { FieldType = "Pass-In " + DataType.ToDescription() };
                    oUploadSymbol.ToExportSymbolArgs = new object[] { Name };
                    oUploadSymbol.ToExportSymbol = (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                    {
                        string strSymbolName = (string)oValues[0];
                        CExportSymbol oSymbol = new CExportSymbol
                        {
                            Name = strSymbolName,
                            DataCallback = (oRespRec) => GetSymbolData(oRespRec, oJob, strSymbolName),
                            ExportType = EExportType.Enum.STRING
                        };
                        // Text columns get a width only with fixed widths: 255 for a merged field
                        // and 999 for any other def type; otherwise no width is set here.
                        if (oJob.FixedWidths)
                        {
                            if (DataDefType == EDataDefType.Enum.MERGED)
                            {
                                oSymbol.Width = 255;
                            }
                            else
                            {
                                oSymbol.Width = 999;
                            }
                        }
                        oSymbol.DataTags.Add(strSymbolName);
                        return new List<CExportSymbol> { oSymbol };
                    };

                    break;
            }
            oSymbolTable.Add(oUploadSymbol);
        }

        /// <summary>
        /// Returns the respondent's value as text with a flag that is true when the record holds no
        /// value for the column, in which case the text is empty. A NUMERIC or INTEGER pass-in
        /// value longer than 25 characters stops the export with an exception naming the
        /// respondent, field and value; merged and text fields are not checked. For example, a
        /// 30-character pass-in number throws, while a 25-character one is returned.
        /// </summary>
        public Tuple<string, bool> GetSymbolData(RespondentRecord oRespRec, ICreateExportSymbols oJob, string strSymbolName)
        {
            string strValue = "";
            bool bIsValueNull = false;

            if (oRespRec.NotEmpty(strSymbolName))
            {
                strValue = oRespRec[strSymbolName].ToString();
                if (((DataType == EDataType.Enum.INTEGER) || (DataType == EDataType.Enum.NUMERIC)) && ((DataDefType == EDataDefType.Enum.PASS_IN) && (strValue.Length > 25)))
                {
                    string strTemp = "An invalid Pass-In field value was encountered in the data.  The value is too long.\n\n";
                    // Identifies the respondent by the sequential number if that column exists,
                    // else the internal number, else the first column's name and value.
                    if (oRespRec.Schema.Columns.Contains("sys_SequentialRespNum"))
                    {
                        strTemp = strTemp + "Sequential Respondent Number:  " + oRespRec["sys_SequentialRespNum"];
                    }
                    else if (oRespRec.Schema.Columns.Contains("sys_RespNum"))
                    {
                        strTemp = strTemp + "Internal Respondent Number:  " + oRespRec["sys_RespNum"];
                    }
                    else
                    {
                        strTemp = strTemp + oRespRec.Schema.Columns[0].ColumnName + ":  " + oRespRec.GetString(0);
                    }
                    strTemp = strTemp + "\nPass-In Field Name:  " + strSymbolName + "\nPass-In Field Value:  " + strValue;
                    throw new Exception(strTemp);
                }
            }
            else
            {
                bIsValueNull = true;
            }

            return Tuple.Create(strValue, bIsValueNull);
        }

        /// <summary>
        /// Reads the version line, then the rest of the record. A version 1 record is read only
        /// once ShouldConvert agrees, otherwise loading is cancelled with
        /// StudyConversionCancelException. The current version is read without asking, and any
        /// other version throws with the line number. DataDefType is not read here and must already
        /// be set by the caller.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oReadFunction;
            bool boTestForConvert = true;
            switch (lVersion)
            {
                case 1:
                    oReadFunction = ReadStudyFileVersion1;
                    break;
                case CurrentVersion:
                    oReadFunction = ReadStudyFileCurrentVersion;
                    boTestForConvert = false;
                    break;
                default:
                    throw new Exception("Invalid study file version on line " + oStudyFile.Stream.Line + ".");
            }
            if (boTestForConvert && (!oStudyFile.ShouldConvert()))
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            oReadFunction(oStudyFile);
        }

        /// <summary>
        /// Writes version, name, data type code and comment on four lines, in the order
        /// ReadStudyFileCurrentVersion reads them; DataDefType is left to the containing
        /// collection, which writes it before this record.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Name);
            oStudyFile.Stream.WriteLine((int)DataType);
            oStudyFile.Stream.WriteLine(Comment);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Name = oStudyFile.Stream.ReadLine();
            // The current version stores the enum value itself.
            DataType = (EDataType.Enum)oStudyFile.Stream.ReadLineInt32();
            Comment = oStudyFile.Stream.ReadLine();
        }

        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            Name = oStudyFile.Stream.ReadLine();
            // Version 1 used its own codes: 1 is text, 2 is numeric, and anything else falls back
            // to text, so no version 1 field loads as INTEGER.
            switch (oStudyFile.Stream.ReadLineInt32())
            {
                case 1:
                    DataType = EDataType.Enum.TEXT;
                    break;

                case 2:
                    DataType = EDataType.Enum.NUMERIC;
                    break;

                default:
                    DataType = EDataType.Enum.TEXT;
                    break;
            }
            Comment = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Copies all four properties, including DataDefType, which Load alone would not restore.
        /// </summary>
        public override CDataDef Clone()
        {
            return new CDataDef { Name = Name, DataDefType = DataDefType, DataType = DataType, Comment = Comment };
        }

        /// <summary>
        /// Starts with empty strings and UNDEFINED types. Until the types are set, Category reports
        /// a pass-in field and LoadUploadSymbols adds a symbol without an upload type or export
        /// callback.
        /// </summary>
        public CDataDef()
        {
            Name = "";
            DataDefType = EDataDefType.Enum.UNDEFINED;
            DataType = EDataType.Enum.UNDEFINED;
            Comment = "";
        }

        /// <summary>
        /// Deserialization constructor reading the keys GetObjectData writes.
        /// </summary>
        public CDataDef(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            DataDefType = (EDataDefType.Enum)info.GetValue("DataDefType", typeof(EDataDefType.Enum));
            DataType = (EDataType.Enum)info.GetValue("DataType", typeof(EDataType.Enum));
            Comment = info.GetString("Comment");
        }
    }
}
