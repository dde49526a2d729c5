/*
 * Writes loop export data as a CSV file ending in "_alloneline.csv": one header line of symbol
 * names, then one line per record. Each symbol keeps its table position as its column.
 */
using System.Collections.Generic;

using System.Linq;
using System.Diagnostics.Contracts;

namespace BRASATEC.ZaldeVia
{
	public class CLoopExportAllOneLine : CLoopExporter
	{
		protected override string FileExt
		{
			get { return "_alloneline.csv"; }
		}

		protected override void WriteLoopHeader(IList<CExportSymbol> oSymbolTable, IReportProgress oCallback)
		{
			Contract.Requires(oSymbolTable != null);

			oCallback.SendMessage("Writing Loop All One Line Header");

			//
			// Write the first line: variable names.
			//
			m_oWriter.WriteLine(string.Join(",", oSymbolTable.Select(s => GlobalMethods.FormatCsvString(s.Name))));
		}

		/// <summary>
		/// Fields come in the same order as the header names, so columns line up. Missing values
		/// become empty fields.
		/// </summary>
		protected override void WriteLoopRecord(IList<CExportSymbol> oSymbolTable)
		{
			Contract.Requires(oSymbolTable != null);
			Contract.Requires(oSymbolTable.Count > 0);
			Contract.Requires(Contract.ForAll(oSymbolTable, s => s != null));

			m_oWriter.WriteLine(
				string.Join(",", oSymbolTable.Select(FormatAns))
			);
		}

	}

		
}
