/*
 * Describes the system-generated respondent fields (respondent numbers, start and end times,
 * status codes, client details, randomization records and page times) to an export pipeline, along
 * two paths that must stay in step. The loaders append CUploadSymbol entries to a caller-owned
 * table; each entry carries a delegate that later builds its CExportSymbol, and most also carry a
 * verifier. GetExportSymbol builds the matching symbol straight from an internal name, and
 * GetValueLabels supplies the code labels for coded fields. GetFriendlyItems offers display
 * labels, which TryConvertFriendlySymbol expands back into internal names. Which optional fields
 * appear depends on the global study's format settings and randomization lists, read afresh on
 * each call.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRASATEC;
using BRASATEC.Application;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The type holds no instance fields. Only constants and compiler-generated delegates touch it,
    /// so the serialization members below have nothing to write or restore.
    /// </summary>
    [System.Serializable]
    public class CSystemExportSymbolManager : IManageExportSymbols, IDataOwner, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// These are internal field names. They serve as upload symbol names, export names, data
        /// tags and switch labels. The four ending in an underscore are prefixes, completed with a
        /// page or group number and then a loop suffix, so any edit to them must keep the prefix
        /// matching in GetExportSymbol working.
        /// </summary>
        private const string SysRespNum = "sys_RespNum";
        private const string SysElapsedTime = "sys_ElapsedTime";
        private const string SysInternalRespNum = "sys_InternalRespNum";
        private const string SysUserAgent = "sys_UserAgent";
        private const string SysBrowser = "sys_Browser";
        private const string SysOperatingSystem = "sys_OperatingSystem";
        private const string SysIPAddress = "sys_IPAddress";
        private const string SysJavaScript = "sys_UserJavaScript";
        private const string SysPageTime = "sys_pagetime_";
        private const string SysRandPage = "sys_randpage_";
        private const string SysRandQuestion = "sys_randquestion_";
        private const string SysRandBlocks = "sys_block_set_";

        /// <summary>
        /// These are the display labels returned by GetFriendlyItems. They are matched exactly, as
        /// switch cases, in TryConvertFriendlySymbol, so changing the text of one changes the
        /// string that callers must pass back.
        /// </summary>
        private const string SequentialRespNum = "* Sequential Respondent #";
        private const string StartTime = "* Start Date/Time";
        private const string EndTime = "* End Date/Time";
        private const string ElapsedTime = "* Elapsed Time (seconds)";
        private const string InternalRespNum = "* Internal Respondent #";
        private const string RespStatus = "* Respondent Status";
        private const string DispCode = "* Disposition Code";
        private const string UserAgent = "* User Agent";
        private const string Browser = "* Browser";
        private const string OperatingSystem = "* Operating System";
        private const string IPAddress = "* IP Address";
        private const string JavaScript = "* JavaScript";
        private const string PageTime = "* Page Time (seconds)";
        private const string RandBlocks = "* Randomized Blocks";
        private const string RandPages = "* Randomized Pages";
        private const string RandQuestions = "* Randomized Questions";
        private const string LastQuestion = "* Last Question";

        /// <summary>
        /// DateTimeWidth is read directly by the builders below. The other five hold the same
        /// numbers that the builders write as literal widths (3, 8, 9, 1 and 7), so a change to one
        /// of these sizes has to be made in both places by hand.
        /// </summary>
        private const int DateTimeWidth = 20;
        private const int DispositionCodeWidth = 3;
        private const int ElapsedTimeWidth = 8;
        private const int InternalRespNumWidth = 9;
        private const int RespStatusWidth = 1;
        private const int SequentialRespNumWidth = 7;

        
        /// <summary>
        /// Appends the friendly labels offered for selection, in display order, to the caller's
        /// list without clearing it. Optional entries follow the study's save settings and
        /// randomization lists, so the list only offers fields that LoadUploadSymbols and the other
        /// loaders can produce.
        /// </summary>
        public void GetFriendlyItems(List<string> oItems)
        {
            // The nine fixed labels come first in a set order, and the optional ones follow. The
            // list is only appended to, so two calls with the same list give every label twice.
            oItems.Add(SequentialRespNum);
            oItems.Add(StartTime); 
            oItems.Add(EndTime); 
            oItems.Add(ElapsedTime); 
            oItems.Add(InternalRespNum); 
            oItems.Add(RespStatus); 
            oItems.Add(DispCode);
            oItems.Add(LastQuestion);
            oItems.Add(JavaScript);
            // User agent, operating system and browser share one setting; they are offered or
            // hidden together, as in LoadUploadSymbols.
            if (CGlobalVariables.Singleton.Study.FormatSettings.SaveUserAgent)
            {
                oItems.Add(UserAgent);
                oItems.Add(OperatingSystem);
                oItems.Add(Browser);
            }

            // The IP label depends on the same SaveIpAddress setting that LoadUploadSymbols checks
            // before adding sys_IPAddress.
            if (CGlobalVariables.Singleton.Study.FormatSettings.SaveIpAddress)
            {
                oItems.Add(IPAddress);
            }

            // SaveTimePerPage also controls LoadPageTimeSymbols as a whole.
            // TryConvertFriendlySymbol expands this label without checking the setting again.
            if (CGlobalVariables.Singleton.Study.FormatSettings.SaveTimePerPage)
            {
                oItems.Add(PageTime);
            }

            // Randomization labels appear only when at least one group of that kind exists, since
            // otherwise they would expand to no fields.
            if (CGlobalVariables.Singleton.Study.QuestionManager.RandomBlocks.Count > 0)
            {
                oItems.Add(RandBlocks);
            }

            if (CGlobalVariables.Singleton.Study.QuestionManager.RandomPages.Count > 0)
            {
                oItems.Add(RandPages);
            }

            if (CGlobalVariables.Singleton.Study.QuestionManager.RandomQuestions.Count > 0)
            {
                oItems.Add(RandQuestions);
            }
        }


        /// <summary>
        /// Adds the fixed system fields to the upload symbol table, posting a progress message
        /// before each one. Each entry carries a verifier for imported values and a delegate that
        /// builds its export symbol; browser and IP fields are added only when the study saves
        /// them.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            // A progress message goes out just before each add, so the messages arrive in the same
            // order as the entries land in the table.
            oCallback.SendMessage("Loading upload symbol sys_RespNum");

            // Entries are added without any check for duplicates. Calling this method twice on the
            // same table adds every name twice, and the table's order follows the order of the
            // calls here.
            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = SysRespNum,
                UploadType = "int",
                Verifier = new CRangeVerifier<long> { FieldType = SysInternalRespNum, Min = 1, Max = 999999999 },
                Owner = this,
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                    {
                        // The delegate reads only oJob.FixedWidths and ignores the recode map and
                        // the value array. Each call returns a new one-element list holding a new
                        // symbol.
                        CExportSymbol export = new CExportSymbol();
                        export.Name = SysRespNum;
                        export.ExportType = EExportType.Enum.NUMERIC;
                        export.VariableLabel = "Internal Respondent Number";
                        if (oJob.FixedWidths)
                        {
                            // Width 9 holds the largest value allowed by the verifier, 999999999.
                            export.Width = 9;
                        }
                        // Every builder in this class that sets a name also adds that same name as
                        // the symbol's one data tag.
                        export.DataTags.Add(SysRespNum);

                        return new List<CExportSymbol> { export };
                    }
            });


            // sys_DataSource has no display label in GetFriendlyItems. It can still be exported by
            // name through its upload symbol.
            oCallback.SendMessage("Loading upload symbol sys_DataSource");

            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_DataSource",
                UploadType = "int",
                Owner = this,


                Verifier = new CCategoryVerifier("sys_DataSource",
                    new KeyValuePair<string,int>(EDataSource.Enum.WEB.ToDescription(), 1),
                    new KeyValuePair<string,int>(EDataSource.Enum.CAPI.ToDescription(), 2),
                    new KeyValuePair<string,int>(EDataSource.Enum.PAPER_AND_PENCIL.ToDescription(), 3),
                    new KeyValuePair<string,int>(EDataSource.Enum.LOCAL_TEST.ToDescription(), 4),
                    new KeyValuePair<string,int>(EDataSource.Enum.ADMIN_MODULE_TEST_MODE.ToDescription(), 5),
                    new KeyValuePair<string,int>(EDataSource.Enum.DATA_GENERATOR.ToDescription(), 6)),
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    // This builder assigns no width at all, even for fixed-width jobs, unlike the
                    // other coded numeric fields in this method.
                    CExportSymbol export = new CExportSymbol();
                    export.Name = "sys_DataSource";
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "Data collection source";
                    export.DataTags.Add(export.Name);
                    return new List<CExportSymbol> { export };
                },
                ValueLabels = (job, map, values) =>
                    new List<CExportSymbol.SValueLabel>
                    {
                        new CExportSymbol.SValueLabel
                        {
                            // Codes 1 to 6 must equal the codes in the verifier above and in
                            // GetValueLabels. For example, a stored 3 is labelled with the
                            // description of PAPER_AND_PENCIL in all three places.
                            Value = 1, Label = EDataSource.Enum.WEB.ToDescription()
                        },
                        new CExportSymbol.SValueLabel
                        {
                            Value = 2, Label = EDataSource.Enum.CAPI.ToDescription()
                        },
                        new CExportSymbol.SValueLabel
                        {
                            Value = 3, Label = EDataSource.Enum.PAPER_AND_PENCIL.ToDescription()
                        },
                        new CExportSymbol.SValueLabel
                        {
                            Value = 4, Label = EDataSource.Enum.LOCAL_TEST.ToDescription()
                        },
                        new CExportSymbol.SValueLabel
                        {
                            Value = 5, Label = EDataSource.Enum.ADMIN_MODULE_TEST_MODE.ToDescription()
                        },
                        new CExportSymbol.SValueLabel
                        {
                            Value = 6, Label = EDataSource.Enum.DATA_GENERATOR.ToDescription()
                        }
                    }
            });
            
            // The start time is declared with upload type int but exported as DATE_TIME with width
            // 20. GetExportSymbol's sys_StartTime case gives the same type and width.
            oCallback.SendMessage("Loading upload symbol sys_StartTime");
            
            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_StartTime",
                UploadType = "int",
                Owner = this,
                Verifier = new CEmptyVerifier { FieldType = "sys_StartTime" },
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    CExportSymbol export = new CExportSymbol();
                    export.Name = "sys_StartTime";
                    export.ExportType = EExportType.Enum.DATE_TIME;
                    export.VariableLabel = "Start Time";
                    // Date/time fields always get width 20, whether or not the job uses fixed
                    // widths.
                    export.Width = DateTimeWidth;
                    export.DataTags.Add(export.Name);
                    return new List<CExportSymbol> { export };
                }
            });

            // The end time mirrors the start time in its upload type, its verifier and its export
            // settings. Any change made to one of the two should be made to the other.
            oCallback.SendMessage("Loading upload symbol sys_EndTime");
            
            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_EndTime",
                UploadType = "int",
                Owner = this,
                Verifier = new CEmptyVerifier { FieldType = "sys_EndTime" },
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    CExportSymbol export = new CExportSymbol();
                    export.Name = "sys_EndTime";
                    export.ExportType = EExportType.Enum.DATE_TIME;
                    export.VariableLabel = "End Time";
                    export.Width = DateTimeWidth;
                    export.DataTags.Add(export.Name);
                    return new List<CExportSymbol> {export};
                }
            });

            oCallback.SendMessage("Loading upload symbol sys_RespStatus");
            
            // The verifier accepts only three category names, mapped to 2, 4 and 5, so the codes 1
            // and 3 are never produced. The same three pairs appear again in ValueLabels below and
            // in GetValueLabels, so a new status must be added in all three places.
            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_RespStatus",
                UploadType = "int",
                Owner = this,

                Verifier = new CCategoryVerifier("sys_RespStatus",
                    new KeyValuePair<string, int>("Incomplete", 2),
                    new KeyValuePair<string, int>("Disqualified", 4),
                    new KeyValuePair<string, int>("Qualified / Complete", 5)),
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                    {
                        CExportSymbol export = new CExportSymbol();
                        export.Name = "sys_RespStatus";
                        export.ExportType = EExportType.Enum.NUMERIC;
                        export.VariableLabel = "Respondent Status";
                        if (oJob.FixedWidths)
                        {
                            // One digit is enough because every allowed status code is below 10.
                            export.Width = 1;
                        }
                        export.DataTags.Add(export.Name);
                        return new List<CExportSymbol> { export };
                    },
                    ValueLabels = (job, map, values) => 
                        new List<CExportSymbol.SValueLabel>
                        {
                            new CExportSymbol.SValueLabel { Value = 2, Label = "Incomplete" },
                            new CExportSymbol.SValueLabel { Value = 4, Label = "Disqualified" },
                            new CExportSymbol.SValueLabel { Value = 5, Label = "Qualified / Complete" },
                        }
            });

            // Disposition codes are checked as longs from 1 through 999999999. The fixed width of
            // 3 set below matches the sys_DispositionCode case in GetExportSymbol.
            oCallback.SendMessage("Loading upload symbol sys_DispositionCode");
            
            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_DispositionCode",
                UploadType = "int",
                Owner = this,
                Verifier = new CRangeVerifier<long> { FieldType = "sys_DispositionCode", Min = 1, Max = 999999999 },
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                    {
                        CExportSymbol export = new CExportSymbol();
                        export.Name = "sys_DispositionCode";
                        export.ExportType = EExportType.Enum.NUMERIC;
                        export.VariableLabel = "Disposition Code";
                        if (oJob.FixedWidths)
                        {
                            export.Width = 3;
                        }
                        export.DataTags.Add(export.Name);
                        return new List<CExportSymbol> { export };
                    }
            });

            // sys_LastQuestion is the only text field added here whether or not a study setting is
            // on. It is exported as STRING.
            oCallback.SendMessage("Loading upload symbol sys_LastQuestion");
            
            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_LastQuestion",
                UploadType = "text",
                Owner = this,
                Verifier = new CEmptyVerifier { FieldType = "sys_LastQuestion" },
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                    {
                        CExportSymbol export = new CExportSymbol();
                        export.Name = "sys_LastQuestion";
                        export.ExportType = EExportType.Enum.STRING;
                        export.VariableLabel = "Last Question";
                        if (oJob.FixedWidths)
                        {
                            // This width of 24 must stay equal to the one in GetExportSymbol for
                            // sys_LastQuestion.
                            export.Width = 24;
                        }
                        export.DataTags.Add(export.Name);
                        return new List<CExportSymbol> { export };
                    }
            });
            
            // The verifier maps the category names On and Off to 1 and 0. The field is then
            // exported as NUMERIC with width 1, so a fixed-width column holds a single digit, 0 or
            // 1.
            oCallback.SendMessage("Loading upload symbol sys_UserJavaScript");
            
            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = SysJavaScript,
                UploadType = "bool",
                Owner = this,
                Verifier = new CCategoryVerifier(SysJavaScript, new KeyValuePair<string,int>("On", 1), new KeyValuePair<string,int>("Off", 0)),
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                    {
                        CExportSymbol export = new CExportSymbol();
                        export.Name = SysJavaScript;
                        export.ExportType = EExportType.Enum.NUMERIC;
                        export.VariableLabel = "JavaScript";
                        if (oJob.FixedWidths)
                        {
                            export.Width = 1;
                        }
                        export.DataTags.Add(export.Name);
                        return new List<CExportSymbol> { export };
                    },
                ValueLabels = (job, map, values) => 
                    new List<CExportSymbol.SValueLabel>
                    {
                        new CExportSymbol.SValueLabel { Value = 0, Label = "Off" },
                        new CExportSymbol.SValueLabel { Value = 1, Label = "On" },
                    }
            });

            // These three fields are added together under one setting, matching GetFriendlyItems.
            if (CGlobalVariables.Singleton.Study.FormatSettings.SaveUserAgent)
            {
                // All three client-detail fields use width 250 for fixed-width jobs, the same
                // width that GetExportSymbol gives their cases.
                oCallback.SendMessage("Loading upload symbol sys_UserAgent");

                oSymbolTable.Add(new CUploadSymbol
                {
                    SymbolUse = enumType,
                    Name = SysUserAgent,
                    UploadType = "text",
                    Owner = this,
                    Verifier = new CEmptyVerifier { FieldType = SysUserAgent },
                    ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                    {
                        CExportSymbol export = new CExportSymbol();
                        export.Name = SysUserAgent;
                        export.ExportType = EExportType.Enum.STRING;
                        export.VariableLabel = "User Agent";
                        if (oJob.FixedWidths)
                        {
                            export.Width = 250;
                        }
                        export.DataTags.Add(export.Name);
                        return new List<CExportSymbol> {export};
                    }
                });

                oCallback.SendMessage("Loading upload symbol sys_OperatingSystem");

                oSymbolTable.Add(new CUploadSymbol
                {
                    SymbolUse = enumType,
                    Name = SysOperatingSystem,
                    UploadType = "text",
                    Owner = this,
                    Verifier = new CEmptyVerifier { FieldType = SysOperatingSystem },
                    ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                    {
                        CExportSymbol export = new CExportSymbol();
                        export.Name = SysOperatingSystem;
                        export.ExportType = EExportType.Enum.STRING;
                        export.VariableLabel = "Operating System";
                        if (oJob.FixedWidths)
                        {
                            export.Width = 250;
                        }
                        export.DataTags.Add(export.Name);
                        return new List<CExportSymbol> {export};
                    }
                });

                oCallback.SendMessage("Loading upload symbol sys_Browser");

                oSymbolTable.Add(new CUploadSymbol
                {
                    SymbolUse = enumType,
                    Name = SysBrowser,
                    UploadType = "text",
                    Owner = this,
                    Verifier = new CEmptyVerifier { FieldType = SysBrowser },
                    ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                    {
                        CExportSymbol export = new CExportSymbol();
                        export.Name = SysBrowser;
                        export.ExportType = EExportType.Enum.STRING;
                        export.VariableLabel = "Browser";
                        if (oJob.FixedWidths)
                        {
                            export.Width = 250;
                        }
                        export.DataTags.Add(export.Name);
                        return new List<CExportSymbol> {export};
                    }
                });
            }

            if (CGlobalVariables.Singleton.Study.FormatSettings.SaveIpAddress)
            {
                // The IP address field uses width 250 for fixed-width jobs, the same width as
                // GetExportSymbol's SysIPAddress case.
                oCallback.SendMessage("Loading upload symbol sys_IPAddress");

                oSymbolTable.Add(new CUploadSymbol
                {
                    SymbolUse = enumType,
                    Name = SysIPAddress,
                    UploadType = "text",
                    Owner = this,
                    Verifier = new CEmptyVerifier { FieldType = SysIPAddress },
                    ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                        {
                            CExportSymbol export = new CExportSymbol();
                            export.Name = SysIPAddress;
                            export.ExportType = EExportType.Enum.STRING;
                            export.VariableLabel = "IP Address";
                            if (oJob.FixedWidths)
                            {
                                export.Width = 250;
                            }
                            export.DataTags.Add(export.Name);
                            return new List<CExportSymbol> { export };
                        }
                });
            }

            // sys_ShowPrev is always added but has no display label in GetFriendlyItems. Its
            // labels, No for 0 and Yes for 1, are repeated in GetValueLabels.
            oCallback.SendMessage("Loading upload symbol sys_ShowPrev");

            oSymbolTable.Add(new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = "sys_ShowPrev",
                UploadType = "bool",
                Owner = this,
                Verifier = new CCategoryVerifier(SysJavaScript, new KeyValuePair<string,int>("Yes", 1), new KeyValuePair<string,int>("No", 0)),
                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    CExportSymbol export = new CExportSymbol();
                    export.Name = "sys_ShowPrev";
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "Previous Shown";
                    if (oJob.FixedWidths)
                    {
                        export.Width = 1;
                    }
                    export.DataTags.Add(export.Name);
                    return new List<CExportSymbol> { export };
                },
                ValueLabels = (job, map, values) => 
                    new List<CExportSymbol.SValueLabel>
                    {
                        new CExportSymbol.SValueLabel { Value = 0, Label = "No" },
                        new CExportSymbol.SValueLabel { Value = 1, Label = "Yes" },
                    }
            });
        }

        /// <summary>
        /// Adds one upload symbol per randomized block set, page group and question group, each
        /// repeated once per loop suffix returned by LoadLoopedUploadSymbol. Returns early, leaving
        /// the table partly filled, when the progress meter reports cancel.
        /// </summary>
        public void LoadRandomizationSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            // The callback must also implement IProgressMeter, or this cast throws
            // InvalidCastException.
            IProgressMeter oMeter = (IProgressMeter)oCallback;

            // Each of the three sections first checks its own list count, so a study with no
            // randomization adds nothing here and never reaches a cancel check.
            if (CGlobalVariables.Singleton.Study.QuestionManager.RandomBlocks.Count > 0)
            {
                // The question manager is fetched once per section and then captured by the
                // lambdas and delegates created below.
                CQuestionManager oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                // The digit count of the highest page number, e.g. 12 pages gives 2.
                int iPageNumWidth = oQuestionManager.GetPageCount().ToString().Length;

                // Cancel is checked once per block set, before that set is expanded. A cancel
                // raised while one set's suffixes are being added takes effect only at the next
                // set.
                for (int i = 0; i < oQuestionManager.RandomBlocks.Count; i++)
                {
                    if (oMeter.CheckForCancel())
                    {
                        return;
                    }

                    // The loop variable is copied so each lambda captures its own index; without
                    // the copy, a deferred run of the callback would see the final value of i.
                    var i1 = i;
                    // Names are 1-based because of i1 + 1. The block set at index 0 becomes
                    // sys_block_set_1 followed by each loop suffix, which matches the numbering
                    // that TryConvertFriendlySymbol produces.
                    GlobalMethods.LoadLoopedUploadSymbol(oQuestionManager.GetLoopsGivenRandomBlockSet(i), strLoopSuffix =>
                    {
                        oCallback.SendMessage("Loading upload symbol " + SysRandBlocks + (i1 + 1) + strLoopSuffix);

                        // The same name string is built three times: for Name, for the verifier's
                        // FieldType and for ToExportSymbolArgs[0]. All three must stay identical
                        // because they describe the same field.
                        oSymbolTable.Add(new CUploadSymbol
                        {
                            SymbolUse = enumType,
                            Name = SysRandBlocks + (i1 + 1) + strLoopSuffix,
                            UploadType = "text",
                            Owner = this,
                            Verifier = new CEmptyVerifier { FieldType = SysRandBlocks + (i1 + 1) + strLoopSuffix },
                            ToExportSymbolArgs = new object[] {SysRandBlocks + (i1 + 1) + strLoopSuffix, oQuestionManager.RandomBlocks[i1].Blocks.Count},
                            ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                            {
                                // Index 0 of oValues is cast to the field name, and for fixed
                                // widths index 1 is cast to the block count, following the order
                                // of ToExportSymbolArgs above. iPageNumWidth, by contrast, is
                                // captured from the enclosing method.
                                CExportSymbol export = new CExportSymbol();
                                export.Name = (string)oValues[0];
                                export.ExportType = EExportType.Enum.STRING;
                                export.VariableLabel = "Randomized Block Numbers";
                                if (oJob.FixedWidths)
                                {
                                    // The count was boxed from Blocks.Count, an int, so this
                                    // unboxing cast must stay int. Casting it to long would throw.
                                    int iCount = (int)oValues[1];

                                    // Each block entry takes the page-number digits plus one
                                    // separator; with 2 digits and 4 blocks the width is (2 + 1) *
                                    // 4 = 12.
                                    export.Width = (iPageNumWidth + 1) * iCount;
                                }
                                export.DataTags.Add(export.Name);
                                return new List<CExportSymbol> {export};
                            }
                        });
                    });
                }
            }
            // Page groups are named by their first page number, not by their position in the list,
            // so their names follow the study's page numbering.
            if (CGlobalVariables.Singleton.Study.QuestionManager.RandomPages.Count > 0)
            {
                CQuestionManager oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                // Turns the randomized page groups into rows whose first element is the group's
                // first page number, used in the symbol names.
                CTupleArray oPages = oQuestionManager.RandomSequenceArrayToPageNums(oQuestionManager.RandomPages, false);

                // The same index i selects both the row in oPages and the loop lookup
                // GetLoopsGivenRandomPagesGroup(i), so both must list the groups in the same
                // order.
                for (int i = 0; i < oPages.Count; i++)
                {
                    if (oMeter.CheckForCancel())
                    {
                        return;
                    }

                    var i1 = i;
                    GlobalMethods.LoadLoopedUploadSymbol(oQuestionManager.GetLoopsGivenRandomPagesGroup(i), strLoopSuffix =>
                    {
                        // oPages[i1][0] is the group's first page number. A group starting at page
                        // 5 gives sys_randpage_5 followed by the loop suffix.
                        oCallback.SendMessage("Loading upload symbol " + SysRandPage + oPages[i1][0] + strLoopSuffix);

                        oSymbolTable.Add(new CUploadSymbol
                        {
                            SymbolUse = enumType,
                            Name = SysRandPage + oPages[i1][0] + strLoopSuffix,
                            UploadType = "text",
                            Owner = this,
                            Verifier = new CEmptyVerifier { FieldType = SysRandPage + oPages[i1][0] + strLoopSuffix },
                            ToExportSymbolArgs = new object[] {SysRandPage + oPages[i1][0] + strLoopSuffix, oPages},
                            ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                            {
                                CExportSymbol export = new CExportSymbol();
                                export.Name = (string)oValues[0];
                                export.ExportType = EExportType.Enum.STRING;
                                export.VariableLabel = "Randomized Pages";
                                if (oJob.FixedWidths)
                                {
                                    // The whole tuple array is passed in through the arguments.
                                    // The width therefore depends on the number of groups, not on
                                    // the size of this one group.
                                    CTupleArray oPagesList = (CTupleArray)oValues[1];

                                    // Allows five characters per group; 3 groups give a width of
                                    // 15. The string is built only for its length.
                                    string strBlanks = new string(' ', oPagesList.Count * 5);
                                    export.Width = strBlanks.Length; //all pages we can fit on line in widest value
                                }
                                export.DataTags.Add(export.Name);
                                return new List<CExportSymbol> {export};
                            }
                        });
                    });
                }
            }

            // Question groups are named by their Question1 value. Two entries sharing a Question1
            // would produce the same name, and nothing here checks the table for that.
            if (CGlobalVariables.Singleton.Study.QuestionManager.RandomQuestions.Count > 0)
            {
                CQuestionManager oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                for (int i = 0; i < oQuestionManager.RandomQuestions.Count; i++)
                {
                    if (oMeter.CheckForCancel())
                    {
                        return;
                    }

                    var i1 = i;
                    GlobalMethods.LoadLoopedUploadSymbol(oQuestionManager.GetLoopsGivenRandomQuestionsGroup(i), strLoopSuffix =>
                    {
                        // This message builds its prefix from a literal equal to SysRandQuestion,
                        // so the text shown matches the symbol name added below.
                        oCallback.SendMessage("Loading upload symbol sys_randquestion_" + oQuestionManager.RandomQuestions[i1].Question1 + strLoopSuffix);

                        oSymbolTable.Add(new CUploadSymbol
                        {
                            SymbolUse = enumType,
                            Name = SysRandQuestion + oQuestionManager.RandomQuestions[i1].Question1 + strLoopSuffix,
                            UploadType = "text",
                            Owner = this,
                            Verifier = new CEmptyVerifier { FieldType = SysRandQuestion + oQuestionManager.RandomQuestions[i1].Question1 + strLoopSuffix },
                            ToExportSymbolArgs = new object[] {SysRandQuestion + oQuestionManager.RandomQuestions[i1].Question1 + strLoopSuffix},
                            ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                            {
                                // Only index 0 of oValues, the name, is read. This field's width
                                // does not depend on the group.
                                CExportSymbol export = new CExportSymbol();
                                export.Name = (string)oValues[0];
                                export.ExportType = EExportType.Enum.STRING;
                                export.VariableLabel = "Randomized Questions";
                                if (oJob.FixedWidths)
                                {
                                    // This width is fixed at 250 and must stay equal to the one in
                                    // GetExportSymbol.
                                    export.Width = 250; // keep at 250 for all formats forever to avoid unnecessary file regeneration
                                }
                                export.DataTags.Add(export.Name);
                                return new List<CExportSymbol> {export};
                            }
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Adds one page-time upload symbol per qualifying page and loop suffix. The callback must
        /// also implement IProgressMeter; cancelling returns with the table partly filled.
        /// </summary>
        public void LoadPageTimeSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            // As in LoadRandomizationSymbols, this unchecked cast requires the progress callback
            // to also implement IProgressMeter.
            IProgressMeter oMeter = (IProgressMeter)oCallback;

            // When page times are not saved, the method adds nothing and never casts anything
            // beyond the meter.
            if (CGlobalVariables.Singleton.Study.FormatSettings.SaveTimePerPage)
            {
                // The question manager here is fetched from the event manager by name rather than
                // from the study, unlike the other loaders.
                CQuestionManager oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

                // Pages are numbered from 1, and the count is read once, so i is the last page
                // number and j walks 1..i inclusive.
                for (int i = oQuestionManager.GetPageCount(), j = 1; j <= i; j++)
                {
                    if (oMeter.CheckForCancel())
                    {
                        return;
                    }

                    // A page containing any terminating question is skipped, so page-time field
                    // numbers can have gaps.
                    if (!oQuestionManager.GetQuestionsOnPage(j).Any(x => x.QuestionType == EQuestionType.Enum.TERMINATING))
                    {
                        // For example, page 3 gives sys_pagetime_3. The variable is declared
                        // inside the loop, so each lambda captures the name of its own page.
                        string name = SysPageTime + j;
                        GlobalMethods.LoadLoopedUploadSymbol(oQuestionManager.GetLoopsGivenPageNum(j), strLoopSuffix =>
                        {
                            oCallback.SendMessage("Loading upload symbol " + name + strLoopSuffix);

                            // Page-time symbols carry no Verifier, unlike every symbol added in
                            // LoadUploadSymbols and LoadRandomizationSymbols.
                            oSymbolTable.Add(new CUploadSymbol
                            {
                                SymbolUse = enumType,
                                Name = name + strLoopSuffix,
                                UploadType = "int",
                                Owner = this,
                                ToExportSymbolArgs = new object[] { name + strLoopSuffix },
                                ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                                {
                                    CExportSymbol export = new CExportSymbol();
                                    // The name comes from oValues[0] rather than from the captured
                                    // string, so the delegate uses whatever arguments accompany
                                    // the symbol.
                                    export.Name = (string)oValues[0];
                                    export.ExportType = EExportType.Enum.NUMERIC;
                                    export.VariableLabel = "Page Time (milliseconds)";
                                    // Width 20 is set even for non-fixed-width jobs, while
                                    // GetExportSymbol sets it only for fixed widths.
                                    export.Width = DateTimeWidth; // keep at 20 for all formats forever to avoid unnecessary file regeneration
                                    export.DataTags.Add(export.Name);
                                    return new List<CExportSymbol> {export};
                                }
                            });
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The body adds nothing, so callers get their list back unchanged.
        /// </summary>
        public void GetAllSymbolNames(List<string> oItems)
        {
        }

        /// <summary>
        /// Maps a label from GetFriendlyItems to the internal field names it stands for. Fixed
        /// fields map to one name; page-time and randomization labels expand to one name per page
        /// or group from the current study, and can give an empty list when the study has none.
        /// Unknown labels return false with a null result.
        /// </summary>
        public static bool TryConvertFriendlySymbol(string strFriendlyName, out List<string> oResult)
        {
            // The match is exact and case-sensitive against the display labels. A null label
            // matches no case and falls through to the false return.
            switch (strFriendlyName)
            {
                case Browser:
                    oResult = new List<string>{SysBrowser};
                    return true;
                case DispCode:
                    oResult = new List<string>{"sys_DispositionCode"};
                    return true;
                // sys_ElapsedTime and sys_SequentialRespNum have no upload symbol in this class.
                // GetExportSymbol builds them directly by name.
                case ElapsedTime:
                    oResult = new List<string>{SysElapsedTime};
                    return true;
                case EndTime:
                    oResult = new List<string>{"sys_EndTime"};
                    return true;
                case InternalRespNum:
                    oResult = new List<string>{SysRespNum};
                    return true;
                case IPAddress:
                    oResult = new List<string>{SysIPAddress};
                    return true;
                case JavaScript:
                    oResult = new List<string>{SysJavaScript};
                    return true;
                case OperatingSystem:
                    oResult = new List<string>{SysOperatingSystem};
                    return true;
                case RespStatus:
                    oResult = new List<string>{"sys_RespStatus"};
                    return true;
                case SequentialRespNum:
                    oResult = new List<string>{"sys_SequentialRespNum"};
                    return true;
                case StartTime:
                    oResult = new List<string>{"sys_StartTime"};
                    return true;
                case UserAgent:
                    oResult = new List<string>{SysUserAgent};
                    return true;
                case LastQuestion:
                    oResult = new List<string>{"sys_LastQuestion"};
                    return true;
                // This loop starts at page 1, matching LoadPageTimeSymbols.
                case PageTime:
                    // This case reads the study's QuestionManager, while LoadPageTimeSymbols takes
                    // the one registered with the event manager. The two must report the same
                    // pages and terminating questions for the names to line up.
                    CQuestionManager oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                    oResult = new List<string>();
                    // The page count is read once at loop start; a page holding any terminating
                    // question yields no name.
                    for (int i = 1, iCount = oQuestionManager.GetPageCount(); i <= iCount; i++)
                    {
                        if (!oQuestionManager.GetQuestionsOnPage(i).Any(x => x.QuestionType == EQuestionType.Enum.TERMINATING))
                        {
                            oResult.Add(SysPageTime + i);
                        }
                    }
                    return true;
                // Names are numbered 1..RandomBlocks.Count with no loop suffix, matching the
                // unsuffixed names built in LoadRandomizationSymbols.
                case RandBlocks:
                    // oQuestionManager was declared in the PageTime section. Switch sections share
                    // one scope, so the later cases can reuse the name, but each must assign it
                    // again because the earlier assignment never ran on their path.
                    oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                    oResult = new List<string>();
                    for (int i = 1; i <= oQuestionManager.RandomBlocks.Count; i++)
                    {
                        oResult.Add(SysRandBlocks + i);
                    }
                    return true;
                // Each name takes the first page number of a randomized group, e.g. groups
                // starting at pages 3 and 7 give sys_randpage_3 and sys_randpage_7.
                case RandPages:
                    oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                    CTupleArray oPages = oQuestionManager.RandomSequenceArrayToPageNums(oQuestionManager.RandomPages, false);
                    // Each tuple row gives its element 0, the group's first page. If the study has
                    // no randomized pages, the result is an empty list that still returns true.
                    oResult = oPages.Select(t => SysRandPage + t[0]).ToList();
                    return true;
                // Each name takes the Question1 of a randomized-question entry, with no loop
                // suffix.
                case RandQuestions:
                    oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                    oResult = new List<string>();
                    for (int i = 0; i < oQuestionManager.RandomQuestions.Count; i++)
                    {
                        // No loop suffix is added, so the names match only the unsuffixed upload
                        // symbols.
                        oResult.Add(SysRandQuestion + oQuestionManager.RandomQuestions[i].Question1);
                    }
                    return true;
            }

            // Reached only for labels with no case in this switch.
            oResult = null;
            return false;
        }

        /// <summary>
        /// Every symbol this owner provides is reported under the SYSTEM category, whatever its
        /// name.
        /// </summary>
        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.SYSTEM; }
        }

        /// <summary>
        /// Returns value labels for coded system fields, or null for any other name. The codes must
        /// match the verifiers and ValueLabels delegates in LoadUploadSymbols.
        /// </summary>
        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            // The result stays null unless the name matches one of the four coded fields, so
            // callers must handle null for every other field.
            List<CExportSymbol.SValueLabel> results = null;
            // Only exact names match. Prefixed fields such as sys_pagetime_3, and names like
            // sys_DispositionCode, get null.
            switch (strExportName)
            {
                case "sys_RespStatus":
                    results = new List<CExportSymbol.SValueLabel>
                    {
                        new CExportSymbol.SValueLabel { Value = 2, Label = "Incomplete" },
                        new CExportSymbol.SValueLabel { Value = 4, Label = "Disqualified" },
                        new CExportSymbol.SValueLabel { Value = 5, Label = "Qualified / Complete" },
                    };
                    break;
                case SysJavaScript:
                    results = new List<CExportSymbol.SValueLabel>
                    {
                        new CExportSymbol.SValueLabel { Value = 0, Label = "Off" },
                        new CExportSymbol.SValueLabel { Value = 1, Label = "On" },
                    };
                    break;
                case "sys_ShowPrev":
                    results = new List<CExportSymbol.SValueLabel>
                    {
                        new CExportSymbol.SValueLabel { Value = 0, Label = "No" },
                        new CExportSymbol.SValueLabel { Value = 1, Label = "Yes" },
                    };
                    break;
                // The codes and descriptions must match the sys_DataSource verifier and
                // ValueLabels in LoadUploadSymbols.
                case "sys_DataSource":
                    results = new List<CExportSymbol.SValueLabel>
                    {
                        new CExportSymbol.SValueLabel { Value = 1, Label = EDataSource.Enum.WEB.ToDescription() },
                        new CExportSymbol.SValueLabel { Value = 2, Label = EDataSource.Enum.CAPI.ToDescription() },
                        new CExportSymbol.SValueLabel { Value = 3, Label = EDataSource.Enum.PAPER_AND_PENCIL.ToDescription() },
                        new CExportSymbol.SValueLabel { Value = 4, Label = EDataSource.Enum.LOCAL_TEST.ToDescription() },
                        new CExportSymbol.SValueLabel { Value = 5, Label = EDataSource.Enum.ADMIN_MODULE_TEST_MODE.ToDescription() },
                        new CExportSymbol.SValueLabel { Value = 6, Label = EDataSource.Enum.DATA_GENERATOR.ToDescription() }
                    };
                    break;
            }

            return results;
        }

        /// <summary>
        /// Builds the export symbol for a system field by its internal name. Prefixed names like
        /// sys_pagetime_3 are matched by prefix in the default branch. An unmatched name returns a
        /// symbol with no name, type or data tag rather than null.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
        {
            // The symbol is created before the switch, so every path returns a non-null object,
            // even for a name nothing recognizes.
            CExportSymbol export = new CExportSymbol();
            switch (strExportName)
            {
                // sys_SequentialRespNum appears only here and in TryConvertFriendlySymbol. Its
                // fixed width of 7 equals SequentialRespNumWidth.
                case "sys_SequentialRespNum":
                    export.Name = "sys_SequentialRespNum";
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "Sequential Respondent Number";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 7;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case "sys_StartTime":
                    export.Name = "sys_StartTime";
                    export.ExportType = EExportType.Enum.DATE_TIME;
                    export.VariableLabel = "Start Time";
                    // Date/time width is set for every job, not only fixed-width ones.
                    export.Width = DateTimeWidth;
                    export.DataTags.Add(export.Name);
                    break;
                case "sys_EndTime":
                    export.Name = "sys_EndTime";
                    export.ExportType = EExportType.Enum.DATE_TIME;
                    export.VariableLabel = "End Time";
                    export.Width = DateTimeWidth;
                    export.DataTags.Add(export.Name);
                    break;
                case SysElapsedTime:
                    export.Name = SysElapsedTime;
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "Elapsed Time (seconds)";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 8;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                // The width 9 and the data tag match the upload-side sys_RespNum delegate, so both
                // paths export the same column.
                case SysRespNum:
                    export.Name = SysRespNum;
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "Internal Respondent Number";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 9;
                    }
                    export.DataTags.Add(SysRespNum);
                    break;
                case "sys_RespStatus":
                    export.Name = "sys_RespStatus";
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "Respondent Status";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 1;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case "sys_DispositionCode":
                    export.Name = "sys_DispositionCode";
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "Disposition Code";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 3;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case "sys_LastQuestion":
                    export.Name = "sys_LastQuestion";
                    export.ExportType = EExportType.Enum.STRING;
                    export.VariableLabel = "Last Question";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 24;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                // This field and the sys_Original fields below have no upload symbol in this
                // class; they are only built here for export.
                case "sys_AlphaRespNum":
                    // The name is copied from the argument, which is equal to the case label here.
                    export.Name = strExportName;
                    export.ExportType = EExportType.Enum.STRING;
                    export.VariableLabel = "Alpha numeric respondent number";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 4;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case SysUserAgent:
                    export.Name = SysUserAgent;
                    export.ExportType = EExportType.Enum.STRING;
                    export.VariableLabel = "User Agent";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 250;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case SysBrowser:
                    export.Name = SysBrowser;
                    export.ExportType = EExportType.Enum.STRING;
                    export.VariableLabel = "Browser";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 250;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case SysOperatingSystem:
                    export.Name = SysOperatingSystem;
                    export.ExportType = EExportType.Enum.STRING;
                    export.VariableLabel = "Operating System";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 250;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case SysIPAddress:
                    export.Name = SysIPAddress;
                    export.ExportType = EExportType.Enum.STRING;
                    export.VariableLabel = "IP Address";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 250;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case SysJavaScript:
                    export.Name = SysJavaScript;
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "JavaScript";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 1;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                // The three sys_Original cases set their widths differently: 9 for the number and
                // 256 for the file name, both only for fixed widths. The signature gets 64 for
                // every job.
                case "sys_OriginalRespondentNumber":
                    export.Name = "sys_OriginalRespondentNumber";
                    export.ExportType = EExportType.Enum.NUMERIC;
                    export.VariableLabel = "Original Respondent Number";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 9;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case "sys_OriginalFile":
                    export.Name = "sys_OriginalFile";
                    export.ExportType = EExportType.Enum.STRING;
                    export.VariableLabel = "Original Respondent Data File";
                    if (oExportType.FixedWidths)
                    {
                        export.Width = 256;
                    }
                    export.DataTags.Add(export.Name);
                    break;
                case "sys_OriginalRespondentSignature":
                    export.Name = "sys_OriginalRespondentSignature";
                    export.ExportType = EExportType.Enum.STRING;
                    export.VariableLabel = "Original Respondent Data Hash";
                    // A width of 64 is set even when the job does not use fixed widths.
                    export.Width = 64;
                    export.DataTags.Add(export.Name);
                    break;
                default:
                    // Prefix checks run in order; none of the four prefixes is a prefix of
                    // another, so the order does not change the result.
                    if (strExportName.StartsWith(SysPageTime))
                    {
                        // A second new symbol replaces the empty one made before the switch, so
                        // every prefixed branch starts from a fresh instance.
                        export = new CExportSymbol();
                        export.Name = strExportName;
                        export.ExportType = EExportType.Enum.NUMERIC;
                        export.VariableLabel = "Page Time (milliseconds)";
                        if (oExportType.FixedWidths)
                        {
                            // For fixed widths this gives 20, matching LoadPageTimeSymbols.
                            export.Width = DateTimeWidth;
                        }
                        export.DataTags.Add(export.Name);
                    }
                    else if (strExportName.StartsWith(SysRandBlocks))
                    {
                        export = new CExportSymbol();
                        export.Name = strExportName;
                        export.ExportType = EExportType.Enum.STRING;
                        export.VariableLabel = "Randomized Blocks";
                        if (oExportType.FixedWidths)
                        {
                            // This width of 999 differs from the upload-side width computed from
                            // page digits and block count, so the two paths give different widths
                            // for the same field.
                            export.Width = 999;
                        }
                        export.DataTags.Add(export.Name);
                    }
                    else if (strExportName.StartsWith(SysRandPage))
                    {
                        export = new CExportSymbol();
                        export.Name = strExportName;
                        export.ExportType = EExportType.Enum.STRING;
                        export.VariableLabel = "Randomized Pages";
                        if (oExportType.FixedWidths)
                        {
                            // The width is computed from the study's randomized pages at the time
                            // of the call, so the result follows the study's current state.
                            CQuestionManager oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                            CTupleArray oPagesList = oQuestionManager.RandomSequenceArrayToPageNums(oQuestionManager.RandomPages, false);
                            // The same five-per-group width as the upload path, recomputed from
                            // the current study's randomized pages.
                            string strBlanks = new string(' ', oPagesList.Count * 5);
                            export.Width = strBlanks.Length; //all pages we can fit on line in widest value
                        }
                        export.DataTags.Add(export.Name);
                    }
                    else if (strExportName.StartsWith(SysRandQuestion))
                    {
                        export = new CExportSymbol();
                        export.Name = strExportName;
                        export.ExportType = EExportType.Enum.STRING;
                        export.VariableLabel = "Randomized Questions";
                        if (oExportType.FixedWidths)
                        {
                            // Width 250 matches the upload-side randomized-question delegate.
                            export.Width = 250;
                        }
                        export.DataTags.Add(export.Name);
                    }
                    break;
            }

            // For a name that matches no case and no prefix, the returned symbol has no data tag,
            // so callers cannot tell a miss from a hit by null.
            return export;
        }

        /// <summary>
        /// No state is written; the class holds only constants, so a deserialized instance behaves
        /// the same as a new one.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// There is no state to set up, so every instance behaves the same as any other.
        /// </summary>
        public CSystemExportSymbolManager()
        {
        }

        /// <summary>
        /// Needed by ISerializable for deserialization; there is no stored state to restore.
        /// </summary>
        public CSystemExportSymbolManager(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }
    }
}
