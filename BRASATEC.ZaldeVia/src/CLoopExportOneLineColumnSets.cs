/*
 * An exporter that writes to a file ending in "_columnsets.csv" and carries a loop name and a list
 * of loop column sets as settable properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace BRASATEC.ZaldeVia
{
	class CLoopExportOneLineColumnSets : CLoopExporter
	{
		public string Loop { get; set; }

		public List<CLoopColumnSet> LoopColumnSets { get; set; }

		protected override string FileExt
		{
			get { return "_columnsets.csv"; }
		}

		protected override void WriteLoopHeader(IList<CExportSymbol> oSymbolTable, IReportProgress oCallback)
		{
			throw new NotImplementedException();
		}

		protected override void WriteLoopRecord(IList<CExportSymbol> oSymbolTable)
		{
			throw new NotImplementedException();
		}
	}
}
