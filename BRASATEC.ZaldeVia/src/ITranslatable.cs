using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Something whose texts can be written to and read from a language file.
    /// </summary>
    public interface ITranslatable
    {
        /// <summary>Loads translations from a language file.</summary>
        void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix);

        /// <summary>Saves texts to a language file.</summary>
        void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix);
    }
}
