/*
 * Keeps the study's merged field definitions (a CDataDefArray) with their print settings, and
 * exposes them to export, symbol listing, printing and the print-option tree view, mostly by
 * delegating to DataDefs. It is saved and loaded as a versioned block in the study file, and is
 * also serialized through ISerializable under three named keys. Loading registers every merged
 * field name with the CNameManager listener, so that manager has to be registered with the global
 * event manager first. As an event listener it acts on no messages; Register and Unregister only
 * maintain its listener id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CMergedFieldManager : StorableModel<CMergedFieldManager>, IEventListener, IManageExportSymbols, IPrintStudy, IDataOwner, ISerializable
    {
        private const int CurrentVersion = 1;

        /// <summary>
        /// The event manager assigns this id through Register's ref argument; it is 0 until then
        /// and is passed back by ref on Unregister.
        /// </summary>
        private int m_lEventListenerId;

        public CMergedFieldManager()
        {
            this.m_lEventListenerId = 0;
            this.MergedFieldPS = new CPrintSettings();
            this.DataDefs = new CDataDefArray();
        }

        /// <summary>
        /// Deserialization constructor; its key names must match those written in GetObjectData.
        /// </summary>
        public CMergedFieldManager(SerializationInfo info, StreamingContext context)
        {
            this.m_lEventListenerId = info.GetInt32("m_lEventListenerId");
            this.MergedFieldPS = (CPrintSettings)info.GetValue("MergedFieldPS", typeof(CPrintSettings));
            this.DataDefs = (CDataDefArray)info.GetValue("DataDefs", typeof(CDataDefArray));
        }

        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.MERGED_VARIABLE; }
        }

        public CPrintSettings MergedFieldPS { get; set; }
        public CDataDefArray DataDefs { get; set; }

        public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
        }

        /// <summary>
        /// The listener id is not copied, so the clone starts at 0 and is unregistered; the print
        /// settings and definitions that the constructor created are replaced by clones of this
        /// instance's.
        /// </summary>
        public override CMergedFieldManager Clone()
        {
            return new CMergedFieldManager()
            {
                MergedFieldPS = this.MergedFieldPS.Clone(),
                DataDefs = this.DataDefs.Clone()
            };
        }

        /// <summary>
        /// Both this method and GetFriendlyItems append the same names from DataDefs; the list is
        /// added to, not cleared.
        /// </summary>
        public void GetAllSymbolNames(List<string> oItems)
        {
            oItems.AddRange(this.DataDefs.GetNames());
        }

        public void GetFriendlyItems(List<string> oItems)
        {
            oItems.AddRange(this.DataDefs.GetNames());
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_lEventListenerId", this.m_lEventListenerId);
            info.AddValue("MergedFieldPS", this.MergedFieldPS);
            info.AddValue("DataDefs", this.DataDefs);
        }

        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            return this.DataDefs.GetQstObject(oSymbolTables);
        }

        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return this.DataDefs.GetValueLabels(strExportName);
        }

        public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
        {
            return this.DataDefs.GetExportSymbol(strExportName, oProfile, oRecodeMap);
        }

        /// <summary>
        /// Only the TEXT print method gets a node, and SetTreeViewNodes consumes one node under the
        /// same condition, so the two must agree on which methods add one.
        /// </summary>
        public void GetTreeViewNodes(System.Collections.ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                CCheckTreeViewNode oNode = this.MergedFieldPS.GetCheckTreeViewNode();
                oNode.Name = "Merged Fields";
                colTreeViewNodes.Add(oNode);
            }

        }

        public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {
        }

        public void Register()
        {
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref this.m_lEventListenerId);
        }

        /// <summary>
        /// Nothing is written unless the print settings are checked or bForce is set; each
        /// definition prints its name and type, plus a Comment line only when the comment is not
        /// empty.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
        {
            if (this.MergedFieldPS.Checked == false && !bForce)
            {
                return;
            }
            oFile.Header1("Merged Fields");
            foreach (CDataDef oDataDef in this.DataDefs)
            {
                oFile.Label1(oDataDef.Name);
                oFile.Label2("Type");
                oFile.WriteLine(oDataDef.DataType.ToDescription());
                if (oDataDef.Comment != "")
                {
                    oFile.Label2("Comment");
                    oFile.WriteLine(oDataDef.Comment);
                }
            }
        }

        public void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            this.DataDefs.LoadUploadSymbols(oSymbolTable, oCallback, enumType);
        }

        public override void Load(CStudyFile oStudyFile)
        {
            // Only CurrentVersion (1) is accepted; any other value throws with the stream line
            // before a conversion prompt can be reached.
            int lVersionID = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oLoad;
            bool bAskConvert = true;

            if (lVersionID == CurrentVersion)
            {
                oLoad = ReadStudyFileCurrentVersion;
                bAskConvert = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (bAskConvert && (oStudyFile.ShouldConvert() == false))
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            oLoad(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // DataDefs is written before the print settings, which matches the read order in
            // ReadStudyFileCurrentVersion.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            this.DataDefs.Save(oStudyFile);
            MergedFieldPS.Save(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            string strError = "";

            this.DataDefs.Load(oStudyFile);
            MergedFieldPS.Load(oStudyFile);

            // Each loaded name is added with AddNameNoVerify, which only checks that the name is
            // not already held, ignoring case. A name already used by a question, list or another
            // merged field therefore stops the load, and any names added before it stay in the
            // name manager.
            CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            foreach (IDataDef oDataDef in this.DataDefs)
            {
                if (!oNameManager.AddNameNoVerify(oDataDef.Name, ENameType.Enum.MERGED_FIELD, ref strError))
                {
                    throw new Exception("The merged field name '" + oDataDef.Name + "' is invalid for the following reason: \n\n" + strError);
                }
            }
        }

        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref this.m_lEventListenerId);
        }

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
        }

        public bool SetTreeViewNodes(System.Collections.ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bChanged = false;
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                // Index 0 is taken as this object's node and removed, so the caller's list shrinks
                // by one; the method returns true only when SetCheckTreeViewNode reports a change.
                CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);
                if (this.MergedFieldPS.SetCheckTreeViewNode(oNode))
                {
                    bChanged = true;
                }
            }
            return bChanged;
        }
    }
}
