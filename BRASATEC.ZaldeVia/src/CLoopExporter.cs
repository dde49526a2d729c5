/*
 * Base for CSV loop exporters. Subclasses supply the file suffix and the header and record
 * writers, while this class owns the StreamWriter. Callers Open a base file name, call WriteHeader
 * once and WriteRecord for each record, then Close. An exception raised while writing closes the
 * writer and is rethrown. FormatAns converts one symbol to CSV text according to its export type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics.Contracts;

namespace BRASATEC.ZaldeVia
{
	public abstract class CLoopExporter
	{
		protected StreamWriter m_oWriter;

		protected abstract string FileExt { get; }

		protected abstract void WriteLoopHeader(IList<CExportSymbol> oSymbolTable, IReportProgress oCallback);

		protected abstract void WriteLoopRecord(IList<CExportSymbol> oSymbolTable);

		/// <summary>
		/// The suffix is appended to strFileName. If the export manager refuses the overwrite, this
		/// throws its message. An earlier writer is closed before the new one opens.
		/// </summary>
		public virtual void Open(string strFileName)
		{
			Contract.Ensures(m_oWriter != null);

			string strError;

			//
			// See if the files aleady exist.
			//
			if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(
				strFileName + this.FileExt, out strError)
			)
			{
				throw new Exception(strError);
			}

			Close();
			m_oWriter = new StreamWriter(strFileName + this.FileExt);

		}

		public virtual void WriteHeader(IList<CExportSymbol> oSymbolTable, IReportProgress oCallback)
		{			
			Write(() => { WriteLoopHeader(oSymbolTable, oCallback); });
		}

		public virtual void WriteRecord(IList<CExportSymbol> oSymbolTable)
		{
			Write(() => { WriteLoopRecord(oSymbolTable); });
		}

		/// <summary>
		/// Does nothing when no writer is open, so it can be called more than once.
		/// </summary>
		public virtual void Close()
		{
			Contract.Ensures(m_oWriter == null);

			if (m_oWriter != null)
			{
				m_oWriter.Close();
				m_oWriter = null;
			}
		}

		/// <summary> Convert the export symbol into the string representation for printing. </summary>
		protected static string FormatAns(CExportSymbol oSymbol)
		{
			Contract.Requires(oSymbol != null);

			//
			// Handle a missing value.
			//
			if (oSymbol.MissingData)
			{
				return "";
			}

			// LIST_ITEM is written as a number, like NUMERIC, with the symbol's decimal places.
			// Any other type falls through to an empty field.
			switch (oSymbol.ExportType)
			{
				case EExportType.Enum.STRING:
					return GlobalMethods.FormatCsvString(oSymbol.Data);
				case EExportType.Enum.NUMERIC:
					return GlobalMethods.FormatCsvNumber(oSymbol.Data, oSymbol.NumDecimalPlaces);
				case EExportType.Enum.DATE_TIME:
					return GlobalMethods.FormatCsvDateTime(oSymbol.Data);
				case EExportType.Enum.LIST_ITEM:
					return GlobalMethods.FormatCsvNumber(oSymbol.Data, oSymbol.NumDecimalPlaces);
			}

			return "";
		}

		/// <summary>
		/// The bare throw keeps the original stack trace after the writer is closed.
		/// </summary>
		private void Write(Action oWriteCmd)
		{
			try
			{
				oWriteCmd();
			}
			catch (Exception)
			{
				Close();
				throw;
			}
		}
	}
}
