/*
 * A shared base for free-format variables, serialized to the clipboard, the study file and
 * language files. It keeps the variable's name and owning question and holds helpers that
 * subclasses call when they build export symbols and labels. Clipboard loading reads the name here
 * and then hands the same element to the subclass's SetElementHandler. Most behaviour is abstract
 * or an empty virtual that subclasses override.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using BRASATEC.ZaldeVia;

#endregion

namespace BRASATEC.ZaldeVia
{
  [Serializable]
  public abstract class CFFVar<T> : DataClipboardModel<T>, ITranslatable, IDataOwner, ISerializable, IFreeFormatVariable, IClipboardXml
    where T : IFreeFormatVariable
  {
    #region Public Constants

	  public const string ClipboardXmlElementName = "";
    
    #endregion

    #region Protected Constants

    protected const int CurrentVersion = 1;
    /// <summary>
    /// Version string that SetElement checks against the clipboard element's "version" attribute.
    /// </summary>
    protected const string ClipboardXmlCurrentVersion = "1";

    #endregion

    #region Public Properties

    public abstract EFreeFormatVariableType.Enum VariableType { get; }
    public CFreeFormatQuestion FreeFormatQuestion { get; set; }
    public string Name { get; set; }

    #endregion

    #region Protected Properties

    protected abstract string QstType { get; }

    #endregion

    public override void SetElement(XElement xml)
    {
      // Elements whose name or version does not match are ignored, and the object keeps its
      // current values.
      if (xml.Name == ElementName && xml.Attribute("version").Value == CFFVar<T>.ClipboardXmlCurrentVersion)
      {
        Name = XElementHelper.Text(xml.Element("name"));
        // Name is set before the subclass handler runs, so the handler can already see it.
        SetElementHandler(xml);
      }
    }

    protected abstract void SetElementHandler(XElement xml);

    public abstract void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder);

    /// <summary>
    /// The base adds only this variable's own name to the caller's list; overrides can add more
    /// names.
    /// </summary>
    public virtual void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
    {
      lstNames.Add(this.Name);
    }

    public abstract void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "");
    protected abstract void ReadStudyFileCurrentVersion(CStudyFile oStudyFile);
    public abstract void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce);

    /// <summary>
    /// The explicit interface method returns the result of the class's own Clone, cast to the
    /// interface type.
    /// </summary>
    IFreeFormatVariable IFreeFormatVariable.Clone()
    {
      return (IFreeFormatVariable)this.Clone();
    }

    public abstract void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy);
    public virtual void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy) { }

    /// <summary>
    /// The base object carries a type taken from the subclass's QstType and one "name" item;
    /// overrides can call this and then add items.
    /// </summary>
    public virtual IQstItem GetQstObject(CSymbolTables oSymbolTables)
    {
      CQstItemFactory oFactory = new CQstItemFactory();
      CQstObject oQstObject = new CQstObject();
      oQstObject.QstType = QstType;
      oQstObject.AddItem("name", oFactory.GetNewString(this.Name));
      return oQstObject;
    }

    public abstract EDataCategory.Enum Category { get; }

    public abstract CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap);

    /// <summary>
    /// Builds "Name - " and then adds the header texts the job asks for. For example, Name "Q1"
    /// with only HEADER1 set and header text "Age" gives "Q1 - Age ", including the trailing space.
    /// </summary>
    protected string GetVariableLabel(ICreateExportSymbols oJob, CFreeFormatQuestion parent)
    {
      // add variable label
      string strLabel = this.Name + " - ";

      if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
      {
        strLabel += parent.Header1Text.Text + " ";
      }
      if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
      {
        strLabel += parent.Header2Text.Text + " ";
      }
      // HTML is stripped after the header texts are joined, so markup inside them is removed as
      // well.
      if (oJob.StripHtmlFromLabels)
      {
        strLabel = GlobalMethods.StripHtml(strLabel);
      }
      return strLabel;
    }

    public virtual void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults) { }

    public virtual void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix) { }

    public virtual void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix) { }

    /// <summary>
    /// For NUMERIC, fixed widths give a width of 25 and 15 decimal places. INTEGER gets width 9 and
    /// TEXT gets width 999. Any other data type leaves the symbol unchanged.
    /// </summary>
    protected void SetExportSymbolDataSettings(CExportSymbol oSymbol, bool bFixedWidths, EDataType.Enum enumDataType)
    {
      switch (enumDataType)
      {
        case EDataType.Enum.NUMERIC:
          oSymbol.ExportType = EExportType.Enum.NUMERIC;
          oSymbol.NumDecimalPlaces = 15;
          if (bFixedWidths)
          {
            oSymbol.Width = 25;
          }
          break;
        case EDataType.Enum.INTEGER:
          oSymbol.ExportType = EExportType.Enum.NUMERIC;
          if (bFixedWidths)
          {
            oSymbol.Width = 9;
          }
          break;
        case EDataType.Enum.TEXT:
          oSymbol.ExportType = EExportType.Enum.STRING;
          if (bFixedWidths)
          {
            oSymbol.Width = 999;
          }
          break;
      }
    }

    /// <summary>
    /// Null here means the variable has no value labels.
    /// </summary>
    public virtual List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
    {
      return null;
    }

    /// <summary>
    /// The base accepts every value; subclasses may override this to reject some.
    /// </summary>
    public virtual bool Verify<TK>(string strName, TK oValue)
    {
      return true;
    }
  }
}
