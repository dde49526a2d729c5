#region Using

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BRASATEC.ZaldeVia;

#endregion

namespace BRASATEC.ZaldeVia
{
  /// <summary>
  /// Base for free-format variables that carry an error text, which is read from clipboard XML and
  /// round-tripped through language files.
  /// </summary>
  [Serializable]
  public abstract class CFFAnswerVar<T> : CFFVar<T>
    where T : IFreeFormatVariable
  {
		#region Public Properties

    public string ErrorText { get; set; }

    #endregion

    protected override void SetElementHandler(XElement xml)
    {
      ErrorText = XElementHelper.Text(xml.Element("errorText"));
    }

    public override void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
    {
      // add this variable name to the prefix for all ids
      strPrefix = strPrefix + this.Name + "_";
      strHrPrefix = strHrPrefix + "Free Format Variable '" + this.Name + "' - ";

      // import the error text
      this.ErrorText = GlobalMethods.ImportLanguage(strPrefix + "ErrorText", this.ErrorText, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
    }

    public override void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
    {
      // add the free format name to all the ids
      strPrefix = strPrefix + this.Name + "_";

      // export the error text
      oLangFile.AddTransUnit(strPrefix + "ErrorText", this.ErrorText);
    }
  }
}
