/*
 * Owns the study's pass-in field definitions (DataDefs) and the print settings for that section.
 * It exposes them for symbol naming, upload and export symbols, value labels, print-tree
 * selection, text printing and item generation, mostly by delegating to DataDefs. Study files hold
 * a version line followed by DataDefs and then the print settings, in that order. Loading also
 * registers every field name with the CNameManager listener taken from the global event manager
 * and fails on the first rejected name. Register and Unregister attach this object to that event
 * manager through a stored listener id; the event callbacks themselves do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
using BRASATEC;
using BRASATEC.Forms;

namespace BRASATEC.ZaldeVia
{
  [Serializable]
  public class CPassInFieldManager : StorableModel<CPassInFieldManager>, IEventListener, IManageExportSymbols, IPrintStudy, IDataOwner, ISerializable
  {
    #region Constructors

    private const Int32 CurrentVersion = 1;

    /// <summary>
    /// Filled in by RegisterAsListener through ref and handed back on unregister. It starts at 0
    /// and is carried through .NET serialization.
    /// </summary>
    private int m_lEventListenerId;

    public CPassInFieldManager()
    {
      m_lEventListenerId = 0;
      PassInFieldPS = new CPrintSettings();
      DataDefs = new CDataDefArray();
    }

    /// <summary>
    /// Constructor for deserializing a version of this object.
    /// </summary>
    public CPassInFieldManager(SerializationInfo info, StreamingContext context)
    {
      m_lEventListenerId = info.GetInt32("m_lEventListenerId");
      PassInFieldPS = (CPrintSettings)info.GetValue("PassInFieldPS", typeof(CPrintSettings));
      DataDefs = (CDataDefArray)info.GetValue("DataDefs", typeof(CDataDefArray));
    }
    #endregion

    #region Instance Methods

    public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
    {
 
    }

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

    public void GetFriendlyItems(List<string> oItems)
    {
      oItems.AddRange(DataDefs.GetNames());
    }

    /// <summary>
    /// Symbols go into a temporary list first, so only the pass-in symbols get IsGeneratable set
    /// and entries already in oSymbolTable are left untouched.
    /// </summary>
    public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
    {
      List<CUploadSymbol> oPassInFieldUploadSymbols = new List<CUploadSymbol>();

      DataDefs.LoadUploadSymbols(oPassInFieldUploadSymbols, oCallback, enumType);

      foreach (CUploadSymbol oPassInFieldUploadSymbol in oPassInFieldUploadSymbols)
      {
        oPassInFieldUploadSymbol.IsGeneratable = true;
        oSymbolTable.Add(oPassInFieldUploadSymbol);
      }
    }

    public void GetAllSymbolNames(List<string> oItems)
    {
      oItems.AddRange(DataDefs.GetNames());
    }

    /// <summary>
    /// This adds one node, only for the TEXT method. SetTreeViewNodes later consumes exactly that
    /// node from the front of the list, so both must see the owners in the same order.
    /// </summary>
    public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
    {
      if (enumMethod == EPrintMethod.Enum.TEXT)
      {
        CCheckTreeViewNode oCheckTreeViewNode = this.PassInFieldPS.GetCheckTreeViewNode();

        oCheckTreeViewNode.Name = "Pass-In Fields";
        colTreeViewNodes.Add(oCheckTreeViewNode);
      }
    }

    public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, Boolean bForce)
    {
      // The section is skipped when its print setting is unchecked, unless bForce overrides it.
      if (!PassInFieldPS.Checked && !bForce)
      {
        return;
      }

      oFile.Header1("Pass-In Fields");

      foreach (CDataDef oDataDef in DataDefs)
      {
        oFile.Label1(oDataDef.Name);
        oFile.Label2("Type");
        oFile.WriteLine(oDataDef.DataType.ToDescription());

        // Comments are printed only when non-empty, so fields without one get just their name and
        // type.
        if (oDataDef.Comment != "")
        {
          oFile.Label2("Comment");
          oFile.WriteLine(oDataDef.Comment);
        }
      }
    }

    public Boolean SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
    {
      Boolean bModified = false;

      if (enumMethod == EPrintMethod.Enum.TEXT)
      {
        // The list is treated as a queue: the first node belongs to this owner and is removed so
        // the next owner finds its own node at index 0. An empty list makes the indexer throw
        // ArgumentOutOfRangeException.
        CCheckTreeViewNode oCheckTreeViewNode = (CCheckTreeViewNode)colTreeViewNodes[0];
        colTreeViewNodes.RemoveAt(0);

        if (PassInFieldPS.SetCheckTreeViewNode(oCheckTreeViewNode))
        {
          bModified = true;
        }
      }

      return bModified;
    }

    public IQstItem GetQstObject(CSymbolTables oSymbolTables)
    {
      return DataDefs.GetQstObject(oSymbolTables);
    }

    public override void Load(CStudyFile oStudyFile)
    {
      Int32 nVersion = oStudyFile.Stream.ReadLineInt32();

      switch (nVersion)
      {
        case 1:
          this.ReadStudyFileCurrentVersion(oStudyFile);
          break;

        default:
          throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
      }
    }

    public override void Save(CStudyFile oStudyFile)
    {
      // The literal "1" must stay in step with the case 1 branch in Load, which reads it back as
      // an integer.
      oStudyFile.Stream.WriteLine("1");
      
      this.DataDefs.Save(oStudyFile);
      this.PassInFieldPS.Save(oStudyFile);
    }

    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
      String strError = "";

      // The read order must match Save: DataDefs first, then the print settings.
      this.DataDefs.Load(oStudyFile);
      this.PassInFieldPS.Load(oStudyFile);

      CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

      foreach (IDataDef iDataDef in this.DataDefs)
      {
        // Names are added without verification. The first rejected name aborts the load with the
        // reason in the message, and names added before it stay registered.
        if (!oNameManager.AddNameNoVerify(iDataDef.Name, ENameType.Enum.PASS_IN_FIELD, ref strError))
        {
          throw new Exception("The pass-in name '" + iDataDef.Name + "' is invalid for the following reason: \n\n" + strError);
        }
      }
    }

    public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables,
        CVerifyResultCollection oResults)
    {

    }
    #endregion

    #region Instance Properties

    public CPrintSettings PassInFieldPS { get; set; }

    public CDataDefArray DataDefs { get; set; }

    #endregion

    #region IClone<CPassInFieldManager> Members

    /// <summary>
    /// Both members are cloned rather than shared. The listener id is not copied, so the clone
    /// starts at 0 and is unregistered until Register is called.
    /// </summary>
    public override CPassInFieldManager Clone()
    {
      CPassInFieldManager oPassInFieldManager = new CPassInFieldManager();

      oPassInFieldManager.PassInFieldPS = PassInFieldPS.Clone();
      oPassInFieldManager.DataDefs = DataDefs.Clone();

      return oPassInFieldManager;
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    ///Serializes a version of this object.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      //Add a parameter for each field you want to serialize.
      info.AddValue("m_lEventListenerId", m_lEventListenerId);
      info.AddValue("PassInFieldPS", PassInFieldPS);
      info.AddValue("DataDefs", this.DataDefs);
    }

    #endregion

    #region IDataOwner Members

    public EDataCategory.Enum Category
    {
      get { return EDataCategory.Enum.PASS_IN_FIELD; }
    }

    public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
    {
      return this.DataDefs.GetValueLabels(strExportName);
    }

    public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
    {
      return this.DataDefs.GetExportSymbol(strExportName, oProfile, oRecodeMap);
    }

    #endregion
  }
}
