using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics.Contracts;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Writes one CSV row per item of the outer and chosen loops. The first column is the symbol
	/// that does not depend on a loop, followed by one column per loop index.
	/// </summary>
	public class CLoopExportOneLineInstance : CLoopExporter
	{
		private DataTable m_oOutputTable;
		private Dictionary<string, int> m_oLoopCntToRowIdx;
		private int m_iOuterLoopCnt;

		public string Loop { get; set; }

		protected override string FileExt
		{
			get { return "_oneloopitemperline.csv"; }
		}

		protected override void WriteLoopHeader(IList<CExportSymbol> oSymbolTable, IReportProgress oCallback)
		{
			Contract.Requires(oSymbolTable != null);
		
			//
			// Create the structure for the output and the index for fast lookups of count loops.
			//
			m_oOutputTable = new DataTable { Locale = System.Globalization.CultureInfo.InvariantCulture };
			// Keys look like ".1.2", the loop indexes joined by dots; the value is the row index
			// in the table.
			m_oLoopCntToRowIdx = new Dictionary<string, int>();

			//
			// Sum will be the first element of the data table it is the only variable that does not depend on a count loop.
			// This may not be true in the future.
			m_oOutputTable.Columns.Add(oSymbolTable[0].Name, typeof(string));
			m_oWriter.Write(GlobalMethods.FormatCsvString(oSymbolTable[0].Name));

			oCallback.SendMessage("Writing Loop One Line Instance Header " + oSymbolTable[0].Name);

			//
			// Find all the question names and verify they have the specified count type (not array) and are loops.
			//
			CQuestionManager oQuestionMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

			// Throws if no loop has the name in Loop.
			CLoop oLoop = oQuestionMgr.Loops.First(x => x.Name == this.Loop);

			List<CLoop> oAnchorQuestionLoops = oQuestionMgr.GetLoopsGivenQuestionName(oLoop.AnchorQuestions.Question1).AsEnumerable().Reverse().ToList();

			//
			// Write all loop names until the specified loop question.
			//
			m_iOuterLoopCnt = 0;
			// Outer loops are those before the chosen loop in the reversed anchor list.
			// m_iOuterLoopCnt counts them plus the chosen loop itself.
			foreach (CLoop l in oAnchorQuestionLoops.TakeWhile(l => !Equals(l, oLoop)))
			{
				m_iOuterLoopCnt++;
				m_oOutputTable.Columns.Add(l.Name, typeof(int));
				m_oWriter.Write("," + GlobalMethods.FormatCsvString(l.Name));
			}

			//
			// Write the loop variable itself.
			//
			m_iOuterLoopCnt++;
			m_oOutputTable.Columns.Add(Loop, typeof(int));
			m_oWriter.Write("," + GlobalMethods.FormatCsvString(this.Loop));

			foreach (CExportSymbol oSymbol in oSymbolTable.Skip(1))
			{
				oCallback.SendMessage("Processing Symbol '" + oSymbol.Name + "'");

				// Group 1 is the base name and group 2 the dot notation. Parts after the outer
				// loops form a suffix, e.g. with two outer counts "Q.1.2.3" becomes column "Q.3".
				var oMatch = CGlobalVariables.Singleton.LoopVar.Match(oSymbol.Name);
				string strColName = oMatch.Groups[1].Value;
				string strInnerLoops = string.Join(".", oMatch.Groups[2].Value.Split('.').Skip(m_iOuterLoopCnt + 1));
				if (strInnerLoops != "")
				{
					strInnerLoops = "." + strInnerLoops;
				}
				strColName += strInnerLoops;

				//
				// Handle duplicates.
				if (!m_oOutputTable.Columns.Contains(strColName))
				{
					oCallback.SendMessage("Writing Loop One Line Instance Header " + strColName);
					m_oOutputTable.Columns.Add(strColName, typeof(string));
					m_oWriter.Write("," + GlobalMethods.FormatCsvString(strColName));
				}
			}

			m_oWriter.WriteLine();

			//
			// Create the data table for the output.  loop through all possible count loop iterations creating the needed indexes.
			//
			oCallback.SendMessage("Calculating loop instances");

			// One row for every mix of outer loop indexes. Column 0 holds the shared value, so the
			// indexes start at column 1.
			foreach (int[] aiCountLoops in GlobalMethods.IterateLoops(oAnchorQuestionLoops.Take(m_iOuterLoopCnt)))
			{
				m_oLoopCntToRowIdx.Add("." + string.Join(".", aiCountLoops), m_oOutputTable.Rows.Count);
				DataRow oRow = m_oOutputTable.NewRow();

				//
				// Populate the row with the loop indexes.
				//
				for (int i = 0; i < aiCountLoops.Length; i++)
				{
					oRow.SetField(i + 1, aiCountLoops[i]);
				}

				m_oOutputTable.Rows.Add(oRow);
			}
		}

		protected override void WriteLoopRecord(IList<CExportSymbol> oSymbolTable)
		{
			// Each record works on a copy, so the template table with its index columns stays
			// empty for the next record.
			DataTable oOutput = m_oOutputTable.Copy();

			oOutput.BeginLoadData();

			for (int i = 0; i < oOutput.Rows.Count; i++)
			{
				oOutput.Rows[i].SetField(0, CLoopExporter.FormatAns(oSymbolTable[0]));
			}

			foreach (CExportSymbol oSymbol in oSymbolTable.Skip(1))
			{
				var oMatch = CGlobalVariables.Singleton.LoopVar.Match(oSymbol.Name);
				string strColName = oMatch.Groups[1].Value;
				string[] arrNotation = oMatch.Groups[2].Value.Split('.');
				// The leading part of the notation, one piece more than the outer loop count,
				// picks the row through the index built in the header.
				string strOuterLoops = string.Join(".", arrNotation.Take(m_iOuterLoopCnt + 1));
				string strInnerLoops = string.Join(".", arrNotation.Skip(m_iOuterLoopCnt + 1));
				if (strInnerLoops != "")
				{
					strInnerLoops = "." + strInnerLoops;
				}
				strColName += strInnerLoops;

				oOutput.Rows[m_oLoopCntToRowIdx[strOuterLoops]].SetField(strColName, CLoopExporter.FormatAns(oSymbol));
			}

			oOutput.EndLoadData();
			foreach (var x in oOutput.AsEnumerable())
			{
				// Cells are written as already formatted by FormatAns; the index columns are
				// written as plain integers.
				m_oWriter.WriteLine(string.Join(",", x.ItemArray));
			}
		}
	}
}
