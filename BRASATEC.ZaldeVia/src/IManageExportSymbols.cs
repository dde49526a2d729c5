using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Functionality to manage export symbols for questions and exercises.
    /// </summary>
    public interface IManageExportSymbols
    {
        /// <summary>Gets the exportable items' friendly names.</summary>
        /// <param name="oItems">A place to put the export symbol's friendly names</param>
        void GetFriendlyItems(List<string> oItems);

        /// <summary>Adds upload symbols to a symbol table.</summary>
        /// <param name="oSymbolTable">The symbol table</param>
        /// <param name="oCallback">A reference to a callback object</param>
        /// <param name="enumType">A value of the ESymbolUse enumerator indicating how the symbols are used</param>
        void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType);

        /// <summary>Gets all symbol names.</summary>
        /// <param name="oNames">A collection to insert all symbol names</param>
        void GetAllSymbolNames(List<string> oNames);
    }
}
