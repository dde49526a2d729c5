/*
 * Base for free-format variables, holding the variable name and its owning question. Subclasses do
 * the XML, symbol-table, study-file, print and export work. SetElement restores state from XML
 * only when both the element name and version match. It sets Name first and then hands the same
 * element to SetElementHandler for subclass fields. The virtual members default to doing nothing,
 * returning null value labels, or accepting any value in Verify.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
   public abstract class CFFVar : ITranslatable, IDataOwner, IFreeFormatVariable, IClipboardXml
   {
       public const string ClipboardXmlElementName = "";
       protected const int m_lCurrentVersion = 1;
       /// <summary>
       /// SetElement compares the XML "version" attribute against this string.
       /// </summary>
       protected const string m_strClipboardXmlCurrentVersion = "1";
       
       public abstract EFreeFormatVariableType.Enum VariableType { get; }
       protected abstract String QstType { get;  }

       #region I_CopyAndSerialize Members

       public abstract XElement GetElement();
       
       //Only sets fields that are used to store information.  Does not set fields that are derived from other fields.
       public void SetElement(XElement xml)
       {
           // On a mismatch of either name or version, nothing is changed and no error is raised.
           // If the "version" attribute is absent, Attribute returns null and reading Value throws
           // NullReferenceException.
           if (xml.Name == ElementName && xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion)
           {
               
               this.Name = XElementHelper.Text(xml.Element("name"));
               // Name is assigned before the handler runs, so subclass handlers can already use
               // it.
               SetElementHandler(xml);
           }
       }
       public abstract string ElementName { get; }
       protected abstract void SetElementHandler(XElement xml);
       
       #endregion

       /**** Abstract methods ****/
       
       public abstract void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder);

       //is a list instead of a dictionary because multiple symbols and questions may have the same name.
       public abstract void LoadUploadSymbols(List<CUploadSymbol> oSymbolTable, IReportProgress oCallback, string strLoopSuffix="");
       
       public abstract void Load(CStudyFile oStudyFile);

       public abstract void Save(CStudyFile oStudyFile);


       protected abstract void ReadStudyFileCurrentVersion(CStudyFile oStudyFile);

       public abstract void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce);

       public abstract IFreeFormatVariable Clone();

       /// <summary>
       /// This must be set before GetVariableLabel runs, because that method reads the header texts
       /// from it.
       /// </summary>
       public CFreeFormatQuestion FreeFormatQuestion { get; set; }

       public string Name { get; set; }

       public abstract EDataCategory.Enum Category { get; }

       public abstract CExportSymbol GetExportSymbol(String strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap);

       /// <summary>
       /// The default adds only this variable's Name, and duplicates are not checked.
       /// </summary>
       public virtual void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
       {
           lstNames.Add(Name);
       }

       public virtual void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
       {
       }
       
       public virtual IQstItem GetQstObject(CSymbolTables oSymbolTables)
       {
           CQstItemFactory oFactory = new CQstItemFactory();
           // The subclass's QstType tags the object, and this base version adds only a "name"
           // item.
           CQstObject oResult = new CQstObject() { QstType = QstType };
           oResult.AddItem("name", oFactory.GetNewString(Name));
           return oResult;
       }


       protected string GetVariableLabel(ICreateExportSymbols oJob, string strExportName)
       {
           // For example, Name "Age" with both HEADER1 and HEADER2 flags and headers "How old" and
           // "are you?" gives "Age - How old are you? " with a trailing space. With neither flag
           // set, the caption is just "Age - ".
           string strCaption = Name + " - ";
           if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
           {
               strCaption += FreeFormatQuestion.Header1Text.Text + " ";
           }
           if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
           {
               strCaption += FreeFormatQuestion.Header2Text.Text + " ";
           }
           if (oJob.StripHtmlFromLabels)
           {
               // Stripping runs on the whole caption, including the name prefix.
               strCaption = GlobalMethods.StripHtml(strCaption);
           }
           return strCaption;
       }

       public virtual void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
       {}

       public virtual void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
       {}
       public virtual void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
       { }


       public virtual List<CExportSymbol.SValueLabel> GetValueLabels (string strExportName)
       {
           // A null result means the variable has no value labels, so callers must allow for null.
           return null;
       }


       /// <summary>
       /// Verifies that a value is correct for the Free Format Variable
       /// </summary>
       /// 
       /// <param name="strName"> The Name of the variable to be verified </param>
       /// <param name="oValue"> Will contain either an Int, Decimal (Double), or Boolean value </param>
       /// <returns> On Success, returns true </returns>
       public virtual bool Verify<K> (string strName, K oValue)
       {
           // The base accepts every value, and subclasses override this to add real checks.
           return true;
       }
   }
}
