/*
 * Builds the list of export columns for a study and fills in their values one respondent at a
 * time. LoadUploadSymbols asks eleven manager slots in parallel for their upload symbols, joins
 * the results in slot order, and then adds randomization and page-time symbols. LoadExportSymbols
 * first rewrites some ACBC symbols as plain text columns. It then maps each requested field name
 * to CExportSymbol entries through ProcessExportSymbols and stores them in SymbolTable.
 * CalculateSymbolWidths and GetRespondentData read SymbolTable, so LoadExportSymbols must run
 * before either of them.
 */
namespace BRASATEC.ZaldeVia
{
    using BRASATEC.Application;
    using BRASATEC.ZaldeVia.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class CExportSymbolManager
    {
        /// <summary>
        /// Slot order matters. Slot 0 is later cast to CSystemExportSymbolManager, and slot
        /// ListMgrIndex (5) is the one skipped during report generation. LoadUploadSymbols loops
        /// over the length of this array.
        /// </summary>
        private readonly IManageExportSymbols[] m_aoExportMgrs = new IManageExportSymbols[11];
        private const int NumExportMgrs = 11;
        private const int ListMgrIndex = 5;

        public CExportSymbolManager()
        {
            this.m_aoExportMgrs[0] = new CSystemExportSymbolManager();
            // Because of the `as` cast, a listener that does not implement IManageExportSymbols
            // leaves its slot null.
            this.m_aoExportMgrs[1] = CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager") as IManageExportSymbols;
            this.m_aoExportMgrs[2] = CGlobalVariables.Singleton.EventManager.GetListener("CMergedFieldManager") as IManageExportSymbols;
            this.m_aoExportMgrs[3] = CGlobalVariables.Singleton.EventManager.GetListener("CPassInFieldManager") as IManageExportSymbols;
            this.m_aoExportMgrs[4] = CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager") as IManageExportSymbols;
            this.m_aoExportMgrs[5] = CGlobalVariables.Singleton.EventManager.GetListener("CListManager") as IManageExportSymbols;
            this.m_aoExportMgrs[6] = CGlobalVariables.Singleton.EventManager.GetListener("CCVAManager") as IManageExportSymbols;
            this.m_aoExportMgrs[7] = CGlobalVariables.Singleton.EventManager.GetListener("CACAManager") as IManageExportSymbols;
            this.m_aoExportMgrs[8] = CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager") as IManageExportSymbols;
            this.m_aoExportMgrs[9] = CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager") as IManageExportSymbols;
            this.m_aoExportMgrs[10] = CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as IManageExportSymbols;
        }

        /// <summary>
        /// Returns every manager's symbols joined into one list in slot order, however the parallel
        /// iterations finish. If the user cancels, it returns an empty list.
        /// </summary>
        public List<CUploadSymbol> LoadUploadSymbols(IReportProgress oCallback,  ESymbolUse.Enum enumType)
        {
            List<CUploadSymbol> oSymbolTable = new List<CUploadSymbol>();
            CQuestionManager oQMgr = CGlobalVariables.Singleton.Study.QuestionManager;

            oQMgr.OrderRandomSequences();

            // The callback must implement IProgressMeter as well as IReportProgress, or this cast
            // throws InvalidCastException.
            var meter = (IProgressMeter)oCallback;

            // Starts as one null entry per slot, so each parallel iteration writes only its own
            // index and needs no locking.
            var symbolList = new List<IList<CUploadSymbol>>(new List<CUploadSymbol>[this.m_aoExportMgrs.Length]);
            Parallel.For(0, this.m_aoExportMgrs.Length, (i, l) =>
            {
                IList<CUploadSymbol> oCorrectSymbols = new List<CUploadSymbol>();
                // The skipped slot still gets an empty list below, so the later AddRange has a
                // list to add.
                if (enumType == ESymbolUse.Enum.REPORT_GENERATION && i == ListMgrIndex)
                {
                    // the list ingredients of the merged field manager
                    // will already have been completely loaded via the
                    // pass in field manager if the list symbol resides
                    // in a report template.  Loading them again will
                    // mess up the list symbol indices.
                }
                else
                {
                    // On cancel, Break stops later indices from being scheduled, and this slot
                    // stays null. The check after the loop returns before those null slots are
                    // joined.
                    if (meter.CheckForCancel())
                    {
                        l.Break();
                        return;
                    }
                    this.m_aoExportMgrs[i].LoadUploadSymbols(oCorrectSymbols, oCallback, enumType);
                }
                symbolList[i] = oCorrectSymbols;
            });

            if (meter.CheckForCancel())
                return oSymbolTable;

            // Joined in slot order, so system symbols come first and the ACBC manager's symbols
            // come last.
            foreach (var tempList in symbolList)
            {
                oSymbolTable.AddRange(tempList);
            }        

            (this.m_aoExportMgrs[0] as CSystemExportSymbolManager).LoadRandomizationSymbols(oSymbolTable, oCallback, enumType);
            (this.m_aoExportMgrs[0] as CSystemExportSymbolManager).LoadPageTimeSymbols(oSymbolTable, oCallback, enumType);

            return oSymbolTable;
        }

        /// <summary>
        /// Replaces SymbolTable with one group of export symbols per requested field, in the order
        /// of oExportFields. A field whose first symbol reuses a data tag that is already taken is
        /// left out.
        /// </summary>
        public void LoadExportSymbols(IReportProgress oCallback, ICreateExportSymbols oExportType,
            CRecodeMap oRecodeMap, bool bLoadValueLabels, List<string> oExportFields,
            IList<CUploadSymbol> oUploadSymbols = null, Dictionary<string, CDataInfo> oDataColumnInfo = null)
        {
            CQuestionManager qMgr = CGlobalVariables.Singleton.Study.QuestionManager;
            qMgr.OrderRandomSequences();

            // The EXPORT use does not skip the list manager slot, unlike REPORT_GENERATION.
            if (oUploadSymbols == null)
                oUploadSymbols = this.LoadUploadSymbols(oCallback, ESymbolUse.Enum.EXPORT);

            oDataColumnInfo = oDataColumnInfo ?? RespondentsDataTable.ActiveRespondentsDataTable.GetDataInfo(oUploadSymbols);

            // Adds the looped symbols to oUploadSymbols before the dictionary is built, so they
            // can be found by name.
            CGlobalVariables.Singleton.Study.ListManager.LoadLoopedUploadSymbols(oUploadSymbols, oDataColumnInfo,
                ESymbolUse.Enum.EXPORT);

            // Lookup ignores case. ToDictionary throws ArgumentException if two symbols have the
            // same name apart from case.
            IDictionary<string, CUploadSymbol> oUploadDict = oUploadSymbols.ToDictionary(p => p.Name,
                StringComparer.OrdinalIgnoreCase);

            // Must run after the dictionary exists, because it replaces entries in oUploadDict.
            CExportSymbolManager.AlterACBCSymbolsToPrev830Format(oExportType, qMgr, oUploadDict, oDataColumnInfo);

            this.SymbolTable = new List<CExportSymbol>();

            // Holds the data tags already claimed, so the first field that uses a tag wins.
            HashSet<string> symbolHashTable = new HashSet<string>();

            oCallback.SendMessage("Calculating export symbols");

            // Shared between threads, so it is increased with Interlocked. Progress reports can
            // still arrive out of order.
            int progress = 0;
            // Indexed by field position, so the parallel results keep the order of oExportFields.
            var symbols = new List<CExportSymbol>[oExportFields.Count];
            Parallel.For(0, oExportFields.Count, i =>
            {
                oCallback.SendProgress(GlobalMethods.ToPercentage(Interlocked.Increment(ref progress), oExportFields.Count, 100));
                symbols[i] = CExportSymbolManager.ProcessExportSymbols(oExportFields[i], oExportType, oRecodeMap,
                    oUploadDict, oDataColumnInfo, bLoadValueLabels);
            });

            oCallback.SendMessage("Loading export symbols");

            // This pass runs in order on purpose, so removing duplicates is predictable. For
            // example, requested fields "Q1" then "q1" both find the same upload symbol because
            // case is ignored, so the second one carries the same tags and is dropped. Null
            // entries come from unknown names and are skipped.
            for (int i = 0; i < symbols.Length; ++i)
            {
                oCallback.SendProgress(GlobalMethods.ToPercentage(i + 1, symbols.Length, 100));

                List<CExportSymbol> exportSymbols = symbols[i];
                if (exportSymbols != null && !exportSymbols[0].DataTags.AsParallel().Any(p => symbolHashTable.Contains(p)))
                {
                    this.SymbolTable.AddRange(exportSymbols);
                    symbolHashTable.UnionWith(exportSymbols[0].DataTags);
                }
            }
        }

        /// <summary>
        /// Looks the name up in the upload symbols first, then in the data column info, and returns
        /// null if neither has it.
        /// </summary>
        private static List<CExportSymbol> ProcessExportSymbols(string name, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap,
            IDictionary<string, CUploadSymbol> oUploadDict, Dictionary<string, CDataInfo> oDataColumnInfo, bool bLoadValueLabels)
        {
            CUploadSymbol oSymbol;
            List<CExportSymbol> oNewExportSymbols;
            if (oUploadDict.TryGetValue(name, out oSymbol))
            {
                oNewExportSymbols = oSymbol.ToExportSymbol(oExportType, oRecodeMap, oSymbol.ToExportSymbolArgs);

                // The value-label delegate is called once, and its result is shared by every
                // export symbol made from this upload symbol.
                if (bLoadValueLabels && oSymbol.ValueLabels != null)
                {
                    var oValues = oSymbol.ValueLabels(oExportType, oRecodeMap, oSymbol.ToExportSymbolArgs);

                    Parallel.ForEach(oNewExportSymbols, x => { x.ValueLabels = oValues; });
                }
                return oNewExportSymbols;
            }

            CDataInfo oDataInfo;
            if (oDataColumnInfo.TryGetValue(name, out oDataInfo))
            {
                CExportSymbol oExportSymbol;
                // An owned column lets its owner build the symbol. Value labels are looked up by
                // the export symbol's name, not by the column name.
                if (oDataInfo.Owner != null)
                {
                    oExportSymbol = oDataInfo.Owner.GetExportSymbol(oDataInfo.Name, oExportType, oRecodeMap);

                    if (bLoadValueLabels)
                    {
                        List<CExportSymbol.SValueLabel> oValueLabels = oDataInfo.Owner.GetValueLabels(oExportSymbol.Name);

                        if (oValueLabels != null)
                        {
                            oExportSymbol.ValueLabels = oValueLabels;
                        }
                    }
                    return new List<CExportSymbol>() { oExportSymbol };
                }

                // Fallback for a plain data column: text becomes STRING and anything else becomes
                // NUMERIC. For example, a NUMERIC column stored as double gets 16 decimal places.
                // With fixed widths it instead gets width 25 and 15 decimal places.
                oExportSymbol = new CExportSymbol();
                oExportSymbol.Name = oDataInfo.Name;
                oExportSymbol.ExportType = (oDataInfo.DataType == EDataType.Enum.TEXT) ? EExportType.Enum.STRING : EExportType.Enum.NUMERIC;
                if (oDataInfo.DBInfo.DataType == typeof(double))
                {
                    oExportSymbol.NumDecimalPlaces = 16;
                }
                if (oExportType.FixedWidths)
                {
                    switch (oDataInfo.DataType)
                    {
                        case EDataType.Enum.TEXT:
                            oExportSymbol.Width = 999;
                            break;

                        case EDataType.Enum.NUMERIC:
                            oExportSymbol.Width = 25;
                            oExportSymbol.NumDecimalPlaces = 15;
                            break;

                        case EDataType.Enum.INTEGER:
                            oExportSymbol.Width = 9;
                            break;
                    }
                }
                // The tag is the column name, which GetRespondentData uses to read the value.
                oExportSymbol.DataTags.Add(oDataInfo.Name);
                
                return new List<CExportSymbol>() { oExportSymbol };
            }
            return null;
        }

        /// <summary>
        /// For each ACBC exercise, finds ACBC questions whose names start with the exercise name
        /// and turns their text-typed columns into string symbols. Screening questions have one
        /// column per concept. For example, 3 concepts per task gives Name_1, Name_2 and Name_3.
        /// </summary>
        private static void AlterACBCSymbolsToPrev830Format(ICreateExportSymbols oExportType, CQuestionManager oQMgr, IDictionary<string, CUploadSymbol> oUploadDict,
            Dictionary<string, CDataInfo> oDataColumnInfo)
        {
            var oAcbcMgr = (CAcbcManager)CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager");
            for (int i = 0; i < oAcbcMgr.Count; ++i)
            {
                CAcbcExercise oExercise = oAcbcMgr.GetExercise(i);

                for (int j = 0; j < oQMgr.Count; ++j)
                {
                    if (CAcbcManager.IsAcbcQType(oQMgr[j].QuestionType) && oQMgr[j].Name.StartsWith(oExercise.Name))
                    {
                        switch (oQMgr[j].QuestionType)
                        {
                            case EQuestionType.Enum.ACBC_SCREENING:
                                for (int k = 0; k < oExercise.DesignParams.NumConceptsPerScreeningTask; ++k)
                                {
                                    CExportSymbolManager.ChangeToTextSymbol(oExportType, oQMgr[j].Name + "_" + (k + 1),
                                        oUploadDict, oDataColumnInfo);
                                }
                                break;

                            case EQuestionType.Enum.ACBC_MUST_HAVE:
                            case EQuestionType.Enum.ACBC_UNACCEPTABLE:
                            case EQuestionType.Enum.ACBC_CHOICE_TASK:
                            case EQuestionType.Enum.ACBC_CALIBRATION:
                                CExportSymbolManager.ChangeToTextSymbol(oExportType, oQMgr[j].Name, oUploadDict,
                                    oDataColumnInfo);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the column exists and its type is TEXT. It then makes the upload symbol
        /// produce a single STRING column named after itself, with no value labels, owner or
        /// verifier.
        /// </summary>
        private static void ChangeToTextSymbol(ICreateExportSymbols oExportType, string strQName, IDictionary<string, CUploadSymbol> oUploadDict,
            Dictionary<string, CDataInfo> oDataColumnInfo)
        {
            CDataInfo oDataInfo;
            CUploadSymbol oSymbol;

            if (oDataColumnInfo.TryGetValue(strQName, out oDataInfo) && oDataInfo.DataType == EDataType.Enum.TEXT)
            {
                // The indexer throws KeyNotFoundException if the column exists but has no upload
                // symbol with that name.
                oSymbol = oUploadDict[strQName];
                oSymbol.Owner = null;
                oSymbol.UploadType = "text";
                // The delegate ignores its mgr argument and uses the oExportType captured from
                // this call to decide the fixed width.
                oSymbol.ToExportSymbol = delegate(ICreateExportSymbols mgr, CRecodeMap map, object[] args)
                {
                    CExportSymbol oExportSymbol = new CExportSymbol();
                    oExportSymbol.Name = oSymbol.Name;
                    oExportSymbol.ExportType = EExportType.Enum.STRING;
                    if (oExportType.FixedWidths)
                    {
                        oExportSymbol.Width = 999;
                    }
                    oExportSymbol.DataTags.Add(oSymbol.Name);
                    return new List<CExportSymbol>() { oExportSymbol };
                };
                oSymbol.ToExportSymbolArgs = null;
                oSymbol.IsGeneratable = false;
                oSymbol.ValueLabels = null;
                oSymbol.Verifier = null;
                // Stores the same object again under its own name. Since case is ignored, this is
                // the same entry.
                oUploadDict[oSymbol.Name] = oSymbol;
            }
        }

        /// <summary>
        /// Null until LoadExportSymbols has run.
        /// </summary>
        public List<CExportSymbol> SymbolTable { get; private set; }

        /// <summary>
        /// Widths only grow. Each respondent's values are loaded into the symbols, and each width
        /// becomes the larger of its current value and the value's length. For example, width 9
        /// with data "1234567890" becomes 10.
        /// </summary>
        public void CalculateSymbolWidths(IEnumerable<RespondentRecord> oExportData, IReportProgress oCallback)
        {
            foreach (RespondentRecord oRespRec in oExportData)
            {
                oCallback.SendMessage("Calculating symbol widths from respondent " + oRespRec.InternalRespondentNumber);
                this.GetRespondentData(oRespRec);

                // Each iteration reads and writes only its own symbol index.
                Parallel.For(0, this.SymbolTable.Count, i =>
                {
                    CExportSymbol oSymbol = this.SymbolTable[i];
                    oSymbol.Width = Math.Max(oSymbol.Width, oSymbol.Data.Length);
                });
            }
        }

        /// <summary>
        /// Overwrites every symbol's Data and MissingData for this respondent and returns
        /// SymbolTable itself. The values from the previous respondent are lost.
        /// </summary>
        public List<CExportSymbol> GetRespondentData(RespondentRecord oRespRec)
        {
            Parallel.For(0, this.SymbolTable.Count, i =>
            {
                CExportSymbol oExportSymbol = this.SymbolTable[i];

                // Reset first so that no value carries over from the previous respondent.
                oExportSymbol.MissingData = false;
                oExportSymbol.Data = "";

                // Order of sources: a data callback, then the special sys_SequentialRespNum tag,
                // then the first tag's column if it exists and is not empty. Otherwise the value
                // is marked missing.
                if (oExportSymbol.DataCallback != null)
                {
                    Tuple<string, bool> output = oExportSymbol.DataCallback(oRespRec);

                    oExportSymbol.Data = output.Item1;
                    oExportSymbol.MissingData = output.Item2;
                }
                else if (oExportSymbol.DataTags[0].Equals("sys_SequentialRespNum"))
                {
                    oExportSymbol.Data = oRespRec.SequentialRespondentNumber.ToString();
                }
                else if (oRespRec.Schema.Columns.Contains(oExportSymbol.DataTags[0]) && oRespRec.NotEmpty(oExportSymbol.DataTags[0]))
                {
                    oExportSymbol.Data = GlobalMethods.GetExportValue(oRespRec, oExportSymbol.DataTags[0]);
                }
                else
                {
                    // Reached when the column is absent or empty. Data stays "" in that case.
                    oExportSymbol.MissingData = true;
                }
                this.SymbolTable[i] = oExportSymbol;
            });
            return this.SymbolTable;
        }
    }

}
