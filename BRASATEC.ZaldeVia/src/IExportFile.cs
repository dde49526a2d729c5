using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using System.Security.Cryptography;
using BRASATEC.Data.HB;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides functionality to export data to a file in a particular format.
    /// </summary>
    public interface IExportFile
    {
        /// <summary>Gets whether open ends were truncated.</summary>
        bool OpenEndsWereTruncated { get; }

        /// <summary>Gets whether value labels were noted.</summary>
        bool UsesValueLabels { get; }

        /// <summary>Gets whether the format needs variable width information.</summary>
        bool WantsWidth { get; }

        /// <summary>Gets the file name of the data file.</summary>
        string FileName { get; }

        /// <summary>Finalize adds data that IExportFile didn't know about up-front.</summary>
        /// <param name="callback">A callback object</param>
        void Finalize(IReportProgress callback);

        /// <summary>Closes a data file.</summary>
        void CloseFile();

        /// <summary>Opens a data file.</summary>
        /// <param name="strFileName">The file name/path</param>
        void OpenFile(string strFileName);

        /// <summary>Writes a line of data to a data file.</summary>
        /// <param name="oExportSymbolTable">The export symbol table that basically contains the line to write</param>
        void WriteRecord(System.Collections.Generic.IList<CExportSymbol> oExportSymbolTable);

        /// <summary>Prepares for export.</summary>
        /// <param name="oExportSymbolTable">The export symbol table</param>
        /// <param name="oCallback">A reference to a callbacek object</param>
        void PrepForExport(System.Collections.Generic.IList<CExportSymbol> oExportSymbolTable, IReportProgress oCallback);
    }
}
