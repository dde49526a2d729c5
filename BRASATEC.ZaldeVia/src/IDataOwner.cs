using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Base interface for CExerciseOwner and CQuestionOwner.
    /// </summary>
    public interface IDataOwner : ISerializable
    {
        /// <summary>
        /// Gets the category of the data these objects belong to.
        /// </summary>
        EDataCategory.Enum Category
        {
            // Category is read-only on the interface, so an owner's data category is fixed by the
            // implementing class rather than assigned by callers.
            get;
        }

        /// <summary>
        /// Gets value labels from data owner in datafile.
        /// </summary>
        /// <param name="strExportName">The export names.</param>
        /// <returns>list of value label structs</returns>
        List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName);

        /// <summary>
        /// Creates an export symbol from a symbol name.
        /// </summary>
        /// <param name="strSymbolName">The symbol name</param>
        /// <param name="oExportType">A callback object for settings</param>
        /// <param name="oRecodeMap">Used for loop collapse recodes</param>
        /// <returns>The created symbol</returns>
        CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap);
    }
}
