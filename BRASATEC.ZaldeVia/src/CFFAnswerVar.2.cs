/*
 * Gives free-format variables an error text, read from the "errorText" XML child during SetElement
 * and moved to and from a language file. The key is scoped per variable, so a prefix "Q1_" and
 * Name "Age" give the key "Q1_Age_ErrorText".
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    public abstract class CFFAnswerVar : CFFVar
    {
        public string ErrorText { get; set; }
        protected override void SetElementHandler(XElement xml)
        {
            ErrorText = XElementHelper.Text(xml.Element("errorText"));
        }

         public override void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            strPrefix += Name + "_";
            strHrPrefix += "Free Format Variable '" + Name + "' - ";

            // The current ErrorText and a readable label are passed in, and ErrorText is replaced
            // with whatever ImportLanguage returns.
            ErrorText = GlobalMethods.ImportLanguage(strPrefix + "ErrorText", ErrorText, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
        }
        public override void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            strPrefix += Name + "_";
            oLangFile.AddTransUnit(strPrefix + "ErrorText", ErrorText);
        }
    }
}
