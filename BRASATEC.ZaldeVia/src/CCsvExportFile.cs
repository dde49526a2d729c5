/*
 * Writes export records to a UTF-8 .csv file. OpenFile forces the .csv extension, asks the export
 * manager about overwriting and creates the file. PrepForExport writes the header row of symbol
 * names, each WriteRecord then adds one comma-separated row, and CloseFile releases the file. With
 * ExportLabelsFile set, the header step also writes a .labels XML file beside the CSV, giving each
 * column's type and value labels. Values are formatted per export type, and missing data is
 * written as an empty field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Xml.Linq;
using System.Linq;

using LumenWorks.Framework.IO.Csv;

namespace BRASATEC.ZaldeVia {

	public class CCsvExportFile : IExportFile {

		private CoUtf8File m_oOutFile;

		public CCsvExportFile() {
			this.FileName = "";
			this.ExportLabelsFile = false;
		}

		/// <summary>
		/// Must be set before PrepForExport for the labels file to be written; UsesValueLabels
		/// reports the same flag.
		/// </summary>
		public bool ExportLabelsFile { private get; set; }

		public bool OpenEndsWereTruncated { get { return false; } }

		public bool UsesValueLabels { get { return ExportLabelsFile;  } }

		#region IExportFile

		bool IExportFile.WantsWidth { get { return false; } }

		public string FileName { get; private set; }

		public void CloseFile() {
			if (m_oOutFile != null) {
				m_oOutFile.Close();
				m_oOutFile = null;
			}
		}

		public void OpenFile(string strFilename) {
			// ChangeExtension replaces any extension, so "out.txt" becomes "out.csv".
			this.FileName = Path.ChangeExtension(strFilename, ".csv");

			// Spawn a dialog box asking if the file should be over written if it already exists.
			string strErrorMessage;
			if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(this.FileName, out strErrorMessage)) {
				throw new Exception(strErrorMessage);
			}
			try {
				m_oOutFile = new CoUtf8File();
				m_oOutFile.Create(this.FileName, true);
			} catch (Exception e) {
				// The file is closed before rethrowing, so a failed open leaves m_oOutFile null.
				CloseFile();
				throw new Exception(e.Message + "\n\nCan't write to the file:\n\n" + this.FileName + "\n\nMake sure that no other programs have this file open and that the file is not read only.");
			}
		}

		public void PrepForExport(IList<CExportSymbol> oExportSymbolTable, IReportProgress oCallback) {
			oCallback.SendMessage("Writing CSV Header");
			this.WriteHeader(oExportSymbolTable, oCallback);
		}
		public void WriteRecord(IList<CExportSymbol> oExportSymbolTable) {
			CExportSymbol oSymbol = null;
			try {
				for (int i = 0; i < oExportSymbolTable.Count; ++i) {
					if (i > 0) {
						m_oOutFile.Write(",");
					}
					oSymbol = oExportSymbolTable[i];
					// Missing data becomes an empty string, and FormatAns returns "" for that, so
					// the field stays empty between its commas.
					string strAns = oSymbol.MissingData ? "" : oSymbol.Data;
					strAns = FormatAns(strAns, oSymbol.ExportType, oSymbol.NumDecimalPlaces);
					m_oOutFile.Write(strAns.ToString(new CultureInfo("")));
				}
				m_oOutFile.WriteBlankLines(1);
			} catch (Exception e) {
				if (oSymbol != null) {
					throw new Exception("An error occurred while writing symbol " + oSymbol.Name + ".\n\n" + e.Message);
				}
			}		
		}

		/// <summary>
		/// CSV output needs no trailer after the last record.
		/// </summary>
		public void Finalize(IReportProgress callback) {
			// We don't need to do anything here.
		}

		#endregion 

		/// <summary>
		/// LIST_ITEM values are formatted as numbers, and any unlisted export type gives an empty
		/// field.
		/// </summary>
		private string FormatAns(string strAns, EExportType.Enum enumExportType, int lMaxDecimals) {
			if (strAns.Length == 0) {
				// Missing
				return "";
			} else {
				switch (enumExportType) {
					case EExportType.Enum.STRING:
						return GlobalMethods.FormatCsvString(strAns);
					case EExportType.Enum.NUMERIC:
						return GlobalMethods.FormatCsvNumber(strAns, lMaxDecimals);
					case EExportType.Enum.DATE_TIME:
						return GlobalMethods.FormatCsvDateTime(strAns);
					case EExportType.Enum.LIST_ITEM:
						return GlobalMethods.FormatCsvNumber(strAns, lMaxDecimals);
					default:
						return "";
				}
			}
		}

		private void WriteHeader(IList<CExportSymbol> oExportSymbolTable, IReportProgress oCallback) {

			// The labels file is written in full before the first CSV header character.
			if (ExportLabelsFile) {
				this.WriteLabelsFile(oExportSymbolTable, oCallback);
			}

			oCallback.SendMessage("Writing CSV Header");
			for (int i = 0; i < oExportSymbolTable.Count; ++i) {
				if (i > 0) {
					m_oOutFile.Write(",");
				}
				CExportSymbol oSymbol = oExportSymbolTable[i];
				oCallback.SendProgress(GlobalMethods.ToPercentage(i + 1, oExportSymbolTable.Count, 100.0));
				m_oOutFile.Write(GlobalMethods.FormatCsvString(oSymbol.Name));
			}
			m_oOutFile.WriteBlankLines(1);
		}

		private void WriteLabelsFile(IList<CExportSymbol> oExportSymbolTable, IReportProgress oCallback) {
			string filename = "";
			CoUtf8File oLabelsFile = null;
			try {
				oCallback.SendMessage("Writing Labels File");
				// The labels file goes in the same directory with the same base name; for example,
				// C:\out\data.csv gives C:\out\data.labels.
				filename = Path.GetDirectoryName(this.FileName) + @"\" + Path.GetFileNameWithoutExtension(this.FileName) + ".labels";
				oLabelsFile = new CoUtf8File();
				oLabelsFile.Create(filename, true);

				oLabelsFile.Write(@"<?xml version=""1.0"" encoding=""utf-8""?>");
				// The creator attribute carries the executing assembly's major, minor and private
				// file version parts.
				oLabelsFile.Write(@"<sawtoothSoftwareLayout creator=""BRASATEC Web " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMajorPart + "." + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMinorPart + "." + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FilePrivatePart + @""">");
				oLabelsFile.Write(@"<segmentationVariables>");
				
				oCallback.SendMessage("Writing to labels file");
				for (int i = 0; i < oExportSymbolTable.Count; ++i) {
					CExportSymbol oSymbol = oExportSymbolTable[i];
					oCallback.SendProgress(GlobalMethods.ToPercentage(i + 1, oExportSymbolTable.Count, 100.0));

					// Columns are numbered from 1 in CSV column order, and the first column is
					// marked as the respondent id.
					oLabelsFile.Write(@"<variable column=""" + (i + 1) + @"""");
					if (i == 0) {
						oLabelsFile.Write(@" isRespondentId=""true""");
					}

					switch (oSymbol.ExportType) {
					case EExportType.Enum.NUMERIC:
						// Numeric columns with value labels are "coded", and only these get
						// valueLabel entries below.
						if (oSymbol.HasValueLabels) {
							oLabelsFile.Write(@" variableType=""coded""");
						} else {
							oLabelsFile.Write(@" variableType=""number""");
						}
						break;
					case EExportType.Enum.STRING:
					case EExportType.Enum.DATE_TIME:
					case EExportType.Enum.LIST_ITEM:
						oLabelsFile.Write(@" variableType=""text""");
						break;
					default:
						break;
					}

					oLabelsFile.Write(@">");
					// The XElement escapes the symbol name; label text is escaped separately
					// through XmlEscape.
					oLabelsFile.Write(new XElement("variableLabel", oSymbol.Name).ToString());
					if (oSymbol.ExportType == EExportType.Enum.NUMERIC && oSymbol.HasValueLabels) {
						foreach (CExportSymbol.SValueLabel oValueLabel in oSymbol.ValueLabels) {
							oLabelsFile.Write(@"<valueLabel>");
							oLabelsFile.Write(@"<integerValue>" + oValueLabel.Value + @"</integerValue>");
							oLabelsFile.Write(@"<label>" + oValueLabel.Label.XmlEscape() + @"</label>");
							oLabelsFile.Write(@"</valueLabel>");
						}
					}
					oLabelsFile.Write(@"</variable>");
				}
				oLabelsFile.Write(@"</segmentationVariables>");
				oLabelsFile.Write(@"</sawtoothSoftwareLayout>");
				oLabelsFile.Close();
			} catch (AccessViolationException e) {
				if (oLabelsFile != null) {
					oLabelsFile.Close();
				}
				throw new Exception(e.Message + "\n\nCan't write to the file:\n\n" + filename + "\n\nMake sure that no other programs have this file open and that the file is not read only.");
			} catch (Exception) {
				if (oLabelsFile != null) {
					oLabelsFile.Close();
				}
				throw;
			}
		}
	}

}
