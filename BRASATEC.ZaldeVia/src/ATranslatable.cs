/*
 * Abstract base that fulfils ITranslatable with members that do nothing, so loading from or saving
 * to a language file leaves every argument untouched.
 */
namespace BRASATEC.ZaldeVia
{
  using System.Collections;
  using System.Collections.Generic;

  using IDictionary = System.Collections.IDictionary;

  abstract class ATranslatable : ITranslatable
  {
    #region ITranslatable members

    public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
    {
    }

    public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
    {
    }

    #endregion
  }
}
